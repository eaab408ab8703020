/*
 * Prints and previews the measurement table, and keeps derived data current: per-row formula
 * columns and input-field results. OnPrint and OnPreview follow the same path. They run the
 * template update check, let the user pick a template type, save the remark and input fields, then
 * look for template "MeasureData.<type>" and then "MeasureData.0". With neither template, a
 * PrintDocument is used whose PrintPage handler draws a header block on the first page and hands
 * the rest to a DataTablePrinter. The flag m_bPrintFirstPage must be set and the printer recreated
 * before each job. With a template, a TReport prints the table, or for particle types one row of
 * device averages. ActualizeFields evaluates the configured input formulas, then recalculates the
 * additional columns and refreshes the view.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

using Obbera.Base;
using Obbera.DB;
using Obbera.Instrument;
using Obbera.Module.Measurement.Formula;
using Obbera.Report;
using Obbera.Report.Printing;
using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.UI.Errors;

namespace Obbera.Modul.Measurement
{
	public partial class ViewMeasurement : Interface
	{
		/// <summary>
		/// Return a unique name for a column: attach a number if the column already exists
		/// </summary>
		/// <param name="strColumn"></param>
		/// <returns></returns>
        private string GetUniqueColumnName(string strColumn)
        {
			// Compares against column captions, not column names, and restarts the scan after
			// every rename. Example: with "Temp" and "Temp (2)" present, "Temp" becomes "Temp
			// (2)", which also matches, so the result is "Temp (3)". Numbering starts at 2.
			string strCaption = Unicode.VisibleChars(strColumn.Trim());				//test if column name exists
			string strCaptionNew = strCaption;
			bool bFinished = false;
			int iNr = 1;
			while (!bFinished)
			{
				bFinished = true;
				for (int n = 0; n < m_dataTable.Columns.Count; n++)
				{
					if (m_dataTable.Columns[n].Caption == strCaptionNew)
					{
						iNr++;
						strCaptionNew = strCaption + " ("+ iNr + ")";
						bFinished = false;
						break;
					}
				}
			}

			return strCaptionNew;
		}

		/// <summary>
		/// float.MinValue marks a missing value and yields an empty string.
		/// </summary>
		private string GetCOAmbResult(float fCOAmb)
		{
			string strCOAmbResult = string.Empty;

			// Bands: above 50, 20 to 50 inclusive, and 0 up to below 20. Negative values and NaN
			// fall to the last branch, because every comparison with NaN is false. Example: 50.0
			// gives the 20-band text, 50.1 the 50-band text.
			if (fCOAmb != float.MinValue)
			{
				if (fCOAmb > 50.0f)
				{
					strCOAmbResult = Localize.GetText(m_rm, "COResultLarger50.Text");
				}
				else if ((fCOAmb >= 20.0f) && (fCOAmb <= 50.0f))
				{
					strCOAmbResult = Localize.GetText(m_rm, "COResultLarger20.Text");
				}
				else if ((fCOAmb >= 0.0f) && (fCOAmb < 20.0f))
				{
					strCOAmbResult = Localize.GetText(m_rm, "COResultLarger0.Text");
				}
				else
				{
					strCOAmbResult = Localize.GetText(m_rm, "COResultOther.Text");
				}
			}

			return strCOAmbResult;
		}

		/// <summary>
		/// Add additional columns defined in formula section of measurement type directory
		/// Recalculate these columns for any change
		/// </summary>
		private void AddAditionalColumns()
		{
			DB.Config dbConfig = new DB.Config(m_database);

			// Additional column captions come from the config for the current measurement type. An
			// empty list leaves the table unchanged.
			string[] strColumns = dbConfig.GetAdditionalColumns(m_iType);			//get columns

			if (strColumns.Length == 0)	//nothing todo
				return;

			// The count is captured before any column is added, so generated names stay tied to
			// the position in the config list. Example: with 5 columns, entry n=1 is named
			// "Channel 7" even if entry n=0 matched an existing column.
			int iColumnOffset = m_dataTable.Columns.Count;
			for (int n = 0; n < strColumns.Length; n++)
			{
				//add column if not already there
				int iColumn = -1;
				for (int i = 0; i < m_dataTable.Columns.Count; i++)
				{
					if (m_dataTable.Columns[i].Caption == strColumns[n])
					{
						iColumn = i;
						break;
					}
				}

				if (iColumn == -1)	//column not found
				{
					// An empty default gives existing rows a string value. The caption, not the
					// column name, carries the config name, and it is what the lookup above
					// matches on.
					m_dataTable.Columns.Add(new DataColumn("Channel " + (iColumnOffset + n + 1).ToString(), typeof(string)) { DefaultValue = string.Empty });
					iColumn = m_dataTable.Columns.Count - 1;
					m_dataTable.Columns[iColumn].Caption = strColumns[n];
				}

				string strKey = "Formula." + m_iType + "." + strColumns[n];

				//parse formula config entry
				string[] strDefinition = Unicode.VisibleCharsEvenAfterDeactivatingThem(dbConfig.getValueLongMachine(strKey, string.Empty)).Split(';');
				if (strDefinition.Length == 2)	//has formula and unit
				{
					FormulaTranslation formulaTranslation = new FormulaTranslation(m_rm, strDefinition[0], Convert.ToInt32(strDefinition[1]));

					// The formula is compiled again on every call. If compiling or loading returns
					// null, the column keeps whatever it held.
					Assembly assembly = formulaTranslation.Compile();
					if (assembly != null)											//compile formula
					{
						FormulaInterface formula = formulaTranslation.Load(assembly);
						if (formula != null)										//get Formula instance
						{
							for (int i = 0; i < m_dataTable.Rows.Count; i++)
							{
								DataRow dataRow = m_dataTable.Rows[i];

								//prepare data to formula object
								FieldList fieldList = new FieldList();
								// All columns go into the variable list, including this formula
								// column and columns computed earlier in the loop. Null or DBNull
								// cells become empty strings, and a leading "*" is stripped so the
								// bare value is passed.
								for (int j = 0; j < m_dataTable.Columns.Count; j++)
								{
									string strField = dataRow[j] as string;
									if (strField == null)
										strField = string.Empty;
									if (strField.StartsWith("*"))
										strField = strField.Substring(1);

									fieldList.AddField(Unicode.VisibleCharsEvenAfterDeactivatingThem(m_dataTable.Columns[j].Caption), strField);
								}

                                // Input field values are added after the row's cells, so the
                                // formula can also use user inputs.
                                if (m_entryInputFields != null)
                                {
                                    m_entryInputFields.Read(fieldList);
                                }
								dataRow[iColumn] = formula.Evaluate(fieldList);			//evaluate and set column value
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// user selection - switch to single measurement
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnViewSingleClick(object sender, EventArgs e)
		{
			// Only the first selected item is used, and its first subitem text is taken as the
			// measurement ID.
			if (m_dataParent.SelectedItems.Count > 0)
			{
				int n = m_dataParent.SelectedItems[0].Index;
				SetActualMeasurement(m_dataParent.Items[n].SubItems[0].Text);
				OnLinkModul(ModulIndex.MODUL_INDEX_LOGGED_DATA);	//ask parent: switch to single measurement
			}
		}

        private void OnPrint(object sender, EventArgs e)
		{
			CheckForReportTemplateUpdates();

			SelectReportTemplateDialog selectReportTemplateDialog = new SelectReportTemplateDialog(m_rm, m_database, m_programType);

			// Preselects the current measurement type in the dialog. Cancelling ends the print
			// before anything is saved.
			selectReportTemplateDialog.SelectedType = m_iType.ToString();
			if (selectReportTemplateDialog.ShowDialog() != DialogResult.OK)
				return;

			//save remark
            if (m_textRemark.IsDirty())
            {
                Obbera.DB.Measurement dbMeasurement = new Obbera.DB.Measurement(m_database);
                dbMeasurement.UpdateRemark(m_strActualMeasurementID, m_textRemark.Text);
            }

			//save inputs
            if (m_entryInputFields != null)
            {
                FieldList fieldListInputs = new FieldList();

                m_entryInputFields.Read(fieldListInputs);

                Obbera.DB.Measurement dbMeasurement = new Obbera.DB.Measurement(m_database);
                dbMeasurement.SetApplicationData(m_strUsedMeasurementID, fieldListInputs); //save the application data and because of this the measurement ID
            }

			// Template lookup falls back from the type-specific template to "MeasureData.0". When
			// both are missing, the simple printout below is used instead of a report.
			string strTemplate = "MeasureData." + selectReportTemplateDialog.SelectedType;

			Obbera.DB.Report dbReport = new Obbera.DB.Report(m_database);
			if (dbReport.IsTemplateAvailable(strTemplate) == false)
			{
				strTemplate = "MeasureData.0";
				if (dbReport.IsTemplateAvailable(strTemplate) == false)
				{
					//now use .NET simple print function


					PrintDocument printDocument = new PrintDocument();
					printDocument.DocumentName = "obbera easysoft";
					printDocument.PrintPage += new PrintPageEventHandler(PrintPage);

					PrintDialog printDialog = new PrintDialog();
					printDialog.Document = printDocument;

					if (printDialog.ShowDialog() != DialogResult.OK)
						return;

					// Each job must start with the header page and a fresh table printer.
					// Otherwise a second print would continue from where the previous job's
					// printer stopped.
					m_bPrintFirstPage = true;
					m_dataTablePrinter = new DataTablePrinter(m_dataTable, true, false);

					try
					{
						printDocument.Print();
					}
					catch (Exception ex)
					{
						// Any exception from printing is shown as error 18055 with its message,
						// instead of propagating.
						Error.showErrorText(m_rm, 18055, ex.Message);
					}

					return;
				}
			}

            TReport report = new Obbera.Report.TReport(m_database);

			report.ChartNeeded += new TChartEventHandler(this.OnChartNeeded);
			if (report.ReadTemplate(strTemplate, ReportType.Measurement, m_programType) == false)
				return;

			// May switch on aggregates that the template uses and refill the view, so this runs
			// before the data is copied for printing.
			CheckAndCreateAggregates(report);

            report.Ranges = m_iRanges;  //for conditional formatting
            
            // Particle types replace the filtered copy with a single row built from m_dataTable,
            // so the invisible-column filtering is not applied to them.
            DataTable dataToPrint = this.CopyAndRemoveInvisibleColumns();
			if (this.IsParticleMeasurement(strTemplate))
			{
				// special fix: particle measurement should print out the calculated averages
				dataToPrint = this.ReplaceTableWithCalculatedAveragesFromDevice(m_dataTable); 
			}

			// SelectedType must parse as an integer here, since Int32.Parse is used.
			report.Print(GetAllFields(Int32.Parse(selectReportTemplateDialog.SelectedType)), dataToPrint, true);
			// New template fields are saved back only in the Managing program type.
			if ((report.NewFieldsFound) && (m_programType == ProgramType.Managing))
			{
				report.SaveTemplate(ReportType.Measurement, null);
			}
		}

		/// <summary>
		/// This is the core function for printing a page
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="ev"></param>
		private void PrintPage(object sender, PrintPageEventArgs ev)
		{
			System.Drawing.Graphics g = ev.Graphics;
			// Pixel units match the HORZRES value below, which gives the printable width in device
			// pixels.
			g.PageUnit = System.Drawing.GraphicsUnit.Pixel;

			Font font = new Font(FontFamily.GenericSansSerif, 10);

			//Metrics
			IntPtr hdc = g.GetHdc();
			int pixWidth = GetDeviceCaps(hdc, HORZRES);	//get device width
			g.ReleaseHdc(hdc);

			SizeF txf10 = ev.Graphics.MeasureString("ABCDEFGHIJ", font);
			// Average character width taken from ten capital letters. The left margin is five of
			// these.
			float eWidthChar = txf10.Width / 10;			//Get average Char Width
			float eBorderLeft = 5 * eWidthChar;				//Left Margin

			float eHeight = 2 * font.GetHeight(ev.Graphics); //initial Line Offset
			float eHeightLine = font.GetHeight(g) + 1;		//Global Line Height

			// The header block (system data, type, display info, remark, and single-measurement
			// values) is drawn only on the first page of a job.
			if (m_bPrintFirstPage)
			{
				//Prepare User Info Block
				FieldList fieldList = new FieldList();

				//Get system data
				Obbera.DB.HeatingSystem dbHeatingSystem = new Obbera.DB.HeatingSystem(m_database);
				FieldList fieldListSystem = dbHeatingSystem.GetSystemDetails(m_strSystemID, false);

				fieldList.AddField(Localize.GetText(m_rm, "Label.SystemID330.Text"), fieldListSystem.GetField("SystemIDShown"));
				fieldList.AddField(Localize.GetText(m_rm, "Label.Name330.Text"), fieldListSystem.GetField("Identifier"));
				fieldList.AddField(Localize.GetText(m_rm, "Label.Street330.Text"), fieldListSystem.GetField("Street"));

				// City and ZIP order follows the address format, so the printout reads like a
				// local address.
				if (Address.IsZIPBeforeCity())
				{
					fieldList.AddField(Localize.GetText(m_rm, "Label.ZIP330.Text"), fieldListSystem.GetField("ZIPCode"));			//order depends on system's address information format
					fieldList.AddField(Localize.GetText(m_rm, "Label.City330.Text"), fieldListSystem.GetField("City"));
				}
				else
				{
					fieldList.AddField(Localize.GetText(m_rm, "Label.City330.Text"), fieldListSystem.GetField("City"));
					fieldList.AddField(Localize.GetText(m_rm, "Label.ZIP330.Text"), fieldListSystem.GetField("ZIPCode"));			//order depends on system's address information format
				}
				// An empty name/value pair prints as a blank separator line.
				fieldList.AddField(string.Empty, string.Empty);

				FieldList fieldListMeasureTypes = MeasureTypes.TranslateNames(m_database, m_programType);
				string strType = fieldListMeasureTypes.GetField(m_iType.ToString());
				fieldList.AddField(Localize.GetText(m_rm, "Column.Type.Text"), strType);
								
				FieldList fieldListDisplay = m_displayInfo.FieldList;
				for (int i = 0; i < fieldListDisplay.Count; i++)
                {
					fieldList.AddField(fieldListDisplay.GetFieldName(i), fieldListDisplay.GetField(i));
                }

				//remark
                if (m_textRemark.Text.Length > 0)
                {
                    fieldList.AddField(Localize.GetText(m_rm, "Label.Remark.Text"), m_textRemark.Text);
                }

				//iterate fieldList
				int iLength = 0;
				int iMaxDescr = 0;

				int iCount = fieldList.Count;

				for (int n = 0; n < iCount; n++)
				{
					string strDescr = fieldList.GetFieldName(n);

					SizeF txf = g.MeasureString(strDescr, font);
					iLength = (int)(txf.Width + 0.99);

					if (iLength > iMaxDescr)
						iMaxDescr = iLength;
				}


				// Remaining width for values is the device width minus the left margin, the label
				// column and 10 pixels.
				float eFieldLength = pixWidth - eBorderLeft - iMaxDescr - 10;


				for (int n = 0; n < iCount; n++)
				{
					//iterate
					string strDescr = fieldList.GetFieldName(n);

					g.DrawString(strDescr,
						font,
						System.Drawing.Brushes.Black,
						eBorderLeft,
						eHeight,
						new StringFormat());

					string strText = fieldList.GetField(n);	//Get Field Text

					//Segmented Field?
					string strLeft;
					// Wraps a value over several lines. The code finds the longest prefix narrower
					// than the field width, then backs up to the last blank at or before that
					// point. It cuts just after the blank, so the space stays on the printed line.
					// With no blank, it cuts at the prefix length. If no prefix fits, one
					// character is printed per line, so the loop always advances.
					do
					{
						strLeft = string.Empty;

						SizeF txf = g.MeasureString(strText, font);

						if (txf.Width > eFieldLength)
						{
							int iLen;
							for (iLen = strText.Length; iLen > 0; iLen--)
							{
								SizeF tsf = g.MeasureString(strText.Substring(0, iLen), font);

								if (tsf.Width < eFieldLength)
								{
									int iBlank;
									for (iBlank = iLen; iBlank > 0; iBlank--)
									{
										if (strText.Substring(iBlank, 1) == " ")
										{
											iLen = iBlank + 1;
											break;
										}
									}
									break;
								}
							}
							if (iLen <= 0)
							{
								iLen = 1;
							}

							strLeft = strText.Substring(iLen);	//continue after break
							strText = strText.Substring(0, iLen);
						}


						g.DrawString(strText,
							font,
							System.Drawing.Brushes.Black,
							eBorderLeft + iMaxDescr + 4,
							eHeight,
							new StringFormat());

						strText = strLeft;
						eHeight += eHeightLine;
					}
					while (strText.Length > 0);
				}

				// For a single measurement the table printer is not used. Instead, the single-view
				// list is printed as labels first, then values in a second pass, aligned to the
				// widest label.
				if (m_dataTable.Rows.Count == 1)		//single measurement
				{
					eHeight += eHeightLine;

					FieldList fieldListData = m_listSingle.FieldList;

					iLength = 0;
					iMaxDescr = 0;

					float eHeightOffset = eHeight;
					int iLines = fieldListData.Count;
					for (int n = 0; n < iLines; n++)
					{
						iLength = (int)(g.MeasureString(fieldListData.GetFieldName(n), font).Width + 0.99);

						if (iLength > iMaxDescr)
						{
							iMaxDescr = iLength;
						}

						ev.Graphics.DrawString(fieldListData.GetFieldName(n),
							font,
							System.Drawing.Brushes.Black,
							eBorderLeft,
							eHeightOffset,
							new System.Drawing.StringFormat());

						eHeightOffset += eHeightLine;
					}

					for (int n = 0; n < iLines; n++)
					{
						ev.Graphics.DrawString(fieldListData.GetField(n),
							font,
							System.Drawing.Brushes.Black,
							eBorderLeft + iMaxDescr + 4,
							eHeight,
							new System.Drawing.StringFormat());

						eHeight += eHeightLine;
					}
				}
				eHeight += eHeightLine;
			}

			// Cleared after the header so that later pages start with just the two-line offset.
			m_bPrintFirstPage = false;


			font.Dispose();

			// With more than one row, the table printer continues below the header and reports
			// whether pages remain.
			if (m_dataTable.Rows.Count > 1)
			{
				ev.HasMorePages = m_dataTablePrinter.Print(g, eHeight);
			}
			else
			{
				ev.HasMorePages = false;
			}

			if (ev.HasMorePages == false)
			{
				// Resetting after the last page lets the same document be rendered again, for
				// example when printing from the preview, starting with the header.
				m_bPrintFirstPage = true;
			}
		}

		/// <summary>
		/// Same flow as OnPrint, but shows a preview. On the report path the template is always
		/// saved afterwards, regardless of program type.
		/// </summary>
		private void OnPreview(object sender, EventArgs e)
		{
			CheckForReportTemplateUpdates();

			SelectReportTemplateDialog selectData = new SelectReportTemplateDialog(m_rm, m_database, m_programType);

			selectData.SelectedType = m_iType.ToString();
			if (selectData.ShowDialog() != DialogResult.OK)
			{
				return;
			}

			//save remark
            if (m_textRemark.IsDirty())
            {
                Obbera.DB.Measurement dbMeasurement = new Obbera.DB.Measurement(m_database);
                dbMeasurement.UpdateRemark(m_strActualMeasurementID, m_textRemark.Text);
            }

			//save inputs
            if (m_entryInputFields != null)
            {
                FieldList fieldListInputs = new FieldList();

                m_entryInputFields.Read(fieldListInputs);

                Obbera.DB.Measurement dbMeasurement = new Obbera.DB.Measurement(m_database);
                dbMeasurement.SetApplicationData(m_strUsedMeasurementID, fieldListInputs); //save the application data and because of this the measurement ID
            }

			string strTemplate = "MeasureData." + selectData.SelectedType;

			Obbera.DB.Report dbReport = new Obbera.DB.Report(m_database);
			if (dbReport.IsTemplateAvailable(strTemplate) == false)
			{
				strTemplate = "MeasureData.0";
				if (dbReport.IsTemplateAvailable(strTemplate) == false)
				{
					//now use .NET simple print function


					PrintDocument printDocument = new PrintDocument();
					printDocument.DocumentName = "obbera easysoft";
					printDocument.PrintPage += new PrintPageEventHandler(PrintPage);

					PrintPreviewDialog previewDialog = new PrintPreviewDialog();
					// The preview borrows the icon of the top-level form and fills almost the
					// whole primary screen.
					previewDialog.Icon = ((Form)m_modulPanel.TopLevelControl).Icon;
					previewDialog.Document = printDocument;
					previewDialog.UseAntiAlias = true;

					previewDialog.Width = SystemInformation.PrimaryMonitorMaximizedWindowSize.Width - 10;
					previewDialog.Height = SystemInformation.PrimaryMonitorMaximizedWindowSize.Height - 10;
					previewDialog.StartPosition = FormStartPosition.CenterParent;
					previewDialog.FormBorderStyle = FormBorderStyle.Sizable;

					// Reset so that every preview render starts with the header page and a fresh
					// table printer.
					m_bPrintFirstPage = true;
					m_dataTablePrinter = new DataTablePrinter(m_dataTable, true, false);

					previewDialog.ShowDialog();
					previewDialog.Dispose();
					printDocument.Dispose();

					return;
				}
			}

			TReport tReport = new TReport(m_database);
			tReport.ChartNeeded += new TChartEventHandler(this.OnChartNeeded);
			if (tReport.ReadTemplate(strTemplate, ReportType.Measurement, m_programType) == false)
				return;

			CheckAndCreateAggregates(tReport);

            tReport.Ranges = m_iRanges; //for conditional formatting

            DataTable dataToPrint = this.CopyAndRemoveInvisibleColumns();
            if (this.IsParticleMeasurement(strTemplate))
            {
                // special fix: particle measurement should print out the calculated averages
                dataToPrint = this.ReplaceTableWithCalculatedAveragesFromDevice(m_dataTable);
            }

            tReport.PreviewDialog(GetAllFields(Int32.Parse(selectData.SelectedType)), dataToPrint);
            tReport.SaveTemplate(ReportType.Measurement, null);
        }

        private bool IsParticleMeasurement(string strTemplate)
        {
            // Strips the template prefix to get the type ID. Example: "MeasureData.0" gives "0".
            string strType = strTemplate.Replace("MeasureData.", "");
            bool bIsParticle = MeasureTypes.IsParticleType(strType);

			return bIsParticle;
		}

        /// reverse order! usually, the first columns contains the time
        ///  in SmartIR the user is able to calculate the averages by himself and store them in the first column
        /// => we need to avoid this and provide the averages from the instrument
		private DataTable ReplaceTableWithCalculatedAveragesFromDevice(DataTable dataIn)
		{
			// Builds a one-row table with the same column names. Literal "\n" sequences in
			// captions become spaces. m_strViewIdentsObbera330 and m_strAveragesCalculated must
			// hold at least one entry per column, indexed by column position.
			DataTable dataReversed = new DataTable();

			// copy columns
			for (int i = 0; i < dataIn.Columns.Count; i++)
			{
				DataColumn columnIn = dataIn.Columns[i];
				dataReversed.Columns.Add(columnIn.ColumnName);
				dataReversed.Columns[i].Caption = columnIn.Caption.Replace("\\n", " ");
			}

			//add new row
			DataRow dataRow = dataReversed.NewRow();

			//copy caption row
			string strTime;
			// Scans upward from the last row for the first row whose first cell parses as a date.
			// Without such a row the scan stops at the first row, and an empty table leaves the
			// index at -1, so the time column gets a dash.
			int iRow = dataIn.Rows.Count;
			DateTime dateTime = new DateTime();
			do
			{
				iRow--;
				strTime = (iRow >= 0) ? dataIn.Rows[iRow][0].ToString() : String.Empty;
			}
			while (iRow > 0 && !DateTime.TryParse(strTime, out dateTime));
			// A column whose view ident parses as an unsigned integer gets its average. Other
			// columns get a dash, except column 0, which gets the time from the row found above.
			for (int i = 0; i < dataIn.Columns.Count; i++)
			{
				//try to interpret cell content as uint for index
				uint iIndex = 0;
				if (UInt32.TryParse(this.m_strViewIdentsObbera330[i], out iIndex) == true)
				{
					float fValue;
					// AllowDecimalPoint with the invariant culture accepts only unsigned plain
					// decimals such as "12.5". A sign, exponent or comma fails the parse, and the
					// raw text is copied instead.
					if (float.TryParse(this.m_strAveragesCalculated[i],
                                        System.Globalization.NumberStyles.AllowDecimalPoint,
                                        System.Globalization.CultureInfo.InvariantCulture,
                                        out fValue) == true)
					{
						//float to string conversion - but special handling for minimum particle values
						if (fValue < 0.005f && dataReversed.Columns[i].Caption.Contains("g/m³ PM"))
                        {
                            dataRow[i] = "< " + 0.005f.ToString(Localize.Format);
                        }
                        else
                        {
                            dataRow[i] = fValue.ToString(Localize.Format); //convert to localized string
                        }
                    }
                    else
					{
						dataRow[i] = this.m_strAveragesCalculated[i];	//just copy raw text
					}
				}
				else
				{
					if (i == 0 && iRow >= 0)	//time column
					{
						dataRow[i] = dataIn.Rows[iRow][i];	//just copy raw text
					}
					else	//everything else
					{
						dataRow[i] = "-";	//just a dash
					}
				}
			}
			dataReversed.Rows.Add(dataRow);

			return dataReversed;
		}

		private void CheckAndCreateAggregates(TReport report)
		{
			// Aggregate switches are stored per measurement type as "1" or "0". This code only
			// ever turns them on.
			Obbera.DB.Config dbConfig = new Obbera.DB.Config(m_database);

			//get aggregate config values
			bool bMean = (dbConfig.getValue("MeasureMean." + m_iType, "0") == "1");
			bool bMin = (dbConfig.getValue("MeasureMin." + m_iType, "0") == "1");
			bool bMax = (dbConfig.getValue("MeasureMax." + m_iType, "0") == "1");

			//store active aggregates to config
			bool bAdded = false;
			// Any report field that references an average, minimum or maximum enables that
			// aggregate, so the template finds the data it expects.
			foreach(TReportField field in report.ReportFields)
			{
				if (!bMean && field.Text.Contains("MeasurementChannel.Avg"))
				{
					//add mean
					dbConfig.setValue("MeasureMean." + m_iType, "1");
					bMean = true;
					bAdded = true;
				}
				if (!bMin && field.Text.Contains("MeasurementChannel.Min"))
				{
					//add min
					dbConfig.setValue("MeasureMin." + m_iType, "1");
					bMin = true;
					bAdded = true;
				}
				if (!bMax && field.Text.Contains("MeasurementChannel.Max"))
				{
					//add max
					dbConfig.setValue("MeasureMax." + m_iType, "1");
					bMax = true;
					bAdded = true;
				}
			}

			// The view is refilled and laid out only if something was newly enabled.
			if (bAdded)
			{
				//update data view with active aggregates
				FillResults();
				OnResize(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Check on update of report templates.
		/// </summary>
		/// <remarks>
		/// Will be performed once after each application start.
		/// </remarks>
		private void CheckForReportTemplateUpdates()
		{
			//check only once per application
			if (!m_templatesChecked)
			{
                // only for selected program types
                if (m_programType == Obbera.Base.ProgramType.SmartIR
                    || m_programType == Obbera.Base.ProgramType.Service)
				{
					// run template update
					Obbera.UI.Controls.TemplateUpdate templateUpdate = new Obbera.UI.Controls.TemplateUpdate(m_database.Directory);
					// After a successful run the flag is set. For other program types it stays
					// unset, and later calls check again but do nothing.
					templateUpdate.Run(Obbera.Instrument.MeasureTypes.TranslateNames(m_database, m_programType));

					m_templatesChecked = true;
				}
			}
		}

		private void ActualizeFields(object sender, EventArgs e)
		{
			if (m_entryInputFields == null)
				return;


			// Blocks nested calls while a run is in progress. The finally block clears the flag
			// even when an exception escapes.
			if (m_bActualizingFields)
				return;
				
			m_bActualizingFields = true;
			try
			{
				string strKey = "InputFields." + m_iType;

				Obbera.DB.Config dbConfig = new Obbera.DB.Config(m_database);
				string strDefinition = dbConfig.getValueLongMachine(strKey, string.Empty);

				if (strDefinition.Length > 0)
				{
					Obbera.Base.FormulaInterpreter formulaInterpreter= new Obbera.Base.FormulaInterpreter();

					FieldList fieldListOut = new FieldList();
					FieldList fieldListIn = new FieldList();

					// The definition is split on '$' into groups of four. In each group, the
					// second item is the output field name, the third the formula, and the fourth
					// the number of decimals. Trailing items that do not fill a whole group are
					// ignored. Example: nine items give two groups.
					string[] strElements = strDefinition.Split('$');

					int iElement;
					for (iElement = 0; iElement < (strElements.Length / 4); iElement++)
					{
						float fValue = 0;
						// Groups with an empty formula are skipped. A formula that fails to
						// evaluate adds no output field.
						if (strElements[4 * iElement + 2].Length > 0)
						{
							fieldListIn.Clear();
							// Formula variables are the summary fields followed by the current
							// input values. The list is rebuilt for each group.
							for (int iField = 0; iField < m_fieldsSummary.Count; iField++)
							{
								fieldListIn.AddField(m_fieldsSummary.GetFieldName(iField), m_fieldsSummary.GetField(iField));
							}

                            // provide inputs as variables for the formula
                            if (m_entryInputFields != null)
                            {
                                m_entryInputFields.Read(fieldListIn);
                            }

							formulaInterpreter.Variables = fieldListIn;
							if (formulaInterpreter.Evaluate(strElements[4 * iElement + 2], ref fValue))
							{
								// The decimal count becomes a fixed-point format in the current
								// culture. Example: "2" gives "F2", so 3.14159 becomes "3.14".
								fieldListOut.AddField(strElements[4 * iElement + 1],
									fValue.ToString("F" + strElements[4 * iElement + 3], NumberFormatInfo.CurrentInfo));
							}
						}
					}

                    // fill results
                    if (m_entryInputFields != null)
                    {
                        m_entryInputFields.Fill(fieldListOut);
                    }

					//recalculate "calculated" aggregates: append custom columns
					AddAditionalColumns();

					//update view
					try
					{
						// The data set is rebound before ranges and results are reapplied. Errors
						// here are shown in a message box instead of stopping the update.
						m_listData.DataSet = m_dataSet;
						if (m_iRanges != null)
							m_listData.SetRanges(m_iRanges);

						FillResults();
					}
					catch (Exception ex)
					{
                        MessageBox.Show(ex.Message);
					}
				}
			}
			finally
			{
				m_bActualizingFields = false;
			}

			return;
		}

        private string GetIncorrectValueString()
		{
            // Fixed placeholder text for a value that cannot be shown.
            return "---";
		}

	}
}
