using System.Resources;
using System.Windows.Forms;
using Obbera.Base;

namespace Obbera.UI.Errors
{
	/// <summary>
	/// Nummern der Fehler- und Hinweistexte ("Error.&lt;Nummer&gt;" in den Ressourcen des Moduls)
	/// </summary>
	public static class ErrorID
	{
		public const int ERR_PRINT_NO_TEMPLATE = 18020;
		public const int ERR_CANNOT_SAVE_GRAPH = 18021;
		public const int ERR_SAVEGRAPH_UNKNOWN_FORMAT = 18022;
		public const int INF_DATA_TO_CLIPBOARD = 18023;
	}

	/// <summary>
	/// Meldungen nach Nummer
	/// </summary>
	public static class Error
	{
		public static string GetMessage( ResourceManager rm, int iID )
		{
			return Localize.GetText( rm, "Error." + iID );
		}

		public static void showError( Control owner, ResourceManager rm, int iID )
		{
			MessageBox.Show( owner, GetMessage( rm, iID ), Localize.GetText( "Error.Caption" ), MessageBoxButtons.OK, MessageBoxIcon.Error );
		}

		/// <summary>
		/// Meldung mit zusätzlichem Text (z.B. einer Ausnahme)
		/// </summary>
		public static void showErrorText( ResourceManager rm, int iID, string strText )
		{
			MessageBox.Show( GetMessage( rm, iID ) + "\n" + strText, Localize.GetText( "Error.Caption" ), MessageBoxButtons.OK, MessageBoxIcon.Error );
		}

		public static void showInfo( ResourceManager rm, int iID )
		{
			MessageBox.Show( GetMessage( rm, iID ), Localize.GetText( "Info.Caption" ), MessageBoxButtons.OK, MessageBoxIcon.Information );
		}
	}
}
