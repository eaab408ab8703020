using System;
using System.Resources;
using System.Windows.Forms;
using Obbera.Base;
using Obbera.DB;

namespace Obbera.Modul.Measurement
{
	public class AnalysisDialog : Form
	{
		public AnalysisDialog( ResourceManager rm, Database database, int iMeasureType )
		{
			throw new NotImplementedException();
		}
	}

	public class ChangeColumnsDialog : Form
	{
		public ChangeColumnsDialog( ResourceManager rm, FieldList columns )
		{
			throw new NotImplementedException();
		}

		public FieldList NewColumns()
		{
			throw new NotImplementedException();
		}
	}

	public class SelectReportTemplateDialog : Form
	{
		public SelectReportTemplateDialog( ResourceManager rm, Database database, ProgramType programType )
		{
			throw new NotImplementedException();
		}

		public string SelectedType { get; set; }
	}
}
