using System;
using Obbera.Base;
using Obbera.DB;

namespace Obbera.Instrument
{
	/// <summary>
	/// Export von Messungen nach Excel
	/// </summary>
	public static class ImportExportXLS
	{
		public static void Export( ProgramType programType, Database database, string strFileName, string strMeasurementID, bool b1, bool b2, object x )
		{
			throw new NotImplementedException();
		}
	}
}
