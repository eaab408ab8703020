/*
 * Keeps the widths of matching columns in two list views in step, computes a stabilization time
 * from the first data row, and builds default chart settings as XML for three type codes. It also
 * saves the remark, input fields, list preferences and graph settings when the module is
 * deactivated, then disposes and drops its controls. On resize it sizes the tab control, lists,
 * graph and scroll panel, and lines up the button rows. OnResize is hooked to m_modulPanel.Resize
 * elsewhere and unhooked in Deactivate, and Deactivate nulls the controls that OnResize uses.
 */
using System;
using System.Resources;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Xml.Serialization;
using Infragistics.Win;
using Infragistics.Win.UltraWinTabControl;

using Obbera.Base;
using Obbera.DB;
using Obbera.Modul;
using Obbera.Report;
using Obbera.Report.Printing;
using Obbera.UI.Controls;
using Obbera.UI.Graph;

namespace Obbera.Modul.Measurement
{
    /// <summary>
    /// Modul zum Anzeigen von gespeicherten Messungen
    /// </summary>
    public partial class ViewMeasurement : Interface
    {
        /// <summary>
        /// Copies a width change in m_listResults to the column with the same index in m_listData.
        /// Setting that width raises m_listData's own ColumnWidthChanged, and
        /// OnColumnWidthListDataChanged then finds equal widths and stops. Without the check the
        /// two handlers would keep calling each other. m_listData must have at least e.ColumnIndex
        /// + 1 columns, or the indexer throws.
        /// </summary>
        private void OnColumnWidthListResultsChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            if (m_listData.Columns[e.ColumnIndex].Width != m_listResults.Columns[e.ColumnIndex].Width)
            {
                m_listData.Columns[e.ColumnIndex].Width = m_listResults.Columns[e.ColumnIndex].Width;
            }
        }

        /// <summary>
        /// Mirror of OnColumnWidthListResultsChanged, from m_listData to m_listResults. The same
        /// inequality check stops the two handlers from raising each other without end.
        /// </summary>
        private void OnColumnWidthListDataChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            if (m_listData.Columns[e.ColumnIndex].Width != m_listResults.Columns[e.ColumnIndex].Width)
            {
                m_listResults.Columns[e.ColumnIndex].Width = m_listData.Columns[e.ColumnIndex].Width;
            }
        }

        /// <summary>
        /// Returns the first cell of the first row of m_dataTable, parsed as a DateTime, or
        /// m_timeStart if it cannot. The empty catch covers every failure: no rows, a cell that is
        /// not a string, text that does not parse, or a null m_dataTable. In all of these cases
        /// m_timeStart is returned unchanged.
        /// </summary>
        DateTime TryGettingActualStartingTime()
        {
            DateTime timeStart = m_timeStart;
            //try to read real startingtime
            try
            {
                // DateTime.Parse uses the current culture, so the stored text must match the
                // current culture's date format.
                timeStart = DateTime.Parse(((string)m_dataTable.Rows[0][0]));
            }
            catch
            {
            }

            return timeStart;
        }

        /// <summary>
        /// Fills m_iStabilizationTime only when a required stabilization time is set (not the
        /// int.MinValue sentinel) and no time has been stored yet. Example: m_timeStart is 10:00:00
        /// and the first row reads 10:05:30, so the time becomes 330 seconds. If the parse falls
        /// back to m_timeStart, the two times are equal and the field stays int.MinValue. If the
        /// first row is earlier than m_timeStart, the result is negative.
        /// </summary>
        private void SetStabilisationTimeInCaseNotAlreadySet()
        {
            if (m_iStabilizationTimeRequired != int.MinValue && m_iStabilizationTime == int.MinValue)
            {
                DateTime timeStart = this.TryGettingActualStartingTime();
                if (timeStart != m_timeStart)
                {
                    // Calculate stabilization time
                    this.m_iStabilizationTime = (int)(timeStart - m_timeStart).TotalSeconds;
                }
            }
        }

        #region Chart helper methods

        /// <summary>
        /// Builds a TGraphSettings XML string for type codes 922, 923 and 932 and returns the
        /// argument unchanged for any other code. Each branch replaces the argument outright, so
        /// input is never merged in. Channel numbers are DataTable column indexes starting at 1, so
        /// column 0 never gets a channel. A column gets a curve, legend and colour only if its
        /// caption equals a unit prefix followed by the localized label. Captions must therefore
        /// have been built with the same prefix and the same language.
        /// </summary>
        private string GetEmonDefaultGraphSettings(string strGraphSettings)
        {
            if (m_iType == 922)
            {
                // The declaration says utf-16 because the result is an in-memory .NET string.
                strGraphSettings = "<?xml version=\"1.0\" encoding=\"utf-16\"?>";
                strGraphSettings += "<TGraphSettings>";
                strGraphSettings += "<XAxis>Clock</XAxis>";
                string strFT = "°C " + Obbera.Base.Localize.GetText(m_rm, "Label.FT.Text");
                string strTeAu = "°C " + Obbera.Base.Localize.GetText(m_rm, "Label.TeAu.Text");
                string strVoKe= "°C " + Obbera.Base.Localize.GetText(m_rm, "Label.VoKe.Text");
                string strRuKe = "°C " + Obbera.Base.Localize.GetText(m_rm, "Label.RuKe.Text");

                // One Channel element per data column. Example: with 5 columns, Channels 1 to 4
                // are written whether or not their captions match.
                for (int i = 1; i < m_dataTable.Columns.Count; i++)
                {
                    strGraphSettings += "<Channel>";
                    strGraphSettings += "<Number>" + i.ToString() + "</Number>";
                    strGraphSettings += "<AutoScale>1</AutoScale>";
                    string strCaption = m_dataTable.Columns[i].Caption;

                    // Plain ordinal string equality, so a caption with other spacing or another
                    // language falls through to Curve 0.
                    if (strCaption == strFT)
                    {
                        strGraphSettings += "<Curve>1</Curve>";
                        strGraphSettings += "<Legend>" + Obbera.Base.Localize.GetText(m_rm, "Legend.FluegasTemp.Text") + "</Legend>";
                        strGraphSettings += "<Color>255,0,192,0</Color>";
                    }
                    else if (strCaption == strTeAu)
                    {
                        strGraphSettings += "<Curve>2</Curve>";
                        strGraphSettings += "<Legend>" + Obbera.Base.Localize.GetText(m_rm, "Legend.OutsideTemp.Text") + "</Legend>";
                        strGraphSettings += "<Color>255,255,0,255</Color>";
                    }
                    else if (strCaption == strVoKe)
                    {
                        strGraphSettings += "<Curve>3</Curve>";
                        strGraphSettings += "<Legend>" + Obbera.Base.Localize.GetText(m_rm, "Legend.FlowTemp.Text") + "</Legend>";
                        strGraphSettings += "<Color>255,255,0,0</Color>";
                    }
                    else if (strCaption == strRuKe)
                    {
                        strGraphSettings += "<Curve>4</Curve>";
                        strGraphSettings += "<Legend>" + Obbera.Base.Localize.GetText(m_rm, "Legend.ReturnTemp.Text") + "</Legend>";
                        strGraphSettings += "<Color>255,0,0,255</Color>";
                    }
                    else
                    {
                        // Columns with no known caption get Curve 0, and no Legend or Color is
                        // written for them.
                        strGraphSettings += "<Curve>0</Curve>";
                    }

                    strGraphSettings += "</Channel>";
                }

                strGraphSettings += "</TGraphSettings>";
            }

            // Same layout as the 922 branch, matched against a different set of four captions. The
            // flow-temperature caption gets Curve 4 here, where in the 922 branch it got Curve 3.
            if (m_iType == 923)
            {
                strGraphSettings = "<?xml version=\"1.0\" encoding=\"utf-16\"?>";
                strGraphSettings += "<TGraphSettings>";
                strGraphSettings += "<XAxis>Clock</XAxis>";

                string strFT = "°C " + Obbera.Base.Localize.GetText(m_rm, "Label.FT.Text");
                string strVoSP = "°C " + Obbera.Base.Localize.GetText(m_rm, "Label.VoSp.Text");
                string strRuSP = "°C " + Obbera.Base.Localize.GetText(m_rm, "Label.RuSp.Text");
                string strVoKe = "°C " + Obbera.Base.Localize.GetText(m_rm, "Label.VoKe.Text");

                // Same column walk as above: channel number equals column index, starting at 1.
                for (int i = 1; i < m_dataTable.Columns.Count; i++)
                {
                    strGraphSettings += "<Channel>";
                    strGraphSettings += "<Number>" + i.ToString() + "</Number>";
                    strGraphSettings += "<AutoScale>1</AutoScale>";
                    string strCaption = m_dataTable.Columns[i].Caption;

                    if (strCaption == strFT)
                    {
                        strGraphSettings += "<Curve>1</Curve>";
                        strGraphSettings += "<Legend>" + Obbera.Base.Localize.GetText(m_rm, "Legend.FluegasTemp.Text") + "</Legend>";
                        strGraphSettings += "<Color>255,255,153,0</Color>";
                    }
                    else if (strCaption == strVoSP)
                    {
                        strGraphSettings += "<Curve>2</Curve>";
                        strGraphSettings += "<Legend>" + Obbera.Base.Localize.GetText(m_rm, "Legend.FlowStorage.Text") + "</Legend>";
                        strGraphSettings += "<Color>255,0,200,0</Color>";
                    }
                    else if (strCaption == strRuSP)
                    {
                        strGraphSettings += "<Curve>3</Curve>";
                        strGraphSettings += "<Legend>" + Obbera.Base.Localize.GetText(m_rm, "Legend.ReturnStorage.Text") + "</Legend>";
                        strGraphSettings += "<Color>255,255,0,0</Color>";
                    }
                    else if (strCaption == strVoKe)
                    {
                        strGraphSettings += "<Curve>4</Curve>";
                        strGraphSettings += "<Legend>" + Obbera.Base.Localize.GetText(m_rm, "Legend.FlowTemp.Text") + "</Legend>";
                        strGraphSettings += "<Color>255,0,0,255</Color>";
                    }
                    else
                    {
                        strGraphSettings += "<Curve>0</Curve>";
                    }

                    strGraphSettings += "</Channel>";
                }

                strGraphSettings += "</TGraphSettings>";
            }

            // Three known captions. The flow caption uses the prefix "kW " instead of "°C ", so it
            // matches only a column labelled with that unit.
            if (m_iType == 932)
            {
                strGraphSettings = "<?xml version=\"1.0\" encoding=\"utf-16\"?>";
                strGraphSettings += "<TGraphSettings>";
                strGraphSettings += "<XAxis>Clock</XAxis>";

                string strVoSy = "°C " + Obbera.Base.Localize.GetText(m_rm, "Label.VoSy.Text");
                string strRuSy = "°C " + Obbera.Base.Localize.GetText(m_rm, "Label.RuSy.Text");
                string strFlow = "kW " + Obbera.Base.Localize.GetText(m_rm, "Label.Flow.Text");

                // Same column walk. Curve numbers here do not follow the order of the checks: the
                // third caption gets Curve 1.
                for (int i = 1; i < m_dataTable.Columns.Count; i++)
                {
                    strGraphSettings += "<Channel>";
                    strGraphSettings += "<Number>" + i.ToString() + "</Number>";
                    strGraphSettings += "<AutoScale>1</AutoScale>";
                    string strCaption = m_dataTable.Columns[i].Caption;

                    if (strCaption == strVoSy)
                    {
                        strGraphSettings += "<Curve>2</Curve>";
                        strGraphSettings += "<Legend>" + Obbera.Base.Localize.GetText(m_rm, "Legend.VoSy.Text") + "</Legend>";
                        strGraphSettings += "<Color>255,255,153,0</Color>";
                    }
                    else if (strCaption == strRuSy)
                    {
                        // Curve 3 is never assigned in this branch.
                        strGraphSettings += "<Curve>4</Curve>";
                        strGraphSettings += "<Legend>" + Obbera.Base.Localize.GetText(m_rm, "Legend.RuSy.Text") + "</Legend>";
                        strGraphSettings += "<Color>255,0,255,0</Color>";
                    }
                    else if (strCaption == strFlow)
                    {
                        strGraphSettings += "<Curve>1</Curve>";
                        strGraphSettings += "<Legend>" + Obbera.Base.Localize.GetText(m_rm, "Legend.Flow.Text") + "</Legend>";
                        strGraphSettings += "<Color>255,0,0,255</Color>";
                    }
                    else
                    {
                        strGraphSettings += "<Curve>0</Curve>";
                    }

                    strGraphSettings += "</Channel>";
                }

                strGraphSettings += "</TGraphSettings>";
            }

            return strGraphSettings;
        }

        /// <summary>
        /// True only when running as the Emon program type and the type code is in the range 910 to
        /// 999. Example: 922 gives true, while 1000 or 909 give false.
        /// </summary>
        private bool IsEmonType()
        {
            return (m_programType == ProgramType.eProgramTypeEmon) &&
                   (m_iType >= 910) && (m_iType < 1000);
        }

        #endregion

        #region Modul deaktivieren

        /// <summary>
        /// Writes the user's edits and view preferences to the database, then tears down the UI and
        /// drops references so the instance holds no controls or data tables. The order matters:
        /// m_listData, m_dataParent and m_graph are read for their preferences and settings before
        /// they are disposed or nulled. The method always returns true.
        /// </summary>
        public override bool Deactivate()
        {
            // The remark is written only if it changed, which avoids a database write on every
            // deactivation.
            if (m_textRemark != null && m_textRemark.IsDirty())
            {
                Obbera.DB.Measurement measurement = new Obbera.DB.Measurement(m_database);
                measurement.UpdateRemark(m_strUsedMeasurementID, m_textRemark.Text);
            }

            if (m_entryInputFields != null)
            {
                // The current entries are read into a new FieldList and stored as application data
                // on the same measurement ID as the remark.
                FieldList fields = new FieldList();
                m_entryInputFields.Read(fields);
                Obbera.DB.Measurement measurement = new Obbera.DB.Measurement(m_database);
                measurement.SetApplicationData(m_strUsedMeasurementID, fields);
            }

            if (m_modulPanel != null)
            {
                // Unhooked before teardown, because OnResize dereferences m_tabControlData,
                // m_dataParent and the buttons, which are disposed or nulled below.
                m_modulPanel.Resize -= new EventHandler(OnResize);
                if (m_modulPanel.TopLevelControl != null)
                {
                    // Assumes the top-level control is a Form. Clearing AcceptButton and
                    // CancelButton stops Enter and Escape from reaching this module's buttons
                    // after they are disposed.
                    Form form = (Form)m_modulPanel.TopLevelControl;
                    form.AcceptButton = null;
                    form.CancelButton = null;
                }
            }

            if (m_listData != null && m_dataParent != null)
            {
                Obbera.DB.Config config = new Obbera.DB.Config(m_database);
                // The data-list preferences are stored per type code, while the single-measurement
                // list uses one key shared by all types.
                config.setValueLong("TDataList.ViewMeasurement." + m_iType.ToString(), m_listData.Preferences);
                config.setValueLong("TDataList.SingleMeas", m_dataParent.Preferences);
            }

            if (m_graph != null)
            {
                Obbera.DB.Config config = new Obbera.DB.Config(m_database);
                // The key includes the type code and the localization name, so each language keeps
                // its own graph settings. This fits the fact that the default settings match
                // columns by localized captions.
                string strKey = "TGraphSettings." + m_iType.ToString() + "." + Obbera.Base.Localize.Location.Name;
                config.setValueLong(strKey, m_graph.Settings);
            }

            if (m_tabControlData != null)
            {
                // The tab control is disposed before the panel's control collection is cleared.
                m_tabControlData.Dispose();
            }

            m_modulPanel.Controls.Clear();
            if (m_graph != null)
            {
                m_graph.Items.Clear();
            }

            // m_fieldsSummary is cleared without a null check, so it must exist when Deactivate
            // runs.
            m_fieldsSummary.Clear();
            m_graph = null;
            m_tabControlData = null;
            if (m_listData != null)
            {
                m_listData.Dispose();
            }

            if (m_dataTable != null)
            {
                m_dataTable.Dispose();
            }

            if (m_dataResults != null)
            {
                m_dataResults.Dispose();
            }

            // Dropping these references lets the report manager, range arrays and helper controls
            // be collected once the panel no longer holds them.
            m_reportPluginManager = null;
            m_iRanges = null;
            m_dataTable = null;
            m_dataResults = null;
            m_listData = null;
            m_displayInfo = null;
            m_dataTablePrinter = null;
            m_entryInputFields = null;
            m_dataParent = null;
            m_listSingle = null;
            m_scrollPanel = null;
            m_splitterData = null;
            // The precision map is cleared, not nulled, so the same collection is kept for later
            // use.
            if (m_fieldPrecision != null)
            {
                m_fieldPrecision.Clear();
            }

            m_iRanges = null;
            m_fRangesMin = null;
            m_fRangesMax = null;
            m_fRangesMean = null;
            m_iRangesCount = null;
            m_iPrecision = null;

            // Each toolbar button that was created is disposed. Buttons that were never created
            // stay null and are skipped.
            if (m_buttonSaveBitmap != null)
            {
                m_buttonSaveBitmap.Dispose();
            }
            if (m_buttonPrintInfo != null)
            {
                m_buttonPrintInfo.Dispose();
            }
            if (m_buttonPreviewInfo != null)
            {
                m_buttonPreviewInfo.Dispose();
            }
            if (m_buttonGraphDialog != null)
            {
                m_buttonGraphDialog.Dispose();
            }
            if (m_buttonPrintGraphics != null)
            {
                m_buttonPrintGraphics.Dispose();
            }
            if (m_buttonPreviewGraphics != null)
            {
                m_buttonPreviewGraphics.Dispose();
            }
            if (m_buttonPrintTable != null)
            {
                m_buttonPrintTable.Dispose();
            }
            if (m_buttonPreviewTable != null)
            {
                m_buttonPreviewTable.Dispose();
            }
            if (m_buttonExportGraphics != null)
            {
                m_buttonExportGraphics.Dispose();
            }
            if (m_buttonDirectPrintGraphics != null)
            {
                m_buttonDirectPrintGraphics.Dispose();
            }
            if (m_buttonExportInfo != null)
            {
                m_buttonExportInfo.Dispose();
            }
            if (m_buttonExportTable != null)
            {
                m_buttonExportTable.Dispose();
            }
            if (m_buttonExportExcel != null)
            {
                m_buttonExportExcel.Dispose();
            }
            if (m_buttonExportClipboard != null)
            {
                m_buttonExportClipboard.Dispose();
            }
            if (m_buttonPDFInfo != null)
            {
                m_buttonPDFInfo.Dispose();
            }
            if (m_buttonPDFGraphics != null)
            {
                m_buttonPDFGraphics.Dispose();
            }
            if (m_buttonPDFTable != null)
            {
                m_buttonPDFTable.Dispose();
            }
            if (m_buttonReportingTable != null)
            {
                m_buttonReportingTable.Dispose();
            }
            if (m_buttonReorder != null)
            {
                m_buttonReorder.Dispose();
            }

            // Nulling the fields after disposal makes the null checks in OnResize and in a later
            // Deactivate skip these buttons.
            m_buttonSaveBitmap = null;
            m_buttonPrintInfo = null;
            m_buttonPreviewInfo = null;
            m_buttonGraphDialog = null;
            m_buttonPrintGraphics = null;
            m_buttonPreviewGraphics = null;
            m_buttonPrintTable = null;
            m_buttonPreviewTable = null;
            m_buttonExportGraphics = null;
            m_buttonDirectPrintGraphics = null;
            m_buttonExportInfo = null;
            m_buttonExportTable = null;
            m_buttonExportExcel = null;
            m_buttonExportClipboard = null;
            m_buttonPDFInfo = null;
            m_buttonPDFGraphics = null;
            m_buttonPDFTable = null;
            m_buttonReportingTable = null;
            m_buttonReorder = null;
            m_textRemark = null;

            return true;
        }

        #endregion

        #region Layout

        /// <summary>
        /// Lays out every control from the current panel size, using fixed margins.
        /// m_tabControlData, m_dataParent and m_buttonPrintInfo must be non-null, and so must
        /// m_textRemark when m_bShowParent is set. Each time m_listData is present, it also forces
        /// a redraw of m_listResults.
        /// </summary>
        private void OnResize(object sender, EventArgs e)
        {
            m_tabControlData.Location = new Point(5, 10);
            m_tabControlData.Size = new Size(m_modulPanel.Width - 16, m_modulPanel.Height - 20);

            // Width is the panel width minus 40, capped at 500. Example: a panel 800 wide gives
            // 500, and one 400 wide gives 360.
            int iWidth = m_modulPanel.Width - 40;
            if (iWidth > 500)
            {
                iWidth = 500;
            }

            m_dataParent.Width = iWidth;
            if (m_bShowParent)
            {
                m_textRemark.Width = iWidth;
            }

            // Height is whatever is left below m_dataParent minus 70, capped at 200. Example: a
            // panel height of 600 with Top 150 gives 380, which is capped to 200.
            int iHeight = m_modulPanel.Height - m_dataParent.Top - 70;
            if (iHeight > 200)
            {
                iHeight = 200;
            }

            m_dataParent.Height = iHeight;

            if (m_graph != null)
            {
                m_graph.Location = new Point(10, 10);
                m_graph.Size = new Size(m_modulPanel.Width - 40, m_modulPanel.Height - 110);
            }

            if (m_listData != null)
            {
                m_scrollPanel.Height = m_modulPanel.Height - m_scrollPanel.Top - 110;
                // The scroll panel is 20 wider than m_listSingle, leaving room for the scrollbar,
                // but never wider than the panel minus 30. Example: a list 900 wide in a 700-wide
                // panel gives 670.
                int iScrollWidth = m_listSingle.Width + 20;
                if (iScrollWidth > m_modulPanel.Width - 30)
                {
                    iScrollWidth = m_modulPanel.Width - 30;
                }

                m_scrollPanel.Width = iScrollWidth;
                m_panelData.Location = new Point(10, 10);
                m_panelData.Size = new Size(m_modulPanel.Width - 40, m_modulPanel.Height - 110);
                // m_splitPos is kept for the part below m_listData, so only the list height
                // follows the resize.
                m_listData.Height = m_panelData.Height - m_splitPos;
                RepairBrokenDisplayOfListResults();
            }

            // The bottom button row sits 37 above the tab control's lower edge. Each button takes
            // its width plus a gap of 15. Example: with buttons 80 wide, the slots are at x = 10,
            // 105, 200 and so on.
            int iButtonTop = m_tabControlData.Height - 37 - m_buttonPrintInfo.Height;
            int iButtonStep = m_buttonPrintInfo.Width + 15;

            // The info panel fills the space from its top down to 10 above the button row.
            m_panelInfo.Height = iButtonTop - m_panelInfo.Top - 10;
            m_panelInfo.Width = m_tabControlData.Width;

            // The info buttons use fixed slots: print 0, preview 1, PDF 2, export 3. A missing
            // button leaves its slot empty and does not close the gap.
            m_buttonPrintInfo.Location = new Point(10, iButtonTop);
            if (m_buttonExportInfo != null)
            {
                m_buttonExportInfo.Location = new Point(10 + 3 * iButtonStep, iButtonTop);
            }
            if (m_buttonPreviewInfo != null)
            {
                m_buttonPreviewInfo.Location = new Point(10 + iButtonStep, iButtonTop);
            }
            if (m_buttonPDFInfo != null)
            {
                m_buttonPDFInfo.Location = new Point(10 + 2 * iButtonStep, iButtonTop);
            }

            // The graphics buttons are packed from the left. Each button that exists takes the
            // next free slot, so missing ones leave no gap.
            int iLeft = 10;
            if (m_buttonPrintGraphics != null)
            {
                m_buttonPrintGraphics.Location = new Point(iLeft, iButtonTop);
                iLeft += iButtonStep;
            }
            if (m_buttonPreviewGraphics != null)
            {
                m_buttonPreviewGraphics.Location = new Point(iLeft, iButtonTop);
                iLeft += iButtonStep;
            }
            if (m_buttonPDFGraphics != null)
            {
                m_buttonPDFGraphics.Location = new Point(iLeft, iButtonTop);
                iLeft += iButtonStep;
            }
            if (m_buttonExportGraphics != null)
            {
                m_buttonExportGraphics.Location = new Point(iLeft, iButtonTop);
                iLeft += iButtonStep;
            }
            if (m_buttonDirectPrintGraphics != null)
            {
                m_buttonDirectPrintGraphics.Location = new Point(iLeft, iButtonTop);
                iLeft += iButtonStep;
            }
            if (m_buttonSaveBitmap != null)
            {
                m_buttonSaveBitmap.Location = new Point(iLeft, iButtonTop);
                iLeft += iButtonStep;
            }
            if (m_buttonGraphDialog != null)
            {
                m_buttonGraphDialog.Location = new Point(iLeft, iButtonTop);
                iLeft += iButtonStep;
            }

            // The table buttons restart at x = 10 on the same top as the other rows, packed the
            // same way as the graphics buttons.
            iLeft = 10;
            if (m_buttonPrintTable != null)
            {
                m_buttonPrintTable.Location = new Point(iLeft, iButtonTop);
                iLeft += iButtonStep;
            }
            if (m_buttonPreviewTable != null)
            {
                m_buttonPreviewTable.Location = new Point(iLeft, iButtonTop);
                iLeft += iButtonStep;
            }
            if (m_buttonPDFTable != null)
            {
                m_buttonPDFTable.Location = new Point(iLeft, iButtonTop);
                iLeft += iButtonStep;
            }
            if (m_buttonExportTable != null)
            {
                m_buttonExportTable.Location = new Point(iLeft, iButtonTop);
                iLeft += iButtonStep;
            }
            if (m_buttonExportExcel != null)
            {
                m_buttonExportExcel.Location = new Point(iLeft, iButtonTop);
                iLeft += iButtonStep;
            }
            if (m_buttonExportClipboard != null)
            {
                m_buttonExportClipboard.Location = new Point(iLeft, iButtonTop);
                iLeft += iButtonStep;
            }
            if (m_buttonReportingTable != null)
            {
                m_buttonReportingTable.Location = new Point(iLeft, iButtonTop);
                iLeft += iButtonStep;
            }
            if (m_buttonReorder != null)
            {
                m_buttonReorder.Location = new Point(iLeft, iButtonTop);
                iLeft += iButtonStep;
            }
        }

        /// <summary>
        /// Forces m_listResults to redraw by scrolling it to the bottom and back to the top.
        /// SendKeys sends the keystrokes to the focused control, so Focus must come first. This
        /// only happens when something is selected, and then Items[0] exists. Selecting item 0
        /// moves the selection to the first row. Each Flush processes the pending messages before
        /// the next key is sent.
        /// </summary>
        private void RepairBrokenDisplayOfListResults()
        {
            m_listResults.Focus();
            if (m_listResults.SelectedItems != null && m_listResults.SelectedItems.Count > 0)
            {
                m_listResults.Items[0].Selected = true;
                SendKeys.Send("{END}");
                SendKeys.Flush();
                SendKeys.Send("{HOME}");
                SendKeys.Flush();
            }
        }

        #endregion
    }
}
