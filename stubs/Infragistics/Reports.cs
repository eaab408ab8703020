// Stand-in for the Infragistics report-document API that the measurement view calls to put the
// graph into a PDF file. It is not the Infragistics library.
using System;
using System.Collections.Generic;
using System.Drawing;
using Infragistics.Documents.Reports.Report.Section;

namespace Infragistics.Documents.Reports.Graphics
{
	public enum ImageConverters
	{
		RGB
	}

	public enum ImageCompressors
	{
		Flate
	}

	/// <summary>
	/// Einstellungen eines Bildes im Dokument
	/// </summary>
	public class ImagePreferences
	{
		public ImageConverters Converter { get; set; }
		public bool Embed { get; set; }
		public ImageCompressors Compressor { get; set; }
	}

	/// <summary>
	/// Bild für ein Dokument
	/// </summary>
	public class Image
	{
		public Image( Bitmap bitmap )
		{
			Bitmap = bitmap;
			Preferences = new ImagePreferences();
		}

		public Bitmap Bitmap { get; private set; }
		public ImagePreferences Preferences { get; private set; }
	}
}

namespace Infragistics.Documents.Reports.Report.Section
{
	/// <summary>
	/// Seitengrößen in Punkten (1/72 Zoll)
	/// </summary>
	public static class PageSizes
	{
		public static readonly SizeF Letter = new SizeF( 612f, 792f );
		public static readonly SizeF A4 = new SizeF( 595.28f, 841.89f );
	}

	public class FixedWidth
	{
		public FixedWidth( float fWidth )
		{
			Value = fWidth;
		}

		public float Value { get; private set; }
	}

	public class FixedHeight
	{
		public FixedHeight( float fHeight )
		{
			Value = fHeight;
		}

		public float Value { get; private set; }
	}

	public class PageMargins
	{
		public float All { get; set; }
	}

	public interface ISection
	{
		SizeF PageSize { get; set; }
		PageMargins PageMargins { get; }
		ISectionPage AddPage();
	}

	public interface ISectionPage
	{
		float Width { get; }
		float Height { get; }
		Infragistics.Documents.Reports.Report.IImage AddImage( Infragistics.Documents.Reports.Graphics.Image image, float fX, float fY );
	}
}

namespace Infragistics.Documents.Reports.Report
{
	public enum FileFormat
	{
		PDF
	}

	public interface IImage
	{
		FixedWidth Width { get; set; }
		FixedHeight Height { get; set; }
	}

	public class ReportInfo
	{
		public string Author { get; set; }
	}

	/// <summary>
	/// Dokument aus Abschnitten mit Seiten
	/// </summary>
	public class Report
	{
		public Report()
		{
			Info = new ReportInfo();
		}

		public ReportInfo Info { get; private set; }

		public ISection AddSection()
		{
			throw new NotImplementedException();
		}

		public void Publish( string strFileName, FileFormat format )
		{
			throw new NotImplementedException();
		}
	}
}
