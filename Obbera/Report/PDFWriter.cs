/*
 * Renders a TReport to a file. SavePDF first lets the report prepare its pages. It then either
 * draws each page through PdfCanvas onto a PDFsharp page or, for a .xps name, packs page bitmaps
 * into an XPS package. PdfCanvas converts the report's millimetre coordinates to points with
 * PointsPerMM. SystemFontResolver is installed only when no resolver is set, and it serves DejaVu
 * Sans faces read from the system font folder.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using Obbera.Base;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace Obbera.Report
{
	/// <summary>
	/// Schriften für PDFsharp aus den Schriftdateien des Systems (DejaVu Sans)
	/// </summary>
	internal class SystemFontResolver : IFontResolver
	{
		public FontResolverInfo ResolveTypeface( string strFamilyName, bool bBold, bool bItalic )
		{
			// Family and italic are ignored. Only bold chooses between the two face names, and
			// GetFont later receives the chosen name.
			return new FontResolverInfo( bBold ? "DejaVuSans-Bold" : "DejaVuSans" );
		}

		public byte[] GetFont( string strFaceName )
		{
			// The face name is searched as a file name in every subfolder. If nothing matches, the
			// first .ttf file found under any name is used instead.
			string[] strFiles = Directory.GetFiles( "/usr/share/fonts", strFaceName + ".ttf", SearchOption.AllDirectories );
			if ( strFiles.Length == 0 )
			{
				strFiles = Directory.GetFiles( "/usr/share/fonts", "*.ttf", SearchOption.AllDirectories );
			}
			return File.ReadAllBytes( strFiles[0] );
		}
	}

	/// <summary>
	/// Zeichnen auf eine PDF-Seite (PDFsharp)
	/// </summary>
	internal class PdfCanvas : ReportCanvas
	{
		private XGraphics m_g;

		public PdfCanvas( XGraphics g )
		{
			m_g = g;
		}

		public override void Text( string strText, float fX, float fY, float fSize, bool bBold )
		{
			// The family goes through the resolver above. Text is drawn at 90 percent of fSize,
			// with the point as the top-left corner of the text.
			XFont font = new XFont( "DejaVu Sans", fSize * 0.9, bBold ? XFontStyleEx.Bold : XFontStyleEx.Regular );
			m_g.DrawString( strText, font, XBrushes.Black, new XPoint( fX * PointsPerMM, fY * PointsPerMM ), XStringFormats.TopLeft );
		}

		public override void Line( float fX1, float fY1, float fX2, float fY2 )
		{
			m_g.DrawLine( new XPen( XColors.Black, 0.5 ), fX1 * PointsPerMM, fY1 * PointsPerMM, fX2 * PointsPerMM, fY2 * PointsPerMM );
		}

		public override void Fill( RectangleF rect, Color color )
		{
			// Passing only a brush fills the rectangle without an outline. The colour's alpha
			// carries over through its ARGB value.
			m_g.DrawRectangle( new XSolidBrush( XColor.FromArgb( color.ToArgb() ) ), rect.X * PointsPerMM, rect.Y * PointsPerMM, rect.Width * PointsPerMM, rect.Height * PointsPerMM );
		}

		public override void Image( Image image, RectangleF rect )
		{
			// The image is re-encoded as PNG in memory for PDFsharp to read. The stream must be
			// rewound before FromStream.
			MemoryStream stream = new MemoryStream();
			image.Save( stream, ImageFormat.Png );
			stream.Position = 0;
			m_g.DrawImage( XImage.FromStream( stream ), rect.X * PointsPerMM, rect.Y * PointsPerMM, rect.Width * PointsPerMM, rect.Height * PointsPerMM );
		}
	}

	/// <summary>
	/// Bericht als PDF-Datei, oder als XPS-Datei (die Seiten als Bilder), wenn der Name auf .xps endet
	/// </summary>
	public class PDFWriter
	{
		/// <summary>
		/// Resolution of the page bitmaps embedded in the XPS package.
		/// </summary>
		private const float XpsDpi = 150f;
		private TReport m_report;

		public PDFWriter( TReport report )
		{
			m_report = report;
		}

		public void SavePDF( FieldList[] fields, DataTable data, string strFileName )
		{
			// Prepare runs before the branch, so PageCount and page drawing are ready for both
			// output formats.
			m_report.Prepare( fields, data );
			if ( strFileName.EndsWith( ".xps", StringComparison.OrdinalIgnoreCase ) )
			{
				SaveXPS( strFileName );
				return;
			}
			// The resolver is global to PDFsharp, so a resolver already set elsewhere is kept.
			if ( GlobalFontSettings.FontResolver == null )
			{
				GlobalFontSettings.FontResolver = new SystemFontResolver();
			}
			PdfDocument document = new PdfDocument();
			for ( int i = 0; i < m_report.PageCount; i++ )
			{
				PdfPage page = document.AddPage();
				// Every page gets the report's fixed size in millimetres.
				page.Width = XUnit.FromMillimeter( TReport.PageWidth );
				page.Height = XUnit.FromMillimeter( TReport.PageHeight );
				using ( XGraphics g = XGraphics.FromPdfPage( page ) )
				{
					m_report.DrawPage( new PdfCanvas( g ), i, true );
				}
			}
			document.Save( strFileName );
		}

		/// <summary>
		/// XPS-Paket: eine feste Dokumentfolge mit einem Dokument, je Seite ein Bild
		/// </summary>
		private void SaveXPS( string strFileName )
		{
			const string strXps = "http://schemas.microsoft.com/xps/2005/06";
			// XPS measures in 1/96 inch, so millimetres are divided by 25.4 and multiplied by 96.
			// A width of 210 mm gives 793.7, written with an invariant dot and at most two
			// decimals.
			string strWidth = ( TReport.PageWidth / 25.4f * 96f ).ToString( "0.##", CultureInfo.InvariantCulture );
			string strHeight = ( TReport.PageHeight / 25.4f * 96f ).ToString( "0.##", CultureInfo.InvariantCulture );
			// ZipArchiveMode.Create needs a file that does not yet exist, so any existing one is
			// removed first. File.Delete does nothing when the file is missing.
			File.Delete( strFileName );
			using ( ZipArchive zip = ZipFile.Open( strFileName, ZipArchiveMode.Create ) )
			{
				Write( zip, "[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">"
					+ "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/>"
					+ "<Default Extension=\"fdseq\" ContentType=\"application/vnd.ms-package.xps-fixeddocumentsequence+xml\"/>"
					+ "<Default Extension=\"fdoc\" ContentType=\"application/vnd.ms-package.xps-fixeddocument+xml\"/>"
					+ "<Default Extension=\"fpage\" ContentType=\"application/vnd.ms-package.xps-fixedpage+xml\"/>"
					+ "<Default Extension=\"png\" ContentType=\"image/png\"/></Types>" );
				// The package-root relationship points at the document sequence, which is where
				// readers find the content.
				Write( zip, "_rels/.rels", Relationships( "http://schemas.microsoft.com/xps/2005/06/fixedrepresentation", "/FixedDocSeq.fdseq" ) );
				Write( zip, "FixedDocSeq.fdseq", "<FixedDocumentSequence xmlns=\"" + strXps + "\"><DocumentReference Source=\"/Documents/1/FixedDoc.fdoc\"/></FixedDocumentSequence>" );
				StringBuilder sbDocument = new StringBuilder( "<FixedDocument xmlns=\"" + strXps + "\">" );
				// Part names number pages from 1, while the report is asked for index i - 1.
				for ( int i = 1; i <= m_report.PageCount; i++ )
				{
					sbDocument.Append( "<PageContent Source=\"/Documents/1/Pages/" + i + ".fpage\"/>" );
					// Each bitmap is saved straight into its entry and disposed before the next
					// page, so only one page image is held at a time.
					using ( Bitmap page = m_report.GetPageBitmap( i - 1, XpsDpi, true ) )
					using ( Stream stream = zip.CreateEntry( "Resources/" + i + ".png" ).Open() )
					{
						page.Save( stream, ImageFormat.Png );
					}
					// The page holds a single path the size of the page. It is filled by an
					// ImageBrush whose Viewbox and Viewport both span the page size in absolute
					// units, so the bitmap is stretched to cover the page exactly, whatever its
					// pixel size.
					Write( zip, "Documents/1/Pages/" + i + ".fpage", "<FixedPage xmlns=\"" + strXps + "\" Width=\"" + strWidth + "\" Height=\"" + strHeight + "\" xml:lang=\"und\">"
						+ "<Path Data=\"M 0,0 L " + strWidth + ",0 " + strWidth + "," + strHeight + " 0," + strHeight + " z\"><Path.Fill>"
						+ "<ImageBrush ImageSource=\"/Resources/" + i + ".png\" Viewbox=\"0,0," + strWidth + "," + strHeight + "\" ViewboxUnits=\"Absolute\" Viewport=\"0,0,"
						+ strWidth + "," + strHeight + "\" ViewportUnits=\"Absolute\"/></Path.Fill></Path></FixedPage>" );
					// Each page names its PNG as a required resource in its own relationship part.
					Write( zip, "Documents/1/Pages/_rels/" + i + ".fpage.rels", Relationships( "http://schemas.microsoft.com/xps/2005/06/required-resource", "/Resources/" + i + ".png" ) );
				}
				// The document part is written last, once the loop has appended one PageContent
				// per page.
				Write( zip, "Documents/1/FixedDoc.fdoc", sbDocument.Append( "</FixedDocument>" ).ToString() );
			}
		}

		private static string Relationships( string strType, string strTarget )
		{
			// Every relationship part here has a single target, so the fixed Id R0 is used each
			// time.
			return "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"R0\" Type=\""
				+ strType + "\" Target=\"" + strTarget + "\"/></Relationships>";
		}

		private static void Write( ZipArchive zip, string strName, string strContent )
		{
			// Writes UTF-8 without a byte order mark. Disposing the writer closes the entry
			// stream, and that must happen before the archive creates the next entry.
			using ( StreamWriter writer = new StreamWriter( zip.CreateEntry( strName ).Open(), new UTF8Encoding( false ) ) )
			{
				writer.Write( strContent );
			}
		}
	}
}
