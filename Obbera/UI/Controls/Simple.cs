/*
 * Small WinForms controls used by the forms. A button takes its label from module resources, a
 * text box remembers its last set text, and a label is framed. Two more controls, TDisplayList and
 * TEntryMask, lay out rows and keep them in a FieldList. They place each new row from the count of
 * rows already added, so rows appear in the order of the calls.
 */
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using Obbera.Base;

namespace Obbera.UI.Controls
{
	/// <summary>
	/// Schaltfläche mit dem Text "Button.&lt;key&gt;.Text" aus den Ressourcen des Moduls
	/// </summary>
	public class TButtonX : Button
	{
		public TButtonX( ResourceManager rm, string strKey )
		{
			// The key is embedded in the resource name and looked up in the given ResourceManager.
			Text = Localize.GetText( rm, "Button." + strKey + ".Text" );
			Size = new Size( 100, 26 );
		}
	}

	/// <summary>
	/// Textfeld, das weiß, ob der Benutzer den zuletzt gesetzten Text geändert hat
	/// </summary>
	public class TTextBox : TextBox
	{
		private string m_strLoaded = string.Empty;

		public override string Text
		{
			get { return base.Text; }
			set
			{
				base.Text = value;
				// The baseline is read back from base.Text rather than taken from value, so a null
				// that the box stores as empty still compares equal and the box starts clean.
				m_strLoaded = base.Text;
			}
		}

		public bool IsDirty()
		{
			// Typing changes base.Text without passing through this setter, so user edits make the
			// box dirty until its text matches the loaded text again.
			return Text != m_strLoaded;
		}
	}

	/// <summary>
	/// Umrandeter Hinweistext
	/// </summary>
	public class TInfoBox : Label
	{
		public TInfoBox()
		{
			BorderStyle = BorderStyle.FixedSingle;
			TextAlign = ContentAlignment.MiddleCenter;
		}

		public TInfoBox( string strText, int iLeft, int iTop, int iWidth, int iHeight ) : this()
		{
			Text = strText;
			Bounds = new Rectangle( iLeft, iTop, iWidth, iHeight );
		}
	}

	/// <summary>
	/// Liste von Beschriftung/Wert-Zeilen
	/// </summary>
	public class TDisplayList : Control
	{
		/// <summary>
		/// Labels are kept as field names and values as field text, in display order.
		/// </summary>
		private FieldList m_lines = new FieldList();
		/// <summary>
		/// These widths only grow. Each is the widest text measured so far, and the label width
		/// includes 10 pixels of gap.
		/// </summary>
		private int m_iLabelWidth;
		private int m_iValueWidth;

		public TDisplayList()
		{
			SetStyle( ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true );
			// Starts empty; AddLine grows the control to fit its lines.
			Size = new Size( 0, 0 );
		}

		/// <summary>
		/// Die Zeilen als Paare (Beschriftung, Wert)
		/// </summary>
		public FieldList FieldList
		{
			get { return m_lines; }
		}

		private int LineHeight
		{
			// Four pixels of spacing per line, used both for painting and for the height in
			// AddLine.
			get { return Font.Height + 4; }
		}

		public void AddLine( string strLabel, string strValue )
		{
			strLabel = strLabel ?? string.Empty;
			strValue = strValue ?? string.Empty;
			m_lines.AddField( strLabel, strValue );
			m_iLabelWidth = System.Math.Max( m_iLabelWidth, TextRenderer.MeasureText( strLabel, Font ).Width + 10 );
			m_iValueWidth = System.Math.Max( m_iValueWidth, TextRenderer.MeasureText( strValue, Font ).Width );
			// Three lines at a font height of 15 give 3 × 19 = 57 pixels of height.
			Size = new Size( m_iLabelWidth + m_iValueWidth, m_lines.Count * LineHeight );
			Invalidate();
		}

		protected override void OnPaint( PaintEventArgs e )
		{
			base.OnPaint( e );
			for ( int i = 0; i < m_lines.Count; i++ )
			{
				// Values start at the widest label width, so all values line up in one column.
				TextRenderer.DrawText( e.Graphics, m_lines.GetFieldName( i ), Font, new Point( 0, i * LineHeight ), ForeColor );
				TextRenderer.DrawText( e.Graphics, m_lines.GetField( i ), Font, new Point( m_iLabelWidth, i * LineHeight ), ForeColor );
			}
		}
	}

	/// <summary>
	/// Art der Eingabe eines Feldes der Eingabemaske
	/// </summary>
	public enum TEntryMaskFilter
	{
		None,
		Numeric
	}

	/// <summary>
	/// Eingabemaske: je Zeile eine Beschriftung und ein Eingabefeld mit Feldnamen
	/// </summary>
	public class TEntryMask : Panel
	{
		private FieldList m_names = new FieldList();
		private System.Collections.Generic.List<TextBox> m_boxes = new System.Collections.Generic.List<TextBox>();

		public TEntryMask()
		{
			AutoSize = true;
		}

		public void AddLineText( string strLabel, string strFieldName, int iLabelWidth, int iBoxWidth, TEntryMaskFilter filter, bool bReadOnly )
		{
			// Each row sits 26 pixels below the previous one, counted from the boxes already
			// added. The label is 3 pixels lower to line up with the box text.
			int iTop = m_boxes.Count * 26;
			Label label = new Label();
			label.Text = strLabel;
			label.Bounds = new Rectangle( 0, iTop + 3, iLabelWidth, 20 );
			TextBox box = new TextBox();
			box.Bounds = new Rectangle( iLabelWidth, iTop, iBoxWidth, 20 );
			box.ReadOnly = bReadOnly;
			if ( filter == TEntryMaskFilter.Numeric )
			{
				box.KeyPress += OnNumericKeyPress;
			}
			// Any box's TextChanged is re-raised as the mask's own TextChanged, so one handler
			// sees every edit.
			box.TextChanged += delegate { OnTextChanged( System.EventArgs.Empty ); };
			Controls.Add( label );
			Controls.Add( box );
			// m_names and m_boxes grow together, so index n in one list matches index n in the
			// other. The label is stored as the field text.
			m_names.AddField( strFieldName, strLabel );
			m_boxes.Add( box );
		}

		private static void OnNumericKeyPress( object sender, KeyPressEventArgs e )
		{
			// Accepts digits, control keys such as backspace, and the characters '-', '.' and ','.
			// Every other key is swallowed.
			e.Handled = !( char.IsDigit( e.KeyChar ) || char.IsControl( e.KeyChar ) || "-.,".IndexOf( e.KeyChar ) >= 0 );
		}

		/// <summary>
		/// Setzt die Felder, deren Namen die Liste enthält
		/// </summary>
		public void Fill( FieldList values )
		{
			for ( int i = 0; i < values.Count; i++ )
			{
				for ( int n = 0; n < m_names.Count; n++ )
				{
					// Each incoming name is compared with every field, so a name used twice in the
					// mask sets both boxes. Names the mask lacks are ignored.
					if ( m_names.GetFieldName( n ) == values.GetFieldName( i ) )
					{
						m_boxes[n].Text = values.GetField( i );
					}
				}
			}
		}

		/// <summary>
		/// Hängt alle Felder als (Feldname, Eingabe) an
		/// </summary>
		public void Read( FieldList target )
		{
			for ( int n = 0; n < m_names.Count; n++ )
			{
				// Appends every field in mask order, read-only ones included, without clearing the
				// target first.
				target.AddField( m_names.GetFieldName( n ), m_boxes[n].Text );
			}
		}
	}
}
