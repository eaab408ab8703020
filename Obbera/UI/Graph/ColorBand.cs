/*
 * Draws a fixed 400 by 100 white picture with a green, yellow and red gradient bar, a black marker
 * at Value, Text above the bar and the Labels spread evenly below it. Every read of Bitmap builds
 * a new bitmap from the current properties, and the caller owns each bitmap it gets.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Obbera.UI.Graph
{
	/// <summary>
	/// Farbband von Grün über Gelb nach Rot mit einer Marke beim Wert (0 bis 1), dem Text darüber
	/// und den Beschriftungen gleichmäßig darunter, innerhalb der Breite des Bands
	/// </summary>
	public class ColorBand
	{
		public const int Width = 400;
		public const int Height = 100;
		public const int BandLeft = 10;
		public const int BandWidth = 380;
		public const int BandTop = 35;
		public const int BandHeight = 30;

		public ColorBand()
		{
			Text = string.Empty;
			Labels = new string[0];
		}

		public float Value { get; set; }
		public bool Single { get; set; }
		public string Text { get; set; }
		public string[] Labels { get; set; }

		public Bitmap Bitmap
		{
			get
			{
				Bitmap bitmap = new Bitmap( Width, Height );
				Rectangle band = new Rectangle( BandLeft, BandTop, BandWidth, BandHeight );
				using ( Graphics g = Graphics.FromImage( bitmap ) )
				using ( Font font = new Font( FontFamily.GenericSansSerif, 10 ) )
				using ( LinearGradientBrush brush = new LinearGradientBrush( band, Color.Green, Color.Red, LinearGradientMode.Horizontal ) )
				{
					g.Clear( Color.White );
					ColorBlend blend = new ColorBlend();
					blend.Colors = new Color[] { Color.Green, Color.Yellow, Color.Red };
					blend.Positions = new float[] { 0f, 0.5f, 1f };
					brush.InterpolationColors = blend;
					g.FillRectangle( brush, band );
					g.DrawString( Text, font, Brushes.Black, BandLeft, 5 );
					// Value is first clamped to 0..1, so 0.25 puts the marker at 10 + 0.25 * 380 =
					// 105, and -3 puts it at the left edge. The marker is 4 pixels wide and
					// reaches 5 pixels past the band above and below.
					float fMarker = BandLeft + System.Math.Max( 0f, System.Math.Min( 1f, Value ) ) * BandWidth;
					g.FillRectangle( Brushes.Black, fMarker - 2, BandTop - 5, 4, BandHeight + 10 );
					for ( int i = 0; i < Labels.Length; i++ )
					{
						// Labels sit at equal steps across the band, so three labels land at 10,
						// 200 and 390. A single label goes to the left edge.
						float fX = BandLeft + ( Labels.Length > 1 ? i * BandWidth / ( Labels.Length - 1f ) : 0 );
						SizeF size = g.MeasureString( Labels[i], font );
						// Each label is centred on its point, then pushed back so that it stays
						// within the band at both ends.
						g.DrawString( Labels[i], font, Brushes.Black, System.Math.Max( BandLeft, System.Math.Min( BandLeft + BandWidth - size.Width, fX - size.Width / 2 ) ), BandTop + BandHeight + 8 );
					}
				}
				return bitmap;
			}
		}
	}
}
