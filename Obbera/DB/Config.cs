using System;
using Obbera.Base;

namespace Obbera.DB
{
	/// <summary>
	/// Einstellungen in drei Ablagen: kurze Werte (Schalter "1"/"0"), lange Werte (Listen, XML)
	/// und lange Werte je Rechner, die vor den allgemeinen langen Werten gelten.
	/// </summary>
	public class Config
	{
		private Database m_database;

		public Config( Database database )
		{
			m_database = database;
		}

		public string getValue( string strKey, string strDefault )
		{
			return Read( "SELECT Value FROM Config WHERE Key = @p0", strDefault, strKey );
		}

		public void setValue( string strKey, string strValue )
		{
			m_database.Execute( "INSERT OR REPLACE INTO Config (Key, Value) VALUES (@p0, @p1)", strKey, strValue );
		}

		public string getValueLong( string strKey, string strDefault )
		{
			return Read( "SELECT Value FROM ConfigLong WHERE Key = @p0", strDefault, strKey );
		}

		public void setValueLong( string strKey, string strValue )
		{
			m_database.Execute( "INSERT OR REPLACE INTO ConfigLong (Key, Value) VALUES (@p0, @p1)", strKey, strValue );
		}

		/// <summary>
		/// Wert dieses Rechners, sonst der allgemeine lange Wert
		/// </summary>
		public string getValueLongMachine( string strKey, string strDefault )
		{
			return Read( "SELECT Value FROM ConfigMachine WHERE Machine = @p1 AND Key = @p0",
				getValueLong( strKey, strDefault ), strKey, Environment.MachineName );
		}

		private string Read( string strSQL, string strDefault, params object[] values )
		{
			object value = m_database.QueryValue( strSQL, values );
			return ( value == null ) ? strDefault : value.ToString();
		}

		private bool IsSet( string strKey )
		{
			return getValue( strKey, "0" ) == "1";
		}

		public bool CheckMeasurementSignature
		{
			get { return IsSet( "CheckMeasurementSignature" ); }
		}

		/// <summary>
		/// "1" = Höhe in Fuß, sonst in Metern
		/// </summary>
		public string PreferedAltitude
		{
			get { return getValue( "PreferedAltitude", "0" ); }
		}

		public bool IsDataSheet
		{
			get { return IsSet( "IsDataSheet" ); }
		}

		public bool HasDataEntry
		{
			get { return IsSet( "HasDataEntry" ); }
		}

		public bool IsObbera312
		{
			get { return IsSet( "IsObbera312" ); }
		}

		public bool IsObbera314
		{
			get { return IsSet( "IsObbera314" ); }
		}

		public bool IsObbera324
		{
			get { return IsSet( "IsObbera324" ); }
		}

		/// <summary>
		/// Spaltenüberschriften der Formelspalten einer Messart: langer Wert
		/// "AdditionalColumns.&lt;type&gt;", durch '$' getrennt
		/// </summary>
		public string[] GetAdditionalColumns( int iMeasureType )
		{
			string strColumns = getValueLong( "AdditionalColumns." + iMeasureType, string.Empty );
			return ( strColumns.Length == 0 ) ? new string[0] : strColumns.Split( '$' );
		}

		/// <summary>
		/// Namen der eigenen Firmendaten (kurze Werte "Owner.&lt;name&gt;")
		/// </summary>
		private static readonly string[] s_strOwnerFields = { "Company", "Name", "Street", "ZIPCode", "City", "Phone", "Fax", "Mobile", "Email", "Homepage" };

		/// <summary>
		/// Fügt die eigenen Firmendaten als "Owner&lt;name&gt;" an; nicht gesetzte sind leer
		/// </summary>
		public void FillOwnerData( FieldList fields )
		{
			foreach ( string strName in s_strOwnerFields )
			{
				fields.AddField( "Owner" + strName, getValue( "Owner." + strName, string.Empty ) );
			}
		}
	}
}
