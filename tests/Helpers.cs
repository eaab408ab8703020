using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Timer = System.Windows.Forms.Timer;
using System.Windows.Forms;
using Obbera.Base;
using Obbera.DB;
using ObberaEasySoft;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace Obbera.Tests
{
	/// <summary>
	/// A new database file with the schema and the README's example data
	/// </summary>
	public static class TestDb
	{
		public static Database Create( string strFolder = null )
		{
			string strFile = Path.Combine( strFolder ?? Path.GetTempPath(), "obbera-test-" + Guid.NewGuid().ToString( "N" ) + ".db" );
			Database database = new Database( strFile );
			database.Execute( File.ReadAllText( Path.Combine( Path.GetDirectoryName( typeof( TestDb ).Assembly.Location ), "example.sql" ) ) );
			return database;
		}

		public static void SetTemplate( Database database, string strName, string strTemplate )
		{
			database.Execute( "INSERT OR REPLACE INTO ReportTemplate (Name, Template, Fields) VALUES (@p0, @p1, '')", strName, strTemplate );
		}
	}

	/// <summary>
	/// Programs the tests read their results with, and the printer stand-in
	/// </summary>
	public static class Tool
	{
		public static string Run( string strProgram, string strArguments )
		{
			ProcessStartInfo info = new ProcessStartInfo( strProgram, strArguments ) { RedirectStandardOutput = true, UseShellExecute = false };
			using ( Process process = Process.Start( info ) )
			{
				string strOutput = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return strOutput;
			}
		}

		public static string PdfText( string strFile )
		{
			return Run( "pdftotext", "-layout \"" + strFile + "\" -" );
		}

		/// <summary>
		/// Runs the action and returns the PDF file the CUPS queue wrote for it, or null
		/// </summary>
		public static string Printed( Action print )
		{
			string strOut = Regex.Match( File.ReadAllText( "/etc/cups/cups-pdf.conf" ), @"^Out\s+(\S+)", RegexOptions.Multiline ).Groups[1].Value;
			HashSet<string> before = new HashSet<string>( Directory.GetFiles( strOut, "*.pdf" ) );
			print();
			for ( int i = 0; i < 40; i++ )
			{
				System.Threading.Thread.Sleep( 500 );
				foreach ( string strFile in Directory.GetFiles( strOut, "*.pdf" ) )
				{
					if ( !before.Contains( strFile ) && Run( "pdfinfo", "\"" + strFile + "\"" ).Contains( "Pages:" ) )
					{
						return strFile;
					}
				}
			}
			return null;
		}

		public static string TempFile( string strExtension )
		{
			return Path.Combine( Path.GetTempPath(), "obbera-" + Guid.NewGuid().ToString( "N" ) + strExtension );
		}
	}

	/// <summary>
	/// The program's main window on a measurement, shown and laid out
	/// </summary>
	public sealed class Host : IDisposable
	{
		public Host( Database database, string strMeasurementID, ProgramType programType = ProgramType.ONLINE )
		{
			Database = database;
			Form = new MainForm( database, strMeasurementID, programType );
			Form.Show();
			Pump();
		}

		public Database Database { get; private set; }
		public MainForm Form { get; private set; }

		public static void Pump()
		{
			for ( int i = 0; i < 5; i++ )
			{
				Application.DoEvents();
			}
		}

		public T Find<T>( Func<T, bool> match = null ) where T : Control
		{
			return Find( Form, match );
		}

		public List<T> FindAll<T>() where T : Control
		{
			return FindAll<T>( Form );
		}

		/// <summary>
		/// Brings the tab with this key to the front, as a click on it does
		/// </summary>
		public void ShowTab( string strKey )
		{
			Infragistics.Win.UltraWinTabControl.UltraTabControl tabs = Find<Infragistics.Win.UltraWinTabControl.UltraTabControl>();
			tabs.SelectedTab = tabs.Tabs[strKey];
			Pump();
		}

		/// <summary>
		/// Clicks the visible button of the view with this text
		/// </summary>
		public void Click( string strText )
		{
			Find<Button>( b => b.Text == strText && b.Visible ).PerformClick();
		}

		public static T Find<T>( Control root, Func<T, bool> match = null ) where T : Control
		{
			return FindAll<T>( root ).Find( c => match == null || match( c ) );
		}

		public static List<T> FindAll<T>( Control root ) where T : Control
		{
			List<T> found = new List<T>();
			Collect( root, found );
			return found;
		}

		private static void Collect<T>( Control parent, List<T> found ) where T : Control
		{
			foreach ( Control c in parent.Controls )
			{
				if ( c is T )
				{
					found.Add( (T)c );
				}
				Collect( c, found );
			}
		}

		/// <summary>
		/// Answers a file dialog with this file name
		/// </summary>
		public static void FileDialog( Form dialog, string strFileName )
		{
			foreach ( ComboBox box in FindAll<ComboBox>( dialog ) )
			{
				if ( box.DropDownStyle != ComboBoxStyle.DropDownList )
				{
					box.Text = strFileName;
				}
			}
			Find<Button>( dialog, b => b.Text == "Save" || b.Text == "Open" ).PerformClick();
		}

		public void Dispose()
		{
			Form.Close();
			Form.Dispose();
			Pump();
		}
	}

	/// <summary>
	/// Answers the next modal window (dialog or message box) that opens while an action runs
	/// </summary>
	public static class Modal
	{
		/// <summary>
		/// Runs the action; each modal window that opens is handed to answer in turn and then
		/// closed. Returns the texts of the message boxes seen.
		/// </summary>
		public static List<string> Run( Action action, params Action<Form>[] answers )
		{
			List<string> messages = new List<string>();
			HashSet<Form> before = new HashSet<Form>();
			foreach ( Form f in Application.OpenForms )
			{
				before.Add( f );
			}
			int iNext = 0;
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				List<Form> open = new List<Form>();
				foreach ( Form f in Application.OpenForms )
				{
					open.Add( f );
				}
				foreach ( Form f in open )
				{
					if ( before.Contains( f ) || !f.Visible )
					{
						continue;
					}
					before.Add( f );
					FieldInfo text = f.GetType().GetField( "msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic );
					if ( text != null )
					{
						messages.Add( (string)text.GetValue( f ) );
						f.Close();
					}
					else if ( iNext < answers.Length )
					{
						answers[iNext++]( f );
					}
					else
					{
						f.Close();
					}
				}
			};
			timer.Start();
			try
			{
				action();
			}
			finally
			{
				timer.Stop();
				timer.Dispose();
			}
			return messages;
		}
	}
}
