using System;
using System.Data;
using System.Drawing;

namespace Obbera.Report.Printing
{
	/// <summary>
	/// Einfacher Tabellendruck, wenn keine Vorlage vorhanden ist
	/// </summary>
	public class DataTablePrinter
	{
		public DataTablePrinter( DataTable table, bool b1, bool b2 )
		{
		}

		public bool Print( Graphics g, float fTop )
		{
			throw new NotImplementedException();
		}
	}
}
