using System;
using Obbera.Base;

namespace Obbera.UI.Controls
{
	/// <summary>
	/// Lädt neuere Vorlagendateien aus dem Ordner der Datenbank
	/// </summary>
	public class TemplateUpdate
	{
		public TemplateUpdate( string strDirectory )
		{
		}

		public void Run( FieldList typeNames )
		{
			throw new NotImplementedException();
		}
	}
}
