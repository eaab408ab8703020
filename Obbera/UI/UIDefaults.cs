using System.Drawing;

namespace Obbera.UI
{
	/// <summary>
	/// Gemeinsame Vorgaben der Oberfläche
	/// </summary>
	public static class UIDefaults
	{
		public static Color BackColor
		{
			get { return SystemColors.Control; }
		}
	}
}
