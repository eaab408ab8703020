using Obbera.Base;

namespace Obbera.Module.Measurement.Formula
{
	/// <summary>
	/// Eine übersetzte Formelspalte
	/// </summary>
	public interface FormulaInterface
	{
		/// <summary>
		/// Wert der Spalte für eine Zeile aus ihren Zellen (nach Überschrift) und den Eingabefeldern
		/// </summary>
		string Evaluate( FieldList fields );
	}
}
