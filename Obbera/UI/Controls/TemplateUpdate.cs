using System;
using System.IO;
using Obbera.Base;
using Obbera.DB;

namespace Obbera.UI.Controls
{
	/// <summary>
	/// Lädt Vorlagendateien "MeasureData.&lt;Messart&gt;.xml" aus dem Ordner der Datenbank in die
	/// Datenbank, wenn sie neuer sind als die gespeicherten Vorlagen
	/// </summary>
	public class TemplateUpdate
	{
		private DatabaseDirectory m_directory;

		public TemplateUpdate( DatabaseDirectory directory )
		{
			m_directory = directory;
		}

		/// <summary>
		/// Für die allgemeine Vorlage und jede Messart der Liste
		/// </summary>
		public void Run( FieldList typeNames )
		{
			for ( int i = -1; i < typeNames.Count; i++ )
			{
				string strName = "MeasureData." + ( ( i < 0 ) ? "0" : typeNames.GetFieldName( i ) );
				string strFile = Path.Combine( m_directory.Path, strName + ".xml" );
				if ( !File.Exists( strFile ) )
				{
					continue;
				}
				string strFileTime = File.GetLastWriteTime( strFile ).ToString( "s" );
				string strStored = Convert.ToString( m_directory.Database.QueryValue( "SELECT LastChange FROM ReportTemplate WHERE Name = @p0", strName ) );
				if ( string.CompareOrdinal( strFileTime, strStored ) > 0 )
				{
					m_directory.Database.Execute( "INSERT OR REPLACE INTO ReportTemplate (Name, Template, Fields, LastChange) VALUES (@p0, @p1, "
						+ "COALESCE((SELECT Fields FROM ReportTemplate WHERE Name = @p0), ''), @p2)", strName, File.ReadAllText( strFile ), strFileTime );
				}
			}
		}
	}
}
