/*
 * Provides the measurement module's small modal dialogs, all built on a base that places localised
 * OK and Cancel buttons in the lower right corner. AnalysisDialog reads and writes one 0/1
 * configuration switch per analysis for a measure type. ChangeColumnsDialog reorders column names
 * and returns a map from old to new places. SelectReportTemplateDialog lists the measure types
 * that have a report template. Subclasses add their own controls, and those that save do so from
 * the OK button's Click.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using Obbera.Base;
using Obbera.DB;
using Obbera.UI.Controls;

namespace Obbera.Modul.Measurement
{
	/// <summary>
	/// Dialog des Moduls mit OK und Abbrechen unten rechts
	/// </summary>
	public class ModulDialog : Form
	{
		protected TButtonX m_buttonOK;

		public ModulDialog( ResourceManager rm, string strTitleKey, int iWidth, int iHeight )
		{
			Text = Localize.GetText( rm, strTitleKey );
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size( iWidth, iHeight );
			m_buttonOK = new TButtonX( rm, "OK" );
			m_buttonOK.DialogResult = DialogResult.OK;
			// The buttons sit 110 pixels apart and 36 pixels above the bottom, so the 340 by 210
			// analysis dialog has them at (120, 174) and (230, 174).
			m_buttonOK.Location = new Point( iWidth - 220, iHeight - 36 );
			TButtonX buttonCancel = new TButtonX( rm, "Cancel" );
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Location = new Point( iWidth - 110, iHeight - 36 );
			Controls.Add( m_buttonOK );
			Controls.Add( buttonCancel );
			AcceptButton = m_buttonOK;
			CancelButton = buttonCancel;
		}
	}

	/// <summary>
	/// Auswahl der Auswertungen (Min, Max, Mittelwert, Standardabweichung, über alle Bereiche)
	/// einer Messart; gespeichert als Schalter "Measure&lt;Name&gt;.&lt;Messart&gt;"
	/// </summary>
	public class AnalysisDialog : ModulDialog
	{
		private static readonly string[] s_strNames = { "Min", "Max", "Mean", "StdDev", "Ranges" };
		/// <summary>
		/// There is one check box per name, in the order of s_strNames.
		/// </summary>
		private CheckBox[] m_checks = new CheckBox[s_strNames.Length];

		public AnalysisDialog( ResourceManager rm, Database database, int iMeasureType ) : base( rm, "Dialog.Analysis.Text", 340, 210 )
		{
			Config config = new Config( database );
			for ( int i = 0; i < s_strNames.Length; i++ )
			{
				m_checks[i] = new CheckBox();
				m_checks[i].Text = Localize.GetText( rm, "Check." + s_strNames[i] + ".Text" );
				m_checks[i].Bounds = new Rectangle( 20, 15 + 28 * i, 300, 24 );
				// A key combines the name and the measure type, such as MeasureMean.3. A missing
				// switch reads as 0, so its box starts unticked.
				m_checks[i].Checked = config.getValue( "Measure" + s_strNames[i] + "." + iMeasureType, "0" ) == "1";
				Controls.Add( m_checks[i] );
			}
			// Values are saved only on OK, and all five switches are written whether or not they
			// are ticked.
			m_buttonOK.Click += delegate
			{
				for ( int i = 0; i < s_strNames.Length; i++ )
				{
					config.setValue( "Measure" + s_strNames[i] + "." + iMeasureType, m_checks[i].Checked ? "1" : "0" );
				}
			};
		}
	}

	/// <summary>
	/// Reihenfolge der Kanalspalten ändern
	/// </summary>
	public class ChangeColumnsDialog : ModulDialog
	{
		/// <summary>
		/// This is the original column list. Only its names are read here.
		/// </summary>
		private FieldList m_columns;
		private ListBox m_list = new ListBox();

		public ChangeColumnsDialog( ResourceManager rm, FieldList columns ) : base( rm, "Dialog.ChangeColumns.Text", 360, 300 )
		{
			m_columns = columns;
			m_list.Bounds = new Rectangle( 15, 15, 220, 230 );
			for ( int i = 0; i < columns.Count; i++ )
			{
				m_list.Items.Add( columns.GetFieldName( i ) );
			}
			Controls.Add( m_list );
			AddMoveButton( rm, "Up", -1, 15 );
			AddMoveButton( rm, "Down", 1, 50 );
		}

		private void AddMoveButton( ResourceManager rm, string strKey, int iStep, int iTop )
		{
			TButtonX button = new TButtonX( rm, strKey );
			button.Location = new Point( 245, iTop );
			button.Click += delegate
			{
				int i = m_list.SelectedIndex;
				// A move happens only when a row is selected and the target lies inside the list,
				// so Up on the first row and Down on the last row do nothing. The moved item stays
				// selected.
				if ( i >= 0 && i + iStep >= 0 && i + iStep < m_list.Items.Count )
				{
					object item = m_list.Items[i];
					m_list.Items.RemoveAt( i );
					m_list.Items.Insert( i + iStep, item );
					m_list.SelectedIndex = i + iStep;
				}
			};
			Controls.Add( button );
		}

		/// <summary>
		/// Je Platz: alte Überschrift -&gt; Überschrift, die jetzt dort steht
		/// </summary>
		public FieldList NewColumns()
		{
			// Pairs each old name, in its original place, with the name now at that place. For
			// example, A, B, C with C moved up gives A to A, B to C and C to B.
			FieldList newColumns = new FieldList();
			for ( int i = 0; i < m_columns.Count; i++ )
			{
				newColumns.AddField( m_columns.GetFieldName( i ), (string)m_list.Items[i] );
			}
			return newColumns;
		}
	}

	/// <summary>
	/// Auswahl der Berichtsvorlage: die Messarten mit einer Vorlage "MeasureData.&lt;Messart&gt;"
	/// und die allgemeine Vorlage "MeasureData.0"
	/// </summary>
	public class SelectReportTemplateDialog : ModulDialog
	{
		private ListBox m_list = new ListBox();
		private FieldList m_types = new FieldList();
		private string m_strSelectedType;

		public SelectReportTemplateDialog( ResourceManager rm, Database database, ProgramType programType ) : base( rm, "Dialog.SelectReportTemplate.Text", 360, 300 )
		{
			Obbera.DB.Report report = new Obbera.DB.Report( database );
			// The general template, when it exists, comes first with key 0.
			if ( report.IsTemplateAvailable( "MeasureData.0" ) )
			{
				m_types.AddField( "0", Localize.GetText( rm, "Template.General.Text" ) );
			}
			// Measure types follow in the order TranslateNames gives, each one only if a
			// MeasureData template exists for its key. m_types keeps each key next to its shown
			// name, so a list position maps back to its key.
			FieldList names = Obbera.Instrument.MeasureTypes.TranslateNames( database, programType );
			for ( int i = 0; i < names.Count; i++ )
			{
				if ( report.IsTemplateAvailable( "MeasureData." + names.GetFieldName( i ) ) )
				{
					m_types.AddField( names.GetFieldName( i ), names.GetField( i ) );
				}
			}
			m_list.Bounds = new Rectangle( 15, 15, 330, 230 );
			for ( int i = 0; i < m_types.Count; i++ )
			{
				m_list.Items.Add( m_types.GetField( i ) );
			}
			Controls.Add( m_list );
		}

		/// <summary>
		/// Nummer der gewählten Messart; gesetzt wählt sie vor, wenn sie eine Vorlage hat
		/// </summary>
		public string SelectedType
		{
			// A list selection takes priority. Without one, the getter returns the value last set,
			// even if that type has no template, or null if no value was set.
			get { return ( m_list.SelectedIndex >= 0 ) ? m_types.GetFieldName( m_list.SelectedIndex ) : m_strSelectedType; }
			set
			{
				m_strSelectedType = value;
				// Setting the value selects the matching row when there is one. With no match, the
				// current list selection stays as it was.
				for ( int i = 0; i < m_types.Count; i++ )
				{
					if ( m_types.GetFieldName( i ) == value )
					{
						m_list.SelectedIndex = i;
					}
				}
			}
		}
	}
}
