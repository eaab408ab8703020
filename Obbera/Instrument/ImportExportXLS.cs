/*
 * Turns one stored measurement into a spreadsheet. The Protocol XML of the measurement row is
 * loaded, a header row gets a time column plus one caption per channel, and each numbered M
 * element becomes a row of channel values. An unknown ID returns without writing anything. The
 * file is created only after all cells are built, so an error while reading the protocol leaves no
 * output file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Obbera.Base;
using Obbera.DB;

namespace Obbera.Instrument
{
	/// <summary>
	/// Export von Messungen nach Excel
	/// </summary>
	public static class ImportExportXLS
	{
		/// <summary>
		/// Schreibt die Tabelle der Messung (Zeitspalte und Kanäle, Werte wie in der Ansicht)
		/// als .xlsx, oder als .xls, wenn der Dateiname so endet
		/// </summary>
		public static void Export( ProgramType programType, Database database, string strFileName, string strMeasurementID, bool bReserved1, bool bReserved2, object reserved )
		{
			// The signature is not checked here, so a measurement whose Signature no longer
			// matches its Protocol is still exported.
			FieldList details = new Measurement( database ).GetMeasurementDetails( strMeasurementID, false, true );
			if ( details == null )
			{
				return;
			}
			XmlDocument document = new XmlDocument();
			// With no resolver, external entities in the protocol are not fetched while loading.
			document.XmlResolver = null;
			document.LoadXml( details.GetField( "Protocol" ) );

			// A name ending in .xls selects the binary HSSF workbook. Every other name, .xlsx
			// included, gets XSSF.
			IWorkbook workbook = strFileName.EndsWith( ".xls", StringComparison.OrdinalIgnoreCase ) ? (IWorkbook)new HSSFWorkbook() : new XSSFWorkbook();
			ISheet sheet = workbook.CreateSheet( "Measurement" );
			IRow header = sheet.CreateRow( 0 );
			header.CreateCell( 0 ).SetCellValue( Localize.GetText( "Column.DateTime.Text" ) );
			// The protocol must contain a Channels element with integer text. If it is missing or
			// not a number, the export ends with an exception.
			int iChannels = Convert.ToInt32( document.SelectSingleNode( "//Channels" ).InnerText );
			List<string> captions = new List<string>();
			for ( int k = 1; k <= iChannels; k++ )
			{
				XmlNode info = document.SelectSingleNode( "//ChannelInfo" + k );
				string strCaption = ( info == null ) ? string.Empty : ( Text( info, "Unit" ) + " " + Text( info, "Name" ) ).Trim();
				string strUnique = strCaption;
				// Duplicate captions get a counter. Three channels captioned "mg Fe" become "mg
				// Fe", "mg Fe (2)" and "mg Fe (3)".
				for ( int iNr = 2; captions.Contains( strUnique ); iNr++ )
				{
					strUnique = strCaption + " (" + iNr + ")";
				}
				captions.Add( strUnique );
				header.CreateCell( k ).SetCellValue( strUnique );
			}
			XmlNode measurement;
			// Rows run M1, M2 and so on, and stop at the first missing number, so a gap ends the
			// table. Row i sits below the header at row 0.
			for ( int i = 1; ( measurement = document.SelectSingleNode( "//M" + i ) ) != null; i++ )
			{
				IRow row = sheet.CreateRow( i );
				// Time is parsed with invariant rules and written in the current culture's general
				// pattern, as text rather than as a date cell.
				row.CreateCell( 0 ).SetCellValue( DateTime.Parse( Text( measurement, "Time" ), DateTimeFormatInfo.InvariantInfo ).ToString( "G", DateTimeFormatInfo.CurrentInfo ) );
				for ( int k = 1; k <= iChannels; k++ )
				{
					XmlElement channel = measurement.SelectSingleNode( "Ch" + k ) as XmlElement;
					if ( channel != null )
					{
						// A Diluted attribute of "1" puts '*' in front of the value. A channel
						// without its Ch element leaves the cell empty.
						row.CreateCell( k ).SetCellValue( ( channel.GetAttribute( "Diluted" ) == "1" ? "*" : "" ) + Shown( channel.InnerText ) );
					}
				}
			}
			using ( FileStream stream = new FileStream( strFileName, FileMode.Create, FileAccess.Write ) )
			{
				workbook.Write( stream );
			}
		}

		private static string Text( XmlNode node, string strName )
		{
			XmlNode child = node.SelectSingleNode( strName );
			return ( child == null ) ? string.Empty : child.InnerText;
		}

		/// <summary>
		/// Wert wie in der Ansicht: Datum im Format der Sprache, Dezimalzahl mit ihren Stellen
		/// </summary>
		private static string Shown( string strValue )
		{
			DateTime date;
			decimal decValue;
			// Only text with a colon after its first character is tried as a date, so plain
			// numbers never reach the date parser.
			if ( strValue.IndexOf( ':' ) > 0 && DateTime.TryParse( strValue, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out date ) )
			{
				return date.ToString( "G", DateTimeFormatInfo.CurrentInfo );
			}
			int iDot = strValue.IndexOf( '.' );
			if ( iDot > 0 && decimal.TryParse( strValue, NumberStyles.Number, NumberFormatInfo.InvariantInfo, out decValue ) )
			{
				// The original number of decimals is kept. For "12.50" the dot is at index 2 and
				// the length is 5, so the format is N2; N also adds the current culture's group
				// separators.
				return decValue.ToString( "N" + ( strValue.Length - iDot - 1 ), NumberFormatInfo.CurrentInfo );
			}
			return strValue;
		}
	}
}
