namespace Obbera.Base
{
	/// <summary>
	/// Programmvariante, unter der ein Modul läuft
	/// </summary>
	public enum ProgramType
	{
		READER,
		READER_EMON,
		ONLINE,
		DEMO_ONLINE,
		eProgramTypeEmon,
		Managing,
		SmartIR,
		Service,
		RCI,
		obbera330,
		ObberaEasyKomfortEx
	}
}
