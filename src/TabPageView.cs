using System;
using System.Data;
using System.Resources;
using Infragistics.Win.UltraWinTabControl;
using Obbera.Base;
using Obbera.DB;
using Obbera.Modul;
using Obbera.Report;
using Obbera.UI.Controls;

namespace Obbera.Modul.Measurement
{
	/// <summary>
	/// Basis der Reiterseiten, die die Messungsansicht zusätzlich zeigt
	/// </summary>
	public abstract class TabPageView : UltraTab
	{
		/// <summary>
		/// Die Seite hat Daten geändert
		/// </summary>
		public event EventHandler DataEntryChanged;

		/// <summary>
		/// Baut die Seite auf
		/// </summary>
		public abstract void Init();

		/// <summary>
		/// Eine andere Seite hat Daten geändert
		/// </summary>
		public abstract void DataChanged();

		protected void OnDataEntryChanged()
		{
			if ( DataEntryChanged != null )
			{
				DataEntryChanged( this, EventArgs.Empty );
			}
		}
	}

	public class TabPageDataSheet : TabPageView
	{
		public TabPageDataSheet( Database database, ResourceManager rm, string strSystemID, ProgramType programType )
		{
			throw new NotImplementedException();
		}

		public override void Init()
		{
		}

		public override void DataChanged()
		{
		}
	}

	public class TabPageDataEntry : TabPageView
	{
		public TabPageDataEntry( Database database, ResourceManager rm, ProgramType programType, string strMeasurementID, string strSerialNumber, DateTime timeStart )
		{
			throw new NotImplementedException();
		}

		public TButtonX ButtonPDFReport { get; private set; }
		public TButtonX ButtonPreviewReport { get; private set; }
		public TButtonX ButtonPrintReport { get; private set; }
		public string HeatingSystemName { get; set; }

		public override void Init()
		{
		}

		public override void DataChanged()
		{
		}
	}

	public class TabPageBasisAnalysis : TabPageView
	{
		public event TChartEventHandler ChartNeeded;
		public event Progress Progress;

		public TabPageBasisAnalysis( Database database, ResourceManager rm, ProgramType programType, string strMeasurementID, int iMeasureType, string strSerialNumber, DateTime timeStart, DataTable data )
		{
			throw new NotImplementedException();
		}

		public DateTime TimeStart { get; set; }
		public DateTime TimeEnd { get; set; }

		public override void Init()
		{
		}

		public override void DataChanged()
		{
		}
	}

	public class TabPageDiagnosis : TabPageView
	{
		public TabPageDiagnosis( Database database, ResourceManager rm, string strMeasurementID, int iMeasureType, string strSerialNumber, DateTime timeStart )
		{
			throw new NotImplementedException();
		}

		public override void Init()
		{
		}

		public override void DataChanged()
		{
		}
	}
}
