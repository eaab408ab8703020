using System;
using System.Drawing;

namespace Obbera.UI.Graph
{
	/// <summary>
	/// Farbband von Grün nach Rot mit Marke
	/// </summary>
	public class ColorBand
	{
		public float Value { get; set; }
		public bool Single { get; set; }
		public string Text { get; set; }
		public string[] Labels { get; set; }

		public Bitmap Bitmap
		{
			get { throw new NotImplementedException(); }
		}
	}
}
