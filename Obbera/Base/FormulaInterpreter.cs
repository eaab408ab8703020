using System;

namespace Obbera.Base
{
	/// <summary>
	/// Rechnet Formeln der Eingabefelder
	/// </summary>
	public class FormulaInterpreter
	{
		public FieldList Variables { get; set; }

		public bool Evaluate( string strFormula, ref float fValue )
		{
			throw new NotImplementedException();
		}
	}
}
