/*
 * Tests the measurement table tab: range marking, statistics rows, clipboard and Excel export,
 * column reordering and column widths. The data list is docked at the top and the results list
 * fills the rest, which is how the helpers tell them apart. Ranges are stored as six numbers: the
 * first row and row count of three ranges. They are saved with the measurement when the Host is
 * disposed and read back by the next Host.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabControl;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Obbera.Base;
using Obbera.DB;
using Obbera.Instrument;
using Obbera.UI.Controls;
using Xunit;

namespace Obbera.Tests
{
	public class TableTests
	{
		private static TDataList Data( Host host )
		{
			return host.Find<TDataList>( l => l.Dock == DockStyle.Top );
		}

		private static TDataList Results( Host host )
		{
			return host.Find<TDataList>( l => l.Dock == DockStyle.Fill );
		}

		private static List<string> Column( TDataList list, int iColumn )
		{
			return list.Items.Cast<ListViewItem>().Select( i => i.SubItems[iColumn].Text ).ToList();
		}

		/// <summary>
		/// Selects exactly the given rows, then clicks the context menu entry at iMenu on the data
		/// list.
		/// </summary>
		private static void Mark( TDataList list, int iMenu, params int[] rows )
		{
			list.SelectedItems.Clear();
			foreach ( int r in rows )
			{
				list.Items[r].Selected = true;
			}
			list.ContextMenuStrip.Items[iMenu].PerformClick();
		}

		[Fact]
		public void MarkedRangesGiveRangeResultsAndStay()
		{
			Database database = TestDb.Create();
			using ( Host host = new Host( database, "M-1001" ) )
			{
				host.ShowTab( "Table" );
				// Menu entry 0 marks range 1 and entry 1 marks range 2; selection order does not
				// matter, so rows 5 and 4 give start 4, count 2.
				Mark( Data( host ), 0, 1, 2 );
				Mark( Data( host ), 1, 5, 4 );
				Assert.Equal( new[] { "Minimum", "Maximum", "Mean", "Minimum Range 1", "Maximum Range 1", "Mean Range 1", "Minimum Range 2", "Maximum Range 2", "Mean Range 2" },
					Column( Results( host ), 0 ) );
				// Row 5 of the results is "Mean Range 1".
				Assert.Equal( "132.5", Results( host ).Items[5].SubItems[2].Text );
			}
			Assert.Equal( "1$2$4$2$0$0", new Measurement( database ).GetMeasurementDetails( "M-1001", false, true ).GetField( "Ranges" ) );
			using ( Host host = new Host( database, "M-1001" ) )
			{
				Assert.Equal( new[] { 1, 2, 4, 2, 0, 0 }, Data( host ).GetRanges() );
				host.ShowTab( "Table" );
				// Row 1 lies in a range and row 0 does not, so their colours differ.
				Assert.NotEqual( Data( host ).Items[0].SubItems[1].BackColor, Data( host ).Items[1].SubItems[1].BackColor );
				// Menu entry 3 with nothing selected leaves only the three overall rows.
				Mark( Data( host ), 3 );
				Assert.Equal( 3, Results( host ).Items.Count );
			}
		}

		[Fact]
		public void ConfiguredRangesAreClippedToTheRows()
		{
			Database database = TestDb.Create();
			// With the six data rows of M-1001, range 1 (4, 10) is cut to rows 4 and 5, and range
			// 2 (7, 2) starts past the end and becomes 0, 0.
			new Config( database ).setValueLong( "MeasureRanges.350", "4$10$7$2$0$0" );
			using ( Host host = new Host( database, "M-1001" ) )
			{
				Assert.Equal( new[] { 4, 2, 0, 0, 0, 0 }, Data( host ).GetRanges() );
			}
		}

		[Fact]
		public void SummaryOverAllRangesAveragesTheRangeResults()
		{
			Database database = TestDb.Create();
			database.Execute( "UPDATE Measurement SET Ranges = '1$2$4$2$0$0' WHERE MeasurementID = 'M-1001'" );
			new Config( database ).setValue( "MeasureRanges.350", "1" );
			new Config( database ).setValue( "MeasureStdDev.350", "1" );
			using ( Host host = new Host( database, "M-1001" ) )
			{
				TDataList results = Results( host );
				// These are result list rows. With standard deviation on, each range shows four
				// rows: range 1 at 4–7 and range 2 at 8–11. The four summary rows follow at 12.
				Assert.Equal( new[] { 4, 4, 8, 4, 0, 0, 12, 4 }, results.GetRanges() );
				Assert.Equal( new[] { "Minimum of ranges", "Maximum of ranges", "Mean of ranges", "Standard deviation of ranges" }, Column( results, 0 ).Skip( 12 ) );
				// Standard deviations of the ranges are 117.5 and 0.5
				Assert.Equal( new[] { "118", "1", "13", "250", "73.0", "59" }, Column( results, 2 ).Where( ( v, i ) => i == 7 || i >= 11 ) );
			}
		}

		[Fact]
		public void ReportingSwitchesStatisticsOnAndCancelKeepsThem()
		{
			Database database = TestDb.Create();
			using ( Host host = new Host( database, "M-1001" ) )
			{
				host.ShowTab( "Table" );
				Modal.Run( () => host.Click( "Reporting" ), f =>
				{
					Host.Find<CheckBox>( f, c => c.Text == "Standard deviation" ).Checked = true;
					Host.Find<Button>( f, b => b.Text == "OK" ).PerformClick();
				} );
				Assert.Equal( "Standard deviation", Column( Results( host ), 0 ).Last() );
				Modal.Run( () => host.Click( "Reporting" ), f =>
				{
					Host.Find<CheckBox>( f, c => c.Text == "Minimum" ).Checked = false;
					// Cancel discards the unchecked Minimum, so the four rows remain.
					Host.Find<Button>( f, b => b.Text == "Cancel" ).PerformClick();
				} );
				Assert.Equal( 4, Results( host ).Items.Count );
			}
			Config config = new Config( database );
			// Only the dialog closed with OK wrote the configuration.
			Assert.Equal( "1", config.getValue( "MeasureStdDev.350", "0" ) );
			Assert.Equal( "1", config.getValue( "MeasureMin.350", "0" ) );
		}

		[Fact]
		public void ClipboardHoldsTheTable()
		{
			using ( Host host = new Host( TestDb.Create(), "M-1001" ) )
			{
				host.ShowTab( "Table" );
				List<string> messages = Modal.Run( () => host.Click( "Clipboard" ) );
				Assert.Equal( new[] { "The table was copied to the clipboard." }, messages );
				string[] lines = Clipboard.GetText().Split( new[] { "\r\n" }, System.StringSplitOptions.None );
				// Columns are tab-separated, every line ends with a tab, and lines are split on
				// CRLF.
				Assert.Equal( "Time\t°C FT\tppm CO\t% O2\t", lines[0] );
				Assert.Equal( Data( host ).Items[2].Text + "\t156.1\t*250\t3.05\t", lines[3] );
			}
		}

		[Fact]
		public void ExcelButtonWritesTheTable()
		{
			string strFile = Path.Combine( Path.GetTempPath(), "obbera-export-" + System.Guid.NewGuid().ToString( "N" ) + ".xlsx" );
			using ( Host host = new Host( TestDb.Create(), "M-1001" ) )
			{
				host.ShowTab( "Table" );
				Modal.Run( () => host.Click( "Excel" ), f => Host.FileDialog( f, strFile ) );
				using ( FileStream stream = File.OpenRead( strFile ) )
				{
					ISheet sheet = new XSSFWorkbook( stream ).GetSheetAt( 0 );
					Assert.Equal( new[] { "Time", "°C FT", "ppm CO", "% O2" }, sheet.GetRow( 0 ).Cells.Select( c => c.StringCellValue ) );
					Assert.Equal( new[] { Data( host ).Items[2].Text, "156.1", "*250", "3.05" }, sheet.GetRow( 3 ).Cells.Select( c => c.StringCellValue ) );
					// The last row index is 6: the header plus six data rows.
					Assert.Equal( 6, sheet.LastRowNum );
				}
			}
		}

		[Fact]
		public void ExportWritesXlsByItsName()
		{
			string strFile = Path.Combine( Path.GetTempPath(), "obbera-export-" + System.Guid.NewGuid().ToString( "N" ) + ".xls" );
			// The .xls extension selects the older binary format, read here with HSSF.
			ImportExportXLS.Export( ProgramType.ONLINE, TestDb.Create(), strFile, "M-1002", false, false, null );
			using ( FileStream stream = File.OpenRead( strFile ) )
			{
				ISheet sheet = new HSSFWorkbook( stream ).GetSheetAt( 0 );
				Assert.Equal( new[] { "Time", "mbar P1", "°C T" }, sheet.GetRow( 0 ).Cells.Select( c => c.StringCellValue ) );
				Assert.Equal( "52.4", sheet.GetRow( 1 ).GetCell( 1 ).StringCellValue );
			}
		}

		[Fact]
		public void ReorderRewritesTheCaptionsAndReloads()
		{
			Database database = TestDb.Create();
			using ( Host host = new Host( database, "M-1001", ProgramType.DEMO_ONLINE ) )
			{
				host.ShowTab( "Table" );
				Modal.Run( () => host.Click( "Reorder" ), f =>
				{
					ListBox list = Host.Find<ListBox>( f );
					list.SelectedIndex = 2;
					Host.Find<Button>( f, b => b.Text == "Up" ).PerformClick();
					// Two moves up bring the third caption, O2, to the top. Only the names move;
					// the units stay with their columns.
					Host.Find<Button>( f, b => b.Text == "Up" ).PerformClick();
					Host.Find<Button>( f, b => b.Text == "OK" ).PerformClick();
				} );
				// Pending messages are processed so that the reloaded columns are in place.
				Host.Pump();
				Assert.Equal( new[] { "Time", "°C O2", "ppm FT", "% CO" }, Data( host ).Columns.Cast<ColumnHeader>().Select( c => c.Text ) );
			}
			using ( Host host = new Host( database, "M-1001", ProgramType.DEMO_ONLINE ) )
			{
				Assert.Equal( "°C O2", Data( host ).Columns[1].Text );
			}
		}

		[Fact]
		public void ColumnWidthsFollowEachOtherAndAreKept()
		{
			using ( Host host = new Host( TestDb.Create(), "M-1001" ) )
			{
				host.ShowTab( "Table" );
				Assert.True( Data( host ).Columns[0].Width > 50 );
				Assert.Equal( Data( host ).Columns[0].Width, Results( host ).Columns[0].Width );
				Data( host ).Columns[2].Width = 77;
				// Widths of the data list are copied to the results list.
				Assert.Equal( 77, Results( host ).Columns[2].Width );
				host.Form.DeactivateView();
				host.Form.ActivateView();
				// The width survives deactivating and activating the view.
				Assert.Equal( 77, Data( host ).Columns[2].Width );
			}
		}
	}
}
