/*
 * Draws time series as a WinForms line chart. Each TGraphItem holds alternating (minutes since
 * start, value) entries and its own Y range, and TGraphItemCollection numbers and colours new
 * items. TGraph paints every visible item against one shared time axis. Per-channel settings
 * travel as an XML string: the Settings setter parses it into m_channels, keyed by channel number,
 * and applies it to the current items, while items added later pick up their channel from the same
 * dictionary through ApplySettings. Screen painting and GetBitmap both go through Draw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace Obbera.UI.Graph
{
	/// <summary>
	/// Eine Kurve: Paare (Minuten seit dem Start, Wert) und ihre Y-Skala
	/// </summary>
	public class TGraphItem
	{
		/// <summary>
		/// The curve number starts as the caller's number, so an item added through the collection,
		/// which passes at least 1, is visible. Legend starts equal to the caption.
		/// </summary>
		public TGraphItem( ArrayList values, string strCaption, int iNumber )
		{
			Values = values;
			Caption = strCaption;
			Legend = strCaption;
			Curve = iNumber;
			Autoscale = true;
			PrecisionAutoscale = 1.0;
		}

		/// <summary>
		/// Values is read in pairs: even indices hold X in minutes and odd indices hold Y. Draw
		/// unboxes every element with a cast to double, so each element must be a boxed double.
		/// </summary>
		public ArrayList Values { get; private set; }
		public string Caption { get; private set; }
		public string Legend { get; set; }
		public Color Color { get; set; }
		/// <summary>
		/// Nummer der Kurve, 0 = nicht gezeichnet
		/// </summary>
		public int Curve { get; set; }
		public bool Autoscale { get; set; }
		/// <summary>
		/// The three autoscale values are read only when ApplySettings returns an item to automatic
		/// scaling, where they rebuild YMin and YMax through SetYScale.
		/// </summary>
		public double MinAutoscale { get; set; }
		public double MaxAutoscale { get; set; }
		public double PrecisionAutoscale { get; set; }
		public double YMin { get; set; }
		public double YMax { get; set; }

		public bool Visible
		{
			get { return Curve != 0; }
		}

		/// <summary>
		/// Skala von min bis max, auf ganze Vielfache der Genauigkeit erweitert
		/// </summary>
		public void SetYScale( double dMin, double dMax, double dPrecision )
		{
			// A precision of zero or less becomes 1, and reversed bounds become 0..precision, so
			// the resulting scale always has some width.
			if ( dPrecision <= 0 )
			{
				dPrecision = 1.0;
			}
			if ( dMin > dMax )
			{
				dMin = 0;
				dMax = dPrecision;
			}
			// Bounds are rounded outward to multiples of the precision, so min 3.2 and max 17.5
			// with precision 5 give 0..20. Equal bounds on a multiple, such as 10 and 10, would
			// give zero width and are widened to 10..15 below.
			YMin = Math.Floor( dMin / dPrecision ) * dPrecision;
			YMax = Math.Ceiling( dMax / dPrecision ) * dPrecision;
			if ( YMax <= YMin )
			{
				YMax = YMin + dPrecision;
			}
		}
	}

	/// <summary>
	/// Die Kurven eines Diagramms
	/// </summary>
	public class TGraphItemCollection : List<TGraphItem>
	{
		/// <summary>
		/// This is the owning chart, used by Add to apply stored channel settings and to repaint.
		/// </summary>
		private TGraph m_graph;

		internal TGraphItemCollection( TGraph graph )
		{
			m_graph = graph;
		}

		/// <summary>
		/// Neue Kurve; zuvor gesetzte Einstellungen ihres Kanals gelten für sie
		/// </summary>
		public TGraphItem Add( ArrayList values, string strCaption )
		{
			// The channel number is the 1-based position Count + 1, and the default colours repeat
			// every eight items. The item must be in the list before ApplySettings runs, because
			// that method finds its channel through IndexOf.
			TGraphItem item = new TGraphItem( values, strCaption, Count + 1 );
			item.Color = TGraph.DefaultColors[Count % TGraph.DefaultColors.Length];
			Add( item );
			m_graph.ApplySettings( item );
			m_graph.Invalidate();
			return item;
		}
	}

	/// <summary>
	/// Liniendiagramm über der Zeitachse
	/// </summary>
	public class TGraph : Control
	{
		internal static readonly Color[] DefaultColors = { Color.Blue, Color.Red, Color.Green, Color.DarkOrange, Color.Purple, Color.Brown, Color.Teal, Color.Magenta };

		private DateTime m_dateStart;
		/// <summary>
		/// This is the length of the X axis in minutes. SetScaleX keeps it above zero because Draw
		/// divides by it.
		/// </summary>
		private double m_dMinutes = 1.0;
		/// <summary>
		/// This is the number of grid steps on the Y axis. The setter keeps it at least 1 because
		/// Draw divides by it.
		/// </summary>
		private int m_iTicksY = 10;
		private bool m_bShowXMinutes;
		/// <summary>
		/// This holds the XAxis text from the last Settings string, or null when there was none.
		/// XMinutes prefers it over m_bShowXMinutes.
		/// </summary>
		private string m_strXAxis;
		/// <summary>
		/// These are the Channel elements of the last Settings string, keyed by Number. A later
		/// element with the same number replaces an earlier one.
		/// </summary>
		private Dictionary<int, XmlNode> m_channels = new Dictionary<int, XmlNode>();

		public TGraph()
		{
			Items = new TGraphItemCollection( this );
			BackColor = Color.White;
			// Layout depends on the control size, so ResizeRedraw repaints the whole chart on
			// every resize. Double buffering with all painting in WM_PAINT keeps the repaint from
			// flickering.
			SetStyle( ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint, true );
		}

		public TGraphItemCollection Items { get; private set; }

		/// <summary>
		/// X-Achse in Minuten seit dem Start, wenn die Einstellungen nichts anderes sagen
		/// </summary>
		public bool ShowXMinutes
		{
			set
			{
				m_bShowXMinutes = value;
				Invalidate();
			}
		}

		/// <summary>
		/// X-Achse in Minuten (sonst Uhrzeit): aus der Einstellung XAxis, sonst ShowXMinutes
		/// </summary>
		public bool XMinutes
		{
			// Any XAxis text other than exactly Minutes, including Clock, means clock time.
			get { return ( m_strXAxis == null ) ? m_bShowXMinutes : m_strXAxis == "Minutes"; }
		}

		public int TicksY
		{
			set { m_iTicksY = Math.Max( 1, value ); }
		}

		/// <summary>
		/// X-Achse vom Startzeitpunkt über die gegebenen Minuten
		/// </summary>
		public void SetScaleX( DateTime dateStart, double dMinutes )
		{
			m_dateStart = dateStart;
			m_dMinutes = ( dMinutes > 0 ) ? dMinutes : 1.0;
			Invalidate();
		}

		/// <summary>
		/// Einstellungen als XML: TGraphSettings mit XAxis (Clock oder Minutes) und je Kanal
		/// Number, AutoScale (1, oder 0 mit Min und Max), Curve (0 = nicht gezeichnet), Legend (nur
		/// wenn sie nicht die Beschriftung des Kanals ist) und Color ("a,r,g,b")
		/// </summary>
		public string Settings
		{
			get
			{
				StringBuilder sb = new StringBuilder( "<?xml version=\"1.0\" encoding=\"utf-16\"?><TGraphSettings>" );
				sb.Append( "<XAxis>" + ( XMinutes ? "Minutes" : "Clock" ) + "</XAxis>" );
				for ( int i = 0; i < Items.Count; i++ )
				{
					TGraphItem item = Items[i];
					// Channels are numbered by list position. The legend is written only when it
					// differs from the caption, and Min and Max are written only for a fixed
					// scale.
					sb.Append( ChannelXml( i + 1, item.Autoscale, item.YMin, item.YMax, item.Curve, ( item.Legend != item.Caption ) ? item.Legend : null, item.Color ) );
				}
				return sb.Append( "</TGraphSettings>" ).ToString();
			}
			set
			{
				// Old settings are dropped before parsing. A string that is not well-formed XML
				// therefore leaves no stored settings, and the method returns without touching the
				// items or repainting.
				m_strXAxis = null;
				m_channels.Clear();
				XmlDocument document = new XmlDocument();
				try
				{
					document.LoadXml( value );
				}
				catch ( XmlException )
				{
					return;
				}
				XmlNode xAxis = document.SelectSingleNode( "/TGraphSettings/XAxis" );
				m_strXAxis = ( xAxis == null ) ? null : xAxis.InnerText;
				foreach ( XmlNode channel in document.SelectNodes( "/TGraphSettings/Channel" ) )
				{
					int iNumber;
					// Channels whose Number is missing or not an integer are skipped.
					if ( int.TryParse( Text( channel, "Number" ), out iNumber ) )
					{
						m_channels[iNumber] = channel;
					}
				}
				// Existing items are updated here, and items added later get their settings in
				// Add.
				foreach ( TGraphItem item in Items )
				{
					ApplySettings( item );
				}
				Invalidate();
			}
		}

		/// <summary>
		/// Ein Kanal der Einstellungen als XML
		/// </summary>
		public static string ChannelXml( int iNumber, bool bAutoScale, double dMin, double dMax, int iCurve, string strLegend, Color color )
		{
			// Min and Max are written with the invariant culture so that ApplySettings can read
			// them back under any user locale. The legend is escaped because it is free text.
			string strXml = "<Channel><Number>" + iNumber + "</Number><AutoScale>" + ( bAutoScale ? "1" : "0" ) + "</AutoScale>";
			if ( !bAutoScale )
			{
				strXml += "<Min>" + dMin.ToString( CultureInfo.InvariantCulture ) + "</Min><Max>" + dMax.ToString( CultureInfo.InvariantCulture ) + "</Max>";
			}
			strXml += "<Curve>" + iCurve + "</Curve>";
			if ( strLegend != null )
			{
				strXml += "<Legend>" + SecurityElement.Escape( strLegend ) + "</Legend>";
			}
			// The colour is written as alpha, red, green, blue, so opaque blue becomes
			// 255,0,0,255. ApplySettings reads it back in the same order with Color.FromArgb.
			return strXml + "<Color>" + color.A + "," + color.R + "," + color.G + "," + color.B + "</Color></Channel>";
		}

		/// <summary>
		/// Returns the inner text of the named child, or null when the child is absent. Callers can
		/// therefore test for presence, and TryParse treats a missing child as a failure.
		/// </summary>
		private static string Text( XmlNode node, string strName )
		{
			XmlNode child = node.SelectSingleNode( strName );
			return ( child == null ) ? null : child.InnerText;
		}

		/// <summary>
		/// Übernimmt die Einstellungen des Kanals der Kurve, soweit sie da sind
		/// </summary>
		internal void ApplySettings( TGraphItem item )
		{
			XmlNode channel;
			// The channel number is the item's 1-based position. An item without stored settings
			// keeps all its current values.
			if ( !m_channels.TryGetValue( Items.IndexOf( item ) + 1, out channel ) )
			{
				return;
			}
			int iCurve;
			// Curve and Legend are overwritten only when they are present and readable.
			if ( int.TryParse( Text( channel, "Curve" ), out iCurve ) )
			{
				item.Curve = iCurve;
			}
			if ( Text( channel, "Legend" ) != null )
			{
				item.Legend = Text( channel, "Legend" );
			}
			// A colour is applied only when there are exactly four comma-separated parts.
			string[] strColor = ( Text( channel, "Color" ) ?? string.Empty ).Split( ',' );
			if ( strColor.Length == 4 )
			{
				item.Color = Color.FromArgb( int.Parse( strColor[0] ), int.Parse( strColor[1] ), int.Parse( strColor[2] ), int.Parse( strColor[3] ) );
			}
			double dMin, dMax;
			// A fixed scale needs AutoScale 0 and readable Min and Max values. For example, 0, -5
			// and 40 set YMin to -5 and YMax to 40 exactly as given, without rounding to the
			// precision.
			if ( Text( channel, "AutoScale" ) == "0" && double.TryParse( Text( channel, "Min" ), NumberStyles.Float, CultureInfo.InvariantCulture, out dMin )
				&& double.TryParse( Text( channel, "Max" ), NumberStyles.Float, CultureInfo.InvariantCulture, out dMax ) )
			{
				item.Autoscale = false;
				item.YMin = dMin;
				item.YMax = dMax;
			}
			else if ( !item.Autoscale )
			{
				// Otherwise an item that had a fixed scale returns to automatic scaling, with its
				// range rebuilt from the autoscale values. An item that was already automatic
				// keeps its current range.
				item.Autoscale = true;
				item.SetYScale( item.MinAutoscale, item.MaxAutoscale, item.PrecisionAutoscale );
			}
		}

		/// <summary>
		/// Das Diagramm als Bild, farbig oder grau; null, wenn keine Kurve zu zeichnen ist
		/// </summary>
		public Bitmap GetBitmap( bool bColor )
		{
			// Returns null when every item has curve number 0.
			if ( !Items.Exists( delegate( TGraphItem i ) { return i.Visible; } ) )
			{
				return null;
			}
			// A control of 100 pixels or less in either direction is drawn at 800 by 500 instead
			// of its own size.
			Size size = ( Width > 100 && Height > 100 ) ? Size : new Size( 800, 500 );
			Bitmap bitmap = new Bitmap( size.Width, size.Height );
			using ( Graphics g = Graphics.FromImage( bitmap ) )
			{
				g.Clear( Color.White );
				Draw( g, new Rectangle( Point.Empty, size ), bColor );
			}
			return bitmap;
		}

		protected override void OnPaint( PaintEventArgs e )
		{
			base.OnPaint( e );
			Draw( e.Graphics, ClientRectangle, true );
		}

		/// <summary>
		/// Zeichnet Legende, Achsen und Kurven; links neben dem Diagramm je sichtbare Kurve eine
		/// Spalte mit ihrer Y-Skala in ihrer Farbe
		/// </summary>
		private void Draw( Graphics g, Rectangle rect, bool bColor )
		{
			// Only items with a non-zero curve number are drawn, in list order. That order also
			// fixes the order of the scale columns and the legend entries.
			List<TGraphItem> visible = Items.FindAll( delegate( TGraphItem i ) { return i.Visible; } );
			Color[] colors = new Color[visible.Count];
			string[,] strScales = new string[visible.Count, m_iTicksY + 1];
			float[] fScaleWidths = new float[visible.Count];
			for ( int n = 0; n < visible.Count; n++ )
			{
				// The grey version uses the weighted sum 0.3 R + 0.59 G + 0.11 B, so pure red
				// becomes grey 76.
				int iGrey = (int)( visible[n].Color.R * 0.3 + visible[n].Color.G * 0.59 + visible[n].Color.B * 0.11 );
				colors[n] = bColor ? visible[n].Color : Color.FromArgb( iGrey, iGrey, iGrey );
				for ( int t = 0; t <= m_iTicksY; t++ )
				{
					// Tick labels run from YMin to YMax in m_iTicksY equal steps, with four
					// significant digits. Each scale column is as wide as its widest label plus 8
					// pixels.
					strScales[n, t] = ( visible[n].YMin + t * ( visible[n].YMax - visible[n].YMin ) / m_iTicksY ).ToString( "G4" );
					fScaleWidths[n] = Math.Max( fScaleWidths[n], g.MeasureString( strScales[n, t], Font ).Width + 8 );
				}
			}
			int iScales = (int)Math.Ceiling( fScaleWidths.Sum() );
			// The plot starts to the right of all scale columns and below one legend line for
			// every four visible items, so five items reserve two lines. The bottom margin of 30
			// leaves room for the X labels.
			Rectangle plot = new Rectangle( rect.Left + 10 + iScales, rect.Top + 10 + Font.Height * ( 1 + ( visible.Count - 1 ) / 4 ), rect.Width - 30 - iScales, 0 );
			plot.Height = rect.Bottom - 30 - plot.Top;
			// When the rectangle is too small for the margins, nothing is drawn.
			if ( plot.Width <= 0 || plot.Height <= 0 )
			{
				return;
			}
			g.DrawRectangle( Pens.Black, plot );
			for ( int t = 0; t <= m_iTicksY; t++ )
			{
				float fY = plot.Bottom - t * plot.Height / (float)m_iTicksY;
				g.DrawLine( Pens.LightGray, plot.Left, fY, plot.Right, fY );
				// Scale columns are laid out from left to right. Each label is right-aligned 4
				// pixels before its column's right edge and centred on its grid line.
				float fRight = rect.Left + 10;
				for ( int n = 0; n < visible.Count; n++ )
				{
					fRight += fScaleWidths[n];
					using ( Brush brush = new SolidBrush( colors[n] ) )
					using ( StringFormat format = new StringFormat { Alignment = StringAlignment.Far } )
					{
						g.DrawString( strScales[n, t], Font, brush, fRight - 4, fY - Font.Height / 2, format );
					}
				}
			}
			// The X axis always has six labels, at fifths of m_dMinutes. With 30 minutes they read
			// 0.0, 6.0 up to 30.0, or show the start time plus those minutes as clock time. The
			// last label is pulled left so it stays inside the rectangle.
			for ( int t = 0; t <= 5; t++ )
			{
				double dMinute = t * m_dMinutes / 5;
				float fX = plot.Left + t * plot.Width / 5f;
				string strLabel = XMinutes ? dMinute.ToString( "F1" ) : m_dateStart.AddMinutes( dMinute ).ToString( "T" );
				float fWidth = g.MeasureString( strLabel, Font ).Width;
				g.DrawString( strLabel, Font, Brushes.Black, Math.Min( rect.Right - fWidth, fX - fWidth / 2 ), plot.Bottom + 4 );
			}
			for ( int n = 0; n < visible.Count; n++ )
			{
				TGraphItem item = visible[n];
				using ( Pen pen = new Pen( colors[n], 1.5f ) )
				{
					// Legend entries fill four columns across the plot and wrap after every fourth
					// item, which matches the lines reserved above the plot.
					float fLegendX = plot.Left + ( n % 4 ) * plot.Width / 4f;
					float fLegendY = rect.Top + 4 + ( n / 4 ) * Font.Height;
					g.DrawLine( pen, fLegendX, fLegendY + Font.Height / 2, fLegendX + 15, fLegendY + Font.Height / 2 );
					g.DrawString( item.Legend, Font, Brushes.Black, fLegendX + 18, fLegendY );
					List<PointF> points = new List<PointF>();
					// A zero or reversed range is replaced by 1. Y then maps linearly, so YMin
					// falls on the bottom edge and YMax on the top edge.
					double dRange = ( item.YMax > item.YMin ) ? item.YMax - item.YMin : 1.0;
					// A trailing value that has no partner is ignored.
					for ( int i = 0; i + 1 < item.Values.Count; i += 2 )
					{
						double dX = (double)item.Values[i];
						double dY = (double)item.Values[i + 1];
						points.Add( new PointF( (float)( plot.Left + dX / m_dMinutes * plot.Width ),
							(float)( plot.Bottom - ( dY - item.YMin ) / dRange * plot.Height ) ) );
					}
					// A line needs at least two points. Clipping keeps values that lie outside the
					// scale inside the frame.
					if ( points.Count > 1 )
					{
						g.SetClip( plot );
						g.DrawLines( pen, points.ToArray() );
						g.ResetClip();
					}
				}
			}
		}
	}
}
