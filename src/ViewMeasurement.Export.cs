/*
 * Exports the measurement view's data and builds the values that reports are filled from. Report
 * fields come from the raw measurement table m_dataTable, whose column 0 is skipped as the time
 * column, and from the statistics table m_dataResults that FillResults rebuilds from it. Other
 * fields come from the test settings held in the view. OnSavePDF gathers these fields, resolves a
 * report template, and hands data and fields to the PDF writer, while OnChartNeeded serves the
 * images that template asks for. The other handlers save or print the graph bitmap, copy the raw
 * table to the clipboard, export to Excel, and rename columns by rewriting the stored measurement
 * protocol. GetAllChannelFields reads statistic rows that FillResults produces, so FillResults
 * must have run first for the Min, Max and Avg fields to appear.
 */
using Infragistics.Documents.Reports.Report;
using Infragistics.Documents.Reports.Report.Section;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using Obbera.Base;
using Obbera.DB;
using Obbera.Instrument;
using Obbera.Modul;
using Obbera.Modul.Measurement;
using Obbera.Report;
using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using Obbera.UI.Graph;
using Color = System.Drawing.Color;
using Exception = System.Exception;
using Image = Infragistics.Documents.Reports.Graphics.Image;

namespace Obbera.Modul.Measurement
{
    /// <summary>
    /// Interface für die Darstellung der Werte, in "easy obbera GO" auch
    /// bei neuen Werten.
    /// </summary>
    public partial class ViewMeasurement : Interface
    {
        #region private methods

        /// <summary>
        /// Alle Channel-Werte aus der Datentabelle holen.
        /// </summary>
        /// <param name="dataFieldPages">Die Felderliste der letzten gefüllten Seite</param>
        private void GetAllChannelFields(ref FieldList[] dataFieldPages)
        {
            // The statistic rows are found by their first cell, which can hold either the
            // localized total label or the plain English word, so both forms are compared.
            string strMax = Localize.GetText(this.m_rm, "Label.MaxTotal.Text");
            string strMin = Localize.GetText(this.m_rm, "Label.MinTotal.Text");
            string strMean = Localize.GetText(this.m_rm, "Label.MeanTotal.Text");
            // -1 means the row was not found; the matching field is then left out of the field
            // list.
            int iMax = -1;
            int iMin = -1;
            int iMean = -1;
            // If several rows carry the same label, the last one wins, because later matches
            // overwrite the index.
            for (int j = 0; j < this.m_dataResults.Rows.Count; j++)
            {
                string strIdr = this.m_dataResults.Rows[j][0].ToString();
                if ((strIdr == strMax) || (strIdr == "Max"))
                {
                    iMax = j;
                }
                if ((strIdr == strMin) || (strIdr == "Min"))
                {
                    iMin = j;
                }
                if ((strIdr == strMean) || (strIdr == "Mean"))
                {
                    iMean = j;
                }
            }
            // Column index i is used for both m_dataTable and m_dataResults, which only works
            // because FillResults clones m_dataResults from m_dataTable, so both tables share the
            // same column order.
            for (int i = 1; i < this.m_dataTable.Columns.Count; i++) // (falls vorhanden) erste Spalte (Zeit) ignorieren!
            {
                // With an empty data table no channel fields are added at all, not even
                // Min/Max/Avg from the results.
                if ((this.m_dataTable.Rows.Count > 0))
                {
                    DataColumn dataColumn = this.m_dataTable.Columns[i];
                    // Field keys use the caption after ChangeBlanks. For example, a channel
                    // captioned "X" gives keys such as "MeasurementChannel.First.X" and
                    // "MeasurementChannel.Max.X".
                    string cleanKey = AvailableChannels.ChangeBlanks(dataColumn.Caption);
                    // First and Last are the raw values of the first and last data row, not
                    // statistics. All fields go to the first page's field list only.
                    dataFieldPages[0].AddField("MeasurementChannel.First." + cleanKey, m_dataTable.Rows[0][dataColumn].ToString());
                    dataFieldPages[0].AddField("MeasurementChannel.Last." + cleanKey, m_dataTable.Rows[m_dataTable.Rows.Count - 1][dataColumn].ToString());
                    if (iMin > -1)
                    {
                        dataFieldPages[0].AddField("MeasurementChannel.Min." + cleanKey, m_dataResults.Rows[iMin][i].ToString());
                    }
                    if (iMax > -1)
                    {
                        dataFieldPages[0].AddField("MeasurementChannel.Max." + cleanKey, m_dataResults.Rows[iMax][i].ToString());
                    }
                    if (iMean > -1)
                    {
                        dataFieldPages[0].AddField("MeasurementChannel.Avg." + cleanKey, m_dataResults.Rows[iMean][i].ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Alle Bereich-Startzeiten und Dauern aus der Datentabelle holen.
        /// </summary>
        /// <param name="dataFieldPages">Die Felderliste der letzten gefüllten Seite</param>
        private void GetRangeFields(FieldList[] dataFieldPages)
        {
            // m_iRanges holds three (start row, length) pairs into m_dataTable. When it is null no
            // range was defined, and no range fields are produced.
            if (this.m_iRanges == null)
            {
                return;
            }
            // The range label must contain a "#" placeholder that is replaced by the range number
            // 1 to 3. Without one, all three ranges would get the same field name.
            string strRange = Localize.GetText(this.m_rm, "Label.Range.Text");
            string strStart = Localize.GetText(this.m_rm, "Label.Start.Text");
            string strEnd = Localize.GetText(this.m_rm, "Label.End.Text");
            for (int i = 0; i < 3; i++)
            {
                string strStartLabel = strStart + " " + strRange;
                string strEndLabel = strEnd + " " + strRange;
                // A length of 0 or less marks an unused range slot, which is skipped.
                int iLen = this.m_iRanges[2 * i + 1];
                if (iLen > 0)
                {
                    int iStart = this.m_iRanges[2 * i];
                    strStartLabel = strStartLabel.Replace("#", (i + 1).ToString());
                    strEndLabel = strEndLabel.Replace("#", (i + 1).ToString());
                    // Start and end are the time-column values of the first and last row of the
                    // range. For example, start 10 and length 5 gives rows 10 and 14.
                    dataFieldPages[0].AddField(strStartLabel, this.m_dataTable.Rows[iStart][0].ToString());
                    dataFieldPages[0].AddField(strEndLabel, this.m_dataTable.Rows[iStart + iLen - 1][0].ToString());
                }
            }
        }

        /// <summary>
        /// Genauigkeit einmalig herausfinden.
        /// </summary>
        /// <param name="strReadPrecision">Anzahl der Nachkommastellen</param>
        /// <returns>Formatspezifikation für Ausgabe</returns>
        private string GetPrecision(string strReadPrecision)
        {
            // Only the three exact strings are recognized, and anything else, including null,
            // falls back to "F0". For example, "0.01" gives "F2", so 3.14159 is printed as "3.14".
            string strPrec = "F0";
            if (strReadPrecision == "0.1")
            {
                strPrec = "F1";
            }
            if (strReadPrecision == "0.01")
            {
                strPrec = "F2";
            }
            if (strReadPrecision == "0.001")
            {
                strPrec = "F3";
            }
            return strPrec;
        }

        /// <summary>
        /// Hole T324-Felder.
        /// </summary>
        /// <param name="dataFieldPages">Die Felderliste der letzten gefüllten Seite</param>
        private void GetAllT324Fields(FieldList[] dataFieldPages)
        {
            // m_iTestPassed below zero means no test result is set and both checkboxes are left
            // untouched. Values 0 and 1 set exactly one of the pair, and any other non-negative
            // value throws.
            if (this.m_iTestPassed >= 0)
            {
                switch (this.m_iTestPassed)
                {
                    case 0:
                        dataFieldPages[0].SetField("MeasurementTestPassed", "0");
                        dataFieldPages[0].SetField("MeasurementTestFailed", "1");
                        break;
                    case 1:
                        dataFieldPages[0].SetField("MeasurementTestPassed", "1");
                        dataFieldPages[0].SetField("MeasurementTestFailed", "0");
                        break;
                    default:
                        throw new Exception("unexpected case for m_iTestPassed=" + m_iTestPassed);
                }
            }
            // Empty strings mean "not entered" and leave the template's default field values in
            // place.
            if (this.m_strConnectionToPipeline != string.Empty)
            {
                dataFieldPages[0].SetField("MeasurementConnectionTypeToPipe", this.m_strConnectionToPipeline);
            }
            if (this.m_strTestType != string.Empty)
            {
                dataFieldPages[0].SetField("MeasurementTestType", this.m_strTestType);
            }
            // Any non-empty medium is treated as "other": the four fixed-medium checkboxes are
            // cleared and the free text goes into MeasurementTestMedium.
            if (this.m_strTestMedium != string.Empty)
            {
                dataFieldPages[0].SetField("MeasurementTestMediumOther", "1");
                dataFieldPages[0].SetField("MeasurementTestMediumCarbonDioxide", "0");
                dataFieldPages[0].SetField("MeasurementTestMediumNitrogen", "0");
                dataFieldPages[0].SetField("MeasurementTestMediumNaturalGas", "0");
                dataFieldPages[0].SetField("MeasurementTestMediumAir", "0");
                dataFieldPages[0].SetField("MeasurementTestMedium", this.m_strTestMedium);
            }
            // An undefined pipeline type is forced to SupplyLine only for the location with LCID
            // 0x00000c07 and instrument names containing "324" or "314". This changes
            // m_iPipelineType itself, not just the value used for this report.
            if (this.m_iPipelineType == PipelineType.Undefined && (Localize.Location.LCID == 0x00000c07 && (this.m_strInstrument.Contains("324") || this.m_strInstrument.Contains("314"))))
            {
                this.m_iPipelineType = PipelineType.SupplyLine;
            }
            // This runs after the pipeline default above, so the serviceability fields use the
            // adjusted type.
            SetServiceabiltyFields(this.m_iServiceability, m_iPipelineType, ref dataFieldPages);
            // float.MinValue is the marker for "no leakage rate measured". The value is written
            // with one decimal, so 2.35 becomes "2.4" or "2.3" depending on float rounding. For
            // Undefined or any other type no leakage field is set.
            if (this.m_fLeakageRate != float.MinValue)
            {
                string strLeakageRate = this.m_fLeakageRate.ToString("F1");
                switch (this.m_iPipelineType)
                {
                    case PipelineType.SupplyLine:
                        dataFieldPages[0].SetField("LeakageLiterPerHourSupplyLine", strLeakageRate);
                        break;
                    case PipelineType.DistributionLine:
                        dataFieldPages[0].SetField("LeakageLiterPerHourDistributionLine", strLeakageRate);
                        break;
                    case PipelineType.Both:
                        dataFieldPages[0].SetField("LeakageLiterPerHourBothLines", strLeakageRate);
                        break;
                }
            }
        }

        /// <summary>
        /// Sets checkbox fields named "Serviceability" + state + pipeline suffix. When both parts
        /// are known, all four state boxes for that pipeline are first cleared so that only one
        /// stays checked. For example, FourWeeks on a SupplyLine sets
        /// "ServiceabilityFourWeeksSupplyLine" and "ServiceabilityFourWeeks" to "1". An unknown
        /// state sets nothing, and an unknown pipeline type sets only the generic field.
        /// </summary>
        private void SetServiceabiltyFields(Serviceability serviceability, PipelineType pipeType, ref FieldList[] dataFieldPages)
        {
            string strPipelineType = GetPipeLineTypeString(pipeType);
            string strServiceability = GetServiceAbilityStringPrefix(serviceability);
            if (strServiceability != string.Empty)
            {
                if (strPipelineType != string.Empty)
                {
                    dataFieldPages[0].SetField("ServiceabilityTwelveMonths" + strPipelineType, "0");
                    dataFieldPages[0].SetField("ServiceabilityFourWeeks" + strPipelineType, "0");
                    dataFieldPages[0].SetField("ServiceabilityNone" + strPipelineType, "0");
                    dataFieldPages[0].SetField("ServiceabilityFull" + strPipelineType, "0");
                    dataFieldPages[0].SetField("Serviceability" + strServiceability + strPipelineType, "1");
                }
                dataFieldPages[0].SetField("Serviceability" + strServiceability, "1");
            }
        }

        /// <summary>
        /// Returns the suffix used in the serviceability and leakage field names, or an empty
        /// string for any type without its own fields.
        /// </summary>
        private string GetPipeLineTypeString(PipelineType pipeType)
        {
            string result;
            switch (pipeType)
            {
                case PipelineType.Both:
                    result = "BothLines";
                    break;
                case PipelineType.DistributionLine:
                    result = "DistributionLine";
                    break;
                case PipelineType.SupplyLine:
                    result = "SupplyLine";
                    break;
                default:
                    result = string.Empty;
                    break;
            }
            return result;
        }

        /// <summary>
        /// OneYear and OneYearManual share one report checkbox "TwelveMonths". Unmapped values
        /// return an empty string, which the caller treats as "no serviceability".
        /// </summary>
        private string GetServiceAbilityStringPrefix(Serviceability serviceability)
        {
            string result;
            switch (serviceability)
            {
                case Serviceability.Full:
                    result = "Full";
                    break;
                case Serviceability.FourWeeks:
                    result = "FourWeeks";
                    break;
                case Serviceability.OneYear:
                case Serviceability.OneYearManual:
                    result = "TwelveMonths";
                    break;
                case Serviceability.None:
                    result = "None";
                    break;
                default:
                    result = string.Empty;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Only the value 1 yields the localized "yes"; 0 and every other value yield "no".
        /// </summary>
        private string GetPipelineCompressionConnectors()
        {
            string result = Localize.GetText(this.m_rm, "no");
            if (m_iPipelineCompressionConnectors == 1)
            {
                result = Localize.GetText(this.m_rm, "yes");
            }
            return result;
        }

        /// <summary>
        /// Report erstellen.
        /// </summary>
        /// <param name="sender">Absender</param>
        /// <param name="e">Ereignisparameter</param>
        private void OnSavePDF(object sender, EventArgs e)
        {
            // The steps run in a fixed order: template check, template type choice, saving of
            // pending user input, template resolution, file choice, then writing. Cancelling
            // either dialog returns before anything is written.
            CheckForReportTemplateUpdates();
            SelectReportTemplateDialog selectReportTemplateDialog = new SelectReportTemplateDialog(this.m_rm, this.m_database, this.m_programType);
            selectReportTemplateDialog.SelectedType = m_iType.ToString();
            if (selectReportTemplateDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            Obbera.DB.Measurement dbm;
            // A changed remark is stored in the database before the report is built, so the saved
            // measurement matches what ends up in the document.
            if (m_textRemark.IsDirty())
            {
                dbm = new Obbera.DB.Measurement(m_database);
                dbm.UpdateRemark(m_strActualMeasurementID, m_textRemark.Text);
            }
            FieldList fieldListInputs;
            Obbera.DB.Measurement dbMeasurement;
            // The input fields are read from the entry control and stored under
            // m_strUsedMeasurementID, which can differ from m_strActualMeasurementID used for the
            // remark.
            if (m_entryInputFields != null)
            {
                fieldListInputs = new FieldList();
                m_entryInputFields.Read(fieldListInputs);
                dbMeasurement = new Obbera.DB.Measurement(m_database);
                dbMeasurement.SetApplicationData(m_strUsedMeasurementID, fieldListInputs);
            }
            string reportID = "MeasureData." + selectReportTemplateDialog.SelectedType;
            Obbera.DB.Report dbreport = new Obbera.DB.Report(m_database);
            // Templates are looked up as "MeasureData.<type>". If the chosen type has none, the
            // generic "MeasureData.0" is tried, and only when that is also missing is an error
            // shown.
            if (!dbreport.IsTemplateAvailable(reportID))
            {
                reportID = "MeasureData.0";
                if (!dbreport.IsTemplateAvailable(reportID))
                {
                    Error.showError(m_modulPanel, m_rm, ErrorID.ERR_PRINT_NO_TEMPLATE);
                    return;
                }
            }
            string strFileName = this.GetDefaultPdfFileName();
            SaveFileDialog dialogSave = new SaveFileDialog();
            dialogSave.AddExtension = true;
            dialogSave.CheckPathExists = true;
            dialogSave.ValidateNames = true;
            dialogSave.FileName = strFileName;
            // The PDF filter comes first and is the default. Which format is written is left to
            // the PDF writer and the chosen file name.
            dialogSave.Filter = Localize.GetText(this.m_rm, "PDFFile") + " (*.pdf) | *.pdf|" + Localize.GetText(this.m_rm, "XPSFile") + " (*.xps) | *.xps";
            if (dialogSave.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            Obbera.Report.TReport report = new Obbera.Report.TReport(this.m_database);
            // The handler is attached before the template is read and written, so every chart
            // placeholder can be answered by OnChartNeeded.
            report.ChartNeeded += new TChartEventHandler(this.OnChartNeeded);
            if (!report.ReadTemplate(reportID, ReportType.Measurement, this.m_programType))
            {
                return;
            }
            this.CheckAndCreateAggregates(report);
            // The report gets the same three (start, length) range pairs as the view.
            report.Ranges = m_iRanges;
            Obbera.Report.PDFWriter pdfWriter = new Obbera.Report.PDFWriter(report);
            // By default the report table is a copy without the columns hidden in the list. For
            // particle measurements, however, the table is replaced by averages computed from the
            // full m_dataTable, so that column filtering does not apply there.
            DataTable dataTable = CopyAndRemoveInvisibleColumns();
            if (this.IsParticleMeasurement(reportID))
            {
                dataTable = this.ReplaceTableWithCalculatedAveragesFromDevice(m_dataTable);
            }
            // SelectedType must parse as an integer here, and GetAllFields builds the field values
            // for that template type.
            pdfWriter.SavePDF(this.GetAllFields(int.Parse(selectReportTemplateDialog.SelectedType)), dataTable, dialogSave.FileName);
            // Fields the writer found in the template are saved back only for the
            // ObberaEasyKomfortEx program type.
            if (report.NewFieldsFound && this.m_programType == ProgramType.ObberaEasyKomfortEx)
            {
                report.SaveTemplate(ReportType.Measurement, null);
            }
        }

        /// <summary>
        /// Die Liste der Messwerte erhalten. Dazu sind alle Benutzer-nicht-sichtbaren
        /// Spalten zu entfernen. Im Gegensatz dazu werden die Benutzer-sichtbaren Spalten
        /// in der Reihenfolge im Dokument untergebracht, die auch der Beutzer in der Liste
        /// vorgibt.
        /// </summary>
        /// <returns>Kopie der internen Datentabelle ohne die Nicht-Benutzer-sichtbaren Spalten</returns>
        private DataTable CopyAndRemoveInvisibleColumns()
        {
            // The copy keeps the original table untouched for display and other exports.
            DataTable dataTableCopy = m_dataTable.Copy();
            // With zero or one data row no columns are removed and the full copy is returned.
            if (m_dataTable.Rows.Count > 1)
            {
                List<int> liInvisibleColumns = new List<int>();
                // List header indexes are used directly as data table column indexes, so the list
                // columns must be in the same order as the table columns. For example, if list
                // columns 1 and 3 are hidden, the removal order is 3 then 1, and removing 1 first
                // would instead drop the original column 4.
                foreach (ColumnHeader header in m_listData.Columns)
                {
                    // Benutzer-unsichtbare Spalten gehabt auch eine Breite von 0 Pixel (Spalte "#")
                    if (header.Width < 1)
                    {
                        liInvisibleColumns.Add(header.Index);
                    }
                }
                // Von hinten nach vorn löschen, damit vorne keine neuen Lücken entstehen
                liInvisibleColumns.Reverse();
                foreach (int columnIndex in liInvisibleColumns)
                {
                    dataTableCopy.Columns.RemoveAt(columnIndex);
                }
            }
            return dataTableCopy;
        }

        /// <summary>
        /// Standard-Dateiname für PDFs
        /// </summary>
        /// <returns>Standard-Dateiname für PDFs</returns>
        private string GetDefaultPdfFileName()
        {
            // When m_strType already ends with a dot, as in "Type.", the naive name "Type..pdf" is
            // collapsed to "Type.pdf". The result is then passed through
            // CharsetChecker.MakeValidPath.
            string str = m_strType + ".pdf";
            str = str.Replace("..pdf", ".pdf");
            return CharsetChecker.MakeValidPath(str);
        }

        /// <summary>
        /// Grafik-Dialog aufmachen.
        /// </summary>
        /// <param name="sender">Absender</param>
        /// <param name="e">Ereignisparameter</param>
        private void OnButtonGraphDialog(object sender, EventArgs e)
        {
            // The dialog receives the same graph object that the view shows.
            TGraphDialogEx dialog = new TGraphDialogEx(this.m_graph);
            dialog.ShowDialog();
        }

        /// <summary>
        /// Grafik in mehreren Formaten einfach so rausspeichern.
        /// </summary>
        /// <param name="sender">Absender</param>
        /// <param name="e">Ereignisparameter</param>
        private void OnButtonSaveBitmap(object sender, EventArgs e)
        {
            SaveFileDialog dialogSave = new SaveFileDialog();
            // The format is chosen from the typed file extension below, not from the selected
            // filter index.
            dialogSave.Filter = Localize.GetText(this.m_rm, "Bitmaps.Text") + " (*.bmp)|*.bmp|" + Localize.GetText(this.m_rm, "GIF.Text") + " (*.gif)|*.gif|" + Localize.GetText(this.m_rm, "JPEG.Text") + " (*.jpg, *.jpeg)|*.jpg;*.jpeg|" + Localize.GetText(this.m_rm, "PNG.Text") + " (*.png)|*.png|" + Localize.GetText(this.m_rm, "PDFFile") + " (*.pdf)|*.pdf";
            dialogSave.FilterIndex = 1;
            if (dialogSave.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            System.IO.FileInfo file = new System.IO.FileInfo(dialogSave.FileName);
            // The extension is upper-cased so that ".Png" and ".png" are handled alike.
            string strExtension = file.Extension.ToUpper();
            // The bitmap is created after the file dialog, so a cancelled dialog never renders the
            // graph. A null bitmap stops with an error and nothing is written.
            Bitmap image = m_graph.GetBitmap(true);
            if (image == null)
            {
                Error.showError(m_modulPanel, m_rm, ErrorID.ERR_CANNOT_SAVE_GRAPH);
                return;
            }
            if (strExtension == ".BMP")
            {
                image.Save(dialogSave.FileName, ImageFormat.Bmp);
            }
            else if (strExtension == ".GIF")
            {
                image.Save(dialogSave.FileName, ImageFormat.Gif);
            }
            else if (strExtension == ".JPG" || strExtension == ".JPEG")
            {
                image.Save(dialogSave.FileName, ImageFormat.Jpeg);
            }
            else if (strExtension == ".PNG")
            {
                image.Save(dialogSave.FileName, ImageFormat.Png);
            }
            else if (strExtension == ".PDF")
            { // Abfrage muss am Ende
                float fMargin = 30.0F;
                Infragistics.Documents.Reports.Report.Report report = new Infragistics.Documents.Reports.Report.Report();
                report.Info.Author = SystemInformation.UserName;
                ISection allSection = report.AddSection();
                // LCID 1033 (en-US) gets Letter paper, and every other culture gets A4.
                if (CultureInfo.CurrentCulture.LCID == 1033)
                {
                    allSection.PageSize = PageSizes.Letter;
                }
                else
                {
                    allSection.PageSize = PageSizes.A4;
                }
                // The same 30-unit margin is set on the section and subtracted twice from the page
                // size to get the printable area.
                allSection.PageMargins.All = fMargin;
                ISectionPage allPage = allSection.AddPage();
                float fDefaultWidth = allPage.Width - 2.0F * fMargin;
                float fDefaultHeight = allPage.Height - 2.0F * fMargin;
                // The image is scaled to fit the printable area while keeping its aspect ratio:
                // whichever side is relatively longer is fitted exactly.
                float fRatioImage = (float)image.Width / image.Height;
                float fRatioDefault = fDefaultWidth / fDefaultHeight;
                Image pdfimage = new Image(image);
                // The image is embedded in RGB with Flate compression, so the PDF does not depend
                // on the source file.
                pdfimage.Preferences.Converter = Infragistics.Documents.Reports.Graphics.ImageConverters.RGB;
                pdfimage.Preferences.Embed = true;
                pdfimage.Preferences.Compressor = Infragistics.Documents.Reports.Graphics.ImageCompressors.Flate;
                float fScaledWidth = 0.0F;
                float fScaledHeight = 0.0F;
                // For example, an area of 500 x 700 and an 800 x 400 image give ratios 2.0 >
                // 0.714, so the size is 500 x 250. The vertical shift is then (700 - 250) / 2 =
                // 225, which centres the image.
                if (fRatioImage > fRatioDefault)
                {
                    fScaledWidth = fDefaultWidth;
                    fScaledHeight = fDefaultWidth / fRatioImage;
                }
                else
                {
                    fScaledWidth = fDefaultHeight * fRatioImage;
                    fScaledHeight = fDefaultHeight;
                }
                float fShiftX = 0.0F;
                float fShiftY = 0.0F;
                // At most one shift is non-zero, because one side always matches the area exactly.
                if (fScaledWidth < fDefaultWidth)
                {
                    fShiftX = (fDefaultWidth - fScaledWidth) / 2.0F;
                }
                if (fScaledHeight < fDefaultHeight)
                {
                    fShiftY = (fDefaultHeight - fScaledHeight) / 2.0F;
                }
                // The shifts are offsets within the page's content area, which already starts at
                // the margin.
                Infragistics.Documents.Reports.Report.IImage pageImage = allPage.AddImage(pdfimage, fShiftX, fShiftY);
                pageImage.Width = new FixedWidth(fScaledWidth);
                pageImage.Height = new FixedHeight(fScaledHeight);
                report.Publish(dialogSave.FileName, Infragistics.Documents.Reports.Report.FileFormat.PDF);
            }
            else
            {
                // Any other extension, including none, ends with an error message and no file.
                Error.showError(m_modulPanel, m_rm, ErrorID.ERR_SAVEGRAPH_UNKNOWN_FORMAT);
            }
        }

        /// <summary>
        /// Dokument ausdrucken.
        /// </summary>
        /// <param name="sender">Absender</param>
        /// <param name="e">Ereignisparameter</param>
        private void OnButtonPrintBitmap(object sender, EventArgs e)
        {
            // Every printout is a single page drawn by PrintBitmapPage. The page range is preset
            // to 1..1 while AllowSomePages is enabled.
            PrintDocument printDocument = new PrintDocument();
            printDocument.DocumentName = "obbera easysoft";
            printDocument.PrintPage += new PrintPageEventHandler(this.PrintBitmapPage);
            PrintDialog dialogPrint = new PrintDialog();
            dialogPrint.Document = printDocument;
            dialogPrint.AllowSomePages = true;
            dialogPrint.PrinterSettings.FromPage = 1;
            dialogPrint.PrinterSettings.ToPage = 1;
            if (dialogPrint.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            printDocument.Print();
        }

        /// <summary>
        /// Eine Bildpage ergibt sich aus der Grafik und den Kantenabständen.
        /// Diese einfache Version schreit allerdings nach Verbesserung, da das
        /// Grafikelement das Bild immer im gleichen Seitenverhältnis skaliert
        /// darstellt, im Ausdruck wiederum aber der aktuell ermittelte
        /// Raum ausgefüllt werden soll.
        /// </summary>
        /// <param name="sender">Absender</param>
        /// <param name="ev">Ereignisparameter</param>
        private void PrintBitmapPage(object sender, PrintPageEventArgs ev)
        {
            // A new bitmap of the graph is rendered for each printed page. If none is available
            // the print job is cancelled with an error message.
            Bitmap memoryImage = m_graph.GetBitmap(true);
            if (memoryImage == null)
            {
                Error.showError(m_modulPanel, m_rm, ErrorID.ERR_CANNOT_SAVE_GRAPH);
                ev.Cancel = true;
                return;
            }
            Graphics g = ev.Graphics;
            RectangleF margins = ev.MarginBounds;
            // Each ratio says how much the image must shrink for its side to fit the margin
            // bounds. Dividing both sides by the larger ratio fits the image and keeps its aspect
            // ratio.
            float xRatio = memoryImage.Width / margins.Width;
            float yRatio = memoryImage.Height / margins.Height;
            if (yRatio > xRatio)
            {
                // The margin centres the narrower side. For example, a 1000 x 500 image in 800 x
                // 1000 bounds gives xRatio 1.25 and yRatio 0.5, so the else branch draws it at 800
                // x 400. It is then shifted down by (1000 - 400) / 2 = 300.
                float margin = ((memoryImage.Width / xRatio - memoryImage.Width / yRatio) / 2);
                RectangleF rectImage = new RectangleF(
                    margins.X + margin, margins.Y,
                    memoryImage.Width / yRatio, memoryImage.Height / yRatio
                );
                g.DrawImage(memoryImage, rectImage);
            }
            else
            {
                float margin = ((memoryImage.Height / yRatio - memoryImage.Height / xRatio) / 2);
                RectangleF rectImage = new RectangleF(
                    margins.X, margins.Y + margin,
                    memoryImage.Width / xRatio, memoryImage.Height / xRatio
                );
                g.DrawImage(memoryImage, rectImage);
            }
            // Printing stops after this page regardless of the printer page range.
            ev.HasMorePages = false;
        }

        /// <summary>
        /// Messdaten analysieren und auswerten.
        /// </summary>
        /// <param name="sender">Absender</param>
        /// <param name="e">Ereignisparameter</param>
        private void OnButtonReporting(object sender, EventArgs e)
        {
            // Statistics are recomputed only when the analysis dialog is confirmed. The dialog
            // gets the measurement type, which FillResults also uses for its config keys.
            AnalysisDialog dialogAnalysis = new AnalysisDialog(this.m_rm, m_database, m_iType);
            if (dialogAnalysis.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            FillResults();
            // The resize handler is run again after FillResults has set a new m_splitPos for the
            // larger or smaller results table.
            OnResize(this, EventArgs.Empty);
        }

        /// <summary>
        /// Spalten des Ergebnisses neu anordnen.
        /// </summary>
        /// <param name="sender">Absender</param>
        /// <param name="e">Ereignisparameter</param>
        private void OnButtonReorder(object sender, EventArgs e)
        {
            FieldList columns = new FieldList();
            // The column list maps each caption to itself. The dialog returns a list that maps
            // each original caption to its new one.
            for (int i = 1; i < m_dataTable.Columns.Count; i++) // Erste Zeit-Spalte ignorieren
            {
                columns.AddField(m_dataTable.Columns[i].Caption, m_dataTable.Columns[i].Caption);
            }
            ChangeColumnsDialog dialogColumns = new ChangeColumnsDialog(this.m_rm, columns);
            if (dialogColumns.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            FieldList newFieldList = dialogColumns.NewColumns();
            Obbera.DB.Measurement dbm = new Obbera.DB.Measurement(m_database);
            Config config = new Config(m_database);
            // The stored details are loaded so the measurement can be written back with a
            // rewritten protocol. Protocol is passed to Insert separately, and the other three
            // fields are removed so Insert gets only the remaining details.
            FieldList fields = dbm.GetMeasurementDetails(m_strActualMeasurementID, config.CheckMeasurementSignature,false);
            string strProtocol = fields.GetField("Protocol");
            fields.RemoveField("Protocol");
            fields.RemoveField("Signature");
            fields.RemoveField("LastChange");
            fields.RemoveField("ReplikID");
            // Captions are split at spaces and the second word is the name used in the protocol's
            // <Name> tags. Captions without a space are skipped.
            for (int i = 0; i < newFieldList.Count; i++)
            {
                string[] strOrig = newFieldList.GetFieldName(i).Split(new char[] { ' ' });
                string[] strDest = newFieldList.GetField(i).Split(new char[] { ' ' });
                if ((strOrig.Length > 1) && (strDest.Length > 1))
                {
                    // The first pass tags every renamed name with "$NEW$" and the second pass
                    // swaps the tagged names to their new values. A single pass could rename one
                    // column twice. For example, with A→B and B→A, A would become B and then both
                    // would become A.
                    strProtocol = strProtocol.Replace("<Name>" + strOrig[1] + "</Name>", "<Name>" + strOrig[1] + "$NEW$</Name>");
                }
            }
            for (int i = 0; i < newFieldList.Count; i++)
            {
                string[] strOrig = newFieldList.GetFieldName(i).Split(new char[] { ' ' });
                string[] strDest = newFieldList.GetField(i).Split(new char[] { ' ' });
                if ((strOrig.Length > 1) && (strDest.Length > 1))
                {
                    strProtocol = strProtocol.Replace("<Name>" + strOrig[1] + "$NEW$</Name>", "<Name>" + strDest[1] + "</Name>");
                }
            }

            // The measurement is replaced by deleting it and inserting it again under the
            // rewritten protocol.
            dbm.Delete(m_strActualMeasurementID);
            dbm.Insert(fields, strProtocol);

            // Linking to ModulIndex.View330 lets the module show the rewritten measurement.
            OnLinkModul(ModulIndex.View330);
        }

        /// <summary>
        /// Werte aus aktueller Messung in die Zwischenablage kopieren.
        /// </summary>
        /// <param name="sender">Absender</param>
        /// <param name="e">Ereignisparameter</param>
        private void OnButtonClipboard(object sender, EventArgs e)
        {
            // Builds tab-separated text with CR LF line ends. Every cell, including the last in a
            // row, is followed by a tab, and the time column 0 is included here, unlike in the
            // report fields.
            string str = string.Empty;
            int count = m_dataTable.Columns.Count;
            // Spalten-Headers kopieren.
            for (int i = 0; i < count; i++)
            {
                str += m_dataTable.Columns[i].Caption;
                str += '\t';
            }
            str += '\r';
            str += '\n';
            foreach (DataRow row in m_dataTable.Rows)
            {
                // Messdaten kopieren.
                for (int i = 0; i < count; i++)
                {
                    // Each cell is cast to string, so the table cells are expected to hold
                    // strings.
                    str += (string)row[i];
                    str += '\t';
                }
                str += '\r';
                str += '\n';
            }
            // With the second argument true the text stays on the clipboard after the application
            // exits.
            Clipboard.SetDataObject(str, true);
            Error.showInfo(m_rm, ErrorID.INF_DATA_TO_CLIPBOARD);
        }

        /// <summary>
        /// Messdaten in Excel exportieren.
        /// </summary>
        /// <param name="sender">Absender</param>
        /// <param name="e">Ereignisparameter</param>
        private void OnButtonExportExcel(object sender, EventArgs e)
        {
            SaveFileDialog dialogSave = new SaveFileDialog();
            dialogSave.AddExtension = true;
            dialogSave.CheckPathExists = true;
            dialogSave.ValidateNames = true;
            dialogSave.Filter = Localize.GetText(this.m_rm, "ExcelFile2007") + " (*.xlsx)|*.xlsx|" + Localize.GetText(this.m_rm, "ExcelFile") + " (*.xls) | *.xls";
            if (dialogSave.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            // The wait cursor covers the whole export. The export reads the measurement from the
            // database by its ID, not from m_dataTable, so hidden columns and on-screen order have
            // no effect.
            Cursor.Current = Cursors.WaitCursor;
            Obbera.Instrument.ImportExportXLS.Export(m_programType, m_database, dialogSave.FileName, m_strActualMeasurementID, false, false, null);
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Jetzt muss die Grafik im Report verwendet werden, also holen wir sie hier.
        /// Wer kann=, der kann auch die Logo-Zeichnung rauspulen, ist aber sehr unsicher.
        /// </summary>
        /// <param name="sender">Absender</param>
        /// <param name="e">Ereignisparameter</param>
        private void OnChartNeeded(object sender, TChartEventArgs e)
        {
            // The "LOGO" parameter is matched case-insensitively. All other parameters must match
            // exactly, and an unknown parameter falls through to the graph.
            if (e.Parameter.ToUpperInvariant() == "LOGO")
            {
                Obbera.DB.Logo dblogo = new Obbera.DB.Logo(m_database);
                e.Chart = dblogo.UserLogo;
            }
            else if (e.Parameter == "3010")
            {
                // The heating-check bands turn a point score into a 0 to 1 fraction of its
                // maximum. Here the total is on a 0 to 100 scale, so 75 points give 0.75.
                int punkteSum = 0;
                try
                {
                    // A missing or non-numeric score makes int.Parse throw. The empty catch then
                    // leaves e.Chart unset and the report gets no band image.
                    punkteSum = int.Parse(m_fieldsData.GetField("Heizungscheck.PunkteSumme"));
                    ColorBand band = new ColorBand();
                    band.Value = punkteSum * 0.01f;
                    band.Single = true;
                    band.Text = m_fieldsData.GetField("Heizungscheck.PunkteSummeText");
                    band.Labels = new string[] { "0", "25", "50", "75", "100" };
                    e.Chart = band.Bitmap;
                }
                catch
                {
                }
            }
            else if (e.Parameter == "30101")
            {
                int punkteWaermeerzeuger = 0;
                try
                {
                    punkteWaermeerzeuger = int.Parse(m_fieldsData.GetField("Heizungscheck.PunkteWaermeerzeuger"));
                    ColorBand bandwrm = new ColorBand();
                    // The score is divided by its maximum of 48. For example, 24 points give 0.5,
                    // which lines up with the "24" label in the middle.
                    bandwrm.Value = (float)punkteWaermeerzeuger / 48;
                    bandwrm.Single = true;
                    bandwrm.Text = m_fieldsData.GetField("Heizungscheck.PunkteWaermeerzeugerText");
                    bandwrm.Labels = new string[] { "0", "12", "24", "36", "48" }; //Punkte Wärmeerzeuger von 48
                    e.Chart = bandwrm.Bitmap;
                }
                catch
                {
                }
            }
            else if (e.Parameter == "30102")
            {
                int punkteVerteilung = 0;
                try
                {
                    punkteVerteilung = int.Parse(m_fieldsData.GetField("Heizungscheck.PunkteWaermeverteilung"));
                    ColorBand bandwrm = new ColorBand();
                    // The maximum is 37, so 37 points give 1.0. The cast to float avoids integer
                    // division, which would give 0 for every score below 37.
                    bandwrm.Value = (float)punkteVerteilung / 37;
                    bandwrm.Single = true;
                    bandwrm.Text = m_fieldsData.GetField("Heizungscheck.PunkteWaermeverteilungText");
                    bandwrm.Labels = new string[] { "0", "37" }; //Punkte Wärmeverteilung von 37
                    e.Chart = bandwrm.Bitmap;
                }
                catch
                {
                }
            }
            else if (e.Parameter == "30103")
            {
                int punkteWaermeuebergabe = 0;
                try
                {
                    punkteWaermeuebergabe = int.Parse(m_fieldsData.GetField("Heizungscheck.PunkteWaermeuebergabe"));
                    ColorBand bandwrm = new ColorBand();
                    // The maximum is 15. For example, 10 points give about 0.667, level with the
                    // "10" label.
                    bandwrm.Value = (float)punkteWaermeuebergabe / 15;
                    bandwrm.Single = true;
                    bandwrm.Text = m_fieldsData.GetField("Heizungscheck.PunkteWaermeuebergabeText");
                    bandwrm.Labels = new string[] { "0", "5", "10", "15" }; //Punkte Wärmeübergabe von 15
                    e.Chart = bandwrm.Bitmap;
                }
                catch
                {
                }
            }
            else if (m_graph != null)
            {
                e.Chart = m_graph.GetBitmap(e.IsColor);
            }
            else
            {
                e.Chart = null;
            }
        }

        /// <summary>
        /// Statistische Werte erneut ermitteln und einsetzen.
        /// </summary>
        private void FillResults()
        {
            // Each statistic is enabled by a per-type config value of "1", and a missing value
            // counts as off. For example, type 3 reads "MeasureMin.3".
            Config dbconfig = new Config(m_database);
            bool bMin = dbconfig.getValue("MeasureMin." + m_iType.ToString(), "0") == "1";
            bool bMax = dbconfig.getValue("MeasureMax." + m_iType.ToString(), "0") == "1";
            bool bMean = dbconfig.getValue("MeasureMean." + m_iType.ToString(), "0") == "1";
            bool bStdDev = dbconfig.getValue("MeasureStdDev." + m_iType.ToString(), "0") == "1";
            bool bRanges = dbconfig.getValue("MeasureRanges." + m_iType.ToString(), "0") == "1";
            // m_dataResults takes the column layout of m_dataTable, so GetAllChannelFields can
            // read both with the same column index.
            m_dataResults = m_dataTable.Clone();
            m_dataResults.Rows.Clear();
            int iCols = m_dataTable.Columns.Count;
            // The range accumulators are indexed by column and only read after the ComputeResults
            // calls below. Index 0 is the time column and is never written to output.
            m_fRangesMin = new float[iCols];
            m_fRangesMax = new float[iCols];
            m_fRangesMean = new float[iCols];
            m_fRangesStdDev = new float[iCols];
            m_iRangesCount = new int[iCols];
            m_iPrecision = new int[iCols];
            for (int i = 0; i < iCols; i++)
            {
                // MaxValue and MinValue are markers for "no range value seen". They are shown as
                // "-" instead of a number.
                m_fRangesMin[i] = float.MaxValue;
                m_fRangesMax[i] = float.MinValue;
                m_fRangesMean[i] = 0.0f;
                m_fRangesStdDev[i] = 0.0f;
                m_iRangesCount[i] = 0;
                m_iPrecision[i] = 0;
            }
            // Auswertung.
            ComputeResults(m_dataResults, 0, m_dataTable.Rows.Count, 0, bMin, bMax, bMean, bStdDev, true);
            int[] iRanges = null;
            if (m_iRanges != null)
            {
                // iRanges describes row blocks in m_dataResults, not in the data. Slots 0 to 5
                // hold (first result row, row count) for each range, and slots 6 and 7 the block
                // of statistics across all ranges.
                iRanges = new int[8];
                for (int i = 0; i < iRanges.Length; i++)
                {
                    iRanges[i] = 0;
                }
                for (int i = 0; i < 3; i++)
                {
                    if (m_iRanges[2 * i + 1] > 0)
                    {
                        // Recording the row count before and after ComputeResults gives the start
                        // and size of the rows that this range added.
                        iRanges[2 * i] = m_dataResults.Rows.Count;
                        ComputeResults(m_dataResults, m_iRanges[2 * i], m_iRanges[2 * i + 1], i + 1, bMin, bMax, bMean, bStdDev, true);
                        iRanges[2 * i + 1] = m_dataResults.Rows.Count - iRanges[2 * i];
                    }
                }
                // The statistics across all ranges are added only when MeasureRanges is enabled
                // and m_iRanges is set. Each row is added only if its statistic is enabled.
                if (bRanges)
                {
                    iRanges[6] = m_dataResults.Rows.Count;
                    if (bMin)
                    {
                        DataRow dataRow = m_dataResults.NewRow();
                        dataRow[0] = Localize.GetText(this.m_rm, "Label.MinRanges.Text");
                        for (int i = 1; i < iCols; i++)
                        {
                            if (m_fRangesMin[i] == float.MaxValue)
                            {
                                dataRow[i] = "-";
                            }
                            else
                            {
                                dataRow[i] = m_fRangesMin[i].ToString("F" + m_iPrecision[i].ToString());
                            }
                        }
                        m_dataResults.Rows.Add(dataRow);
                    }
                    if (bMax)
                    {
                        DataRow dataRow = m_dataResults.NewRow();
                        dataRow[0] = Localize.GetText(this.m_rm, "Label.MaxRanges.Text");
                        for (int i = 1; i < iCols; i++)
                        {
                            if (m_fRangesMax[i] == float.MinValue)
                            {
                                dataRow[i] = "-";
                            }
                            else
                            {
                                dataRow[i] = m_fRangesMax[i].ToString("F" + m_iPrecision[i].ToString());
                            }
                        }
                        m_dataResults.Rows.Add(dataRow);
                    }
                    if (bMean)
                    {
                        DataRow dataRow = m_dataResults.NewRow();
                        dataRow[0] = Localize.GetText(this.m_rm, "Label.MeanRanges.Text");
                        for (int i = 1; i < iCols; i++)
                        {
                            if (m_iRangesCount[i] > 0)
                            {
                                // The mean is the accumulated sum divided by the value count and
                                // shown with one more decimal than the column precision. For
                                // example, precision 1 with a sum of 30.0 over 4 values gives
                                // "7.50".
                                dataRow[i] = (m_fRangesMean[i] / m_iRangesCount[i]).ToString("F" + (m_iPrecision[i] + 1).ToString());
                            }
                            else
                            {
                                dataRow[i] = "-";
                            }
                        }
                        m_dataResults.Rows.Add(dataRow);
                    }
                    if (bStdDev)
                    {
                        DataRow dataRow = m_dataResults.NewRow();
                        dataRow[0] = Localize.GetText(this.m_rm, "Label.StdDevRanges.Text");
                        for (int i = 1; i < iCols; i++)
                        {
                            if (m_iRangesCount[i] > 0)
                            {
                                // The standard deviation accumulator is also divided by the count
                                // of range values and uses the column precision. A column with no
                                // range values shows "-".
                                dataRow[i] = (m_fRangesStdDev[i] / m_iRangesCount[i]).ToString("F" + m_iPrecision[i].ToString());
                            }
                            else
                            {
                                dataRow[i] = "-";
                            }
                        }
                        m_dataResults.Rows.Add(dataRow);
                    }
                    // The summary block's row count is whatever the enabled statistics added, from
                    // 0 to 4.
                    iRanges[7] = m_dataResults.Rows.Count - iRanges[6];
                }
            }
            // Ergebnis anzeigen
            DataSet ds = new DataSet("MeasurementDataSet");
            // The results table becomes the list's data source through a new data set, so it must
            // not already belong to another DataSet. Each call builds a new table, which keeps
            // this true.
            ds.Tables.Add(m_dataResults);
            m_listResults.DataSet = ds;
            // Range blocks are passed to the list only when ranges are defined.
            if (iRanges != null)
            {
                m_listResults.SetRanges(iRanges);
            }
            if (m_dataResults.Rows.Count > 0)
            {
                // The splitter height allows one line of font height plus 2 pixels for each result
                // row, plus two extra lines and 10 pixels. For example, a font height of 13 with 4
                // rows gives 15 * 6 + 10.
                m_splitPos = (m_listResults.Font.Height + 2) * (m_dataResults.Rows.Count + 2) + 10;
            }
            else
            {
                // With no result rows the splitter position is 0.
                m_splitPos = 0;
            }
        }
        #endregion
    }
}
