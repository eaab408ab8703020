/*
 * Reads every measure type, ordered by ID, into a FieldList keyed by the ID as text, and stores
 * the IDs flagged as particle types in a static set. IsParticleType answers from that set, so it
 * returns false until TranslateNames has run.
 */
using System.Collections.Generic;
using System.Data;
using Obbera.Base;
using Obbera.DB;

namespace Obbera.Instrument
{
	/// <summary>
	/// Messarten aus der Datenbank
	/// </summary>
	public static class MeasureTypes
	{
		private static HashSet<string> s_particleTypes = new HashSet<string>();

		/// <summary>
		/// Nummer der Messart (als Text) -> Name; merkt sich dabei die Partikel-Messarten
		/// </summary>
		public static FieldList TranslateNames( Database database, ProgramType programType )
		{
			FieldList names = new FieldList();
			HashSet<string> particleTypes = new HashSet<string>();
			foreach ( DataRow row in database.Query( "SELECT TypeID, Name, Particle FROM MeasureType ORDER BY TypeID" ).Rows )
			{
				names.AddField( row[0].ToString(), row[1].ToString() );
				// Only the exact text "1" marks a particle type.
				if ( row[2].ToString() == "1" )
				{
					particleTypes.Add( row[0].ToString() );
				}
			}
			// Swapping in a fresh set drops IDs no longer flagged; if the query throws, the
			// previous set stays.
			s_particleTypes = particleTypes;
			return names;
		}

		public static bool IsParticleType( string strMeasureType )
		{
			return s_particleTypes.Contains( strMeasureType );
		}
	}
}
