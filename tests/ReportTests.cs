/*
 * Exercises report output for a stored measurement: template choice, printing, preview, PDF and
 * XPS export, the plain print path when no template exists, and loading newer template files from
 * a folder. The UI tests open a measurement in a Host, press a toolbar button and answer each
 * modal dialog in turn through the handlers given to Modal.Run. The lower-level tests drive
 * TReport, PDFWriter and DataTablePrinter directly and check the output as text, page count or
 * pixels. DarkBox turns rendered pixels back into millimetres so that positions can be compared
 * with template coordinates.
 */
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Drawing.Printing;
using System.Windows.Forms;
using Obbera.Base;
using Obbera.DB;
using Obbera.Report;
using Obbera.Report.Printing;
using Xunit;

namespace Obbera.Tests
{
	public class ReportTests
	{
		/// <summary>
		/// Dialog handler that accepts whatever the dialog has preselected by clicking its OK
		/// button.
		/// </summary>
		private static void Choose( Form dialog )
		{
			Host.Find<Button>( dialog, b => b.Text == "OK" ).PerformClick();
		}

		[Fact]
		public void TemplateDialogListsTheTemplatesAndCancelPrintsNothing()
		{
			Database database = TestDb.Create();
			TestDb.SetTemplate( database, "MeasureData.350", "<Template><Text>[MeasurementID]</Text></Template>" );
			using ( Host host = new Host( database, "M-1001" ) )
			{
				// Tool.Printed wraps the whole run, so a cancelled template dialog must leave it
				// returning null.
				string strPrinted = Tool.Printed( () => Modal.Run( () => host.Click( "Print" ), f =>
				{
					ListBox list = Host.Find<ListBox>( f );
					Assert.Equal( new[] { "General", "Flue gas analysis" }, list.Items.Cast<string>() );
					// The flue gas template at index 1 is preselected, which is why Choose alone
					// picks it in the later tests.
					Assert.Equal( 1, list.SelectedIndex );
					Host.Find<Button>( f, b => b.Text == "Cancel" ).PerformClick();
				} ) );
				Assert.Null( strPrinted );
			}
		}

		[Fact]
		public void PrintWritesTheMeasurementThroughTheTemplate()
		{
			string strPrinted;
			using ( Host host = new Host( TestDb.Create(), "M-1001" ) )
			{
				// Both modal dialogs that appear are accepted with OK.
				strPrinted = Tool.Printed( () => Modal.Run( () => host.Click( "Print" ), Choose, Choose ) );
			}
			string strText = Tool.PdfText( strPrinted );
			Assert.Contains( "Flue gas analysis", strText );
			Assert.Contains( "Burner adjusted before measuring.", strText );
			// The asterisk prefix of the value is passed through to the report unchanged.
			Assert.Contains( "*250", strText );
			Assert.Contains( "A-4711 Gas boiler, basement", strText );
		}

		[Fact]
		public void PreviewShowsTheReportAndStoresItsFields()
		{
			Database database = TestDb.Create();
			using ( Host host = new Host( database, "M-1001" ) )
			{
				PrintDocument document = null;
				// The first dialog picks the template; the second is the preview, whose document
				// is kept and printed again below into a preview controller.
				Modal.Run( () => host.Click( "Preview" ), Choose, f =>
				{
					document = ( (PrintPreviewDialog)f ).Document;
					f.Close();
				} );
				Assert.Equal( "MeasureData.0", document.DocumentName );
				PreviewPrintController controller = new PreviewPrintController();
				document.PrintController = controller;
				document.Print();
				// The title text stands at 15 mm, 15 mm as in the printed page
				RectangleF title = DarkBox( (Bitmap)controller.GetPreviewPageInfo()[0].Image, 100, 22 );
				Assert.InRange( title.X, 14.5f, 17f );
				Assert.InRange( title.Y, 14.5f, 18f );
			}
			// Showing the report stored the template's field names, written between dollar signs,
			// with the template.
			string strFields = (string)database.QueryValue( "SELECT Fields FROM ReportTemplate WHERE Name = 'MeasureData.0'" );
			Assert.Contains( "$MeasurementID$", strFields );
		}

		[Fact]
		public void PdfButtonWritesPdfAndXps()
		{
			string strPdf = Tool.TempFile( ".pdf" );
			string strXps = Tool.TempFile( ".xps" );
			using ( Host host = new Host( TestDb.Create(), "M-1001" ) )
			{
				// Only the file name differs between these two runs, so its extension selects PDF
				// or XPS.
				Modal.Run( () => host.Click( "PDF" ), Choose, f => Host.FileDialog( f, strPdf ) );
				Modal.Run( () => host.Click( "PDF" ), Choose, f => Host.FileDialog( f, strXps ) );
			}
			string strText = Tool.PdfText( strPdf );
			Assert.Contains( "Flue gas analysis", strText );
			Assert.Contains( "154.8", strText );
			using ( ZipArchive zip = ZipFile.OpenRead( strXps ) )
			{
				// Exactly one fixed page proves that the report fits on one page.
				Assert.Equal( new[] { "Documents/1/Pages/1.fpage" }, zip.Entries.Select( e => e.FullName ).Where( n => n.EndsWith( ".fpage" ) ) );
				using ( Bitmap page = new Bitmap( zip.GetEntry( "Resources/1.png" ).Open() ) )
				{
					// A 210 mm A4 width at 150 pixels per inch gives 210 / 25.4 * 150 ≈ 1240
					// pixels.
					Assert.Equal( 1240, page.Width );
				}
			}
		}

		[Fact]
		public void WithoutTemplatesPrintGoesThePlainWayAndPdfRefuses()
		{
			Database database = TestDb.Create();
			// With no template rows left, Print falls back to the plain layout.
			database.Execute( "DELETE FROM ReportTemplate" );
			using ( Host host = new Host( database, "M-1001" ) )
			{
				string strPrinted = Tool.Printed( () => Modal.Run( () => host.Click( "Print" ), Choose, Choose ) );
				string strText = Tool.PdfText( strPrinted );
				Assert.Contains( "A-4711", strText );
				Assert.Contains( "156.1", strText );
				// Without a template, PDF export ends in one message box; its text is returned as
				// the only entry.
				List<string> messages = Modal.Run( () => host.Click( "PDF" ), Choose );
				Assert.Equal( new[] { "There is no report template for this measurement." }, messages );
			}
		}

		[Fact]
		public void TemplateFilesNewerThanTheStoredOnesAreLoaded()
		{
			// A unique folder keeps runs from sharing template files.
			string strFolder = Path.Combine( Path.GetTempPath(), "obbera-templates-" + System.Guid.NewGuid().ToString( "N" ) );
			Directory.CreateDirectory( strFolder );
			File.WriteAllText( Path.Combine( strFolder, "MeasureData.350.xml" ), "<Template><Text>File template [MeasurementID]</Text></Template>" );
			File.WriteAllText( Path.Combine( strFolder, "MeasureData.0.xml" ), "<Template><Text>Old</Text></Template>" );
			// This file is back-dated so that it is older than the stored template and must not
			// replace it.
			File.SetLastWriteTime( Path.Combine( strFolder, "MeasureData.0.xml" ), new System.DateTime( 1999, 1, 1 ) );
			Database database = TestDb.Create( strFolder );
			string strPdf = Tool.TempFile( ".pdf" );
			using ( Host host = new Host( database, "M-1001", ProgramType.SmartIR ) )
			{
				Modal.Run( () => host.Click( "Preview" ), f =>
				{
					// Both templates are offered, so the folder is read before the dialog opens.
					Assert.Equal( 2, Host.Find<ListBox>( f ).Items.Count );
					Host.Find<Button>( f, b => b.Text == "Cancel" ).PerformClick();
				} );
			}
			Assert.Equal( "<Template><Text>File template [MeasurementID]</Text></Template>", database.QueryValue( "SELECT Template FROM ReportTemplate WHERE Name = 'MeasureData.350'" ) );
			// The stored template for MeasureData.0 was kept because the file for it is older.
			Assert.NotEqual( "<Template><Text>Old</Text></Template>", database.QueryValue( "SELECT Template FROM ReportTemplate WHERE Name = 'MeasureData.0'" ) );
		}

		/// <summary>
		/// Builds a single FieldList from name/value pairs. A trailing name without a value is
		/// ignored, because the loop runs only while i + 1 &lt; pairs.Length.
		/// </summary>
		private static FieldList[] Fields( params string[] pairs )
		{
			FieldList fields = new FieldList();
			for ( int i = 0; i + 1 < pairs.Length; i += 2 )
			{
				fields.AddField( pairs[i], pairs[i + 1] );
			}
			return new[] { fields };
		}

		[Fact]
		public void TemplateRulesPlaceholdersPagesRangesAndNewFields()
		{
			Database database = TestDb.Create();
			// The [Unknown] placeholder names no field, and the table is placed at 40 mm.
			TestDb.SetTemplate( database, "MeasureData.777", "<Template><Text x=\"15\" y=\"15\">Value [A] and [Unknown]</Text><Table x=\"15\" y=\"40\"/></Template>" );
			DataTable data = new DataTable();
			data.Columns.Add( "Time" );
			data.Columns.Add( "Value" );
			for ( int i = 0; i < 100; i++ )
			{
				data.Rows.Add( "t" + i, "v" + i );
			}
			TReport report = new TReport( database );
			Assert.True( report.ReadTemplate( "MeasureData.777", ReportType.Measurement, ProgramType.ONLINE ) );
			// A name with no stored template returns false.
			Assert.False( report.ReadTemplate( "MeasureData.778", ReportType.Measurement, ProgramType.ONLINE ) );
			// Three ranges given as first row and row count, with only range 1 set: rows 2, 3 and
			// 4.
			report.Ranges = new[] { 2, 3, 0, 0, 0, 0 };
			string strPdf = Tool.TempFile( ".pdf" );
			new PDFWriter( report ).SavePDF( Fields( "A", "42" ), data, strPdf );
			string strText = Tool.PdfText( strPdf );
			// Known placeholders are replaced; unknown ones are left exactly as written.
			Assert.Contains( "Value 42 and [Unknown]", strText );
			Assert.Contains( "v99", strText );
			// The 100 table rows run over two pages, and the last row still appears.
			Assert.Matches( @"Pages:\s+2\s", Tool.Run( "pdfinfo", strPdf ) );
			Assert.True( report.NewFieldsFound );
			// Saving stores the newly found field names, so the fresh report read below finds
			// nothing new.
			report.SaveTemplate( ReportType.Measurement, null );

			string strXps = Tool.TempFile( ".xps" );
			TReport again = new TReport( database );
			again.ReadTemplate( "MeasureData.777", ReportType.Measurement, ProgramType.ONLINE );
			again.Ranges = new[] { 2, 3, 0, 0, 0, 0 };
			new PDFWriter( again ).SavePDF( Fields( "A", "43" ), data, strXps );
			Assert.False( again.NewFieldsFound );
			using ( ZipArchive zip = ZipFile.OpenRead( strXps ) )
			using ( Bitmap page = new Bitmap( zip.GetEntry( "Resources/1.png" ).Open() ) )
			{
				// Rows 2 to 4 are marked, row 1 and row 5 are not (4.5 mm rows below the 40 mm header line)
				int x = (int)( 190 / 25.4 * 150 );
				System.Func<float, int> y = fMM => (int)( fMM / 25.4 * 150 );
				Assert.Equal( Color.White.ToArgb(), page.GetPixel( x, y( 40 + 4.5f * 2 + 2 ) ).ToArgb() );
				Assert.NotEqual( Color.White.ToArgb(), page.GetPixel( x, y( 40 + 4.5f * 3 + 2 ) ).ToArgb() );
				Assert.NotEqual( Color.White.ToArgb(), page.GetPixel( x, y( 40 + 4.5f * 5 + 2 ) ).ToArgb() );
				Assert.Equal( Color.White.ToArgb(), page.GetPixel( x, y( 40 + 4.5f * 6 + 2 ) ).ToArgb() );
			}
		}

		/// <summary>
		/// The box, in millimetres of an A4 page, of the dark pixels left of and above the given point
		/// </summary>
		private static RectangleF DarkBox( Bitmap page, float fRightMM, float fBottomMM )
		{
			// Pixels per millimetre, taken from the bitmap width and the A4 page width.
			float fPerMM = page.Width / TReport.PageWidth;
			int iLeft = int.MaxValue, iTop = int.MaxValue, iRight = -1, iBottom = -1;
			for ( int y = 0; y < (int)( fBottomMM * fPerMM ); y++ )
			{
				for ( int x = 0; x < (int)( fRightMM * fPerMM ); x++ )
				{
					// Brightness below 0.5 counts as ink. Width and height are measured between
					// the outermost dark pixels.
					if ( page.GetPixel( x, y ).GetBrightness() < 0.5f )
					{
						iLeft = System.Math.Min( iLeft, x );
						iTop = System.Math.Min( iTop, y );
						iRight = System.Math.Max( iRight, x );
						iBottom = System.Math.Max( iBottom, y );
					}
				}
			}
			return new RectangleF( iLeft / fPerMM, iTop / fPerMM, ( iRight - iLeft ) / fPerMM, ( iBottom - iTop ) / fPerMM );
		}

		[Fact]
		public void XpsPageTextStandsWhereTheTemplatePutsIt()
		{
			Database database = TestDb.Create();
			TestDb.SetTemplate( database, "MeasureData.777", "<Template><Text x=\"100\" y=\"150\">[A]</Text></Template>" );
			TReport report = new TReport( database );
			report.ReadTemplate( "MeasureData.777", ReportType.Measurement, ProgramType.ONLINE );
			string strXps = Tool.TempFile( ".xps" );
			new PDFWriter( report ).SavePDF( Fields( "A", "XX" ), null, strXps );
			using ( ZipArchive zip = ZipFile.OpenRead( strXps ) )
			using ( Bitmap page = new Bitmap( zip.GetEntry( "Resources/1.png" ).Open() ) )
			{
				// The whole page is scanned because only the one text item is on it.
				RectangleF text = DarkBox( page, TReport.PageWidth, TReport.PageHeight );
				Assert.InRange( text.X, 99.5f, 101.5f );
				Assert.InRange( text.Y, 149.5f, 152.5f );
				// 10 pt capitals are about 2.5 mm high
				Assert.InRange( text.Height, 2f, 3.5f );
			}
		}

		[Fact]
		public void DataTablePrinterContinuesOnTheNextPageAboveABottomMargin()
		{
			DataTable data = new DataTable();
			data.Columns.Add( "Time" );
			for ( int i = 0; i < 40; i++ )
			{
				data.Rows.Add( "t" + i );
			}
			// 40 rows are too many for one page, so the first Print call must report that more
			// follows.
			DataTablePrinter printer = new DataTablePrinter( data, true, false );
			using ( Bitmap page = new Bitmap( 420, 594 ) )
			{
				using ( Graphics g = Graphics.FromImage( page ) )
				{
					g.Clear( Color.White );
					// A 420 by 594 pixel bitmap keeps the A4 aspect ratio, so DarkBox can convert
					// it to millimetres.
					Assert.True( printer.Print( g, 20 ) );
				}
				// The rows stop at least the left margin above the bottom
				RectangleF rows = DarkBox( page, TReport.PageWidth, TReport.PageHeight );
				// The 1 mm allows for rounding to whole pixels.
				Assert.True( rows.Bottom < TReport.PageHeight - rows.X + 1, rows.ToString() );
				using ( Graphics g = Graphics.FromImage( page ) )
				{
					// The second call prints the remaining rows and reports that nothing is left.
					Assert.False( printer.Print( g, 20 ) );
				}
			}
		}
	}
}
