/*
 * Drives the measurement view of the Emon and reader programs through Host and checks three
 * things: that data sheet and data entry values reach the database, that the diagnosis list
 * follows the entered values, and which tabs appear. EmonDb seeds the configuration for the data
 * sheet, data entry and diagnosis. Page fetches a tab by its key and casts it to its page view
 * type, and Box picks the nth text box of that page's entry mask. Values written through the view
 * are read back with new HeatingSystem or Measurement objects after the host is disposed.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabControl;
using Obbera.Base;
using Obbera.DB;
using Obbera.Modul.Measurement;
using Obbera.UI.BasicControls;
using Obbera.UI.Controls;
using Xunit;

namespace Obbera.Tests
{
	public class EmonTests
	{
		/// <summary>
		/// Diagnosis.922 lists formula, message and a further text in groups of three; the tests
		/// show a message only while its formula gives a non-zero result, so the formula with an
		/// unknown variable and the one multiplied by zero never show theirs.
		/// </summary>
		private static Database EmonDb()
		{
			Database database = TestDb.Create();
			Config config = new Config( database );
			config.setValue( "IsDataSheet", "1" );
			config.setValueLong( "DataSheet", "Flue type$FlueType$$0$Chimney height$ChimneyHeight$1$1" );
			config.setValueLong( "DataEntry", "Pressure$Pressure$1$1$Checked by$CheckedBy$$0" );
			config.setValueLong( "Diagnosis.922", "Pressure - 2$Pressure is not 2 bar$Unknown * 1$unknown variable$Pressure * 0$never zero" );
			return database;
		}

		private static T Page<T>( Host host, string strKey ) where T : TabPageView
		{
			// The UltraTab found by key is cast to the requested view type; an unknown key gives
			// null from the collection, so the cast gives null rather than throwing.
			return (T)host.Find<UltraTabControl>().Tabs[strKey];
		}

		private static TextBox Box( UltraTab page, int iLine )
		{
			return Host.FindAll<TextBox>( Host.Find<TEntryMask>( page.TabPage ) )[iLine];
		}

		[Fact]
		public void DoubleClickOnAChildMeasurementShowsIt()
		{
			using ( Host host = new Host( TestDb.Create(), "M-1003", ProgramType.eProgramTypeEmon ) )
			{
				// The child list is told apart from the other TDataLists by sitting directly on a
				// Panel and having five columns.
				TDataList children = host.Find<TDataList>( l => l.Parent is Panel && l.Columns.Count == 5 );
				Assert.Equal( new[] { "M-1004" }, children.Items.Cast<ListViewItem>().Select( i => i.Text ) );
				children.Items[0].Selected = true;
				// OnDoubleClick is protected, so it is invoked through reflection on Control to
				// reach the handler a real double-click would; Pump then lets the view switch
				// before the title is read.
				typeof( Control ).GetMethod( "OnDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic ).Invoke( children, new object[] { EventArgs.Empty } );
				Host.Pump();
				Assert.Equal( "Measurements - View measurement: Measurement (Flue gas analysis)", host.Form.Text );
			}
		}

		[Fact]
		public void DataSheetIsStoredWithTheSystem()
		{
			Database database = EmonDb();
			// Written before the view opens, so the first data sheet box must show it from the
			// system's stored sheet.
			new HeatingSystem( database ).SetDataSheetField( "S1", "FlueType", "Brick" );
			using ( Host host = new Host( database, "M-1003", ProgramType.eProgramTypeEmon ) )
			{
				TabPageDataSheet sheet = Page<TabPageDataSheet>( host, "DataSheet" );
				Assert.Equal( "Brick", Box( sheet, 0 ).Text );
				Box( sheet, 1 ).Text = "12.5";
			}
			// Read back after the host is disposed, through a new HeatingSystem, so the value
			// comes from the database and not from the open view.
			FieldList stored = new FieldList();
			new HeatingSystem( database ).GetDataSheet( "S1", stored );
			Assert.Equal( "12.5", stored.GetField( "ChimneyHeight" ) );
		}

		[Fact]
		public void DataEntryIsStoredAndUpdatesTheDiagnosis()
		{
			Database database = EmonDb();
			using ( Host host = new Host( database, "M-1003", ProgramType.eProgramTypeEmon ) )
			{
				ListBox diagnosis = Host.Find<ListBox>( Page<TabPageDiagnosis>( host, "Diagnosis" ).TabPage );
				Assert.Empty( diagnosis.Items );
				TabPageDataEntry entry = Page<TabPageDataEntry>( host, "DataEntry" );
				// Each change of the text box re-evaluates the diagnosis at once: 3 - 2 = 1 is
				// non-zero, so the message appears; 2 - 2 = 0 removes it again.
				Box( entry, 0 ).Text = "3";
				Assert.Equal( new[] { "Pressure is not 2 bar" }, diagnosis.Items.Cast<string>() );
				Box( entry, 0 ).Text = "2";
				Assert.Empty( diagnosis.Items );
				// PerformClick raises Click only on a button that can be selected, which needs its
				// tab to be visible, so the data entry tab is shown first.
				host.ShowTab( "DataEntry" );
				bool bDialog = false;
				// Modal.Run performs the click and hands the form that opens to the callback,
				// which records its type and closes it so the modal call returns.
				Modal.Run( () => entry.ButtonPrintReport.PerformClick(), f => { bDialog = f is SelectReportTemplateDialog; f.Close(); } );
				Assert.True( bDialog );
			}
			FieldList stored = new FieldList();
			new Measurement( database ).GetApplicationData( "M-1003", stored );
			// The last value typed, 2, is what is stored with the measurement.
			Assert.Equal( "2", stored.GetField( "Pressure" ) );
		}

		[Fact]
		public void ReaderShowsOnlyTheDataEntryWithTheSystemName()
		{
			Database database = TestDb.Create();
			new Config( database ).setValue( "HasDataEntry", "1" );
			using ( Host host = new Host( database, "M-1001", ProgramType.READER ) )
			{
				UltraTabControl tabs = host.Find<UltraTabControl>();
				// With HasDataEntry the reader gets exactly these four tabs in this order, and
				// none of the Emon pages such as data sheet, diagnosis or basis analysis.
				Assert.Equal( new[] { "info", "Graphics", "Table", "DataEntry" }, Enumerable.Range( 0, tabs.Tabs.Count ).Select( i => tabs.Tabs[i].Key ) );
				// The data entry page names the measurement's system, A-4711 for M-1001 in the
				// test database.
				Assert.NotNull( Host.Find<TLabel>( tabs.Tabs["DataEntry"].TabPage, l => l.Text == "System: A-4711" ) );
			}
		}

		[Fact]
		public void BasisAnalysisComputesInsideTheTimeWindow()
		{
			using ( Host host = new Host( TestDb.Create(), "M-1003", ProgramType.eProgramTypeEmon ) )
			{
				TabPageBasisAnalysis analysis = Page<TabPageBasisAnalysis>( host, "BasisAnalysis" );
				TDataList list = Host.Find<TDataList>( analysis.TabPage );
				// The columns after the caption read as minimum, maximum and mean of the flue gas
				// temperature over the whole measurement.
				Assert.Equal( new[] { "°C FT", "119.8", "122", "120.875" }, list.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select( s => s.Text ) );
				Assert.NotNull( Host.Find<PictureBox>( analysis.TabPage ).Image );
				// Setting both ends of the window recomputes the row without a further call; the
				// new mean 121.6 equals (121.2 + 122) / 2.
				analysis.TimeStart = new DateTime( 2024, 3, 3, 8, 1, 0 );
				analysis.TimeEnd = new DateTime( 2024, 3, 3, 8, 2, 0 );
				Assert.Equal( new[] { "121.2", "122", "121.6" }, list.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Skip( 1 ).Select( s => s.Text ) );
			}
		}
	}
}
