using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using Obbera.Base;
using Obbera.DB;

namespace Obbera.Report
{
	/// <summary>
	/// Art der Berichtsvorlage
	/// </summary>
	public enum ReportType
	{
		Measurement
	}

	public delegate void TChartEventHandler( object sender, TChartEventArgs e );

	/// <summary>
	/// Anforderung eines Bildes für einen Diagrammplatz des Berichts
	/// </summary>
	public class TChartEventArgs : EventArgs
	{
		public TChartEventArgs( string strParameter, bool bColor )
		{
			Parameter = strParameter;
			IsColor = bColor;
		}

		public string Parameter { get; private set; }
		public bool IsColor { get; private set; }
		public Bitmap Chart { get; set; }
	}

	/// <summary>
	/// Ein Feld einer Berichtsvorlage
	/// </summary>
	public class TReportField
	{
		public string Text { get; set; }
	}

	/// <summary>
	/// Berichte aus Vorlagen
	/// </summary>
	public class TReport
	{
		public event TChartEventHandler ChartNeeded;

		public TReport( Database database )
		{
		}

		public int[] Ranges { get; set; }
		public bool NewFieldsFound { get; private set; }
		public List<TReportField> ReportFields { get; private set; }

		public bool ReadTemplate( string strTemplateName, ReportType type, ProgramType programType )
		{
			throw new NotImplementedException();
		}

		public void Print( FieldList[] fields, DataTable data, bool b )
		{
			throw new NotImplementedException();
		}

		public void PreviewDialog( FieldList[] fields, DataTable data )
		{
			throw new NotImplementedException();
		}

		public void SaveTemplate( ReportType type, object x )
		{
			throw new NotImplementedException();
		}
	}

	/// <summary>
	/// Bericht als PDF- oder XPS-Datei
	/// </summary>
	public class PDFWriter
	{
		public PDFWriter( TReport report )
		{
		}

		public void SavePDF( FieldList[] fields, DataTable data, string strFileName )
		{
			throw new NotImplementedException();
		}
	}

	/// <summary>
	/// Berichts-Plugins neben dem Programm
	/// </summary>
	public class ReportPluginManager
	{
		public ReportPluginManager()
		{
		}

		public void GetDataFromPlugin( int iMeasureType, FieldList fields )
		{
		}
	}
}
