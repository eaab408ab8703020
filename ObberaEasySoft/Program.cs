/*
 * Opens a window that shows one measurement through the ViewMeasurement module. Main checks the
 * arguments, opens the database named by the first one, and runs MainForm with the measurement ID
 * and an optional ProgramType. MainForm gives the module its database facades and shows it with
 * read rights. The view is activated into the panel when the form loads and deactivated when it
 * closes, and m_bActive lets Deactivate run only after a successful Activate. When the module
 * raises LinkModul, the view is torn down and built again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Obbera.Base;
using Obbera.DB;
using Obbera.Modul;
using Obbera.Modul.Measurement;

namespace ObberaEasySoft
{
	/// <summary>
	/// Hauptfenster: zeigt das Modul zur Ansicht einer Messung.
	/// Aufruf: ObberaEasySoft.exe &lt;Datenbankdatei&gt; &lt;Mess-ID&gt; [&lt;Programmart&gt;]
	/// </summary>
	public class MainForm : Form
	{
		private Database m_database;
		private ViewMeasurement m_view;
		private Panel m_panelModul;
		private StatusStrip m_statusStrip;
		private ToolStripProgressBar m_progress;
		private string m_strModulTitle;
		private bool m_bActive;

		public MainForm( Database database, string strMeasurementID, ProgramType programType )
		{
			m_database = database;
			Size = new Size( 1000, 720 );
			m_statusStrip = new StatusStrip();
			m_progress = new ToolStripProgressBar();
			m_progress.Visible = false;
			m_statusStrip.Items.Add( m_progress );
			m_panelModul = new Panel();
			m_panelModul.Dock = DockStyle.Fill;
			Controls.Add( m_panelModul );
			Controls.Add( m_statusStrip );

			m_view = new ViewMeasurement();
			m_view.SetDatabaseFacades( new Obbera.DB.Measurement( database ), new HeatingSystem( database ), new Customer( database ) );
			// Die Anmeldung wird nicht nachgebaut: der Benutzer darf Messungen ansehen.
			if ( m_view.ShowModul( programType, UserRights.ViewRead, new Config( database ) ) )
			{
				// The title and icon are set only when ShowModul returns true, and the module's
				// bitmap becomes the window icon.
				m_strModulTitle = m_view.GetCategory() + " - " + m_view.GetName();
				Text = m_strModulTitle;
				Bitmap bitmap = m_view.GetBitmap();
				if ( bitmap != null )
				{
					Icon = Icon.FromHandle( bitmap.GetHicon() );
				}
			}
			// Later header changes are appended to the module title, giving Category - Name:
			// header.
			m_view.ModulHeaderChanged += delegate( object sender, string strHeader ) { Text = m_strModulTitle + ": " + strHeader; };
			m_view.ProgressChanged += OnProgress;
			m_view.LinkModul += delegate { Reactivate(); };
			// The measurement is chosen before Load fires, so ActivateView already sees it.
			m_view.SetActualMeasurement( strMeasurementID );
			Load += delegate { ActivateView(); };
			FormClosing += delegate { DeactivateView(); };
		}

		public ViewMeasurement View
		{
			get { return m_view; }
		}

		public Panel ModulPanel
		{
			get { return m_panelModul; }
		}

		/// <summary>
		/// Zeigt die aktuelle Messung; eine unbekannte Messung meldet das Fenster
		/// </summary>
		public void ActivateView()
		{
			// A result of 1 is treated as failure: an error box is shown and the view stays
			// inactive, so DeactivateView will skip it.
			if ( m_view.Activate( m_panelModul, m_database ) == 1 )
			{
				MessageBox.Show( this, "The measurement cannot be shown.", Text, MessageBoxButtons.OK, MessageBoxIcon.Error );
				return;
			}
			m_bActive = true;
		}

		public void DeactivateView()
		{
			if ( m_bActive )
			{
				m_view.Deactivate();
				m_bActive = false;
			}
		}

		/// <summary>
		/// Das Modul bittet um eine (andere) Messung: neu aufbauen
		/// </summary>
		private void Reactivate()
		{
			// BeginInvoke delays the rebuild until the module's LinkModul event has returned,
			// instead of tearing the module down inside its own callback.
			BeginInvoke( (MethodInvoker)delegate
			{
				DeactivateView();
				ActivateView();
			} );
		}

		private void OnProgress( int iValue, int iMax, bool bShow )
		{
			m_progress.Visible = bShow;
			// Maximum is set before Value, and Value is clamped to 0..iMax, so 120 of 100 shows
			// 100. A maximum of zero or less only changes visibility.
			if ( bShow && iMax > 0 )
			{
				m_progress.Maximum = iMax;
				m_progress.Value = Math.Max( 0, Math.Min( iValue, iMax ) );
			}
		}
	}

	internal static class Program
	{
		[STAThread]
		private static int Main( string[] args )
		{
			// Too few arguments return 2. A ProgramType name that is not defined makes Enum.Parse
			// throw.
			if ( args.Length < 2 )
			{
				Console.Error.WriteLine( "usage: ObberaEasySoft.exe <database file> <measurement ID> [<ProgramType>]" );
				return 2;
			}
			ProgramType programType = ProgramType.ONLINE;
			if ( args.Length > 2 )
			{
				programType = (ProgramType)Enum.Parse( typeof( ProgramType ), args[2] );
			}
			Application.EnableVisualStyles();
			Database database = new Database( args[0] );
			Application.Run( new MainForm( database, args[1], programType ) );
			// The database is closed only after the window has closed and Run has returned.
			database.Close();
			return 0;
		}
	}
}
