namespace Obbera.Instrument
{
	/// <summary>
	/// Sichtprüfung; none = nicht erfasst
	/// </summary>
	public enum VisualInspection
	{
		none = -1,
		NONE = 0,
		YES = 1,
		NO = 2
	}

	/// <summary>
	/// Zustand (Gebrauchsfähigkeit) der Leitung; none = nicht erfasst
	/// </summary>
	public enum Serviceability
	{
		none = -1,
		NONE = 0,
		Full = 1,
		LESSENED = 2,
		NO = 3,
		INSTABIL = 4,
		INSTABIL_6M = 5,
		FourWeeks = 6,
		OneYear = 7,
		OneYearManual = 8,
		None = 9
	}

	/// <summary>
	/// Rohrleitungsart
	/// </summary>
	public enum PipelineType
	{
		Undefined = 0,
		DistributionLine = 1,
		SupplyLine = 2,
		Both = 3
	}

	/// <summary>
	/// Anschluss des Messgeräts an die Rohrleitung
	/// </summary>
	public enum ConnectionToPipeline
	{
		none = 0,
		externalAirPressure = 1,
		directParallel = 2,
		directSerial = 3,
		indirectAir = 4
	}

	/// <summary>
	/// Einheiten von Messwerten
	/// </summary>
	public enum Einheit
	{
		LITER,
		KELVIN
	}

	/// <summary>
	/// Anzeigenamen der Einheiten
	/// </summary>
	public static class Unit
	{
		public static string GetUnitName( Einheit unit )
		{
			return ( unit == Einheit.LITER ) ? "l" : "K";
		}

		/// <summary>
		/// Name einer Einheit, die als Text ihres Einheit-Werts gegeben ist
		/// </summary>
		public static string GetUnitName( string strUnit )
		{
			return GetUnitName( (Einheit)System.Enum.Parse( typeof( Einheit ), strUnit ) );
		}
	}
}
