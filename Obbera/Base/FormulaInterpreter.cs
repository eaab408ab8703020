using System.Globalization;

namespace Obbera.Base
{
	/// <summary>
	/// Rechnet Formeln der Eingabefelder: Zahlen (Punkt als Dezimalzeichen), Variablen mit ihrem
	/// vollen Namen (auch mit Klammern und Leerzeichen), + - * /, Klammern und Vorzeichen minus.
	/// </summary>
	public class FormulaInterpreter
	{
		private string m_strFormula;
		private int m_iPos;

		/// <summary>
		/// Variablen: Name -&gt; Wert im Zahlenformat der Sprache
		/// </summary>
		public FieldList Variables { get; set; }

		/// <summary>
		/// false bei leerer oder fehlerhafter Formel, unbekannter Variable oder einem Wert, der
		/// keine Zahl ist
		/// </summary>
		public bool Evaluate( string strFormula, ref float fValue )
		{
			m_strFormula = strFormula ?? string.Empty;
			m_iPos = 0;
			double dValue;
			if ( !Sum( out dValue ) || Next() != '\0' || double.IsNaN( dValue ) || double.IsInfinity( dValue ) )
			{
				return false;
			}
			fValue = (float)dValue;
			return true;
		}

		/// <summary>
		/// Nächstes Zeichen nach Leerraum, '\0' am Ende
		/// </summary>
		private char Next()
		{
			while ( m_iPos < m_strFormula.Length && char.IsWhiteSpace( m_strFormula[m_iPos] ) )
			{
				m_iPos++;
			}
			return ( m_iPos < m_strFormula.Length ) ? m_strFormula[m_iPos] : '\0';
		}

		private bool Sum( out double dValue )
		{
			if ( !Product( out dValue ) )
			{
				return false;
			}
			for ( char op = Next(); op == '+' || op == '-'; op = Next() )
			{
				m_iPos++;
				double dRight;
				if ( !Product( out dRight ) )
				{
					return false;
				}
				dValue = ( op == '+' ) ? dValue + dRight : dValue - dRight;
			}
			return true;
		}

		private bool Product( out double dValue )
		{
			if ( !Factor( out dValue ) )
			{
				return false;
			}
			for ( char op = Next(); op == '*' || op == '/'; op = Next() )
			{
				m_iPos++;
				double dRight;
				if ( !Factor( out dRight ) )
				{
					return false;
				}
				dValue = ( op == '*' ) ? dValue * dRight : dValue / dRight;
			}
			return true;
		}

		private bool Factor( out double dValue )
		{
			dValue = 0;
			char c = Next();
			if ( c == '-' )
			{
				m_iPos++;
				bool bOK = Factor( out dValue );
				dValue = -dValue;
				return bOK;
			}
			if ( c == '(' )
			{
				m_iPos++;
				if ( !Sum( out dValue ) || Next() != ')' )
				{
					return false;
				}
				m_iPos++;
				return true;
			}
			// Die längste Variable, deren Name hier steht
			string strName = null;
			for ( int i = 0; Variables != null && i < Variables.Count; i++ )
			{
				string strCandidate = Variables.GetFieldName( i );
				if ( strCandidate.Length > 0 && ( strName == null || strCandidate.Length > strName.Length )
					&& string.CompareOrdinal( m_strFormula, m_iPos, strCandidate, 0, strCandidate.Length ) == 0 )
				{
					strName = strCandidate;
				}
			}
			if ( strName != null )
			{
				m_iPos += strName.Length;
				return double.TryParse( Variables.GetField( strName ), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out dValue );
			}
			int iStart = m_iPos;
			while ( m_iPos < m_strFormula.Length && ( char.IsDigit( m_strFormula[m_iPos] ) || m_strFormula[m_iPos] == '.' ) )
			{
				m_iPos++;
			}
			return double.TryParse( m_strFormula.Substring( iStart, m_iPos - iStart ), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out dValue );
		}
	}
}
