using System;
using System.Globalization;
using System.Resources;

namespace Obbera.Base
{
	/// <summary>
	/// Texte und Formate der eingestellten Sprache
	/// </summary>
	public static class Localize
	{
		private static ResourceManager s_rmFramework = new ResourceManager( "Obbera.Obbera", typeof( Localize ).Assembly );

		/// <summary>
		/// Text zum Schlüssel; fehlt er in den Ressourcen, so gilt der Schlüssel selbst
		/// </summary>
		public static string GetText( ResourceManager rm, string strKey )
		{
			string strText = null;
			try
			{
				strText = rm.GetString( strKey );
			}
			catch ( MissingManifestResourceException )
			{
			}
			return strText ?? strKey;
		}

		/// <summary>
		/// Text aus den Ressourcen des Rahmens
		/// </summary>
		public static string GetText( string strKey )
		{
			return GetText( s_rmFramework, strKey );
		}

		public static CultureInfo Location
		{
			get { return CultureInfo.CurrentCulture; }
		}

		public static IFormatProvider Format
		{
			get { return CultureInfo.CurrentCulture; }
		}
	}
}
