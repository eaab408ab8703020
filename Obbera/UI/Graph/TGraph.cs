using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Obbera.UI.Graph
{
	/// <summary>
	/// Eine Kurve: Paare (Minuten seit dem Start, Wert) und ihre Y-Skala
	/// </summary>
	public class TGraphItem
	{
		public TGraphItem( ArrayList values, string strCaption )
		{
			Values = values;
			Caption = strCaption;
			Legend = strCaption;
			Autoscale = true;
			Visible = true;
			PrecisionAutoscale = 1.0;
		}

		public ArrayList Values { get; private set; }
		public string Caption { get; private set; }
		public string Legend { get; set; }
		public Color Color { get; set; }
		public bool Visible { get; set; }
		public bool Autoscale { get; set; }
		public double MinAutoscale { get; set; }
		public double MaxAutoscale { get; set; }
		public double PrecisionAutoscale { get; set; }
		public double YMin { get; set; }
		public double YMax { get; set; }

		/// <summary>
		/// Skala von min bis max, auf ganze Vielfache der Genauigkeit erweitert
		/// </summary>
		public void SetYScale( double dMin, double dMax, double dPrecision )
		{
			if ( dPrecision <= 0 )
			{
				dPrecision = 1.0;
			}
			if ( dMin > dMax )
			{
				dMin = 0;
				dMax = dPrecision;
			}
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
		private TGraph m_graph;

		internal TGraphItemCollection( TGraph graph )
		{
			m_graph = graph;
		}

		public TGraphItem Add( ArrayList values, string strCaption )
		{
			TGraphItem item = new TGraphItem( values, strCaption );
			item.Color = TGraph.DefaultColors[Count % TGraph.DefaultColors.Length];
			Add( item );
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
		private double m_dMinutes = 1.0;
		private int m_iTicksY = 10;

		public TGraph()
		{
			Items = new TGraphItemCollection( this );
			BackColor = Color.White;
			SetStyle( ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint, true );
		}

		public TGraphItemCollection Items { get; private set; }

		public string Settings { get; set; }

		/// <summary>
		/// X-Achse in Minuten seit dem Start statt in Uhrzeit
		/// </summary>
		public bool ShowXMinutes { get; set; }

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

		public Bitmap GetBitmap( bool bColor )
		{
			throw new NotImplementedException();
		}

		protected override void OnPaint( PaintEventArgs e )
		{
			base.OnPaint( e );
			Draw( e.Graphics, ClientRectangle );
		}

		/// <summary>
		/// Zeichnet Achsen und Kurven; die Y-Beschriftung gilt für die erste sichtbare Kurve
		/// </summary>
		private void Draw( Graphics g, Rectangle rect )
		{
			Rectangle plot = new Rectangle( rect.Left + 60, rect.Top + 10 + Font.Height * ( 1 + Items.Count / 4 ), rect.Width - 80, 0 );
			plot.Height = rect.Bottom - 30 - plot.Top;
			if ( plot.Width <= 0 || plot.Height <= 0 )
			{
				return;
			}
			g.DrawRectangle( Pens.Black, plot );
			TGraphItem first = Items.Find( delegate( TGraphItem i ) { return i.Visible; } );
			for ( int t = 0; t <= m_iTicksY; t++ )
			{
				float fY = plot.Bottom - t * plot.Height / (float)m_iTicksY;
				g.DrawLine( Pens.LightGray, plot.Left, fY, plot.Right, fY );
				if ( first != null )
				{
					double dValue = first.YMin + t * ( first.YMax - first.YMin ) / m_iTicksY;
					g.DrawString( dValue.ToString( "G4" ), Font, Brushes.Black, rect.Left + 2, fY - Font.Height / 2 );
				}
			}
			for ( int t = 0; t <= 5; t++ )
			{
				double dMinute = t * m_dMinutes / 5;
				float fX = plot.Left + t * plot.Width / 5f;
				string strLabel = ShowXMinutes ? dMinute.ToString( "F1" ) : m_dateStart.AddMinutes( dMinute ).ToString( "T" );
				g.DrawString( strLabel, Font, Brushes.Black, fX - 20, plot.Bottom + 4 );
			}
			int iLegend = 0;
			foreach ( TGraphItem item in Items )
			{
				if ( !item.Visible )
				{
					continue;
				}
				using ( Pen pen = new Pen( item.Color, 1.5f ) )
				{
					float fLegendX = rect.Left + 60 + ( iLegend % 4 ) * ( rect.Width - 80 ) / 4f;
					float fLegendY = rect.Top + 4 + ( iLegend / 4 ) * Font.Height;
					g.DrawLine( pen, fLegendX, fLegendY + Font.Height / 2, fLegendX + 15, fLegendY + Font.Height / 2 );
					g.DrawString( item.Legend, Font, Brushes.Black, fLegendX + 18, fLegendY );
					iLegend++;
					List<PointF> points = new List<PointF>();
					double dRange = ( item.YMax > item.YMin ) ? item.YMax - item.YMin : 1.0;
					for ( int i = 0; i + 1 < item.Values.Count; i += 2 )
					{
						double dX = (double)item.Values[i];
						double dY = (double)item.Values[i + 1];
						points.Add( new PointF( (float)( plot.Left + dX / m_dMinutes * plot.Width ),
							(float)( plot.Bottom - ( dY - item.YMin ) / dRange * plot.Height ) ) );
					}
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

	/// <summary>
	/// Einstellungen eines Diagramms
	/// </summary>
	public class TGraphDialogEx : Form
	{
		public TGraphDialogEx( TGraph graph )
		{
			throw new NotImplementedException();
		}
	}

	/// <summary>
	/// Farbband von Grün nach Rot mit Marke
	/// </summary>
	public class ColorBand
	{
		public float Value { get; set; }
		public bool Single { get; set; }
		public string Text { get; set; }
		public string[] Labels { get; set; }

		public Bitmap Bitmap
		{
			get { throw new NotImplementedException(); }
		}
	}
}
