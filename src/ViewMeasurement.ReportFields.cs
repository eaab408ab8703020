/*
 * Collects every value a measurement report can print into one key/value list, which the print and
 * preview paths pass to the report engine along with the data table. GetAllFields fills this list
 * in a fixed order. Channel fields come first, then localized label texts, owner data and the
 * stored application data. System and customer data follow, then the measurement's own values by
 * program type, the results table and ranges, the form details, the T324 fields and last the
 * report plugin. The database helpers for measurement, system and customer are created on first
 * use and kept in fields for later calls.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Globalization;
using System.Resources;
using Infragistics.Win.UltraWinTabControl;
using Obbera.DB;
using Obbera.UI;
using Obbera.Base;
using Obbera.Report;
using Obbera.Instrument;
using Obbera.Instrument.UnitConversion;

namespace Obbera.Modul.Measurement
{
    public partial class ViewMeasurement : Interface
    {
        /// <summary>
        /// Return all measurement field for a view
        /// </summary>
        /// <param name="iMeasureType">Mease type</param>
        /// <returns>All measurement fields</returns>
        public FieldList[] GetAllFields(int iMeasureType)
        {
            // The whole report goes into a single FieldList at index 0. The array is passed by
            // ref, so GetAllChannelFields may replace it; every later access goes through
            // fields[0] of whatever array it leaves.
            FieldList[] fields = new FieldList[1];
            fields[0] = new FieldList();

            // This call must come before any fields[0] access below, since it may hand back a
            // different array than the one created above.
            GetAllChannelFields(ref fields);

            // The view's own type (m_iType) and the template type passed in are both looked up in
            // this one name list, using the integer as a string key.
            FieldList namesMeasurement = MeasureTypes.TranslateNames(m_database, m_programType);
            //Only possible to show Measurement Type as plain text
            string measurementType = namesMeasurement.GetField(m_iType.ToString());
            fields[0].AddField("Print.MeasureType", measurementType);

            // The template type can differ from m_iType, because OnPrint and OnPreview pass the
            // type picked in the template dialog. That dialog starts at m_iType, so both names
            // match unless the user chose another template type.
            string measurementTemplateType = namesMeasurement.GetField(iMeasureType.ToString());
            fields[0].AddField("Print.MeasureTemplate", measurementTemplateType);
            
            // This single Config instance supplies the configuration flags checked below,
            // FillOwnerData and the altitude unit setting.
            Config cfg = new Config(m_database);
            //Contact Informations:
            fields[0].AddField("Print.Phone", Fieldname.GetLocalizedName("Print.", "Phone"));
            // Like Phone above, each Print. entry holds a localized label text looked up from the
            // "Print." prefix and the name, not a measured value.
            fields[0].AddField("Print.Fax",	Fieldname.GetLocalizedName("Print.", "Fax"));
            fields[0].AddField("Print.Mobile", Fieldname.GetLocalizedName("Print.", "Mobile"));
            fields[0].AddField("Print.Email", Fieldname.GetLocalizedName("Print.", "Email"));
            fields[0].AddField("Print.Homepage", Fieldname.GetLocalizedName("Print.", "Homepage"));
            //Measurement Table:
            fields[0].AddField("Print.Operator", Fieldname.GetLocalizedName("Print.", "Operator"));
            fields[0].AddField("Print.Proprietor", Fieldname.GetLocalizedName("Print.", "Proprietor"));
            fields[0].AddField("Print.MeasureTypePrint", Fieldname.GetLocalizedName("Print.", "MeasureTypePrint"));
            fields[0].AddField("Print.Plant", Fieldname.GetLocalizedName("Print.", "Plant"));
            // The refrigerant label is added only in the RCI program.
            if (m_programType == ProgramType.RCI)
            {
                fields[0].AddField("Print.Refrigerant", Fieldname.GetLocalizedName("Print.", "Refrigerant"));
            }
            fields[0].AddField("Print.Measurement", Fieldname.GetLocalizedName("Print.", "Measurement"));
            fields[0].AddField("Print.Start", Fieldname.GetLocalizedName("Print.", "Start"));
            fields[0].AddField("Print.End", Fieldname.GetLocalizedName("Print.", "End"));
            fields[0].AddField("Print.Device", Fieldname.GetLocalizedName("Print.", "Device"));
            fields[0].AddField("Print.SerialNumber", Fieldname.GetLocalizedName("Print.", "SerialNumber"));
            //Measurement Values:
            fields[0].AddField("Print.LeakageRate",	Fieldname.GetLocalizedName("Print.", "LeakageRate"));
            fields[0].AddField("Print.TemperatureChange",	Fieldname.GetLocalizedName("Print.", "TemperatureChange"));

            // The pressure-test labels are added only for the Obbera312, 314 and 324
            // configurations; the labels after this block are added for every configuration.
            if (cfg.IsObbera312 || cfg.IsObbera314 || cfg.IsObbera324)
			{
				fields[0].AddField("Print.StabilizationTime", Fieldname.GetLocalizedName("Print.", "StabilizationTime"));
                fields[0].AddField("Print.MeasureTime",	Fieldname.GetLocalizedName("Print.", "MeasureTime"));
                fields[0].AddField("Print.AbsolutePressure",	Fieldname.GetLocalizedName("Print.", "AbsolutePressure"));
                fields[0].AddField("Print.ReferencePressure",	Fieldname.GetLocalizedName("Print.", "ReferencePressure"));
                fields[0].AddField("Print.Volume", Fieldname.GetLocalizedName("Print.", "Volume"));
                fields[0].AddField("Print.StartStabilization",	Fieldname.GetLocalizedName("Print.", "StartStabilization"));
                fields[0].AddField("Print.StartMeasurement",	Fieldname.GetLocalizedName("Print.", "StartMeasurement"));
                fields[0].AddField("Print.StopMeasurement",	Fieldname.GetLocalizedName("Print.", "StopMeasurement"));
                fields[0].AddField("Print.Pressure1",	Fieldname.GetLocalizedName("Print.", "Pressure1"));
                fields[0].AddField("Print.Pressure2",	Fieldname.GetLocalizedName("Print.", "Pressure2"));
                fields[0].AddField("Print.PressureDiff",	Fieldname.GetLocalizedName("Print.", "PressureDiff"));
                fields[0].AddField("Print.Tolerance", Fieldname.GetLocalizedName("Print.", "Tolerance"));
                fields[0].AddField("Print.Gastype", Fieldname.GetLocalizedName("Print.", "Gastype"));
                fields[0].AddField("Print.Seconds", Fieldname.GetLocalizedName("Print.", "Seconds"));
                fields[0].AddField("Print.Liter", Fieldname.GetLocalizedName("Print.", "Liter"));
                fields[0].AddField("Print.TemperatureBegin", Fieldname.GetLocalizedName("Print.", "TemperatureBegin"));
                fields[0].AddField("Print.TemperatureEnd", Fieldname.GetLocalizedName("Print.", "TemperatureEnd"));
                fields[0].AddField("Print.TemperatureDiff",	Fieldname.GetLocalizedName("Print.", "TemperatureDiff"));
                fields[0].AddField("Print.PressureAbsStart", Fieldname.GetLocalizedName("Print.", "PressureAbsStart"));
                fields[0].AddField("Print.PressureAbsEnd", Fieldname.GetLocalizedName("Print.", "PressureAbsEnd"));
                fields[0].AddField("Print.PressureAbsDiff",	Fieldname.GetLocalizedName("Print.", "PressureAbsDiff"));
                fields[0].AddField("Print.TestResult", Fieldname.GetLocalizedName("Print.", "TestResult"));
                fields[0].AddField("Print.PressureDiffCompensated", Fieldname.GetLocalizedName("Print.", "PressureDiffCompensated"));
                fields[0].AddField("Print.PressureTest", Fieldname.GetLocalizedName("Print.", "PressureTest"));
			}
            fields[0].AddField("Print.DurationActual",	Fieldname.GetLocalizedName("Print.", "DurationActual"));
            fields[0].AddField("Print.DurationExpected", Fieldname.GetLocalizedName("Print.", "DurationExpected"));
            fields[0].AddField("Print.Types", Fieldname.GetLocalizedName("Print.", "Types"));
            fields[0].AddField("Print.FirmwareVersion", Fieldname.GetLocalizedName("Print.", "FirmwareVersion"));
            fields[0].AddField("Print.LastService", Fieldname.GetLocalizedName("Print.", "LastService"));
            fields[0].AddField("Print.ExtendedUncertainties", Fieldname.GetLocalizedName("Print.", "ExtendedUncertainties"));
            fields[0].AddField("Print.ParticleConcentration", Fieldname.GetLocalizedName("Print.", "ParticleConcentration"));
            fields[0].AddField("Print.COConcentration", Fieldname.GetLocalizedName("Print.", "COConcentration"));
            fields[0].AddField("Print.Fuel", Fieldname.GetLocalizedName("Print.", "Fuel"));
            fields[0].AddField("Print.O2base", Fieldname.GetLocalizedName("Print.", "O2base"));
            fields[0].AddField("Print.CO2max", Fieldname.GetLocalizedName("Print.", "CO2max"));
            fields[0].AddField("Print.FuelHumidity", Fieldname.GetLocalizedName("Print.", "FuelHumidity"));
            fields[0].AddField("Print.ParticleLimit", Fieldname.GetLocalizedName("Print.", "ParticleLimit"));
            fields[0].AddField("Print.AmbientTemperature", Fieldname.GetLocalizedName("Print.", "AmbientTemperature"));
            fields[0].AddField("Print.AmbientHumidity", Fieldname.GetLocalizedName("Print.", "AmbientHumidity"));
            fields[0].AddField("Print.HeatCarrierTemperature", Fieldname.GetLocalizedName("Print.", "HeatCarrierTemperature"));
            fields[0].AddField("Print.NominalPower", Fieldname.GetLocalizedName("Print.", "NominalPower"));
            fields[0].AddField("Print.LoadRange", Fieldname.GetLocalizedName("Print.", "LoadRange"));
            fields[0].AddField("Print.Confidenceinterval95", Fieldname.GetLocalizedName("Print.", "Confidenceinterval95"));
            fields[0].AddField("Print.Signature", Fieldname.GetLocalizedName("Print.", "Signature"));
            fields[0].AddField("Print.Date", Fieldname.GetLocalizedName("Print.", "Date"));
            fields[0].AddField("Print.ParticleBox", Fieldname.GetLocalizedName("Print.", "ParticleBox"));
            fields[0].AddField("Print.Probe", Fieldname.GetLocalizedName("Print.", "Probe"));
            fields[0].AddField("Print.Place", Fieldname.GetLocalizedName("Print.", "Place"));
            fields[0].AddField("Print.Analyzer", Fieldname.GetLocalizedName("Print.", "Analyzer"));
			//Standard fields to avoid not replaced fields
            cfg.FillOwnerData(fields[0]);

            // The measurement helper is created only when none exists yet, and it is kept.
            // GetFormularID near the end relies on it being set here.
            if (m_measurement == null)
            {
                m_measurement = new Obbera.DB.Measurement(m_database);
            }
            // The measurement's application data is read first; system and customer data are then
            // added to the same list.
            m_measurement.GetApplicationData(m_strActualMeasurementID, fields[0]);

            // Like the measurement helper, the heating system helper is created once and reused on
            // later calls.
            if (m_heatingSystem == null)
            {
                m_heatingSystem = new HeatingSystem(m_database);
            }
            // FillSystemData has to run before the customer block below, because the customer ID
            // is read back from the "SystemCustomerID" field that the system data fills in.
            m_heatingSystem.FillSystemData(m_strSystemID, fields[0], false);
            m_heatingSystem.GetDataSheet(m_strSystemID, fields[0]);
            // When the free-text power entry is not empty, it replaces the value in
            // SystemFurnacePower; the boiler power below follows the same rule.
            if (fields[0].GetField("SystemFurnacePowerText").Length > 0)
            {
                fields[0].SetField("SystemFurnacePower", fields[0].GetField("SystemFurnacePowerText"));
            }
            if (fields[0].GetField("SystemBoilerPowerText").Length > 0)
            {
                fields[0].SetField("SystemBoilerPower", fields[0].GetField("SystemBoilerPowerText"));
            }

            // The customer printed is the one linked to the system, read from the list just
            // filled, not one chosen in this view.
            string strCustomerID = fields[0].GetField("SystemCustomerID");
            // The customer helper follows the same create-once rule as the two helpers above.
            if (m_customer == null)
            {
                m_customer = new Customer(m_database);
            }
            m_customer.FillCustomerData(strCustomerID, fields[0], false);

            // Times use the "G" pattern of the current culture, which is the short date followed
            // by the long time.
            fields[0].AddField("MeasurementStartTime", m_timeStart.ToString("G"));
            fields[0].AddField("MeasurementEndTime", m_timeEnd.ToString("G"));
            // Instrument name, serial number and ID are copied as the view holds them, with no
            // formatting or empty check.
            fields[0].AddField("MeasurementInstrument", m_strInstrument);
            fields[0].AddField("MeasurementSerialNumber", m_strSerialNumber);
            // MeasurementID uses m_strActualMeasurementID, the same ID whose application data was
            // read above. The form lookup at the end uses m_strUsedMeasurementID instead.
            fields[0].AddField("MeasurementID", m_strActualMeasurementID);

            // Everything in this block, including the sentinel checks, applies only to the
            // obbera330 program. Other program types go straight on to the remark and fuel fields.
            if (m_programType == ProgramType.obbera330)
            {
                // Values are copied only when the table holds exactly one row; with no rows or
                // several rows, no Obbera330Value_ fields are added. Column 0 is skipped.
                // m_strViewIdentsObbera330 and m_strUnitsObbera330 are indexed by column, so
                // each needs at least as many entries as the table has columns. A column whose
                // ident is empty is left out. Example: ident "P1" with unit "mbar" gives the key
                // "Obbera330Value_P1_mbar".
                if (m_dataTable.Rows.Count == 1)
                {
                    DataRow row = m_dataTable.Rows[0];
                    for (int j = 1; j < m_dataTable.Columns.Count; j++)
                    {
                        if (m_strViewIdentsObbera330[j].Length > 0)
                        {
                            // A cell that does not hold a string, such as DBNull, gives null here.
                            string value = row[j] as string;
                            fields[0].AddField("Obbera330Value_" + m_strViewIdentsObbera330[j]
                                                             + "_" + m_strUnitsObbera330[j], value);
                        }
                    }
                }

                // The check pressure and its unit are always joined with one space, so this field
                // is added even when both are empty.
                fields[0].AddField("MeasurementCheckPressure", m_strCheckPressure + " " + m_strCheckPressureUnit);
                // These text values are added as stored, even when empty, unlike the
                // sentinel-checked numbers that follow.
                fields[0].AddField("MeasurementGasType", m_strGasType);
                fields[0].AddField("MeasurementReferenceGas", m_strReferenceGas);
                fields[0].AddField("MeasurementPipelineVolume", m_strPipelineVolume);
                fields[0].AddField("MeasurementPipelineType", m_strPipelineType);
                fields[0].AddField("MeasurementVisualInspection", m_strVisualInspection);
                fields[0].AddField("MeasurementServiceability", m_strServiceability);
                fields[0].AddField("MeasurementTelltaleCount", m_strTelltaleCount);
                fields[0].AddField("MeasurementTelltaleNumber", m_strTelltaleNumber);
                // Values that were not recorded are held as sentinels, and their fields are left
                // out. Quantities that cannot be negative use a negative value, quantities that
                // can be negative (such as pressures and temperatures) use float.MinValue, and
                // dates use DateTime.MinValue. The uncorrected leakage rate is printed with two
                // decimals, the corrected one below with one.
                if (m_fLeakageRateUncorrected >= 0)
                    fields[0].AddField("MeasurementLeakageRateUncorrected", m_fLeakageRateUncorrected.ToString("F2") + " l/h");
                if (m_iStabilizationTime >= 0)
                {
                    fields[0].AddField("MeasurementStabilizationTime", m_iStabilizationTime.ToString());
                    // The stabilization time is written twice, as raw seconds and as a TimeSpan.
                    // For example, 90 seconds appears as "90" and as "00:01:30".
                    fields[0].AddField("MeasurementStabilizationTimeActual", TimeSpan.FromSeconds(m_iStabilizationTime).ToString());
                }
                // The required time is written only in TimeSpan form. For example, 600 seconds
                // gives "00:10:00".
                if (m_iStabilizationTimeRequired >= 0)
                    fields[0].AddField("MeasurementStabilizationTimeRequired", TimeSpan.FromSeconds(m_iStabilizationTimeRequired).ToString());
                // Measure time stays as raw seconds, with no TimeSpan variant.
                if (m_iMeasureTime >= 0)
                    fields[0].AddField("MeasurementMeasureTime", m_iMeasureTime.ToString());
                // Absolute pressure carries its own unit string, unlike the pressures below, which
                // share m_strPressureUnit. For example, 1013.27 with F1 prints "1013.3".
                if (m_fAbsolutePressure >= 0.0f)
                    fields[0].AddField("MeasurementAbsolutePressure", m_fAbsolutePressure.ToString("F1") + " " + m_strAbsolutePressureUnit);
                // Volume is printed with one decimal and no unit.
                if (m_fVolume >= 0.0f)
                    fields[0].AddField("MeasurementVolume", m_fVolume.ToString("F1"));
                // The explicit DateTimeFormatInfo.CurrentInfo gives the same current-culture "G"
                // pattern as the start and end times above.
                if (m_dateStartStab != DateTime.MinValue)
                    fields[0].AddField("MeasurementStartStabilization", m_dateStartStab.ToString("G", DateTimeFormatInfo.CurrentInfo));
                if (m_dateStartMeas != DateTime.MinValue)
                    fields[0].AddField("MeasurementStartMeasurement", m_dateStartMeas.ToString("G", DateTimeFormatInfo.CurrentInfo));
                if (m_dateStopMeas != DateTime.MinValue)
                    fields[0].AddField("MeasurementStopMeasurement", m_dateStopMeas.ToString("G", DateTimeFormatInfo.CurrentInfo));
                // A duration of zero is treated as not recorded and left out.
                if (m_duration.TotalSeconds != 0)
                    fields[0].AddField("MeasurementDuration", m_duration.ToString());
                // The required period is written under two keys, with and without the Measurement
                // prefix, so a template can use either name.
                if (m_requiredPeriod > TimeSpan.MinValue)
                {
                    fields[0].AddField("MeasurementRequiredPeriod", m_requiredPeriod.ToString());
                    fields[0].AddField("RequiredPeriod", m_requiredPeriod.ToString());
                }
                // One precision format is shared by all pressure values, the tolerance and the
                // working pressure. The working pressure is the one printed with the check
                // pressure unit instead of m_strPressureUnit.
                string precision = GetPrecision(m_strPressurePrecision);
                if (m_fPressure1 != float.MinValue)
                    fields[0].AddField("MeasurementPressure1", m_fPressure1.ToString(precision) + " " + m_strPressureUnit);
                if (m_fPressure2 != float.MinValue)
                    fields[0].AddField("MeasurementPressure2", m_fPressure2.ToString(precision) + " " + m_strPressureUnit);
                if (m_fPressureDiff != float.MinValue)
                    fields[0].AddField("MeasurementPressureDiff", m_fPressureDiff.ToString(precision) + " " + m_strPressureUnit);
                if (m_fPressureDiffAllowed >= 0.0f)
                    fields[0].AddField("MeasurementPressureDiffAllowed", m_fPressureDiffAllowed.ToString(precision) + " " + m_strPressureUnit);
                if (m_fTolerance != float.MinValue)
                {
                    // Unlike the pressures around it, the tolerance is printed without a unit.
                    fields[0].AddField("MeasurementTolerance", m_fTolerance.ToString(precision));
                }
                if (m_fLeakageRate != float.MinValue)
                    fields[0].AddField("MeasurementLeakageRate", m_fLeakageRate.ToString("F1") + " l/h");
                if (m_fWorkingPressure != float.MinValue)
                    fields[0].AddField("MeasurementWorkingPressure", m_fWorkingPressure.ToString(precision) + " " + m_strCheckPressureUnit);
                // Temperature change always carries a fixed °C, not a unit field.
                if (m_fTemperatureChange != float.MinValue)
                    fields[0].AddField("MeasurementTemperatureChange", m_fTemperatureChange.ToString("F1") + " °C");
            }

            // From here on, fields apply to every program type. The remark is read from the text
            // box as shown, so text not yet saved prints too. OnPrint and OnPreview save it before
            // they call this method.
            fields[0].AddField("MeasurementRemark", m_textRemark.Text);
            // The fuel is added even when empty.
            fields[0].AddField("MeasurementFuel", m_strFuel);
            // A value of 1 prints the localized "yes", and any other non-negative value prints
            // "no"; a negative value means not recorded.
            if (m_iOilDerivate >= 0)
            {
                fields[0].AddField("MeasurementOilDerivat", m_iOilDerivate == 1 ?
                                                                   Localize.GetText(m_rm, "yes") : Localize.GetText(m_rm, "no"));
            }

            if (m_fCO2max >= 0)
            {
                // NumberFormatInfo.CurrentInfo applies the current culture's decimal separator.
                // For example, 12.04 prints as "12.0 %", or as "12,0 %" under a culture that uses
                // a comma.
                fields[0].AddField("MeasurementCO2max", m_fCO2max.ToString("F1", NumberFormatInfo.CurrentInfo) + " %");
            }
            // The O2 reference uses the same rule and format as CO2max.
            if (m_fO2Ref >= 0)
            {
                fields[0].AddField("MeasurementO2Ref", m_fO2Ref.ToString("F1", NumberFormatInfo.CurrentInfo) + " %");
            }
            if (m_fSmokeNumber1 >= 0)
            {
                // The three smoke numbers and their mean are checked one at a time, so a missing
                // reading leaves out only its own field. They print with one decimal and no unit.
                fields[0].AddField("MeasurementSmokeNumber1", m_fSmokeNumber1.ToString("F1", NumberFormatInfo.CurrentInfo));
            }
            if (m_fSmokeNumber2 >= 0)
            {
                fields[0].AddField("MeasurementSmokeNumber2", m_fSmokeNumber2.ToString("F1", NumberFormatInfo.CurrentInfo));
            }
            if (m_fSmokeNumber3 >= 0)
            {
                fields[0].AddField("MeasurementSmokeNumber3", m_fSmokeNumber3.ToString("F1", NumberFormatInfo.CurrentInfo));
            }
            if (m_fSmokeNumberMean >= 0)
            {
                fields[0].AddField("MeasurementSmokeNumberMean", m_fSmokeNumberMean.ToString("F1", NumberFormatInfo.CurrentInfo));
            }
            // Only values strictly between -100000 and 10000 are printed; anything outside that
            // range, including the float.MinValue sentinel, is left out.
            if (m_fHCT > -100000.0f && m_fHCT < 10000.0f)
            {
                fields[0].AddField("MeasurementHCT", m_fHCT.ToString("F1", NumberFormatInfo.CurrentInfo) + " " + m_strHCTUnit);
            }
            // Pump number and refrigerant are added even when empty, unlike the text values
            // further down.
            fields[0].AddField("MeasurementSmokePumpNr", m_strSmokePumpNr);
            fields[0].AddField("MeasurementRefrigerant", m_strRefrigerant);
            if (m_fFuelHumidity >= 0)
            {
                // Unlike CO2max, no format provider is passed here. ToString then still uses the
                // current culture's decimal separator.
                fields[0].AddField("MeasurementFuelHumidity", m_fFuelHumidity.ToString("F2") + " %");
            }
            if (m_fNominalPower >= 0)
            {
                // F0 rounds to whole kilowatts. For example, 24.6 gives "25 kW".
                fields[0].AddField("MeasurementNominalPower", m_fNominalPower.ToString("F0") + " kW");
            }
            if (m_fParticleRaw >= 0)
            {
                // The raw particle value is likewise rounded to a whole number, with a fixed mg/m³
                // unit.
                fields[0].AddField("MeasurementParticleRaw", m_fParticleRaw.ToString("F0") + " mg/m³");
            }
            // For the text values from here on, an empty string means not recorded, and such
            // fields are left out rather than added empty.
            if (m_strLoadRange != string.Empty)
            {
                fields[0].AddField("MeasurementLoadRange", m_strLoadRange);
            }
            if (m_strFirmwareVersionProbe != string.Empty)
            {
                fields[0].AddField("MeasurementFirmwareVersionProbe", m_strFirmwareVersionProbe);
            }
            if (m_strFirmwareVersionBox != string.Empty)
            {
                fields[0].AddField("MeasurementFirmwareVersionBox", m_strFirmwareVersionBox);
            }
            if (m_strSerialNumberBox != string.Empty)
            {
                fields[0].AddField("MeasurementSerialNumberBox", m_strSerialNumberBox);
            }
            if (m_strSerialNumberProbe != string.Empty)
            {
                fields[0].AddField("MeasurementSerialNumberProbe", m_strSerialNumberProbe);
            }
            if (m_dateLastServiceBox > DateTime.MinValue)
            {
                // ToShortDateString prints only the date, in the current culture's short pattern,
                // and drops the time of day.
                fields[0].AddField("MeasurementLastServiceBox", m_dateLastServiceBox.ToShortDateString());
            }
            if (m_dateLastServiceProbe > DateTime.MinValue)
            {
                fields[0].AddField("MeasurementLastServiceProbe", m_dateLastServiceProbe.ToShortDateString());
            }
            if (m_fCOUncertainty95 >= 0)
            {
                // The uncertainty values are percentages with one decimal, and each is left out
                // when negative.
                fields[0].AddField("MeasurementCOUncertainty95", m_fCOUncertainty95.ToString("F1") + " %");
            }
            if (m_fMassUncertainty95 >= 0)
            {
                fields[0].AddField("MeasurementMassUncertainty95", m_fMassUncertainty95.ToString("F1") + " %");
            }
            if (m_fMassUncertainty75 >= 0)
            {
                fields[0].AddField("MeasurementMassUncertainty75", m_fMassUncertainty75.ToString("F1") + " %");
            }
            if (m_fqAUncertainty >= 0)
            {
                fields[0].AddField("MeasurementqAUncertainty", m_fqAUncertainty.ToString("F1") + " %");
            }
            if (m_strFirmwareVersion != string.Empty)
            {
                fields[0].AddField("MeasurementFirmwareVersion", m_strFirmwareVersion);
            }
            if (m_strSystemType != string.Empty)
            {
                fields[0].AddField("MeasurementSystemType", m_strSystemType);
            }
            // Ambient temperature can be negative, so float.MinValue marks it as not recorded. It
            // carries its own unit string.
            if (m_fAmbientTemperature != float.MinValue)
                fields[0].AddField("MeasurementAmbientTemperature", m_fAmbientTemperature.ToString("F1") + " " + m_strAmbientTemperatureUnit);
            // Humidity is rounded to a whole percent. For example, 47.5 or more prints "48 %".
            if (m_fAmbientHumidity >= 0.0f)
                fields[0].AddField("MeasurementAmbientHumidity", m_fAmbientHumidity.ToString("F0") + " %");
            // The particle limit keeps three decimals. For example, 0.0204 prints "0.020 g/m³".
            if (m_fParticleLimit != float.MinValue)
                fields[0].AddField("MeasurementParticleLimit", m_fParticleLimit.ToString("F3") + " g/m³");
            if (m_strPipelineMaterial != string.Empty)
                fields[0].AddField("MeasurementPipelineMaterial", m_strPipelineMaterial);
            if (m_strPipelineNominalDiameter != string.Empty)
                fields[0].AddField("MeasurementPipelineNominalDiameter", m_strPipelineNominalDiameter);
            if (m_strTesterName != string.Empty)
                fields[0].AddField("MeasurementTesterName", m_strTesterName);
            if (m_strIdentification != string.Empty)
                fields[0].AddField("MeasurementIdentification", m_strIdentification);
            if (m_iPipelineCompressionConnectors >= 0)
            {
                // The text comes from GetPipelineCompressionConnectors, which is called only once
                // the count is recorded as non-negative.
                fields[0].AddField("MeasurementPipelineCompressionConnectors", GetPipelineCompressionConnectors());
            }
            
            // An altitude at or below -100000 counts as not recorded. The value is converted to
            // metres, or to feet when the PreferedAltitude setting is "1". If the conversion
            // throws, the stored value is printed unchanged, rounded to whole units.
            if (m_fAltitude > -100000.0f)
            {
                Units unit = Units.MeterAboveSeaLevel;
                if (cfg.PreferedAltitude == "1")
                {
                    unit = Units.FeetAboveSeaLevel;
                }

                float valueUser = m_fAltitude;
                try
                {
                    valueUser = UnitConv.ISOToUser(m_fAltitude, unit);
                }
                catch
                {
                }

                // F0 rounds to whole units. For example, 512.6 metres prints "513" followed by the
                // unit's name.
                fields[0].AddField("MeasurementAltitude", valueUser.ToString("F0", NumberFormatInfo.CurrentInfo) + " " + UnitConv.GetName(unit));
            }

            // Only mode 1 has a label. Mode 0 and any other non-negative value still add the
            // field, but with an empty string, so the placeholder prints as nothing.
            if (m_iPressureMode >= 0)
            {
                string pressureModeString = string.Empty;
                switch (m_iPressureMode)
                {
                    case 1:
                        pressureModeString = Localize.GetText(m_rm, "Label.PressureModePRel.Text");
                        break;
                    case 0:
                    default:
                        break;
                }

                fields[0].AddField("MeasurementPressureMode", pressureModeString);
            }

            if (m_programType == ProgramType.obbera330)
            {
                // Checklist answers are stored as 0, 1 or 2 and turned into localized text through
                // these tables. wertungMaengel reads 0 as no and 1 as yes, wertungPositiv reads 0
                // as negative and 1 as positive, and 2 means "not checked" in both. A code above 2
                // has no entry in either table.
                FieldList wertungMaengel = new FieldList();
                wertungMaengel.AddField("0", Localize.GetText(m_rm, "Mean.No.Text"));
                wertungMaengel.AddField("1", Localize.GetText(m_rm, "Mean.Yes.Text"));
                wertungMaengel.AddField("2", Localize.GetText(m_rm, "Mean.NotChecked.Text"));

                FieldList wertungPositiv = new FieldList();
                wertungPositiv.AddField("0", Localize.GetText(m_rm, "Mean.Negative.Text"));
                wertungPositiv.AddField("1", Localize.GetText(m_rm, "Mean.Positive.Text"));
                wertungPositiv.AddField("2", Localize.GetText(m_rm, "Mean.NotChecked.Text"));
                
                if (m_iCOLessThan >= 0)
                {
                    // GetField receives the code as a string key, so codes 0, 1 and 2 pick the
                    // texts set up above.
                    fields[0].AddField("MeasurementCOLessThan", wertungMaengel.GetField(m_iCOLessThan.ToString()));
                }
                if(m_iLegalRegulation >= 0)
                {
                    // The legal regulation answer goes under the key MeasurementCOLegalRegulation,
                    // with CO in the name.
                    fields[0].AddField("MeasurementCOLegalRegulation", wertungMaengel.GetField(m_iLegalRegulation.ToString()));
                }
                if (m_iIsolation >= 0)
                {
                    // Isolation, controller and air circulation use the positive/negative table
                    // instead of the yes/no one.
                    fields[0].AddField("MeasurementIsolation", wertungPositiv.GetField(m_iIsolation.ToString()));
                }
                if (m_iController >= 0)
                {
                    fields[0].AddField("MeasurementController", wertungPositiv.GetField(m_iController.ToString()));
                }
                if (m_iCirculationOfAir >= 0)
                {
                    fields[0].AddField("MeasurementCirculationOfAir", wertungPositiv.GetField(m_iCirculationOfAir.ToString()));
                }
            }

            if (m_strBoilerBrand != string.Empty)
            {
                fields[0].AddField("MeasurementBoilerBrand", m_strBoilerBrand);
            }
            if (m_strBoilerModel != string.Empty)
            {
                fields[0].AddField("MeasurementBoilerModel", m_strBoilerModel);
            }
            if (m_strBurnerBrand != string.Empty)
            {
                fields[0].AddField("MeasurementBurnerBrand", m_strBurnerBrand);
            }
            if (m_strBurnerModel != string.Empty)
            {
                fields[0].AddField("MeasurementBurnerModel", m_strBurnerModel);
            }
            if (m_strInjectorType != string.Empty)
            {
                fields[0].AddField("MeasurementInjectorType", m_strInjectorType);
            }
            if (m_strSerialNumberBoiler != string.Empty)
            {
                fields[0].AddField("MeasurementSerialNumberBoiler", m_strSerialNumberBoiler);
            }
            if (m_strBoilerModelType != string.Empty)
            {
                fields[0].AddField("MeasurementBoilerModelType", m_strBoilerModelType);
            }
            if (m_strSmokeOutletType != string.Empty)
            {
                fields[0].AddField("MeasurementSmokeOutletType", m_strSmokeOutletType);
            }
            if (m_strBoilerType != string.Empty)
            {
                fields[0].AddField("MeasurementBoilerType", m_strBoilerType);
            }
            if (m_strNoxEmissionClass != string.Empty)
            {
                fields[0].AddField("MeasurementNoxEmissionClass", m_strNoxEmissionClass);
            }
            if (m_strNoxEmissionClassGasOther != string.Empty)
            {
                fields[0].AddField("MeasurementNoxEmissionClassGasOther", m_strNoxEmissionClassGasOther);
            }
            if (m_strParticleText != string.Empty)
            {
                fields[0].AddField("MeasurementParticleText", m_strParticleText);
            }
            if (m_strC3H8 != string.Empty)
            {
                fields[0].AddField("MeasurementC3H8", m_strC3H8);
            }
            // These dates use DateTime.MinValue as not recorded and print as short dates without a
            // time.
            if (m_dateBoilerInitiation != DateTime.MinValue)
            {
                fields[0].AddField("MeasurementBoilerInitiation", m_dateBoilerInitiation.ToShortDateString());
            }
            if (m_dateBurnerInitiation != DateTime.MinValue)
            {
                fields[0].AddField("MeasurementBurnerInitiation", m_dateBurnerInitiation.ToShortDateString());
            }
            if (m_dateLastServiceHeatingSystem != DateTime.MinValue)
            {
                fields[0].AddField("MeasurementLastServiceHeatingSystem", m_dateLastServiceHeatingSystem.ToShortDateString());
            }
            if (m_dateLastVisitChimneySweeper != DateTime.MinValue)
            {
                fields[0].AddField("MeasurementLastVisitChimneySweeper", m_dateLastVisitChimneySweeper.ToShortDateString());
            }
            // Actual and reference power are percentages with one decimal.
            if (m_fActualPower != float.MinValue)
            {
                fields[0].AddField("MeasurementActualPower", m_fActualPower.ToString("F1") + " %");
            }
            if (m_fReferencePower != float.MinValue)
            {
                fields[0].AddField("MeasurementReferencePower", m_fReferencePower.ToString("F1") + " %");
            }
            if (m_fPressureInjection != float.MinValue)
            {
                // Injection pressure always prints in bar, not in m_strPressureUnit.
                fields[0].AddField("MeasurementPressureInjection", m_fPressureInjection.ToString("F1") + " bar");
            }
            if (m_fCOAmb != float.MinValue)
            {
                // Ambient CO prints as whole ppm. The separate rating text is added as
                // MeasurementAttestationCOResult further down.
                fields[0].AddField("MeasurementCOAmb", m_fCOAmb.ToString("F0") + " ppm");
            }
            if (m_fDraft != float.MinValue)
            {
                // Draft uses the same pressure unit as the obbera330 pressures, but it is added
                // for every program type.
                fields[0].AddField("MeasurementDraft", m_fDraft.ToString("F1") + " " + m_strPressureUnit);
            }
            // Unlike the checklist answers above, attestation values are printed as the raw
            // integer, not as localized text. Only -1 marks them as not recorded, so any other
            // value, including other negatives, is printed.
            if (m_iAttestationVentilationOK != -1)
            {
                // The value prints as its plain digits. For example, 0 gives "0" and 1 gives "1".
                fields[0].AddField("MeasurementAttestationVentilationOK", m_iAttestationVentilationOK.ToString());
            }
            if (m_iAttestationBoilerCleaned != -1)
            {
                fields[0].AddField("MeasurementAttestationBoilerCleaned", m_iAttestationBoilerCleaned.ToString());
            }
            if (m_iAttestationChimneyIsolationOK != -1)
            {
                fields[0].AddField("MeasurementAttestationChimneyIsolationOK", m_iAttestationChimneyIsolationOK.ToString());
            }
            if (m_iAttestationHotWaterSettingOK != -1)
            {
                fields[0].AddField("MeasurementAttestationHotWaterSettingOK", m_iAttestationHotWaterSettingOK.ToString());
            }
            if (m_iAttestationTempAndTimeOK != -1)
            {
                fields[0].AddField("MeasurementAttestationTempAndTimeOK", m_iAttestationTempAndTimeOK.ToString());
            }
            if (m_iAttestationHeaterUseThermostates != -1)
            {
                fields[0].AddField("MeasurementAttestationHeaterUseThermostates", m_iAttestationHeaterUseThermostates.ToString());
            }
            if (m_iAttestationHouseIsolationChecked != -1)
            {
                fields[0].AddField("MeasurementAttestationHouseIsolationChecked", m_iAttestationHouseIsolationChecked.ToString());
            }
            if (m_iAttestationHeatingIsolationChecked != -1)
            {
                fields[0].AddField("MeasurementAttestationHeatingIsolationChecked", m_iAttestationHeatingIsolationChecked.ToString());
            }
            if (m_iAttestationCentralControlActive != -1)
            {
                fields[0].AddField("MeasurementAttestationCentralControlActive", m_iAttestationCentralControlActive.ToString());
            }
            if (m_iAttestationControlTerminalUsed != -1)
            {
                fields[0].AddField("MeasurementAttestationControlTerminalUsed", m_iAttestationControlTerminalUsed.ToString());
            }
            if (m_iAttestationRoomThermostatesUsed != -1)
            {
                fields[0].AddField("MeasurementAttestationRoomThermostatesUsed", m_iAttestationRoomThermostatesUsed.ToString());
            }
            if (m_iAttestationRoomTemperatureEqual != -1)
            {
                fields[0].AddField("MeasurementAttestationRoomTemperatureEqual", m_iAttestationRoomTemperatureEqual.ToString());
            }
            if (m_iAttestationTubesClean != -1)
            {
                fields[0].AddField("MeasurementAttestationTubesClean", m_iAttestationTubesClean.ToString());
            }
            if (m_iAttestationSystemWellDimensioned != -1)
            {
                fields[0].AddField("MeasurementAttestationSystemWellDimensioned", m_iAttestationSystemWellDimensioned.ToString());
            }
            if (m_iAttestationTipCondensingBoiler != -1)
            {
                fields[0].AddField("MeasurementAttestationTipCondensingBoiler", m_iAttestationTipCondensingBoiler.ToString());
            }
            if (m_iAttestationTipBlueFlameBurner != -1)
            {
                fields[0].AddField("MeasurementAttestationTipBlueFlameBurner", m_iAttestationTipBlueFlameBurner.ToString());
            }
            if (m_iAttestationTipHeatPump != -1)
            {
                fields[0].AddField("MeasurementAttestationTipHeatPump", m_iAttestationTipHeatPump.ToString());
            }
            if (m_iAttestationTipSolarThermalEnergy != -1)
            {
                fields[0].AddField("MeasurementAttestationTipSolarThermalEnergy", m_iAttestationTipSolarThermalEnergy.ToString());
            }
            if (m_iAttestationTipBiomassIntegration != -1)
            {
                fields[0].AddField("MeasurementAttestationTipBiomassIntegration", m_iAttestationTipBiomassIntegration.ToString());
            }
            if (m_iAttestationPilotLightOk != -1)
            {
                fields[0].AddField("MeasurementAttestationPilotLightOk", m_iAttestationPilotLightOk.ToString());
            }
            if (m_iAttestationExtraktorOk != -1)
            {
                fields[0].AddField("MeasurementAttestationExtraktorOk", m_iAttestationExtraktorOk.ToString());
            }
            if (m_iAttestationConnectingPipeOk != -1)
            {
                fields[0].AddField("MeasurementAttestationConnectingPipeOk", m_iAttestationConnectingPipeOk.ToString());
            }
            if (m_iAttestationSafetyCheck != -1)
            {
                fields[0].AddField("MeasurementAttestationSafetyCheck", m_iAttestationSafetyCheck.ToString());
            }

            if (m_iAttestationFlowOk != -1)
            {
                fields[0].AddField("MeasurementAttestationFlowOk", m_iAttestationFlowOk.ToString());
            }

            if (m_iAttestationExhaustSystemCleaned != -1)
            {
                fields[0].AddField("MeasurementAttestationExhaustSystemCleaned", m_iAttestationExhaustSystemCleaned.ToString());
            }

            if (m_iAttestationBurnerCleaned != -1)
            {
                fields[0].AddField("MeasurementAttestationBurnerCleaned", m_iAttestationBurnerCleaned.ToString());
            }

            if (m_iAttestationFiltersCleaned != -1)
            {
                fields[0].AddField("MeasurementAttestationFiltersCleaned", m_iAttestationFiltersCleaned.ToString());
            }

            if (m_iAttestationHeatingCleaned != -1)
            {
                fields[0].AddField("MeasurementAttestationHeatingCleaned", m_iAttestationHeatingCleaned.ToString());
            }

            if (m_iAttestationPumpChecked != -1)
            {
                fields[0].AddField("MeasurementAttestationPumpChecked", m_iAttestationPumpChecked.ToString());
            }
            if (m_iAttestationGrateCleaned != -1)
            {
                fields[0].AddField("MeasurementAttestationGrateCleaned", m_iAttestationGrateCleaned.ToString());
            }
            if (m_iAttestationCompleteSystemChecked != -1)
            {
                fields[0].AddField("MeasurementAttestationCompleteSystemChecked", m_iAttestationCompleteSystemChecked.ToString());
            }
            if (m_iAttestationRegulationChecked != -1)
            {
                fields[0].AddField("MeasurementAttestationRegulationChecked", m_iAttestationRegulationChecked.ToString());
            }
            if (m_iAttestationConnectionDistractionChecked != -1)
            {
                fields[0].AddField("MeasurementAttestationConnectionDistractionChecked", m_iAttestationConnectionDistractionChecked.ToString());
            }
            if (m_iAttestationSealingOk != -1)
            {
                fields[0].AddField("MeasurementAttestationSealingOk", m_iAttestationSealingOk.ToString());
            }
            if (m_iAttestationVentilationCleaned != -1)
            {
                fields[0].AddField("MeasurementAttestationVentilationCleaned", m_iAttestationVentilationCleaned.ToString());
            }
            if (m_iAttestationSupplySystemOk != -1)
            {
                fields[0].AddField("MeasurementAttestationSupplySystemOk", m_iAttestationSupplySystemOk.ToString());
            }
            if (m_iAttestationAshesCompletelyRemoved != -1)
            {
                fields[0].AddField("MeasurementAttestationAshesCompletelyRemoved", m_iAttestationAshesCompletelyRemoved.ToString());
            }
            // An empty rating text leaves the field out, as GetCOAmbResult returns for
            // float.MinValue.
            if (m_strCOAmbResult != string.Empty)
            {
                fields[0].AddField("MeasurementAttestationCOResult", m_strCOAmbResult);
            }

            if (m_fAT != float.MinValue)
            {
                // Each gas value has its own precision and unit strings. GetPrecision turns the
                // precision into the format string for ToString.
                fields[0].AddField("MeasurementAT", m_fAT.ToString(GetPrecision(m_strPrecisionAT)) + " " + m_strUnitAT);
            }
            // This is the measured CO value. It is separate from the ambient CO field added above.
            if (m_fCO != float.MinValue)
            {
                fields[0].AddField("MeasurementCO", m_fCO.ToString(GetPrecision(m_strPrecisionCO)) + " " + m_strUnitCO);
            }
            if (m_fNOX != float.MinValue)
            {
                fields[0].AddField("MeasurementNOX", m_fNOX.ToString(GetPrecision(m_strPrecisionNOX)) + " " + m_strUnitNOX);
            }
            // The key MeasurementCO2 holds m_fCO2meas. MeasurementCO2max above is a different
            // value.
            if (m_fCO2meas != float.MinValue)
            {
                fields[0].AddField("MeasurementCO2", m_fCO2meas.ToString(GetPrecision(m_strPrecisionCO2meas)) + " " + m_strUnitCO2meas);
            }
            if (m_fO2meas != float.MinValue)
            {
                fields[0].AddField("MeasurementO2", m_fO2meas.ToString(GetPrecision(m_strPrecisionO2meas)) + " " + m_strUnitO2meas);
            }

            if (m_dataResults != null)
            {
                // Without a results table, neither result fields nor range fields are added. With
                // one, each row and each column after the first gives one field.
                for (int i = 0; i < m_dataResults.Rows.Count; i++)
                {
                    DataRow row = m_dataResults.Rows[i];
                    for (int j = 1; j < m_dataResults.Columns.Count; j++)
                    {
                        // Each key joins the column caption with the first cell of the row, and
                        // that first cell is never written as a value itself. Example: caption
                        // "CO" with row label "Mean" gives the key "CO Mean".
                        String key = m_dataResults.Columns[j].Caption + " " + row[0];
                        fields[0].AddField(key, row[j] as string);
                        // The converted key is added as a second entry only when looking it up
                        // returns an empty string. If the conversion leaves the key unchanged and
                        // the value is not empty, nothing is added twice.
                        key = Unicode.VisibleCharsEvenAfterDeactivatingThem(key);
                        if (fields[0].GetField(key) == string.Empty)
                        {
                            fields[0].AddField(key, row[j] as string);
                        }
                    }
                }

                // Range fields are added only when a results table exists.
                GetRangeFields(fields);
            }

            // These two lines come after every call that fills system and customer fields, so the
            // ID keys end up holding the shown IDs read back from those fields.
            fields[0].SetField("SystemSystemID", fields[0].GetField("SystemSystemIDShown"));
            fields[0].SetField("CustomerCustomerID", fields[0].GetField("CustomerCustomerIDShown"));

            /************************************
             * t324 PLUGINS
             ************************************/

            string formularID = m_measurement.GetFormularID(m_strUsedMeasurementID);

            // Details of the form linked to the measurement are gathered in a separate list first
            // and then copied in, one entry at a time.
            FieldList formularDetails = new FieldList();
            // Unlike the cached helpers above, a new Formular helper is created on each call.
            Formular form = new Formular(m_database);
            form.GetFormularDetails(formularID, false, formularDetails);

            //Add all details to the data field
            for (int i = 0; i < formularDetails.Count; i++)
            {
                // Form details are added after all measurement fields and before the T324 and
                // plugin fields.
                fields[0].AddField(formularDetails.GetFieldName(i), formularDetails.GetField(i));
            }

            // Like GetRangeFields, this call receives the whole array and adds to the list at
            // index 0.
            GetAllT324Fields(fields);

            // The plugin runs last, so it receives the list with every field added above.
            m_reportPluginManager.GetDataFromPlugin(iMeasureType, fields[0]);

            // The filled list is stored in m_fieldsData as well as being returned.
            m_fieldsData = fields[0];
            
            // The returned array holds the same list object that m_fieldsData refers to, so a
            // change made through either reference shows in both.
            return fields;
        }
    }
}
