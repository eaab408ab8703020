namespace Obbera.Instrument.UnitConversion
{
	/// <summary>
	/// Einheiten der Höhe
	/// </summary>
	public enum Units
	{
		MeterAboveSeaLevel,
		FeetAboveSeaLevel
	}

	/// <summary>
	/// Umrechnung von ISO-Einheiten in die Einheit des Benutzers
	/// </summary>
	public static class UnitConv
	{
		public static float ISOToUser( float fValue, Units unit )
		{
			return ( unit == Units.FeetAboveSeaLevel ) ? fValue / 0.3048f : fValue;
		}

		public static string GetName( Units unit )
		{
			return ( unit == Units.FeetAboveSeaLevel ) ? "ft" : "m";
		}
	}
}
