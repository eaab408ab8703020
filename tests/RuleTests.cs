/*
 * Checks data rules below the UI. FieldList keeps duplicate names in insertion order, and Config
 * holds plain, long and per-machine values apart. A measurement's protocol must match its
 * signature when a checked read is requested, and application data is merged by name. Each test
 * starts from a fresh TestDb database.
 */
using System;
using Obbera.Base;
using Obbera.DB;
using Xunit;

namespace Obbera.Tests
{
	public class RuleTests
	{
		[Fact]
		public void FieldListKeepsPairsInOrder()
		{
			FieldList fields = new FieldList();
			fields.AddField( "A", "1" );
			fields.AddField( "B", null );
			// Duplicate names are kept. Lookups by name return the first match, and null or
			// missing values read as an empty string.
			fields.AddField( "A", "2" );
			Assert.Equal( "1", fields.GetField( "A" ) );
			Assert.Equal( "", fields.GetField( "B" ) );
			Assert.Equal( "", fields.GetField( "missing" ) );
			fields.SetField( "A", "3" );
			// SetField changes the first match and appends a name it does not find, giving A=3, B,
			// A=2, C=4.
			fields.SetField( "C", "4" );
			Assert.Equal( "3", fields.GetField( 0 ) );
			Assert.Equal( "2", fields.GetField( 2 ) );
			Assert.Equal( "C", fields.GetFieldName( 3 ) );
			// Every entry named A is removed, so four entries drop to two.
			fields.RemoveField( "A" );
			Assert.Equal( 2, fields.Count );
			Assert.Equal( "B", fields.GetFieldName( 0 ) );
		}

		[Fact]
		public void ConfigKeepsThreeStores()
		{
			Database database = TestDb.Create();
			Config config = new Config( database );
			config.setValue( "MeasureRanges.350", "1" );
			// Plain and long values live in separate stores, so the same key holds both values
			// without conflict.
			config.setValueLong( "MeasureRanges.350", "0$3$0$0$0$0" );
			Assert.Equal( "1", config.getValue( "MeasureRanges.350", "0" ) );
			Assert.Equal( "0$3$0$0$0$0", config.getValueLong( "MeasureRanges.350", "" ) );
			Assert.Equal( "0", config.getValue( "MeasureStdDev.350", "0" ) );

			config.setValueLong( "InputFields.350", "general" );
			// Without a row for this machine, the machine read falls back to the long value.
			Assert.Equal( "general", config.getValueLongMachine( "InputFields.350", "" ) );
			database.Execute( "INSERT INTO ConfigMachine (Machine, Key, Value) VALUES (@p0, 'InputFields.350', 'mine')", Environment.MachineName );
			database.Execute( "INSERT INTO ConfigMachine (Machine, Key, Value) VALUES ('other', 'InputFields.360', 'theirs')" );
			Assert.Equal( "mine", config.getValueLongMachine( "InputFields.350", "" ) );
			// A row stored for another machine is not visible here.
			Assert.Equal( "", config.getValueLongMachine( "InputFields.360", "" ) );
		}

		[Fact]
		public void SignatureCheckRefusesAChangedProtocol()
		{
			Database database = TestDb.Create();
			Measurement measurement = new Measurement( database );
			FieldList details = measurement.GetMeasurementDetails( "M-1002", false, true );
			// With the check requested, the seeded M-1002 is not returned.
			Assert.Null( measurement.GetMeasurementDetails( "M-1002", true, true ) );

			string strProtocol = details.GetField( "Protocol" );
			// These fields are removed so that Insert fills them itself; the protocol is passed to
			// it separately.
			foreach ( string strName in new[] { "Protocol", "Signature", "LastChange", "ReplikID" } )
			{
				details.RemoveField( strName );
			}
			measurement.Delete( "M-1002" );
			measurement.Insert( details, strProtocol );
			FieldList inserted = measurement.GetMeasurementDetails( "M-1002", true, true );
			Assert.Equal( strProtocol, inserted.GetField( "Protocol" ) );
			Assert.NotEqual( "", inserted.GetField( "ReplikID" ) );

			// Appending a single space to the protocol is enough to fail the check, while an
			// unchecked read still works.
			database.Execute( "UPDATE Measurement SET Protocol = Protocol || ' ' WHERE MeasurementID = 'M-1002'" );
			Assert.Null( measurement.GetMeasurementDetails( "M-1002", true, true ) );
			Assert.NotNull( measurement.GetMeasurementDetails( "M-1002", false, true ) );
		}

		[Fact]
		public void ApplicationDataSetsOnlyTheGivenNames()
		{
			Measurement measurement = new Measurement( TestDb.Create() );
			FieldList first = new FieldList();
			first.AddField( "A", "1" );
			first.AddField( "B", "2" );
			measurement.SetApplicationData( "M-1001", first );
			FieldList second = new FieldList();
			second.AddField( "B", "3" );
			// Only B is written, so A from the first call survives.
			measurement.SetApplicationData( "M-1001", second );
			FieldList read = new FieldList();
			measurement.GetApplicationData( "M-1001", read );
			Assert.Equal( "1", read.GetField( "A" ) );
			Assert.Equal( "3", read.GetField( "B" ) );
			Assert.Equal( 2, read.Count );
		}
	}
}
