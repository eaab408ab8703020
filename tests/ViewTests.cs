/*
 * Tests the measurement view: the window title, the info list, table and graph of a multi-row
 * measurement, and the list shown for a single row. It also covers messages for an empty or
 * unknown measurement, saving the remark on close, switching to another measurement and the state
 * event. Lists are found by their field or row counts, because the tests cannot reach them by
 * name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabControl;
using Obbera.Base;
using Obbera.DB;
using Obbera.UI.Controls;
using Obbera.UI.Graph;
using Xunit;

namespace Obbera.Tests
{
	public class ViewTests
	{
		/// <summary>
		/// Renders each field as "name=value", keeping the list's order.
		/// </summary>
		private static List<string> Lines( TDisplayList list )
		{
			List<string> lines = new List<string>();
			for ( int i = 0; i < list.FieldList.Count; i++ )
			{
				lines.Add( list.FieldList.GetFieldName( i ) + "=" + list.FieldList.GetField( i ) );
			}
			return lines;
		}

		[Fact]
		public void ShowsInfoTableAndGraphOfAMeasurement()
		{
			using ( Host host = new Host( TestDb.Create(), "M-1001" ) )
			{
				Assert.Equal( "Measurements - View measurement: Measurement (Flue gas analysis)", host.Form.Text );
				List<string> info = Lines( host.Find<TDisplayList>( l => l.FieldList.Count > 5 ) );
				Assert.Contains( "Measurement type=Flue gas analysis", info );
				Assert.Contains( "Instrument=obbera 350", info );
				Assert.Contains( "Identification=Boiler room", info );
				Assert.Contains( "CO2 max.=11.7 %", info );
				Assert.Contains( "Mass uncertainty=5.2 % (confidence interval 95%)", info );

				TDataList data = host.FindAll<TDataList>().First( l => l.Columns.Count == 4 && l.Items.Count == 6 );
				Assert.Equal( new[] { "Time", "°C FT", "ppm CO", "% O2" }, data.Columns.Cast<ColumnHeader>().Select( c => c.Text ) );
				Assert.Equal( "*250", data.Items[2].SubItems[2].Text );
				Assert.Equal( "3.10", data.Items[1].SubItems[3].Text );

				TGraph graph = host.Find<TGraph>();
				Assert.Equal( new[] { "°C FT", "ppm CO", "% O2" }, graph.Items.Select( i => i.Caption ) );
				// The graph holds twelve values for CO while the table shows six rows.
				Assert.Equal( 12, graph.Items[1].Values.Count );
				Assert.Equal( 250.0, graph.Items[1].YMax );
			}
		}

		[Fact]
		public void ShowsASingleRowAsList()
		{
			using ( Host host = new Host( TestDb.Create(), "M-1002" ) )
			{
				host.ShowTab( "Table" );
				TDisplayList single = host.FindAll<TDisplayList>().Single( l => l.FieldList.Count == 2 );
				Assert.True( single.Visible );
				Assert.False( host.Find<TDataList>( l => l.Dock == DockStyle.Top ).Parent.Visible );
				// In this list the value stands in the name position and the caption in the value
				// position.
				Assert.Equal( new[] { "52.4=mbar P1", "19.8=°C T" }, Lines( single ) );
				Assert.Null( host.Find<TGraph>() );
			}
		}

		[Fact]
		public void EmptyProtocolShowsErrorAndNoTabs()
		{
			Database database = TestDb.Create();
			database.Execute( "UPDATE Measurement SET Protocol = '' WHERE MeasurementID = 'M-1001'" );
			Host host = null;
			// The constructor runs inside Modal.Run so that its message box is answered and
			// recorded.
			List<string> messages = Modal.Run( () => host = new Host( database, "M-1001" ) );
			Assert.Equal( new[] { "The measurement holds no data." }, messages );
			Assert.Null( host.Find<UltraTabControl>() );
			// the panel's layout is not left suspended
			Label label = new Label { Dock = DockStyle.Fill };
			host.Form.ModulPanel.Controls.Add( label );
			Assert.Equal( host.Form.ModulPanel.ClientSize, label.Size );
			host.Dispose();
		}

		[Fact]
		public void UnknownMeasurementGivesAMessage()
		{
			Host host = null;
			List<string> messages = Modal.Run( () => host = new Host( TestDb.Create(), "NO-SUCH-ID" ) );
			Assert.Equal( new[] { "The measurement cannot be shown." }, messages );
			// Activating again on the unknown ID returns 1.
			Assert.Equal( 1, host.Form.View.Activate( host.Form.ModulPanel, host.Database ) );
			host.Dispose();
		}

		[Fact]
		public void ClosingSavesTheEditedRemark()
		{
			Database database = TestDb.Create();
			using ( Host host = new Host( database, "M-1001" ) )
			{
				TTextBox remark = host.Find<TTextBox>();
				Assert.Equal( "Burner adjusted before measuring.", remark.Text );
				remark.SelectAll();
				// The edit goes through the selection, as typing would; disposing the Host saves
				// it.
				remark.SelectedText = "Flue cleaned.";
			}
			Assert.Equal( "Flue cleaned.", new Measurement( database ).GetMeasurementDetails( "M-1001", false, true ).GetField( "Remark" ) );
		}

		[Fact]
		public void NextMeasurementShowsNoValuesOfThePreviousOne()
		{
			using ( Host host = new Host( TestDb.Create(), "M-1001" ) )
			{
				host.Form.View.SetActualMeasurement( "M-1002" );
				host.Form.DeactivateView();
				host.Form.ActivateView();
				List<string> info = Lines( host.Find<TDisplayList>( l => l.FieldList.Count > 2 ) );
				Assert.Contains( "Pressure 1=52.4 mbar", info );
				// Fields present only in M-1001 must not carry over.
				Assert.DoesNotContain( info, l => l.StartsWith( "Tester name" ) || l.StartsWith( "CO2 max." ) || l.StartsWith( "Mass uncertainty" ) );
			}
		}

		[Fact]
		public void StateEventOnlyWhenTheIDTurnsEmptyOrSet()
		{
			Obbera.Modul.Measurement.ViewMeasurement view = new Obbera.Modul.Measurement.ViewMeasurement();
			List<bool> raised = new List<bool>();
			view.ModulStateChanged += ( s, b ) => raised.Add( b );
			view.SetActualMeasurement( "A7" );
			view.SetActualMeasurement( "B2" );
			Assert.True( view.IsEnabled() );
			view.SetActualMeasurement( "" );
			// Moving from A7 to B2 raises nothing. Only the change from empty to set and back
			// again raises the event.
			Assert.Equal( new[] { true, false }, raised );
			Assert.False( view.IsEnabled() );
		}
	}
}
