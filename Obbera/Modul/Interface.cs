using System;
using System.Drawing;
using System.Windows.Forms;
using Obbera.Base;
using Obbera.DB;

namespace Obbera.Modul
{
	/// <summary>
	/// Rechte des angemeldeten Benutzers
	/// </summary>
	[Flags]
	public enum UserRights
	{
		None = 0,
		ViewRead = 1
	}

	/// <summary>
	/// Module, zu denen ein Modul wechseln kann
	/// </summary>
	public enum ModulIndex
	{
		MODUL_INDEX_LOGGED_DATA,
		View330
	}

	/// <summary>
	/// Fortschrittsanzeige: Wert, Maximum, anzeigen oder ausblenden
	/// </summary>
	public delegate void Progress( int value, int max, bool show );

	/// <summary>
	/// Basis aller Module, die das Programm in seinem Fenster zeigt.
	/// </summary>
	public abstract class Interface
	{
		/// <summary>Modul wird frei- oder gesperrt</summary>
		public event EventHandler<bool> ModulStateChanged;
		/// <summary>Neuer Kopftext des Moduls</summary>
		public event EventHandler<string> ModulHeaderChanged;
		/// <summary>Fortschritt einer längeren Arbeit</summary>
		public event Progress ProgressChanged;
		/// <summary>Das Modul bittet um ein anderes (oder erneut dasselbe) Modul</summary>
		public event EventHandler<ModulIndex> LinkModul;

		public abstract bool ShowModul( ProgramType programType, UserRights userRights, Config config );
		public abstract string GetCategory();
		public abstract string GetName();
		public abstract int GetIndex();
		public abstract Bitmap GetBitmap();
		public abstract void SetActualMeasurement( string actualID );
		public abstract bool IsEnabled();
		/// <summary>Baut das Modul im Panel auf; 0 = angezeigt</summary>
		public abstract int Activate( Panel panel, Database database );
		public abstract bool Deactivate();

		protected void OnModulStateChanged( bool bEnabled )
		{
			if ( ModulStateChanged != null )
			{
				ModulStateChanged( this, bEnabled );
			}
		}

		protected void OnModulHeader( string strText )
		{
			if ( ModulHeaderChanged != null )
			{
				ModulHeaderChanged( this, strText );
			}
		}

		protected void OnProgress( int iValue, int iMax, bool bShow )
		{
			if ( ProgressChanged != null )
			{
				ProgressChanged( iValue, iMax, bShow );
			}
		}

		protected void OnLinkModul( ModulIndex index )
		{
			if ( LinkModul != null )
			{
				LinkModul( this, index );
			}
		}
	}
}
