/*
 * Checks the fields the measurement view hands to report templates, and the PDF it writes from
 * them. GetAllFields(type)[0] is read directly for each field source: configuration, application
 * data, the system's data sheet and columns, customer, linked Formular rows, channel aggregates,
 * protocol values and plugins. SavePdf drives the PDF button through its template and file
 * dialogs, and the result is inspected with PdfSharp or Tool.PdfText. ColorBand is also drawn on
 * its own and its pixels checked.
 */
using System.CodeDom.Compiler;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Microsoft.CSharp;
using Obbera.Base;
using Obbera.DB;
using Obbera.Report;
using Obbera.UI.Graph;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;

namespace Obbera.Tests
{
	public class FieldTests
	{
		/// <summary>
		/// The PDF the view's PDF button writes for the template of the measurement's type
		/// </summary>
		private static string SavePdf( Host host )
		{
			string strPdf = Tool.TempFile( ".pdf" );
			// Modal.Run gives the dialogs to the handlers in the order they open: first the
			// template choice is confirmed with OK, then the file dialog is answered with the
			// temporary path, which the method returns.
			Modal.Run( () => host.Click( "PDF" ), f => Host.Find<System.Windows.Forms.Button>( f, b => b.Text == "OK" ).PerformClick(), f => Host.FileDialog( f, strPdf ) );
			return strPdf;
		}

		private static int PdfImages( string strFile )
		{
			// Only the first page is examined; every entry under its /XObject resources counts,
			// image or not, and a page without that dictionary gives 0.
			PdfPage page = PdfReader.Open( strFile, PdfDocumentOpenMode.Import ).Pages[0];
			PdfDictionary objects = page.Resources.Elements.GetDictionary( "/XObject" );
			return ( objects == null ) ? 0 : objects.Elements.Count;
		}

		[Fact]
		public void StoredSourcesFillTheReportFields()
		{
			Database database = TestDb.Create();
			Config config = new Config( database );
			// The config key Owner.Company appears in the report as OwnerCompany, without the dot.
			config.setValue( "Owner.Company", "Sweep & Co" );
			FieldList application = new FieldList();
			application.AddField( "Inspector", "B. Checker" );
			new Measurement( database ).SetApplicationData( "M-1001", application );
			new HeatingSystem( database ).SetDataSheetField( "S1", "SystemFlueType", "Brick" );
			database.Execute( "UPDATE System SET BoilerPowerText = '20-24 kW' WHERE SystemID = 'S1'" );
			database.Execute( "UPDATE Measurement SET FormularID = 'F1' WHERE MeasurementID = 'M-1001'" );
			database.Execute( "INSERT INTO Formular (FormularID, Name, Value) VALUES ('F1', 'FormOrder', '4711/24')" );
			using ( Host host = new Host( database, "M-1001" ) )
			{
				// GetAllFields takes the measurement type, 350 here, and returns a list of field
				// lists; the first holds the fields checked below.
				FieldList fields = host.Form.View.GetAllFields( 350 )[0];
				Assert.Equal( "Phone", fields.GetField( "Print.Phone" ) );
				Assert.Equal( "Measurement type", fields.GetField( "Print.MeasureTypePrint" ) );
				Assert.Equal( "Sweep & Co", fields.GetField( "OwnerCompany" ) );
				// OwnerFax must occur exactly once in the list, so no two sources may both add it.
				Assert.Equal( 1, Enumerable.Range( 0, fields.Count ).Count( i => fields.GetFieldName( i ) == "OwnerFax" ) );
				Assert.Equal( "B. Checker", fields.GetField( "Inspector" ) );
				// The data sheet field keeps its stored name, SystemFlueType, in the report.
				Assert.Equal( "Brick", fields.GetField( "SystemFlueType" ) );
				Assert.Equal( "A-4711", fields.GetField( "SystemSystemID" ) );
				Assert.Equal( "24", fields.GetField( "SystemFurnacePower" ) );
				Assert.Equal( "20-24 kW", fields.GetField( "SystemBoilerPower" ) );
				Assert.Equal( "Anna Example", fields.GetField( "CustomerName" ) );
				Assert.Equal( "K-100", fields.GetField( "CustomerCustomerID" ) );
				// FormOrder comes from the Formular row that the measurement's FormularID points
				// to.
				Assert.Equal( "4711/24", fields.GetField( "FormOrder" ) );
			}
		}

		[Fact]
		public void MeasurementSourcesFillTheReportFields()
		{
			Database database = TestDb.Create();
			// Ranges is set so that End Range 1 has a value; it is compared with the third row of
			// the top data list rather than with a fixed string.
			database.Execute( "UPDATE Measurement SET Ranges = '1$2$0$0$0$0' WHERE MeasurementID = 'M-1001'" );
			using ( Host host = new Host( database, "M-1001" ) )
			{
				FieldList fields = host.Form.View.GetAllFields( 350 )[0];
				// These are the aggregates of the CO channel over all samples: first 12, last 13,
				// highest 250 and mean 53.7, with the same mean also under the name ppm CO Mean.
				Assert.Equal( "12", fields.GetField( "MeasurementChannel.First.ppm_CO" ) );
				Assert.Equal( "13", fields.GetField( "MeasurementChannel.Last.ppm_CO" ) );
				Assert.Equal( "250", fields.GetField( "MeasurementChannel.Max.ppm_CO" ) );
				Assert.Equal( "53.7", fields.GetField( "MeasurementChannel.Avg.ppm_CO" ) );
				Assert.Equal( "53.7", fields.GetField( "ppm CO Mean" ) );
				Assert.Equal( host.Find<Obbera.UI.Controls.TDataList>( l => l.Dock == System.Windows.Forms.DockStyle.Top ).Items[2].Text, fields.GetField( "End Range 1" ) );
				Assert.Equal( "Burner adjusted before measuring.", fields.GetField( "MeasurementRemark" ) );
			}

			// A type 320 measurement with one sample; its protocol XML supplies both the channel
			// value and the test results.
			database.Execute( "INSERT INTO Measurement (MeasurementID, SystemID, Type, Protocol) VALUES ('M-3001', 'S1', 320, @p0)",
				"<Protocol><Instrument>obbera 324</Instrument><TestPassed>1</TestPassed><TestMedium>Air</TestMedium><PipelineType>2</PipelineType>"
				+ "<Serviceability>1</Serviceability><LeakageRate>0.4</LeakageRate><StartTime>2024-03-02T09:00:00</StartTime><EndTime>2024-03-02T09:00:00</EndTime>"
				+ "<Channels>1</Channels><ChannelInfo1><Unit>mbar</Unit><Name>P1</Name><ViewIdentObbera330>P1</ViewIdentObbera330></ChannelInfo1>"
				+ "<M1><Time>2024-03-02T09:00:00</Time><Ch1>52.4</Ch1></M1></Protocol>" );
			using ( Host host = new Host( database, "M-3001", ProgramType.obbera330 ) )
			{
				FieldList fields = host.Form.View.GetAllFields( 320 )[0];
				// The name is built from the channel's ViewIdentObbera330 and unit,
				// Obbera330Value_ with P1, an underscore and mbar, and holds the sample value
				// 52.4.
				Assert.Equal( "52.4", fields.GetField( "Obbera330Value_P1_mbar" ) );
				Assert.Equal( "1", fields.GetField( "MeasurementTestPassed" ) );
				Assert.Equal( "Air", fields.GetField( "MeasurementTestMedium" ) );
				// With PipelineType 2 the serviceability and leakage values carry the SupplyLine
				// suffix; Serviceability 1 sets the Full field to 1 and the None field to 0.
				Assert.Equal( "1", fields.GetField( "ServiceabilityFullSupplyLine" ) );
				Assert.Equal( "0", fields.GetField( "ServiceabilityNoneSupplyLine" ) );
				Assert.Equal( "0.4", fields.GetField( "LeakageLiterPerHourSupplyLine" ) );
			}
		}

		[Fact]
		public void PluginAddsItsFieldsLast()
		{
			// The plugin is compiled into a Plugins folder beside the assembly of
			// ReportPluginManager, and the view opened below uses it.
			string strFolder = Path.Combine( Path.GetDirectoryName( typeof( ReportPluginManager ).Assembly.Location ), "Plugins" );
			Directory.CreateDirectory( strFolder );
			string strPlugin = Path.Combine( strFolder, "TestPlugin.dll" );
			CompilerParameters parameters = new CompilerParameters( new[] { "System.dll", typeof( FieldList ).Assembly.Location }, strPlugin );
			// The plugin writes the type and the SystemSystemID already in the list: 350, a space
			// and A-4711 give 350 A-4711, which needs the built-in fields to be there before it
			// runs.
			string strSource = "public class Plugin : Obbera.Report.IReportPlugin { public void AddFields(int type, Obbera.Base.FieldList f) "
				+ "{ f.AddField(\"Plugin.Field\", type + \" \" + f.GetField(\"SystemSystemID\")); } }";
			Assert.False( new CSharpCodeProvider().CompileAssemblyFromSource( parameters, strSource ).Errors.HasErrors );
			try
			{
				using ( Host host = new Host( TestDb.Create(), "M-1001" ) )
				{
					FieldList fields = host.Form.View.GetAllFields( 350 )[0];
					Assert.Equal( "350 A-4711", fields.GetField( "Plugin.Field" ) );
					// Being the last name in the list shows the plugin's field is appended after
					// all others.
					Assert.Equal( "Plugin.Field", fields.GetFieldName( fields.Count - 1 ) );
				}
			}
			finally
			{
				// The DLL is deleted even when an assert fails, so later views open without the
				// plugin.
				File.Delete( strPlugin );
			}
		}

		[Fact]
		public void ChartsOfTheReportComeFromLogoColorBandAndGraph()
		{
			Database database = TestDb.Create();
			// There are three chart slots: LOGO, the colour band addressed as 3010, and the
			// measurement graph.
			TestDb.SetTemplate( database, "MeasureData.350", "<Template><Chart>LOGO</Chart><Chart y=\"50\">3010</Chart><Chart y=\"90\">Graph</Chart></Template>" );
			FieldList application = new FieldList();
			// The sum of 64 gives the colour band its value.
			application.AddField( "Heizungscheck.PunkteSumme", "64" );
			new Measurement( database ).SetApplicationData( "M-1001", application );
			using ( Host host = new Host( database, "M-1001" ) )
			{
				// With no Logo row the logo chart adds nothing and two XObjects remain; once a
				// logo is stored, the next PDF from the same open view has three, so the logo is
				// read again for each PDF.
				Assert.Equal( 2, PdfImages( SavePdf( host ) ) );
				MemoryStream logo = new MemoryStream();
				new Bitmap( 40, 20 ).Save( logo, ImageFormat.Png );
				database.Execute( "INSERT INTO Logo (LogoID, Image) VALUES (1, @p0)", logo.ToArray() );
				Assert.Equal( 3, PdfImages( SavePdf( host ) ) );
			}
		}

		[Fact]
		public void ColorBandMarksTheValue()
		{
			ColorBand band = new ColorBand();
			// 0.64 puts the marker at 64 percent of the band width from its left edge; 20 pixels
			// to either side show band colour, not black.
			band.Value = 0.64f;
			band.Labels = new[] { "0", "50", "100" };
			using ( Bitmap bitmap = band.Bitmap )
			{
				int iMarker = ColorBand.BandLeft + (int)( 0.64f * ColorBand.BandWidth );
				Assert.Equal( Color.Black.ToArgb(), bitmap.GetPixel( iMarker, ColorBand.BandTop + 10 ).ToArgb() );
				Assert.NotEqual( Color.Black.ToArgb(), bitmap.GetPixel( iMarker - 20, ColorBand.BandTop + 10 ).ToArgb() );
				Assert.NotEqual( Color.Black.ToArgb(), bitmap.GetPixel( iMarker + 20, ColorBand.BandTop + 10 ).ToArgb() );
				// The last label's last "0" is as wide as the first label "0": nothing is cut off
				int[] columns = Enumerable.Range( 0, ColorBand.Width ).Where( x => Enumerable.Range( ColorBand.BandTop + ColorBand.BandHeight + 5, 30 )
					.Any( y => bitmap.GetPixel( x, y ).GetBrightness() < 0.5f ) ).ToArray();
				// columns lists every x with a dark pixel in the 30 rows starting 5 below the
				// band; firstRun counts consecutive x from the start, and on the reversed, negated
				// list it counts the run at the right end, so columns 10, 11, 12 ... 90, 91, 92
				// give 3 on both sides.
				System.Func<int[], int> firstRun = d => d.TakeWhile( ( x, i ) => x == d[0] + i ).Count();
				Assert.Equal( firstRun( columns ), firstRun( columns.Reverse().Select( x => -x ).ToArray() ) );
			}
		}

		[Fact]
		public void TemplateFieldSwitchesItsAggregateOn()
		{
			Database database = TestDb.Create();
			// The Max aggregate of type 350 starts switched off.
			new Config( database ).setValue( "MeasureMax.350", "0" );
			TestDb.SetTemplate( database, "MeasureData.350", "<Template><Text>Highest CO [MeasurementChannel.Max.ppm_CO]</Text></Template>" );
			using ( Host host = new Host( database, "M-1001" ) )
			{
				Assert.Contains( "Highest CO 250", Tool.PdfText( SavePdf( host ) ) );
			}
			// Using MeasurementChannel.Max in the template switched the aggregate on and stored 1
			// under MeasureMax.350.
			Assert.Equal( "1", new Config( database ).getValue( "MeasureMax.350", "0" ) );
		}

		[Fact]
		public void ParticleReportShowsTheDeviceAverages()
		{
			Database database = TestDb.Create();
			TestDb.SetTemplate( database, "MeasureData.360", "<Template><Table/></Template>" );
			// This is a type 360 protocol with two channels, each carrying a device-computed
			// AverageCalculated beside its samples.
			database.Execute( "INSERT INTO Measurement (MeasurementID, SystemID, Type, Protocol) VALUES ('M-3002', 'S1', 360, @p0)",
				"<Protocol><StartTime>2024-03-04T11:00:00</StartTime><EndTime>2024-03-04T11:01:00</EndTime><Cycle>30</Cycle><Channels>2</Channels>"
				+ "<ChannelInfo1><Unit>g/m³</Unit><Name>PM</Name><ViewIdentObbera330>1</ViewIdentObbera330><AverageCalculated>0.003</AverageCalculated></ChannelInfo1>"
				+ "<ChannelInfo2><Unit>°C</Unit><Name>T</Name><ViewIdentObbera330>2</ViewIdentObbera330><AverageCalculated>21.5</AverageCalculated></ChannelInfo2>"
				+ "<M1><Time>2024-03-04T11:00:00</Time><Ch1>0.004</Ch1><Ch2>21.0</Ch2></M1><M2><Time>2024-03-04T11:01:00</Time><Ch1>0.002</Ch1><Ch2>22.0</Ch2></M2></Protocol>" );
			using ( Host host = new Host( database, "M-3002" ) )
			{
				string strText = Tool.PdfText( SavePdf( host ) );
				// The table shows the device averages: 0.003 appears as < 0.005 and 21.5 as it is,
				// while the sample 0.004 does not appear.
				Assert.Contains( "< 0.005", strText );
				Assert.Contains( "21.5", strText );
				Assert.DoesNotContain( "0.004", strText );
			}
		}
	}
}
