/*
 * Builds a modal settings form for a TGraph with one row per item, in item order: shown, legend,
 * colour, automatic scale and the fixed bounds, plus a choice of clock or minutes for the X axis.
 * The controls are filled from the chart's current state when the form is built. OnOK turns them
 * into the same XML that TGraph.Settings reads and assigns it, so the chart applies the changes
 * itself. Cancel writes nothing.
 */
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using Obbera.Base;

namespace Obbera.UI.Graph
{
	/// <summary>
	/// Einstellungen eines Diagramms: je Kanal gezeigt, Legende, Farbe, automatische oder feste
	/// Skala; die X-Achse als Uhrzeit oder Minuten. OK übernimmt sie in die Einstellungen.
	/// </summary>
	public class TGraphDialogEx : Form
	{
		private TGraph m_graph;
		private RadioButton m_radioMinutes;
		private CheckBox[] m_checkShown;
		private TextBox[] m_textLegend;
		private Button[] m_buttonColor;
		private CheckBox[] m_checkAuto;
		private TextBox[] m_textMin;
		private TextBox[] m_textMax;

		public TGraphDialogEx( TGraph graph )
		{
			m_graph = graph;
			int iCount = graph.Items.Count;
			Text = Localize.GetText( "TGraphDialogEx.Title" );
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			// The height grows by 28 pixels per row, the same step used for the row tops below.
			ClientSize = new Size( 640, 110 + 28 * iCount );

			// The column headings and the row controls share the left positions in iLefts, one per
			// heading.
			string[] strHeads = { "Shown", "Legend", "Color", "AutoScale", "Min", "Max" };
			int[] iLefts = { 10, 180, 340, 420, 500, 570 };
			for ( int c = 0; c < strHeads.Length; c++ )
			{
				Controls.Add( NewControl( new Label(), Localize.GetText( "TGraphDialogEx." + strHeads[c] ), iLefts[c], 10, 65 ) );
			}
			m_checkShown = new CheckBox[iCount];
			m_textLegend = new TextBox[iCount];
			m_buttonColor = new Button[iCount];
			m_checkAuto = new CheckBox[iCount];
			m_textMin = new TextBox[iCount];
			m_textMax = new TextBox[iCount];
			for ( int i = 0; i < iCount; i++ )
			{
				TGraphItem item = graph.Items[i];
				int iTop = 35 + 28 * i;
				m_checkShown[i] = (CheckBox)NewControl( new CheckBox(), item.Caption, iLefts[0], iTop, 165 );
				m_checkShown[i].Checked = item.Visible;
				m_textLegend[i] = (TextBox)NewControl( new TextBox(), item.Legend, iLefts[1], iTop, 150 );
				m_buttonColor[i] = (Button)NewControl( new Button(), string.Empty, iLefts[2], iTop, 70 );
				m_buttonColor[i].BackColor = item.Color;
				m_buttonColor[i].Click += OnColorClick;
				m_checkAuto[i] = (CheckBox)NewControl( new CheckBox(), string.Empty, iLefts[3], iTop, 70 );
				m_checkAuto[i].Checked = item.Autoscale;
				// The bounds are shown in the user's culture, and OnOK parses them back with the
				// same culture.
				m_textMin[i] = (TextBox)NewControl( new TextBox(), item.YMin.ToString( CultureInfo.CurrentCulture ), iLefts[4], iTop, 60 );
				m_textMax[i] = (TextBox)NewControl( new TextBox(), item.YMax.ToString( CultureInfo.CurrentCulture ), iLefts[5], iTop, 60 );
			}
			int iBottom = 35 + 28 * iCount;
			Controls.Add( NewControl( new Label(), Localize.GetText( "TGraphDialogEx.XAxis" ), 10, iBottom + 4, 80 ) );
			RadioButton radioClock = (RadioButton)NewControl( new RadioButton(), Localize.GetText( "TGraphDialogEx.Clock" ), 100, iBottom, 100 );
			m_radioMinutes = (RadioButton)NewControl( new RadioButton(), Localize.GetText( "TGraphDialogEx.Minutes" ), 210, iBottom, 100 );
			// The radio buttons take the chart's effective axis mode, which already accounts for
			// loaded settings.
			m_radioMinutes.Checked = graph.XMinutes;
			radioClock.Checked = !graph.XMinutes;

			Button buttonOK = (Button)NewControl( new Button(), Localize.GetText( "TGraphDialogEx.OK" ), 420, iBottom + 35, 100 );
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.Click += OnOK;
			Button buttonCancel = (Button)NewControl( new Button(), Localize.GetText( "TGraphDialogEx.Cancel" ), 530, iBottom + 35, 100 );
			buttonCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
		}

		/// <summary>
		/// Sets the text and a bounding box 24 pixels high, then adds the control to the form. The
		/// returned control is therefore already placed.
		/// </summary>
		private Control NewControl( Control control, string strText, int iLeft, int iTop, int iWidth )
		{
			control.Text = strText;
			control.Bounds = new Rectangle( iLeft, iTop, iWidth, 24 );
			Controls.Add( control );
			return control;
		}

		private void OnColorClick( object sender, System.EventArgs e )
		{
			Button button = (Button)sender;
			using ( ColorDialog dialog = new ColorDialog() )
			{
				dialog.Color = button.BackColor;
				if ( dialog.ShowDialog( this ) == DialogResult.OK )
				{
					button.BackColor = dialog.Color;
				}
			}
		}

		/// <summary>
		/// Schreibt die Auswahl als Einstellungen in das Diagramm; eine feste Skala, deren Grenzen
		/// keine Zahlen sind, bleibt automatisch
		/// </summary>
		private void OnOK( object sender, System.EventArgs e )
		{
			// The XML has no declaration, and Settings loads it the same way as the chart's own
			// output.
			StringBuilder sb = new StringBuilder( "<TGraphSettings><XAxis>" + ( m_radioMinutes.Checked ? "Minutes" : "Clock" ) + "</XAxis>" );
			for ( int i = 0; i < m_checkShown.Length; i++ )
			{
				TGraphItem item = m_graph.Items[i];
				double dMin = 0;
				double dMax = 0;
				// A row counts as automatic when its box is ticked or when either bound fails to
				// parse. For example, Min 0 and Max abc with the box cleared still writes
				// AutoScale 1.
				bool bAuto = m_checkAuto[i].Checked
					|| !double.TryParse( m_textMin[i].Text, NumberStyles.Float, CultureInfo.CurrentCulture, out dMin )
					|| !double.TryParse( m_textMax[i].Text, NumberStyles.Float, CultureInfo.CurrentCulture, out dMax );
				// A shown row keeps its curve number, or gets its 1-based position if it was
				// hidden. A hidden row gets 0.
				int iCurve = m_checkShown[i].Checked ? ( item.Curve != 0 ? item.Curve : i + 1 ) : 0;
				// The legend is always written, even when it equals the caption.
				sb.Append( TGraph.ChannelXml( i + 1, bAuto, dMin, dMax, iCurve, m_textLegend[i].Text, m_buttonColor[i].BackColor ) );
			}
			// Assigning Settings replaces all stored settings, applies them to every item and
			// repaints.
			m_graph.Settings = sb.Append( "</TGraphSettings>" ).ToString();
		}
	}
}
