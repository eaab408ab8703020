using System;
using System.Reflection;
using System.Resources;
using Obbera.Base;

namespace Obbera.Module.Measurement.Formula
{
	/// <summary>
	/// Berechnet den Wert einer Formelspalte für eine Zeile
	/// </summary>
	public interface FormulaInterface
	{
		string Evaluate( FieldList fields );
	}

	/// <summary>
	/// Übersetzt eine Formel in eine Klasse und übersetzt diese
	/// </summary>
	public class FormulaTranslation
	{
		public FormulaTranslation( ResourceManager rm, string strFormula, int iUnit )
		{
		}

		public Assembly Compile()
		{
			throw new NotImplementedException();
		}

		public FormulaInterface Load( Assembly assembly )
		{
			throw new NotImplementedException();
		}
	}
}
