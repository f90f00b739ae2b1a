/*
 * Stores and reads back the application's device data in local SQLite files: meter log lines in
 * two layouts, log and event device lists, device events, modem events, backup records, paired
 * Bluetooth devices, firmware update records, and a separate table of network operators. Each
 * database method builds the file path from CommonResources, opens its own connection, runs its
 * statements and closes again, so no connection or transaction is shared between calls. The tables
 * created by InitializeDatabase and InitializeNetworkDatabase must exist before the insert,
 * update, delete and select methods can work. Most values are bound as parameters, with enums and
 * timestamps turned into text. The readers map each column back by name and parse that text into
 * the same types.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Data;
using System.Data.Common;
using Microsoft.Data.Sqlite;
using UniversalConnect;
using UniversalConnect.StdCommands;
using static UniversalConnect.Memory.Parameters;
using static UniversalConnect.Modbus.Protocol;
using static UniversalConnect.StdCommands.DataLogLine;

namespace CyvaLio
{
    /// <summary>
    /// All data access for both database files is grouped here. Static and instance methods are
    /// mixed, and both kinds reach the same CommonResources.Instance values. Either kind can
    /// therefore be called whether or not Instance has been read.
    /// </summary>
    public class SqLiteDataAccess
    {
        /// <summary>
        /// Reads CommonResources.Instance on every access instead of caching it. Each call
        /// therefore uses whatever folder, file name and table names that object holds at that
        /// moment.
        /// </summary>
        public CommonResources CommResources => CommonResources.Instance;

        /// <summary>
        /// The single shared object that Instance hands out. It stays null until Instance is first
        /// read.
        /// </summary>
        private static SqLiteDataAccess _instance = null;

        /// <summary>
        /// Creates the object on the first read and returns that same object afterwards. No
        /// constructor is declared, so the implicit public one still lets other code create
        /// separate objects. Those objects behave the same, because the class keeps no instance
        /// state of its own.
        /// </summary>
        public static SqLiteDataAccess Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SqLiteDataAccess();
                }
                return _instance;
            }
        }


        /// <summary>
        /// Creates the nine tables of the main database file only when they are missing. IF NOT
        /// EXISTS leaves existing tables and their rows untouched. An existing table with other
        /// columns is not altered, so a column change made here does not reach a file created
        /// earlier. Exceptions from opening the file or from any statement are not caught and reach
        /// the caller.
        /// </summary>
        public void InitializeDatabase()
        {
            // The path is a plain concatenation of folder and file name, so the DataFolder value
            // must end with a separator for the file to be placed inside that folder.
            string sqLiteDataBasePath = CommResources.DataFolder + CommResources.CyvaLioDataBaseName;
            string logsTableName = CommResources.DataLogsTableName;
            string logsTableMC608Name = CommResources.DataLogsTableMC608Name;
            string logsDevicesTableName = CommResources.DataLogsDevicesTableName;
            string bluetoothDevicesTableName = CommResources.BluetoothDevicesTableName;
            string eventsTableName = CommResources.EventsTableName;
            string eventsDevicesTableName = CommResources.EventsDevicesTableName;
            string backupTableName = CommResources.BackupTableName;
            string updateRegisterTableName = CommResources.UpdateTableName;
            string gsmEventsTableName = CommResources.GsmEventsTableName;

            // Microsoft.Data.Sqlite treats Filename as the data source. In its default mode it
            // creates the file when it is missing, which is how the first run gets an empty
            // database.
            using (var c = new SqliteConnection("Filename=" + sqLiteDataBasePath))
            {
                c.Open();

                // Create table in Database if not exist already
                SqliteCommand cdLogs = new SqliteCommand("CREATE TABLE IF NOT EXISTS " + logsTableName +
                 " (Primary_Key INTEGER PRIMARY KEY, ConverterID, SensorID,RowNumber uint, Timestamp string," +
                  " Errors string, PCBtemperature int, BatteryVoltage float, Flow float, TotalPositive float, TotalNegative float," +
                  " BatteryEnergy int, AuxFloat1 float, AuxFloat2 float, Pressure float, LogType string, " +
                  "UNIQUE(SensorID, Timestamp) )", c);
                // ExecuteReader only runs the statement; no rows are read. Names such as string,
                // uint and float are not SQLite types. SQLite gives each column an affinity from
                // its declared name: uint and int get INTEGER, float gets REAL, and string, bool
                // and short get NUMERIC. ConverterID and SensorID have no declared type in this
                // table. UNIQUE(SensorID, Timestamp) is what makes the INSERT OR IGNORE in AddLog
                // drop a second line with the same sensor and timestamp text.
                cdLogs.ExecuteReader();

                // Same layout as the first log table, except that the column before LogType is
                // AuxInt instead of Pressure. AddLogMC608 depends on this order because its INSERT
                // supplies values by position, not by column name.
                SqliteCommand cdLogsMC608 = new SqliteCommand("CREATE TABLE IF NOT EXISTS " + logsTableMC608Name +
                 " (Primary_Key INTEGER PRIMARY KEY, ConverterID, SensorID,RowNumber uint, Timestamp string," +
                  " Errors string, PCBtemperature int, BatteryVoltage float, Flow float, TotalPositive float, TotalNegative float," +
                  " BatteryEnergy int, AuxFloat1 float, AuxFloat2 float, AuxInt short, LogType string, " +
                  "UNIQUE(SensorID, Timestamp) )", c);
                cdLogsMC608.ExecuteReader();

                SqliteCommand cdLogsDevice = new SqliteCommand("CREATE TABLE IF NOT EXISTS " + logsDevicesTableName +
                 " (Primary_Key INTEGER PRIMARY KEY, ConverterID string, ConverterModel string, SensorID string," +
                  " SensorModel string, Tag string, NumRow uint, DataTable string, LastUpdated string)", c);
                // The log device table has no UNIQUE constraint. AddLogsDevice can therefore store
                // the same converter and sensor pair more than once, and the update methods then
                // change every matching row.
                cdLogsDevice.ExecuteReader();

                SqliteCommand cdBluetoothDevices = new SqliteCommand("CREATE TABLE IF NOT EXISTS " + bluetoothDevicesTableName +
                 " (Primary_Key INTEGER PRIMARY KEY, Name string, Address string, AddressVis string, RSSI string, LastPaired bool, Password uint,Device string)", c);
                // Paired Bluetooth devices. The update, delete and presence methods all select
                // rows by Address, but the table itself does not limit Address to one row.
                cdBluetoothDevices.ExecuteReader();

                SqliteCommand cdEvents = new SqliteCommand("CREATE TABLE IF NOT EXISTS " + eventsTableName +
                 " (Primary_Key INTEGER PRIMARY KEY, ConverterID string, SensorID string, EventIndex int, Timestamp string," +
                 " EventType string, NewValName string, NewValContent string, Status string, Errors string, FwRelease string, " +
                  "UNIQUE(SensorID, Timestamp) )", c);
                // Events are unique per sensor and timestamp text. AddEvent therefore keeps the
                // first event written for a given pair and skips later ones.
                cdEvents.ExecuteReader();

                SqliteCommand cdEventsDevice = new SqliteCommand("CREATE TABLE IF NOT EXISTS " + eventsDevicesTableName +
                 " (Primary_Key INTEGER PRIMARY KEY, ConverterID string, SensorID string, Tag string NumRow uint, DataTable string, LastUpdated string)", c);
                cdEventsDevice.ExecuteReader();


                SqliteCommand cdBackup = new SqliteCommand("CREATE TABLE IF NOT EXISTS " + backupTableName +
                 " (Primary_Key INTEGER PRIMARY KEY, FileID string, DateTime string, SaveMode string, ConverterID string, SensorID string, RunningKey string,IsEnabled bool)", c);
                // Backup records have no uniqueness rule. RemoveBackup deletes by FileID, so it
                // removes every row that shares that FileID.
                cdBackup.ExecuteReader();

                SqliteCommand cdUpdateRegister = new SqliteCommand("CREATE TABLE IF NOT EXISTS " + updateRegisterTableName +
                 " (Primary_Key INTEGER PRIMARY KEY, Update_Time string, DeviceType string, ConverterID string, SensorID string, Old_FW string, New_FW string,New_FW_CRC32 string,PowerMode string,Upload_Time string)", c);
                // Firmware update history. Each call to AddUpdateRegister appends a row, and
                // UpdateRegisterUploadTime later sets Upload_Time on every row for a converter and
                // sensor pair.
                cdUpdateRegister.ExecuteReader();

                SqliteCommand cdGsmEvents = new SqliteCommand("CREATE TABLE IF NOT EXISTS " + gsmEventsTableName +
                 " (Primary_Key INTEGER PRIMARY KEY, ConverterID string, SensorID string, EventIndex ushort, Timestamp string,VBatt float,Source string,Message string," +
                  "UNIQUE(SensorID, EventIndex) )", c);
                // Modem events are unique per sensor and event index, not per timestamp as in the
                // device events table. AddGsmEvent therefore drops a repeated index for the same
                // sensor even when its timestamp differs.
                cdGsmEvents.ExecuteReader();

                c.Close();
            }
        }

        /// <summary>
        /// Writes one log line into the first log table and reports the outcome as a bool. Any
        /// exception, from opening the file to a conversion error, is caught and becomes false with
        /// no detail. A duplicate sensor and timestamp is not an error: INSERT OR IGNORE skips the
        /// row and the method still returns true. True thus means nothing failed, not that a row
        /// was added.
        /// </summary>
        public bool AddLog(string _converterID, string _sensorID, DataLogLine _newLogLine)
        {
            string sqLiteDataBasePath = CommResources.DataFolder + CommResources.CyvaLioDataBaseName;
            string logsTableName = CommResources.DataLogsTableName;

            try
            {
                using (var c = new SqliteConnection("Filename=" + sqLiteDataBasePath))
                {
                    c.Open();

                    // The VALUES list is positional and must follow the column order created in
                    // InitializeDatabase. The leading NULL fills Primary_Key, which SQLite then
                    // sets to a new rowid.
                    SqliteCommand cdLogs = new SqliteCommand
                    {
                        Connection = c,

                        CommandText = "INSERT OR IGNORE INTO " + logsTableName +
                    " VALUES (NULL, @ConverterID, @SensorID,@RowNumber, @Timestamp, @Errors, @PCBtemperature, @BatteryVoltage, @Flow, @TotalPositive, @TotalNegative, @BatteryEnergy, @AuxFloat1, @AuxFloat2, @Pressure, @LogType );"
                    };

                    cdLogs.Parameters.AddWithValue("@ConverterID", _converterID);
                    cdLogs.Parameters.AddWithValue("@SensorID", _sensorID);
                    cdLogs.Parameters.AddWithValue("@RowNumber", _newLogLine.RowNumber);
                    // The timestamp is stored as invariant-culture text so GetLogsList can parse
                    // it back the same way on any regional setting. That format keeps whole
                    // seconds only. Two lines at 10:15:30.2 and 10:15:30.7 give the same text and
                    // count as duplicates.
                    cdLogs.Parameters.AddWithValue("@Timestamp", _newLogLine.Timestamp.ToString(CultureInfo.InvariantCulture));
                    // Errors is stored as the enum's own text, which StringToDataLogError turns
                    // back into flags when reading.
                    cdLogs.Parameters.AddWithValue("@Errors", _newLogLine.Errors.ToString());
                    cdLogs.Parameters.AddWithValue("@PCBtemperature", _newLogLine.PCBtemperature);
                    // Each float goes through CheckNaN, so a NaN reading is stored as 0. It cannot
                    // later be told apart from a real 0.
                    cdLogs.Parameters.AddWithValue("@BatteryVoltage", CheckNaN(_newLogLine.BatteryVoltage));
                    cdLogs.Parameters.AddWithValue("@Flow", CheckNaN(_newLogLine.Flow));
                    cdLogs.Parameters.AddWithValue("@TotalPositive", CheckNaN(_newLogLine.TotalPositive));
                    cdLogs.Parameters.AddWithValue("@TotalNegative", CheckNaN(_newLogLine.TotalNegative));
                    cdLogs.Parameters.AddWithValue("@BatteryEnergy", _newLogLine.BatteryEnergy);
                    cdLogs.Parameters.AddWithValue("@AuxFloat1", CheckNaN(_newLogLine.AuxFloat1));
                    cdLogs.Parameters.AddWithValue("@AuxFloat2", CheckNaN(_newLogLine.AuxFloat2));
                    cdLogs.Parameters.AddWithValue("@Pressure", CheckNaN(_newLogLine.Pressure));
                    cdLogs.Parameters.AddWithValue("@LogType", _newLogLine.LogType.ToString());
                    // ExecuteReader runs the INSERT; the returned reader is never read.
                    cdLogs.ExecuteReader();

                    c.Close();

                    return true;
                }
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Reads log lines from the first table, filtered by converter, sensor, both or neither. A
        /// null argument drops that condition, so two nulls return every row. Filters use LIKE,
        /// which in SQLite ignores ASCII case and treats % and _ as wildcards: "abc" also matches
        /// "ABC", and "a_c" matches "abc". No ORDER BY is given, so rows come in whatever order
        /// SQLite returns them. Exceptions are not caught.
        /// </summary>
        public List<DataLogLine> GetLogsList(string _converterID, string _sensorID)
        {
            string sqLiteDataBasePath = CommResources.DataFolder + CommResources.CyvaLioDataBaseName;
            string logsTableName = CommResources.DataLogsTableName;
            List<DataLogLine> newList = new List<DataLogLine>();

            using (var c = new SqliteConnection("Filename=" + sqLiteDataBasePath))
            {
                c.Open();
                SqliteCommand cdLogs;
                // The four branches cover each mix of null and non-null IDs. Here a null ID adds
                // no condition at all, unlike DeleteData, which turns a null sensor into an empty
                // pattern.
                if (_converterID != null)
                {
                    if (_sensorID != null)
                    {
                        cdLogs = new SqliteCommand("SELECT * from " + logsTableName + " WHERE ConverterID LIKE @ConverterID AND SensorID LIKE @SensorID", c);
                        cdLogs.Parameters.AddWithValue("@ConverterID", _converterID);
                        cdLogs.Parameters.AddWithValue("@SensorID", _sensorID);
                    }
                    else
                    {
                        cdLogs = new SqliteCommand("SELECT * from " + logsTableName + " WHERE ConverterID LIKE @ConverterID", c);
                        cdLogs.Parameters.AddWithValue("@ConverterID", _converterID);
                    }
                }
                else if (_sensorID != null)
                {
                    cdLogs = new SqliteCommand("SELECT * from " + logsTableName + " WHERE SensorID LIKE @SensorID", c);
                    cdLogs.Parameters.AddWithValue("@SensorID", _sensorID);
                }
                else
                {
                    cdLogs = new SqliteCommand("SELECT * from " + logsTableName, c);
                }

                SqliteDataReader reader = cdLogs.ExecuteReader();

                // Each new line is appended first and then filled through index i. Nothing else is
                // added to the list, so i always points at the entry just appended.
                int i = 0;
                while (reader.Read())
                {
                    newList.Add(new DataLogLine());
                    newList[i].RowNumber = reader.GetFieldValue<uint>("RowNumber");
                    string timestamp = reader.GetFieldValue<string>("Timestamp");
                    // DateTime.Parse with the invariant culture reverses the text AddLog wrote.
                    // Text that does not parse throws and ends the whole read.
                    newList[i].Timestamp = DateTime.Parse(timestamp, CultureInfo.InvariantCulture);

                    string errors = reader.GetFieldValue<string>("Errors");
                    // Errors and LogType are rebuilt through text parsers, not a cast, because
                    // they were stored as enum names.
                    newList[i].Errors = StringToDataLogError(errors);

                    newList[i].PCBtemperature = reader.GetFieldValue<int>("PCBtemperature");
                    newList[i].BatteryVoltage = reader.GetFieldValue<float>("BatteryVoltage");
                    newList[i].Flow = reader.GetFieldValue<float>("Flow");
                    newList[i].TotalPositive = reader.GetFieldValue<float>("TotalPositive");
                    newList[i].TotalNegative = reader.GetFieldValue<float>("TotalNegative");
                    newList[i].BatteryEnergy = reader.GetFieldValue<int>("BatteryEnergy");
                    newList[i].AuxFloat1 = reader.GetFieldValue<float>("AuxFloat1");
                    newList[i].AuxFloat2 = reader.GetFieldValue<float>("AuxFloat2");
                    newList[i].Pressure = reader.GetFieldValue<float>("Pressure");
                    string logtype = reader.GetFieldValue<string>("LogType");
                    newList[i].LogType = StringToDataLogType(logtype);

                    i++;
                }
                c.Close();
            }

            return newList;
        }

        /// <summary>
        /// Rebuilds the log error flags from the Errors column. Text the enum parser accepts is
        /// returned at once. Otherwise the text is cut at each "--", and every piece is searched
        /// for each of the ten flag names, adding that flag's value to a total. For example,
        /// "NotReady--RTCerror" fails the direct parse, splits into two pieces and yields NotReady
        /// plus RTCerror. Text that neither parses nor names a flag gives 0.
        /// </summary>
        private DataLogError StringToDataLogError(string _errors)
        {
            // An enum's text for several flags separates names with ", ", which contains no "--".
            // Such text stays one piece and is still searched for every name.
            // AddLog stores the enum's own text, which parses back whole.
            if (Enum.TryParse(_errors, out DataLogError stored)) return stored;
            // Text without "--" yields a one-element array holding the whole text.
            string[] errorlist = _errors.Split("--");
            // The total is a byte, so the flags summed here must fit in 8 bits. Adding distinct
            // single-bit values gives the same result as a bitwise OR.
            byte _errorSum = 0;

            foreach (string errorString in errorlist)
            {
                if (errorString.Contains(nameof(DataLogError.NotReady)))
                {
                    _errorSum += (byte)DataLogError.NotReady;
                }
                if (errorString.Contains(nameof(DataLogError.MagVoltageError)))
                {
                    _errorSum += (byte)DataLogError.MagVoltageError;
                }
                if (errorString.Contains(nameof(DataLogError.MagFrequencyError)))
                {
                    _errorSum += (byte)DataLogError.MagFrequencyError;
                }
                if (errorString.Contains(nameof(DataLogError.NoMagCoil)))
                {
                    _errorSum += (byte)DataLogError.NoMagCoil;
                }
                if (errorString.Contains(nameof(DataLogError.MagCoilShort)))
                {
                    _errorSum += (byte)DataLogError.MagCoilShort;
                }
                if (errorString.Contains(nameof(DataLogError.NoPressureCalib)))
                {
                    _errorSum += (byte)DataLogError.NoPressureCalib;
                }
                if (errorString.Contains(nameof(DataLogError.RTCerror)))
                {
                    _errorSum += (byte)DataLogError.RTCerror;
                }
                if (errorString.Contains(nameof(DataLogError.FlowTooHigh)))
                {
                    _errorSum += (byte)DataLogError.FlowTooHigh;
                }
                if (errorString.Contains(nameof(DataLogError.NoZeroFlowCalib)))
                {
                    _errorSum += (byte)DataLogError.NoZeroFlowCalib;
                }
                if (errorString.Contains(nameof(DataLogError.NoDataError)))
                {
                    _errorSum += (byte)DataLogError.NoDataError;
                }
            }

            return (DataLogError)_errorSum;
        }

        /// <summary>
        /// Turns LogType text back into the enum. An exact member name or number is returned
        /// directly. Otherwise each known name is tested with Contains in the order written, and a
        /// later match replaces an earlier one. Text containing both "Daily" and "VolumeTrigger"
        /// therefore yields VolumeTrigger. Text matching no name stays Unknown.
        /// </summary>
        private DataLogType StringToDataLogType(string _datalogtype)
        {
            if (Enum.TryParse(_datalogtype, out DataLogType stored)) return stored;
            DataLogType type = DataLogType.Unknown;
            if (_datalogtype.Contains(DataLogType.Unknown.ToString()))
            {
                type = DataLogType.Unknown;
            }
            if (_datalogtype.Contains(DataLogType.ManualOnline.ToString()))
            {
                type = DataLogType.ManualOnline;
            }
            if (_datalogtype.Contains(DataLogType.ManualOffline.ToString()))
            {
                type = DataLogType.ManualOffline;
            }
            if (_datalogtype.Contains(DataLogType.Daily.ToString()))
            {
                type = DataLogType.Daily;
            }
            if (_datalogtype.Contains(DataLogType.HourlyTrigger.ToString()))
            {
                type = DataLogType.HourlyTrigger;
            }
            if (_datalogtype.Contains(DataLogType.VolumeTrigger.ToString()))
            {
                type = DataLogType.VolumeTrigger;
            }

            return type;
        }


        /// <summary>
        /// Writes one line into the second log table, whose layout has AuxInt where the first has
        /// Pressure. Duplicates and failures behave as in AddLog: INSERT OR IGNORE on sensor and
        /// timestamp text, and any exception becomes false. Here PCBtemperature is a float and also
        /// goes through CheckNaN.
        /// </summary>
        public bool AddLogMC608(string _converterID, string _sensorID, MBDataLogLine _newLogLine)
        {
            string sqLiteDataBasePath = CommResources.DataFolder + CommResources.CyvaLioDataBaseName;
            string logsTableName = CommResources.DataLogsTableMC608Name;

            try
            {
                using (var c = new SqliteConnection("Filename=" + sqLiteDataBasePath))
                {
                    c.Open();

                    SqliteCommand cdLogs = new SqliteCommand
                    {
                        Connection = c,

                        CommandText = "INSERT OR IGNORE INTO " + logsTableName +
                    " VALUES (NULL, @ConverterID, @SensorID,@RowNumber, @Timestamp, @Errors, @PCBtemperature, @BatteryVoltage, @Flow, @TotalPositive, @TotalNegative, @BatteryEnergy, @AuxFloat1, @AuxFloat2, @AuxInt, @LogType );"
                    };

                    cdLogs.Parameters.AddWithValue("@ConverterID", _converterID);
                    cdLogs.Parameters.AddWithValue("@SensorID", _sensorID);
                    cdLogs.Parameters.AddWithValue("@RowNumber", _newLogLine.RowNumber);
                    cdLogs.Parameters.AddWithValue("@Timestamp", _newLogLine.Timestamp.ToString(CultureInfo.InvariantCulture));
                    // Errors is stored as whatever ToString gives for this line type.
                    // GetLogsListMC608 reads the column back as a plain string without parsing it.
                    cdLogs.Parameters.AddWithValue("@Errors", _newLogLine.Errors.ToString());
                    cdLogs.Parameters.AddWithValue("@PCBtemperature", CheckNaN(_newLogLine.PCBtemperature));
                    cdLogs.Parameters.AddWithValue("@BatteryVoltage", CheckNaN(_newLogLine.BatteryVoltage));
                    cdLogs.Parameters.AddWithValue("@Flow", CheckNaN(_newLogLine.Flow));
                    cdLogs.Parameters.AddWithValue("@TotalPositive", CheckNaN(_newLogLine.TotalPositive));
                    cdLogs.Parameters.AddWithValue("@TotalNegative", CheckNaN(_newLogLine.TotalNegative));
                    cdLogs.Parameters.AddWithValue("@BatteryEnergy", _newLogLine.BatteryEnergy);
                    cdLogs.Parameters.AddWithValue("@AuxFloat1", CheckNaN(_newLogLine.AuxFloat1));
                    cdLogs.Parameters.AddWithValue("@AuxFloat2", CheckNaN(_newLogLine.AuxFloat2));
                    // AuxInt and BatteryEnergy are passed as they are, without the NaN check
                    // applied to the float values.
                    cdLogs.Parameters.AddWithValue("@AuxInt", _newLogLine.AuxInt);
                    cdLogs.Parameters.AddWithValue("@LogType", _newLogLine.LogType.ToString());
                    cdLogs.ExecuteReader();

                    c.Close();

                    return true;
                }
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Returns 0 for NaN and the value itself otherwise. Positive and negative infinity are not
        /// NaN and pass through unchanged.
        /// </summary>
        private float CheckNaN(float _value)
        {
            if (float.IsNaN(_value))
            {
                return 0;
            }
            else
            {
                return _value;
            }
        }

        /// <summary>
        /// Reads lines from the second log table using the same null-means-any LIKE filters as
        /// GetLogsList. The whole read is wrapped in try: on any failure the method returns the
        /// entries gathered so far instead of throwing. Each entry is added before its fields are
        /// read, so a failure partway through a row leaves that last entry partly filled.
        /// </summary>
        public List<MBDataLogLine> GetLogsListMC608(string _converterID, string _sensorID)
        {
            string sqLiteDataBasePath = CommResources.DataFolder + CommResources.CyvaLioDataBaseName;
            string logsTableName = CommResources.DataLogsTableMC608Name;
            List<MBDataLogLine> newList = new List<MBDataLogLine>();

            try
            {
                using (var c = new SqliteConnection("Filename=" + sqLiteDataBasePath))
                {
                    c.Open();
                    SqliteCommand cdLogs;
                    if (_converterID != null)
                    {
                        if (_sensorID != null)
                        {
                            cdLogs = new SqliteCommand("SELECT * from " + logsTableName + " WHERE ConverterID LIKE @ConverterID AND SensorID LIKE @SensorID", c);
                            cdLogs.Parameters.AddWithValue("@ConverterID", _converterID);
                            cdLogs.Parameters.AddWithValue("@SensorID", _sensorID);
                        }
                        else
                        {
                            cdLogs = new SqliteCommand("SELECT * from " + logsTableName + " WHERE ConverterID LIKE @ConverterID", c);
                            cdLogs.Parameters.AddWithValue("@ConverterID", _converterID);
                        }
                    }
                    else if (_sensorID != null)
                    {
                        cdLogs = new SqliteCommand("SELECT * from " + logsTableName + " WHERE SensorID LIKE @SensorID", c);
                        cdLogs.Parameters.AddWithValue("@SensorID", _sensorID);
                    }
                    else
                    {
                        cdLogs = new SqliteCommand("SELECT * from " + logsTableName, c);
                    }

                    SqliteDataReader reader = cdLogs.ExecuteReader();

                    int i = 0;
                    while (reader.Read())
                    {
                        newList.Add(new MBDataLogLine());
                        newList[i].RowNumber = reader.GetFieldValue<uint>("RowNumber");
                        string timestamp = reader.GetFieldValue<string>("Timestamp");
                        newList[i].Timestamp = DateTime.Parse(timestamp, CultureInfo.InvariantCulture);
                        newList[i].Errors = reader.GetFieldValue<string>("Errors");
                        // The PCBtemperature column has INTEGER affinity and is read as int, then
                        // widened to the float the line type holds. Only whole degrees come back.
                        newList[i].PCBtemperature = (float)reader.GetFieldValue<int>("PCBtemperature");
                        newList[i].BatteryVoltage = reader.GetFieldValue<float>("BatteryVoltage");
                        newList[i].Flow = reader.GetFieldValue<float>("Flow");
                        newList[i].TotalPositive = reader.GetFieldValue<float>("TotalPositive");
                        newList[i].TotalNegative = reader.GetFieldValue<float>("TotalNegative");
                        // BatteryEnergy is read as text and LogType as a byte, matching the
                        // property types of MBDataLogLine rather than the declared column types.
                        newList[i].BatteryEnergy = reader.GetFieldValue<string>("BatteryEnergy");
                        newList[i].AuxFloat1 = reader.GetFieldValue<float>("AuxFloat1");
                        newList[i].AuxFloat2 = reader.GetFieldValue<float>("AuxFloat2");
                        newList[i].AuxInt = reader.GetFieldValue<short>("AuxInt");
                        newList[i].LogType = reader.GetFieldValue<byte>("LogType");

                        i++;
                    }
                    c.Close();
                }

                return newList;
            }
            catch
            {
                // The list is returned even after a failure. An empty result can therefore mean
                // either no matching rows or an error.
                return newList;
            }
        }


        /// <summary>
        /// Deletes rows from the table named by _logsTable, matching converter, sensor or both with
        /// LIKE. It returns true whenever the statement runs, even if nothing matched. The table
        /// name is placed directly into the SQL text, so it must be a table the database holds.
        /// With both IDs null, the sensor branch runs with an empty pattern, which matches only
        /// rows whose SensorID is an empty string; it does not delete all rows.
        /// </summary>
        public bool DeleteData(string _logsTable, string _converterID, string _sensorID)
        {
            string sqLiteDataBasePath = CommResources.DataFolder + CommResources.CyvaLioDataBaseName;

            try
            {
                using (var c = new SqliteConnection("Filename=" + sqLiteDataBasePath))
                {
                    c.Open();

                    SqliteCommand cDelData = new SqliteCommand();
                    cDelData.Connection = c;
                    if (_converterID == null)
                    {
                        cDelData.CommandText = "DELETE FROM " + _logsTable + " WHERE SensorID LIKE @SensorID";
                        // A null sensor becomes '', which LIKE matches only against an empty
                        // SensorID, never against NULL.
                        cDelData.Parameters.AddWithValue("@SensorID", _sensorID ?? string.Empty);
                    }
                    else if (_sensorID == null)
                    {
                        cDelData.CommandText = "DELETE FROM " + _logsTable + " WHERE ConverterID LIKE @ConverterID";
                        cDelData.Parameters.AddWithValue("@ConverterID", _converterID);

                    }
                    else
                    {
                        cDelData.CommandText = "DELETE FROM " + _logsTable + " WHERE ConverterID LIKE @ConverterID AND SensorID LIKE @SensorID";
                        cDelData.Parameters.AddWithValue("@ConverterID", _converterID);
                        cDelData.Parameters.AddWithValue("@SensorID", _sensorID);
                    }

                    cDelData.ExecuteReader();

                    c.Close();

                    return true;
                }
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// Appends one row to the log device table with a plain INSERT. There is no uniqueness
        /// rule, so two calls for the same converter and sensor give two rows, and later tag or
        /// row-count updates change both. The _model argument is stored in the DataTable column.
        /// Any exception becomes false.
        /// </summary>
        public bool AddLogsDevice(string _converterID, string _converterModel, string _sensorID, string _sensorModel,
                                    string _tag, uint _numRow, string _model, string _lastUpdated)
        {
            string sqLiteDataBasePath = CommResources.DataFolder + CommResources.CyvaLioDataBaseName;
            string logsDevicesTableName = CommResources.DataLogsDevicesTableName;

            try
            {
                using (var c = new SqliteConnection("Filename=" + sqLiteDataBasePath))
                {
                    c.Open();

                    SqliteCommand cdLogsDevice = new SqliteCommand
                    {
                        Connection = c,

                        CommandText = "INSERT INTO " + logsDevicesTableName + " VALUES (NULL, @ConverterID, @ConverterModel, @SensorID," +
                        "@SensorModel,@Tag,@NumRow,@DataTable, @LastUpdated );"
                    };

                    cdLogsDevice.Parameters.AddWithValue("@ConverterID", _converterID);
                    cdLogsDevice.Parameters.AddWithValue("@ConverterModel", _converterModel);
                    cdLogsDevice.Parameters.AddWithValue("@SensorID", _sensorID);
                    cdLogsDevice.Parameters.AddWithValue("@SensorModel", _sensorModel);
                    cdLogsDevice.Parameters.AddWithValue("@Tag", _tag);
                    cdLogsDevice.Parameters.AddWithValue("@NumRow", _numRow);
                    cdLogsDevice.Parameters.AddWithValue("@DataTable", _model);
                    cdLogsDevice.Parameters.AddWithValue("@LastUpdated", _lastUpdated);
                    cdLogsDevice.ExecuteReader();

                    c.Close();
                    return true;
                }
            }
            catch (Exception) { return false; }
        }


        /// <summary>
        /// Lists log devices with optional converter and sensor LIKE filters. Both default to null,
        /// so a call without arguments returns every row. Only the reading loop is inside try: a
        /// bad value ends the loop quietly and the rows read so far are returned. A failure to open
        /// the file or build the command still throws.
        /// </summary>
        public List<DatabaseDeviceInfo> GetLogsDevicesList(string _converterID = null, string _sensorID = null)
        {
            string sqLiteDataBasePath = CommResources.DataFolder + CommResources.CyvaLioDataBaseName;
            string logsDevicesTableName = CommResources.DataLogsDevicesTableName;
            List<DatabaseDeviceInfo> newList = new List<DatabaseDeviceInfo>();

            using (var c = new SqliteConnection("Filename=" + sqLiteDataBasePath))
            {
                c.Open();
                SqliteCommand cdLogsDevices;
                if (_converterID != null)
                {
                    if (_sensorID != null)
                    {
                        cdLogsDevices = new SqliteCommand("SELECT * from " + logsDevicesTableName + " WHERE ConverterID LIKE @ConverterID AND SensorID LIKE @SensorID", c);
                        cdLogsDevices.Parameters.AddWithValue("@ConverterID", _converterID);
                        cdLogsDevices.Parameters.AddWithValue("@SensorID", _sensorID);
                    }
                    else
                    {
                        cdLogsDevices = new SqliteCommand("SELECT * from " + logsDevicesTableName + " WHERE ConverterID LIKE @ConverterID", c);
                        cdLogsDevices.Parameters.AddWithValue("@ConverterID", _converterID);
                    }
                }
                else if (_sensorID != null)
                {
                    cdLogsDevices = new SqliteCommand("SELECT * from " + logsDevicesTableName + " WHERE SensorID LIKE @SensorID", c);
                    cdLogsDevices.Parameters.AddWithValue("@SensorID", _sensorID);
                }
                else
                {
                    cdLogsDevices = new SqliteCommand("SELECT * from " + logsDevicesTableName, c);
                }
                try
                {
                    SqliteDataReader reader = cdLogsDevices.ExecuteReader();

                    int i = 0;
                    while (reader.Read())
                    {
                        newList.Add(new DatabaseDeviceInfo());
                        newList[i].ConverterID = reader.GetFieldValue<string>("ConverterID");
                        newList[i].ConverterModel = reader.GetFieldValue<string>("ConverterModel");
                        newList[i].SensorID = reader.GetFieldValue<string>("SensorID");
                        newList[i].SensorModel = reader.GetFieldValue<string>("SensorModel");
                        newList[i].Tag = reader.GetFieldValue<string>("Tag");
                        // NumRow holds the row count last written by AddLogsDevice or
                        // UpdateRowNumberDevice.
                        newList[i].NumRow = reader.GetFieldValue<uint>("NumRow");
                        newList[i].DataTable = reader.GetFieldValue<string>("DataTable");
                        newList[i].LastUpdated = reader.GetFieldValue<string>("LastUpdated");

                        i++;
                    }
                }
                catch { }

                c.Close();
            }
            return newList;
        }

        /// <summary>
        /// Sets Tag on every device row whose ConverterID and SensorID equal the arguments. It uses
        /// =, not the LIKE of the readers, so the match is case-sensitive and % or _ are taken
        /// literally. Null arguments become empty strings and match only rows stored with empty
        /// IDs. True means the statement ran, even if no row matched.
        /// </summary>
        public bool UpdateTagDevice(string _converterID, string _sensorID, string _tag)
        {
            string sqLiteDataBasePath = CommResources.DataFolder + CommResources.CyvaLioDataBaseName;
            string logsDevicesTableName = CommResources.DataLogsDevicesTableName;
            try
            {
                using (var c = new SqliteConnection("Filename=" + sqLiteDataBasePath))
                {
                    c.Open();

                    SqliteCommand cUpdDevice = new SqliteCommand();
                    cUpdDevice.Connection = c;
                    cUpdDevice.CommandText = "UPDATE " + logsDevicesTableName + " SET Tag= @Tag WHERE ConverterID= @ConverterID AND SensorID= @SensorID";
                    cUpdDevice.Parameters.AddWithValue("@Tag", _tag ?? string.Empty);
                    cUpdDevice.Parameters.AddWithValue("@ConverterID", _converterID ?? string.Empty);
                    cUpdDevice.Parameters.AddWithValue("@SensorID", _sensorID ?? string.Empty);
                    cUpdDevice.ExecuteReader();
                    c.Close();

                    return true;
                }
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// Sets NumRow on every row for the converter and sensor pair, with null IDs turned into
        /// empty strings. The number is placed in the SQL text, not bound as a parameter. A uint
        /// formats as plain digits, so 1500 gives "SET NumRow= 1500".
        /// </summary>
        public bool UpdateRowNumberDevice(string _converterID, string _sensorID, uint _rowNumber)
        {
            string sqLiteDataBasePath = CommResources.DataFolder + CommResources.CyvaLioDataBaseName;
            string logsDevicesTableName = CommResources.DataLogsDevicesTableName;
            try
            {
                using (var c = new SqliteConnection("Filename=" + sqLiteDataBasePath))
                {
                    c.Open();

                    SqliteCommand cUpdDevice = new SqliteCommand();
                    cUpdDevice.Connection = c;
                    cUpdDevice.CommandText = "UPDATE " + logsDevicesTableName + " SET NumRow= " + _rowNumber.ToString() + " WHERE ConverterID= @ConverterID AND SensorID= @SensorID";
                    cUpdDevice.Parameters.AddWithValue("@ConverterID", _converterID ?? string.Empty);
                    cUpdDevice.Parameters.AddWithValue("@SensorID", _sensorID ?? string.Empty);
                    cUpdDevice.ExecuteReader();
                    c.Close();

                    return true;
                }
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// Stores one device event, with its enum fields and firmware release turned into text.
        /// INSERT OR IGNORE on the sensor and timestamp pair skips a second event whose timestamp
        /// gives the same whole-second text, and the method still returns true. Any exception gives
        /// false.
        /// </summary>
        public bool AddEvent(string _converterID, string _sensorID, EventLogLine _newEvent)
        {
            string sqLiteDataBasePath = CommResources.DataFolder + CommResources.CyvaLioDataBaseName;
            string eventsTableName = CommResources.EventsTableName;

            try
            {
                using (var c = new SqliteConnection("Filename=" + sqLiteDataBasePath))
                {
                    c.Open();

                    SqliteCommand cdLogs = new SqliteCommand
                    {
                        Connection = c,

                        CommandText = "INSERT OR IGNORE INTO " + eventsTableName +
                        " VALUES (NULL, @ConverterID, @SensorID,@EventIndex, @Timestamp, @EventType, @NewValName, @NewValContent, @Status, @Errors, @FwRelease );"
                    };

                    cdLogs.Parameters.AddWithValue("@ConverterID", _converterID);
                    cdLogs.Parameters.AddWithValue("@SensorID", _sensorID);
                    cdLogs.Parameters.AddWithValue("@EventIndex", _newEvent.Index);
                    cdLogs.Parameters.AddWithValue("@Timestamp", _newEvent.Timestamp.ToString(CultureInfo.InvariantCulture));
                    cdLogs.Parameters.AddWithValue("@EventType", _newEvent.EventType.ToString());
                    cdLogs.Parameters.AddWithValue("@NewValName", _newEvent.NewValName);
                    cdLogs.Parameters.AddWithValue("@NewValContent", _newEvent.NewValContent);
                    // Status and Errors are stored as enum text. StringToStatusType and
                    // StringToActiveErrors later search this text for each member name.
                    cdLogs.Parameters.AddWithValue("@Status", _newEvent.Status.ToString());
                    cdLogs.Parameters.AddWithValue("@Errors", _newEvent.Errors.ToString());
                    cdLogs.Parameters.AddWithValue("@FwRelease", _newEvent.FwRelease.ToString());
                    cdLogs.ExecuteReader();

                    c.Close();

                    return true;
                }
            }
            catch { return false; }
        }

        /// <summary>
        /// Deletes every event row whose ConverterID equals the argument exactly; the sensor is not
        /// considered, so every sensor under that converter loses its events. A null converter
        /// becomes '' and matches only empty IDs. On failure the exception message is shown in a
        /// WPF message box before false is returned.
        /// </summary>
        public bool RemoveEvents(string _converterID)
        {
            string sqLiteDataBasePath = CommResources.DataFolder + CommResources.CyvaLioDataBaseName;
            string eventsTableName = CommResources.EventsTableName;

            try
            {
                using (var c = new SqliteConnection("Filename=" + sqLiteDataBasePath))
                {
                    c.Open();

                    SqliteCommand cDelData = new SqliteCommand();
                    cDelData.Connection = c;

                    cDelData.CommandText = "DELETE FROM " + eventsTableName + " WHERE ConverterID= @ConverterID;";
                    cDelData.Parameters.AddWithValue("@ConverterID", _converterID ?? string.Empty);

                    cDelData.ExecuteReader();
                    c.Close();

                    return true;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Pairs an event with the converter and sensor IDs of its row. GetFullEventList fills all
        /// three from one table row.
        /// </summary>
        public class EventLogLineFull
        {
            public string Converter { get; set; }
            public string Sensor { get; set; }
            public EventLogLine Event { get; set; }
        }

        /// <summary>
        /// Reads every row of the events table, without a filter, and returns each as an
        /// EventLogLineFull, so callers can see which converter and sensor an event belongs to.
        /// Rows come in SQLite's order. Exceptions, such as a timestamp that does not parse, are
        /// not caught.
        /// </summary>
        public List<EventLogLineFull> GetFullEventList()
        {
            string sqLiteDataBasePath = CommResources.DataFolder + CommResources.CyvaLioDataBaseName;
            string eventsTableName = CommResources.EventsTableName;
            List<EventLogLineFull> newList = new List<EventLogLineFull>();

            using (var c = new SqliteConnection("Filename=" + sqLiteDataBasePath))
            {
                c.Open();
                SqliteCommand cdEvents;
                cdEvents = new SqliteCommand("SELECT * from " + eventsTableName, c);

                SqliteDataReader reader = cdEvents.ExecuteReader();

                int i = 0;
                while (reader.Read())
                {
                    newList.Add(new EventLogLineFull());

                    // The wrapper's Event property has no initializer and starts null, so it must
                    // be set before any of its fields are assigned.
                    newList[i].Event = new EventLogLine();

                    newList[i].Converter = reader.GetFieldValue<string>("ConverterID");
                    newList[i].Sensor = reader.GetFieldValue<string>("SensorID");
                    // EventIndex was declared int, giving INTEGER affinity. It is read as uint to
                    // match the event's Index.
                    newList[i].Event.Index = reader.GetFieldValue<uint>("EventIndex");
                    string timestamp = reader.GetFieldValue<string>("Timestamp");
                    newList[i].Event.Timestamp = DateTime.Parse(timestamp, CultureInfo.InvariantCulture);

                    string eventtype = reader.GetFieldValue<string>("EventType");
                    newList[i].Event.EventType = StringToEventsType(eventtype);

                    newList[i].Event.NewValName = reader.GetFieldValue<string>("NewValName");
                    newList[i].Event.NewValContent = reader.GetFieldValue<string>("NewValContent");

                    string status = reader.GetFieldValue<string>("Status");
                    newList[i].Event.Status = StringToStatusType(status);

                    string errors = reader.GetFieldValue<string>("Errors");
                    newList[i].Event.Errors = StringToActiveErrors(errors);

                    newList[i].Event.FwRelease = reader.GetFieldValue<string>("FwRelease");

                    i++;
                }
                c.Close();
            }

            return newList;
        }


        /// <summary>
        /// Reads the events for converters matching _converterID by LIKE, or every event when the
        /// argument is null. Converter and sensor IDs are not returned; GetFullEventList includes
        /// them. Each text column is parsed the same way as there, and exceptions are not caught.
        /// </summary>
        public List<EventLogLine> GetEventList(string _converterID)
        {
            string sqLiteDataBasePath = CommResources.DataFolder + CommResources.CyvaLioDataBaseName;
            string eventsTableName = CommResources.EventsTableName;
            List<EventLogLine> newList = new List<EventLogLine>();

            using (var c = new SqliteConnection("Filename=" + sqLiteDataBasePath))
            {
                c.Open();
                SqliteCommand cdLogs;
                if (_converterID != null)
                {
                    cdLogs = new SqliteCommand("SELECT * from " + eventsTableName + " WHERE ConverterID LIKE @ConverterID", c);
                    cdLogs.Parameters.AddWithValue("@ConverterID", _converterID);
                }
                else
                {
                    cdLogs = new SqliteCommand("SELECT * from " + eventsTableName, c);
                }

                SqliteDataReader reader = cdLogs.ExecuteReader();

                int i = 0;
                while (reader.Read())
                {
                    newList.Add(new EventLogLine());
                    newList[i].Index = reader.GetFieldValue<uint>("EventIndex");
                    string timestamp = reader.GetFieldValue<string>("Timestamp");
                    newList[i].Timestamp = DateTime.Parse(timestamp, CultureInfo.InvariantCulture);

                    string eventtype = reader.GetFieldValue<string>("EventType");
                    newList[i].EventType = StringToEventsType(eventtype);

                    newList[i].NewValName = reader.GetFieldValue<string>("NewValName");
                    newList[i].NewValContent = reader.GetFieldValue<string>("NewValContent");

                    string status = reader.GetFieldValue<string>("Status");
                    newList[i].Status = StringToStatusType(status);

                    string errors = reader.GetFieldValue<string>("Errors");
                    newList[i].Errors = StringToActiveErrors(errors);

                    newList[i].FwRelease = reader.GetFieldValue<string>("FwRelease");

                    i++;
                }
                c.Close();
            }

            return newList;
        }

        /// <summary>
        /// Maps stored event-type text to the enum by returning the first member name, in the order
        /// written here, that the text contains. No exact parse is tried first. Text matching no
        /// name, including an empty string, falls back to SummerTimeChange, the same value a real
        /// summer time change gives.
        /// </summary>
        private EventLogLine.EventsType StringToEventsType(string _eventType)
        {
            if (_eventType.Contains(EventLogLine.EventsType.SummerTimeChange.ToString()))
            {
                return EventLogLine.EventsType.SummerTimeChange;
            }
            if (_eventType.Contains(EventLogLine.EventsType.TimeChanged.ToString()))
            {
                return EventLogLine.EventsType.TimeChanged;
            }
            if (_eventType.Contains(EventLogLine.EventsType.LogIntervalChanged.ToString()))
            {
                return EventLogLine.EventsType.LogIntervalChanged;
            }
            if (_eventType.Contains(EventLogLine.EventsType.StartIntervalChanged.ToString()))
            {
                return EventLogLine.EventsType.StartIntervalChanged;
            }
            if (_eventType.Contains(EventLogLine.EventsType.BiodiselReset.ToString()))
            {
                return EventLogLine.EventsType.BiodiselReset;
            }
            if (_eventType.Contains(EventLogLine.EventsType.LogActivationChange.ToString()))
            {
                return EventLogLine.EventsType.LogActivationChange;
            }
            if (_eventType.Contains(EventLogLine.EventsType.ResetEnergy.ToString()))
            {
                return EventLogLine.EventsType.ResetEnergy;
            }
            if (_eventType.Contains(EventLogLine.EventsType.PValveOperation.ToString()))
            {
                return EventLogLine.EventsType.PValveOperation;
            }
            if (_eventType.Contains(EventLogLine.EventsType.NewMBaddress.ToString()))
            {
                return EventLogLine.EventsType.NewMBaddress;
            }
            if (_eventType.Contains(EventLogLine.EventsType.NewMBbaudrate.ToString()))
            {
                return EventLogLine.EventsType.NewMBbaudrate;
            }
            if (_eventType.Contains(EventLogLine.EventsType.NewMBparity.ToString()))
            {
                return EventLogLine.EventsType.NewMBparity;
            }
            if (_eventType.Contains(EventLogLine.EventsType.NewAlarmActive.ToString()))
            {
                return EventLogLine.EventsType.NewAlarmActive;
            }
            if (_eventType.Contains(EventLogLine.EventsType.NewAlarmInactive.ToString()))
            {
                return EventLogLine.EventsType.NewAlarmInactive;
            }

            return EventLogLine.EventsType.SummerTimeChange;
        }

        /// <summary>
        /// Rebuilds the status flags by adding the value of each of the four member names found
        /// anywhere in the text. A text containing both "LogActive" and "BatteryCaution" gives the
        /// sum of those two values, and text naming none gives 0. The total is held in a byte.
        /// </summary>
        private EventLogLine.StatusType StringToStatusType(string _status)
        {
            byte _errorSum = 0;

            if (_status.Contains(EventLogLine.StatusType.LogActive.ToString()))
            {
                _errorSum += (byte)EventLogLine.StatusType.LogActive;
            }
            if (_status.Contains(EventLogLine.StatusType.BatteryCaution.ToString()))
            {
                _errorSum += (byte)EventLogLine.StatusType.BatteryCaution;
            }
            if (_status.Contains(EventLogLine.StatusType.BatteryCritical.ToString()))
            {
                _errorSum += (byte)EventLogLine.StatusType.BatteryCritical;
            }
            if (_status.Contains(EventLogLine.StatusType.BiodieselActive.ToString()))
            {
                _errorSum += (byte)EventLogLine.StatusType.BiodieselActive;
            }

            return (EventLogLine.StatusType)_errorSum;
        }

        /// <summary>
        /// Works like StringToStatusType for the ten error names, but keeps a 32-bit total, so
        /// these flag values may use bits above the first byte. Text holding a plain number instead
        /// of names, or nothing recognised, gives 0.
        /// </summary>
        private EventLogLine.ActiveErrors StringToActiveErrors(string _errors)
        {
            UInt32 _errorSum = 0;

            if (_errors.Contains(EventLogLine.ActiveErrors.NotReady.ToString()))
            {
                _errorSum += (UInt32)EventLogLine.ActiveErrors.NotReady;
            }
            if (_errors.Contains(EventLogLine.ActiveErrors.MagVoltageError.ToString()))
            {
                _errorSum += (UInt32)EventLogLine.ActiveErrors.MagVoltageError;
            }
            if (_errors.Contains(EventLogLine.ActiveErrors.MagFrequencyError.ToString()))
            {
                _errorSum += (UInt32)EventLogLine.ActiveErrors.MagFrequencyError;
            }
            if (_errors.Contains(EventLogLine.ActiveErrors.FlowLineEmpty.ToString()))
            {
                _errorSum += (UInt32)EventLogLine.ActiveErrors.FlowLineEmpty;
            }
            if (_errors.Contains(EventLogLine.ActiveErrors.NoPressureCalib.ToString()))
            {
                _errorSum += (UInt32)EventLogLine.ActiveErrors.NoPressureCalib;
            }
            if (_errors.Contains(EventLogLine.ActiveErrors.RTCerror.ToString()))
            {
                _errorSum += (UInt32)EventLogLine.ActiveErrors.RTCerror;
            }
            if (_errors.Contains(EventLogLine.ActiveErrors.FlowTooHigh.ToString()))
            {
                _errorSum += (UInt32)EventLogLine.ActiveErrors.FlowTooHigh;
            }
            if (_errors.Contains(EventLogLine.ActiveErrors.NoZeroFlowCalib.ToString()))
            {
                _errorSum += (UInt32)EventLogLine.ActiveErrors.NoZeroFlowCalib;
            }
            if (_errors.Contains(EventLogLine.ActiveErrors.CircuitBreakSCCcoil.ToString()))
            {
                _errorSum += (UInt32)EventLogLine.ActiveErrors.CircuitBreakSCCcoil;
            }
            if (_errors.Contains(EventLogLine.ActiveErrors.NoDataError.ToString()))
            {
                _errorSum += (UInt32)EventLogLine.ActiveErrors.NoDataError;
            }

            return (EventLogLine.ActiveErrors)_errorSum;
        }

        /// <summary>
        /// Static, so it reads CommonResources.Instance directly instead of the instance property;
        /// both reach the same object. Appends one backup record with a plain INSERT, so repeated
        /// calls with the same FileID create separate rows. RunningKey is stored as its enum name
        /// for GetBackupList to parse back. Any exception gives false.
        /// </summary>
        public static bool AddBackup(CommonResources.BackupFile _newBackup)
        {
            string sqLiteDataBasePath = CommonResources.Instance.DataFolder + CommonResources.Instance.CyvaLioDataBaseName;
            string backupTableName = CommonResources.Instance.BackupTableName;

            try
            {
                using (var c = new SqliteConnection("Filename=" + sqLiteDataBasePath))
                {
                    c.Open();

                    SqliteCommand cdBackup = new SqliteCommand
                    {
                        Connection = c,
                        CommandText = "INSERT INTO " + backupTableName +
                        " VALUES (NULL, @FileID, @DateTime, @SaveMode, @ConverterID, @SensorID,@RunningKey, @IsEnable );"
                    };

                    cdBackup.Parameters.AddWithValue("@FileID", _newBackup.FileID);
                    cdBackup.Parameters.AddWithValue("@DateTime", _newBackup.DateTime);
                    cdBackup.Parameters.AddWithValue("@SaveMode", _newBackup.SaveMode);
                    cdBackup.Parameters.AddWithValue("@ConverterID", _newBackup.ConverterID);
                    cdBackup.Parameters.AddWithValue("@SensorID", _newBackup.SensorID);
                    cdBackup.Parameters.AddWithValue("@RunningKey", _newBackup.RunningKey.ToString());
                    cdBackup.Parameters.AddWithValue("@IsEnable", _newBackup.IsEnabled);
                    cdBackup.ExecuteReader();

                    c.Close();

                    return true;
                }
            }
            catch (Exception) { return false; }
        }



        /// <summary>
        /// Deletes every backup row whose FileID equals the record's FileID exactly, with a null ID
        /// turned into an empty string. True is returned after the connection is disposed, whether
        /// or not a row matched. On failure the exception message is shown in a message box and
        /// false is returned.
        /// </summary>
        public bool RemoveBackup(CommonResources.BackupFile _backupToRemove)
        {
            string sqLiteDataBasePath = CommResources.DataFolder + CommResources.CyvaLioDataBaseName;
            string backupsTableName = CommResources.BackupTableName;
            try
            {
                using (var c = new SqliteConnection("Filename=" + sqLiteDataBasePath))
                {
                    c.Open();

                    SqliteCommand cDelBtDevice = new SqliteCommand();
                    cDelBtDevice.Connection = c;
                    cDelBtDevice.CommandText = "DELETE FROM " + backupsTableName + " WHERE FileID= @FileID";
                    cDelBtDevice.Parameters.AddWithValue("@FileID", _backupToRemove.FileID ?? string.Empty);
                    cDelBtDevice.ExecuteReader();

                    c.Close();
                }

                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Static reader for backup records: all of them when _converterID is null, otherwise those
        /// whose ConverterID matches by LIKE. RunningKey text is parsed with Enum.Parse, ignoring
        /// case, so a member name in any letter case is accepted. Text that names no RunningKeys
        /// member throws, and because nothing here is caught, that ends the whole read.
        /// </summary>
        public static List<CommonResources.BackupFile> GetBackupList(string _converterID)
        {
            List<CommonResources.BackupFile> newList = new List<CommonResources.BackupFile>();
            string sqLiteDataBasePath = CommonResources.Instance.DataFolder + CommonResources.Instance.CyvaLioDataBaseName;
            string backupTableName = CommonResources.Instance.BackupTableName;

            using (var c = new SqliteConnection("Filename=" + sqLiteDataBasePath))
            {
                c.Open();
                SqliteCommand cdBackups;
                if (_converterID != null)
                {
                    cdBackups = new SqliteCommand("SELECT * from " + backupTableName + " WHERE ConverterID LIKE @ConverterID", c);
                    cdBackups.Parameters.AddWithValue("@ConverterID", _converterID);
                }
                else
                {
                    cdBackups = new SqliteCommand("SELECT * from " + backupTableName, c);
                }


                SqliteDataReader reader = cdBackups.ExecuteReader();

                int i = 0;
                while (reader.Read())
                {
                    newList.Add(new CommonResources.BackupFile());
                    newList[i].FileID = reader.GetFieldValue<string>("FileID");
                    newList[i].DateTime = reader.GetFieldValue<string>("DateTime");
                    newList[i].SaveMode = reader.GetFieldValue<string>("SaveMode");
                    newList[i].ConverterID = reader.GetFieldValue<string>("ConverterID");
                    newList[i].SensorID = reader.GetFieldValue<string>("SensorID");

                    string runningkey_string = reader.GetFieldValue<string>("RunningKey");
                    RunningKeys runningKey = (RunningKeys)Enum.Parse(typeof(RunningKeys), runningkey_string, true);

                    newList[i].RunningKey = runningKey;
                    // Microsoft.Data.Sqlite stores a bool as the integer 1 or 0, and that integer
                    // is read back here as bool.
                    newList[i].IsEnabled = reader.GetFieldValue<bool>("IsEnabled");

                    i++;
                }
                c.Close();
            }

            return newList;
        }

        /// <summary>
        /// Reports whether any backup row's FileID matches the record's FileID by LIKE, so IDs that
        /// differ only in ASCII case count as present. A null ID becomes '' and matches only empty
        /// IDs.
        /// </summary>
        public bool GetBackupPresence(CommonResources.BackupFile _backup)
        {
            string sqLiteDataBasePath = CommResources.DataFolder + CommResources.CyvaLioDataBaseName;
            string backupTableName = CommResources.BackupTableName;

            using (var c = new SqliteConnection("Filename=" + sqLiteDataBasePath))
            {
                c.Open();
                SqliteCommand cdBackups = new SqliteCommand("SELECT * from " + backupTableName + " WHERE FileID LIKE @FileID", c);
                cdBackups.Parameters.AddWithValue("@FileID", _backup.FileID ?? string.Empty);

                SqliteDataReader reader = cdBackups.ExecuteReader();
                DataTable dt = new DataTable();
                // DataTable.Load reads the whole result; its row count then tells whether at least
                // one row matched.
                dt.Load(reader);
                c.Close();

                if (dt.Rows.Count > 0)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Static; appends one paired-device row with a plain INSERT. The table allows two rows
        /// with the same Address; GetBtDevicePresence can tell whether an address is already
        /// stored. Device is stored as its enum name and parsed back in GetBtDevicesList. Any
        /// exception gives false.
        /// </summary>
        public static bool AddBluetoothDevice(BluetoothDevice _newBtDevice)
        {
            string sqLiteDataBasePath = CommonResources.Instance.DataFolder + CommonResources.Instance.CyvaLioDataBaseName;
            string btDevicesTableName = CommonResources.Instance.BluetoothDevicesTableName;

            try
            {
                using (var c = new SqliteConnection("Filename=" + sqLiteDataBasePath))
                {
                    c.Open();

                    SqliteCommand cdBtDevice = new SqliteCommand
                    {
                        Connection = c,
                        CommandText = "INSERT INTO " + btDevicesTableName +
                        " VALUES (NULL, @Name, @Address, @AddressVis, @RSSI, @LastPaired,@Password, @Device );"
                    };

                    cdBtDevice.Parameters.AddWithValue("@Name", _newBtDevice.Name);
                    cdBtDevice.Parameters.AddWithValue("@Address", _newBtDevice.Address);
                    cdBtDevice.Parameters.AddWithValue("@AddressVis", _newBtDevice.AddressVis);
                    cdBtDevice.Parameters.AddWithValue("@RSSI", _newBtDevice.RSSI);
                    cdBtDevice.Parameters.AddWithValue("@LastPaired", _newBtDevice.LastPaired);
                    cdBtDevice.Parameters.AddWithValue("@Password", _newBtDevice.Password);
                    cdBtDevice.Parameters.AddWithValue("@Device", _newBtDevice.Device.ToString());
                    cdBtDevice.ExecuteReader();

                    c.Close();

                    return true;
                }
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// Renames every row whose Address equals the device's Address exactly. A null name is
        /// stored as an empty string, and a null address matches only empty addresses. True means
        /// the statement ran, even if no row matched.
        /// </summary>
        public bool UpdateBluetoothDeviceName(BluetoothDevice _oldPairDevice)
        {
            string sqLiteDataBasePath = CommResources.DataFolder + CommResources.CyvaLioDataBaseName;
            string btDevicesTableName = CommResources.BluetoothDevicesTableName;
            try
            {
                using (var c = new SqliteConnection("Filename=" + sqLiteDataBasePath))
                {
                    c.Open();

                    SqliteCommand cUpdBtDevice = new SqliteCommand();
                    cUpdBtDevice.Connection = c;
                    cUpdBtDevice.CommandText = "UPDATE " + btDevicesTableName + " SET Name= @Name WHERE Address= @Address";
                    cUpdBtDevice.Parameters.AddWithValue("@Name", _oldPairDevice.Name ?? string.Empty);
                    cUpdBtDevice.Parameters.AddWithValue("@Address", _oldPairDevice.Address ?? string.Empty);
                    cUpdBtDevice.ExecuteReader();
                    c.Close();
                    return true;
                }
            }
            catch (Exception) { return false; }


        }


        /// <summary>
        /// Writes the device's LastPaired flag to every row with the same Address. The bool is
        /// stored as 1 or 0, which GetBtDevicesList reads back as bool.
        /// </summary>
        public bool UpdateBluetoothDeviceLastPaired(BluetoothDevice _oldPairDevice)
        {
            string sqLiteDataBasePath = CommResources.DataFolder + CommResources.CyvaLioDataBaseName;
            string btDevicesTableName = CommResources.BluetoothDevicesTableName;
            try
            {
                using (var c = new SqliteConnection("Filename=" + sqLiteDataBasePath))
                {
                    c.Open();

                    SqliteCommand cUpdBtDevice = new SqliteCommand();
                    cUpdBtDevice.Connection = c;
                    cUpdBtDevice.CommandText = "UPDATE " + btDevicesTableName + " SET LastPaired= @LastPaired WHERE Address= @Address";
                    cUpdBtDevice.Parameters.AddWithValue("@LastPaired", _oldPairDevice.LastPaired);
                    cUpdBtDevice.Parameters.AddWithValue("@Address", _oldPairDevice.Address ?? string.Empty);
                    cUpdBtDevice.ExecuteReader();
                    c.Close();
                    return true;
                }
            }
            catch (Exception) { return false; }


        }

        /// <summary>
        /// Sets Password on every row with the same Address. The number is placed in the SQL text
        /// inside quotes, as text such as '1234'. The column was declared uint and so has INTEGER
        /// affinity: SQLite stores that text as the integer 1234, which GetBtDevicesList reads with
        /// GetFieldValue&lt;uint&gt;.
        /// </summary>
        public bool UpdateBluetoothDevicePassword(BluetoothDevice _oldPairDevice)
        {
            string sqLiteDataBasePath = CommResources.DataFolder + CommResources.CyvaLioDataBaseName;
            string btDevicesTableName = CommResources.BluetoothDevicesTableName;
            try
            {
                using (var c = new SqliteConnection("Filename=" + sqLiteDataBasePath))
                {
                    c.Open();

                    SqliteCommand cUpdBtDevice = new SqliteCommand();
                    cUpdBtDevice.Connection = c;
                    cUpdBtDevice.CommandText = "UPDATE " + btDevicesTableName + " SET Password= '" + _oldPairDevice.Password.ToString() + "' WHERE Address= @Address";
                    cUpdBtDevice.Parameters.AddWithValue("@Address", _oldPairDevice.Address ?? string.Empty);
                    cUpdBtDevice.ExecuteReader();
                    c.Close();
                    return true;
                }
            }
            catch (Exception) { return false; }


        }

        /// <summary>
        /// Deletes all rows with the device's Address, compared exactly. It returns true after the
        /// connection is disposed, even when nothing matched. On failure it shows the exception
        /// message before returning false.
        /// </summary>
        public bool RemoveBluetoothDevice(BluetoothDevice _btDeviceToRemove)
        {
            string sqLiteDataBasePath = CommResources.DataFolder + CommResources.CyvaLioDataBaseName;
            string btDevicesTableName = CommResources.BluetoothDevicesTableName;
            try
            {
                using (var c = new SqliteConnection("Filename=" + sqLiteDataBasePath))
                {
                    c.Open();

                    SqliteCommand cDelBtDevice = new SqliteCommand();
                    cDelBtDevice.Connection = c;
                    cDelBtDevice.CommandText = "DELETE FROM " + btDevicesTableName + " WHERE Address= @Address";
                    cDelBtDevice.Parameters.AddWithValue("@Address", _btDeviceToRemove.Address ?? string.Empty);
                    cDelBtDevice.ExecuteReader();

                    c.Close();
                }

                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Static reader: every stored device when _address is null, otherwise the rows whose
        /// Address matches by LIKE. Device text is parsed case-insensitively into DeviceTypes. Text
        /// that names no member throws out of the method, as do other read errors.
        /// </summary>
        public static List<BluetoothDevice> GetBtDevicesList(string _address)
        {
            string sqLiteDataBasePath = CommonResources.Instance.DataFolder + CommonResources.Instance.CyvaLioDataBaseName;
            string btDevicesTableName = CommonResources.Instance.BluetoothDevicesTableName;
            List<BluetoothDevice> newList = new List<BluetoothDevice>();

            using (var c = new SqliteConnection("Filename=" + sqLiteDataBasePath))
            {
                c.Open();
                SqliteCommand cdBtDevices;
                if (_address != null)
                {
                    cdBtDevices = new SqliteCommand("SELECT * from " + btDevicesTableName + " WHERE Address LIKE @Address", c);
                    cdBtDevices.Parameters.AddWithValue("@Address", _address);
                }
                else
                {
                    cdBtDevices = new SqliteCommand("SELECT * from " + btDevicesTableName, c);
                }


                SqliteDataReader reader = cdBtDevices.ExecuteReader();

                int i = 0;
                while (reader.Read())
                {
                    newList.Add(new BluetoothDevice());
                    newList[i].Name = reader.GetFieldValue<string>("Name");
                    newList[i].Address = reader.GetFieldValue<string>("Address");
                    newList[i].AddressVis = reader.GetFieldValue<string>("AddressVis");
                    newList[i].RSSI = reader.GetFieldValue<string>("RSSI");
                    newList[i].LastPaired = reader.GetFieldValue<bool>("LastPaired");
                    newList[i].Password = reader.GetFieldValue<uint>("Password");
                    string device_string = reader.GetFieldValue<string>("Device");
                    BluetoothDevice.DeviceTypes device = (BluetoothDevice.DeviceTypes)Enum.Parse(typeof(BluetoothDevice.DeviceTypes), device_string, true);
                    newList[i].Device = device;

                    i++;
                }
                c.Close();
            }

            return newList;
        }

        /// <summary>
        /// An instance method that still reads CommonResources.Instance directly. It answers
        /// whether any row's Address matches by LIKE, loading the matches into a DataTable to count
        /// them. A null address becomes '' and matches only an empty stored address.
        /// </summary>
        public bool GetBtDevicePresence(BluetoothDevice _btDevice)
        {
            string sqLiteDataBasePath = CommonResources.Instance.DataFolder + CommonResources.Instance.CyvaLioDataBaseName;
            string btDevicesTableName = CommonResources.Instance.BluetoothDevicesTableName;

            using (var c = new SqliteConnection("Filename=" + sqLiteDataBasePath))
            {
                c.Open();
                SqliteCommand cdBtDevices = new SqliteCommand("SELECT * from " + btDevicesTableName + " WHERE Address LIKE @Address", c);
                cdBtDevices.Parameters.AddWithValue("@Address", _btDevice.Address ?? string.Empty);

                SqliteDataReader reader = cdBtDevices.ExecuteReader();
                DataTable dt = new DataTable();
                dt.Load(reader);
                c.Close();

                if (dt.Rows.Count > 0)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Static; appends one firmware update record, passing every field as the record holds it.
        /// There is no uniqueness rule, so each update creates a new row. Any exception gives
        /// false.
        /// </summary>
        public static bool AddUpdateRegister(CommonResources.UpdateRegister _updateRegister)
        {
            string sqLiteDataBasePath = CommonResources.Instance.DataFolder + CommonResources.Instance.CyvaLioDataBaseName;
            string updateRegisterTableName = CommonResources.Instance.UpdateTableName;

            try
            {
                using (var c = new SqliteConnection("Filename=" + sqLiteDataBasePath))
                {
                    c.Open();

                    SqliteCommand cdUpdReg = new SqliteCommand
                    {
                        Connection = c,
                        CommandText = "INSERT INTO " + updateRegisterTableName +
                        " VALUES (NULL, @Update_Time, @DeviceType, @ConverterID,@SensorID,@Old_FW,@New_FW,@New_FW_CRC32, @PowerMode, @Upload_Time );"
                    };

                    cdUpdReg.Parameters.AddWithValue("@Update_Time", _updateRegister.Update_Time);
                    cdUpdReg.Parameters.AddWithValue("@DeviceType", _updateRegister.DeviceType);
                    cdUpdReg.Parameters.AddWithValue("@ConverterID", _updateRegister.ConverterID);
                    cdUpdReg.Parameters.AddWithValue("@SensorID", _updateRegister.SensorID);
                    cdUpdReg.Parameters.AddWithValue("@Old_FW", _updateRegister.Old_FW);
                    cdUpdReg.Parameters.AddWithValue("@New_FW", _updateRegister.New_FW);
                    cdUpdReg.Parameters.AddWithValue("@New_FW_CRC32", _updateRegister.New_FW_CRC32);
                    cdUpdReg.Parameters.AddWithValue("@PowerMode", _updateRegister.PowerMode);
                    cdUpdReg.Parameters.AddWithValue("@Upload_Time", _updateRegister.Upload_Time);
                    cdUpdReg.ExecuteReader();

                    c.Close();

                    return true;
                }
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// Static reader that returns every update record, without a filter, in SQLite's order. As
        /// in GetLogsDevicesList, only the reading is guarded: a conversion failure stops the loop
        /// quietly and returns what was read, while a failure to open the file propagates.
        /// </summary>
        public static List<CommonResources.UpdateRegister> GetUpdateRegister()
        {
            string sqLiteDataBasePath = CommonResources.Instance.DataFolder + CommonResources.Instance.CyvaLioDataBaseName;
            string updateTableName = CommonResources.Instance.UpdateTableName;
            List<CommonResources.UpdateRegister> newList = new List<CommonResources.UpdateRegister>();

            using (var c = new SqliteConnection("Filename=" + sqLiteDataBasePath))
            {
                c.Open();
                SqliteCommand cdUpdateReg = new SqliteCommand("SELECT * from " + updateTableName, c);

                try
                {
                    SqliteDataReader reader = cdUpdateReg.ExecuteReader();

                    int i = 0;
                    while (reader.Read())
                    {
                        newList.Add(new CommonResources.UpdateRegister());
                        newList[i].Update_Time = reader.GetFieldValue<string>("Update_Time");
                        newList[i].DeviceType = reader.GetFieldValue<string>("DeviceType");
                        newList[i].ConverterID = reader.GetFieldValue<string>("ConverterID");
                        newList[i].SensorID = reader.GetFieldValue<string>("SensorID");
                        newList[i].Old_FW = reader.GetFieldValue<string>("Old_FW");
                        newList[i].New_FW = reader.GetFieldValue<string>("New_FW");
                        newList[i].New_FW_CRC32 = reader.GetFieldValue<string>("New_FW_CRC32");
                        newList[i].PowerMode = reader.GetFieldValue<string>("PowerMode");
                        newList[i].Upload_Time = reader.GetFieldValue<string>("Upload_Time");

                        i++;
                    }
                }
                catch { }

                c.Close();
            }
            return newList;
        }

        /// <summary>
        /// Sets Upload_Time on every record for the converter and sensor pair, compared exactly,
        /// not only on the latest one. Null values become empty strings. True means the statement
        /// ran.
        /// </summary>
        public static bool UpdateRegisterUploadTime(CommonResources.UpdateRegister _updateRegister)
        {
            string sqLiteDataBasePath = CommonResources.Instance.DataFolder + CommonResources.Instance.CyvaLioDataBaseName;
            string updateRegisterTableName = CommonResources.Instance.UpdateTableName;

            try
            {
                using (var c = new SqliteConnection("Filename=" + sqLiteDataBasePath))
                {
                    c.Open();

                    SqliteCommand cUpdUploadTime = new SqliteCommand();
                    cUpdUploadTime.Connection = c;
                    cUpdUploadTime.CommandText = "UPDATE " + updateRegisterTableName + " SET Upload_Time= @Upload_Time WHERE ConverterID= @ConverterID AND SensorID= @SensorID";
                    cUpdUploadTime.Parameters.AddWithValue("@Upload_Time", _updateRegister.Upload_Time ?? string.Empty);
                    cUpdUploadTime.Parameters.AddWithValue("@ConverterID", _updateRegister.ConverterID ?? string.Empty);
                    cUpdUploadTime.Parameters.AddWithValue("@SensorID", _updateRegister.SensorID ?? string.Empty);
                    cUpdUploadTime.ExecuteReader();
                    c.Close();


                    return true;
                }
            }
            catch (Exception) { return false; }


        }


        /// <summary>
        /// Stores one modem event. INSERT OR IGNORE with UNIQUE(SensorID, EventIndex) skips an
        /// event whose Id is already stored for that sensor, and the method still returns true. The
        /// event's Id goes into EventIndex, and Source is stored as its enum name.
        /// </summary>
        public bool AddGsmEvent(string _converterID, string _sensorID, GsmEventsLine _newEvent)
        {
            string sqLiteDataBasePath = CommResources.DataFolder + CommResources.CyvaLioDataBaseName;
            string gsmeventsTableName = CommResources.GsmEventsTableName;

            try
            {
                using (var c = new SqliteConnection("Filename=" + sqLiteDataBasePath))
                {
                    c.Open();

                    SqliteCommand cdGsmEvents = new SqliteCommand
                    {
                        Connection = c,

                        CommandText = "INSERT OR IGNORE INTO " + gsmeventsTableName +
                        " VALUES (NULL, @ConverterID, @SensorID,@EventIndex, @Timestamp, @VBatt, @Source, @Message );"
                    };

                    cdGsmEvents.Parameters.AddWithValue("@ConverterID", _converterID);
                    cdGsmEvents.Parameters.AddWithValue("@SensorID", _sensorID);
                    cdGsmEvents.Parameters.AddWithValue("@EventIndex", _newEvent.Id);
                    cdGsmEvents.Parameters.AddWithValue("@Timestamp", _newEvent.Timestamp.ToString(CultureInfo.InvariantCulture));
                    cdGsmEvents.Parameters.AddWithValue("@VBatt", _newEvent.VBatt);
                    cdGsmEvents.Parameters.AddWithValue("@Source", _newEvent.Source.ToString());
                    cdGsmEvents.Parameters.AddWithValue("@Message", _newEvent.Message);
                    cdGsmEvents.ExecuteReader();

                    c.Close();

                    return true;
                }
            }
            catch { return false; }
        }

        /// <summary>
        /// Deletes all modem events whose ConverterID equals the argument exactly, with null turned
        /// into ''. Failures are shown in a message box and give false.
        /// </summary>
        public bool RemoveGsmEvents(string _converterID)
        {
            string sqLiteDataBasePath = CommResources.DataFolder + CommResources.CyvaLioDataBaseName;
            string gsmEventsTableName = CommResources.GsmEventsTableName;

            try
            {
                using (var c = new SqliteConnection("Filename=" + sqLiteDataBasePath))
                {
                    c.Open();

                    SqliteCommand cDelData = new SqliteCommand();
                    cDelData.Connection = c;

                    cDelData.CommandText = "DELETE FROM " + gsmEventsTableName + " WHERE ConverterID= @ConverterID;";
                    cDelData.Parameters.AddWithValue("@ConverterID", _converterID ?? string.Empty);

                    cDelData.ExecuteReader();
                    c.Close();

                    return true;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                return false;
            }
        }


        /// <summary>
        /// Reads the modem events for converters matching by LIKE, or all of them when the argument
        /// is null. Source text goes through StringToGsmEventsType. Exceptions are not caught.
        /// </summary>
        public List<GsmEventsLine> GetGsmEventList(string _converterID)
        {
            string sqLiteDataBasePath = CommResources.DataFolder + CommResources.CyvaLioDataBaseName;
            string gsmeventsTableName = CommResources.GsmEventsTableName;

            List<GsmEventsLine> newList = new List<GsmEventsLine>();

            using (var c = new SqliteConnection("Filename=" + sqLiteDataBasePath))
            {
                c.Open();
                SqliteCommand cdEvents;
                if (_converterID != null)
                {
                    cdEvents = new SqliteCommand("SELECT * from " + gsmeventsTableName + " WHERE ConverterID LIKE @ConverterID", c);
                    cdEvents.Parameters.AddWithValue("@ConverterID", _converterID);
                }
                else
                {
                    cdEvents = new SqliteCommand("SELECT * from " + gsmeventsTableName, c);
                }

                SqliteDataReader reader = cdEvents.ExecuteReader();

                int i = 0;
                while (reader.Read())
                {
                    newList.Add(new GsmEventsLine());
                    // EventIndex was declared ushort, which gets NUMERIC affinity, and is read as
                    // UInt16 to match the event's Id.
                    newList[i].Id = reader.GetFieldValue<UInt16>("EventIndex");
                    string timestamp = reader.GetFieldValue<string>("Timestamp");
                    newList[i].Timestamp = DateTime.Parse(timestamp, CultureInfo.InvariantCulture);
                    newList[i].VBatt = reader.GetFieldValue<float>("VBatt");

                    string eventsource = reader.GetFieldValue<string>("Source");
                    newList[i].Source = StringToGsmEventsType(eventsource);

                    newList[i].Message = reader.GetFieldValue<string>("Message");

                    i++;
                }
                c.Close();
            }
            return newList;
        }

        /// <summary>
        /// Checks whether any modem event has the same timestamp text, across all converters and
        /// sensors; converter, sensor and index are not compared. The timestamp uses the same
        /// invariant format AddGsmEvent stores, with whole seconds only, so two events within one
        /// second count as the same. The text goes into the SQL in quotes. It holds only digits,
        /// slashes, spaces and colons, none of which LIKE treats as wildcards.
        /// </summary>
        public bool GsmEventPresence(GsmEventsLine _eventLine)
        {
            string sqLiteDataBasePath = CommonResources.Instance.DataFolder + CommonResources.Instance.CyvaLioDataBaseName;
            string gsmeventsTableName = CommResources.GsmEventsTableName;
            string eventTimestamp = _eventLine.Timestamp.ToString(CultureInfo.InvariantCulture);

            using (var c = new SqliteConnection("Filename=" + sqLiteDataBasePath))
            {
                c.Open();
                SqliteCommand cdEvents = new SqliteCommand("SELECT * from " + gsmeventsTableName + " WHERE Timestamp LIKE '" + eventTimestamp + "'", c);

                SqliteDataReader reader = cdEvents.ExecuteReader();
                DataTable dt = new DataTable();
                dt.Load(reader);
                c.Close();

                if (dt.Rows.Count > 0)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Tries an exact member name first, then returns the first member name, in the order
        /// listed, that the text contains. Anything else, including empty text, falls back to IMEI.
        /// </summary>
        private GsmEventsSources StringToGsmEventsType(string _eventSource)
        {
            if (Enum.TryParse(_eventSource, out GsmEventsSources stored)) return stored;
            if (_eventSource.Contains(GsmEventsSources.IMEI.ToString()))
            {
                return GsmEventsSources.IMEI;
            }

            if (_eventSource.Contains(GsmEventsSources.SignalQuality.ToString()))
            {
                return GsmEventsSources.SignalQuality;
            }

            if (_eventSource.Contains(GsmEventsSources.RegistrationStatus.ToString()))
            {
                return GsmEventsSources.RegistrationStatus;
            }

            if (_eventSource.Contains(GsmEventsSources.NetworkOperator.ToString()))
            {
                return GsmEventsSources.NetworkOperator;
            }

            if (_eventSource.Contains(GsmEventsSources.ATresponse.ToString()))
            {
                return GsmEventsSources.ATresponse;
            }

            if (_eventSource.Contains(GsmEventsSources.DataTransition.ToString()))
            {
                return GsmEventsSources.DataTransition;
            }

            if (_eventSource.Contains(GsmEventsSources.SIMstatus.ToString()))
            {
                return GsmEventsSources.SIMstatus;
            }

            if (_eventSource.Contains(GsmEventsSources.SocketBound.ToString()))
            {
                return GsmEventsSources.SocketBound;
            }

            if (_eventSource.Contains(GsmEventsSources.VoltageSense.ToString()))
            {
                return GsmEventsSources.VoltageSense;
            }

            return GsmEventsSources.IMEI;
        }


        /// <summary>
        /// Creates the operator table, if missing, in a database file separate from the one
        /// InitializeDatabase uses. It must run before the network methods, and exceptions reach
        /// the caller.
        /// </summary>
        public void InitializeNetworkDatabase()
        {
            string sqLiteDataBasePath = CommResources.DataFolder + CommResources.NetworkDataBaseName;
            string networksTableName = CommResources.NetworksTableName;

            using (var c = new SqliteConnection("Filename=" + sqLiteDataBasePath))
            {
                c.Open();

                // Create table in Database if not exist already
                SqliteCommand cdLogs = new SqliteCommand("CREATE TABLE IF NOT EXISTS " + networksTableName +
                 " (Primary_Key INTEGER PRIMARY KEY, Mcc string, Mnc string,Plmn uint, Region string," +
                  "Country string,ISO string,Operator string,Brand string,Tadig string,Bands string," +
                  "UNIQUE(Plmn) )", c);
                // UNIQUE(Plmn) lets AddNetwork skip a code already present. The Plmn column was
                // declared uint and so has INTEGER affinity: codes are kept as integers and read
                // back with GetFieldValue<uint>.
                cdLogs.ExecuteReader();

                c.Close();
            }
        }


        /// <summary>
        /// Adds one operator entry. INSERT OR IGNORE keeps the first entry for each Plmn, so
        /// loading the same list twice adds nothing and still returns true. Any exception gives
        /// false.
        /// </summary>
        public bool AddNetwork(NetworksDataInfo _newNetwork)
        {
            string sqLiteDataBasePath = CommResources.DataFolder + CommResources.NetworkDataBaseName;
            string networksTableName = CommResources.NetworksTableName;

            try
            {
                using (var c = new SqliteConnection("Filename=" + sqLiteDataBasePath))
                {
                    c.Open();

                    SqliteCommand cdLogs = new SqliteCommand
                    {
                        Connection = c,

                        CommandText = "INSERT OR IGNORE INTO " + networksTableName +
                    " VALUES (NULL, @Mcc, @Mnc, @Plmn, @Region,@Country, @ISO, @Operator,@Brand,@Tadig, @Bands );"
                    };

                    cdLogs.Parameters.AddWithValue("@Mcc", _newNetwork.Mcc);
                    cdLogs.Parameters.AddWithValue("@Mnc", _newNetwork.Mnc);
                    cdLogs.Parameters.AddWithValue("@Plmn", _newNetwork.Plmn);
                    cdLogs.Parameters.AddWithValue("@Region", _newNetwork.Region);
                    cdLogs.Parameters.AddWithValue("@Country", _newNetwork.Country);
                    cdLogs.Parameters.AddWithValue("@ISO", _newNetwork.ISO);
                    cdLogs.Parameters.AddWithValue("@Operator", _newNetwork.Operator);
                    cdLogs.Parameters.AddWithValue("@Brand", _newNetwork.Brand);
                    cdLogs.Parameters.AddWithValue("@Tadig", _newNetwork.Tadig);
                    cdLogs.Parameters.AddWithValue("@Bands", _newNetwork.Bands);
                    cdLogs.ExecuteReader();

                    c.Close();

                    return true;
                }
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Returns every operator entry, without a filter, in SQLite's order. Exceptions are not
        /// caught.
        /// </summary>
        public List<NetworksDataInfo> GetNetworkList()
        {
            string sqLiteDataBasePath = CommResources.DataFolder + CommResources.NetworkDataBaseName;
            string networksTableName = CommResources.NetworksTableName;
            List<NetworksDataInfo> newList = new List<NetworksDataInfo>();

            using (var c = new SqliteConnection("Filename=" + sqLiteDataBasePath))
            {
                c.Open();

                SqliteCommand cdLogs = new SqliteCommand("SELECT * from " + networksTableName, c);

                SqliteDataReader reader = cdLogs.ExecuteReader();

                int i = 0;
                while (reader.Read())
                {
                    newList.Add(new NetworksDataInfo());
                    newList[i].Mcc = reader.GetFieldValue<string>("Mcc");
                    newList[i].Mnc = reader.GetFieldValue<string>("Mnc");
                    newList[i].Plmn = reader.GetFieldValue<uint>("Plmn");
                    newList[i].Region = reader.GetFieldValue<string>("Region");
                    newList[i].Country = reader.GetFieldValue<string>("Country");
                    newList[i].ISO = reader.GetFieldValue<string>("ISO");
                    newList[i].Operator = reader.GetFieldValue<string>("Operator");
                    newList[i].Brand = reader.GetFieldValue<string>("Brand");
                    newList[i].Tadig = reader.GetFieldValue<string>("Tadig");
                    newList[i].Bands = reader.GetFieldValue<string>("Bands");

                    i++;
                }
                c.Close();
            }

            return newList;
        }

        /// <summary>
        /// Looks up entries whose Plmn matches the decimal text of _plmn and returns the Operator
        /// of the first one, or the text "Unknown" when none match. The code is written into the
        /// SQL as digits. LIKE compares the stored integer through its text form, so 12345 finds
        /// the row stored as 12345. Because Plmn is unique, at most one row matches.
        /// </summary>
        public string GetOperatorFromPlmn(UInt32 _plmn)
        {
            string sqLiteDataBasePath = CommResources.DataFolder + CommResources.NetworkDataBaseName;
            string networksTableName = CommResources.NetworksTableName;
            List<NetworksDataInfo> newList = new List<NetworksDataInfo>();

            using (var c = new SqliteConnection("Filename=" + sqLiteDataBasePath))
            {
                c.Open();

                SqliteCommand cdLogs = new SqliteCommand("SELECT * from " + networksTableName + " WHERE Plmn LIKE '" + _plmn.ToString() + "'", c);

                SqliteDataReader reader = cdLogs.ExecuteReader();

                int i = 0;
                while (reader.Read())
                {
                    newList.Add(new NetworksDataInfo());
                    newList[i].Mcc = reader.GetFieldValue<string>("Mcc");
                    newList[i].Mnc = reader.GetFieldValue<string>("Mnc");
                    newList[i].Plmn = reader.GetFieldValue<uint>("Plmn");
                    newList[i].Region = reader.GetFieldValue<string>("Region");
                    newList[i].Country = reader.GetFieldValue<string>("Country");
                    newList[i].ISO = reader.GetFieldValue<string>("ISO");
                    newList[i].Operator = reader.GetFieldValue<string>("Operator");
                    newList[i].Brand = reader.GetFieldValue<string>("Brand");
                    newList[i].Tadig = reader.GetFieldValue<string>("Tadig");
                    newList[i].Bands = reader.GetFieldValue<string>("Bands");

                    i++;
                }
                c.Close();
            }
            if (newList.Count >= 1)
            {
                return newList[0].Operator;
            }
            else
            {
                return "Unknown";
            }
        }

        /// <summary>
        /// Same lookup as GetOperatorFromPlmn, but it returns the Brand of the first match, or
        /// "Unknown" when none is found.
        /// </summary>
        public string GetBrandFromPlmn(UInt32 _plmn)
        {
            string sqLiteDataBasePath = CommResources.DataFolder + CommResources.NetworkDataBaseName;
            string networksTableName = CommResources.NetworksTableName;
            List<NetworksDataInfo> newList = new List<NetworksDataInfo>();

            using (var c = new SqliteConnection("Filename=" + sqLiteDataBasePath))
            {
                c.Open();

                SqliteCommand cdLogs = new SqliteCommand("SELECT * from " + networksTableName + " WHERE Plmn LIKE '" + _plmn.ToString() + "'", c);

                SqliteDataReader reader = cdLogs.ExecuteReader();

                int i = 0;
                while (reader.Read())
                {
                    newList.Add(new NetworksDataInfo());
                    newList[i].Mcc = reader.GetFieldValue<string>("Mcc");
                    newList[i].Mnc = reader.GetFieldValue<string>("Mnc");
                    newList[i].Plmn = reader.GetFieldValue<uint>("Plmn");
                    newList[i].Region = reader.GetFieldValue<string>("Region");
                    newList[i].Country = reader.GetFieldValue<string>("Country");
                    newList[i].ISO = reader.GetFieldValue<string>("ISO");
                    newList[i].Operator = reader.GetFieldValue<string>("Operator");
                    newList[i].Brand = reader.GetFieldValue<string>("Brand");
                    newList[i].Tadig = reader.GetFieldValue<string>("Tadig");
                    newList[i].Bands = reader.GetFieldValue<string>("Bands");

                    i++;
                }
                c.Close();
            }
            if (newList.Count >= 1)
            {
                return newList[0].Brand;
            }
            else
            {
                return "Unknown";
            }
        }

    }
}
