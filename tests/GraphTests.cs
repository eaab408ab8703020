/*
 * Exercises TGraph both in the measurement view and on its own. It covers default curve settings
 * per measurement type, the settings dialog and the storage it writes, scales drawn in curve
 * colours, the Settings XML, grey and colour bitmaps, and saving and printing the graph. Host
 * opens a view on the test database, and Modal.Run answers the dialogs that clicks open. Saved
 * files are checked with PdfSharp or the pdfimages tool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Obbera.UI.Graph;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;

namespace Obbera.Tests
{
	public class GraphTests
	{
		/// <summary>
		/// Number of image XObjects on the pages of a PDF
		/// </summary>
		private static int PdfImages( string strFile, out int iPages )
		{
			// Every page's /XObject entries are dereferenced and only those with /Subtype /Image
			// count, so form XObjects are left out; the page count comes back through iPages.
			PdfDocument document = PdfReader.Open( strFile, PdfDocumentOpenMode.Import );
			iPages = document.PageCount;
			int iImages = 0;
			foreach ( PdfPage page in document.Pages )
			{
				PdfDictionary objects = page.Resources.Elements.GetDictionary( "/XObject" );
				if ( objects != null )
				{
					iImages += objects.Elements.Values.Count( v => ( (PdfSharp.Pdf.Advanced.PdfReference)v ).Value is PdfDictionary d && d.Elements.GetName( "/Subtype" ) == "/Image" );
				}
			}
			return iImages;
		}

		[Fact]
		public void DefaultSettingsOfTheTypeApplyToTheCurves()
		{
			using ( Host host = new Host( TestDb.Create(), "M-1003" ) )
			{
				TGraph graph = host.Find<TGraph>();
				// M-1003 uses its type's defaults: clock time on the x axis, the four temperature
				// legends and green for the first curve.
				Assert.False( graph.XMinutes );
				Assert.Equal( new[] { "Flue gas temperature", "Outside temperature", "Flow temperature", "Return temperature" }, graph.Items.Select( i => i.Legend ) );
				Assert.Equal( Color.FromArgb( 255, 0, 192, 0 ), graph.Items[0].Color );
			}
		}

		[Fact]
		public void SettingsDialogChangesTheGraphAndIsKept()
		{
			Obbera.DB.Database database = TestDb.Create();
			using ( Host host = new Host( database, "M-1001" ) )
			{
				host.ShowTab( "Graphics" );
				TGraph graph = host.Find<TGraph>();
				// Cancel discards the unchecked box, so the first curve stays visible.
				Modal.Run( () => host.Click( "Graph settings" ), f =>
				{
					Host.Find<CheckBox>( f, c => c.Text == "°C FT" ).Checked = false;
					Host.Find<Button>( f, b => b.Text == "Cancel" ).PerformClick();
				} );
				Assert.True( graph.Items[0].Visible );
				Modal.Run( () => host.Click( "Graph settings" ), f =>
				{
					Host.Find<CheckBox>( f, c => c.Text == "°C FT" ).Checked = false;
					// checks[3] and texts[3] to texts[5] belong to the second channel, as the
					// asserts on Items[1] show: autoscale off, legend CO, minimum 0 and maximum
					// 500.
					List<CheckBox> checks = Host.FindAll<CheckBox>( f );
					checks[3].Checked = false;
					List<TextBox> texts = Host.FindAll<TextBox>( f );
					texts[3].Text = "CO";
					texts[4].Text = "0";
					texts[5].Text = "500";
					Host.Find<RadioButton>( f, r => r.Text == "Clock" ).Checked = true;
					Host.Find<Button>( f, b => b.Text == "OK" ).PerformClick();
				} );
				Assert.False( graph.Items[0].Visible );
				Assert.Equal( "CO", graph.Items[1].Legend );
				Assert.False( graph.Items[1].Autoscale );
				Assert.Equal( 500.0, graph.Items[1].YMax );
				Assert.False( graph.XMinutes );
			}
			// A new view on the same database shows that the settings were stored.
			using ( Host host = new Host( database, "M-1001" ) )
			{
				TGraph graph = host.Find<TGraph>();
				Assert.False( graph.Items[0].Visible );
				Assert.Equal( "CO", graph.Items[1].Legend );
				Assert.Equal( 500.0, graph.Items[1].YMax );
				Assert.Equal( 0.0, graph.Items[1].YMin );
			}
		}

		[Fact]
		public void StoredSettingsOfAnotherMeasurementOfTheTypeKeepTheCaptions()
		{
			Obbera.DB.Database database = TestDb.Create();
			// M-2001 copies M-1001 with its channels renamed, FT to Draft and CO to NO.
			database.Execute( "INSERT INTO Measurement (MeasurementID, SystemID, Type, MeasureTime, EndTime, Protocol) SELECT 'M-2001', SystemID, Type, MeasureTime, EndTime, "
				+ "replace(replace(Protocol, '<Name>FT</Name>', '<Name>Draft</Name>'), '<Name>CO</Name>', '<Name>NO</Name>') FROM Measurement WHERE MeasurementID = 'M-1001'" );
			using ( Host host = new Host( database, "M-2001" ) )
			{
				// The legend is built from unit and name, here °C and Draft.
				Assert.Equal( "°C Draft", host.Find<TGraph>().Items[0].Legend );
			}
			using ( Host host = new Host( database, "M-1001" ) )
			{
				// M-1001 keeps its own captions although M-2001, of the same type, was opened
				// before.
				Assert.Equal( new[] { "°C FT", "ppm CO", "% O2" }, host.Find<TGraph>().Items.Select( i => i.Legend ) );
			}
		}

		[Fact]
		public void EachCurveHasItsScaleInItsColour()
		{
			using ( Host host = new Host( TestDb.Create(), "M-1001" ) )
			{
				TGraph graph = host.Find<TGraph>();
				// With autoscale the CO axis spans the lowest and highest sample, 12 to 250.
				Assert.Equal( new[] { 12.0, 250.0 }, new[] { graph.Items[1].YMin, graph.Items[1].YMax } );
				using ( Bitmap bitmap = graph.GetBitmap( true ) )
				{
					// The plot's frame is the first black pixel of the middle row; the scales stand left of it
					int iMiddle = bitmap.Height / 2;
					int iPlotLeft = Enumerable.Range( 0, bitmap.Width ).First( x => bitmap.GetPixel( x, iMiddle ).ToArgb() == Color.Black.ToArgb() );
					List<Color> scales = new List<Color>();
					for ( int x = 0; x < iPlotLeft; x++ )
					{
						for ( int y = 0; y < bitmap.Height; y++ )
						{
							scales.Add( bitmap.GetPixel( x, y ) );
						}
					}
					foreach ( TGraphItem item in graph.Items )
					{
						// Each curve needs a dark, saturated pixel within 10 degrees of its own
						// hue somewhere left of the plot.
						Assert.Contains( scales, c => c.GetBrightness() < 0.6f && Math.Abs( c.GetHue() - item.Color.GetHue() ) < 10 && c.GetSaturation() > 0.5f );
					}
				}
			}
		}

		[Fact]
		public void SettingsRoundTripAndBitmaps()
		{
			TGraph graph = new TGraph();
			// Channel 1 has a fixed scale from -5 to 25 and a legend that needs escaping; channel
			// 2 is autoscaled with curve 0.
			graph.Settings = "<TGraphSettings><XAxis>Minutes</XAxis>"
				+ TGraph.ChannelXml( 1, false, -5, 25, 3, "A & B", Color.FromArgb( 255, 10, 20, 30 ) )
				+ TGraph.ChannelXml( 2, true, 0, 0, 0, "hidden", Color.Red ) + "</TGraphSettings>";
			graph.Items.Add( new ArrayList { 0.0, 1.0, 1.0, 2.0 }, "one" );
			graph.Items.Add( new ArrayList { 0.0, 1.0, 1.0, 2.0 }, "two" );
			// Min and Max are written only with AutoScale 0, & becomes &amp;, colours are written
			// as A,R,G,B, and the declaration says utf-16.
			Assert.Equal( "<?xml version=\"1.0\" encoding=\"utf-16\"?><TGraphSettings><XAxis>Minutes</XAxis>"
				+ "<Channel><Number>1</Number><AutoScale>0</AutoScale><Min>-5</Min><Max>25</Max><Curve>3</Curve><Legend>A &amp; B</Legend><Color>255,10,20,30</Color></Channel>"
				+ "<Channel><Number>2</Number><AutoScale>1</AutoScale><Curve>0</Curve><Legend>hidden</Legend><Color>255,255,0,0</Color></Channel></TGraphSettings>",
				graph.Settings );

			// GetBitmap(false) draws 800 by 500 in grey only; every third pixel in both directions
			// is checked for R = G = B.
			Bitmap grey = graph.GetBitmap( false );
			Assert.Equal( new Size( 800, 500 ), grey.Size );
			for ( int x = 0; x < grey.Width; x += 3 )
			{
				for ( int y = 0; y < grey.Height; y += 3 )
				{
					Color c = grey.GetPixel( x, y );
					Assert.True( c.R == c.G && c.G == c.B );
				}
			}
			// Channel 2 was already at curve 0, so with channel 1 at 0 too nothing is left to draw
			// and the colour bitmap is null.
			graph.Items[0].Curve = 0;
			Assert.Null( graph.GetBitmap( true ) );
		}

		[Fact]
		public void SaveBitmapWritesImageAndPdfAndRefusesOtherNames()
		{
			using ( Host host = new Host( TestDb.Create(), "M-1001" ) )
			{
				host.ShowTab( "Graphics" );
				TGraph graph = host.Find<TGraph>();
				string strPng = Tool.TempFile( ".png" );
				Modal.Run( () => host.Click( "Save graph" ), f => Host.FileDialog( f, strPng ) );
				using ( Image image = Image.FromFile( strPng ) )
				{
					// The PNG has the size of the graph control.
					Assert.Equal( graph.Size, image.Size );
				}

				string strPdf = Tool.TempFile( ".pdf" );
				Modal.Run( () => host.Click( "Save graph" ), f => Host.FileDialog( f, strPdf ) );
				int iPages;
				Assert.Equal( 1, PdfImages( strPdf, out iPages ) );
				Assert.Equal( 1, iPages );

				string strText = Tool.TempFile( ".txt" );
				// An unsupported extension brings this message, and no file is written.
				List<string> messages = Modal.Run( () => host.Click( "Save graph" ), f => Host.FileDialog( f, strText ) );
				Assert.Equal( new[] { "The graph can be saved as .bmp, .gif, .jpg, .png or .pdf only." }, messages );
				Assert.False( File.Exists( strText ) );
			}
		}

		[Fact]
		public void PrintBitmapPrintsOnePage()
		{
			string strPrinted;
			using ( Host host = new Host( TestDb.Create(), "M-1001" ) )
			{
				host.ShowTab( "Graphics" );
				// Tool.Printed returns the file the print produced; pressing OK answers the print
				// dialog.
				strPrinted = Tool.Printed( () => Modal.Run( () => host.Click( "Print graph" ), f => Host.Find<Button>( f, b => b.Text == "OK" ).PerformClick() ) );
			}
			// pdfimages -list prints two header lines, then one line per image starting with its
			// page number; every image must be on page 1.
			string[] lines = Tool.Run( "pdfimages", "-list \"" + strPrinted + "\"" ).Split( new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries );
			Assert.True( lines.Length > 2 );
			Assert.All( lines.Skip( 2 ), l => Assert.StartsWith( "1", l.Trim() ) );
		}
	}
}
