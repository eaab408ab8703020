using System.Windows.Forms;

namespace Obbera.UI.BasicControls
{
	/// <summary>
	/// Beschriftung, die sich ihrem Text anpasst
	/// </summary>
	public class TLabel : Label
	{
		public TLabel()
		{
			AutoSize = true;
		}

		public TLabel( string strText, int iLeft, int iTop ) : this()
		{
			Text = strText;
			Left = iLeft;
			Top = iTop;
		}
	}
}
