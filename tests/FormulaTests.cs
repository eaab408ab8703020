/*
 * Covers formulas in the measurement view: input fields whose last line is computed from the
 * others, extra table columns defined by a formula, and the FormulaInterpreter on its own. Input
 * and column definitions are seeded in Config, values typed through Box reach the view at once,
 * and a second Host on the same database shows what was stored.
 */
using System.Linq;
using System.Windows.Forms;
using Obbera.Base;
using Obbera.DB;
using Obbera.UI.Controls;
using Obbera.UI.Graph;
using Xunit;

namespace Obbera.Tests
{
	public class FormulaTests
	{
		/// <summary>
		/// There are three input lines; the last, Total, is computed from Mean[ppm CO], Volume and
		/// Factor, and is shown with two decimals.
		/// </summary>
		private const string Inputs = "Volume$Volume$$1$Factor$Factor$$0$Result$Total$Mean[ppm CO] * Volume / Factor$2";

		private static TextBox Box( Host host, int iLine )
		{
			return Host.FindAll<TextBox>( host.Find<TEntryMask>() )[iLine];
		}

		[Fact]
		public void InputFieldsComputeAndAreKept()
		{
			Database database = TestDb.Create();
			new Config( database ).setValueLong( "InputFields.350", Inputs );
			FieldList stored = new FieldList();
			stored.AddField( "Volume", "2" );
			stored.AddField( "Factor", "4" );
			new Measurement( database ).SetApplicationData( "M-1001", stored );
			using ( Host host = new Host( database, "M-1001" ) )
			{
				// The mean CO of M-1001 is 53.7, so 53.7 * 2 / 4 = 26.85; Volume 4 then gives 53.7
				// * 4 / 4 = 53.70.
				Assert.Equal( "26.85", Box( host, 2 ).Text );
				Box( host, 0 ).Text = "4";
				Assert.Equal( "53.70", Box( host, 2 ).Text );
				// A Factor that is not a number leaves the last result in place.
				Box( host, 1 ).Text = "x";
				Assert.Equal( "53.70", Box( host, 2 ).Text );
			}
			using ( Host host = new Host( database, "M-1001" ) )
			{
				// The typed Volume was stored with the measurement and shows again on reopening.
				Assert.Equal( "4", Box( host, 0 ).Text );
			}
		}

		[Fact]
		public void FormulaColumnShowsAndFollowsTheInputs()
		{
			Database database = TestDb.Create();
			Config config = new Config( database );
			config.setValueLong( "InputFields.350", Inputs );
			config.setValueLong( "AdditionalColumns.350", "ppm COx$ppm CO" );
			// ppm COx is new while ppm CO already exists with a formula that does not compile; the
			// table ends with five columns, ppm COx last.
			config.setValueLong( "Formula.350.ppm COx", "[ppm CO] * [Factor];0" );
			config.setValueLong( "Formula.350.ppm CO", "[ppm CO] *;0" );
			using ( Host host = new Host( database, "M-1001" ) )
			{
				TDataList data = host.Find<TDataList>( l => l.Dock == DockStyle.Top );
				Assert.Equal( "ppm COx", data.Columns[4].Text );
				Assert.Equal( 5, data.Columns.Count );
				Assert.Equal( "*250", data.Items[2].SubItems[2].Text );
				// Factor 4 fills the new column: 250 * 4 = 1000 in row 2 and 12 * 4 = 48 in row 0;
				// the graph gains it as its last curve and the result list shows it too.
				Box( host, 1 ).Text = "4";
				Assert.Equal( "1000", data.Items[2].SubItems[4].Text );
				Assert.Equal( "48", data.Items[0].SubItems[4].Text );
				Assert.Equal( "ppm COx", host.Find<TGraph>().Items.Last().Caption );
				TDataList results = host.Find<TDataList>( l => l.Dock == DockStyle.Fill );
				Assert.Equal( "1000", results.Items[1].SubItems[4].Text );
			}
			// an existing column before a new one
			config.setValueLong( "AdditionalColumns.350", "ppm CO$ppm COx" );
			using ( Host host = new Host( database, "M-1001" ) )
			{
				Assert.Equal( "ppm COx", host.Find<TDataList>( l => l.Dock == DockStyle.Top ).Columns[4].Text );
			}
		}

		[Fact]
		public void FormulaColumnThatDoesNotCompileStaysEmpty()
		{
			Database database = TestDb.Create();
			Config config = new Config( database );
			foreach ( string strType in new[] { "350", "320" } )
			{
				config.setValueLong( "AdditionalColumns." + strType, "X" );
				config.setValueLong( "Formula." + strType + ".X", "[ppm CO] * ;0" );
			}
			using ( Host host = new Host( database, "M-1001" ) )
			{
				host.ShowTab( "Table" );
				Assert.Equal( new[] { "The table was copied to the clipboard." }, Modal.Run( () => host.Click( "Clipboard" ) ) );
				Assert.EndsWith( "\t3.05\t\t", Clipboard.GetText().Split( new[] { "\r\n" }, System.StringSplitOptions.None )[3] );
			}
			// A single row is shown as a list of value and caption, the empty column too
			using ( Host host = new Host( database, "M-1002" ) )
			{
				// The single-row view is found as the TDisplayList holding three fields.
				FieldList single = host.Find<TDisplayList>( l => l.FieldList.Count == 3 ).FieldList;
				Assert.Equal( new[] { "", "X" }, new[] { single.GetFieldName( 2 ), single.GetField( 2 ) } );
			}
		}

		private static bool Evaluate( string strFormula, out float fValue, params string[] variables )
		{
			FormulaInterpreter interpreter = new FormulaInterpreter();
			interpreter.Variables = new FieldList();
			// Names and values come in pairs; an odd last argument is ignored.
			for ( int i = 0; i + 1 < variables.Length; i += 2 )
			{
				interpreter.Variables.AddField( variables[i], variables[i + 1] );
			}
			fValue = 0;
			// fValue starts at 0, and the returned bool tells whether the interpreter could
			// compute a value.
			return interpreter.Evaluate( strFormula, ref fValue );
		}

		[Fact]
		public void InterpreterRules()
		{
			float f;
			// Precedence gives 2 + 12 - 2 = 12, unary minus gives -5 * -2 = 10, and names with
			// brackets and spaces are variables: 1.5 + 4 * 0.5 = 3.5.
			Assert.True( Evaluate( "2 + 3 * 4 - 6 / 3", out f ) );
			Assert.Equal( 12f, f );
			Assert.True( Evaluate( "-(2 + 3) * -2", out f ) );
			Assert.Equal( 10f, f );
			Assert.True( Evaluate( "MinRange1[ppm CO] + Mean[ppm CO] * 0.5", out f, "Mean[ppm CO]", "4", "MinRange1[ppm CO]", "1.5" ) );
			Assert.Equal( 3.5f, f );
		}

		[Fact]
		public void InterpreterRefusesWhatItCannotCompute()
		{
			float f;
			// Refused are empty text, a dangling operator, an unclosed bracket, a variable not in
			// the list, and a variable whose value is not a number.
			Assert.False( Evaluate( "", out f ) );
			Assert.False( Evaluate( "2 +", out f ) );
			Assert.False( Evaluate( "(2", out f ) );
			Assert.False( Evaluate( "Mean[O2] * 2", out f, "Mean[CO]", "1" ) );
			Assert.False( Evaluate( "Mean[CO] * 2", out f, "Mean[CO]", "-" ) );
		}
	}
}
