using System.Globalization;
using System.IO;
using System.Text;

namespace Obbera.Base
{
	/// <summary>
	/// Bereinigung von Texten aus Geräten und Konfiguration
	/// </summary>
	public static class Unicode
	{
		/// <summary>
		/// Text ohne Steuer- und unsichtbare Formatzeichen
		/// </summary>
		public static string VisibleChars( string strText )
		{
			StringBuilder sb = new StringBuilder( strText.Length );
			foreach ( char c in strText )
			{
				UnicodeCategory cat = char.GetUnicodeCategory( c );
				if ( cat != UnicodeCategory.Control && cat != UnicodeCategory.Format )
				{
					sb.Append( c );
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Wie VisibleChars; auch geschützte Leerzeichen werden zu gewöhnlichen
		/// </summary>
		public static string VisibleCharsEvenAfterDeactivatingThem( string strText )
		{
			return VisibleChars( strText ).Replace( '\u00A0', ' ' );
		}
	}

	/// <summary>
	/// Adressformat des Systems
	/// </summary>
	public static class Address
	{
		/// <summary>
		/// Englischsprachige Adressen nennen die Stadt vor der Postleitzahl
		/// </summary>
		public static bool IsZIPBeforeCity()
		{
			return CultureInfo.CurrentCulture.TwoLetterISOLanguageName != "en";
		}
	}

	/// <summary>
	/// Prüfung von Zeichen in Dateinamen
	/// </summary>
	public static class CharsetChecker
	{
		/// <summary>
		/// Ersetzt in Dateinamen unzulässige Zeichen durch '_'
		/// </summary>
		public static string MakeValidPath( string strFileName )
		{
			foreach ( char c in Path.GetInvalidFileNameChars() )
			{
				strFileName = strFileName.Replace( c, '_' );
			}
			return strFileName;
		}
	}

	/// <summary>
	/// Beschriftungen der Berichtsfelder
	/// </summary>
	public static class Fieldname
	{
		/// <summary>
		/// Beschriftung aus den Ressourcen des Rahmens, sonst der Name selbst
		/// </summary>
		public static string GetLocalizedName( string strPrefix, string strName )
		{
			string strText = Localize.GetText( strPrefix + strName );
			return ( strText == strPrefix + strName ) ? strName : strText;
		}
	}
}
