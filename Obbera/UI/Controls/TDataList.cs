/*
 * A details-view ListView that shows the rows of a DataSet's first table through columns
 * registered with AddColumn. Each column names a DataTable column and says how to format and sort
 * it. m_columns mirrors the ListView's Columns by index, so columns must be added before DataSet
 * is set. Each item keeps its table row index in Tag, and the ranges, their colouring and the
 * context menu all work from it. Ranges are (first row, count) pairs; users mark up to three from
 * the selection, and RangesChanged reports each change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Windows.Forms;
using Obbera.Base;

namespace Obbera.UI.Controls
{
	/// <summary>
	/// Sortierung einer Spalte beim Klick auf ihren Kopf
	/// </summary>
	public enum TColumnOrder
	{
		NO_ORDER,
		NUMERIC_ORDER,
		DECREASING
	}

	/// <summary>
	/// Darstellung von Datumsspalten: das Datum steht als Text in der Tabelle
	/// </summary>
	public enum TDateFormat
	{
		Text
	}

	/// <summary>
	/// Liste der Zeilen eines DataSets, Spalten über AddColumn gebunden
	/// </summary>
	public class TDataList : ListView
	{
		/// <summary>
		/// Per-column settings, kept at the same index as the matching ListView column.
		/// </summary>
		private class Column
		{
			public string Name;
			public TColumnOrder Order;
			public bool IsDate;
			public FieldList Translation;
			/// <summary>
			/// Share of the list width in percent; 0 means a fixed width.
			/// </summary>
			public int Percent;
		}

		private List<Column> m_columns = new List<Column>();
		/// <summary>
		/// Widths last applied through Preferences. AddColumn uses them for columns added
		/// afterwards.
		/// </summary>
		private string[] m_strWidths = new string[0];
		private bool m_bHasItalics;
		/// <summary>
		/// Flat array of (first row, count) pairs, or null when no ranges are set.
		/// </summary>
		private int[] m_iRanges;
		private Font m_fontItalic;
		/// <summary>
		/// Pair k uses colour k. The fourth colour is reached only by arrays with more than three
		/// pairs, and the index wraps after that.
		/// </summary>
		private static readonly Color[] s_rangeColors = { Color.LightSkyBlue, Color.LightGreen, Color.Khaki, Color.LightGray };

		public event EventHandler RangesChanged;
		public event EventHandler viewEvent;

		public TDataList()
		{
			View = View.Details;
			FullRowSelect = true;
			HideSelection = false;
			// A double click is re-raised as viewEvent.
			DoubleClick += delegate { if ( viewEvent != null ) viewEvent( this, EventArgs.Empty ); };
			ColumnClick += OnColumnClick;
		}

		/// <summary>
		/// Werte, die mit '*' beginnen, kursiv zeigen
		/// </summary>
		public bool HasItalics
		{
			set { m_bHasItalics = value; }
		}

		/// <summary>
		/// Bereiche 1 bis 3 über das Kontextmenü aus den gewählten Zeilen markieren
		/// </summary>
		public bool HasRanges
		{
			set
			{
				// The menu is rebuilt from scratch on every set, so setting true twice does not
				// double its entries.
				ContextMenuStrip = null;
				if ( value )
				{
					ContextMenuStrip = new ContextMenuStrip();
					for ( int i = 0; i < 3; i++ )
					{
						// Each pass gets its own copy so each handler keeps its range number.
						// Capturing i would leave all three handlers reading its final value, 3.
						int iRange = i;
						ContextMenuStrip.Items.Add( Localize.GetText( "TDataList.Range" + ( i + 1 ) ), null, delegate { MarkRange( iRange ); } );
					}
					// The last entry passes -1, which MarkRange treats as clearing every range.
					ContextMenuStrip.Items.Add( Localize.GetText( "TDataList.ClearRanges" ), null, delegate { MarkRange( -1 ); } );
				}
			}
		}

		public string OrderColumn
		{
			set { }
		}

		/// <summary>
		/// Spaltenbreiten, durch ';' getrennt
		/// </summary>
		public string Preferences
		{
			get
			{
				string[] strWidths = new string[Columns.Count];
				for ( int i = 0; i < Columns.Count; i++ )
				{
					strWidths[i] = Columns[i].Width.ToString( CultureInfo.InvariantCulture );
				}
				// Widths are joined with ';' in invariant digits, for example "120;80;200", the
				// same form the setter reads back.
				return string.Join( ";", strWidths );
			}
			set
			{
				// Empty parts are dropped, so "120;;80" yields two widths. An entry that is not an
				// integer makes int.Parse throw.
				m_strWidths = ( value ?? string.Empty ).Split( new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries );
				// Columns that already exist are resized now, and the stored widths also apply to
				// columns added later.
				for ( int i = 0; i < Columns.Count && i < m_strWidths.Length; i++ )
				{
					Columns[i].Width = int.Parse( m_strWidths[i], CultureInfo.InvariantCulture );
				}
			}
		}

		public void AddColumn( ResourceManager rm, string strKey, int iWidth, string strColumnName, TColumnOrder order )
		{
			AddColumn( rm, strKey, iWidth, strColumnName, order, false, null );
		}

		public void AddColumn( ResourceManager rm, string strKey, int iWidth, string strColumnName, TColumnOrder order, TDateFormat format )
		{
			AddColumn( rm, strKey, iWidth, strColumnName, order, true, null );
		}

		/// <summary>
		/// Spalte, deren Werte über die Liste übersetzt gezeigt werden
		/// </summary>
		public void AddColumn( ResourceManager rm, string strKey, int iWidth, string strColumnName, TColumnOrder order, FieldList translation )
		{
			AddColumn( rm, strKey, iWidth, strColumnName, order, false, translation );
		}

		/// <summary>
		/// Kopf aus "Column.&lt;key&gt;.Text", sonst der Schlüssel selbst; Breite 0 = verborgen,
		/// negative Breite = Prozent der Listenbreite
		/// </summary>
		private void AddColumn( ResourceManager rm, string strKey, int iWidth, string strColumnName, TColumnOrder order, bool bDate, FieldList translation )
		{
			string strHeader = Localize.GetText( rm, "Column." + strKey + ".Text" );
			// When the lookup returns its own key unchanged, the bare key is used as the header.
			if ( strHeader == "Column." + strKey + ".Text" )
			{
				strHeader = strKey;
			}
			Column column = new Column();
			column.Name = strColumnName;
			column.Order = order;
			column.IsDate = bDate;
			column.Translation = translation;
			// A width of -30 becomes Percent 30, that is, 30 percent of the list width.
			column.Percent = ( iWidth < 0 ) ? -iWidth : 0;
			// A saved width for this position wins over both the given width and a percentage. The
			// percentage is cleared, so resizing no longer changes this column.
			if ( m_columns.Count < m_strWidths.Length )
			{
				iWidth = int.Parse( m_strWidths[m_columns.Count], CultureInfo.InvariantCulture );
				column.Percent = 0;
			}
			else if ( column.Percent > 0 )
			{
				// A list 500 pixels wide with Percent 30 starts the column at 150 pixels.
				iWidth = Width * column.Percent / 100;
			}
			m_columns.Add( column );
			Columns.Add( strHeader, iWidth );
		}

		/// <summary>
		/// Mono löst die Breiten -1 (Inhalt) und -2 (Kopf und Inhalt) erst nach EndUpdate auf und
		/// meldet das nicht; hier werden sie gleich ausgerechnet, damit die Meldung die Breite trägt.
		/// </summary>
		protected override void OnColumnWidthChanged( ColumnWidthChangedEventArgs e )
		{
			ColumnHeader column = Columns[e.ColumnIndex];
			if ( column.Width < 0 )
			{
				// For -2 the header text sets the minimum; for -1 only the cells count. The widest
				// measured text plus 12 pixels of margin becomes the width.
				int iWidth = ( column.Width == -2 ) ? TextRenderer.MeasureText( column.Text, Font ).Width : 0;
				foreach ( ListViewItem item in Items )
				{
					if ( e.ColumnIndex < item.SubItems.Count )
					{
						iWidth = Math.Max( iWidth, TextRenderer.MeasureText( item.SubItems[e.ColumnIndex].Text, Font ).Width );
					}
				}
				column.Width = iWidth + 12;
				// The base handler is not called for a negative width, so subscribers are never
				// told of -1 or -2.
				return;
			}
			base.OnColumnWidthChanged( e );
		}

		protected override void OnResize( EventArgs e )
		{
			base.OnResize( e );
			for ( int i = 0; i < m_columns.Count; i++ )
			{
				if ( m_columns[i].Percent > 0 )
				{
					// Only percentage columns follow the width. Fixed and saved widths stay as
					// they are.
					Columns[i].Width = Width * m_columns[i].Percent / 100;
				}
			}
		}

		/// <summary>
		/// Zeigt die Zeilen der ersten Tabelle; die Zeilennummer steht im Tag jedes Eintrags
		/// </summary>
		public DataSet DataSet
		{
			set
			{
				BeginUpdate();
				Items.Clear();
				// The sorter is removed so new items keep table order until the user clicks a
				// sortable header again.
				ListViewItemSorter = null;
				// Only the first table is shown. Every registered column must exist in it by name,
				// or the row lookup throws.
				DataTable table = value.Tables[0];
				for ( int r = 0; r < table.Rows.Count; r++ )
				{
					ListViewItem item = new ListViewItem();
					// Needed so the per-cell fonts set below and the background colours set in
					// ShowRanges take effect.
					item.UseItemStyleForSubItems = false;
					item.Tag = r;
					for ( int c = 0; c < m_columns.Count; c++ )
					{
						string strText = GetText( m_columns[c], table.Rows[r][m_columns[c].Name] );
						// The item's first subitem already exists and holds column 0. The others
						// are appended in column order.
						ListViewItem.ListViewSubItem subItem = ( c == 0 ) ? item.SubItems[0] : item.SubItems.Add( string.Empty );
						subItem.Text = strText;
						if ( m_bHasItalics && strText.StartsWith( "*" ) )
						{
							// The italic font is created once on first need and reused for every
							// starred cell.
							if ( m_fontItalic == null )
							{
								m_fontItalic = new Font( Font, FontStyle.Italic );
							}
							subItem.Font = m_fontItalic;
						}
					}
					Items.Add( item );
				}
				// Ranges are applied again because the new items start with the default
				// background.
				ShowRanges();
				EndUpdate();
			}
		}

		private static string GetText( Column column, object value )
		{
			string strText = Convert.ToString( value );
			DateTime date;
			// Date columns are parsed with the current culture and shown in its general pattern.
			// Text that does not parse is shown unchanged.
			if ( column.IsDate && DateTime.TryParse( strText, out date ) )
			{
				strText = date.ToString( "G" );
			}
			// The cell text is looked up as a field name in the translation list. Only a non-empty
			// result replaces it, so unknown values show as stored.
			if ( column.Translation != null && column.Translation.GetField( strText ).Length > 0 )
			{
				strText = column.Translation.GetField( strText );
			}
			return strText;
		}

		/// <summary>
		/// Bereiche als Paare (erste Zeile, Anzahl Zeilen)
		/// </summary>
		public void SetRanges( int[] iRanges )
		{
			// The array is copied, so later changes by the caller do not alter the shown ranges.
			m_iRanges = ( iRanges == null ) ? null : (int[])iRanges.Clone();
			ShowRanges();
		}

		public int[] GetRanges()
		{
			// Returns the stored array itself, not a copy.
			return m_iRanges;
		}

		/// <summary>
		/// Bereich von der ersten bis zur letzten gewählten Zeile der Tabelle; -1 löscht alle
		/// </summary>
		private void MarkRange( int iRange )
		{
			// Always works on six slots, that is, three pairs. Longer stored arrays are cut to
			// their first three pairs, and shorter ones are padded with zeros.
			int[] iRanges = new int[6];
			if ( m_iRanges != null )
			{
				Array.Copy( m_iRanges, iRanges, Math.Min( 6, m_iRanges.Length ) );
			}
			if ( iRange >= 0 )
			{
				if ( SelectedItems.Count == 0 )
				{
					// Without a selection nothing changes and no event is raised.
					return;
				}
				int iFirst = int.MaxValue;
				int iLast = -1;
				foreach ( ListViewItem item in SelectedItems )
				{
					// Tag holds the table row, so the range follows table order even after
					// sorting. Selecting rows 7 and 4 gives first 4 and count 7 - 4 + 1 = 4, which
					// takes in rows 5 and 6 whether they are selected or not.
					iFirst = Math.Min( iFirst, (int)item.Tag );
					iLast = Math.Max( iLast, (int)item.Tag );
				}
				iRanges[2 * iRange] = iFirst;
				iRanges[2 * iRange + 1] = iLast - iFirst + 1;
			}
			else
			{
				// Clearing leaves three pairs of zeros, which colour no rows because every count
				// is 0.
				iRanges = new int[6];
			}
			// SetRanges stores and repaints before listeners are told, so a handler calling
			// GetRanges sees the new pairs.
			SetRanges( iRanges );
			if ( RangesChanged != null )
			{
				RangesChanged( this, EventArgs.Empty );
			}
		}

		/// <summary>
		/// Färbt die Zeilen jedes Bereichs in seiner Farbe
		/// </summary>
		private void ShowRanges()
		{
			foreach ( ListViewItem item in Items )
			{
				// Rows outside every range are reset to the list background, which also clears old
				// range colours.
				Color color = BackColor;
				for ( int i = 0; m_iRanges != null && i + 1 < m_iRanges.Length; i += 2 )
				{
					// Row r is in a pair when first <= r < first + count. Where pairs overlap, the
					// later pair wins.
					if ( (int)item.Tag >= m_iRanges[i] && (int)item.Tag < m_iRanges[i] + m_iRanges[i + 1] )
					{
						// Pair index i / 2 picks the colour, wrapping around the palette.
						color = s_rangeColors[i / 2 % s_rangeColors.Length];
					}
				}
				foreach ( ListViewItem.ListViewSubItem subItem in item.SubItems )
				{
					subItem.BackColor = color;
				}
			}
		}

		private void OnColumnClick( object sender, ColumnClickEventArgs e )
		{
			if ( m_columns[e.Column].Order != TColumnOrder.NO_ORDER )
			{
				// Assigning a new sorter sorts the items at once. Repeated clicks give the same
				// order, and NO_ORDER columns leave the current order as it is.
				ListViewItemSorter = new ItemComparer( e.Column, m_columns[e.Column].Order );
			}
		}

		/// <summary>
		/// Zahlen aufsteigend, Datumswerte absteigend; anderes als Text
		/// </summary>
		private class ItemComparer : IComparer
		{
			private int m_iColumn;
			private TColumnOrder m_order;

			public ItemComparer( int iColumn, TColumnOrder order )
			{
				m_iColumn = iColumn;
				m_order = order;
			}

			public int Compare( object x, object y )
			{
				// Leading '*' markers are stripped so starred and plain cells sort together.
				string strX = ( (ListViewItem)x ).SubItems[m_iColumn].Text.TrimStart( '*' );
				string strY = ( (ListViewItem)y ).SubItems[m_iColumn].Text.TrimStart( '*' );
				double dX, dY;
				DateTime dateX, dateY;
				// Numbers are parsed with the current culture. If either cell is not a number, the
				// pair falls back to text comparison.
				if ( m_order == TColumnOrder.NUMERIC_ORDER && double.TryParse( strX, out dX ) && double.TryParse( strY, out dY ) )
				{
					return dX.CompareTo( dY );
				}
				if ( m_order == TColumnOrder.DECREASING && DateTime.TryParse( strX, out dateX ) && DateTime.TryParse( strY, out dateY ) )
				{
					// The arguments are swapped, so newer dates come first.
					return dateY.CompareTo( dateX );
				}
				return string.Compare( strX, strY, StringComparison.CurrentCulture );
			}
		}
	}
}
