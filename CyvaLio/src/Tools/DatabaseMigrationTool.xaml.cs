/*
 * Migrates exported data-log CSV files, backup records and paired Bluetooth devices into the
 * SQLite database from a WPF window. On opening, the window scans the logs folder and keeps only
 * CSV files whose header passes the same converter and sensor checks the import uses. It also
 * loads the backup list and the paired-device list from XML files into shared collections on
 * CommonResources. Importing a CSV first parses every data row into memory, then writes the rows
 * one by one, moves the file into a Backup subfolder, drops its register entry and adds the row
 * count to the per-device record. Progress, row counts and elapsed time are published through
 * CommonResources properties, so a batch import resets them once and each file adds to them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using CyvaLio.Utility;
using PelneTia;
using UniversalConnect;
using UniversalConnect.Memory;
using UniversalConnect.Modbus;
using UniversalConnect.StdCommands;
using DataLogLine = UniversalConnect.StdCommands.DataLogLine;

namespace CyvaLio.Tools
{
    /// <summary>
    /// Logica di interazione per DatabaseMigrationTool.xaml
    /// </summary>
    public partial class DatabaseMigrationTool : Window
    {
        #region Variabili
        /// <summary>
        /// Header lines and identifiers of the file being imported; ImportCsvDataLogToDatabase
        /// overwrites them for each file and reads them back when it saves rows and updates the
        /// device record.
        /// </summary>
        private string ConverterInfo;
        private string SensorInfo;
        private string FileDateTime;
        private string FileInfo;
        /// <summary>
        /// Timestamp mode for the current file: 0 tries the free-form invariant parse, 1 forces the
        /// day-first format; reset to 0 at the start of each import.
        /// </summary>
        private uint FileVersion;
        /// <summary>
        /// Row count declared in the file's fourth header line, used only as the maximum of the
        /// loading progress bar.
        /// </summary>
        private double LogNumbers;
        private string SensorID;
        private string SensorModel;
        private string ConverterID;
        private string ConverterModel;
        /// <summary>
        /// Register entry of the file being imported; the import removes this exact entry from the
        /// shared register, so callers set it before each import.
        /// </summary>
        private DatalogManager.LogRegisterView OpenRegister;
        private Utility.MessageToolWindow msgTool;
        /// <summary>
        /// Backup entry picked in the backup grid; its FileID is used as a file path.
        /// </summary>
        private CommonResources.BackupFile OpenBackup;
        #endregion
        #region Funzioni utente
        /// <summary>
        /// Extracts an identifier from a header line; lines of 8 characters or fewer come back
        /// unchanged. Without a '[' the text after the first ':' is returned with all spaces
        /// removed, and with no ':' either the whole line loses its spaces. With a '[' the bracket
        /// contents minus their first four characters are returned, e.g. "Sensor [SN: 1234567]"
        /// gives "1234567".
        /// </summary>
        private string GetID(string _info)
        {
            if (_info.Length > 8)
            {
                int P = _info.IndexOf('[');
                if (P == -1)
                {
                    P = _info.IndexOf(':');
                    string sub = _info.Substring(P + 1);
                    return sub.Replace(" ", "");
                }
                else
                {
                    string sub = _info.Substring(P + 1);
                    P = sub.IndexOf(']');
                    sub = sub.Substring(0, P);
                    // A bracket body shorter than four characters throws here; both callers catch
                    // it.
                    sub = sub.Substring(4);
                    return sub;
                }

            }
            return _info;

        }
        /// <summary>
        /// Returns the model text between a ten-character prefix and the identifier bracket: it
        /// drops the first 10 characters and the last one, then cuts before the character preceding
        /// '['. E.g. "Converter:AB608 [SN 123]" becomes "AB608 [SN 123" and then "AB608". Lines of
        /// 8 characters or fewer, or without '[', give an empty string.
        /// </summary>
        private string GetConverterModel(string _info)
        {
            string res = "";
            if (_info.Length > 8)
            {
                int P = _info.IndexOf('[');
                if (P != -1)
                {
                    res = _info.Substring(10, _info.Length - 11);
                    P = res.IndexOf('[');
                    res = res.Substring(0, P - 1);
                }

                return res;
            }

            return res;

        }
        /// <summary>
        /// Same cut as GetConverterModel with a seven-character prefix; the length Length-11 also
        /// drops the last four characters. E.g. "Sensor:AB12 [SN 1234567]" (24 chars) gives
        /// Substring(7, 13) = "AB12 [SN 1234", cut to "AB12".
        /// </summary>
        private string GetSensorModel(string _info)
        {
            string res = "";
            if (_info.Length > 8)
            {
                int P = _info.IndexOf('[');
                if (P != -1)
                {
                    res = _info.Substring(7, _info.Length - 11);
                    P = res.IndexOf('[');
                    res = res.Substring(0, P - 1);
                }

                return res;
            }

            return res;

        }
        /// <summary>
        /// Reads only the header of a CSV file to build a register entry holding sensor ID,
        /// converter ID and declared row count. It returns null when the file is missing,
        /// unreadable or fails any header check, and every exception is swallowed into null. Local
        /// variables shadow the class fields, so scanning files on load does not disturb the fields
        /// an import relies on.
        /// </summary>
        private async Task<DatalogManager.LogRegisterView> GetLogsInfo(string logFileName)
        {
            string ConverterInfo, SensorInfo, FileDateTime, FileInfo, SensorModel, ConverterModel;
            if (File.Exists(logFileName))
            {
                try
                {
                    using (StreamReader reader = new StreamReader(logFileName))
                    {
                        // ReadLineAsync returns null on an empty file; the Length access then
                        // throws and the catch returns null.
                        string TempLine = await reader.ReadLineAsync();
                        // Two header layouts are accepted. In the first, a one-character line
                        // names the delimiter and is followed by converter, sensor, date and info
                        // lines. In the second, the first line is itself the converter line and
                        // ';' is the delimiter. Any other first line returns null.
                        if ((TempLine.Length > 0 && TempLine.Length < 2) || TempLine.Contains("Converter"))//vecchissimo formato  
                        {
                            // The array is sized from the first line, so its length tells the two
                            // layouts apart below: length 1 means a delimiter line.
                            char[] Delimiter = new char[TempLine.Length];

                            // A first line containing '@' is read as ';': TempLine is replaced so
                            // that the one-character read below yields ';'.
                            if (TempLine.Contains('@'))
                            {
                                TempLine = ";";
                                Delimiter[0] = ';';
                            }
                            if (Delimiter.Length == 1)
                            {
                                using (StringReader s = new StringReader(TempLine))
                                {
                                    s.Read(Delimiter, 0, 1);
                                }

                                ConverterInfo = await reader.ReadLineAsync();
                                SensorInfo = await reader.ReadLineAsync();
                                FileDateTime = await reader.ReadLineAsync();
                                FileInfo = await reader.ReadLineAsync();
                            }
                            else
                            {
                                Delimiter[0] = ';';
                                ConverterInfo = TempLine;
                                SensorInfo = await reader.ReadLineAsync();
                                FileDateTime = await reader.ReadLineAsync();
                                FileInfo = await reader.ReadLineAsync();
                            }

                            // Only converter lines containing one of these four markers are
                            // accepted.
                            if (!ConverterInfo.Contains("608") && !ConverterInfo.Contains("406") && !ConverterInfo.Contains("M10")&& !ConverterInfo.Contains("7000"))
                            {
                                return null;
                            }

                            string TempSensorID = GetID(SensorInfo);
                            SensorModel = GetSensorModel(SensorInfo);
                            string TempConverterID = GetID(ConverterInfo);
                            ConverterModel = GetConverterModel(ConverterInfo);
                            // A sensor ID shorter than seven characters rejects the file.
                            if (TempSensorID.Length < 7)
                            {
                                return null;
                            }

                            // The info line's first field must contain "Logs", and its second
                            // field is the declared row count, e.g. "Logs;1200" gives
                            // HighestDownloadedRow 1200. A missing or non-numeric second field
                            // throws and yields null.
                            string[] tempSplit = FileInfo.Split(Delimiter[0]);
                            if (tempSplit[0].Contains("Logs"))
                            {
                                uint Data = Convert.ToUInt32(tempSplit[1]);
                                return new DatalogManager.LogRegisterView() { SensorID = TempSensorID, ConverterID = TempConverterID, HighestDownloadedRow = Data };
                            }
                            return null;
                        }
                        return null;


                    }
                }
                catch (Exception)
                {
                    return null;
                }
            }
            else
            {
                return null;
            }

        }
        /// <summary>
        /// Imports one CSV log file in two phases: all rows are parsed into memory, and only after
        /// the whole file has been read are they written, so a header or read failure writes
        /// nothing. Converters whose line contains "608" go to the MC608 table as MBDataLogLine
        /// rows; every other accepted converter goes to the common table as DataLogLine rows.
        /// Returns false after a message when a header check fails or reading throws, and true once
        /// the rows are saved.
        /// </summary>
        private async Task<bool> ImportCsvDataLogToDatabase(string file, bool _removeRegister)
        {
            List<DataLogLine> ImportLines = new List<DataLogLine>();
            List<UniversalConnect.Modbus.Protocol.MBDataLogLine> MBImportLines = new List<UniversalConnect.Modbus.Protocol.MBDataLogLine>();
            // Imported files are moved here; the folder is created on first use.
            string BackupFolder = CommonResources.Instance.LogsFolder + "\\Backup";
            DateTime StartImportTime = DateTime.Now;
            // Reset so that each file starts with the free-form timestamp parse.
            FileVersion = 0;
            try
            {

                using (StreamReader reader = new StreamReader(file))
                {

                    string l = await reader.ReadLineAsync();
                    // Header parsing matches GetLogsInfo, but it stores into the fields, shows a
                    // message on each rejection and does not require "Logs" in the info line.
                    if ((l.Length > 0 && l.Length < 2) || l.Contains("Converter"))//vecchissimo formato  
                    {
                        char[] Delimiter = new char[l.Length];

                        if (l.Contains('@'))
                        {
                            l = ";";
                            Delimiter[0] = ';';
                        }
                        if (Delimiter.Length == 1)
                        {
                            using (StringReader s = new StringReader(l))
                            {
                                s.Read(Delimiter, 0, 1);
                            }

                            ConverterInfo = await reader.ReadLineAsync();
                            SensorInfo = await reader.ReadLineAsync();
                            FileDateTime = await reader.ReadLineAsync();
                            FileInfo = await reader.ReadLineAsync();
                        }
                        else
                        {
                            Delimiter[0] = ';';
                            ConverterInfo = l;
                            SensorInfo = await reader.ReadLineAsync();
                            FileDateTime = await reader.ReadLineAsync();
                            FileInfo = await reader.ReadLineAsync();
                        }

                        if (!ConverterInfo.Contains("608") && !ConverterInfo.Contains("406") && !ConverterInfo.Contains("M10") && !ConverterInfo.Contains("7000"))
                        {
                            UIElements.Instance.ShowSystemMSG("Errore: Non è presente il modello del convertitore");
                            return false;
                        }

                        SensorID = GetID(SensorInfo);
                        SensorModel = GetSensorModel(SensorInfo);
                        ConverterID = GetID(ConverterInfo);
                        ConverterModel = GetConverterModel(ConverterInfo);
                        if (SensorID.Length < 7)
                        {
                            UIElements.Instance.ShowSystemMSG("Errore: Matricola sensore non valida: " + SensorID);
                            return false;
                        }

                        string[] tempSplit = FileInfo.Split(Delimiter[0]);
                        // The declared count sets only the progress maximum; the saved count comes
                        // from the parsed lists. A non-numeric value throws into the outer catch
                        // and aborts the file.
                        LogNumbers = Convert.ToDouble(tempSplit[1]);
                        CommonResources.Instance.MigrationToolBarMax = LogNumbers;
                        CommonResources.Instance.MigrationToolBarValue = 0;
                        // Progress text reads loaded over declared, e.g. "Loading rows: 0/1200".
                        CommonResources.Instance.MigrationToolMessageTxt = "Loading rows: " + CommonResources.Instance.MigrationToolBarValue.ToString() + "/" + CommonResources.Instance.MigrationToolBarMax.ToString();
                        //scorrimento dell'intestazione
                        await reader.ReadLineAsync();

                        //Scorrimanto fino alla riga di fine stringa
                        while ((l = await reader.ReadLineAsync()) != null)
                        {
                            // Rows are split on the header's delimiter; a row with fewer fields
                            // than its branch reads throws inside the per-row try and is dropped.
                            string[] sector = l.Split(Delimiter[0]);
                            //--caricamento MC608-------------
                            if (ConverterInfo.Contains("608"))
                            {
                                // Any failure in a row, such as a short row or a bad number, drops
                                // that row without a message and leaves the progress value where
                                // it was, so the bar can stop below its maximum.
                                try
                                {
                                    UniversalConnect.Modbus.Protocol.MBDataLogLine templog = new UniversalConnect.Modbus.Protocol.MBDataLogLine();

                                    // FileVersion is reset for each file. Once a timestamp is in
                                    // the day-first "dd/MM/yyyy HH:mm" form, or fails the free-form
                                    // parse, every later row of the file is parsed in that form.
                                    if (DateTime.TryParseExact(sector[0], "dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
                                        FileVersion = 1;
                                    if (FileVersion == 0)
                                    {
                                        try
                                        {
                                            templog.Timestamp = DateTime.Parse(sector[0], CultureInfo.InvariantCulture);
                                        }
                                        catch
                                        {

                                            FileVersion = 1;
                                            
                                        }
                                        

                                    }
                                    // If the free-form parse failed and this exact parse fails
                                    // too, the row is dropped by the row catch.
                                    if (FileVersion == 1)
                                    {
                                        string format = "dd/MM/yyyy HH:mm";
                                        templog.Timestamp = DateTime.ParseExact(sector[0], format, CultureInfo.InvariantCulture);
                                    }
                                    // MC608 columns in order: timestamp, errors, flow, total
                                    // positive, total negative, log type, two auxiliary floats,
                                    // PCB temperature, battery voltage, battery energy (kept as
                                    // text) and row number. Empty fields leave the property at its
                                    // default.
                                    if (sector[1] != "")
                                    {
                                        templog.Errors=sector[1];
                                    }
                                    if (sector[2] != "")
                                    {
                                       templog.Flow = Convert.ToSingle(sector[2], CultureInfo.InvariantCulture);
                                    }
                                    if (sector[3] != "")
                                    {
                                       templog.TotalPositive = Convert.ToSingle(sector[3], CultureInfo.InvariantCulture);
                                    }
                                    if (sector[4] != "")
                                    {
                                       templog.TotalNegative = Convert.ToSingle(sector[4], CultureInfo.InvariantCulture);
                                    }
                                    if (sector[5] != "")
                                    {
                                        templog.LogType = Convert.ToByte(sector[5]);
                                    }
                                    if (sector[6] != "")
                                    {
                                       templog.AuxFloat1 = Convert.ToSingle(sector[6], CultureInfo.InvariantCulture);
                                    }
                                    if (sector[7] != "")
                                    {
                                       templog.AuxFloat2 = Convert.ToSingle(sector[7], CultureInfo.InvariantCulture);
                                    }
                                    if (sector[8] != "")
                                    {
                                       // The last two characters of the temperature field are cut
                                       // before the integer parse, e.g. "35xx" becomes 35; a field
                                       // shorter than two characters throws and drops the row.
                                       templog.PCBtemperature = (float)Convert.ToInt32(sector[8].Remove(sector[8].Length - 2));
                                    }
                                    if (sector[9] != "")
                                    {
                                        templog.BatteryVoltage = Convert.ToSingle(sector[9], CultureInfo.InvariantCulture);
                                    }
                                    if (sector[10] != "")
                                    {
                                        templog.BatteryEnergy = sector[10];
                                    }
                                    if (sector[11] != "")
                                    {
                                        templog.RowNumber= Convert.ToUInt32(sector[11]);
                                    }
                                    MBImportLines.Add(templog);
                                    // The 10 ms pause yields to the UI thread so the progress bar
                                    // redraws. It also sets a floor of about 10 s per 1000 rows
                                    // for loading, and the same again for saving.
                                    await Task.Delay(10);
                                    CommonResources.Instance.MigrationToolBarValue += 1;
                                    CommonResources.Instance.MigrationToolMessageTxt = "Loading rows: " + CommonResources.Instance.MigrationToolBarValue.ToString() + "/" + CommonResources.Instance.MigrationToolBarMax.ToString();
                                }
                                catch (Exception)
                                {
                                }
                            }
                            //--caricamento M10 e MC406-------------
                            else
                            {
                                try
                                {
                                    // Rows carrying the default date are skipped without advancing
                                    // the progress value.
                                    if (!sector[0].Contains("01/01/0001"))
                                    {
                                        DataLogLine templog = new DataLogLine();
                                        // Same timestamp rule as the MC608 branch, sharing the
                                        // per-file FileVersion.
                                        if (DateTime.TryParseExact(sector[0], "dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
                                            FileVersion = 1;
                                        if (FileVersion == 0)
                                        {
                                            try
                                            {
                                                templog.Timestamp = DateTime.Parse(sector[0], CultureInfo.InvariantCulture);
                                            }
                                            catch
                                            {

                                                FileVersion = 1;
                                               
                                            }
                                            
                                            
                                        }
                                        if (FileVersion == 1)
                                        {
                                            string format = "dd/MM/yyyy HH:mm";
                                            templog.Timestamp = DateTime.ParseExact(sector[0], format, CultureInfo.InvariantCulture);
                                        }
                                        // This column layout differs from MC608: 8 is pressure, 9
                                        // PCB temperature, 10 battery voltage, 11 battery energy
                                        // as an integer and 12 row number. Errors and log type
                                        // arrive as text and are mapped to enum values.
                                        if (sector[6] != "")
                                        {                                      
                                            templog.AuxFloat1 = Convert.ToSingle(sector[6], CultureInfo.InvariantCulture);
                                        }
                                        if (sector[7] != "")
                                        {                                           
                                            templog.AuxFloat2 = Convert.ToSingle(sector[7], CultureInfo.InvariantCulture);
                                        }
                                        if (sector[11] != "")
                                        {
                                            templog.BatteryEnergy = Convert.ToInt32(sector[11]);
                                        }
                                        if (sector[10] != "")
                                        {                                            
                                            templog.BatteryVoltage = Convert.ToSingle(sector[10], CultureInfo.InvariantCulture);
                                        }
                                        if (sector[1] != "")
                                        {
                                            templog.Errors = StringToDataLogError(sector[1]);
                                        }
                                        if (sector[2] != "")
                                        {
                                            templog.Flow = Convert.ToSingle(sector[2], CultureInfo.InvariantCulture);
                                        }
                                        if (sector[5] != "")
                                        {
                                            templog.LogType = StringToDataLogType(sector[5]);
                                        }
                                        if (sector[9] != "")
                                        {
                                            templog.PCBtemperature =Convert.ToInt32( sector[9].Remove(sector[9].Length - 2));
                                        }
                                        if (sector[8] != "")
                                        {
                                            templog.Pressure = Convert.ToSingle(sector[8], CultureInfo.InvariantCulture);
                                        }
                                        // Row number has no empty check, so an empty or missing
                                        // column 12 throws and the row is dropped.
                                        templog.RowNumber = Convert.ToUInt32(sector[12]);
                                        if (sector[4] != "")
                                        {
                                            templog.TotalNegative= Convert.ToSingle(sector[4], CultureInfo.InvariantCulture);
                                        }
                                        if (sector[3] != "")
                                        {
                                            templog.TotalPositive= Convert.ToSingle(sector[3], CultureInfo.InvariantCulture);
                                        }
                                        ImportLines.Add(templog);
                                        await Task.Delay(10);
                                        CommonResources.Instance.MigrationToolBarValue += 1;
                                        CommonResources.Instance.MigrationToolMessageTxt = "Loading rows: " + CommonResources.Instance.MigrationToolBarValue.ToString() + "/" + CommonResources.Instance.MigrationToolBarMax.ToString();
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }

                    }
                    else
                    {
                        UIElements.Instance.ShowSystemMSG("Errore: formato file non supportato");
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                // Failures outside the per-row try, such as opening the file or parsing the
                // header, abort before anything is written, and rows parsed so far are discarded.
                MessageBox.Show(e.Message);
                return false;
            }

            #region caricamento
            // The same "608" test picks the save branch, so rows always go to the table that
            // matches the list they were parsed into.
            if (ConverterInfo.Contains("608"))
            {
                CommonResources.Instance.MigrationToolBarValue = 0;
                CommonResources.Instance.MigrationToolBarMax = MBImportLines.Count;
                CommonResources.Instance.MigrationToolMessageTxt = "Saving rows: " + CommonResources.Instance.MigrationToolBarValue.ToString() + "/" + CommonResources.Instance.MigrationToolBarMax.ToString();
                foreach (UniversalConnect.Modbus.Protocol.MBDataLogLine row in MBImportLines)
                {
                    // Rows are written one call at a time, in file order.
                    SqlDataAccess.AddLogMC608(ConverterID, SensorID, row);
                    await Task.Delay(10);
                    CommonResources.Instance.MigrationToolBarValue += 1;
                    CommonResources.Instance.MigrationToolMessageTxt = "Saving rows: " +CommonResources.Instance.MigrationToolBarValue.ToString() + "/" + CommonResources.Instance.MigrationToolBarMax.ToString();
                }
                CommonResources.Instance.MigrationToolMessageTxt = "Completed";
                // Removal relies on OpenRegister being this file's entry; both callers set it
                // before calling.
                if (_removeRegister)
                {
                    CommonResources.Instance.MigrationTooldataLogRegister.Remove(OpenRegister);
                    if (!Directory.Exists(BackupFolder))
                        Directory.CreateDirectory(BackupFolder);
                    string newFileName = BackupFolder + "\\" + Path.GetFileName(file);
                    // A file with the same name already in the backup folder is replaced.
                    File.Move(file, newFileName, true);
                }
                // Adds the number of parsed rows to the session counter.
                CommonResources.Instance.MigrationToolBarDatabaseNewRows += MBImportLines.Count;
                // The per-device record keeps a running row total. A new device is created with
                // this file's count, the table name and the current time; an existing one has its
                // NumRow raised, e.g. 500 stored plus 120 imported gives 620.
                var Register = SqlDataAccess.GetLogsDevicesList(ConverterID, SensorID);
                if (Register.Count == 0)
                {
                    SqlDataAccess.AddLogsDevice(ConverterID, ConverterModel, SensorID, SensorModel, "No Tag", (uint)MBImportLines.Count, CommonResources.Instance.DataLogsTableMC608Name, DateTime.Now.ToString("dd/MM/yyyy HH:mm"));
                }
                else
                {
                    uint value = Register[0].NumRow + (uint)MBImportLines.Count;
                    SqlDataAccess.UpdateRowNumberDevice(ConverterID, SensorID, value);
                }
                DateTime EndImportTime = DateTime.Now;
                // Elapsed time accumulates across files until a caller resets it, and the format
                // shows hours:minutes.seconds, e.g. 1 min 5 s appears as 00:01.05.
                CommonResources.Instance.ElapsedTime += EndImportTime.Subtract(StartImportTime);
                CommonResources.Instance.ElapsedTimeStr = CommonResources.Instance.ElapsedTime.ToString(@"hh\:mm\.ss");
                return true;



            }
            else//mi-406-m10
            {
                // Same save sequence as the MC608 branch, using AddLog and the common log table
                // name.
                CommonResources.Instance.MigrationToolBarValue = 0;
                CommonResources.Instance.MigrationToolBarMax = ImportLines.Count;
                CommonResources.Instance.MigrationToolMessageTxt = "Saving rows: " + CommonResources.Instance.MigrationToolBarValue.ToString() + "/"+CommonResources.Instance.MigrationToolBarMax.ToString();
                foreach (DataLogLine row in ImportLines)
                {
                    SqlDataAccess.AddLog(ConverterID, SensorID, row);
                    await Task.Delay(10);
                    CommonResources.Instance.MigrationToolBarValue += 1;
                    CommonResources.Instance.MigrationToolMessageTxt = "Saving rows: " + CommonResources.Instance.MigrationToolBarValue.ToString() + "/" + CommonResources.Instance.MigrationToolBarMax.ToString();
                }
                CommonResources.Instance.MigrationToolMessageTxt = "Completed";
                if (_removeRegister)
                {
                    CommonResources.Instance.MigrationTooldataLogRegister.Remove(OpenRegister);
                    if (!Directory.Exists(BackupFolder))
                        Directory.CreateDirectory(BackupFolder);
                    string newFileName = BackupFolder + "\\" + Path.GetFileName(file);
                    File.Move(file, newFileName, true);
                }
                CommonResources.Instance.MigrationToolBarDatabaseNewRows += ImportLines.Count;
                var Register = SqlDataAccess.GetLogsDevicesList(ConverterID, SensorID);
                if (Register.Count == 0)
                {
                    SqlDataAccess.AddLogsDevice(ConverterID, ConverterModel, SensorID, SensorModel, "No Tag", (uint)ImportLines.Count, CommonResources.Instance.DataLogsTableName, DateTime.Now.ToString("dd/MM/yyyy HH:mm"));                        
                }
                else
                {
                    uint value = Register[0].NumRow + (uint)ImportLines.Count;
                    SqlDataAccess.UpdateRowNumberDevice(ConverterID, SensorID, value);
                }
                DateTime EndImportTime = DateTime.Now;
                CommonResources.Instance.ElapsedTime += EndImportTime.Subtract(StartImportTime);
                CommonResources.Instance.ElapsedTimeStr =CommonResources.Instance.ElapsedTime.ToString(@"hh\:mm\.ss");
                return true;
            }
            #endregion

        }
        /// <summary>
        /// Builds an error flag value from text whose items are separated by "--". Each item is
        /// tested against every DataLogError member name by substring match, and the matching
        /// values are added up. E.g. "ErrFill--ErrLowBatt" gives ErrFill + ErrLowBatt; an item with
        /// no recognised name adds nothing, so empty text yields 0.
        /// </summary>
        private DataLogLine.DataLogError StringToDataLogError(string _errors)
        {
            string[] col = _errors.Split("--");
            byte res = 0;
            foreach (string s in col)
            {
                if (s.Contains(nameof(DataLogLine.DataLogError.ErrFill)))
                {
                    res += (byte)DataLogLine.DataLogError.ErrFill;
                }
                if (s.Contains(nameof(DataLogLine.DataLogError.ErrEmpty)))
                {
                    res += (byte)DataLogLine.DataLogError.ErrEmpty;
                }
                if (s.Contains(nameof(DataLogLine.DataLogError.ErrFwdOverLoad)))
                {
                    res += (byte)DataLogLine.DataLogError.ErrFwdOverLoad;
                }
                if (s.Contains(nameof(DataLogLine.DataLogError.ErrRevOverLoad)))
                {
                    res += (byte)DataLogLine.DataLogError.ErrRevOverLoad;
                }
                if (s.Contains(nameof(DataLogLine.DataLogError.ErrADC)))
                {
                    res += (byte)DataLogLine.DataLogError.ErrADC;
                }
                if (s.Contains(nameof(DataLogLine.DataLogError.ErrSDCard)))
                {
                    res += (byte)DataLogLine.DataLogError.ErrSDCard;
                }
                if (s.Contains(nameof(DataLogLine.DataLogError.ErrLowBatt)))
                {
                    res += (byte)DataLogLine.DataLogError.ErrLowBatt;
                }
                if (s.Contains(nameof(DataLogLine.DataLogError.ErrBattAlmostEmpty)))
                {
                    res += (byte)DataLogLine.DataLogError.ErrBattAlmostEmpty;
                }
                if (s.Contains(nameof(DataLogLine.DataLogError.ErrChipTemperatureOver)))
                {
                    res += (byte)DataLogLine.DataLogError.ErrChipTemperatureOver;
                }
                if (s.Contains(nameof(DataLogLine.DataLogError.ErrUnknown)))
                {
                    res += (byte)DataLogLine.DataLogError.ErrUnknown;
                }
            }
            // Values are summed in a byte, so the member values used here must fit in one byte.
            return (DataLogLine.DataLogError)res;

        }
        /// <summary>
        /// Maps log-type text to a DataLogType by substring tests in a fixed order, and later
        /// matches override earlier ones. The order matters because "Hour" is contained in "Hour6"
        /// and "Hour24": for "Hour24" the Hour test matches first and the Hour24 test then replaces
        /// it. Text that matches none of the names returns the enum value 0.
        /// </summary>
        private DataLogLine.DataLogType StringToDataLogType(string _datalogtype)
        {
            DataLogLine.DataLogType type = 0;
            if (_datalogtype.Contains(DataLogLine.DataLogType.Min10.ToString()))
            {
                type = DataLogLine.DataLogType.Min10;
            }
            if (_datalogtype.Contains(DataLogLine.DataLogType.Internal.ToString()))
            {
                type = DataLogLine.DataLogType.Internal;
            }
            if (_datalogtype.Contains(DataLogLine.DataLogType.Error.ToString()))
            {
                type = DataLogLine.DataLogType.Error;
            }
            if (_datalogtype.Contains(DataLogLine.DataLogType.Hour.ToString()))
            {
                type = DataLogLine.DataLogType.Hour;
            }
            if (_datalogtype.Contains(DataLogLine.DataLogType.Hour6.ToString()))
            {
                type = DataLogLine.DataLogType.Hour6;
            }
            if (_datalogtype.Contains(DataLogLine.DataLogType.Hour24.ToString()))
            {
                type = DataLogLine.DataLogType.Hour24;
            }

            return type;
        }
        #endregion
        #region Costruttore
        /// <summary>
        /// Sets the initial UI state, resets the shared elapsed-time display and fills the three
        /// source lists before assigning the view model.
        /// </summary>
        public DatabaseMigrationTool()
        {
           
            InitializeComponent();
            // Batch progress controls stay hidden until an import-all run, and both single-item
            // save buttons wait for a grid selection.
            AllBar.Visibility = Visibility.Collapsed;
            AllBarMessage.Visibility = Visibility.Collapsed;
            SaveToDBbtn.IsEnabled = false;
            SaveToBUbtn.IsEnabled = false;
            CommonResources.Instance.ElapsedTime = new TimeSpan();
            CommonResources.Instance.ElapsedTimeStr = "--:--.--";
            // LoadLogsFiles is async void and is not awaited, so the constructor continues while
            // files are scanned and the register fills in as each header is read.
            LoadLogsFiles();
            LoadBackupFilesLis();
            LoadBluetoothDevicesList();
            this.DataContext = new DatabaseMigrationToolViewModel();
        }
        /// <summary>
        /// Replaces the shared backup register with the list deserialized from the backup-list XML
        /// in the settings folder. A missing file returns without touching the register. A
        /// deserialization error closes the reader and shows a message, also leaving the register
        /// as it was.
        /// </summary>
        public  void LoadBackupFilesLis()
        {
            List<CommonResources.BackupFile> TempList = new List<CommonResources.BackupFile>();

            XmlSerializer reader = new XmlSerializer(typeof(List<CommonResources.BackupFile>));

            try
            {
                // The path is built by plain concatenation, so any separator must already be part
                // of one of the two strings.
                string FilePath = CommResources.SettingsFolder + CommonResources.Instance.BackupListFile;
                if (!File.Exists(FilePath))
                {
                    return;
                }
                TextReader file = new StreamReader(FilePath);
                try
                {
                    TempList = (List<CommonResources.BackupFile>)reader.Deserialize(file);
                    CommResources.MigrationToolBackupRegister.Clear();
                    CommResources.MigrationToolBackupRegister.AddRange(TempList);
                    file.Close();
                }
                catch (Exception ex)
                {
                    file.Close();
                    MessageBox.Show(CommonResources.Instance.SettingsFolder + " :\r\n" + ex.Message, "System Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(CommonResources.Instance.SettingsFolder + " :\r\n" + ex.Message, "System Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }
        /// <summary>
        /// Clears the shared log register, then adds one entry for each *.csv file in the logs
        /// folder whose header passes GetLogsInfo, recording the file's full path and name. Files
        /// that fail the checks are left out without a message.
        /// </summary>
        private async void LoadLogsFiles()
        {
            DirectoryInfo d = new DirectoryInfo(CommResources.LogsFolder);
            // Only the top level of the folder is searched, so files already moved into the Backup
            // subfolder are not listed again.
            FileInfo[] Files = d.GetFiles("*.csv");

            CommResources.MigrationTooldataLogRegister.Clear();
            foreach (FileInfo file in Files)
            {

                DatalogManager.LogRegisterView tempRegister = new DatalogManager.LogRegisterView();
                tempRegister = await GetLogsInfo(file.FullName);
                if (tempRegister != null)
                {
                    tempRegister.LogFilePath = file.FullName;
                    tempRegister.LogFileName = file.Name;

                    CommResources.MigrationTooldataLogRegister.Add(tempRegister);

                }

            }

        }
        /// <summary>
        /// Same load pattern as LoadBackupFilesLis, for the paired Bluetooth device list;
        /// MigrationToolBluetoothList is replaced only on success.
        /// </summary>
        public  void LoadBluetoothDevicesList()
        {
            List<BluetoothDevice> TempList = new List<BluetoothDevice>();

            XmlSerializer reader = new XmlSerializer(typeof(List<BluetoothDevice>));

            try
            {
                // Local application data is joined to two configured strings without separators,
                // so those strings must carry their own.
                string FilePath= Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + CommResources.DataSolutionPath+ CommResources.PairedDevicesFileName;
                
                if (!File.Exists(FilePath))
                {
                    return;
                }
                TextReader file = new StreamReader(FilePath);
                try
                {
                    TempList = (List<BluetoothDevice>)reader.Deserialize(file);
                    CommResources.MigrationToolBluetoothList.Clear();
                    CommResources.MigrationToolBluetoothList.AddRange(TempList);
                    file.Close();
                }
                catch (Exception ex)
                {
                    file.Close();
                    MessageBox.Show( ex.Message, "System Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(CommonResources.Instance.SettingsFolder + " :\r\n" + ex.Message, "System Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }
        #endregion
        #region Proprietà
        /// <summary>
        /// Shortcuts to application-wide singleton instances; CommResources and SqlDataAccess are
        /// the ones this window's code uses.
        /// </summary>
        public SkinData ActiveSkin => SkinData.Instance;
        public DatalogManager DataManager => DatalogManager.Instance;
        public UIElements UserInterface => UIElements.Instance;
        public WaitDialogParams WaitDialogParams => WaitDialogParams.Instance;
        public CommonResources CommResources => CommonResources.Instance;
        public ReadOnlyParameters DeviceMeasures => ReadOnlyParameters.Instance;
        public Parameters DeviceParameters => Parameters.Instance;
        public CommandDialogParams CommandDialogParams => CommandDialogParams.Instance;
        public ConnectionManager Connection => ConnectionManager.Instance;
        public Modbus.MC608 MC608_Device => Modbus.MC608.Instance;
        public Commands MBCommands => Commands.Instance;
        public MessageTool MessageToolParams => MessageTool.Instance;

        public SqLiteDataAccess SqlDataAccess => SqLiteDataAccess.Instance;
        #endregion
        #region Eventi
        /// <summary>
        /// Makes the selected register entry the import target, and enables single-file import only
        /// while its file still exists on disk, for example not after it has been moved to Backup.
        /// </summary>
        private void DatalogFileGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                OpenRegister = (DatalogManager.LogRegisterView)DatalogFileGrid.SelectedItem;
                SelectedFileTxt.Text = OpenRegister.LogFileName;

                
                if (File.Exists(OpenRegister.LogFilePath))
                {
                    SaveToDBbtn.IsEnabled = true;
                }
                else
                {
                    SaveToDBbtn.IsEnabled = false;
                }


            }
            catch { }


        }
        /// <summary>
        /// Imports the selected file and removes its register entry. The button is disabled first
        /// to block a second click during the import; it is re-enabled only by a later grid
        /// selection whose file exists. The shared new-row count and elapsed time are reset so that
        /// they report this file alone.
        /// </summary>
        private async void SaveToDBbtn_Click(object sender, RoutedEventArgs e)
        {

            SaveToDBbtn.IsEnabled = false;
            CommResources.MigrationToolBarDatabaseNewRows = 0;
            CommResources.ElapsedTime = new TimeSpan();
            CommResources.ElapsedTimeStr = "--:--.--";
            if (await ImportCsvDataLogToDatabase(OpenRegister.LogFilePath, true))
            {
                MessageBox.Show("File caricato correttamente", "Caricamento su Database", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                MessageBox.Show("File non caricato", "Caricamento su Database", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        /// <summary>
        /// Imports every listed file in turn, keeping the grid and this button disabled and the
        /// batch progress controls shown until the run ends.
        /// </summary>
        private async void SaveAlloDBbtn_Click(object sender, RoutedEventArgs e)
        {
            AllBar.Visibility = Visibility.Visible;
            AllBarMessage.Visibility = Visibility.Visible;
            DatalogFileGrid.IsEnabled = false;
            SaveAlloDBbtn.IsEnabled = false;
            // The loop works on a fixed snapshot because each successful import removes its entry
            // from the shared register.
            List<DatalogManager.LogRegisterView> Files = new List<DatalogManager.LogRegisterView>();
            foreach (DatalogManager.LogRegisterView Log in CommResources.MigrationTooldataLogRegister)
            {
                Files.Add(Log);
            }

            int I = 0;
            int memI = -1;
            CommResources.MigrationToolMessage2Txt = "Processed " + I.ToString() + "/" + Files.Count.ToString() + " files";
            CommResources.MigrationToolBar2Max = Files.Count;
            CommResources.MigrationToolBar2Value = I;
            // Counters are reset once for the whole batch, so new rows and elapsed time add up
            // across files, e.g. three files of 100, 250 and 0 rows end at 350.
            CommResources.MigrationToolBarDatabaseNewRows = 0;
            CommResources.ElapsedTime = new TimeSpan();
            CommResources.ElapsedTimeStr = "--:--.--";
            while (I < Files.Count)
            {
                if (I != memI)
                {
                    memI = I;
                    // OpenRegister must point at this file's entry before the import so that the
                    // removal targets the right item.
                    OpenRegister = Files[I];
                    SelectedFileTxt.Text = Path.GetFileName(Files[I].LogFilePath);

                    if (await ImportCsvDataLogToDatabase(Files[I].LogFilePath, true))
                    {
                        I += 1;
                        CommResources.MigrationToolMessage2Txt = "Processed " + I.ToString() + "/" + Files.Count.ToString() + " files";
                        CommResources.MigrationToolBar2Value = I;
                    }
                    else
                    {
                        I += 1;
                        CommResources.MigrationToolMessage2Txt = "Processed " + I.ToString() + "/" + Files.Count.ToString() + " files";
                        CommResources.MigrationToolBar2Value = I;
                    }

                }
            }
            SaveAlloDBbtn.IsEnabled = true;
            DatalogFileGrid.IsEnabled = true;
            AllBar.Visibility = Visibility.Collapsed;
            AllBarMessage.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Selects a backup entry and enables its single save only if the file named by FileID
        /// exists.
        /// </summary>
        private void BackupFileGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                OpenBackup = (CommonResources.BackupFile)BackupFileGrid.SelectedItem;
                SelectedBUFileTxt.Text = Path.GetFileName(OpenBackup.FileID);

                
                if (File.Exists(OpenBackup.FileID))
                {
                    SaveToBUbtn.IsEnabled = true;
                }
                else
                {
                    SaveToBUbtn.IsEnabled = false;
                }


            }
            catch { }
        }
        /// <summary>
        /// Adds the selected backup record through the static AddBackup and increments the
        /// new-backup counter on success. Unlike the bulk handler, it checks neither presence in
        /// the database nor an empty ConverterID.
        /// </summary>
        private void SaveToBUbtn_Click(object sender, RoutedEventArgs e)
        {
            if (SqLiteDataAccess.AddBackup(OpenBackup))
            {
                MessageBox.Show("File caricato correttamente", "Caricamento su Database", MessageBoxButton.OK, MessageBoxImage.Information);
                CommResources.MigrationToolBarDatabaseNewBackups = CommResources.MigrationToolBarDatabaseNewBackups + 1;
            }
            else
            {
                MessageBox.Show("File non caricato", "Caricamento su Database", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        /// <summary>
        /// Adds every backup entry whose file exists, whose ConverterID is non-empty and which the
        /// database does not already hold; the counter counts only successful additions. The
        /// progress value advances for every entry, skipped or not, so it ends equal to the
        /// maximum. No message is shown at the end.
        /// </summary>
        private void SaveAlloBUbtn_Click(object sender, RoutedEventArgs e)
        {

            CommResources.MigrationToolBarMax = CommResources.MigrationToolBackupRegister.Count;
            CommResources.MigrationToolBarValue = 0;

            // The loop variable is named File, so the static File class is reached here through
            // its full System.IO name.
            foreach (CommonResources.BackupFile File in CommResources.MigrationToolBackupRegister)
            {
                if (System.IO.File.Exists(File.FileID)&& File.ConverterID!="")
                {
                    if (!SqlDataAccess.GetBackupPresence(File))
                    {
                        if (SqLiteDataAccess.AddBackup(File))
                        {
                            CommResources.MigrationToolBarDatabaseNewBackups = CommResources.MigrationToolBarDatabaseNewBackups + 1;
                        }
                    }
                }
                CommResources.MigrationToolBarValue += 1;
            }

        }

        private void BluetoothFileGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
        }

        /// <summary>
        /// Adds each paired Bluetooth device not yet in the database and reports how many were
        /// added. An exception stops the loop and shows its message, and devices added before it
        /// stay added. The finally block still shows the count, so in that case the user sees two
        /// messages.
        /// </summary>
        private void SaveAlloBtbtn_Click(object sender, RoutedEventArgs e)
        {
            int NumRow = 0;

            try
            {
                foreach (BluetoothDevice device in CommResources.MigrationToolBluetoothList)
                {
                    if (!SqlDataAccess.GetBtDevicePresence(device))
                    {
                        if (SqLiteDataAccess.AddBluetoothDevice(device))
                        {
                            NumRow += 1;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Caricamento su Database", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                if (NumRow != 0)
                {
                    MessageBox.Show(NumRow.ToString() + " dispositivi caricati correttamente", "Caricamento su Database", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {                
                    MessageBox.Show("Nessun dispositivo caricato", "Caricamento su Database", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }
        #endregion        
    }
}
