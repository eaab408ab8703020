/*
 * Reads and writes rows of the Measurement table, and the name/value rows of ApplicationData keyed
 * by MeasurementID, all through one shared Database. Every row that Insert writes carries a
 * Signature that is the SHA-256 hex of its Protocol text. GetMeasurementDetails can compare that
 * Signature on read, so both sides must hash the same string through GetSignature. Insert takes
 * its column list from the FieldList names, so those names must be columns of Measurement.
 */
using System;
using System.Data;
using System.Security.Cryptography;
using System.Text;
using Obbera.Base;

namespace Obbera.DB
{
	/// <summary>
	/// Zugriff auf gespeicherte Messungen
	/// </summary>
	public class Measurement
	{
		private Database m_database;

		public Measurement( Database database )
		{
			m_database = database;
		}

		/// <summary>
		/// Prüfsumme eines Protokolls (SHA-256, hexadezimal)
		/// </summary>
		public static string GetSignature( string strProtocol )
		{
			using ( SHA256 sha = SHA256.Create() )
			{
				// The protocol is encoded as UTF-8, with null counted as empty. BitConverter's
				// dash-separated uppercase hex is then joined, which gives 64 characters for the
				// 32-byte hash.
				return BitConverter.ToString( sha.ComputeHash( Encoding.UTF8.GetBytes( strProtocol ?? string.Empty ) ) ).Replace( "-", "" );
			}
		}

		/// <summary>
		/// Alle Spalten der Messung; null, wenn die ID unbekannt ist oder die Signatur
		/// geprüft wird und nicht zum Protokoll passt
		/// </summary>
		public FieldList GetMeasurementDetails( string strMeasurementID, bool bCheckSignature, bool bReserved )
		{
			FieldList fields = m_database.QueryFields( "SELECT * FROM Measurement WHERE MeasurementID = @p0", strMeasurementID );
			// The check runs only when a row was found and bCheckSignature is set. A Protocol
			// changed without a matching Signature makes the row read as absent.
			if ( fields != null && bCheckSignature && fields.GetField( "Signature" ) != GetSignature( fields.GetField( "Protocol" ) ) )
			{
				return null;
			}
			return fields;
		}

		public void GetApplicationData( string strMeasurementID, FieldList fields )
		{
			// Entries are appended with AddField. The target keeps whatever it already held and
			// gains one entry per stored row.
			foreach ( DataRow row in m_database.Query( "SELECT Name, Value FROM ApplicationData WHERE MeasurementID = @p0", strMeasurementID ).Rows )
			{
				fields.AddField( row[0].ToString(), Convert.ToString( row[1] ) );
			}
		}

		/// <summary>
		/// Setzt die angegebenen Namen; alle anderen bleiben
		/// </summary>
		public void SetApplicationData( string strMeasurementID, FieldList fields )
		{
			for ( int i = 0; i < fields.Count; i++ )
			{
				// Each name is written by its own statement with no surrounding transaction, so a
				// failure partway through leaves the earlier names stored.
				m_database.Execute( "INSERT OR REPLACE INTO ApplicationData (MeasurementID, Name, Value) VALUES (@p0, @p1, @p2)",
					strMeasurementID, fields.GetFieldName( i ), fields.GetField( i ) );
			}
		}

		public void UpdateRemark( string strMeasurementID, string strRemark )
		{
			// @p1 appears before @p0 in the text, but binding is by name. The argument order still
			// decides the values: MeasurementID first, then the remark.
			m_database.Execute( "UPDATE Measurement SET Remark = @p1 WHERE MeasurementID = @p0", strMeasurementID, strRemark );
		}

		public void UpdateRanges( string strMeasurementID, string strRanges )
		{
			m_database.Execute( "UPDATE Measurement SET Ranges = @p1 WHERE MeasurementID = @p0", strMeasurementID, strRanges );
		}

		public string GetFormularID( string strMeasurementID )
		{
			// A missing row or a NULL column gives null from QueryValue, and Convert.ToString
			// turns that into an empty string.
			return Convert.ToString( m_database.QueryValue( "SELECT FormularID FROM Measurement WHERE MeasurementID = @p0", strMeasurementID ) );
		}

		public void Delete( string strMeasurementID )
		{
			m_database.Execute( "DELETE FROM Measurement WHERE MeasurementID = @p0", strMeasurementID );
		}

		/// <summary>
		/// Legt die Messung mit den Spalten der Feldliste und dem Protokoll an; Signatur,
		/// letzte Änderung und Replikations-ID werden neu geschrieben.
		/// </summary>
		public void Insert( FieldList fields, string strProtocol )
		{
			// Copying into a fresh list leaves the caller's list untouched. The four SetField
			// calls below then supply Protocol, Signature, LastChange and ReplikID for the row.
			FieldList values = new FieldList();
			for ( int i = 0; i < fields.Count; i++ )
			{
				values.SetField( fields.GetFieldName( i ), fields.GetField( i ) );
			}
			values.SetField( "Protocol", strProtocol );
			values.SetField( "Signature", GetSignature( strProtocol ) );
			// Local time in the sortable yyyy-MM-ddTHH:mm:ss form, without a time zone.
			values.SetField( "LastChange", DateTime.Now.ToString( "s" ) );
			values.SetField( "ReplikID", Guid.NewGuid().ToString() );

			StringBuilder sbColumns = new StringBuilder();
			StringBuilder sbValues = new StringBuilder();
			object[] parameters = new object[values.Count];
			for ( int i = 0; i < values.Count; i++ )
			{
				// Column names are wrapped in double quotes with inner quotes doubled, so a name
				// a"b becomes "a""b". The values themselves always go in as parameters.
				sbColumns.Append( ( i > 0 ? ", \"" : "\"" ) + values.GetFieldName( i ).Replace( "\"", "\"\"" ) + "\"" );
				sbValues.Append( ( i > 0 ? ", @p" : "@p" ) + i );
				parameters[i] = values.GetField( i );
			}
			// For fields A and B the text reads INSERT INTO Measurement ("A", "B", "Protocol",
			// ...) VALUES (@p0, @p1, @p2, ...), and each @pi takes parameters[i].
			m_database.Execute( "INSERT INTO Measurement (" + sbColumns + ") VALUES (" + sbValues + ")", parameters );
		}
	}
}
