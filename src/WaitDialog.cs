/*
 * A fixed-size top-level dialog with no maximize or minimize box and no taskbar entry, showing its
 * text in a single info box. It has no buttons or close logic, so the caller shows and closes it.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using Obbera.Base;
using Obbera.UI;
using Obbera.UI.Controls;	
using Obbera.DB;

namespace Obbera.Modul.Measurement
{
	/// <summary>
	/// WaitDialog
	/// </summary>

	internal class WaitDialog : Form 
	{
		public WaitDialog(string strHeader, string strInfo)
		{
			FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Text = strHeader;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			this.Size = new Size(370, 220);
			StartPosition = FormStartPosition.Manual;
			// Centering uses the same 370 by 220 size: a 1920-wide monitor gives (1920 - 370) / 2
			// = 775.
			this.Left = (SystemInformation.PrimaryMonitorSize.Width - 370) / 2;
			this.Top = (SystemInformation.PrimaryMonitorSize.Height - 220) / 2;
			TopLevel = true;
			this.BackColor = UIDefaults.BackColor;

			TInfoBox				wait = new TInfoBox();
			wait.Location = new Point(30, 30);
			wait.Width = 300;
			wait.Height = 100;
			wait.Text = strInfo;
			this.Controls.Add(wait);
		}
	}
}
