using System.Collections.Generic;

namespace Obbera.Base
{
	/// <summary>
	/// Liste von Name/Wert-Paaren mit Zugriff über Namen und Position.
	/// Ein Name darf mehrfach vorkommen; Zugriff über den Namen trifft das erste Paar.
	/// </summary>
	public class FieldList
	{
		private List<string> m_names = new List<string>();
		private List<string> m_values = new List<string>();

		public int Count
		{
			get { return m_names.Count; }
		}

		public void AddField( string strName, string strValue )
		{
			m_names.Add( strName );
			m_values.Add( strValue );
		}

		/// <summary>
		/// Wert des ersten Paares mit diesem Namen, "" wenn es keines gibt
		/// </summary>
		public string GetField( string strName )
		{
			int i = m_names.IndexOf( strName );
			return ( i < 0 || m_values[i] == null ) ? string.Empty : m_values[i];
		}

		public string GetField( int iIndex )
		{
			return m_values[iIndex];
		}

		public string GetFieldName( int iIndex )
		{
			return m_names[iIndex];
		}

		/// <summary>
		/// Überschreibt das erste Paar mit diesem Namen oder hängt ein neues an
		/// </summary>
		public void SetField( string strName, string strValue )
		{
			int i = m_names.IndexOf( strName );
			if ( i < 0 )
			{
				AddField( strName, strValue );
			}
			else
			{
				m_values[i] = strValue;
			}
		}

		/// <summary>
		/// Entfernt alle Paare mit diesem Namen
		/// </summary>
		public void RemoveField( string strName )
		{
			int i;
			while ( ( i = m_names.IndexOf( strName ) ) >= 0 )
			{
				m_names.RemoveAt( i );
				m_values.RemoveAt( i );
			}
		}

		public void Clear()
		{
			m_names.Clear();
			m_values.Clear();
		}
	}
}
