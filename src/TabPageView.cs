/*
 * Provides the extra tab pages of the measurement view, all built on one base that adds
 * configurable entry masks to the tab and raises DataEntryChanged after user edits. The data sheet
 * and data entry pages load their fields from the database into a mask and write each edit back
 * through a store callback. A Load flag keeps that programmatic filling from being stored back.
 * The basis analysis page turns a time-stamped DataTable into per-channel minimum, maximum and
 * mean within a time window and asks its handler for a chart. The diagnosis page evaluates
 * configured formula rules against the measurement's application data and lists the messages of
 * rules that hold. On the mask pages Init must run before DataChanged, because DataChanged fills
 * the mask that Init creates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabControl;
using Obbera.Base;
using Obbera.DB;
using Obbera.Report;
using Obbera.UI.BasicControls;
using Obbera.UI.Controls;

namespace Obbera.Modul.Measurement
{
	/// <summary>
	/// Basis der Reiterseiten, die die Messungsansicht zusätzlich zeigt
	/// </summary>
	public abstract class TabPageView : UltraTab
	{
		protected Database m_database;
		protected ResourceManager m_rm;
		/// <summary>
		/// True only while Load fills a mask, so the TextChanged handlers of every mask on this
		/// page ignore the change.
		/// </summary>
		private bool m_bLoading;

		/// <summary>
		/// Die Seite hat Daten geändert
		/// </summary>
		public event EventHandler DataEntryChanged;

		protected TabPageView( Database database, ResourceManager rm, string strKey )
		{
			m_database = database;
			m_rm = rm;
			Key = strKey;
			// Tab caption comes from the resource key "Tab.<key>.Text", e.g. key "Diagnosis" gives
			// "Tab.Diagnosis.Text".
			Text = Localize.GetText( rm, "Tab." + strKey + ".Text" );
		}

		/// <summary>
		/// Baut die Seite auf
		/// </summary>
		public abstract void Init();

		/// <summary>
		/// Eine Seite hat Daten geändert
		/// </summary>
		public abstract void DataChanged();

		/// <summary>
		/// Eingabemaske aus dem langen Wert strConfigKey: je Feld vier durch '$' getrennte Teile,
		/// Beschriftung, Feldname, nicht leer = Zahl, Nachkommastellen. Jede Änderung geht an store.
		/// </summary>
		protected TEntryMask CreateMask( string strConfigKey, int iTop, Action<FieldList> store )
		{
			TEntryMask mask = new TEntryMask();
			mask.Location = new Point( 10, iTop );
			string[] strParts = new Config( m_database ).getValueLong( strConfigKey, string.Empty ).Split( '$' );
			// Integer division drops an incomplete trailing group: 9 parts give two lines. An
			// empty config value splits into one empty string, so no line is added.
			for ( int i = 0; i < strParts.Length / 4; i++ )
			{
				// Each line gets widths 150 and 200; a non-empty third part selects the numeric
				// filter.
				mask.AddLineText( strParts[4 * i], strParts[4 * i + 1], 150, 200,
					( strParts[4 * i + 2].Length > 0 ) ? TEntryMaskFilter.Numeric : TEntryMaskFilter.None, false );
			}
			mask.TextChanged += delegate
			{
				// Changes caused by Load are skipped, so loaded values are not written straight
				// back to the database.
				if ( !m_bLoading )
				{
					// The whole mask is read on each text change, so store always receives every
					// field, not just the edited one.
					FieldList fields = new FieldList();
					mask.Read( fields );
					store( fields );
					if ( DataEntryChanged != null )
					{
						DataEntryChanged( this, EventArgs.Empty );
					}
				}
			};
			TabPage.Controls.Add( mask );
			return mask;
		}

		/// <summary>
		/// Füllt die Maske, ohne dass das als Änderung gilt
		/// </summary>
		protected void Load( TEntryMask mask, FieldList values )
		{
			// The flag must be set before Fill, since filling raises TextChanged on the mask.
			m_bLoading = true;
			mask.Fill( values );
			m_bLoading = false;
		}
	}

	/// <summary>
	/// Datenblatt der Anlage; die Felder bestimmt der lange Wert "DataSheet"
	/// </summary>
	public class TabPageDataSheet : TabPageView
	{
		private string m_strSystemID;
		private TEntryMask m_mask;

		public TabPageDataSheet( Database database, ResourceManager rm, string strSystemID, ProgramType programType ) : base( database, rm, "DataSheet" )
		{
			m_strSystemID = strSystemID;
		}

		public override void Init()
		{
			HeatingSystem system = new HeatingSystem( m_database );
			// Writes the fields one by one, each under its own field name, for this system.
			m_mask = CreateMask( "DataSheet", 10, delegate( FieldList fields )
			{
				for ( int i = 0; i < fields.Count; i++ )
				{
					system.SetDataSheetField( m_strSystemID, fields.GetFieldName( i ), fields.GetField( i ) );
				}
			} );
			// Fills the freshly created mask with the stored data sheet.
			DataChanged();
		}

		public override void DataChanged()
		{
			FieldList values = new FieldList();
			// Reads the values fresh from the database on every call, so edits stored through the
			// mask appear here.
			new HeatingSystem( m_database ).GetDataSheet( m_strSystemID, values );
			Load( m_mask, values );
		}
	}

	/// <summary>
	/// Dateneingabe zur Messung (in ihren Anwendungsdaten); die Felder bestimmt der lange Wert
	/// "DataEntry"
	/// </summary>
	public class TabPageDataEntry : TabPageView
	{
		private string m_strMeasurementID;
		private TEntryMask m_mask;
		private TLabel m_labelSystem = new TLabel();

		public TabPageDataEntry( Database database, ResourceManager rm, ProgramType programType, string strMeasurementID, string strSerialNumber, DateTime timeStart ) : base( database, rm, "DataEntry" )
		{
			m_strMeasurementID = strMeasurementID;
			// Header labels stack at y 10, 30 and 50, above the mask placed at y 80 in Init.
			TabPage.Controls.Add( new TLabel( Localize.GetText( rm, "Label.SerialNumber.Text" ) + ": " + strSerialNumber, 10, 10 ) );
			TabPage.Controls.Add( new TLabel( Localize.GetText( rm, "Label.Start.Text" ) + ": " + timeStart.ToString( "G" ), 10, 30 ) );
			m_labelSystem.Location = new Point( 10, 50 );
			TabPage.Controls.Add( m_labelSystem );
			ButtonPDFReport = new TButtonX( rm, "PDFReport" );
			ButtonPreviewReport = new TButtonX( rm, "Preview" );
			ButtonPrintReport = new TButtonX( rm, "Print" );
			// The three report buttons sit in one row at y 400, 110 pixels apart.
			ButtonPrintReport.Location = new Point( 10, 400 );
			ButtonPreviewReport.Location = new Point( 120, 400 );
			ButtonPDFReport.Location = new Point( 230, 400 );
			TabPage.Controls.AddRange( new Control[] { ButtonPrintReport, ButtonPreviewReport, ButtonPDFReport } );
		}

		/// <summary>
		/// Public so code outside the page can react to the report buttons.
		/// </summary>
		public TButtonX ButtonPDFReport { get; private set; }
		public TButtonX ButtonPreviewReport { get; private set; }
		public TButtonX ButtonPrintReport { get; private set; }

		/// <summary>
		/// Name der Anlage, gezeigt über der Eingabe
		/// </summary>
		public string HeatingSystemName
		{
			// Write-only; the shown text is a localized prefix, a colon and the name.
			set { m_labelSystem.Text = Localize.GetText( m_rm, "Label.SystemID330.Text" ) + ": " + value; }
		}

		public override void Init()
		{
			Obbera.DB.Measurement measurement = new Obbera.DB.Measurement( m_database );
			// Unlike the data sheet, the whole field list is stored in one call.
			m_mask = CreateMask( "DataEntry", 80, delegate( FieldList fields ) { measurement.SetApplicationData( m_strMeasurementID, fields ); } );
			DataChanged();
		}

		public override void DataChanged()
		{
			FieldList values = new FieldList();
			new Obbera.DB.Measurement( m_database ).GetApplicationData( m_strMeasurementID, values );
			Load( m_mask, values );
		}
	}

	/// <summary>
	/// Grundanalyse: Minimum, Maximum und Mittelwert je Kanal über die Zeilen von TimeStart bis
	/// TimeEnd, dazu das Diagramm
	/// </summary>
	public class TabPageBasisAnalysis : TabPageView
	{
		private DataTable m_data;
		/// <summary>
		/// MinValue and MaxValue as defaults include every row until TimeStart or TimeEnd is set.
		/// </summary>
		private DateTime m_timeStart = DateTime.MinValue;
		private DateTime m_timeEnd = DateTime.MaxValue;
		private TDataList m_list = new TDataList();
		private PictureBox m_picture = new PictureBox();

		public event TChartEventHandler ChartNeeded;
		public event Progress Progress;

		public TabPageBasisAnalysis( Database database, ResourceManager rm, ProgramType programType, string strMeasurementID, int iMeasureType, string strSerialNumber, DateTime timeStart, DataTable data ) : base( database, rm, "BasisAnalysis" )
		{
			m_data = data;
		}

		public DateTime TimeStart
		{
			set
			{
				// Each setter recomputes at once, so setting both bounds computes twice.
				m_timeStart = value;
				Compute();
			}
		}

		public DateTime TimeEnd
		{
			set
			{
				m_timeEnd = value;
				Compute();
			}
		}

		public override void Init()
		{
			m_list.Bounds = new Rectangle( 10, 10, 420, 300 );
			// These keys are both the resource keys of the headers and the column names that
			// Compute fills.
			foreach ( string strKey in new string[] { "Channel", "Min", "Max", "Mean" } )
			{
				m_list.AddColumn( m_rm, strKey, 100, strKey, TColumnOrder.NO_ORDER );
			}
			m_picture.Bounds = new Rectangle( 440, 10, 480, 300 );
			m_picture.SizeMode = PictureBoxSizeMode.Zoom;
			TabPage.Controls.Add( m_list );
			TabPage.Controls.Add( m_picture );
		}

		public override void DataChanged()
		{
			Compute();
		}

		/// <summary>
		/// Werte je Kanalspalte für die Zeilen im Zeitfenster; ein '*' vor dem Wert zählt nicht,
		/// "-" und andere Nicht-Zahlen fallen weg
		/// </summary>
		private void Compute()
		{
			DataTable result = new DataTable();
			foreach ( string strColumn in new string[] { "Channel", "Min", "Max", "Mean" } )
			{
				result.Columns.Add( strColumn );
			}
			int iColumns = m_data.Columns.Count;
			// Column 0 holds the time stamp; each later column is one channel and yields one
			// result row.
			for ( int c = 1; c < iColumns; c++ )
			{
				List<double> values = new List<double>();
				foreach ( DataRow row in m_data.Rows )
				{
					DateTime time;
					double dValue;
					// A row counts only if its column 0 parses as a time inside the inclusive
					// window and the cell parses as a number after leading '*' are stripped. A row
					// with an unreadable time is dropped for every channel.
					if ( DateTime.TryParse( Convert.ToString( row[0] ), out time ) && time >= m_timeStart && time <= m_timeEnd
						&& double.TryParse( Convert.ToString( row[c] ).TrimStart( '*' ), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out dValue ) )
					{
						values.Add( dValue );
					}
				}
				if ( values.Count > 0 )
				{
					double dSum = 0;
					values.ForEach( delegate( double d ) { dSum += d; } );
					// Up to three decimals: values 1, 2 and 4 give min "1", max "4" and mean 7/3 =
					// "2.333".
					result.Rows.Add( m_data.Columns[c].Caption, values.Min().ToString( "0.###" ), values.Max().ToString( "0.###" ), ( dSum / values.Count ).ToString( "0.###" ) );
				}
				else
				{
					// A channel without any usable value still gets a row, filled with dashes.
					result.Rows.Add( m_data.Columns[c].Caption, "-", "-", "-" );
				}
				if ( Progress != null )
				{
					// Reports channel c of iColumns - 1, e.g. 1 to 4 of 4 for a table with five
					// columns.
					Progress( c, iColumns - 1, true );
				}
			}
			if ( Progress != null )
			{
				Progress( -1, 100, false );
			}
			DataSet dataSet = new DataSet();
			// The list takes a DataSet, so the result table is wrapped in one.
			dataSet.Tables.Add( result );
			m_list.DataSet = dataSet;
			if ( ChartNeeded != null )
			{
				// The handler is expected to fill e.Chart; without a handler the picture keeps its
				// previous image.
				TChartEventArgs e = new TChartEventArgs( "BasisAnalysis", true );
				ChartNeeded( this, e );
				m_picture.Image = e.Chart;
			}
		}
	}

	/// <summary>
	/// Diagnose: die Meldungen der Regeln der Messart (langer Wert "Diagnosis.&lt;Messart&gt;",
	/// durch '$' getrennte Paare aus Bedingung und Meldung), deren Bedingung über den
	/// Anwendungsdaten der Messung nicht null ergibt
	/// </summary>
	public class TabPageDiagnosis : TabPageView
	{
		private string m_strMeasurementID;
		private int m_iMeasureType;
		private ListBox m_list = new ListBox();

		public TabPageDiagnosis( Database database, ResourceManager rm, string strMeasurementID, int iMeasureType, string strSerialNumber, DateTime timeStart ) : base( database, rm, "Diagnosis" )
		{
			m_strMeasurementID = strMeasurementID;
			m_iMeasureType = iMeasureType;
		}

		public override void Init()
		{
			m_list.Bounds = new Rectangle( 10, 10, 600, 300 );
			TabPage.Controls.Add( m_list );
			DataChanged();
		}

		public override void DataChanged()
		{
			FormulaInterpreter interpreter = new FormulaInterpreter();
			interpreter.Variables = new FieldList();
			// The measurement's application data become the variables the rule conditions can
			// refer to.
			new Obbera.DB.Measurement( m_database ).GetApplicationData( m_strMeasurementID, interpreter.Variables );
			// The rule set depends on the measure type, e.g. type 3 reads "Diagnosis.3".
			string[] strRules = new Config( m_database ).getValueLong( "Diagnosis." + m_iMeasureType, string.Empty ).Split( '$' );
			// Cleared first so repeated calls do not list a message twice.
			m_list.Items.Clear();
			// Parts are taken in condition/message pairs; a trailing lone condition is ignored,
			// and an empty value yields no pair.
			for ( int i = 0; i + 1 < strRules.Length; i += 2 )
			{
				float fValue = 0;
				// A rule whose evaluation fails is skipped just like one that gives zero.
				if ( interpreter.Evaluate( strRules[i], ref fValue ) && fValue != 0 )
				{
					m_list.Items.Add( strRules[i + 1] );
				}
			}
		}
	}
}
