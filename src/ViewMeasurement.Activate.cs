/*
 * Builds the measurement viewer inside the given panel. It loads the stored measurement record,
 * turns its protocol text into m_dataTable, and then builds a tab control: an info tab, a graphics
 * tab (only when there are several rows and a non-zero cycle), and a table tab. Depending on
 * configuration and program type it adds further data-sheet, data-entry, analysis and diagnosis
 * tabs. The info list reads many fields that this method does not assign, so they must already
 * hold values by the time the protocol has been processed. Unset values are marked by sentinels
 * (Single.MinValue, DateTime.MinValue, negative integers, empty strings), and each sentinel
 * suppresses its info line. The method returns 1 when the record can't be read and 0 otherwise,
 * including the empty-protocol case, which shows error 18009.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinTabs;
using Obbera.Base;
using Obbera.DB;
using Obbera.Instrument.UnitConversion;
using Obbera.Report;
using Obbera.UI;
using Obbera.UI.BasicControls;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using Obbera.UI.Graph;
namespace Obbera.Modul.Measurement
{
	/// <summary>
	/// Grafische Oberfläche zur Anzeige einer Messung.
	/// </summary>
	public partial class ViewMeasurement: Interface
	{
		/// <summary>
		/// Initialisierung der Modulfunktionalität
		/// </summary>
		/// <param name="panel">Instanz des Anzeigepanels für die grafische Oberfläche</param>
		/// <param name="database">Instanz des DB-Interfaces für Datenbankzugriffe</param>
		public override int Activate( Panel panel, Database database )
		{
			// The wait cursor stays on for the whole build. Each of the three return paths sets it
			// back to Cursors.Default itself.
			Cursor.Current = Cursors.WaitCursor;
			// Parameter übernehmen
			m_database = database;
			// The module panel hosts the tab control and is the parent for error messages. The
			// resize handler attached near the end is registered on it.
			m_modulPanel = panel;

			// Konfiguration lesen
			Config config = new Config( m_database );

			// The demo-online flag is computed once and reused below. It hides the print and
			// preview buttons, skips loading-time options and enables the reorder button.
			bool isDemoOnline = ( m_programType == ProgramType.DEMO_ONLINE );

			// The ranges are cleared so that ranges from an earlier activation are not reapplied
			// to the new table unless they are read again below.
			m_iRanges = null;
			m_bSetWidth = true;

			// Plugins instantiieren
			m_reportPluginManager = new ReportPluginManager();

			// The ID is copied before the details are fetched, so the used ID always names the
			// record this activation loads.
			m_strUsedMeasurementID = m_strActualMeasurementID;

			// Objekte für DB-Beziehungen anlegen
			if ( m_measurement == null )
			{
				// The database object is created only once and then reused by later activations.
				// It stays bound to the database passed to the activation that created it.
				m_measurement = new Obbera.DB.Measurement( m_database );
			}
			// The third argument is false only in demo-online mode. The signature check setting
			// comes from the configuration.
			FieldList measurementDetails = m_measurement.GetMeasurementDetails( m_strActualMeasurementID, config.CheckMeasurementSignature,
				( ! isDemoOnline ) );
			// Null details end the activation before any control has been added or layout
			// suspended. The caller receives 1 and the panel is left as it was.
			if ( measurementDetails == null )
			{
				Cursor.Current = Cursors.Default;
				return 1;
			}

			// Layout stays suspended while many controls are added. Both later return paths (empty
			// protocol and normal end) resume it.
			panel.SuspendLayout();

			// Information lesen
			m_strSystemID = measurementDetails.GetField( "SystemID" );
			// These display strings are cleared on every activation. The switches further down
			// fill them only for known codes, so a code with no matching case leaves an empty
			// string, and the empty string suppresses the info line.
			m_strCheckPressure = String.Empty;
			m_strCheckPressureUnit = String.Empty;
			m_strGasType = String.Empty;
			m_strPipelineVolume = String.Empty;
			m_strPipelineType = String.Empty;
			m_strVisualInspection = String.Empty;
			m_strServiceability = String.Empty;
			m_strType = String.Empty;

			// The type defaults to 0. If the field is not a number, Convert.ToInt32 throws and the
			// empty catch keeps 0; for example an empty field gives type 0.
			m_iType = 0;
			try
			{
				m_iType = Convert.ToInt32( measurementDetails.GetField( "Type" ) );
			}
			catch{}
			
			// The translated type names are keyed by the type number as a string. The result feeds
			// the module header, the info list and the type column of the child measurement list.
			FieldList typeNames = Obbera.Instrument.MeasureTypes.TranslateNames( m_database, m_programType );
			m_strType = typeNames.GetField( m_iType.ToString() );

			// The protocol field holds the raw measurement data that is later parsed into
			// m_dataTable.
			string strMeasurementData = measurementDetails.GetField( "Protocol" );
			
			//add type to module header text
			OnModulHeader( Localize.GetText( m_rm, "Header.Measurement.Text" ) + " (" + m_strType + ")" );

			// An empty protocol resumes layout, restores the cursor and shows error 18009, but
			// still returns 0. No tab control is created in that case.
			if ( strMeasurementData.Length == 0 )
			{
				panel.ResumeLayout();
				Cursor.Current = Cursors.Default;
				Error.showError( m_modulPanel, m_rm, 18009 );
				return 0;
			}

			// The tab control sits 5 px from the left and 10 px from the top, and its size is
			// reduced to leave a margin. For example, an 800x600 panel gives 784x580.
			m_tabControlData = new UltraTabControl();
			m_tabControlData.Top = 10;
			m_tabControlData.Left = 5;
			m_tabControlData.Width = m_modulPanel.Width - 16;
			m_tabControlData.Height = m_modulPanel.Height - 20;
			m_tabControlData.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.Office2007;
			m_tabControlData.TabLayoutStyle = TabLayoutStyle.SingleRowSizeToFit;
			m_modulPanel.Controls.Add( m_tabControlData );

			//Create tab page for measurement information

			string strTabText = ( m_programType == ProgramType.DEMO_ONLINE ) ? Localize.GetText( m_rm, "Tab.Project.Text" ) : Localize.GetText( m_rm, "Tab.Info.Text" );

			// The info tab is added first and selected, so it is the visible page while the
			// remaining tabs are built.
			UltraTab tabInfo = new UltraTab();
			tabInfo.Text = strTabText;
			tabInfo.Key = "info";
		
			Bitmap bitmapInfo;
			// The colour of the resource image's top-left pixel is treated as the background and
			// made transparent. The graphics and table tab images use the same pattern.
			bitmapInfo = (Bitmap)m_rm.GetObject( "Tab.Info.Image" );
			bitmapInfo.MakeTransparent( bitmapInfo.GetPixel( 0, 0 ) );
			Infragistics.Win.Appearance appInfo = new Infragistics.Win.Appearance();
			appInfo.Image = bitmapInfo;
			tabInfo.Appearance = appInfo;

			m_tabControlData.Tabs.Add( tabInfo );
			m_tabControlData.SelectedTab = tabInfo;

			// The info panel starts at zero size. This method only fills it; the OnResize call
			// before the tab control is shown is the only step here that can lay it out.
			m_panelInfo = new Panel();
			m_panelInfo.BackColor = Color.Transparent;
			m_panelInfo.AutoScroll = true;
			m_panelInfo.Left = 0;
			m_panelInfo.Top = 0;
			m_panelInfo.Width = 0;
			m_panelInfo.Height = 0;
			tabInfo.TabPage.Controls.Add( m_panelInfo );

			//Create progress for measurement data

			TInfoBox progressBoxData = null;
			// The flag remembers that the progress box exists, so the graph loop reports progress
			// per column only for large protocols.
			bool bProgressActive = false;

			// The progress box appears only when the protocol is longer than 100000 characters.
			// For example, a 150000-character protocol shows it and it is removed again before the
			// method returns.
			if ( strMeasurementData.Length > 100000 )
			{
				progressBoxData = new TInfoBox( Localize.GetText( m_rm, "WaitPrepareData" ),
					10, 10, tabInfo.TabPage.Width - 20, 80 );
				tabInfo.TabPage.Controls.Add( progressBoxData );
				
				bProgressActive = true;
			}

			// Refresh repaints the panel immediately, so the progress box is visible during the
			// long work that follows.
			m_modulPanel.Refresh();

			//Nach Eingabefeldern für die Messung suchen
			string strInputFormat = "InputFields." + m_iType.ToString();
			// The key "InputFields.<type>" holds '$'-separated groups of four items per field.
			// Items 0 and 1 go to AddLineText, a non-empty item 2 selects the numeric filter, and
			// item 3 is not used here.
			string strInputContent = config.getValueLong( strInputFormat, String.Empty );
			if ( strInputContent.Length > 0 )
			{
				m_entryInputFields = new TEntryMask();
				string[] strInputs = strInputContent.Split( '$' );
				// Integer division drops an incomplete trailing group. For example, "A$B$1$x$C$D"
				// splits into 6 parts and yields one field; C and D are ignored.
				for ( int i = 0; i < strInputs.Length / 4; i++ )
				{
					TEntryMaskFilter emf = TEntryMaskFilter.None;
					if ( strInputs[4*i + 2].Length > 0 )
					{
						emf = TEntryMaskFilter.Numeric;
					}
					// Every field gets the same layout: 150 px for the first part and 200 px for
					// the second.
					m_entryInputFields.AddLineText( strInputs[4*i], strInputs[4*i + 1], 150,
						200, emf, false );
				}
				// The stored application data of this measurement fills the fields just created,
				// so previously entered values reappear.
				FieldList fieldsData = new FieldList();
				m_measurement.GetApplicationData( m_strActualMeasurementID, fieldsData );
				m_entryInputFields.Fill( fieldsData );
			}
			else
			{
				// A null value means there are no input fields. It is checked again when the info
				// tab is laid out, where the entry mask is placed only if it exists.
				m_entryInputFields = null;
			}

			//Create tab page for measurement data
			FillDataTable( strMeasurementData );			

			//Wenn keine gesetzt, Wert vom Instrument verarbeiten
			SetStabilisationTimeInCaseNotAlreadySet();

			// Runs after the protocol has been loaded into the data table and the stabilisation
			// time step, and before the graph and the lists are built from that table.
			AddAditionalColumns();
			
			// Buttons für Drucken und Vorschau anzeigen
			m_buttonPrintInfo = new TButtonX(m_rm, "Print");
			// The print and preview handlers are shared. The info, graphics and table buttons and
			// the data-entry tab's report buttons all route to OnPrint and OnPreview.
			m_buttonPrintInfo.Click += new System.EventHandler(OnPrint);
			m_buttonPreviewInfo = new TButtonX(m_rm, "Preview");
			m_buttonPreviewInfo.Click += new System.EventHandler(OnPreview);
			// The info export button is never created here.
			m_buttonExportInfo = null;

			// Menüfunktionen in Abhängigkeit von Programmversion einschränken
			if ( ! isDemoOnline )
			{
				// The print and preview buttons exist in every mode but are placed on the page
				// only outside demo online. In demo mode they stay non-null and unseen, and the
				// printer check still disables them.
				tabInfo.TabPage.Controls.Add( m_buttonPrintInfo );
				tabInfo.TabPage.Controls.Add( m_buttonPreviewInfo );
			}

			// Button für PDF (Info, Grafik, Tabelle), für Emission und online-Betrieb
			if ( ( m_programType == ProgramType.READER ) ||
				( m_programType == ProgramType.READER_EMON ) ||
				( m_programType == ProgramType.ONLINE ) )
			{
				// PDF buttons are created only for the reader, reader-emon and online program
				// types. For every other type the field is null, here and on the other two tabs.
				m_buttonPDFInfo = new TButtonX(m_rm, "PDFReport");
				m_buttonPDFInfo.Click += new System.EventHandler(OnSavePDF);
				tabInfo.TabPage.Controls.Add(m_buttonPDFInfo);
			}
			else
			{
				m_buttonPDFInfo = null;
			}

			//Create tab page for measurement graphics
			UltraTab tabGraphics = new UltraTab();
			// The graphics tab object is always created but is added to the control only when more
			// than one row exists and m_strCycle is not "0". Otherwise the graphics button fields
			// are not assigned here.
			tabGraphics.Text = Localize.GetText( m_rm, "Tab.Graphics.Text" );
			tabGraphics.Key = "Graphics";

			//fest
			if( (m_dataTable.Rows.Count > 1)&&(m_strCycle != "0") )
			{
				Bitmap bitmapGraphics;
				bitmapGraphics = (Bitmap)m_rm.GetObject( "Tab.Measurement.Image" );
				bitmapGraphics.MakeTransparent( bitmapGraphics.GetPixel( 0, 0 ) );
				Infragistics.Win.Appearance appGraphics = new Infragistics.Win.Appearance();
				appGraphics.Image = bitmapGraphics;
				tabGraphics.Appearance = appGraphics;
				m_tabControlData.Tabs.Add( tabGraphics );

				//Create Object for scaling data for measurement graphics
				m_graph = new TGraph();

				// The X axis starts at the actual starting time and spans to m_timeEnd in minutes.
				// A point's X value is its row time minus this start; for example, a row 90 s
				// after the start plots at 1.5.
				DateTime dtStarting = TryGettingActualStartingTime();
				// Graph settings are stored per measurement type and per location name.
				// GetEmonDefaultGraphSettings receives the stored string and returns the string
				// that is applied.
				string strFormatGraph = "TGraphSettings." + m_iType.ToString() + "." + Localize.Location.Name;
				string strGraphSettings = config.getValueLong( strFormatGraph, String.Empty );
				strGraphSettings = GetEmonDefaultGraphSettings( strGraphSettings );
				m_graph.Settings = strGraphSettings;
				m_graph.ShowXMinutes = true;
				tabGraphics.TabPage.Controls.Add( m_graph );								
				TimeSpan timeSpan = m_timeEnd - dtStarting;
				m_graph.SetScaleX( dtStarting, timeSpan.TotalMinutes );								
				m_graph.TicksY = 10;

				// Column 0 holds the timestamp. Every other column becomes one graph item named by
				// its caption.
				for ( int i = 1; i < m_dataTable.Columns.Count; i++ )
				{
					// Min and max start at the opposite extremes. If no value in a column parses,
					// they stay at Double.MaxValue and Double.MinValue and are passed on unchanged
					// as autoscale bounds.
					double dMin = Double.MaxValue;
					double dMax = Double.MinValue;
					ArrayList alValues = new ArrayList();
					DataColumn column = m_dataTable.Columns[i];

					for ( int r = 0; r < m_dataTable.Rows.Count; r++ )
					{
						DataRow row = m_dataTable.Rows[r];
						try
						{
							// The row time is parsed with the current culture. A row whose time or
							// value fails to parse is skipped by the empty catch, so the item
							// simply has fewer points.
							DateTime dtRow = DateTime.Parse( row[0] as string );
							TimeSpan timeSpanRow = dtRow - dtStarting;
							string strValue = ( string ) row[i];
							// A leading '*' is removed before parsing, so "*12.5" counts as 12.5.
							// A value of "-" marks a missing value and adds no point.
							if ( strValue.StartsWith( "*" ) )
							{
								strValue = strValue.Substring( 1 );
							}

							if ( strValue != "-" )
							{
								double dValue = Convert.ToDouble( strValue );
								if ( dValue < dMin )
								{
									dMin = dValue;
								}
								if ( dValue > dMax )
								{
									dMax = dValue;
								}
								// The list holds flat X/Y pairs. For example, rows at 0 and 1.5
								// minutes with values 10 and 12 give [0, 10, 1.5, 12].
								alValues.Add( timeSpanRow.TotalMinutes );
								alValues.Add( dValue );
							}
						}
						catch
						{}
					}

					TGraphItem item = m_graph.Items.Add( alValues, m_dataTable.Columns[i].Caption );
					// Precision is looked up by column index as a string and parsed with invariant
					// culture. A missing or unparsable entry leaves 1.0; "0.01" gives 0.01.
					String strX = m_fieldPrecision.GetField( i.ToString() );
					double dX = 1.0;
					try
					{
						dX = Double.Parse( strX, NumberFormatInfo.InvariantInfo );
					}
					catch{}
					// The autoscale bounds and precision are always stored on the item, but
					// SetYScale is applied only when the item autoscales. A fixed scale from the
					// settings therefore stays in place.
					item.MinAutoscale = dMin;
					item.MaxAutoscale = dMax;
					item.PrecisionAutoscale = dX;
					if ( item.Autoscale )
					{
						item.SetYScale( dMin, dMax, dX );
					}
					if ( bProgressActive )
					{
						// Progress counts value columns only. For example, with 5 columns it
						// reports 1 to 4 out of 4.
						OnProgress( i, m_dataTable.Columns.Count - 1, true );
					}
				}

			// In demo online the graphics print and preview buttons are null and never shown. The
			// direct print button nulled here is recreated below in every mode, and the graphics
			// export button is always null.
			if (isDemoOnline)
			{
				m_buttonExportGraphics = null;
				m_buttonDirectPrintGraphics = null;
				m_buttonPrintGraphics = null;
				m_buttonPreviewGraphics = null;
			}
			else
			{
				m_buttonPrintGraphics = new TButtonX(m_rm, "Print");
				m_buttonPrintGraphics.Click += new System.EventHandler(OnPrint);
				tabGraphics.TabPage.Controls.Add( m_buttonPrintGraphics );
				m_buttonPreviewGraphics = new TButtonX(m_rm, "Preview");
				m_buttonPreviewGraphics.Click += new System.EventHandler(OnPreview);
				tabGraphics.TabPage.Controls.Add( m_buttonPreviewGraphics );
			}

			if ( ( m_programType == ProgramType.READER ) ||
				( m_programType == ProgramType.READER_EMON ) ||
				( m_programType == ProgramType.ONLINE ) )
			{
				m_buttonPDFGraphics = new TButtonX(m_rm, "PDFReport");
				m_buttonPDFGraphics.Click += new System.EventHandler(OnSavePDF);
				tabGraphics.TabPage.Controls.Add(m_buttonPDFGraphics);
			}
			else
			{
				m_buttonPDFGraphics = null;
			}

			// ... als Bitmap speichern - immer anzeigen
			m_buttonDirectPrintGraphics = new TButtonX(m_rm, "PrintBitmap");
			m_buttonDirectPrintGraphics.Click += new EventHandler( OnButtonPrintBitmap );
			tabGraphics.TabPage.Controls.Add( m_buttonDirectPrintGraphics );
			m_buttonSaveBitmap = new TButtonX(m_rm, "SaveBitmap");
			m_buttonSaveBitmap.Click += new EventHandler( OnButtonSaveBitmap );
			tabGraphics.TabPage.Controls.Add( m_buttonSaveBitmap );
			
			m_buttonGraphDialog = new TButtonX(m_rm, "GraphSettings");
			m_buttonGraphDialog.Click += new EventHandler( OnButtonGraphDialog );
			tabGraphics.TabPage.Controls.Add( m_buttonGraphDialog );

			} //end if( (m_dataTable.Rows.Count > 1)&&(m_strCycle != "0") )

			//Create tab page for data table if single data avaliable
			UltraTab tabTable = new UltraTab();
			// The table tab is added in every case. What it shows depends on whether there is one
			// row or several.
			tabTable.Key = "Table";
			tabTable.Text = Localize.GetText( m_rm, "Tab.Table.Text" );
		
			Bitmap bitmapTable;
			bitmapTable = (Bitmap)m_rm.GetObject( "Tab.Table.Image" );
			bitmapTable.MakeTransparent( bitmapTable.GetPixel( 0, 0 ) );
			Infragistics.Win.Appearance appTable = new Infragistics.Win.Appearance();
			appTable.Image = bitmapTable;
			tabTable.Appearance = appTable;

			m_tabControlData.Tabs.Add( tabTable );

			// This panel holds the docked data list, the splitter and the results list used for
			// several rows.
			m_panelData = new Panel();
			tabTable.TabPage.Controls.Add( m_panelData );

			//Lies Diagrammbereiche
			string strRangesFormat = "MeasureRanges." + m_iType.ToString();
			// Default ranges come from the key "MeasureRanges.<type>". They are used only when the
			// measurement has no ranges of its own.
			string strRanges = config.getValueLong( strRangesFormat, String.Empty );

			string strCurrentRanges = measurementDetails.GetField( "Ranges" );
			if ( strCurrentRanges.Length == 0 )
			{
				strCurrentRanges = strRanges;
			}
			// Ranges are '$'-separated integers read in pairs, treated as a start row and a row
			// count, and clamped to the table. With 8 rows, "2$5$10$3" keeps (2,5) and resets
			// (10,3) to (0,0); "6$5" becomes (6,2).
			if ( strCurrentRanges.Length > 0 )
			{
				string[] strRangeParts = strCurrentRanges.Split( '$' );
				if ( strRangeParts != null )
				{
					m_iRanges = new int[ strRangeParts.Length ];
					for ( int i = 0; i < strRangeParts.Length; i++ )
					{
						if ( i < m_iRanges.Length )
						{
							m_iRanges[i] = Convert.ToInt32( strRangeParts[i] );
						}
					}
					// Only complete pairs are checked. With an odd number of values, the last one
					// is kept as parsed.
					for ( int i = 0; i < strRangeParts.Length / 2; i++ )
					{
						if ( m_iRanges[2*i] >= m_dataTable.Rows.Count )
						{
							m_iRanges[2*i] = 0;
							m_iRanges[2*i + 1] = 0;
						}
						if ( m_iRanges[2*i] + m_iRanges[2*i + 1] > m_dataTable.Rows.Count )
						{
							m_iRanges[2*i + 1] = m_dataTable.Rows.Count - m_iRanges[2*i];
						}
					}
				}
			}
			
			//Diagrammdaten fertig machen
			m_listData = new TDataList();
			// Multiselect and italics are on for the data list. Ranges can be edited for every
			// program type except the plain reader.
			m_listData.MultiSelect = true;
			m_listData.HasItalics = true;
			if ( m_programType != ProgramType.READER )
			{
				m_listData.HasRanges = true;
			}
			m_listData.Dock = DockStyle.Top;
			// Range edits in the list are reported to OnRangesChanged.
			m_listData.RangesChanged += new EventHandler( OnRangesChanged );

			m_splitterData = new Splitter();
			// The splitter keeps at least 100 px for the data list above it, and the results list
			// below may shrink to nothing.
			m_splitterData.MinSize = 100;
			m_splitterData.MinExtra = 0;
			m_splitterData.Dock = DockStyle.Top;
			m_splitPos = 0;

			m_listResults = new TDataList();
			m_listResults.MultiSelect = true;
			m_listResults.HasItalics = false;
			m_listResults.Dock = DockStyle.Fill;

			m_listData.ColumnWidthChanged += new ColumnWidthChangedEventHandler( OnColumnWidthListDataChanged );
			// Both lists share one preference string, stored per measurement type under
			// "TDataList.ViewMeasurement.<type>".
			m_listData.Preferences =
				m_listResults.Preferences = config.getValueLong( "TDataList.ViewMeasurement." + m_iType.ToString(), String.Empty );

			m_listResults.OrderColumn = "";

			m_listResults.ColumnWidthChanged += new ColumnWidthChangedEventHandler( OnColumnWidthListResultsChanged );
			// Column 0 becomes the date/time column of the data list, sorted decreasing as text
			// dates, and the "Result" label column of the results list. All other columns are
			// numeric, 50 px wide, with their caption as header.
			for ( int i = 0; i < m_dataTable.Columns.Count; i++ )
			{
				if ( i == 0 )
				{
					m_listData.AddColumn( m_rm, "DateTime", 120,
						m_dataTable.Columns[i].ColumnName, TColumnOrder.DECREASING, TDateFormat.Text );
					m_listResults.AddColumn( m_rm, "Result", 120,
						m_dataTable.Columns[i].ColumnName, TColumnOrder.NO_ORDER );
				}
				else
				{
					m_listData.AddColumn( m_rm, m_dataTable.Columns[i].Caption, 50,
						m_dataTable.Columns[i].ColumnName, TColumnOrder.NUMERIC_ORDER );
					m_listResults.AddColumn( m_rm, m_dataTable.Columns[i].Caption, 50,
						m_dataTable.Columns[i].ColumnName, TColumnOrder.NUMERIC_ORDER );
				}
			}

			// DataSet.Tables.Add throws if m_dataTable already belongs to another DataSet, so the
			// table must not have been added to one before.
			m_dataSet = new DataSet( "MeasurementDataSet" );
			m_dataSet.Tables.Add( m_dataTable );

			m_listData.DataSet = m_dataSet;
			// Ranges are applied only after the data set is attached, because they refer to rows
			// of that table.
			if ( m_iRanges != null )
			{
				m_listData.SetRanges( m_iRanges );				
			}
			// The results list is filled after the data list has its data, so it can use the same
			// table.
			FillResults( );

			// Docking lays out the control added last first. This order puts the data list on top,
			// the splitter below it, and lets the results list fill the rest.
			m_panelData.Controls.Add( m_listResults );
			m_panelData.Controls.Add( m_splitterData );
			m_panelData.Controls.Add( m_listData );

			//Tabellendaten fertig machen für nur 1 Datensatz
			m_scrollPanel = new Panel();
			m_scrollPanel.BackColor = Color.Transparent;
			m_scrollPanel.Left = 10;
			m_scrollPanel.Top = 10;
			m_scrollPanel.AutoScroll = true;
			tabTable.TabPage.Controls.Add( m_scrollPanel );

			m_listSingle = new TDisplayList();
			m_listSingle.Left = 0;
			m_listSingle.Top = 0;
			m_scrollPanel.Controls.Add( m_listSingle );
			// With exactly one row, the list view is hidden. The tab instead shows the timestamp
			// as a label and one line per value column; "*3.2" is shown as "3.2".
			if ( m_dataTable.Rows.Count == 1 )
			{
				m_panelData.Hide();

				m_buttonReportingTable = null;
				m_buttonReorder = null;

				// Datum einzeln anzeigen
				DataRow row = m_dataTable.Rows[0];
				TLabel labelTime = new TLabel();
				labelTime.Text = Localize.GetText( m_rm, "DateTime.Text" ) + ": " + row[0];
				labelTime.Left = 10;
				labelTime.Top = 10;
				tabTable.TabPage.Controls.Add( labelTime );
				m_scrollPanel.Left = 10;
				// The value list starts 5 px below the timestamp label, so its position depends on
				// the label's height.
				m_scrollPanel.Top = labelTime.Bottom + 5;

				for ( int d = 1; d < m_dataTable.Columns.Count; d++ )
				{
					string strValue = row[d] as string;
					m_listSingle.AddLine( strValue.TrimStart( '*' ), m_dataTable.Columns[d].Caption );
				}
			}
			else
			{
				// With several rows the single-value list is hidden, and the docked lists remain
				// visible.
				m_listSingle.Hide();
			}
			
			// Buttons für table

			m_buttonExportExcel = new TButtonX( m_rm, "ExportExcel" );
			m_buttonExportExcel.Click += new EventHandler( OnButtonExportExcel );
			tabTable.TabPage.Controls.Add( m_buttonExportExcel );

			// Menüfunktionen in Abhängigkeit von Programmversion einschränken
			if ( ! isDemoOnline )
			{
				// In demo online the print, preview and clipboard buttons of the table tab are not
				// created and stay null.
				m_buttonPrintTable = new TButtonX( m_rm, "Print" );
				m_buttonPrintTable.Click += new EventHandler( OnPrint );
				tabTable.TabPage.Controls.Add( m_buttonPrintTable );
				m_buttonPreviewTable = new TButtonX( m_rm, "Preview" );
				m_buttonPreviewTable.Click += new EventHandler( OnPreview );
				tabTable.TabPage.Controls.Add( m_buttonPreviewTable );
				m_buttonExportClipboard = new TButtonX( m_rm, "Clipboard" );
				m_buttonExportClipboard.Click += new EventHandler( OnButtonClipboard );
				tabTable.TabPage.Controls.Add( m_buttonExportClipboard );
				m_buttonExportTable = null;
			}
			else
			{
				m_buttonExportTable = null;
				m_buttonPrintTable = null;
				m_buttonPreviewTable = null;
				m_buttonExportClipboard = null;
			}

			// The reorder button is reset here and created only for demo online below. This
			// overrides the null set in the single-row branch either way.
			m_buttonReorder = null;

			// Für Einzelwertanzeige kein Bericht möglich
			if ( m_dataTable.Rows.Count == 1 )
			{
				m_buttonReportingTable = null;
			}
			else
			{
				m_buttonReportingTable = new TButtonX( m_rm, "Reporting" );
				m_buttonReportingTable.Click += new EventHandler( OnButtonReporting );
				tabTable.TabPage.Controls.Add( m_buttonReportingTable );
			}

			// Button für PDF (Info, Grafik, Tabelle), für Emission und online-Betrieb
			if ( ( m_programType == ProgramType.READER ) ||
				( m_programType == ProgramType.READER_EMON ) ||
				( m_programType == ProgramType.ONLINE ) )
			{
				m_buttonPDFTable = new TButtonX(m_rm, "PDFReport");
				m_buttonPDFTable.Click += new System.EventHandler(OnSavePDF);
				tabTable.TabPage.Controls.Add(m_buttonPDFTable);
			}
			else
			{
				m_buttonPDFTable = null;
			}

			// Button sortieren
			if ( m_programType == ProgramType.DEMO_ONLINE )
			{
				// Reordering is offered only in demo-online mode.
				m_buttonReorder = new TButtonX( m_rm, "Reorder" );
				m_buttonReorder.Click += new EventHandler( OnButtonReorder );
				tabTable.TabPage.Controls.Add( m_buttonReorder );
			}

			// Daten für Protokollseite 1 erfassen
			// sichtprüfung, gerätegeprüft, servicefähigkeit am ende
			switch ( m_iVisualInspection )
			{
				// The visual inspection and serviceability codes are turned into localised text.
				// An unknown code leaves the string empty as cleared above, and the info line is
				// then omitted.
				case Obbera.Instrument.VisualInspection.NONE:
					m_strVisualInspection = Localize.GetText( m_rm, "VisualInspection.None" );
					break;
				case Obbera.Instrument.VisualInspection.YES:
					m_strVisualInspection = Localize.GetText( m_rm, "VisualInspection.Yes" );
					break;
				case Obbera.Instrument.VisualInspection.NO:
					m_strVisualInspection = Localize.GetText( m_rm, "VisualInspection.No" );
					break;
			}
			switch ( m_iServiceability )
			{
				case Obbera.Instrument.Serviceability.NONE:
					m_strServiceability = Localize.GetText( m_rm, "Serviceability.None" );
					break;
				case Obbera.Instrument.Serviceability.Full:
					m_strServiceability = Localize.GetText( m_rm, "Serviceability.Full" );
					break;
				case Obbera.Instrument.Serviceability.LESSENED:
					m_strServiceability = Localize.GetText( m_rm, "Serviceability.Lessened" );
					break;
				case Obbera.Instrument.Serviceability.NO:
					m_strServiceability = Localize.GetText( m_rm, "Serviceability.No" );
					break;
				case Obbera.Instrument.Serviceability.INSTABIL:
					m_strServiceability = Localize.GetText( m_rm, "Serviceability.Instabil" );
					break;
				case Obbera.Instrument.Serviceability.INSTABIL_6M:
					m_strServiceability = Localize.GetText( m_rm, "Serviceability.Instabil6M" );
					break;
			}

			switch ( m_iGasType )
			{
				// Gas type codes 0 to 9 and 30 to 32 map to resource texts. Any other code leaves
				// the gas type empty.
				case 0:
					m_strGasType = m_rm.GetString( "GasType.G20" );
					break;
				case 1:
					m_strGasType = m_rm.GetString( "GasType.G21" );
					break;
				case 2:
					m_strGasType = m_rm.GetString( "GasType.G25" );
					break;
				case 3:
					m_strGasType = m_rm.GetString( "GasType.ERDG_L" );
					break;
				case 4:
					m_strGasType = m_rm.GetString( "GasType.ERDG_H" );
					break;
				case 5:
					m_strGasType = m_rm.GetString( "GasType.Air" );
					break;
				case 6:
					m_strGasType = m_rm.GetString( "GasType.CO2" );
					break;
				case 7:
					m_strGasType = m_rm.GetString( "GasType.User1" );
					break;
				case 8:
					m_strGasType = m_rm.GetString( "GasType.CityGas" );
					break;
				case 9:
					m_strGasType = m_rm.GetString( "GasType.LPG" );
					break;
				case 30:
					m_strGasType = m_rm.GetString( "GasType.G30" );
					break;
				case 31:
					m_strGasType = m_rm.GetString( "GasType.G31" );
					break;
				case 32:
					m_strGasType = m_rm.GetString( "GasType.G32" );
					break;
			}

			// The test medium falls back to the gas type text. If the gas type code was unknown,
			// it stays empty and no test medium line is shown.
			if ( m_strTestMedium == string.Empty )
			{
				m_strTestMedium = m_strGasType;
			}

			switch ( m_iPipelineVolume )
			{
				// Codes 0 to 6 and 25 select fixed volume texts.
				case 0:
					m_strPipelineVolume = m_rm.GetString( "PipelineVolume.50L" );
					break;
				case 1:
					m_strPipelineVolume = m_rm.GetString( "PipelineVolume.100L" );
					break;
				case 2:
					m_strPipelineVolume = m_rm.GetString( "PipelineVolume.200L" );
					break;
				case 3:
					m_strPipelineVolume = m_rm.GetString( "PipelineVolume.300L" );
					break;
				case 4:
					m_strPipelineVolume = m_rm.GetString( "PipelineVolume.400L" );
					break;
				case 5:
					m_strPipelineVolume = m_rm.GetString( "PipelineVolume.500L" );
					break;
				case 6:
					m_strPipelineVolume = m_rm.GetString( "PipelineVolume.Above500L" );
					break;
				case 25:
					m_strPipelineVolume = m_rm.GetString( "PipelineVolume.25L" );
					break;
				default:
					// Any other code uses the stored litre value when it is positive, with one
					// decimal in the current culture plus the litre unit name. For example, 42
					// gives "42.0" followed by that name.
					if ( m_fPipelineVolumeLit > 0.0F )
					{
						m_strPipelineVolume = m_fPipelineVolumeLit.ToString( "F1", NumberFormatInfo.CurrentInfo ) + " " + Obbera.Instrument.Unit.GetUnitName( Obbera.Instrument.Einheit.LITER );
					}
					break;
			}

			switch ( m_iPipelineType )
			{
				// Pipeline types without a matching case leave the string empty, so the info line
				// is skipped.
				case Obbera.Instrument.PipelineType.DistributionLine:
					m_strPipelineType = m_rm.GetString( "PipelineType.Verteil" );
					break;
				case Obbera.Instrument.PipelineType.SupplyLine:
					m_strPipelineType = m_rm.GetString( "PipelineType.Verbrauch" );
					break;
				case Obbera.Instrument.PipelineType.Both:
					m_strPipelineType = m_rm.GetString( "PipelineType.VertVerb" );
					break;
			}

			if (IsEmonType())
			{
				// For emission types, the serial and instrument fields are comma-separated lists
				// kept in parallel. Only the length of the shorter list is scanned. The serial at
				// the first position whose trimmed instrument name equals the fixed name replaces
				// m_strSerialNumber, untrimmed; for instruments "A, X" and serials "1,2" with X
				// matching, it becomes "2".
				string[] strSerialNumbers = m_strSerialNumber.Split(',');
				string[] strInstruments = m_strInstrument.Split(',');
				int iIndex = strSerialNumbers.Length;
				if (strInstruments.Length < iIndex)
				{
					iIndex = strInstruments.Length;
				}

				for (int i = 0; i < iIndex; i++)
				{
					if (strInstruments[i].Trim() == "obbera 350")
					{
						// The replaced serial number is what the info list and the data-entry,
						// analysis and diagnosis tabs receive below.
						m_strSerialNumber = strSerialNumbers[i];
						break;
					}
				}
			}

			// The info list is filled top to bottom. Each AddLine appends a label/value row, so
			// the order of the checks below is the display order.
			m_displayInfo = new TDisplayList();
			m_displayInfo.Location = new System.Drawing.Point( 10, 10 );
			if ( m_strType != string.Empty )
			{
				m_displayInfo.AddLine( m_rm.GetString( "Label.Type.Text" ), m_strType );
			}
			m_displayInfo.AddLine( m_rm.GetString( "Label.Instrument.Text" ), m_strInstrument );
			m_displayInfo.AddLine( m_rm.GetString( "Label.SerialNumber.Text" ), m_strSerialNumber );
			m_displayInfo.AddLine( m_rm.GetString( "Label.FirmwareVersion.Text" ), m_strFirmwareVersion );
			if ( m_strTesterName != string.Empty )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.TesterName.Text" ), m_strTesterName );
			}
			if ( m_strIdentification != string.Empty )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.Identification.Text" ), m_strIdentification );
			}

			// TimeSpan.MinValue marks an unset duration, which is then derived from end minus
			// start. A zero or negative duration shows only a single measure time.
			if ( m_duration == TimeSpan.MinValue )
			{
				m_duration = m_timeEnd - m_timeStart;
			}
			if ( m_duration.TotalSeconds > 0 )
			{
				m_displayInfo.AddLine( m_rm.GetString( "Label.Start.Text" ), m_timeStart.ToString( "G" ) );
				m_displayInfo.AddLine( m_rm.GetString( "Label.End.Text" ), m_timeEnd.ToString( "G" ) );
				m_displayInfo.AddLine( m_rm.GetString( "Label.Duration.Text" ), m_duration.ToString() );
				if ( m_iRequiredPeriod >= 0 )
				{
					// TimeSpan ticks are 100 ns, so multiplying by 10000 treats the stored value
					// as milliseconds. For example, 90000 becomes 00:01:30.
					long lRequiredPeriod = 10000 * (long)m_iRequiredPeriod;
					m_requiredPeriod = new TimeSpan( lRequiredPeriod );
					m_displayInfo.AddLine( m_rm.GetString( "Label.RequiredPeriod.Text" ), m_requiredPeriod.ToString() );
				}
				// The count line shows the number of data rows only in the duration case.
				m_displayInfo.AddLine( m_rm.GetString( "Label.Count.Text" ), m_dataTable.Rows.Count.ToString() );
			}
			else
			{
				m_displayInfo.AddLine( m_rm.GetString( "Label.MeasureTime.Text" ), m_timeStart.ToString( "G" ) );
			}
			// Integer fields use negative values as unset. Float fields mostly use Single.MinValue
			// or a negative value, dates use DateTime.MinValue, and strings use the empty string.
			if ( m_iPipelineCompressionConnectors >= 0 )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.PipelineCompressionConnectors.Text" )
				                       , GetPipelineCompressionConnectors() );
			}
			if ( m_strPipelineNominalDiameter != String.Empty )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.PipelineNominalDiameter.Text" ), m_strPipelineNominalDiameter );
			}
			if ( m_strPipelineMaterial != String.Empty )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.PipelineMaterial.Text" ), m_strPipelineMaterial );
			}
			if ( m_strTelltaleNumber != String.Empty )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.TelltaleNumber.Text" ), m_strTelltaleNumber );
			}
			if ( m_strTelltaleCount != String.Empty )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.TelltaleCount.Text" ), m_strTelltaleCount );
			}
			if( m_strTestMedium != string.Empty )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.TestMedium.Text" ), m_strTestMedium );
			}
			if ( m_strReferenceGas != String.Empty ) //fest emon 330 und so weiter
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.ReferenceGas.Text" ), m_strReferenceGas );
			}
			if ( m_strTestType != String.Empty ) //fest emon 330 und so weiter
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.TestType.Text" ), m_strTestType );
			}
			if ( m_strConnectionToPipeline != String.Empty ) //fest emon 330 und so weiter
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.ConnectionToPipeline.Text" ), m_strConnectionToPipeline );
			}
			if ( m_iStabilizationTime >= 0 )
			{
				// Stabilisation times are stored in seconds and shown as a TimeSpan. For example,
				// 125 shows as 00:02:05.
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.StabilizationTime.Text" )
									   , TimeSpan.FromSeconds( m_iStabilizationTime ).ToString() );
			}
			if ( m_iStabilizationTimeRequired >= 0 )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.StabilizationTimeRequired.Text" )
									   , TimeSpan.FromSeconds( m_iStabilizationTimeRequired ).ToString() );
			}
			if ( m_iMeasureTime > 0 )
			{
				// The measure duration is shown only when it is positive, as whole seconds
				// followed by the localised unit word.
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.MeasureDuration.Text" ), m_iMeasureTime.ToString() + " " + Localize.GetText( m_rm, "Label.Seconds.Text" ) );
			}
			if ( m_fAbsolutePressure > 0.0F )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.AboslutePressure.Text" ),
					m_fAbsolutePressure.ToString( "F1", NumberFormatInfo.CurrentInfo )
					+ " " + m_strAbsolutePressureUnit );
			}
			if ( m_fReferencePressure > 0.0F )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.ReferencePressure.Text" ),
					m_fReferencePressure.ToString( "F1", NumberFormatInfo.CurrentInfo )
					+ " " + m_strPressureUnit);
			}
			if ( m_fVolume >= 0.0F )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.Volume.Text" ),
					m_fVolume.ToString( "F1", NumberFormatInfo.CurrentInfo ) + " "
					+ Localize.GetText( m_rm, "Label.Liter.Text" ) );
			}
			if ( m_dateStartStab != DateTime.MinValue )
			{
				m_displayInfo.AddLine(
					Localize.GetText( m_rm, "Label.StartStabilization.Text" ),
					m_dateStartStab.ToString( "G", System.Globalization.DateTimeFormatInfo.CurrentInfo ) );
			}
			if ( m_dateStartMeas != DateTime.MinValue )
			{
				m_displayInfo.AddLine(
					Localize.GetText( m_rm, "Label.StartMeasurement.Text" ),
					m_dateStartMeas.ToString( "G", System.Globalization.DateTimeFormatInfo.CurrentInfo ) );
			}
			if ( m_dateStopMeas != DateTime.MinValue )
			{
				m_displayInfo.AddLine(
					Localize.GetText( m_rm, "Label.StopMeasurement.Text" ),
					m_dateStopMeas.ToString( "G", System.Globalization.DateTimeFormatInfo.CurrentInfo ) );
			}
			// The pressure precision string selects the decimal places: "0.1" gives F1, "0.01"
			// gives F2, "0.001" gives F3, and anything else gives F0. With "0.01", 12.345 shows as
			// 12.35 in the current culture.
			string strFormatPressure = "F0";
			if ( m_strPressurePrecision == "0.1" )
			{
				strFormatPressure = "F1";
			}
			if ( m_strPressurePrecision == "0.01" )
			{
				strFormatPressure = "F2";
			}
			if ( m_strPressurePrecision == "0.001" )
			{
				strFormatPressure = "F3";
			}
			if ( m_fPressure1 != System.Single.MinValue )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.Pressure1.Text" ),
					m_fPressure1.ToString( strFormatPressure, NumberFormatInfo.CurrentInfo )
					+ " " + m_strPressureUnit );
			}
			if ( m_fPressure2 != System.Single.MinValue )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.Pressure2.Text" ),
					m_fPressure2.ToString( strFormatPressure, NumberFormatInfo.CurrentInfo )
					+ " " + m_strPressureUnit);
			}
			if ( m_fPressureDiff != System.Single.MinValue )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.PressureDiff.Text" ),
					m_fPressureDiff.ToString( strFormatPressure, NumberFormatInfo.CurrentInfo )
					+ " " + m_strPressureUnit);
			}
			// The allowed pressure difference takes its format from GetPrecision instead of the
			// format chosen above.
			if ( m_fPressureDiffAllowed >= 0.0F )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.PressureDiffAllowed.Text" ),
					m_fPressureDiffAllowed.ToString( GetPrecision( m_strPressurePrecision ), NumberFormatInfo.CurrentInfo )
					+ " " + m_strPressureUnit);
			}
			if ( m_fTolerance != System.Single.MinValue )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.Tolerance.Text" ),
					m_fTolerance.ToString( strFormatPressure, NumberFormatInfo.CurrentInfo ) );
			}
			if ( m_fWorkingPressure != System.Single.MinValue ) //fest emon 320 und so weiter
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.WorkingPressure.Text" ),
					m_fWorkingPressure.ToString( strFormatPressure, NumberFormatInfo.CurrentInfo ) + " " + m_strCheckPressureUnit);
			}
			if ( m_fLeakageRate != System.Single.MinValue )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.LeakageRate.Text" ),
					m_fLeakageRate.ToString( "F1", NumberFormatInfo.CurrentInfo ) + " l/h");
			}
			if ( m_fLeakageRateUncorrected != System.Single.MinValue )
			{
				// it-IT
				if ( Obbera.Base.Localize.Location.LCID == 1040 )
				{
					m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.LeakageRateUncorrected.Text" ),
						m_fLeakageRateUncorrected.ToString( "F2", NumberFormatInfo.CurrentInfo ) + " l/h");
				}
			}
			if ( m_fTemperatureChange != System.Single.MinValue )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.TemperatureChange.Text" ),
					m_fTemperatureChange.ToString( "F1", NumberFormatInfo.CurrentInfo ) + " "
					+ Obbera.Instrument.Unit.GetUnitName( Obbera.Instrument.Einheit.KELVIN.ToString() ) );
			}
			if ( m_fCheckPressure >= 0f ) //fest emon330 und so weiter
			{
				// The formatted check pressure is kept in the field as well as displayed, using
				// the same precision as the other pressures.
				m_strCheckPressure = m_fCheckPressure.ToString( strFormatPressure );
				m_displayInfo.AddLine( m_rm.GetString( "Label.CheckPressure.Text" ), m_strCheckPressure + " " + m_strCheckPressureUnit );
			}
			if ( m_strPipelineType.Length > 0 )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.PipelineType.Text" ), m_strPipelineType );
			}
			if ( m_strPipelineVolume.Length > 0 )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.PipelineVolume.Text" ), m_strPipelineVolume );
			}
			if ( m_strVisualInspection.Length > 0 )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.VisualInspection.Text" ), m_strVisualInspection );
			}
			if ( m_strServiceability.Length > 0 )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.Serviceability.Text" ), m_strServiceability );
			}
			// Test result -1 shows nothing, 0 shows failed and 1 shows passed. Any other value
			// also adds no line.
			switch ( m_iTestPassed )
			{
				case -1:
					break;
				case 0:
					m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.TestResult.Text" ),
						Localize.GetText( m_rm, "Label.TestWasFailed.Text" ) );
					break;
				case 1:
					m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.TestResult.Text" ),
						Localize.GetText( m_rm, "Label.TestWasPassed.Text" ) );
					break;
			}
			// daten für analyse
			if ( m_strFuel.Length > 0 )
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.Fuel.Text" ), m_strFuel );
			// Oil derivative 1 shows yes, 2 shows "-", and any other non-negative value (for
			// example 0 or 3) shows no.
			if ( m_iOilDerivate >= 0 )
			{
				switch ( m_iOilDerivate )
				{
					case 1:
						m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.OilDerivate.Text" ), Localize.GetText( m_rm, "yes" ) );
						break;
					case 2:
						m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.OilDerivate.Text" ), "-" );
						break;
					default:
						m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.OilDerivate.Text" ), Localize.GetText( m_rm, "no" ) );
						break;
				}
			}
			if ( m_fCO2max >= 0f )
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.CO2max.Text" ),
					m_fCO2max.ToString( "F1", NumberFormatInfo.CurrentInfo ) + " %" );
			if ( m_fO2Ref >= 0f )
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.O2Base.Text" ),
					m_fO2Ref.ToString( "F1", NumberFormatInfo.CurrentInfo ) + " %" );
			if ( m_iUserFuel >= 0 )
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.UserFuel.Text" ), ( m_iUserFuel == 1 ) ? Localize.GetText( m_rm, "yes" ) : Localize.GetText( m_rm, "no" ) );
			if ( m_iFuelIsGas >= 0 )
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.FuelIsGas.Text" ), ( m_iFuelIsGas == 1 ) ? Localize.GetText( m_rm, "yes" ) : Localize.GetText( m_rm, "no" ) );
			
			// HCT is shown only strictly between -100000 and 10000. For example, 12000 is not
			// shown.
			if ( m_fHCT > -100000f && m_fHCT < 10000f )
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.HCT.Text" ),
					m_fHCT.ToString( "F1", NumberFormatInfo.CurrentInfo ) + " " + m_strHCTUnit );

			// Each smoke number uses exactly -1 as a "-" placeholder and shows values of 0 or more
			// with one decimal. Other negative values add no line.
			if ( m_fSmokeNumber1 == (-1.0F) )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.SmokeNumber1.Text" ), "-" );
			}
			if ( m_fSmokeNumber1 >= 0f )
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.SmokeNumber1.Text" ),
					m_fSmokeNumber1.ToString( "F1" ) );


			if ( m_fSmokeNumber2 == (-1.0F) )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.SmokeNumber2.Text" ), "-" );
			}
			if ( m_fSmokeNumber2 >= 0f )
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.SmokeNumber2.Text" ),
					m_fSmokeNumber2.ToString( "F1" ) );


			if ( m_fSmokeNumber3 == (-1.0F) )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.SmokeNumber3.Text" ), "-" );
			}
			if ( m_fSmokeNumber3 >= 0f )
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.SmokeNumber3.Text" ),
					m_fSmokeNumber3.ToString( "F1" ) );

			if ( m_fSmokeNumberMean == (-1.0F) )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.SmokeNumberMean.Text" ), "-" );
			}
			if ( m_fSmokeNumberMean >= 0f )
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.SmokeNumberMean.Text" ),
					m_fSmokeNumberMean.ToString( "F1" ) );

			if ( m_strSmokePumpNr.Length > 0 )
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.SmokePumpNumber.Text" ), m_strSmokePumpNr );
			if ( m_fFuelHumidity >= 0f )
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.FuelHumidity.Text" ),
					m_fFuelHumidity.ToString( "F2" ) + " %" );
			if ( m_fNominalPower >= 0f )
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.EffectivePower.Text" ),
					m_fNominalPower.ToString( "F0" ) + " kW" );
			if ( m_fParticleRaw >= 0f )
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.ParticleRaw.Text" ),
					m_fParticleRaw.ToString( "F0" ) + " mg/m³" );
			// The particle limit is shown with three decimals whenever it is not Single.MinValue,
			// including zero and negative values.
			if ( m_fParticleLimit != Single.MinValue )
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.ParticleLimit.Text" ),
					m_fParticleLimit.ToString( "F3" ) + " g/m³" );
			if ( m_strLoadRange.Length > 0 )
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.LoadRange.Text" ), m_strLoadRange );

			if ( m_strSystemType != String.Empty )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.SystemType.Text" ), m_strSystemType );
			}
			if ( m_fAmbientTemperature != Single.MinValue )	//fest emon 330 und so weiter
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.AmbientTemp.Text" ), m_fAmbientTemperature.ToString( "F1" ) + " " + m_strAmbientTemperatureUnit );
			}
			if ( m_fAmbientHumidity != Single.MinValue ) //fest emon 330 und so weiter
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.AmbientHumidity.Text" ), m_fAmbientHumidity.ToString( "F1" ) + " %" );
			}
			if ( m_strFirmwareVersionProbe != String.Empty )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.FirmwareVersionProbe.Text" ), m_strFirmwareVersionProbe );
			}
			if ( m_strFirmwareVersionBox != String.Empty )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.FirmwareVersionBox.Text" ), m_strFirmwareVersionBox );
			}
			if ( m_strSerialNumberBox != String.Empty )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.SerialNumberBox.Text" ), m_strSerialNumberBox );
			}
			if ( m_strSerialNumberProbe != String.Empty )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.SerialNumberProbe.Text" ), m_strSerialNumberProbe );
			}
			if ( m_dateLastServiceBox > DateTime.MinValue )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.LastServiceBox.Text" ), m_dateLastServiceBox.ToShortDateString() );
			}
			if ( m_dateLastServiceProbe > DateTime.MinValue )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.LastServiceProbe.Text" ), m_dateLastServiceProbe.ToShortDateString() );
			}
			// The confidence text is a template whose '#' is replaced by 75 or 95. For example, "#
			// %" becomes "95 %".
			string strConfidenceInterval = Localize.GetText( m_rm, "Label.ConfidenceInterval.Text" );
			// A value above Single.MinValue counts as set. The 75 % and 95 % mass uncertainties
			// share the same label and differ only in the interval text.
			if ( m_fMassUncertainty75 > Single.MinValue )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.MassUncertainty.Text" ), m_fMassUncertainty75.ToString( "F1" ) + " % (" + strConfidenceInterval.Replace( "#", "75" ) + ")" );
			}
			if ( m_fMassUncertainty95 > Single.MinValue )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.MassUncertainty.Text" ), m_fMassUncertainty95.ToString( "F1" ) + " % (" + strConfidenceInterval.Replace( "#", "95" ) + ")" );
			}
			if ( m_fCOUncertainty95 > Single.MinValue )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.COUncertainty.Text" ), m_fCOUncertainty95.ToString( "F1" ) + " % (" + strConfidenceInterval.Replace( "#", "95" ) + ")" );
			}
			if ( m_fqAUncertainty > Single.MinValue )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.qAUncertainty.Text" ), m_fqAUncertainty.ToString( "F1" ) + " %" );
			}
			// These lookup tables map codes 0, 1 and 2. The first is used for the CO and legal
			// regulation answers, the second for isolation, controller and air circulation.
			FieldList fieldsNotYes = new FieldList();
			fieldsNotYes.AddField( "0", Localize.GetText( m_rm, "Mean.No.Text" ) );
			fieldsNotYes.AddField( "1", Localize.GetText( m_rm, "Mean.Yes.Text" ) );
			fieldsNotYes.AddField( "2", Localize.GetText( m_rm, "Mean.NotChecked.Text" ) );
			FieldList fieldsNegPos = new FieldList();
			fieldsNegPos.AddField( "0", Localize.GetText( m_rm, "Mean.Negative.Text" ) );
			fieldsNegPos.AddField( "1", Localize.GetText( m_rm, "Mean.Positive.Text" ) );
			fieldsNegPos.AddField( "2", Localize.GetText( m_rm, "Mean.NotChecked.Text" ) );

			// nur emon 320/520/620 simulieren
			if ( m_iCOLessThan >= 0 )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.COLessThan.Text" ), fieldsNotYes.GetField( m_iCOLessThan.ToString() ) );
			}
			if ( m_iLegalRegulation >= 0 )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.LegalRegulation.Text" ),
				                       fieldsNotYes.GetField( m_iLegalRegulation.ToString() ) );
			}
			if ( m_iIsolation >= 0 )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.Isolation.Text" ),
					fieldsNegPos.GetField( m_iIsolation.ToString() ) );
			}
			if ( m_iController >= 0 )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.Controller.Text" ),
					fieldsNegPos.GetField( m_iController.ToString() ) );
			}
			if ( m_iCirculationOfAir >= 0 )
			{
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.CirculationOfAir.Text" ),
					fieldsNegPos.GetField( m_iCirculationOfAir.ToString() ) );
			}
			if ( m_strBoilerBrand != string.Empty ) //fest emon 330 und so weiter
			{
				m_displayInfo.AddLine( m_rm.GetString( "Label.BoilerBrand.Text" ), m_strBoilerBrand );
			}
			if ( m_strBoilerModel != string.Empty ) //fest emon 330 und so weiter
			{
				m_displayInfo.AddLine( m_rm.GetString( "Label.BoilerModel.Text" ), m_strBoilerModel );
			}
			if ( m_strBurnerBrand != string.Empty ) //fest emon 330 und so weiter
			{
				m_displayInfo.AddLine( m_rm.GetString( "Label.BurnerBrand.Text" ), m_strBurnerBrand );
			}
			if ( m_strBurnerModel != string.Empty ) //fest emon 330 und so weiter
			{
				m_displayInfo.AddLine( m_rm.GetString( "Label.BurnerModel.Text" ), m_strBurnerModel );
			}
			if ( m_strInjectorType != string.Empty ) //fest emon 330 und so weiter
			{
				m_displayInfo.AddLine( m_rm.GetString( "Label.InjectorType.Text" ), m_strInjectorType );
			}
			if ( m_strSerialNumberBoiler != string.Empty ) //fest emon 330 und so weiter
			{
				m_displayInfo.AddLine( m_rm.GetString( "Label.SerialNumberBoiler.Text" ), m_strSerialNumberBoiler );
			}
			if ( m_strBoilerModelType != string.Empty ) //fest emon 330 und so weiter
			{
				m_displayInfo.AddLine( m_rm.GetString( "Label.BoilerModelType.Text" ), m_strBoilerModelType );
			}
			if ( m_strSmokeOutletType != string.Empty ) //fest emon 330 und so weiter
			{
				m_displayInfo.AddLine( m_rm.GetString( "Label.SmokeOutletType.Text" ), m_strSmokeOutletType );
			}
			if ( m_strBoilerType != string.Empty ) //fest emon 330 und so weiter
			{
				m_displayInfo.AddLine( m_rm.GetString( "Label.BoilerType.Text" ), m_strBoilerType );
			}
			if ( m_strNoxEmissionClass != string.Empty ) //fest emon 330 und so weiter
			{
				m_displayInfo.AddLine( m_rm.GetString( "Label.NoxEmissionClass.Text" ), m_strNoxEmissionClass );
			}
			if ( m_strNoxEmissionClassGasOther != string.Empty ) //fest emon 330 und so weiter
			{
				m_displayInfo.AddLine( m_rm.GetString( "Label.NoxEmissionClassGasOther.Text" ), m_strNoxEmissionClassGasOther );
			}
			if ( m_strC3H8 != string.Empty ) //fest emon 330 und so weiter
			{
				m_displayInfo.AddLine( m_rm.GetString( "Label.C3H8.Text" ), m_strC3H8 );
			}
			if ( m_strParticleText != string.Empty ) //fest emon 330 und so weiter
			{
				m_displayInfo.AddLine( m_rm.GetString( "Label.ParticleText.Text" ), m_strParticleText );
			}
			if ( m_dateBoilerInitiation != DateTime.MinValue ) //fest emon 330 und so weiter
			{
				m_displayInfo.AddLine( m_rm.GetString( "Label.BoilerInitiation.Text" ), m_dateBoilerInitiation.ToShortDateString() );
			}
			if ( m_dateBurnerInitiation != DateTime.MinValue ) //fest emon 330 und so weiter
			{
				m_displayInfo.AddLine( m_rm.GetString( "Label.BurnerInitiation.Text" ), m_dateBurnerInitiation.ToShortDateString() );
			}
			if ( m_dateLastServiceHeatingSystem != DateTime.MinValue ) //fest emon 330 und so weiter
			{
				m_displayInfo.AddLine( m_rm.GetString( "Label.LastServiceHeatingSystem.Text" ), m_dateLastServiceHeatingSystem.ToShortDateString() );
			}
			if ( m_dateLastVisitChimneySweeper != DateTime.MinValue ) //fest emon 330 und so weiter
			{
				m_displayInfo.AddLine( m_rm.GetString( "Label.LastVisitChimneySweeper.Text" ), m_dateLastVisitChimneySweeper.ToShortDateString() );
			}
			if ( m_fActualPower != Single.MinValue ) //fest emon 330 und so weiter
			{
				m_displayInfo.AddLine( m_rm.GetString( "Label.ActualPower.Text" ), m_fActualPower.ToString( "F1" ) + " %" );
			}
			if ( m_fReferencePower != Single.MinValue ) //fest emon 330 und so weiter
			{
				m_displayInfo.AddLine( m_rm.GetString( "Label.ReferencePower.Text" ), m_fReferencePower.ToString( "F1" ) + " %" );
			}
			if ( m_fPressureInjection != Single.MinValue ) //fest emon 330 und so weiter
			{
				m_displayInfo.AddLine( m_rm.GetString( "Label.PressureInjection.Text" ), m_fPressureInjection.ToString( "F1" ) + " bar" );
			}
			if ( m_fCOAmb != Single.MinValue ) //fest emon 330 und so weiter
			{
				m_displayInfo.AddLine( m_rm.GetString( "Label.COAmb.Text" ), m_fCOAmb.ToString( "F0" ) + " ppm" );
			}
			if ( m_strCOAmbResult != string.Empty ) //fest emon 330 und so weiter
			{
				m_displayInfo.AddLine( m_rm.GetString( "Label.COAmbResult.Text" ), m_strCOAmbResult );
			}
			if ( m_fDraft != Single.MinValue ) //fest emon 330 und so weiter
			{
				m_displayInfo.AddLine( m_rm.GetString( "Label.Draft.Text" ), m_fDraft.ToString( strFormatPressure ) + " " + m_strPressureUnit );
			}
			if ( m_strRefrigerant.Length > 0 )
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.Refrigerant.Text" ), m_strRefrigerant );

			// The altitude is converted from ISO to the preferred unit: feet when PreferedAltitude
			// is "1", metres otherwise. If the conversion throws, the raw value is shown with the
			// chosen unit name.
			if ( m_fAltitude > -100000f )
			{
				Obbera.Instrument.UnitConversion.Units unit = Obbera.Instrument.UnitConversion.Units.MeterAboveSeaLevel;

				if ( config.PreferedAltitude == "1" )
				{
					unit = Obbera.Instrument.UnitConversion.Units.FeetAboveSeaLevel;
				}

				float fAltitude = m_fAltitude;
				try
				{
					fAltitude = Obbera.Instrument.UnitConversion.UnitConv.ISOToUser( m_fAltitude, unit );
				}
				catch
				{
				}

				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.Altitude.Text" ),
					fAltitude.ToString( "F0", NumberFormatInfo.CurrentInfo )
					+ " " + UnitConv.GetName( unit ) );
			}

			if(m_iPressureMode >= 0)
			{
				string strMode = string.Empty;

				// Mode 0 shows the absolute label and 1 the relative label. Any other non-negative
				// mode still adds the line, with an empty value.
				switch( m_iPressureMode )
				{
					case 0: strMode = Localize.GetText( m_rm, "Label.PressureModePAbs.Text" );
						break;

					case 1: strMode = Localize.GetText( m_rm, "Label.PressureModePRel.Text" );
						break;
				}
				m_displayInfo.AddLine( Localize.GetText( m_rm, "Label.PressureMode.Text" ), strMode );
			}
 
				// The info list is added first because the remark label and textbox are positioned
				// from its Left, Bottom and Width.
				m_panelInfo.Controls.Add( m_displayInfo );
				//add remark and textbox
				TLabel labelRemark = new TLabel(Localize.GetText( m_rm, "Label.Remark.Text" ),
					m_displayInfo.Left, m_displayInfo.Bottom + 10 );
				// The remark label and textbox stay hidden until layout is resumed at the end. The
				// textbox allows 250 characters and puts the caret after the loaded remark.
				labelRemark.Hide();				
				m_panelInfo.Controls.Add( labelRemark );
				m_textRemark = new TTextBox();
				m_textRemark.Multiline = true;
				m_textRemark.WordWrap = true;
				m_textRemark.ScrollBars = ScrollBars.Vertical;
				m_textRemark.Left = labelRemark.Left;
				m_textRemark.Top = labelRemark.Bottom;
				m_textRemark.Width = m_displayInfo.Width;
				m_textRemark.Height = 60;
				m_textRemark.MaxLength = 250;
				m_textRemark.Text = measurementDetails.GetField( "Remark" );
				m_textRemark.SelectionStart = m_textRemark.Text.Length;
				m_textRemark.SelectionLength = 0;
				m_textRemark.Hide();
				m_panelInfo.Controls.Add( m_textRemark );

				// The input fields sit 30 px to the right of the info list. ActualizeFields runs
				// once directly before it is subscribed to TextChanged, so the first fill is not
				// triggered by the event.
				if ( m_entryInputFields != null )
				{
					//Create list for data of textboxes					
					m_entryInputFields.Top = 10;
					m_entryInputFields.Left = m_displayInfo.Right + 30;
					GetSummaryFields();
					ActualizeFields(this, EventArgs.Empty);
					m_entryInputFields.TextChanged += new EventHandler(ActualizeFields);
					m_panelInfo.Controls.Add( m_entryInputFields );
					m_bActualizingFields = false;
				}

				// The child measurement list is hidden by default. It is shown only when the query
				// below finds measurements whose parent is this one.
				m_bShowParent = false;
				TLabel labelSingleMeasurement = new TLabel(Localize.GetText( m_rm, "Label.SingleMeas.Text" ),
					m_textRemark.Left, m_textRemark.Bottom + 25);
				labelSingleMeasurement.Hide();
				m_panelInfo.Controls.Add( labelSingleMeasurement );

				m_dataParent = new TDataList();				
				m_dataParent.Hide();
				m_dataParent.MultiSelect = false;
				m_dataParent.HasItalics = false;
				m_dataParent.Top = labelSingleMeasurement.Bottom + 5;
				m_dataParent.Left = m_textRemark.Left;

				// The type column uses the translated type names, so codes appear as localised
				// names in the list.
				m_dataParent.AddColumn( m_rm, "MeasurementID", 0,
				                        "MeasurementID", TColumnOrder.NUMERIC_ORDER );
				m_dataParent.AddColumn( m_rm, "Channels", -30,
				                        "SystemIDShown", TColumnOrder.NO_ORDER );
				m_dataParent.AddColumn( m_rm, "MeasureTime", -30,
				                        "MeasureTime", TColumnOrder.DECREASING, TDateFormat.Text );
				m_dataParent.AddColumn( m_rm, "EndTime", -30,
				                        "EndTime", TColumnOrder.DECREASING, TDateFormat.Text );
				m_dataParent.AddColumn( m_rm, "MeasureType", 0,
				                        "Type", TColumnOrder.NO_ORDER, typeNames );
				m_dataParent.viewEvent += new EventHandler( OnViewSingleClick );

				m_panelInfo.Controls.Add( m_dataParent );

				//Finde aggregierte Daten für Emission-Software
				if (IsEmonType())
				{
					// The query selects measurements whose ParentID is the current ID. A null ID
					// becomes empty, and single quotes are doubled so the value stays inside the
					// SQL string literal; for example, a'b becomes 'a''b'.
					string strSQLStatement = "SELECT Measurement.MeasurementID, System.SystemIDShown, Measurement.MeasureTime, Measurement.EndTime, Measurement.Type" +
						" FROM System, Measurement WHERE System.SystemID = Measurement.SystemID" +
						" AND Measurement.ParentID = '" +
						( m_strActualMeasurementID ?? String.Empty ).Replace( "'", "''" ) + "'";
					m_dataParent.DataSet = m_database.FillDataSet( strSQLStatement );
					if ( m_dataParent.Items.Count > 0 )
					{
						m_bShowParent = true;

						for (int i = 0; i < m_dataParent.Items.Count; i++)
						{
							// SubItems[4] is the type column, the fifth one added. A row whose
							// type text equals the name for key "350" gets that name in its
							// channel column (index 1) as well.
							string strType = m_dataParent.Items[i].SubItems[4].Text;

							if (strType == typeNames.GetField("350"))
							{
								m_dataParent.Items[i].SubItems[1].Text = typeNames.GetField("350");
							}
						}
					}
				}

				//Tabseiten mit beliebigem Inhalt erzeugen
				m_arrayTabPages.Clear();

				//Fragen, ob aggregierte Tabseite zu erstellen ist 
				if (config.IsDataSheet)
				{
					// Each extra tab is added to the control before Init runs. Its data-entry
					// event is then subscribed, and the page is tracked in m_arrayTabPages.
					TabPageDataSheet tpDataSheet = new TabPageDataSheet(m_database, m_rm, m_strSystemID, m_programType);
					m_tabControlData.Tabs.Add(tpDataSheet);
					tpDataSheet.Init();
					tpDataSheet.DataEntryChanged += new System.EventHandler(this.OnDataEntryChanged);
					m_arrayTabPages.Add(tpDataSheet);
				}

				//Datensatzdaten in Emissionssoftware und PG ... plus Dateneingabedatensatz vorhanden
				if (IsEmonType() ||
					((m_programType == ProgramType.READER) &&
					config.HasDataEntry))
				{
					// The data-entry tab is created for emission types, or for the reader when the
					// configuration has data entry. Its own report buttons use the same PDF,
					// preview and print handlers as the other tabs.
					TabPageDataEntry tpDataEntry = new TabPageDataEntry(m_database, m_rm,
						m_programType, m_strActualMeasurementID, m_strSerialNumber, m_timeStart);
					m_tabControlData.Tabs.Add(tpDataEntry);
					tpDataEntry.Init();
					tpDataEntry.DataEntryChanged += new System.EventHandler(OnDataEntryChanged);

					tpDataEntry.ButtonPDFReport.Click += new System.EventHandler(OnSavePDF);
					tpDataEntry.ButtonPreviewReport.Click += new System.EventHandler(OnPreview);
					tpDataEntry.ButtonPrintReport.Click += new System.EventHandler(OnPrint);

					m_arrayTabPages.Add(tpDataEntry);

					//Falls unterschall-Analyse, Analysedaten hinzufügen
					if (IsEmonType())
					{
						// The analysis tab receives the data table and the serial number chosen
						// above. Start and end times are assigned after Init, and chart and
						// progress requests come back to this view.
						TabPageBasisAnalysis tpBasisAnalysis =
							new TabPageBasisAnalysis(m_database, m_rm, m_programType,
							m_strActualMeasurementID, m_iType, m_strSerialNumber, m_timeStart, m_dataTable);
						m_tabControlData.Tabs.Add(tpBasisAnalysis);
						tpBasisAnalysis.Init();
						tpBasisAnalysis.ChartNeeded +=
							new TChartEventHandler(OnChartNeeded);
						tpBasisAnalysis.Progress += new Progress(this.OnProgress);
						tpBasisAnalysis.TimeStart = m_timeStart;
						tpBasisAnalysis.TimeEnd = m_timeEnd;
						m_arrayTabPages.Add(tpBasisAnalysis);

						// ueberprueft die aktuelle landeseinstellung (fr-FR)
						if (Obbera.Base.Localize.Location.LCID != 1036)
						{
							// The diagnosis tab is skipped when the location LCID is 1036.
							TabPageDiagnosis tpDiagnosis = new TabPageDiagnosis(m_database, m_rm,
								m_strActualMeasurementID, m_iType, m_strSerialNumber, m_timeStart);
						
						m_tabControlData.Tabs.Add(tpDiagnosis);
						tpDiagnosis.Init();
						m_arrayTabPages.Add(tpDiagnosis);
						}
					}
					else //use heating system name in case of NO emon module dongle module types
					{
						// Outside the emission types, the data-entry tab is given the visible name
						// of this measurement's system, looked up by its system ID.
						Obbera.DB.HeatingSystem heatingSystem = new Obbera.DB.HeatingSystem( m_database );
						FieldList fieldsHeatingSystem = heatingSystem.GetSystemDetails( m_strSystemID, false );
						tpDataEntry.HeatingSystemName = fieldsHeatingSystem.GetField( "SystemIDShown" );
					}
				}

				// OnResize is called once directly, so every control is sized before the handler
				// is attached to later panel resizes.
				OnResize( this, null );
				m_modulPanel.Resize += new System.EventHandler(this.OnResize);
				m_tabControlData.SelectedTabChanged += new Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventHandler(this.OnSelectedTabChanged);

				m_tabControlData.Show();

				// A Win32Exception while listing printers counts as no printer installed.
				bool bPrinterAvailable = false;
				try
				{
					bPrinterAvailable = PrinterSettings.InstalledPrinters.Count > 0;
				}
				catch ( System.ComponentModel.Win32Exception )
				{
					// es ist kein Drucker installiert...
				}

				// Without a printer, every print and preview button that exists is disabled. The
				// null checks cover the buttons that demo mode or the graphics condition left
				// unassigned; the PDF and bitmap buttons stay enabled.
				if ( ! bPrinterAvailable )
				{
					if ( m_buttonPrintInfo != null )
					{
						m_buttonPrintInfo.Enabled = false;
					}
					if ( m_buttonPrintGraphics != null )
					{
						m_buttonPrintGraphics.Enabled = false;
					}
					if ( m_buttonPrintTable != null )
					{
						m_buttonPrintTable.Enabled = false;
					}
					if ( m_buttonPreviewInfo != null )
					{
						m_buttonPreviewInfo.Enabled = false;
					}
					if ( m_buttonPreviewGraphics != null )
					{
						m_buttonPreviewGraphics.Enabled = false;
					}
					if ( m_buttonPreviewTable != null )
					{
						m_buttonPreviewTable.Enabled = false;
					}
				}

				// The progress box is removed only after all tabs are built, and only if it was
				// created.
				if ( progressBoxData != null )
				{
					tabInfo.TabPage.Controls.Remove( progressBoxData );
					progressBoxData = null;
				}

				panel.ResumeLayout();
				// The final progress call runs on the normal path whether or not a progress box
				// was shown.
				OnProgress( -1, 100, false);

				// The hidden controls are shown only after layout has resumed. The remark box gets
				// the focus last.
				if ( m_bShowParent )
				{
					labelSingleMeasurement.Show();
					m_dataParent.Show();
				}
				labelRemark.Show();
				m_textRemark.Show();
				m_textRemark.Focus();
				Cursor.Current = Cursors.Default;
				return 0;
		}
	}
}
