/*
 * Registers a measurement view module and holds the state it needs. The module is shown only when
 * the user's rights include ViewRead. Its category, name and icon come from an embedded resource
 * set, and its index is fixed. It becomes enabled when a non-empty measurement ID is set, and it
 * raises a state-change notification only when the ID switches between empty and non-empty. The
 * constructor prepares resource lookup, empty ID strings, three 1024-entry string arrays filled
 * with empty strings, and empty field lists. Database facades are attached later through
 * SetDatabaseFacades, and the remaining fields hold measurement, device, attestation and printing
 * data.
 */
using System;
using System.Drawing;
using System.Data;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabControl;
using Obbera.UI.Controls;
using Infragistics.Win;
using Obbera.UI.Graph;
using Obbera.Instrument;
using System.Collections;
using Obbera.Report.Printing;
using Obbera.Report;

namespace Obbera.Modul.Measurement
{
    public partial class ViewMeasurement : Interface
    {
        /// <summary>
        /// Imports the Win32 GDI call that returns one capability value of the device context
        /// passed in hdc, selected by capindex.
        /// </summary>
        [DllImport("gdi32.dll")]
        static extern int GetDeviceCaps(IntPtr hdc, int capindex);
        /// <summary>
        /// HORZRES and VERTRES are the standard GDI indices for the width and height of the
        /// printable area, in pixels.
        /// </summary>
        private const int HORZRES = 8;
        private const int VERTRES = 10;
        /// <summary>
        /// PHYSICALOFFSETX and PHYSICALOFFSETY are the standard GDI indices for the distance from
        /// the physical page edge to the printable area, in device units.
        /// </summary>
        private const int PHYSICALOFFSETX = 112;
        private const int PHYSICALOFFSETY = 113;

        /// <summary>
        /// Sets every field that SetActualMeasurement, IsEnabled and the localized getters read, so
        /// they can be called right after construction without null checks.
        /// </summary>
        public ViewMeasurement()
        {
            // The base name must match the embedded resources in this assembly; a mismatch does
            // not fail here but throws MissingManifestResourceException at the first GetText or
            // GetObject lookup.
            m_rm = new ResourceManager("Obbera.Modul.Measurement.ModulMeasurement",
                                       GetType().Assembly);

            // The IDs start as empty strings rather than null because SetActualMeasurement and
            // IsEnabled read m_strActualMeasurementID.Length, which would throw on null.
            m_strActualMeasurementID = string.Empty;
            m_strUsedMeasurementID = string.Empty;
            m_strCycle = string.Empty;
            m_strSystemID = string.Empty;
            m_bPrintFirstPage = false;
            // Null marks that no range data exists yet, unlike the other arrays, which are
            // allocated here.
            m_iRanges = null;
            m_bSetWidth = true;

            // Obbera 330

            m_strViewIdentsObbera330 = new string[1024];
            m_strUnitsObbera330 = new string[1024];
            m_strAveragesCalculated = new string[1024];
            // Must run after all three arrays are allocated, because the fill loops read each
            // array's Length; afterwards every entry is string.Empty rather than null.
            Fill330ArraysWithEmptyValues();

            m_bActualizingFields = false;

            // Both field lists start empty rather than null, unlike m_fieldsData, which the
            // constructor does not set.
            m_fieldsSummary = new Obbera.Base.FieldList();
            m_fieldPrecision = new Base.FieldList();

            m_arrayTabPages = new ArrayList();
        }

        /// <summary>
        /// Each loop is bounded by its own array's Length, so the arrays may differ in size.
        /// Calling this again resets every entry to string.Empty, and calling it before the arrays
        /// exist throws NullReferenceException.
        /// </summary>
        private void Fill330ArraysWithEmptyValues()
        {
            for (int i = 0; i < m_strViewIdentsObbera330.Length; i++)
            {
                m_strViewIdentsObbera330[i] = string.Empty;
            }
            for (int i = 0; i < m_strUnitsObbera330.Length; i++)
            {
                m_strUnitsObbera330[i] = string.Empty;
            }
            for (int i = 0; i < m_strAveragesCalculated.Length; i++)
            {
                m_strAveragesCalculated[i] = string.Empty;
            }
        }

        /// <summary>
        /// Treats userRights as a flag set. If the bitwise AND with ViewRead is zero, the module is
        /// hidden and m_programType keeps its previous value. For example, rights that lack
        /// ViewRead return false, and any rights that include ViewRead store programType and return
        /// true.
        /// </summary>
        public override bool ShowModul(Obbera.Base.ProgramType programType, UserRights userRights,
                                       Obbera.DB.Config config)
        {
            if ((userRights & UserRights.ViewRead) == 0)
            {
                return false;
            }
            m_programType = programType;
            return true;
        }

        public override string GetCategory()
        {
            // The key is looked up in m_rm, so the text follows whatever culture the resource
            // manager resolves.
            return Obbera.Base.Localize.GetText(m_rm, "CategoryMeasurements");
        }

        public override string GetName()
        {
            return Obbera.Base.Localize.GetText(m_rm, "NameViewMeasurement");
        }

        public override int GetIndex()
        {
            return 230;
        }

        /// <summary>
        /// GetObject returns null for a missing key, and the cast then yields null. A resource of
        /// another type makes the cast throw InvalidCastException.
        /// </summary>
        public override Bitmap GetBitmap()
        {
            return (Bitmap)(m_rm.GetObject("ViewMeasurement32"));
        }

        /// <summary>
        /// Only stores the references, with no null check; m_measurement, m_customer and
        /// m_heatingSystem stay null until this is called.
        /// </summary>
        public void SetDatabaseFacades(Obbera.DB.Measurement meas, Obbera.DB.HeatingSystem heat, Obbera.DB.Customer cust)
        {
            m_measurement = meas;
            m_customer = cust;
            m_heatingSystem = heat;
        }

        /// <summary>
        /// The old enabled state is computed before the field is overwritten, so the comparison
        /// sees both states. For example, going from "" to "M1" gives false then true and raises
        /// OnModulStateChanged(true). Going from "M1" to "M2" gives true both times and raises
        /// nothing. A null actualID throws at Length before anything changes.
        /// </summary>
        public override void SetActualMeasurement(string actualID)
        {
            bool bOldEnabled = (m_strActualMeasurementID.Length > 0);
            bool bNewEnabled = (actualID.Length > 0);
            m_strActualMeasurementID = actualID;
            if (bOldEnabled != bNewEnabled)
            {
                OnModulStateChanged(bNewEnabled);
            }
        }

        /// <summary>
        /// Uses the same non-empty test as SetActualMeasurement, so the notified state and this
        /// result always agree.
        /// </summary>
        public override bool IsEnabled()
        {
            return m_strActualMeasurementID.Length > 0;
        }

        #region DB Tabellen
        /// <summary>
        /// Written only by ShowModul, and only when the rights check passes.
        /// </summary>
        private Obbera.Base.ProgramType m_programType;
        private Obbera.DB.Database m_database;
        private ResourceManager m_rm;

        private Panel m_modulPanel;
        /// <summary>
        /// Its emptiness alone decides whether the module is enabled; the content is not inspected
        /// here.
        /// </summary>
        private string m_strActualMeasurementID;
        private string m_strUsedMeasurementID;
        private string m_strSystemID;

        private Panel m_panelInfo;

        private UltraTabControl m_tabControlData;

        private DataTable m_dataTable;
        private DataSet m_dataSet;
        private DataTable m_dataResults;

        private TDisplayList m_listSingle;
        private TDataList m_dataParent;
        private Panel m_scrollPanel;
        private TEntryMask m_entryInputFields;

        private Panel m_panelData;

        private TDataList m_listData;
        /// <summary>
        /// Initialized to true in the constructor.
        /// </summary>
        private bool m_bSetWidth;

        private Splitter m_splitterData;
        private TDataList m_listResults;
        private int m_splitPos;

        private bool m_templatesChecked;
        private TGraph m_graph;
        #endregion

        private DateTime m_timeStart;
        private DateTime m_timeEnd;

        private string m_strInstrument;
        private string m_strSerialNumber;

        #region Controls & Buttons

        private TTextBox m_textRemark;

        private TButtonX m_buttonPrintInfo;
        private TButtonX m_buttonPrintGraphics;
        private TButtonX m_buttonPrintTable;

        private TButtonX m_buttonPreviewInfo;
        private TButtonX m_buttonPreviewTable;
        private TButtonX m_buttonPreviewGraphics;

        private TButtonX m_buttonPDFInfo;
        private TButtonX m_buttonPDFGraphics;
        private TButtonX m_buttonPDFTable;

        private TButtonX m_buttonExportGraphics;
        private TButtonX m_buttonDirectPrintGraphics;

        private TButtonX m_buttonExportInfo;
        private TButtonX m_buttonExportTable;

        private TButtonX m_buttonExportExcel;

        private TButtonX m_buttonExportClipboard;
        private TButtonX m_buttonGraphDialog;
        private TButtonX m_buttonSaveBitmap;

        private TButtonX m_buttonReportingTable;
        

        private TButtonX m_buttonReorder;
        #endregion

        #region Emissionen-Messung allgemeine Daten

        private int m_iType; // Messart

        private Serviceability m_iServiceability; // Zustand des Messgeraetes (bestanden/nicht bestanden)

        private VisualInspection m_iVisualInspection; // Sichtprüfung (bestanden/nicht bestanden)

        private int m_iRequiredPeriod; // geforderte Haltedauer

        private float m_fCheckPressure; // Prüfdruck
        private string m_strCheckPressureUnit; // Einheit des Prüfdrucks

        private int m_iGasType; // Gas
        private PipelineType m_iPipelineType; // Rohrleitungsart   (GA, HD, ND)
        private int m_iPipelineVolume; // Leitungsvolumen
        private float m_fPipelineVolumeLit; // Leitungsvolumen in    l
        private int m_iStabilizationTime; // gemessene Stabilisierungszeit
        private int m_iStabilizationTimeRequired; // erforderliche Stabilisierungszeit
        private int m_iMeasureTime; // Dauer der selektierten Messung
        private float m_fAbsolutePressure; // Barometerdruck
        private float m_fReferencePressure; // Bezugsdruck
        private float m_fVolume; // Volumenstrom durch Messgaet

        private DateTime m_dateStartStab; // Zeitpunkt des Stabilisierungsbeginns
        private DateTime m_dateStartMeas; // Zeitpunkt des Messbeginns
        private DateTime m_dateStopMeas; // Zeitpunkt des Messendes
        private string m_strPressurePrecision; // Druckmessaufloesung 00.0, .00xx (z.B. 64,5 mbar oder 6,234 mbar)

        private string m_strAbsolutePressureUnit; // Einheit des Barometerdrucks
        private string m_strPressureUnit; // Einheit des Bezugsdruckes
        private string m_strPressureTestUnit; // Einheit des Prüfdrucks

        private float m_fPressure1; // Druckausgangswert
        private float m_fPressure2; // Enddruck
        private float m_fPressureDiff; // Druckdifferenz
        private float m_fTolerance; // Toleranz
        private float m_fWorkingPressure; // Betriebsdruck

        private float m_fLeakageRate; // Leckrate (korrigiert)
        private float m_fTemperatureChange; // Temperaturänderung

        private int m_iPipelineCompressionConnectors; // Anzahl der Presssverbindungen

        private string m_strPipelineNominalDiameter; // Nenndurchmesser
        private string m_strPipelineMaterial; // Rohrmaterial
        private String m_strTestMedium; // Pruefmedium

        private int m_iTestPassed; // Dokumentationsfeld fuer Pruefergebnis (0 = nicht bestanden, 1 = bestanden)

        private String m_strConnectionToPipeline; // Anschlüsse an die Rohrleitung

        private string m_strTestType; // Pruefart (Erstpruefung, Wiederholungspruefung)

        private float m_fPressureDiffAllowed; // zulaessige Druckdifferenz
        private float m_fLeakageRateUncorrected; // Leckrate unkorrigiert

        private string m_strReferenceGas; // verwendetes Bezugsgas

        private string m_strCheckPressure; // Pruefdruck (im Klartext)
        private string m_strGasType; // Gasart (Naturgas, live, mechanisch nachgewiesen, sonstiges Gas)

        private string m_strIdentification; // Identifikation der Messung

        private string m_strPipelineVolume; // Leitungsvolumen (im Klartext)
        private string m_strPipelineType; // Rohrleitungsart (im Klartext)
        private string m_strVisualInspection; // Sichtpruefung (im Klartext)
        private string m_strServiceability; // Messgeraetezustand (im Klartext)
        private string m_strTelltaleCount; // Anzahl der Leckanzeiger
        private string m_strTelltaleNumber; // Nummer der Leckanzeiger im KanalTester-Dokument

        private string m_strTesterName;
        #endregion

        #region Emissionen-Zusatzdaten
        private string m_strFuel; // Brennstoff
        private float m_fCO2max; // Kohlendioxid max.
        private float m_fO2Ref; // Referenz-Sauerstoff
        private int m_iOilDerivate; // Oeltype
        private int m_iUserFuel;
        private int m_iFuelIsGas;
        private float m_fHCT; // HCT
        private string m_strHCTUnit;
        private float m_fSmokeNumber1; // Russzahl 1
        private float m_fSmokeNumber2; // Russzahl 2
        private float m_fSmokeNumber3; // Russzahl 3
        private float m_fSmokeNumberMean; // Russzahl mittel
        private string m_strSmokePumpNr; // Russpumpen-Nr.
        private string m_strRefrigerant; // Kaeltemittel
        /// <summary>
        /// Mode values follow the numbering in the trailing note: 1 for low pressure, 2 for high
        /// pressure.
        /// </summary>
        private int m_iPressureMode;// 1 = Niederdruck (bis NS), 2  = Hochdruck (ab 2015 ab NS HS1 und HS2, vorher NSHS, HS1, HS2)
        private float m_fAltitude;// Niveaudifferenz in cm

        private int m_iCOLessThan; // CO Wert 20 erreicht?
        private int m_iLegalRegulation; //Rechtsverordnung Messgas; 1 = BImSchG, 2 = lokale Behoerde
        private int m_iIsolation;
        private int m_iController;
        private int m_iCirculationOfAir;

        #endregion

        #region EmissionView (Obbera 330)

        /// <summary>
        /// Each of these arrays is allocated with 1024 entries in the constructor and filled with
        /// string.Empty, so no entry is null before it is first written.
        /// </summary>
        private string[] m_strViewIdentsObbera330;
        private string[] m_strUnitsObbera330;
        private string[] m_strAveragesCalculated;

        private float m_fFuelHumidity;
        private string m_strLoadRange;
        private float m_fNominalPower;
        private float m_fParticleRaw;

        private string m_strFirmwareVersionProbe;
        private string m_strFirmwareVersionBox;

        private DateTime m_dateLastServiceProbe;
        private DateTime m_dateLastServiceBox;

        private string m_strSerialNumberProbe;
        private string m_strSerialNumberBox;

        private float m_fCOUncertainty95;
        private float m_fMassUncertainty95;
        private float m_fMassUncertainty75;
        private float m_fqAUncertainty;
        private string m_strFirmwareVersion;
        private string m_strSystemType;
        private float m_fAmbientTemperature;
        private string m_strAmbientTemperatureUnit;
        private float m_fAmbientHumidity;
        private float m_fParticleLimit;

        private string m_strBoilerBrand;
        private string m_strBoilerModel;
        private string m_strBurnerBrand;
        private string m_strBurnerModel;
        private string m_strInjectorType;
        private string m_strSerialNumberBoiler;
        private string m_strBoilerModelType;
        private string m_strSmokeOutletType;
        private string m_strBoilerType;
        private string m_strNoxEmissionClass;
        private string m_strNoxEmissionClassGasOther;

        private DateTime m_dateBoilerInitiation;
        private DateTime m_dateBurnerInitiation;
        private DateTime m_dateLastServiceHeatingSystem;
        private DateTime m_dateLastVisitChimneySweeper;

        private float m_fActualPower;
        private float m_fReferencePower;
        private float m_fPressureInjection;
        private float m_fCOAmb;
        private float m_fDraft;
        private string m_strC3H8;
        private string m_strParticleText;

        #region Attest
        private int m_iAttestationVentilationOK;
        private int m_iAttestationBoilerCleaned;
        private int m_iAttestationChimneyIsolationOK;
        private int m_iAttestationHotWaterSettingOK;
        private int m_iAttestationTempAndTimeOK;
        private int m_iAttestationHeaterUseThermostates;
        private int m_iAttestationHouseIsolationChecked;
        private int m_iAttestationHeatingIsolationChecked;
        private int m_iAttestationCentralControlActive;
        private int m_iAttestationControlTerminalUsed;
        private int m_iAttestationRoomThermostatesUsed;
        private int m_iAttestationRoomTemperatureEqual;
        private int m_iAttestationTubesClean;
        private int m_iAttestationSystemWellDimensioned;
        private int m_iAttestationTipCondensingBoiler;
        private int m_iAttestationTipBlueFlameBurner;
        private int m_iAttestationTipHeatPump;
        private int m_iAttestationTipSolarThermalEnergy;
        private int m_iAttestationTipBiomassIntegration;

        private int m_iAttestationPilotLightOk;
        private int m_iAttestationExtraktorOk;
        private int m_iAttestationConnectingPipeOk;
        private int m_iAttestationSafetyCheck;
        private int m_iAttestationFlowOk;
        private int m_iAttestationExhaustSystemCleaned;
        private int m_iAttestationBurnerCleaned;
        private int m_iAttestationFiltersCleaned;
        private int m_iAttestationHeatingCleaned;
        private int m_iAttestationPumpChecked;
        private int m_iAttestationGrateCleaned;
        private int m_iAttestationCompleteSystemChecked;
        private int m_iAttestationRegulationChecked;
        private int m_iAttestationConnectionDistractionChecked;
        private int m_iAttestationSealingOk;
        private int m_iAttestationVentilationCleaned;
        private int m_iAttestationSupplySystemOk;
        private int m_iAttestationAshesCompletelyRemoved;
        #endregion

        #region AveragesCalculated
        private float m_fAT;
        private string m_strUnitAT;
        private string m_strPrecisionAT;
        private float m_fCO;
        private string m_strUnitCO;
        private string m_strPrecisionCO;
        private float m_fNOX;
        private string m_strUnitNOX;
        private string m_strPrecisionNOX;
        private string m_strCOAmbResult;
        private float m_fCO2meas;
        private string m_strUnitCO2meas;
        private string m_strPrecisionCO2meas;
        private float m_fO2meas;
        private string m_strUnitO2meas;
        private string m_strPrecisionO2meas;
        /// <summary>
        /// Starts as string.Empty from the constructor, unlike the neighbouring strings in this
        /// region, which start as null.
        /// </summary>
        private string m_strCycle;
        private string m_strType;

        #endregion
        #endregion

        #region EmissionenView (Obbera 330)
        /// <summary>
        /// Allocated empty in the constructor, so it is non-null from the start.
        /// </summary>
        private Obbera.Base.FieldList m_fieldPrecision;
        #endregion
        #region Allgemeine Daten

        private Obbera.UI.Controls.TDisplayList m_displayInfo;

        private Obbera.Report.Printing.DataTablePrinter m_dataTablePrinter;
        /// <summary>
        /// Initialized to false in the constructor.
        /// </summary>
        private bool m_bPrintFirstPage;

        /// <summary>
        /// Set explicitly to null in the constructor. The other range arrays and m_iPrecision are
        /// not assigned there, so they also start as null.
        /// </summary>
        private int[] m_iRanges;
        private float[] m_fRangesMin;
        private float[] m_fRangesMax;
        private float[] m_fRangesMean;
        private float[] m_fRangesStdDev;
        private int[] m_iRangesCount;

        private int[] m_iPrecision;
        private TimeSpan m_duration;
        private TimeSpan m_requiredPeriod;
        #endregion

        private bool m_bShowParent;
        /// <summary>
        /// Starts as false in the constructor.
        /// </summary>
        private bool m_bActualizingFields;
        /// <summary>
        /// Created empty in the constructor, while m_fieldsData below is not assigned there and
        /// stays null until set.
        /// </summary>
        private Obbera.Base.FieldList m_fieldsSummary;
        /// <summary>
        /// Allocated empty in the constructor.
        /// </summary>
        private ArrayList m_arrayTabPages;
        /// <summary>
        /// Not assigned in the constructor, so it is null until set.
        /// </summary>
        private Obbera.Report.ReportPluginManager m_reportPluginManager;
        private Obbera.Base.FieldList m_fieldsData;
        /// <summary>
        /// These three facades are assigned only through SetDatabaseFacades and hold whatever
        /// references it was given, including null.
        /// </summary>
        private Obbera.DB.Measurement m_measurement;
        private Obbera.DB.HeatingSystem m_heatingSystem;
        private Obbera.DB.Customer m_customer;
    }
}
