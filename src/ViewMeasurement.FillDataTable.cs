/*
 * Reads a measurement protocol given as XML text and turns it into the view's state: a table of
 * measurement rows with one column per channel, column captions, a per-channel precision map and a
 * long list of scalar fields used elsewhere in the view. The method first resets a long list of
 * fields to marker values such as MinValue, -1 or empty. It then streams the XML forward,
 * remembering the latest text node and acting only when an element closes. Counters hold the exact
 * names of the next expected M, Ch and ChannelInfo elements, so measurements, channel values and
 * channel descriptions must appear in ascending order. Any exception stops the parse and shows an
 * error instead of throwing.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Globalization;
using System.Resources;
using System.Windows.Forms;
using System.Data;

using Infragistics.Win;
using Infragistics.Win.UltraWinTabControl;



using Obbera.Base;
using Obbera.UI;
using Obbera.DB;
using Obbera.Report;

namespace Obbera.Modul.Measurement
{
	/// <summary>
	/// Class for view
	/// </summary>
    public partial class ViewMeasurement : Interface
	{	

        /// <summary>
        /// Fills m_dataTable, m_dataResults, m_fieldPrecision and the protocol fields from
        /// strProtocol in one forward pass. strProtocol must not be null, because the StringReader
        /// built below throws ArgumentNullException for null and that constructor runs outside the
        /// try. On any parse failure the method returns after showing an error and leaves the
        /// tables and fields as far as they got. Nothing is rolled back.
        /// </summary>
        private void FillDataTable(string strProtocol)
        {
            // The channel list is updated from the same protocol text and from a DB.Config built
            // on m_database, before any view state is reset.
            Instrument.AvailableChannels availableChannels = new Instrument.AvailableChannels();
            availableChannels.Update(strProtocol, new DB.Config(m_database));

            // Clearing the precision map and creating new tables makes each call start from
            // nothing. Columns, rows and precisions from a previously shown protocol therefore
            // cannot mix with this one.
            m_fieldPrecision.Clear();        
            m_dataTable = new DataTable();
            m_dataResults = new DataTable();
            

            // Column 0 of each table is a fixed label column. Channel columns are appended after
            // it once Channels closes, so channel n lives at column index n, which is why j and k
            // below start at 1.
            m_dataTable.Columns.Add(m_rm.GetString("Column.DateTime.Text"), typeof(string));
            // Only columns are added to m_dataResults in this method. It receives the same channel
            // columns and captions as m_dataTable, but no rows here.
            m_dataResults.Columns.Add(m_rm.GetString("Column.Result.Text"), typeof(string));

            // i numbers the measurement whose element name is expected next. It grows only when
            // that measurement element closes.
            int               i = 1;
            // j is the column index in the current row for the next channel value. It restarts at
            // 1 for every new measurement.
            int               j = 1;
            // k is the 1-based index of the ChannelInfo element currently open. It selects the
            // column whose caption is set and the slot used for Unit, ViewIdentObbera330,
            // AverageCalculated and Precision.
            int               k = 1;
            // Set when an element opens with the attribute Diluted="1". The next channel value
            // stored is then marked with a leading asterisk.
            bool              diluted = false;
            // s holds the text of the most recent text node. End-tag branches read it, and some of
            // them clear it afterwards.
            String            s = String.Empty;
            // m, c and d are the exact element names the parser waits for. Because they are
            // compared for equality, M2 is recognised only after M1 has closed, and likewise for
            // Ch and ChannelInfo.
            String            m = "M1";
            // c stays empty until the first M element opens, and an end tag never has an empty
            // name. Channel values are therefore not taken before a measurement has started.
            String            c = String.Empty;
            // Starts at ChannelInfo1 and moves on to ChannelInfo2, ChannelInfo3 and so on each
            // time the expected element closes.
            String            d = "ChannelInfo1";
            // unit and cName collect the Unit and Name of the current ChannelInfo. They are
            // combined into a caption only when that element closes, so their order inside it does
            // not matter.
            String            unit = String.Empty;            
            String            cName = String.Empty;
            // The row of the open measurement. It is null until the first M element opens, so a
            // Time or channel end tag before that throws and ends parsing in the catch.
            DataRow           row = null;

            
            // The assignments below set each field to a marker that means it was not in this
            // protocol: MinValue for numbers, dates and TimeSpans, empty for strings, and -1 or a
            // none/Undefined member for flags and enums. Without them, a field missing from this
            // protocol would keep the value from the protocol shown before.
            m_strInstrument           = String.Empty;
            m_strSerialNumber         = String.Empty; 
            m_iRequiredPeriod         = int.MinValue;
            m_iVisualInspection       = Instrument.VisualInspection.none;
            m_iServiceability         = Instrument.Serviceability.none;            
            m_iGasType                = int.MinValue;
            m_fCheckPressure          = float.MinValue;
            m_strCheckPressureUnit    = String.Empty;
            m_iPipelineType           = Instrument.PipelineType.Undefined;
            m_iPipelineVolume         = int.MinValue;
            m_fPipelineVolumeLit      = float.MinValue;
            m_iStabilizationTime      = int.MinValue;
            m_requiredPeriod          = TimeSpan.MinValue;
            m_iStabilizationTimeRequired     = int.MinValue;
            m_iMeasureTime            = int.MinValue;
            m_fAbsolutePressure       = float.MinValue;
            m_fReferencePressure      = float.MinValue;
            m_fVolume                 = float.MinValue;
            m_dateStartStab           = DateTime.MinValue;
            m_dateStartMeas           = DateTime.MinValue;
            m_dateStopMeas            = DateTime.MinValue;
            m_strPressurePrecision    = String.Empty;
            m_strPressureUnit         = String.Empty;
            m_strPressureTestUnit     = String.Empty;
            m_strAbsolutePressureUnit = String.Empty;
            m_fPressure1              = float.MinValue;
            m_fPressure2              = float.MinValue;
            m_fPressureDiff           = float.MinValue;
            m_fTolerance              = float.MinValue;
            m_fLeakageRate            = float.MinValue;
            m_fWorkingPressure        = float.MinValue;
            m_fTemperatureChange      = float.MinValue;
            m_fCO2max                 = float.MinValue;
            m_fO2Ref                  = float.MinValue;
            m_fHCT                    = float.MinValue;
            m_strHCTUnit              = String.Empty;
            m_iOilDerivate            = int.MinValue;
            m_iUserFuel               = int.MinValue;
            m_iFuelIsGas              = int.MinValue;
            m_fSmokeNumber1           = float.MinValue;
            m_fSmokeNumber2           = float.MinValue;
            m_fSmokeNumber3           = float.MinValue;
            m_fSmokeNumberMean        = float.MinValue;
            m_strSmokePumpNr          = String.Empty;
            m_strRefrigerant          = String.Empty;
            m_strFuel                 = String.Empty;
            m_fAltitude               = float.MinValue;
            // Here -1, not int.MinValue, is the absent marker. The same holds for the compression
            // connector count, TestPassed and the attestation flags further down.
            m_iPressureMode           = -1;    
            m_iCOLessThan             = int.MinValue;   
            m_iLegalRegulation        = int.MinValue;   
            m_iIsolation              = int.MinValue;   
            m_iController             = int.MinValue;   
            m_iCirculationOfAir       = int.MinValue;   
            m_fFuelHumidity           = float.MinValue;
            m_fNominalPower           = float.MinValue;
            m_strLoadRange            = String.Empty;
            m_fParticleRaw            = float.MinValue;
            m_strSerialNumberProbe    = String.Empty;
            m_strSerialNumberBox      = String.Empty;
            m_strFirmwareVersionProbe = String.Empty;
            m_strFirmwareVersionBox   = String.Empty;
            m_dateLastServiceProbe    = DateTime.MinValue;
            m_dateLastServiceBox      = DateTime.MinValue;
            m_fCOUncertainty95        = float.MinValue;
            m_fMassUncertainty95      = float.MinValue;
            m_fMassUncertainty75      = float.MinValue;
            m_fqAUncertainty          = float.MinValue;
            m_strFirmwareVersion      = String.Empty;
            m_strSystemType           = String.Empty;
            m_fAmbientTemperature     = float.MinValue;
            m_strAmbientTemperatureUnit = String.Empty;
            m_fAmbientHumidity        = float.MinValue;
            m_fParticleLimit          = float.MinValue;
            // m_duration is set again only by the Duration element below; otherwise it stays
            // TimeSpan.MinValue.
            m_duration                = TimeSpan.MinValue;
            m_strPipelineMaterial     = String.Empty;
            m_strPipelineNominalDiameter = String.Empty;
            m_iPipelineCompressionConnectors = -1;

            m_strTestMedium           = String.Empty;
            m_strTesterName           = String.Empty;
            m_strIdentification       = String.Empty;
            // TestPassed starts at -1. Any integer parsed from the protocol replaces it.
            m_iTestPassed             = -1;       
            m_strTestType             = String.Empty;
            m_strConnectionToPipeline = String.Empty;
            
            m_fPressureDiffAllowed = float.MinValue;
            m_strTelltaleCount = String.Empty;
            m_strTelltaleNumber = String.Empty;          

            m_fLeakageRateUncorrected = float.MinValue;

            m_strReferenceGas = String.Empty;

            m_strBoilerBrand = String.Empty;
            m_strBoilerModel = String.Empty;
            m_strBurnerBrand = String.Empty;
            m_strBurnerModel = String.Empty;
            m_strInjectorType = String.Empty;
            m_strSerialNumberBoiler = String.Empty;
            m_strBoilerModelType = String.Empty;
            m_strSmokeOutletType = String.Empty;
            m_strBoilerType = String.Empty;
            m_strNoxEmissionClass = String.Empty;
            m_strNoxEmissionClassGasOther = String.Empty;

            m_dateBoilerInitiation = DateTime.MinValue;
            m_dateBurnerInitiation = DateTime.MinValue;
            m_dateLastServiceHeatingSystem = DateTime.MinValue;
            m_dateLastVisitChimneySweeper = DateTime.MinValue;

            m_fActualPower = float.MinValue;
            m_fReferencePower = float.MinValue;
            m_fPressureInjection = float.MinValue;
            m_fCOAmb = float.MinValue;
            m_fDraft = float.MinValue;

            m_strC3H8 = String.Empty;

            m_strParticleText = String.Empty;

            // Each attestation flag starts at -1 and is overwritten by its matching end tag below.
            // -1 remains only when the protocol lacks that element or itself states -1.
            m_iAttestationVentilationOK = -1;
            m_iAttestationBoilerCleaned = -1;
            m_iAttestationChimneyIsolationOK = -1;
            m_iAttestationHotWaterSettingOK = -1;
            m_iAttestationTempAndTimeOK = -1;
            m_iAttestationHeaterUseThermostates = -1;
            m_iAttestationHouseIsolationChecked = -1;
            m_iAttestationHeatingIsolationChecked = -1;
            m_iAttestationCentralControlActive = -1;
            m_iAttestationControlTerminalUsed = -1;
            m_iAttestationRoomThermostatesUsed = -1;
            m_iAttestationRoomTemperatureEqual = -1;
            m_iAttestationTubesClean = -1;
            m_iAttestationSystemWellDimensioned = -1;
            m_iAttestationTipCondensingBoiler = -1;
            m_iAttestationTipBlueFlameBurner = -1;
            m_iAttestationTipHeatPump = -1;
            m_iAttestationTipSolarThermalEnergy = -1;
            m_iAttestationTipBiomassIntegration = -1;
            m_iAttestationPilotLightOk = -1;
            m_iAttestationExtraktorOk = -1;
            m_iAttestationConnectingPipeOk = -1;
            m_iAttestationSafetyCheck = -1;
            m_iAttestationFlowOk = -1;
            m_iAttestationExhaustSystemCleaned = -1;
            m_iAttestationBurnerCleaned = -1;
            m_iAttestationFiltersCleaned = -1;
            m_iAttestationHeatingCleaned = -1;
            m_iAttestationPumpChecked = -1;
            m_iAttestationGrateCleaned = -1;
            m_iAttestationCompleteSystemChecked = -1;
            m_iAttestationRegulationChecked = -1;
            m_iAttestationConnectionDistractionChecked = -1;
            m_iAttestationSealingOk = -1;
            m_iAttestationVentilationCleaned = -1;
            m_iAttestationSupplySystemOk = -1;
            m_iAttestationAshesCompletelyRemoved = -1;
        
            // AT, CO, NOX, CO2meas and O2meas each come as a triple of value, unit and precision
            // elements. All three are reset together, so a protocol lacking one element cannot
            // pair a new value with a unit left over from an earlier call.
            m_fAT = float.MinValue;
            m_strUnitAT = String.Empty;
            m_strPrecisionAT = String.Empty;
            m_fCO = float.MinValue;
            m_strUnitCO = String.Empty;
            m_strPrecisionCO = String.Empty;
            m_fNOX = float.MinValue;
            m_strUnitNOX = String.Empty;
            m_strPrecisionNOX = String.Empty;
            m_strCOAmbResult = String.Empty;
            m_fCO2meas = float.MinValue;
            m_strUnitCO2meas = String.Empty;
            m_strPrecisionCO2meas = String.Empty;
            m_fO2meas = float.MinValue;
            m_strUnitO2meas = String.Empty;
            m_strPrecisionO2meas = String.Empty;

            // This runs before parsing. Unit, ViewIdentObbera330 and AverageCalculated are later
            // written by channel index into m_strUnitsObbera330, m_strViewIdentsObbera330 and
            // m_strAveragesCalculated.
            this.Fill330ArraysWithEmptyValues();
            
            // Created before the try so that both the catch and the success path can close it. Its
            // constructor throws ArgumentNullException for a null protocol, and that exception is
            // not caught here.
            StringReader stringreader = new StringReader(strProtocol);
            
            try
            {
                // XmlTextReader reads forward only and no DOM is built. All context between nodes
                // is therefore held in the local counters, the diluted flag and s.
                XmlTextReader reader = new XmlTextReader(stringreader);
                // With no resolver set, external DTDs or entities referenced in the protocol are
                // not loaded.
                reader.XmlResolver = null;

                // Each Read moves to the next node, and the loop ends at the end of the input.
                // Malformed XML makes Read throw an XmlException, which lands in the catch below.
                while (reader.Read())
                {
                    // Scratch variables for the Ch and Time branches. They are declared anew for
                    // every node and carry nothing between iterations.
                    DateTime dt;
                    int      decimals;
                    decimal  decNo;

                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            // The flag is cleared on every element start, so it reflects only the
                            // element opened last. If a Ch element contained a child element, the
                            // child's start would clear the flag before the Ch closes.
                            diluted = false;
                            // Attributes are scanned by index. Any Diluted value other than "1",
                            // or any other attribute, leaves the flag false.
                            if (reader.HasAttributes)
                            {
                                for (int ndx = 0; ndx < reader.AttributeCount; ndx++)
                                {
                                    reader.MoveToAttribute(ndx);
                                    if (reader.Name == "Diluted" && reader.Value == "1")
                                    {
                                        diluted = true;
                                    }
                                }
                                // MoveToElement returns the reader from the last attribute visited
                                // to the element itself. Without it, reader.Name below would be an
                                // attribute name and the M test would fail.
                                reader.MoveToElement();
                            }


                            
                            // Only the expected measurement name opens a row. j and c restart so
                            // that its first value goes to column 1 and is expected under Ch1. The
                            // row is created detached and added to the table only when the same
                            // element closes.
                            if (reader.Name.Equals(m))
                            {
                                row = m_dataTable.NewRow();
                                j = 1;
                                c = "Ch1";
                            }
                            break;

                        case XmlNodeType.Text: 
                            // Whitespace between tags arrives as a different node type and matches
                            // no case, so it does not overwrite s. If a comment splits an
                            // element's text into two text nodes, s keeps only the last piece.
                            s = reader.Value;
                            break;

                        // CDATA sections are skipped. A value wrapped in CDATA never reaches s,
                        // and the following end tag sees whatever s held before.
                        case XmlNodeType.CDATA:
                            break;
                                                                    
                        case XmlNodeType.EndElement:
                            // Names are compared with String.Equals, which is ordinal and
                            // case-sensitive. For a count of 3, Channels appends Channel 1 to
                            // Channel 3 to both tables, giving column indexes 0 to 3. It must
                            // close before any channel value or ChannelInfo end tag, since those
                            // index columns that exist only after this.
                            if (reader.Name.Equals("Channels"))
                            {
                                // Convert.ToInt32 parses with the current culture and throws
                                // FormatException on empty or non-numeric text, which ends the
                                // parse. A count of 0 or less adds no columns.
                                int iChannels = Convert.ToInt32(s);

                                for (int t = 0; t < iChannels; t++)
                                {
                                    m_dataTable.Columns.Add("Channel " + (t + 1).ToString(), typeof(string));
									m_dataResults.Columns.Add("Channel " + (t + 1).ToString(), typeof(string));
                                }                                
                            }
                            else if (reader.Name.Equals(m))
                            {
                                // The row becomes part of the table only at this point. i then
                                // advances, so after M1 closes the parser waits for M2. A
                                // measurement element that never closes leaves its row out of the
                                // table.
                                m_dataTable.Rows.Add(row);
                                i++;
                                m = "M" + i.ToString();
                            }
                            else if (reader.Name.Equals(c))
                            {
                                // A channel value is tried first as a date, then as a decimal, and
                                // is otherwise kept as text. Its slot is column j, chosen by order
                                // of appearance: Ch1 fills column 1 and c becomes Ch2. If Ch2 is
                                // missing, a later Ch3 never matches and the rest of that row
                                // stays empty.
                                bool parsed = false;
                                // A colon after the first character selects the date attempt. The
                                // text is parsed with invariant rules and rewritten in the current
                                // culture's general "G" pattern, that is short date plus long
                                // time.
                                int f = s.IndexOf(":");
                                if (f > 0)
                                {
                                    try
                                    {
                                        dt = DateTime.Parse(s, DateTimeFormatInfo.InvariantInfo);
                                        // A value accepted as a date is stored without the
                                        // asterisk, even when its element carried Diluted="1".
                                        row[j] = dt.ToString("G", DateTimeFormatInfo.CurrentInfo);
                                        parsed = true;
                                    }
                                    catch
                                    {
                                    }
                                }
                                // A failed date parse is swallowed and parsed stays false. Text
                                // such as "12:5x" therefore moves on to the decimal attempt.
                                if (!parsed)
                                {
                                    // A dot after the first character marks a decimal number, and
                                    // the digits after the dot fix the shown precision. For
                                    // "12.340", f is 2 and decimals is 6 - 2 - 1 = 3, so the value
                                    // is formatted "N3" and keeps its trailing zero. A leading dot
                                    // (f = 0) skips this path, and the text is stored as it is.
                                    f = s.IndexOf(".");
                                    if (f > 0)
                                    {
                                        try
                                        {
                                            decimals = s.Length - f - 1;
                                            // Invariant parsing always takes the dot as the
                                            // decimal separator. The "N" format then uses the
                                            // current culture and adds group separators, so
                                            // "1234.50" shows as "1,234.50" in English cultures
                                            // and "1.234,50" in German ones.
                                            decNo = Decimal.Parse(s, NumberFormatInfo.InvariantInfo);
                                            if (diluted == true)
                                            {
                                                // A diluted value gets an asterisk in front of the
                                                // formatted number.
                                                row[j] = "*" + decNo.ToString("N" + decimals.ToString(), NumberFormatInfo.CurrentInfo);
                                            }
                                            else
                                            {
                                                row[j] = decNo.ToString("N" + decimals.ToString(), NumberFormatInfo.CurrentInfo);
                                            }
                                        }
                                        catch
                                        {
                                            // Text that has a dot but is not a decimal, such as
                                            // "1.2.3", is stored unchanged and without the
                                            // asterisk.
                                            row[j] = s;
                                        }
                                    }
                                    else
                                    {
                                        // Values with neither a usable colon nor a dot, such as
                                        // integers or words, are stored as text. The asterisk is
                                        // added when the element was diluted.
                                        if (diluted == true)
                                        {
                                            s = "*" + s;
                                        }
                                        row[j] = s;
                                    }
                                }
                                // After each channel value, the flag and s are cleared and the
                                // expected name moves on, for example from Ch1 to Ch2. The next
                                // value then lands in column j + 1.
                                diluted = false;
                                j++;
                                c = "Ch" + j.ToString();
                                s = String.Empty;
                            }
                            
                            else if (reader.Name.Equals(d))
                            {
                                // When a ChannelInfo closes, its column caption is built. The Name
                                // "Endtime" replaces the whole caption with the localized end
                                // label. Any other non-empty Name is appended to the unit with a
                                // space, so unit "ppm" and name "CO" give "ppm CO". With no Name
                                // the unit alone is used.
                                if (cName == "Endtime")
                                {
                                    unit = Localize.GetText(m_rm, "Label.End.Text");
                                }
                                else if (cName.Length > 0)
                                {
                                    unit = unit + " " + cName;
                                }
                                // The combined text goes through GetUniqueColumnName, and the
                                // result becomes the caption of column k in both tables. The
                                // column names stay "Channel k", so lookups by name are
                                // unaffected.
                                String columnName = GetUniqueColumnName(unit);
                                m_dataTable.Columns[k].Caption = columnName;
                                m_dataResults.Columns[k].Caption = columnName;
                                // Clearing unit and cName keeps one ChannelInfo's parts out of the
                                // next caption. k and d then advance, so the next ChannelInfo
                                // describes column k + 1. This branch leaves s unchanged.
                                cName = String.Empty;
                                unit = String.Empty;
                                k++;
                                d = "ChannelInfo" + k.ToString();
                            }
                            else if (reader.Name.Equals("Time"))
                            {
                                // Time fills column 0 of the current row, reformatted from
                                // invariant form to the current culture's "G" pattern. Unlike the
                                // channel branch there is no fallback: text that is not a date
                                // throws and ends parsing.
                                dt = DateTime.Parse(s, DateTimeFormatInfo.InvariantInfo);
                                row[0] = dt.ToString("G", DateTimeFormatInfo.CurrentInfo);
                                s = String.Empty;
                            }
                            else if (reader.Name.Equals("StartTime"))
                            {
                                // m_timeStart and m_timeEnd are not among the fields reset at the
                                // start of this method. Without these elements, they keep the
                                // values from an earlier call.
                                m_timeStart = DateTime.Parse(s, DateTimeFormatInfo.InvariantInfo);
                                s = String.Empty;
                            }
                            else if (reader.Name.Equals("EndTime"))
                            {
                                // The EndTime element is unrelated to the Name text "Endtime"
                                // tested for captions. That test looks at cName, not at an element
                                // name.
                                m_timeEnd = DateTime.Parse(s, DateTimeFormatInfo.InvariantInfo);
                                s = String.Empty;
                            }
                            else if (reader.Name.Equals("Duration"))
                            {
                                // Duration is a whole number of seconds parsed with the current
                                // culture, so "90" becomes one minute thirty seconds. A fractional
                                // value such as "90.5" throws and ends parsing.
                                int duration = int.Parse(s);
                                m_duration = TimeSpan.FromSeconds(duration);
                                s = String.Empty;
                            }
                            else if (reader.Name.Equals("Unit"))
                            {
                                // Unit, ViewIdentObbera330, AverageCalculated, Name and
                                // Precision are stored under the current k. They therefore belong
                                // to the ChannelInfo element still open, because k advances only
                                // when that element closes. These element names are matched
                                // wherever they occur in the document, not only inside
                                // ChannelInfo.
                                m_strUnitsObbera330[k] = s;
                                unit = s;
                                s = String.Empty;
                            }
                            else if (reader.Name.Equals("ViewIdentObbera330"))
                            {
                                m_strViewIdentsObbera330[k] = s;
                                s = String.Empty;
                            }
                            else if (reader.Name.Equals("AverageCalculated"))
                            {
                                m_strAveragesCalculated[k] = s;
                                s = String.Empty;
                            }
                            else if (reader.Name.Equals("Name"))
                            {
                                // Name is kept only until the open ChannelInfo closes, where it is
                                // joined to the unit for the caption.
                                cName = s;
                                s = String.Empty;
                            }
                            else if (reader.Name.Equals("Precision"))
                            {
                                // Precision is stored as text under k converted to a string, so
                                // the channel in column 1 is keyed "1". A second Precision inside
                                // the same ChannelInfo is passed to AddField with the same key.
                                m_fieldPrecision.AddField(k.ToString(), s);
                                s = String.Empty;
                            }
                            else if (reader.Name.Equals("Cycle"))
                            {
                                // m_strCycle is not reset at the top either, so it keeps an
                                // earlier value when the protocol has no Cycle.
                                m_strCycle = s;
                                s = String.Empty;
                            }
                            else if (reader.Name.Equals("Instrument"))
                            {
                                m_strInstrument = s;
                                s = String.Empty;
                            }
                            else if (reader.Name.Equals("SerialNumber"))
                            {
                                // From here on, many branches store s without clearing it. Since
                                // every text node overwrites s, this matters only for an element
                                // that closes with no text of its own, which then receives the
                                // previous text.
                                m_strSerialNumber = s;
                            }
                            else if (reader.Name.Equals("RequiredPeriod"))
                            {
                                // Integer fields like this use Convert.ToInt32 with the current
                                // culture. Empty text throws FormatException and stops parsing
                                // through the outer catch, while a missing element leaves
                                // int.MinValue.
                                m_iRequiredPeriod = Convert.ToInt32(s);
                            }
                            else if (reader.Name.Equals("Serviceability"))
                            {
                                // The integer is cast to the enum without a range check, so a
                                // number with no named member is stored as it is.
                                m_iServiceability = (Instrument.Serviceability)Convert.ToInt32(s);
                            }
                            else if (reader.Name.Equals("VisualInspection"))
                            {
                                m_iVisualInspection = (Instrument.VisualInspection)Convert.ToInt32(s);
                            }
                            else if (reader.Name.Equals("PressureDiffAllowed"))
                            {
                                // Floating-point fields are parsed with invariant rules, so the
                                // protocol must use a dot as the decimal separator whatever the
                                // user's culture; "2.5" gives 2.5.
                                m_fPressureDiffAllowed = Single.Parse(s, NumberFormatInfo.InvariantInfo);
                            }
                            else if (reader.Name.Equals("CheckPressure"))
                            {
                                m_fCheckPressure = Single.Parse(s, NumberFormatInfo.InvariantInfo);
                            }
                            else if (reader.Name.Equals("CheckPressureUnit"))
                            {
                                m_strCheckPressureUnit = s;
                            }
                            else if (reader.Name.Equals("GasType"))
                            {
                                m_iGasType = Convert.ToInt32(s);
                            }
                            else if (reader.Name.Equals("PipelineType"))
                            {
								// Cast from its integer like the other enums. Without the element,
								// the field stays Undefined from the reset.
								m_iPipelineType = (Instrument.PipelineType)Convert.ToInt32(s);
                            }
                            else if (reader.Name.Equals("PipelineVolume"))
                            {
                                m_iPipelineVolume = Convert.ToInt32(s);
                            }
                            else if (reader.Name.Equals("PipelineVolumeLit"))
                            {
                                // PipelineVolume is read as an integer and PipelineVolumeLit as a
                                // float. Each keeps its own MinValue marker when absent.
                                m_fPipelineVolumeLit = Single.Parse(s, NumberFormatInfo.InvariantInfo);                               
                            }
                            else if (reader.Name.Equals("PipelineMaterial"))
                            {
                                m_strPipelineMaterial = s;                           
                            }
                            else if (reader.Name.Equals("TelltaleCount"))
                            {
                                m_strTelltaleCount = s;                          
                            }
                            else if (reader.Name.Equals("TelltaleNumber"))
                            {
                                m_strTelltaleNumber = s;                            
                            }
                            else if (reader.Name.Equals("TestMedium"))
                            {
                                m_strTestMedium = s;
                            }
                            else if (reader.Name.Equals("ReferenceGas"))
                            {
                                m_strReferenceGas = s;
                            }
                            else if (reader.Name.Equals("TestType"))
                            {
                                m_strTestType = s;
                            }
                            else if (reader.Name.Equals("PipelineCompressionConnectors"))
                            {
                                // Reset to -1 at the start, so -1 remains when the protocol has no
                                // connector count.
                                m_iPipelineCompressionConnectors = Convert.ToInt32(s);
                            }
                            else if (reader.Name.Equals("TesterName"))
                            {
                                m_strTesterName = s;
                            }
                            else if (reader.Name.Equals("Identification"))
                            {
                                m_strIdentification = s;
                            }
                            else if (reader.Name.Equals("ConnectionToPipeline"))
                            {
                                // The numeric code is cast and mapped to a localized label. The
                                // codes none and externalAirPressure, and any code not listed,
                                // leave m_strConnectionToPipeline as it was. That is empty unless
                                // an earlier ConnectionToPipeline in the same protocol set it.
                                Instrument.ConnectionToPipeline connToPipeline = (Instrument.ConnectionToPipeline)Convert.ToInt32(s);
                                switch (connToPipeline)
                                {
                                    case Instrument.ConnectionToPipeline.none:
                                        {
                                            break;
                                        }
                                    case Instrument.ConnectionToPipeline.externalAirPressure:
                                        { 
                                           break;
                                        }
                                    case Instrument.ConnectionToPipeline.directParallel:
                                        {
                                           // Labels come from the resource manager through
                                           // Localize.GetText, so they follow the UI language
                                           // rather than any text in the protocol.
                                           m_strConnectionToPipeline = Localize.GetText(m_rm, "Connection.DirectParallel.Text");
                                           break;
                                        }
                                    case Instrument.ConnectionToPipeline.directSerial:
                                        {
                                           m_strConnectionToPipeline = Localize.GetText(m_rm, "Connection.DirectSerial.Text");
                                           break;
                                        }
                                    case Instrument.ConnectionToPipeline.indirectAir:
                                        {
                                           m_strConnectionToPipeline = Localize.GetText(m_rm, "Connection.InDirectAir.Text");
                                           break;
                                        }
                                }
                            }

                            else if (reader.Name.Equals("PipelineNominalDiameter"))
                            {
                                m_strPipelineNominalDiameter = s;                              
                            }
                            else if (reader.Name.Equals("StabilizationTime"))
                            {
                                // Exact matching keeps StabilizationTime and
                                // StabilizationTimeRequired apart, although one name is a prefix
                                // of the other.
                                m_iStabilizationTime = Convert.ToInt32(s);
                            }
                            else if (reader.Name.Equals("StabilizationTimeRequired"))
                            {
                                m_iStabilizationTimeRequired = Convert.ToInt32(s);
                            }
                            else if (reader.Name.Equals("MeasureTime"))
                            {
                                m_iMeasureTime = Convert.ToInt32(s);
                            }
                            else if (reader.Name.Equals("AbsolutePressure"))
                            {                                
                                m_fAbsolutePressure =  Single.Parse(s, NumberFormatInfo.InvariantInfo);
                            }
                            else if (reader.Name.Equals("ReferencePressure"))
                            {
                                m_fReferencePressure = Single.Parse(s, NumberFormatInfo.InvariantInfo);                              
                            }
                            else if (reader.Name.Equals("Volume"))
                            {
                                m_fVolume = Single.Parse(s, NumberFormatInfo.InvariantInfo);                                
                            }
                            else if (reader.Name.Equals("StartStab"))
                            {
                                // Dates in scalar fields are parsed with invariant rules and kept
                                // as DateTime, not turned into display text like the row columns.
                                // An unparsable date throws and stops the loop.
                                m_dateStartStab = DateTime.Parse(s, DateTimeFormatInfo.InvariantInfo);                            
                            }
                            else if (reader.Name.Equals("StartMeas"))
                            {
                                m_dateStartMeas = DateTime.Parse(s, DateTimeFormatInfo.InvariantInfo);   
                            }
                            else if (reader.Name.Equals("StopMeas"))
                            {
                                m_dateStopMeas = DateTime.Parse(s, DateTimeFormatInfo.InvariantInfo);   
                            }
                            else if (reader.Name.Equals("PressurePrecision"))
                            {
                                // The pressure precision is kept as text, so whatever the protocol
                                // writes is passed on unchanged.
                                m_strPressurePrecision = s;                             
                            }                        
                            else if (reader.Name.Equals("AbsolutePressureUnit"))
                            {
                                m_strAbsolutePressureUnit = s;                               
                            } 
                            else if (reader.Name.Equals("PressureUnit"))
                            {
                                m_strPressureUnit = s;                               
                            } 
                            else if (reader.Name.Equals("PressureTestUnit"))
                            {
                                m_strPressureTestUnit = s;
                            }                         
                            else if (reader.Name.Equals("Pressure1"))
                            {
                                m_fPressure1 = Single.Parse(s, NumberFormatInfo.InvariantInfo);  
                            }
                            else if (reader.Name.Equals("Pressure2"))
                            {
                                m_fPressure2 = Single.Parse(s, NumberFormatInfo.InvariantInfo);  
                            }
                            else if (reader.Name.Equals("PressureDiff"))
                            {
                                m_fPressureDiff = Single.Parse(s, NumberFormatInfo.InvariantInfo);  
                            }
                            else if (reader.Name.Equals("Tolerance"))
                            {
                                m_fTolerance = Single.Parse(s, NumberFormatInfo.InvariantInfo);  
                            }
                            else if (reader.Name.Equals("LeakageRate"))
                            {
                                m_fLeakageRate = Single.Parse(s, NumberFormatInfo.InvariantInfo);  
                            }
                            else if (reader.Name.Equals("LeakageRateUncorrected"))
                            {
                                m_fLeakageRateUncorrected = Single.Parse(s, NumberFormatInfo.InvariantInfo);
                            }
                            else if (reader.Name.Equals("WorkingPressure"))
                            {
                                m_fWorkingPressure = Single.Parse(s, NumberFormatInfo.InvariantInfo);  
                            }
                            else if (reader.Name.Equals("TemperatureChange"))
                            {
                                m_fTemperatureChange = Single.Parse(s, NumberFormatInfo.InvariantInfo);  
                            }
                            else if (reader.Name.Equals("TestPassed"))
                            {
                                // Any integer parsed here replaces the -1 marker; empty text
                                // throws through Convert.ToInt32.
                                m_iTestPassed = Convert.ToInt32(s);
                            }
                            else if (reader.Name.Equals("Fuel"))
                            {
                                m_strFuel = s;                                
                            }
                            else if (reader.Name.Equals("OilDerivate"))
                            {
                                m_iOilDerivate= Convert.ToInt32(s);
                            }
                            else if (reader.Name.Equals("CO2max"))
                            {
                                m_fCO2max = Single.Parse(s, NumberFormatInfo.InvariantInfo);  
                            }
                            else if (reader.Name.Equals("O2Ref"))
                            {
                                m_fO2Ref = Single.Parse(s, NumberFormatInfo.InvariantInfo);  
                            }
                            else if (reader.Name.Equals("UserFuel"))
                            {
                                m_iUserFuel = Convert.ToInt32(s);
                            }
                            else if (reader.Name.Equals("FuelIsGas"))
                            {
                                m_iFuelIsGas = Convert.ToInt32(s);
                            }
                            else if (reader.Name.Equals("HCT"))
                            {
                                m_fHCT = Single.Parse(s, NumberFormatInfo.InvariantInfo);  
                            }
                            else if (reader.Name.Equals("HCTUnit"))
                            {
                                m_strHCTUnit = s;
                            }
                            else if (reader.Name.Equals("SmokeNumber1"))
                            {
                                // s is never null here, so Convert.ToSingle with the invariant
                                // provider behaves like Single.Parse. Both take a dot as the
                                // decimal separator.
                                m_fSmokeNumber1 = Convert.ToSingle(s, NumberFormatInfo.InvariantInfo);
                            }
                            else if (reader.Name.Equals("SmokeNumber2"))
                            {
                                m_fSmokeNumber2 = Convert.ToSingle(s, NumberFormatInfo.InvariantInfo);
                            }
                            else if (reader.Name.Equals("SmokeNumber3"))
                            {
                                m_fSmokeNumber3 =  Convert.ToSingle(s, NumberFormatInfo.InvariantInfo);
                            }
                            else if (reader.Name.Equals("SmokeNumberMean"))
                            {
                                // The mean is read from the protocol as given. It is not computed
                                // here from the three smoke numbers.
                                m_fSmokeNumberMean = Convert.ToSingle(s, NumberFormatInfo.InvariantInfo);
                            }
                            else if (reader.Name.Equals("SmokePumpNumber"))
                            {
                                m_strSmokePumpNr = s;                               
                            }

                            else if (reader.Name.Equals("LoadRange"))
                            {
                                m_strLoadRange = s;
                            }

                            else if (reader.Name.Equals("FuelHumidity"))
                            {
                                // Like the other Convert.ToSingle fields, an empty FuelHumidity
                                // element throws and ends the parse.
                                m_fFuelHumidity = Convert.ToSingle(s, NumberFormatInfo.InvariantInfo);
                            }
                            else if (reader.Name.Equals("NominalPower"))
                            {
                                m_fNominalPower = Convert.ToSingle(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("ParticleRaw"))
                            {
                                m_fParticleRaw = Convert.ToSingle(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("COUncertainty95"))
                            {
                                m_fCOUncertainty95 = Convert.ToSingle(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("qAUncertainty"))
                            {
                                m_fqAUncertainty = Convert.ToSingle(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("MassUncertainty75"))
                            {
                                m_fMassUncertainty75 = Convert.ToSingle(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("MassUncertainty95"))
                            {
                                m_fMassUncertainty95 = Convert.ToSingle(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("FirmwareVersionProbe"))
                            {
                                m_strFirmwareVersionProbe = s;
                            }

                            else if (reader.Name.Equals("FirmwareVersionBox"))
                            {
                                m_strFirmwareVersionBox = s;
                            }

                            else if (reader.Name.Equals("LastServiceProbe"))
                            {
                                m_dateLastServiceProbe = System.DateTime.Parse(s, DateTimeFormatInfo.InvariantInfo);                               
                            }

                            else if (reader.Name.Equals("LastServiceBox"))
                            {
                                m_dateLastServiceBox = System.DateTime.Parse(s, DateTimeFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("SerialNumberBox"))
                            {
                                m_strSerialNumberBox = s;
                            }

                            else if (reader.Name.Equals("SerialNumberProbe"))
                            {
                                m_strSerialNumberProbe = s;
                            }

                            else if (reader.Name.Equals("FirmwareVersion"))
                            {
                                m_strFirmwareVersion = s;
                            }

                            else if (reader.Name.Equals("SystemType"))
                            {
                                m_strSystemType = s;
                            }                        

                            else if (reader.Name.Equals("AmbientTemperatureUnit"))
                            {
                                m_strAmbientTemperatureUnit = s;
                            }

                            else if (reader.Name.Equals("AmbientTemperature"))
                            {
                                m_fAmbientTemperature = Convert.ToSingle(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("AmbientHumidity"))
                            {
                                m_fAmbientHumidity = Convert.ToSingle(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("ParticleLimit"))
                            {
                                // The suffix " g/m³", including its leading space, is removed
                                // before parsing, so "0.05 g/m³" yields 0.05. Any other suffix or
                                // spacing before the unit stays in the text and makes the parse
                                // throw.
                                s = s.Replace(" g/m³", "");
                                m_fParticleLimit = Convert.ToSingle(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("Refrigerant"))
                            {
                                m_strRefrigerant = s;
                            }
                            
                            else if (reader.Name.Equals("Altitude"))
                            {
                                m_fAltitude = Single.Parse(s, NumberFormatInfo.InvariantInfo);  
                            }

                            else if (reader.Name.Equals("PressureMode"))
                            {
                                // Parsed with invariant rules. The field starts at -1, not
                                // int.MinValue.
                                m_iPressureMode = int.Parse(s, NumberFormatInfo.InvariantInfo); 
                            }

                            else if (reader.Name.Equals("COLessThan"))
                            {
                                m_iCOLessThan = Convert.ToInt32(s);
                            }

                            else if (reader.Name.Equals("LegalRegulation"))
                            {
                                m_iLegalRegulation = Convert.ToInt32(s);
                            }

                            else if (reader.Name.Equals("Isolation"))
                            {
                                m_iIsolation = Convert.ToInt32(s);
                            }

                            else if (reader.Name.Equals("Controller"))
                            {
                                m_iController = Convert.ToInt32(s);
                            }

                            else if (reader.Name.Equals("CirculationOfAir"))
                            {
                                m_iCirculationOfAir = Convert.ToInt32(s);
                            }

                            else if (reader.Name.Equals("BoilerBrand"))
                            {
                                m_strBoilerBrand = s;
                                // These descriptive boiler and burner fields clear s after storing
                                // it. An empty element that follows one of them therefore reads an
                                // empty string instead of the previous text.
                                s = String.Empty;
                            }

                            else if (reader.Name.Equals("BoilerModel"))
                            {
                                m_strBoilerModel = s;
                                s = String.Empty;
                            } 

                            else if (reader.Name.Equals("BurnerBrand"))
                            {
                                m_strBurnerBrand = s;
                                s = String.Empty;
                            }

                            else if (reader.Name.Equals("BurnerModel"))
                            {
                                m_strBurnerModel = s;
                                s = String.Empty;
                            }

                            else if (reader.Name.Equals("InjectorType"))
                            {
                                m_strInjectorType = s;
                                s = String.Empty;
                            }

                            else if (reader.Name.Equals("SerialNumberBoiler"))
                            {
                                m_strSerialNumberBoiler = s;
                                s = String.Empty;
                            } 

                            else if (reader.Name.Equals("BoilerModelType"))
                            {
                                m_strBoilerModelType = s;
                                s = String.Empty;
                            }

                            else if (reader.Name.Equals("SmokeOutletType"))
                            {
                                m_strSmokeOutletType = s;
                                s = String.Empty;
                            }

                            else if (reader.Name.Equals("BoilerType"))
                            {
                                m_strBoilerType = s;
                                s = String.Empty;
                            }
                            else if (reader.Name.Equals("NoxEmissionClass"))
                            {
                                m_strNoxEmissionClass = s;
                                s = String.Empty;
                            }

                            else if (reader.Name.Equals("NoxEmissionClassGasOther"))
                            {
                                m_strNoxEmissionClassGasOther = s;
                                s = String.Empty;
                            }


                            else if (reader.Name.Equals("C3H8"))
                            {
                                m_strC3H8 = s;
                                s = String.Empty;
                            }

                            else if (reader.Name.Equals("ParticleText"))
                            {
                                m_strParticleText = s;
                                s = String.Empty;
                            }

                            else if (reader.Name.Equals("BoilerInitiation"))
                            {
                                // As with the other dates, an unparsable text throws and ends the
                                // whole parse. Fields not reached yet keep their reset markers.
                                m_dateBoilerInitiation = System.DateTime.Parse(s, DateTimeFormatInfo.InvariantInfo);
                                s = String.Empty;
                            }

                            else if (reader.Name.Equals("BurnerInitiation"))
                            {
                                m_dateBurnerInitiation = System.DateTime.Parse(s, DateTimeFormatInfo.InvariantInfo);
                                s = String.Empty;
                            }

                            else if (reader.Name.Equals("LastServiceHeatingSystem"))
                            {
                                m_dateLastServiceHeatingSystem = System.DateTime.Parse(s, DateTimeFormatInfo.InvariantInfo);
                                s = String.Empty;
                            }

                            else if (reader.Name.Equals("LastVisitChimneySweeper"))
                            {
                                m_dateLastVisitChimneySweeper = System.DateTime.Parse(s, DateTimeFormatInfo.InvariantInfo);
                                s = String.Empty;
                            }

                            else if (reader.Name.Equals("ActualPower"))
                            {
                                m_fActualPower = Single.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("ReferencePower"))
                            {
                                m_fReferencePower = Single.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("PressureInjection"))
                            {
                                m_fPressureInjection = Single.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("COAmb"))
                            {
                                m_fCOAmb = Single.Parse(s, NumberFormatInfo.InvariantInfo);
                                // The ambient CO text is derived from the parsed value right here
                                // by GetCOAmbResult. m_strCOAmbResult therefore stays empty when
                                // COAmb is absent.
                                m_strCOAmbResult = GetCOAmbResult(m_fCOAmb);
                            }

                            else if (reader.Name.Equals("Draft"))
                            {
                                m_fDraft = Single.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("AttestationVentilationOK"))
                            {
                                // Attestation flags use int.Parse with invariant rules rather than
                                // Convert.ToInt32. Empty text still throws and stops the parse.
                                m_iAttestationVentilationOK = int.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("AttestationBoilerCleaned"))
                            {
                                m_iAttestationBoilerCleaned = int.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("AttestationChimneyIsolationOK"))
                            {
                                m_iAttestationChimneyIsolationOK = int.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("AttestationHotWaterSettingOK"))
                            {
                                m_iAttestationHotWaterSettingOK = int.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("AttestationTempAndTimeOK"))
                            {
                                m_iAttestationTempAndTimeOK = int.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("AttestationHeaterUseThermostates"))
                            {
                                m_iAttestationHeaterUseThermostates = int.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("AttestationHouseIsolationChecked"))
                            {
                                m_iAttestationHouseIsolationChecked = int.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("AttestationHeatingIsolationChecked"))
                            {
                                m_iAttestationHeatingIsolationChecked = int.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("AttestationCentralControlActive"))
                            {
                                m_iAttestationCentralControlActive = int.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("AttestationControlTerminalUsed"))
                            {
                                m_iAttestationControlTerminalUsed = int.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("AttestationRoomThermostatesUsed"))
                            {
                                m_iAttestationRoomThermostatesUsed = int.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("AttestationRoomTemperatureEqual"))
                            {
                                m_iAttestationRoomTemperatureEqual = int.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("AttestationTubesClean"))
                            {
                                m_iAttestationTubesClean = int.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("AttestationSystemWellDimensioned"))
                            {
                                m_iAttestationSystemWellDimensioned = int.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("AttestationTipCondensingBoiler"))
                            {
                                m_iAttestationTipCondensingBoiler = int.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("AttestationTipBlueFlameBurner"))
                            {
                                m_iAttestationTipBlueFlameBurner = int.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("AttestationTipHeatPump"))
                            {
                                m_iAttestationTipHeatPump = int.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("AttestationTipSolarThermalEnergy"))
                            {
                                m_iAttestationTipSolarThermalEnergy = int.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("AttestationTipBiomassIntegration"))
                            {
                                m_iAttestationTipBiomassIntegration = int.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("AttestationPilotLightOk"))
                            {
                                m_iAttestationPilotLightOk = int.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("AttestationExtraktorOk"))
                            {
                                m_iAttestationExtraktorOk = int.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("AttestationConnectingPipeOk"))
                            {
                                m_iAttestationConnectingPipeOk = int.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("AttestationSafetyCheck"))
                            {
                                m_iAttestationSafetyCheck = int.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("AttestationFlowOk"))
                            {
                                m_iAttestationFlowOk = int.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("AttestationExhaustSystemCleaned"))
                            {
                                m_iAttestationExhaustSystemCleaned = int.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("AttestationBurnerCleaned"))
                            {
                                m_iAttestationBurnerCleaned = int.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("AttestationFiltersCleaned"))
                            {
                                m_iAttestationFiltersCleaned = int.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("AttestationHeatingCleaned"))
                            {
                                m_iAttestationHeatingCleaned = int.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("AttestationPumpChecked"))
                            {
                                m_iAttestationPumpChecked = int.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("AttestationGrateCleaned"))
                            {
                                m_iAttestationGrateCleaned = int.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("AttestationCompleteSystemChecked"))
                            {
                                m_iAttestationCompleteSystemChecked = int.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("AttestationRegulationChecked"))
                            {
                                m_iAttestationRegulationChecked = int.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("AttestationConnectionDistractionChecked"))
                            {
                                m_iAttestationConnectionDistractionChecked = int.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("AttestationSealingOk"))
                            {
                                m_iAttestationSealingOk = int.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("AttestationVentilationCleaned"))
                            {
                                m_iAttestationVentilationCleaned = int.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("AttestationSupplySystemOk"))
                            {
                                m_iAttestationSupplySystemOk = int.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("AttestationAshesCompletelyRemoved"))
                            {
                                m_iAttestationAshesCompletelyRemoved = int.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("AT"))
                            {
                                // AT, CO, NOX, CO2meas and O2meas values are parsed as float.
                                // Their unit and precision elements are stored as text and clear
                                // s.
                                m_fAT = Single.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("ATUnit"))
                            {
                                m_strUnitAT = s;
                                s = String.Empty;
                            }

                            else if (reader.Name.Equals("ATPrecision"))
                            {
                                m_strPrecisionAT = s;
                                s = String.Empty;
                            }

                            else if (reader.Name.Equals("CO"))
                            {
                                // Exact matching keeps CO apart from COUnit, COPrecision, COAmb
                                // and COLessThan, so each of these reaches only its own branch.
                                m_fCO = Single.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("COUnit"))
                            {                            
                                m_strUnitCO = s;                                
                                s = String.Empty;
                            }

                            else if (reader.Name.Equals("COPrecision"))
                            {
                                m_strPrecisionCO = s;
                                s = String.Empty;
                            }
                            else if (reader.Name.Equals("NOX"))
                            {                            
                                m_fNOX = Single.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("NOXUnit"))
                            {
                                m_strUnitNOX = s;
                                s = String.Empty;
                            }

                            else if (reader.Name.Equals("NOXPrecision"))
                            {
                                m_strPrecisionNOX = s;
                                s = String.Empty;
                            }

                            else if (reader.Name.Equals("CO2meas"))
                            {
                                m_fCO2meas = Single.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("CO2measUnit"))
                            {
                                m_strUnitCO2meas = s;
                                s = String.Empty;
                            }

                            else if (reader.Name.Equals("CO2measPrecision"))
                            {
                                m_strPrecisionCO2meas = s;
                                s = String.Empty;
                            }

                            else if (reader.Name.Equals("O2meas"))
                            {
                                m_fO2meas = Single.Parse(s, NumberFormatInfo.InvariantInfo);
                            }

                            else if (reader.Name.Equals("O2measUnit"))
                            {
                                m_strUnitO2meas = s;
                                s = String.Empty;
                            }

                            else if (reader.Name.Equals("O2measPrecision"))
                            {
                                m_strPrecisionO2meas = s;
                                s = String.Empty;
                            }

                            // At most one branch runs per end tag, because the if-chain stops at
                            // the first matching name. End tags matching no name change nothing.
                            break;
                    }
                }
                // Reached only when the whole protocol was read without an exception.
                reader.Close();
            }
            catch (Exception ex)
            {
                // Any exception from reading or converting lands here: the string reader is
                // closed, error 18000 is shown with the exception text, and the method returns.
                // Rows already added, columns, captions and fields parsed so far stay as they are.
                stringreader.Close();
                Obbera.UI.Errors.Error.showErrorText(m_rm, 18000, ex.Message);
                return;
            }
            // On success the string reader is closed here instead of in the catch.
            stringreader.Close(); 
        }
	}
}
