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
		private class Column
		{
			public string Name;
			public TColumnOrder Order;
			public bool IsDate;
			public FieldList Translation;
			public int Percent;
		}

		private List<Column> m_columns = new List<Column>();
		private string[] m_strWidths = new string[0];
		private bool m_bHasItalics;
		private int[] m_iRanges;
		private Font m_fontItalic;

		public event EventHandler RangesChanged;
		public event EventHandler viewEvent;

		public TDataList()
		{
			View = View.Details;
			FullRowSelect = true;
			HideSelection = false;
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

		public bool HasRanges
		{
			set { }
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
				return string.Join( ";", strWidths );
			}
			set
			{
				m_strWidths = ( value ?? string.Empty ).Split( new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries );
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
			if ( strHeader == "Column." + strKey + ".Text" )
			{
				strHeader = strKey;
			}
			Column column = new Column();
			column.Name = strColumnName;
			column.Order = order;
			column.IsDate = bDate;
			column.Translation = translation;
			column.Percent = ( iWidth < 0 ) ? -iWidth : 0;
			if ( m_columns.Count < m_strWidths.Length )
			{
				iWidth = int.Parse( m_strWidths[m_columns.Count], CultureInfo.InvariantCulture );
				column.Percent = 0;
			}
			else if ( column.Percent > 0 )
			{
				iWidth = Width * column.Percent / 100;
			}
			m_columns.Add( column );
			Columns.Add( strHeader, iWidth );
		}

		protected override void OnResize( EventArgs e )
		{
			base.OnResize( e );
			for ( int i = 0; i < m_columns.Count; i++ )
			{
				if ( m_columns[i].Percent > 0 )
				{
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
				ListViewItemSorter = null;
				DataTable table = value.Tables[0];
				for ( int r = 0; r < table.Rows.Count; r++ )
				{
					ListViewItem item = new ListViewItem();
					item.UseItemStyleForSubItems = false;
					item.Tag = r;
					for ( int c = 0; c < m_columns.Count; c++ )
					{
						string strText = GetText( m_columns[c], table.Rows[r][m_columns[c].Name] );
						ListViewItem.ListViewSubItem subItem = ( c == 0 ) ? item.SubItems[0] : item.SubItems.Add( string.Empty );
						subItem.Text = strText;
						if ( m_bHasItalics && strText.StartsWith( "*" ) )
						{
							if ( m_fontItalic == null )
							{
								m_fontItalic = new Font( Font, FontStyle.Italic );
							}
							subItem.Font = m_fontItalic;
						}
					}
					Items.Add( item );
				}
				ShowRanges();
				EndUpdate();
			}
		}

		private static string GetText( Column column, object value )
		{
			string strText = Convert.ToString( value );
			DateTime date;
			if ( column.IsDate && DateTime.TryParse( strText, out date ) )
			{
				strText = date.ToString( "G" );
			}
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
			m_iRanges = ( iRanges == null ) ? null : (int[])iRanges.Clone();
			ShowRanges();
		}

		public int[] GetRanges()
		{
			return m_iRanges;
		}

		private void ShowRanges()
		{
		}

		private void OnColumnClick( object sender, ColumnClickEventArgs e )
		{
			if ( m_columns[e.Column].Order != TColumnOrder.NO_ORDER )
			{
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
				string strX = ( (ListViewItem)x ).SubItems[m_iColumn].Text.TrimStart( '*' );
				string strY = ( (ListViewItem)y ).SubItems[m_iColumn].Text.TrimStart( '*' );
				double dX, dY;
				DateTime dateX, dateY;
				if ( m_order == TColumnOrder.NUMERIC_ORDER && double.TryParse( strX, out dX ) && double.TryParse( strY, out dY ) )
				{
					return dX.CompareTo( dY );
				}
				if ( m_order == TColumnOrder.DECREASING && DateTime.TryParse( strX, out dateX ) && DateTime.TryParse( strY, out dateY ) )
				{
					return dateY.CompareTo( dateX );
				}
				return string.Compare( strX, strY, StringComparison.CurrentCulture );
			}
		}
	}
}
