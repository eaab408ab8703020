using System;
using System.Data;
using System.Drawing;
using System.IO;
using Obbera.Base;

namespace Obbera.DB
{
	/// <summary>
	/// Zugriff auf Anlagen ("System") und ihr Datenblatt
	/// </summary>
	public class HeatingSystem
	{
		private Database m_database;

		public HeatingSystem( Database database )
		{
			m_database = database;
		}

		/// <summary>
		/// Spalten der Anlage; leer, wenn es sie nicht gibt
		/// </summary>
		public FieldList GetSystemDetails( string strSystemID, bool bReserved )
		{
			return m_database.QueryFields( "SELECT * FROM System WHERE SystemID = @p0", strSystemID ) ?? new FieldList();
		}

		/// <summary>
		/// Fügt die Spalten der Anlage als "System&lt;Spalte&gt;" an
		/// </summary>
		public void FillSystemData( string strSystemID, FieldList fields, bool bReserved )
		{
			Database.AddFields( m_database.Query( "SELECT * FROM System WHERE SystemID = @p0", strSystemID ), "System", fields );
		}

		/// <summary>
		/// Fügt die Felder des Datenblatts der Anlage an
		/// </summary>
		public void GetDataSheet( string strSystemID, FieldList fields )
		{
			foreach ( DataRow row in m_database.Query( "SELECT Name, Value FROM DataSheet WHERE SystemID = @p0", strSystemID ).Rows )
			{
				fields.AddField( row[0].ToString(), Convert.ToString( row[1] ) );
			}
		}

		public void SetDataSheetField( string strSystemID, string strName, string strValue )
		{
			m_database.Execute( "INSERT OR REPLACE INTO DataSheet (SystemID, Name, Value) VALUES (@p0, @p1, @p2)", strSystemID, strName, strValue );
		}
	}

	/// <summary>
	/// Zugriff auf Kunden
	/// </summary>
	public class Customer
	{
		private Database m_database;

		public Customer( Database database )
		{
			m_database = database;
		}

		/// <summary>
		/// Fügt die Spalten des Kunden als "Customer&lt;Spalte&gt;" an
		/// </summary>
		public void FillCustomerData( string strCustomerID, FieldList fields, bool bReserved )
		{
			Database.AddFields( m_database.Query( "SELECT * FROM Customer WHERE CustomerID = @p0", strCustomerID ), "Customer", fields );
		}
	}

	/// <summary>
	/// Ablage der Berichtsvorlagen
	/// </summary>
	public class Report
	{
		private Database m_database;

		public Report( Database database )
		{
			m_database = database;
		}

		public bool IsTemplateAvailable( string strTemplateName )
		{
			return m_database.QueryValue( "SELECT Name FROM ReportTemplate WHERE Name = @p0", strTemplateName ) != null;
		}
	}

	/// <summary>
	/// Logo des Benutzers
	/// </summary>
	public class Logo
	{
		private Database m_database;

		public Logo( Database database )
		{
			m_database = database;
		}

		/// <summary>
		/// Gespeichertes Logo, null wenn keines gespeichert ist
		/// </summary>
		public Bitmap UserLogo
		{
			get
			{
				byte[] image = m_database.QueryValue( "SELECT Image FROM Logo ORDER BY LogoID LIMIT 1" ) as byte[];
				return ( image == null ) ? null : new Bitmap( new MemoryStream( image ) );
			}
		}
	}

	/// <summary>
	/// Formulare, die mit Messungen verknüpft sind
	/// </summary>
	public class Formular
	{
		private Database m_database;

		public Formular( Database database )
		{
			m_database = database;
		}

		/// <summary>
		/// Fügt die Felder des Formulars an
		/// </summary>
		public void GetFormularDetails( string strFormularID, bool bReserved, FieldList details )
		{
			foreach ( DataRow row in m_database.Query( "SELECT Name, Value FROM Formular WHERE FormularID = @p0", strFormularID ).Rows )
			{
				details.AddField( row[0].ToString(), Convert.ToString( row[1] ) );
			}
		}
	}
}
