using System.Collections.Generic;
using System.Xml;
using Obbera.DB;

namespace Obbera.Instrument
{
	/// <summary>
	/// Kanäle, die in Protokollen vorkamen; ihre Namen werden als langer Wert
	/// "AvailableChannels" ('$'-getrennt) gesammelt, damit Berichtsvorlagen sie kennen.
	/// </summary>
	public class AvailableChannels
	{
		/// <summary>
		/// Sammelt die Kanalnamen (Einheit und Name aus ChannelInfo) des Protokolls
		/// </summary>
		public void Update( string strProtocol, Config config )
		{
			List<string> channels = new List<string>( config.getValueLong( "AvailableChannels", string.Empty ).Split( new char[] { '$' }, System.StringSplitOptions.RemoveEmptyEntries ) );
			int iCount = channels.Count;
			XmlDocument document = new XmlDocument();
			document.XmlResolver = null;
			try
			{
				document.LoadXml( strProtocol );
			}
			catch ( XmlException )
			{
				return;
			}
			foreach ( XmlNode info in document.SelectNodes( "//*[starts-with(name(), 'ChannelInfo')]" ) )
			{
				XmlNode unit = info.SelectSingleNode( "Unit" );
				XmlNode name = info.SelectSingleNode( "Name" );
				string strChannel = ChangeBlanks( ( ( unit == null ? "" : unit.InnerText ) + " " + ( name == null ? "" : name.InnerText ) ).Trim() );
				if ( strChannel.Length > 0 && !channels.Contains( strChannel ) )
				{
					channels.Add( strChannel );
				}
			}
			if ( channels.Count > iCount )
			{
				config.setValueLong( "AvailableChannels", string.Join( "$", channels ) );
			}
		}

		/// <summary>
		/// Überschrift als Teil eines Feldnamens: Leerzeichen werden zu '_'
		/// </summary>
		public static string ChangeBlanks( string strCaption )
		{
			return strCaption.Replace( ' ', '_' );
		}
	}
}
