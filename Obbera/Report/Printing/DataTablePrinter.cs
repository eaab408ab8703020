using System;
using System.Data;
using System.Drawing;

namespace Obbera.Report.Printing
{
	/// <summary>
	/// Einfacher Tabellendruck, wenn keine Vorlage vorhanden ist: Spaltenköpfe, dann so viele
	/// Zeilen, wie auf die Seite passen; der nächste Aufruf setzt mit der folgenden Zeile fort.
	/// </summary>
	public class DataTablePrinter
	{
		private DataTable m_table;
		private bool m_bCaptions;
		private int m_iNextRow;

		public DataTablePrinter( DataTable table, bool bCaptions, bool bReserved )
		{
			m_table = table;
			m_bCaptions = bCaptions;
		}

		/// <summary>
		/// Druckt ab der Höhe fTop; true, solange Zeilen übrig sind
		/// </summary>
		public bool Print( Graphics g, float fTop )
		{
			using ( Font font = new Font( FontFamily.GenericSansSerif, 10 ) )
			{
				RectangleF page = g.VisibleClipBounds;
				if ( page.IsEmpty )
				{
					// Beim Druck unter Mono nennt die Fläche keine Größe, und Text steht in Punkten:
					// eine A4-Seite in Punkten
					page = new RectangleF( 0, 0, 595, 842 );
				}
				float fLeft = 5 * g.MeasureString( "ABCDEFGHIJ", font ).Width / 10;
				float fColumn = ( page.Width - 2 * fLeft ) / Math.Max( 1, m_table.Columns.Count );
				float fLine = font.GetHeight( g ) + 1;
				float fY = fTop;
				if ( m_bCaptions )
				{
					for ( int c = 0; c < m_table.Columns.Count; c++ )
					{
						g.DrawString( m_table.Columns[c].Caption, font, Brushes.Black, fLeft + c * fColumn, fY );
					}
					fY += fLine;
				}
				for ( ; m_iNextRow < m_table.Rows.Count && fY + fLine <= page.Bottom - fLeft; m_iNextRow++ )
				{
					for ( int c = 0; c < m_table.Columns.Count; c++ )
					{
						g.DrawString( Convert.ToString( m_table.Rows[m_iNextRow][c] ), font, Brushes.Black, fLeft + c * fColumn, fY );
					}
					fY += fLine;
				}
				return m_iNextRow < m_table.Rows.Count;
			}
		}
	}
}
