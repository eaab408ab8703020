using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Obbera.Base;
using Obbera.DB;

namespace Obbera.Report
{
	/// <summary>
	/// Art der Berichtsvorlage
	/// </summary>
	public enum ReportType
	{
		Measurement
	}

	public delegate void TChartEventHandler( object sender, TChartEventArgs e );

	/// <summary>
	/// Anforderung eines Bildes für einen Diagrammplatz des Berichts
	/// </summary>
	public class TChartEventArgs : EventArgs
	{
		public TChartEventArgs( string strParameter, bool bColor )
		{
			Parameter = strParameter;
			IsColor = bColor;
		}

		public string Parameter { get; private set; }
		public bool IsColor { get; private set; }
		public Bitmap Chart { get; set; }
	}

	/// <summary>
	/// Ein Textfeld einer Berichtsvorlage
	/// </summary>
	public class TReportField
	{
		public TReportField( XmlElement element )
		{
			Element = element;
		}

		internal XmlElement Element { get; private set; }

		/// <summary>
		/// Text mit den Platzhaltern [Name]
		/// </summary>
		public string Text
		{
			get { return Element.InnerText; }
		}
	}

	/// <summary>
	/// Zeichenfläche eines Berichts; Maße in Millimetern von der linken oberen Ecke des Blatts
	/// </summary>
	internal abstract class ReportCanvas
	{
		public const float PointsPerMM = 72f / 25.4f;

		public abstract void Text( string strText, float fX, float fY, float fSize, bool bBold );
		public abstract void Line( float fX1, float fY1, float fX2, float fY2 );
		public abstract void Fill( RectangleF rect, Color color );
		public abstract void Image( Image image, RectangleF rect );
	}

	/// <summary>
	/// Zeichnen auf eine GDI-Fläche in Punkten (so liegen Text und Linien auch beim Druck über
	/// CUPS richtig) oder, auf einem Bild, in dessen Pixeln (dort setzt Mono Text immer in Pixeln)
	/// </summary>
	internal class GdiCanvas : ReportCanvas
	{
		private Graphics m_g;
		private float m_fPerMM;

		public GdiCanvas( Graphics g ) : this( g, GraphicsUnit.Point, PointsPerMM )
		{
		}

		public GdiCanvas( Graphics g, GraphicsUnit unit, float fPerMM )
		{
			m_g = g;
			m_g.PageUnit = unit;
			m_fPerMM = fPerMM;
		}

		public override void Text( string strText, float fX, float fY, float fSize, bool bBold )
		{
			using ( Font font = new Font( FontFamily.GenericSansSerif, fSize / PointsPerMM * m_fPerMM, bBold ? FontStyle.Bold : FontStyle.Regular, m_g.PageUnit ) )
			{
				m_g.DrawString( strText, font, Brushes.Black, fX * m_fPerMM, fY * m_fPerMM );
			}
		}

		public override void Line( float fX1, float fY1, float fX2, float fY2 )
		{
			using ( Pen pen = new Pen( Color.Black, 0.5f ) )
			{
				m_g.DrawLine( pen, fX1 * m_fPerMM, fY1 * m_fPerMM, fX2 * m_fPerMM, fY2 * m_fPerMM );
			}
		}

		public override void Fill( RectangleF rect, Color color )
		{
			using ( Brush brush = new SolidBrush( color ) )
			{
				m_g.FillRectangle( brush, rect.X * m_fPerMM, rect.Y * m_fPerMM, rect.Width * m_fPerMM, rect.Height * m_fPerMM );
			}
		}

		public override void Image( Image image, RectangleF rect )
		{
			m_g.DrawImage( image, rect.X * m_fPerMM, rect.Y * m_fPerMM, rect.Width * m_fPerMM, rect.Height * m_fPerMM );
		}
	}

	/// <summary>
	/// Berichte aus Vorlagen. Eine Vorlage ist XML: &lt;Template&gt; mit Elementen Text (Platzhalter
	/// [Name] aus der Feldliste), Chart (Parameter für ChartNeeded) und Table (die Datentabelle, über
	/// so viele Seiten wie nötig); Attribute x, y, width, height in mm, bei Text size (pt) und bold.
	/// Text und Chart stehen auf der ersten Seite.
	/// </summary>
	public class TReport
	{
		public const float PageWidth = 210f;
		public const float PageHeight = 297f;
		private const float Margin = 15f;
		private const float TableFontSize = 8f;
		private const float RowHeight = 4.5f;
		private const float PreviewDpi = 150f;

		private Database m_database;
		private string m_strName;
		private XmlDocument m_template;
		private List<string> m_knownFields = new List<string>();
		private Dictionary<string, string> m_values;
		private DataTable m_data;
		private Dictionary<string, Bitmap> m_charts = new Dictionary<string, Bitmap>();
		private int m_iPrintPage;

		public event TChartEventHandler ChartNeeded;

		public TReport( Database database )
		{
			m_database = database;
			ReportFields = new List<TReportField>();
		}

		/// <summary>
		/// Paare (erste Zeile, Anzahl Zeilen); diese Zeilen der Tabelle werden markiert
		/// </summary>
		public int[] Ranges { get; set; }
		public bool NewFieldsFound { get; private set; }
		public List<TReportField> ReportFields { get; private set; }

		/// <summary>
		/// Lädt die Vorlage aus der Datenbank; false, wenn es sie nicht gibt oder sie kein XML ist
		/// </summary>
		public bool ReadTemplate( string strTemplateName, ReportType type, ProgramType programType )
		{
			DataTable table = m_database.Query( "SELECT Template, Fields FROM ReportTemplate WHERE Name = @p0", strTemplateName );
			if ( table.Rows.Count == 0 )
			{
				return false;
			}
			m_template = new XmlDocument();
			try
			{
				m_template.LoadXml( Convert.ToString( table.Rows[0][0] ) );
			}
			catch ( XmlException )
			{
				return false;
			}
			m_strName = strTemplateName;
			m_knownFields = new List<string>( Convert.ToString( table.Rows[0][1] ).Split( new char[] { '$' }, StringSplitOptions.RemoveEmptyEntries ) );
			ReportFields.Clear();
			foreach ( XmlElement element in m_template.SelectNodes( "/Template/Text" ) )
			{
				ReportFields.Add( new TReportField( element ) );
			}
			return true;
		}

		/// <summary>
		/// Speichert die Vorlage mit der Liste der bekannten Felder
		/// </summary>
		public void SaveTemplate( ReportType type, object reserved )
		{
			m_database.Execute( "UPDATE ReportTemplate SET Template = @p1, Fields = @p2, LastChange = @p3 WHERE Name = @p0",
				m_strName, m_template.OuterXml, string.Join( "$", m_knownFields ), DateTime.Now.ToString( "s" ) );
		}

		/// <summary>
		/// Übernimmt Felder und Daten für die Seiten; merkt neue Feldnamen
		/// </summary>
		internal void Prepare( FieldList[] fields, DataTable data )
		{
			m_values = new Dictionary<string, string>();
			m_data = data;
			m_charts.Clear();
			FieldList list = fields[0];
			for ( int i = 0; i < list.Count; i++ )
			{
				string strName = list.GetFieldName( i );
				if ( !m_values.ContainsKey( strName ) )
				{
					m_values[strName] = list.GetField( i ) ?? string.Empty;
				}
				if ( !m_knownFields.Contains( strName ) )
				{
					m_knownFields.Add( strName );
					NewFieldsFound = true;
				}
			}
		}

		/// <summary>
		/// Text mit ersetzten Platzhaltern; unbekannte Namen bleiben stehen
		/// </summary>
		internal string Replace( string strText )
		{
			int iOpen = 0;
			while ( ( iOpen = strText.IndexOf( '[', iOpen ) ) >= 0 )
			{
				int iClose = strText.IndexOf( ']', iOpen );
				string strValue;
				if ( iClose < 0 )
				{
					break;
				}
				if ( m_values.TryGetValue( strText.Substring( iOpen + 1, iClose - iOpen - 1 ), out strValue ) )
				{
					strText = strText.Substring( 0, iOpen ) + strValue + strText.Substring( iClose + 1 );
					iOpen += strValue.Length;
				}
				else
				{
					iOpen = iClose + 1;
				}
			}
			return strText;
		}

		private static float Attribute( XmlElement element, string strName, float fDefault )
		{
			float fValue;
			return float.TryParse( element.GetAttribute( strName ), NumberStyles.Float, CultureInfo.InvariantCulture, out fValue ) ? fValue : fDefault;
		}

		private XmlElement Table
		{
			get { return (XmlElement)m_template.SelectSingleNode( "/Template/Table" ); }
		}

		private int RowsOnPage( int iPage )
		{
			float fTop = ( iPage == 0 ) ? Attribute( Table, "y", Margin ) : Margin;
			return Math.Max( 1, (int)( ( PageHeight - Margin - fTop ) / RowHeight ) - 1 );
		}

		/// <summary>
		/// Anzahl der Seiten: eine, dazu die Seiten, über die die Tabelle weiterläuft
		/// </summary>
		internal int PageCount
		{
			get
			{
				if ( Table == null || m_data == null )
				{
					return 1;
				}
				int iPages = 1;
				for ( int iRows = m_data.Rows.Count - RowsOnPage( 0 ); iRows > 0; iRows -= RowsOnPage( iPages++ ) )
				{
				}
				return iPages;
			}
		}

		private Bitmap GetChart( string strParameter, bool bColor )
		{
			Bitmap chart;
			if ( !m_charts.TryGetValue( strParameter, out chart ) )
			{
				TChartEventArgs e = new TChartEventArgs( strParameter, bColor );
				if ( ChartNeeded != null )
				{
					ChartNeeded( this, e );
				}
				chart = e.Chart;
				m_charts[strParameter] = chart;
			}
			return chart;
		}

		/// <summary>
		/// Zeichnet eine Seite
		/// </summary>
		internal void DrawPage( ReportCanvas canvas, int iPage, bool bColor )
		{
			if ( iPage == 0 )
			{
				foreach ( XmlElement element in m_template.DocumentElement.ChildNodes.OfType<XmlElement>() )
				{
					float fX = Attribute( element, "x", Margin );
					float fY = Attribute( element, "y", Margin );
					if ( element.Name == "Text" )
					{
						float fSize = Attribute( element, "size", 10f );
						string[] lines = Replace( element.InnerText ).Split( '\n' );
						for ( int i = 0; i < lines.Length; i++ )
						{
							canvas.Text( lines[i].TrimEnd( '\r' ), fX, fY + i * fSize * 0.45f, fSize, element.GetAttribute( "bold" ) == "1" );
						}
					}
					else if ( element.Name == "Chart" )
					{
						Bitmap chart = GetChart( element.InnerText.Trim(), bColor );
						if ( chart != null )
						{
							RectangleF box = new RectangleF( fX, fY, Attribute( element, "width", 50f ), Attribute( element, "height", 30f ) );
							float fScale = Math.Min( box.Width / chart.Width, box.Height / chart.Height );
							canvas.Image( chart, new RectangleF( box.X, box.Y, chart.Width * fScale, chart.Height * fScale ) );
						}
					}
				}
			}
			if ( Table != null && m_data != null )
			{
				DrawTable( canvas, iPage );
			}
		}

		private void DrawTable( ReportCanvas canvas, int iPage )
		{
			int iFirst = 0;
			for ( int p = 0; p < iPage; p++ )
			{
				iFirst += RowsOnPage( p );
			}
			float fX = Attribute( Table, "x", Margin );
			float fY = ( iPage == 0 ) ? Attribute( Table, "y", Margin ) : Margin;
			float fWidth = Attribute( Table, "width", PageWidth - Margin - fX );
			int iColumns = m_data.Columns.Count;
			float fColumn = fWidth / Math.Max( 1, iColumns );
			for ( int c = 0; c < iColumns; c++ )
			{
				canvas.Text( m_data.Columns[c].Caption, fX + c * fColumn, fY, TableFontSize, true );
			}
			canvas.Line( fX, fY + RowHeight, fX + fWidth, fY + RowHeight );
			int iLast = Math.Min( m_data.Rows.Count, iFirst + RowsOnPage( iPage ) );
			for ( int r = iFirst; r < iLast; r++ )
			{
				float fRow = fY + RowHeight * ( r - iFirst + 1 );
				if ( IsInRange( r ) )
				{
					canvas.Fill( new RectangleF( fX, fRow + 0.2f, fWidth, RowHeight - 0.4f ), Color.LightGray );
				}
				for ( int c = 0; c < iColumns; c++ )
				{
					canvas.Text( Convert.ToString( m_data.Rows[r][c] ), fX + c * fColumn, fRow + 0.5f, TableFontSize, false );
				}
			}
		}

		internal bool IsInRange( int iRow )
		{
			for ( int i = 0; Ranges != null && i + 1 < Ranges.Length; i += 2 )
			{
				if ( iRow >= Ranges[i] && iRow < Ranges[i] + Ranges[i + 1] )
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Eine Seite als Bild in der gegebenen Auflösung
		/// </summary>
		internal Bitmap GetPageBitmap( int iPage, float fDpi, bool bColor )
		{
			Bitmap bitmap = new Bitmap( (int)( PageWidth / 25.4f * fDpi ), (int)( PageHeight / 25.4f * fDpi ) );
			bitmap.SetResolution( fDpi, fDpi );
			using ( Graphics g = Graphics.FromImage( bitmap ) )
			{
				g.Clear( Color.White );
				DrawPage( new GdiCanvas( g, GraphicsUnit.Pixel, fDpi / 25.4f ), iPage, bColor );
			}
			return bitmap;
		}

		private PrintDocument CreateDocument( FieldList[] fields, DataTable data )
		{
			Prepare( fields, data );
			PrintDocument document = new PrintDocument();
			document.DocumentName = m_strName;
			document.BeginPrint += delegate { m_iPrintPage = 0; };
			document.PrintPage += delegate( object sender, PrintPageEventArgs e )
			{
				if ( document.PrintController.IsPreview )
				{
					// Die Vorschau setzt Text unter Mono in Pixeln: die Seite als Bild
					using ( Bitmap page = GetPageBitmap( m_iPrintPage, PreviewDpi, e.PageSettings.Color ) )
					{
						new GdiCanvas( e.Graphics ).Image( page, new RectangleF( 0, 0, PageWidth, PageHeight ) );
					}
				}
				else
				{
					DrawPage( new GdiCanvas( e.Graphics ), m_iPrintPage, e.PageSettings.Color );
				}
				m_iPrintPage++;
				e.HasMorePages = m_iPrintPage < PageCount;
			};
			return document;
		}

		/// <summary>
		/// Druckt den Bericht, nach dem Druckdialog
		/// </summary>
		public void Print( FieldList[] fields, DataTable data, bool bShowDialog )
		{
			PrintDocument document = CreateDocument( fields, data );
			if ( bShowDialog )
			{
				PrintDialog dialog = new PrintDialog();
				dialog.Document = document;
				if ( dialog.ShowDialog() != DialogResult.OK )
				{
					return;
				}
			}
			document.Print();
		}

		public void PreviewDialog( FieldList[] fields, DataTable data )
		{
			PrintPreviewDialog dialog = new PrintPreviewDialog();
			dialog.Document = CreateDocument( fields, data );
			dialog.WindowState = FormWindowState.Maximized;
			dialog.ShowDialog();
		}
	}

	/// <summary>
	/// Ein Berichts-Plugin: fügt für eine Messart eigene Felder an
	/// </summary>
	public interface IReportPlugin
	{
		void AddFields( int iMeasureType, FieldList fields );
	}

	/// <summary>
	/// Die Berichts-Plugins: Klassen, die IReportPlugin umsetzen, in den Assemblies des Ordners
	/// "Plugins" neben dem Rahmen
	/// </summary>
	public class ReportPluginManager
	{
		private List<IReportPlugin> m_plugins = new List<IReportPlugin>();

		public ReportPluginManager()
		{
			string strFolder = System.IO.Path.Combine( System.IO.Path.GetDirectoryName( typeof( ReportPluginManager ).Assembly.Location ), "Plugins" );
			if ( !System.IO.Directory.Exists( strFolder ) )
			{
				return;
			}
			foreach ( string strFile in System.IO.Directory.GetFiles( strFolder, "*.dll" ) )
			{
				try
				{
					foreach ( Type type in System.Reflection.Assembly.LoadFrom( strFile ).GetTypes() )
					{
						if ( typeof( IReportPlugin ).IsAssignableFrom( type ) && type.IsClass && !type.IsAbstract )
						{
							m_plugins.Add( (IReportPlugin)Activator.CreateInstance( type ) );
						}
					}
				}
				catch ( BadImageFormatException )
				{
				}
			}
		}

		/// <summary>
		/// Jedes Plugin fügt seine Felder für die Messart an
		/// </summary>
		public void GetDataFromPlugin( int iMeasureType, FieldList fields )
		{
			foreach ( IReportPlugin plugin in m_plugins )
			{
				plugin.AddFields( iMeasureType, fields );
			}
		}
	}
}
