CREATE TABLE Customer (CustomerID TEXT PRIMARY KEY, CustomerIDShown TEXT, Name TEXT, Street TEXT, ZIPCode TEXT, City TEXT, Phone TEXT, Email TEXT);
CREATE TABLE System (SystemID TEXT PRIMARY KEY, SystemIDShown TEXT, Identifier TEXT, Street TEXT, ZIPCode TEXT, City TEXT, CustomerID TEXT, FurnacePower TEXT, FurnacePowerText TEXT, BoilerPower TEXT, BoilerPowerText TEXT);
CREATE TABLE Measurement (MeasurementID TEXT PRIMARY KEY, SystemID TEXT, ParentID TEXT, Type INTEGER, MeasureTime TEXT, EndTime TEXT, Protocol TEXT, Ranges TEXT DEFAULT '', Remark TEXT DEFAULT '', FormularID TEXT DEFAULT '', Signature TEXT, LastChange TEXT, ReplikID TEXT);
CREATE TABLE ApplicationData (MeasurementID TEXT, Name TEXT, Value TEXT, PRIMARY KEY (MeasurementID, Name));
CREATE TABLE DataSheet (SystemID TEXT, Name TEXT, Value TEXT, PRIMARY KEY (SystemID, Name));
CREATE TABLE MeasureType (TypeID INTEGER PRIMARY KEY, Name TEXT, Particle INTEGER DEFAULT 0);
CREATE TABLE Config (Key TEXT PRIMARY KEY, Value TEXT);
CREATE TABLE ConfigLong (Key TEXT PRIMARY KEY, Value TEXT);
CREATE TABLE ConfigMachine (Machine TEXT, Key TEXT, Value TEXT, PRIMARY KEY (Machine, Key));
CREATE TABLE ReportTemplate (Name TEXT PRIMARY KEY, Template TEXT, Fields TEXT DEFAULT '', LastChange TEXT);
CREATE TABLE Logo (LogoID INTEGER PRIMARY KEY, Image BLOB);
CREATE TABLE Formular (FormularID TEXT, Name TEXT, Value TEXT);
INSERT INTO ReportTemplate (Name, Template, Fields, LastChange) VALUES ('MeasureData.0', '<Template>
<Chart x="150" y="12" width="45" height="18">LOGO</Chart>
<Text x="15" y="15" size="14" bold="1">[Print.MeasureType]</Text>
<Text x="15" y="25">[Print.Measurement]: [MeasurementID]
[Print.Start]: [MeasurementStartTime]    [Print.End]: [MeasurementEndTime]
[Print.Device]: [MeasurementInstrument]    [Print.SerialNumber]: [MeasurementSerialNumber]
[Print.Plant]: [SystemSystemIDShown] [SystemIdentifier], [SystemStreet], [SystemZIPCode] [SystemCity]
[Print.Proprietor]: [CustomerName]
[MeasurementRemark]</Text>
<Chart x="15" y="60" width="180" height="80">Graph</Chart>
<Table x="15" y="145"/>
</Template>', '', '2000-01-01T00:00:00');
