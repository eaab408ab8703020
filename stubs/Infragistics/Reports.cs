// Stand-in for the Infragistics report-document API that the measurement view calls to put the
// graph into a PDF file: it hands the pages and images on to PDFsharp. It is not the Infragistics
// library.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Infragistics.Documents.Reports.Report.Section;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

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

	/// <summary>
	/// Abschnitt: Seiten gleicher Größe und Ränder
	/// </summary>
	internal class Section : ISection
	{
		public Section()
		{
			PageSize = PageSizes.A4;
			PageMargins = new PageMargins();
			Pages = new List<SectionPage>();
		}

		public SizeF PageSize { get; set; }
		public PageMargins PageMargins { get; private set; }
		public List<SectionPage> Pages { get; private set; }

		public ISectionPage AddPage()
		{
			SectionPage page = new SectionPage( this );
			Pages.Add( page );
			return page;
		}
	}

	/// <summary>
	/// Seite; Bilder stehen an ihrem Platz innerhalb der Ränder
	/// </summary>
	internal class SectionPage : ISectionPage
	{
		private Section m_section;

		public SectionPage( Section section )
		{
			m_section = section;
			Images = new List<PlacedImage>();
		}

		public List<PlacedImage> Images { get; private set; }

		public float Width
		{
			get { return m_section.PageSize.Width; }
		}

		public float Height
		{
			get { return m_section.PageSize.Height; }
		}

		public Infragistics.Documents.Reports.Report.IImage AddImage( Infragistics.Documents.Reports.Graphics.Image image, float fX, float fY )
		{
			PlacedImage placed = new PlacedImage( image, fX, fY );
			Images.Add( placed );
			return placed;
		}
	}

	internal class PlacedImage : Infragistics.Documents.Reports.Report.IImage
	{
		public PlacedImage( Infragistics.Documents.Reports.Graphics.Image image, float fX, float fY )
		{
			Image = image;
			X = fX;
			Y = fY;
		}

		public Infragistics.Documents.Reports.Graphics.Image Image { get; private set; }
		public float X { get; private set; }
		public float Y { get; private set; }
		public FixedWidth Width { get; set; }
		public FixedHeight Height { get; set; }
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

		private List<Section.Section> m_sections = new List<Section.Section>();

		public ISection AddSection()
		{
			Section.Section section = new Section.Section();
			m_sections.Add( section );
			return section;
		}

		/// <summary>
		/// Schreibt das Dokument als PDF
		/// </summary>
		public void Publish( string strFileName, FileFormat format )
		{
			PdfDocument document = new PdfDocument();
			document.Info.Author = Info.Author ?? string.Empty;
			foreach ( Section.Section section in m_sections )
			{
				foreach ( SectionPage page in section.Pages )
				{
					PdfPage pdfPage = document.AddPage();
					pdfPage.Width = XUnit.FromPoint( page.Width );
					pdfPage.Height = XUnit.FromPoint( page.Height );
					using ( XGraphics g = XGraphics.FromPdfPage( pdfPage ) )
					{
						foreach ( PlacedImage placed in page.Images )
						{
							MemoryStream stream = new MemoryStream();
							placed.Image.Bitmap.Save( stream, ImageFormat.Png );
							stream.Position = 0;
							// Every image is written into the PDF as PNG data whatever its
							// Preferences hold, because this stub never reads Converter, Embed or
							// Compressor. Infragistics uses these preferences when it writes the
							// image.
							XImage image = XImage.FromStream( stream );
							float fMargin = section.PageMargins.All;
							g.DrawImage( image, fMargin + placed.X, fMargin + placed.Y,
								placed.Width != null ? placed.Width.Value : placed.Image.Bitmap.Width,
								placed.Height != null ? placed.Height.Value : placed.Image.Bitmap.Height );
						}
					}
				}
			}
			document.Save( strFileName );
		}
	}
}
