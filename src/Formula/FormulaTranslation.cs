using System;
using System.CodeDom.Compiler;
using System.Reflection;
using System.Resources;
using System.Text;
using Microsoft.CSharp;
using Obbera.Base;

namespace Obbera.Module.Measurement.Formula
{
	/// <summary>
	/// Übersetzt die Formel einer Zusatzspalte in eine Klasse: die Formel ist ein C#-Ausdruck, in
	/// dem [Name] für den Wert der Zelle mit dieser Überschrift oder des Eingabefelds steht.
	/// </summary>
	public class FormulaTranslation
	{
		private string m_strFormula;

		public FormulaTranslation( ResourceManager rm, string strFormula, int iUnit )
		{
			m_strFormula = strFormula;
		}

		/// <summary>
		/// C#-Quelltext der Formelklasse
		/// </summary>
		private string GetSource()
		{
			StringBuilder sbExpression = new StringBuilder();
			int iPos = 0;
			int iOpen;
			while ( ( iOpen = m_strFormula.IndexOf( '[', iPos ) ) >= 0 )
			{
				int iClose = m_strFormula.IndexOf( ']', iOpen );
				if ( iClose < 0 )
				{
					break;
				}
				string strName = m_strFormula.Substring( iOpen + 1, iClose - iOpen - 1 ).Replace( "\\", "\\\\" ).Replace( "\"", "\\\"" );
				sbExpression.Append( m_strFormula, iPos, iOpen - iPos ).Append( "V(f, \"" + strName + "\")" );
				iPos = iClose + 1;
			}
			sbExpression.Append( m_strFormula.Substring( iPos ) );
			return "using System;\nusing System.Globalization;\n" +
				"public class Formula : Obbera.Module.Measurement.Formula.FormulaInterface\n{\n" +
				"\tpublic string Evaluate(Obbera.Base.FieldList f)\n\t{\n" +
				"\t\ttry\n\t\t{\n\t\t\tdouble d = (" + sbExpression + ");\n" +
				"\t\t\treturn (double.IsNaN(d) || double.IsInfinity(d)) ? \"-\" : d.ToString(\"G6\", CultureInfo.CurrentCulture);\n" +
				"\t\t}\n\t\tcatch (FormatException)\n\t\t{\n\t\t\treturn \"-\";\n\t\t}\n\t}\n\n" +
				"\tprivate static double V(Obbera.Base.FieldList f, string name)\n\t{\n" +
				"\t\treturn double.Parse(f.GetField(name), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture);\n\t}\n}\n";
		}

		/// <summary>
		/// Übersetzt im Speicher; null bei Fehlern
		/// </summary>
		public Assembly Compile()
		{
			CompilerParameters parameters = new CompilerParameters();
			parameters.GenerateInMemory = true;
			parameters.ReferencedAssemblies.Add( "System.dll" );
			parameters.ReferencedAssemblies.Add( typeof( FieldList ).Assembly.Location );
			parameters.ReferencedAssemblies.Add( typeof( FormulaInterface ).Assembly.Location );
			using ( CSharpCodeProvider provider = new CSharpCodeProvider() )
			{
				CompilerResults results = provider.CompileAssemblyFromSource( parameters, GetSource() );
				return results.Errors.HasErrors ? null : results.CompiledAssembly;
			}
		}

		/// <summary>
		/// Instanz der Formelklasse; null, wenn keine angelegt werden kann
		/// </summary>
		public FormulaInterface Load( Assembly assembly )
		{
			Type type = assembly.GetType( "Formula" );
			return ( type == null ) ? null : Activator.CreateInstance( type ) as FormulaInterface;
		}
	}
}
