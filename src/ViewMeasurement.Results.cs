/*
 * Builds summary statistics for the measurement table. ComputeResults reads a block of rows from
 * m_dataTable, parses each cell's text and appends labelled Min, Max, Mean and StdDev rows to a
 * target table; range passes also feed the shared m_fRanges* arrays and the m_iPrecision array.
 * GetSummaryFields resets that shared state, runs one whole-table pass and up to three range
 * passes, adds overall rows and flattens every cell into m_fieldsSummary. OnRangesChanged reloads
 * the ranges, saves them to the database and rebuilds the summary, so m_iPrecision must be
 * allocated before any ComputeResults call.
 */
using System;
using System.Windows.Forms;
using System.Resources;
using System.Data;
using Obbera.Base;
using Obbera.DB;
using Obbera.UI;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win;
using Obbera.UI.Controls;
using TDataSet = System.Data.DataSet;
using TDataRow = System.Data.DataRow;
using Obbera.Instrument;


namespace Obbera.Modul.Measurement
{
	/// <summary>
	/// Measurement view
	/// </summary>

	public partial class ViewMeasurement : Obbera.Modul.Interface
	{
		#region Methoden
		/// <summary>
		/// Reads rows iStart to iStart+iRows-1 of m_dataTable and appends result rows to dataTable,
		/// which must share m_dataTable's column layout. Column 0 holds the row label and is never
		/// parsed. iRange 0 means the whole table; 1 to 3 name a range. bLocalNames picks localized
		/// labels over fixed keys such as "Min" or "MinRange2".
		/// </summary>
		private void ComputeResults(DataTable dataTable, int iStart, int iRows, int iRange, bool bMin, bool bMax, bool bMean, bool bStdDev, bool bLocalNames)
		{
			// With no statistic requested, no rows are added and no range accumulators change.
			if (!bMin && !bMax && !bMean && !bStdDev)
				return;

			int						iCols = m_dataTable.Columns.Count;

			float[]					fMins = new float[iCols];
			float[]					fMaxs = new float[iCols];
			float[]					fMeans = new float[iCols];
			double[]				fStdDevs = new double[iCols];
			int[]					iCounts = new int[iCols];
			int[]					iStdDevCounts = new int[iCols];

			int						i;
			for (i = 0; i < iCols; i ++)
			{
				// These sentinels mark columns with no parsed value, which are later written as
				// "-".
				fMins[i] = float.MaxValue;
				fMaxs[i] = float.MinValue;
				fMeans[i] = 0.0f;
				fStdDevs[i] = 0.0;
				iCounts[i] = 0;
				iStdDevCounts[i] = 0;
			}

			// Convert.ToSingle also parses with the current culture, so this separator matches the
			// parsed text when counting decimals.
			string					strDecimalSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

			int						j;
			DataRow					row;
			int						iColumn;
			string					strValue;
			float					fValue;
			int						iIndex;

			// minimum, maximum and mean value
			for (j = 0; j < iRows; j ++)
			{
				row = m_dataTable.Rows[iStart + j];
				for (iColumn = 1; iColumn < iCols; iColumn ++)
				{
					try
					{
						// A non-string cell yields null, so StartsWith throws; the empty catch
						// then skips that cell, as it does for text that fails to parse.
						strValue = row[iColumn] as string;
						if (strValue.StartsWith("*"))
							strValue = strValue.Substring(1);
						#region NAN Zeichen ueberlesen
                        // "-" marks a missing value and is neither counted nor parsed.
                        if (strValue != "-")
                        {
                        #endregion
                            fValue = Convert.ToSingle(strValue);
                            if (fValue < fMins[iColumn])
                                fMins[iColumn] = fValue;
                            if (fValue > fMaxs[iColumn])
                                fMaxs[iColumn] = fValue;
                            fMeans[iColumn] += fValue;
                            iCounts[iColumn] ++;

                            // The number of digits after the separator overwrites m_iPrecision, so
                            // the last parsed value in a column sets its display precision for
                            // this pass and for later passes.
                            iIndex = strValue.IndexOf(strDecimalSeparator);
                            if (iIndex >= 0)
                            {
                                // For example, "12,345" with a "," separator gives 6 - 2 - 1 = 3
                                // decimals.
                                m_iPrecision[iColumn] = strValue.Length - iIndex - 1;
                            }
                        #region NAN Zeichen ueberlesen
                        }
                        #endregion
					}
					catch
					{
					}
				}
			}

			// computation of standard deviation
			if (bStdDev)
			{
				for (j = 0; j < iRows; j ++)
				{
					row = m_dataTable.Rows[iStart + j];
					for (iColumn = 1; iColumn < iCols; iColumn ++)
					{
						// Columns without counted values are skipped, which keeps the division
						// below away from a zero count.
						if (iCounts[iColumn] != 0)
						{
							try
							{
								strValue = row[iColumn] as string;
								if (strValue.StartsWith("*"))
									strValue = strValue.Substring(1);
								#region NAN Zeichen ueberlesen
                                if (strValue != "-")
                                {
                                #endregion
                                    fValue = Convert.ToSingle(strValue);
                                    // At this point fMeans still holds the sum, so sum / count is
                                    // the mean, and each squared deviation from it is added up.
                                    fStdDevs[iColumn] += (float)Math.Pow(fValue - fMeans[iColumn] / iCounts[iColumn], 2);
                                    iStdDevCounts[iColumn] ++;
                                #region NAN Zeichen ueberlesen
                                }
                                #endregion
							}
							catch
							{
							}
						}
					}
				}
			}

			// data row for minimum result
			DataRow					dr;
			int						ii;
			if (bMin)
			{
				dr = dataTable.NewRow();
				// The range label's "#" placeholder is replaced by the range number, e.g. 2.
				if (iRange == 0)
					dr[0] = bLocalNames ? Localize.GetText(m_rm, "Label.MinTotal.Text") : "Min";
				else
					dr[0] = bLocalNames ? Localize.GetText(m_rm, "Check.Min.Text") + " " + Localize.GetText(m_rm, "Label.Range.Text").Replace("#", iRange.ToString()) : "MinRange" + iRange.ToString();

				for (ii = 1; ii < iCols; ii ++)
				{
					if (fMins[ii] == float.MaxValue)
						dr[ii] = "-";
					else
					{
						// The format string is "F" plus the precision; precision 2 gives "F2", so
						// 3.14159 becomes "3.14".
						dr[ii] = fMins[ii].ToString("F" + m_iPrecision[ii].ToString());

						// Only range passes fold into m_fRangesMin, which later gives the
						// MinOverall row.
						if ((iRange > 0) && (fMins[ii] < m_fRangesMin[ii]))
								m_fRangesMin[ii] = fMins[ii];
					}
				}

				dataTable.Rows.Add(dr);
			}

			// data row for maximum result
			int						jj;
			if (bMax)
			{
				dr = dataTable.NewRow();
				if (iRange == 0)
					dr[0] = bLocalNames ? Localize.GetText(m_rm, "Label.MaxTotal.Text") : "Max";
				else
					dr[0] = bLocalNames ? Localize.GetText(m_rm, "Check.Max.Text") + " " + Localize.GetText(m_rm, "Label.Range.Text").Replace("#", iRange.ToString()) : "MaxRange" + iRange.ToString();

				for (jj = 1; jj < iCols; jj ++)
				{
					if (fMaxs[jj] == float.MinValue)
						dr[jj] = "-";
					else
					{
						dr[jj] = fMaxs[jj].ToString("F" + m_iPrecision[jj].ToString());

						if ((iRange > 0) && (fMaxs[jj] > m_fRangesMax[jj]))
								m_fRangesMax[jj] = fMaxs[jj];
					}
				}

				dataTable.Rows.Add(dr);
			}

			// data row for mean value result
			int						jjj;
			if (bMean)
			{
				dr = dataTable.NewRow();
				if (iRange == 0)
					dr[0] = bLocalNames ? Localize.GetText(m_rm, "Label.MeanTotal.Text") : "Mean";
				else
					dr[0] = bLocalNames ? Localize.GetText(m_rm, "Check.Mean.Text") + " " + Localize.GetText(m_rm, "Label.Range.Text").Replace("#", iRange.ToString()) : "MeanRange" + iRange.ToString();

				for (jjj = 1; jjj < iCols; jjj ++)
				{
					if (iCounts[jjj] > 0)
					{
						// The mean shows one extra decimal: precision 2 gives "F3".
						dr[jjj] = (fMeans[jjj] / iCounts[jjj]).ToString("F" + (m_iPrecision[jjj] + 1).ToString());

						if (iRange > 0)
						{
							// Range means are summed and counted, so MeanOverall is an unweighted
							// mean of range means. Means of 2 and 4 give 3, whatever the rows per
							// range.
							m_fRangesMean[jjj] += fMeans[jjj] / iCounts[jjj];
							m_iRangesCount[jjj] ++;
						}
					}
					else
					{
						dr[jjj] = "-";
					}
				}

				dataTable.Rows.Add(dr);
			}

			// data row for standard deviation result
			int						jjjj;
			if (bStdDev)
			{
				dr = dataTable.NewRow();
				if (iRange == 0)
					dr[0] = bLocalNames ? Localize.GetText(m_rm, "Label.StdDevTotal.Text") : "StdDev";
				else
					dr[0] = bLocalNames ? Localize.GetText(m_rm, "Check.StdDev.Text") + " " + Localize.GetText(m_rm, "Label.Range.Text").Replace("#", iRange.ToString()) : "StdDevRange" + iRange.ToString();

				for (jjjj = 1; jjjj < iCols; jjjj ++)
				{
					if (iCounts[jjjj] > 0)
					{
						// This is the population deviation sqrt(sum / n). Values 1 and 3 have mean
						// 2 and squares 1 + 1 = 2, so sqrt(2 / 2) = 1.
						dr[jjjj] = (Math.Sqrt(fStdDevs[jjjj] / iStdDevCounts[jjjj])).ToString("F" + m_iPrecision[jjjj].ToString());

						if (iRange > 0)
						{
							m_fRangesStdDev[jjjj] += (float)Math.Sqrt(fStdDevs[jjjj] / iStdDevCounts[jjjj]);
						}
					}
					else
					{
						dr[jjjj] = "-";
					}
				}

				dataTable.Rows.Add(dr);
			}
		}

		private void OnRangesChanged(object sender, EventArgs e)
		{
			// The ranges come from the data list, which supplies the layout read in
			// GetSummaryFields.
			m_iRanges = m_listData.GetRanges();
			FillResults();

			Obbera.DB.Measurement	measurement = new Obbera.DB.Measurement(m_database);
			string					strRanges = string.Empty;
			int						i;
			// The ranges are joined with "$": {0,10,10,5,0,0} becomes "0$10$10$5$0$0".
			for (i = 0; i < m_iRanges.Length; i ++)
			{
				if (i > 0)
					strRanges += "$";
				strRanges += m_iRanges[i].ToString();
			}
			measurement.UpdateRanges(m_strActualMeasurementID, strRanges);

			// The summary is rebuilt from the new ranges before ActualizeFields and the resize use
			// it.
			GetSummaryFields();

			ActualizeFields(this, EventArgs.Empty);

			OnResize(this, EventArgs.Empty);
		}

		/// <summary>
		/// Rebuilds m_fieldsSummary from scratch, with one field per result cell.
		/// </summary>
		private void GetSummaryFields()
		{
			m_fieldsSummary.Clear();

			// Clone copies the columns, so the result rows share column indices and captions with
			// m_dataTable.
			DataTable				dataTable = m_dataTable.Clone();
			dataTable.Rows.Clear();

			int						iCols = m_dataTable.Columns.Count;

			// New arrays each call keep earlier range results from leaking into the overall rows.
			// Precision is then relearned from the values.
			m_fRangesMin = new float[iCols];
			m_fRangesMax = new float[iCols];
			m_fRangesMean = new float[iCols];
			m_fRangesStdDev = new float[iCols];
			m_iRangesCount = new int[iCols];
			m_iPrecision = new int[iCols];
			int						i;
			for (i = 0; i < iCols; i ++)
			{
				m_fRangesMin[i] = float.MaxValue;
				m_fRangesMax[i] = float.MinValue;
				m_fRangesMean[i] = 0.0f;
				m_iRangesCount[i] = 0;
				m_iPrecision[i] = 0;
			}

			// The whole-table pass uses iRange 0, so it fills m_iPrecision but not the range
			// accumulators.
			ComputeResults(dataTable, 0, m_dataTable.Rows.Count, 0, true, true, true, true, false);

			if (m_iRanges != null)
			{
				int						j;
				// m_iRanges is read as three (start, count) pairs at 2j and 2j+1, so it needs at
				// least six entries. A count of 0 leaves that range out.
				for (j = 0; j < 3; j ++)
				{
					if (m_iRanges[2 * j + 1] > 0)
						ComputeResults(dataTable, m_iRanges[2 * j], m_iRanges[2 * j + 1], j + 1, true, true, true, true, false);
				}

				DataRow					dr;
				int						k;
				dr = dataTable.NewRow();
				// The overall rows use fixed labels and are added even when no range had rows; in
				// that case every cell is "-".
				dr[0] = "MinOverall";
				for (k = 1; k < iCols; k ++)
				{
					if (m_fRangesMin[k] == float.MaxValue)
						dr[k] = "-";
					else
						dr[k] = m_fRangesMin[k].ToString("F" + m_iPrecision[k].ToString());
				}
				dataTable.Rows.Add(dr);

				dr = dataTable.NewRow();
				dr[0] = "MaxOverall";
				int						kk;
				for (kk = 1; kk < iCols; kk ++)
				{
					if (m_fRangesMax[kk] == float.MinValue)
						dr[kk] = "-";
					else
						dr[kk] = m_fRangesMax[kk].ToString("F" + m_iPrecision[kk].ToString());
				}
				dataTable.Rows.Add(dr);

				dr = dataTable.NewRow();
				dr[0] = "MeanOverall";
				int						kkk;
				for (kkk = 1; kkk < iCols; kkk ++)
				{
					if (m_iRangesCount[kkk] > 0)
						dr[kkk] = (m_fRangesMean[kkk] / m_iRangesCount[kkk]).ToString("F" + (m_iPrecision[kkk] + 1).ToString());
					else
						dr[kkk] = "-";
				}
				dataTable.Rows.Add(dr);
			}

			int						l;
			DataRow					row;
			int						m;
			string					strName;
			string					strValue;
			for (l = 0; l < dataTable.Rows.Count; l ++)
			{
				row = dataTable.Rows[l];
				for (m = 1; m < dataTable.Columns.Count; m ++)
				{
					// A row labelled Min and a column captioned T1 give the field name "Min[T1]".
					// The value is the formatted cell text.
					strName = (row[0] as string) + "[" + dataTable.Columns[m].Caption + "]";
					strValue = row[m] as string;
					m_fieldsSummary.AddField(strName, strValue);
				}
			}
		}

		private void OnSelectedTabChanged(object sender, Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventArgs e)
		{
			// This only acts when the Table tab is selected; the BeginUpdate/EndUpdate pair
			// brackets the changes below.
			if (e.Tab == m_tabControlData.Tabs["Table"])
			{
				m_listData.BeginUpdate();
				m_listResults.BeginUpdate();

				// The first item is selected when nothing is selected, so the list has a current
				// row on focus.
				if (m_listData.SelectedItems.Count == 0)
				{
					if (m_listData.Items.Count > 0)
						m_listData.Items[0].Selected = true;
				}
				m_listData.Select();

				if (m_bSetWidth)
				{
					int						i;
					for (i = 0; i < m_listData.Columns.Count; i ++)
						m_listData.Columns[i].Width = -2;
					int						j;
					for (j = 0; j < m_listData.Columns.Count; j ++)
					{
						try
						{
							// A results list with fewer columns throws here, and the catch skips
							// that column.
							m_listResults.Columns[j].Width = m_listData.Columns[j].Width;
						}
						catch
						{
						}
					}
				}
				// The flag is cleared after the first pass, so widths are set only once until
				// m_bSetWidth is set again.
				m_bSetWidth = false;

				m_listResults.EndUpdate();
				m_listData.EndUpdate();
			}
		}

		private void OnDataEntryChanged(object sender, EventArgs e)
		{
			int						i;
			// Every entry in m_arrayTabPages must be a TabPageView, otherwise the cast throws.
			for (i = 0; i < m_arrayTabPages.Count; i ++)
			{
				TabPageView			view = (TabPageView)m_arrayTabPages[i];
				view.DataChanged();
			}
		}
		#endregion
	}
}
