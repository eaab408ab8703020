/*
 * Wraps one SQLite file. The constructor resolves the full path, opens one connection that the
 * object keeps for its whole lifetime, and runs the embedded schema script when the file is
 * missing or empty. Query, QueryValue and Execute all build their command through CreateCommand,
 * which binds the params array as @p0, @p1 and so on, so callers write those names in their SQL in
 * argument order. QueryFields and AddFields turn the first result row into a FieldList of column
 * names and text values for the data classes.
 */
using System;
using System.Data;
using System.IO;
using Mono.Data.Sqlite;

namespace Obbera.DB
{
	/// <summary>
	/// Ordner einer Datenbankdatei, mit ihrer Datenbank
	/// </summary>
	public class DatabaseDirectory
	{
		public DatabaseDirectory( string strPath, Database database )
		{
			Path = strPath;
			Database = database;
		}

		public string Path { get; private set; }
		public Database Database { get; private set; }
	}

	/// <summary>
	/// Zugang zur Datenbank: eine SQLite-Datei; eine neue Datei erhält das Schema.
	/// </summary>
	public class Database
	{
		private SqliteConnection m_connection;
		private string m_strFileName;

		public Database( string strFileName )
		{
			m_strFileName = Path.GetFullPath( strFileName );
			// bNew is decided before Open, because opening the connection creates an empty file
			// when none exists. A zero-length file also counts as new, so the schema is applied in
			// both cases.
			bool bNew = !File.Exists( m_strFileName ) || new FileInfo( m_strFileName ).Length == 0;
			m_connection = new SqliteConnection( "Data Source=" + m_strFileName );
			m_connection.Open();
			if ( bNew )
			{
				using ( Stream stream = typeof( Database ).Assembly.GetManifestResourceStream( "Obbera.DB.Schema.sql" ) )
				using ( StreamReader reader = new StreamReader( stream ) )
				{
					// The whole script is passed as one command text with an empty parameter
					// array.
					Execute( reader.ReadToEnd() );
				}
			}
		}

		/// <summary>
		/// Ordner der Datenbankdatei
		/// </summary>
		public DatabaseDirectory Directory
		{
			// A new DatabaseDirectory is built on every read, pairing the folder of the full path
			// with this instance.
			get { return new DatabaseDirectory( Path.GetDirectoryName( m_strFileName ), this ); }
		}

		public void Close()
		{
			m_connection.Close();
		}

		public DataSet FillDataSet( string strSQL )
		{
			DataSet dataSet = new DataSet();
			using ( SqliteDataAdapter adapter = new SqliteDataAdapter( strSQL, m_connection ) )
			{
				adapter.Fill( dataSet );
			}
			return dataSet;
		}

		/// <summary>
		/// Liest eine Tabelle; die Werte werden als Parameter @p0, @p1 ... übergeben
		/// </summary>
		public DataTable Query( string strSQL, params object[] values )
		{
			DataTable table = new DataTable();
			using ( SqliteCommand command = CreateCommand( strSQL, values ) )
			using ( IDataReader reader = command.ExecuteReader() )
			{
				table.Load( reader );
			}
			return table;
		}

		public object QueryValue( string strSQL, params object[] values )
		{
			using ( SqliteCommand command = CreateCommand( strSQL, values ) )
			{
				object value = command.ExecuteScalar();
				// SQL NULL arrives as DBNull and is mapped to null. ExecuteScalar also yields null
				// when no row matches, so callers cannot tell a missing row from a NULL value.
				return ( value == DBNull.Value ) ? null : value;
			}
		}

		public int Execute( string strSQL, params object[] values )
		{
			using ( SqliteCommand command = CreateCommand( strSQL, values ) )
			{
				return command.ExecuteNonQuery();
			}
		}

		private SqliteCommand CreateCommand( string strSQL, object[] values )
		{
			SqliteCommand command = new SqliteCommand( strSQL, m_connection );
			for ( int i = 0; i < values.Length; i++ )
			{
				// Parameter names follow the index. Values {"A", null} bind @p0 = "A" and @p1 =
				// DBNull, so a C# null reaches SQL as NULL.
				command.Parameters.AddWithValue( "@p" + i, values[i] ?? DBNull.Value );
			}
			return command;
		}

		/// <summary>
		/// Erste Zeile als Feldliste (Spaltenname, Wert als Text), null wenn es keine gibt
		/// </summary>
		internal Obbera.Base.FieldList QueryFields( string strSQL, params object[] values )
		{
			DataTable table = Query( strSQL, values );
			// An empty result yields null rather than an empty list, and callers read that as not
			// found.
			if ( table.Rows.Count == 0 )
			{
				return null;
			}
			Obbera.Base.FieldList fields = new Obbera.Base.FieldList();
			AddFields( table, string.Empty, fields );
			return fields;
		}

		internal static void AddFields( DataTable table, string strPrefix, Obbera.Base.FieldList fields )
		{
			if ( table.Rows.Count == 0 )
			{
				return;
			}
			foreach ( DataColumn column in table.Columns )
			{
				// Only row 0 is read. Each column becomes the prefix plus the column name, with
				// the value run through Convert.ToString, which turns DBNull into an empty string.
				fields.AddField( strPrefix + column.ColumnName, Convert.ToString( table.Rows[0][column] ) );
			}
		}
	}
}
