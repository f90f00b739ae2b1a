/*
 * Builds the log-file and log-data views shown to the user, holds the parameter-group lists for a
 * parameter menu, and saves that menu as XML. Each filter method first clears a filtered
 * collection and then refills it from its source collection, keeping the items whose chosen text
 * field contains the matching filter property. LoadLogsFiles scans the logs folder for CSV files
 * and passes each one to GetLogsInfo. GetLogsInfo reads the file's header lines into shared
 * members, checks them, and uses GetID, GetConverterModel and GetSensorModel to pull identifiers
 * out of those lines. The file-list filters work only on what the last LoadLogsFiles call put in
 * DataLogFileCsvRegister.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Xml.Serialization;
using UniversalConnect;
using static UniversalConnect.Memory.Parameters;
using static System.Net.Mime.MediaTypeNames;
using PelneTia;

namespace CyvaLio
{
    public partial class CommonResources : ObservableObject
    {
        /// <summary>
        /// Rebuilds DatalogManager's filtered register from its full register view, keeping rows
        /// whose SensorID contains DataLogSensorFilter. The match uses the default string Contains,
        /// so it is ordinal and case-sensitive, unlike the converter and tag filters further down.
        /// Rows with a null SensorID are always left out.
        /// </summary>
        public void DataLogSensorFilterExec()
        {
            // Clearing first stops results from earlier runs from piling up in the bound list.
            DatalogManager.Instance.DataLogRegisterFiltered.Clear();
            // A null filter becomes an empty string, and every string contains the empty string,
            // so an unset filter keeps every row that has a SensorID.
            if (DataLogSensorFilter == null) DataLogSensorFilter = "";
            foreach (DatalogManager.LogRegisterView item in DatalogManager.Instance.DataLogRegisterView)
            {
                if (item.SensorID != null)
                {
                    if (item.SensorID.Contains(DataLogSensorFilter))
                    {
                        DatalogManager.Instance.DataLogRegisterFiltered.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Text the user types to filter the DatalogManager register by log file name;
        /// DataLogFileFilterExec reads it.
        /// </summary>
        public string DataLogFileFilter
        {
            get
            {
                return this._dataLogFileFilter;
            }
            set
            {
                // Raises PropertyChanged only when the text really changes, so rewriting the same
                // value does not refresh bindings.
                if (this._dataLogFileFilter != value)
                {
                    this._dataLogFileFilter = value;
                    this.OnPropertyChanged("DataLogFileFilter");
                }
            }
        }

        /// <summary>
        /// Command bound to the file-name filter. It is created on the first read and reused after
        /// that, and its parameter is ignored.
        /// </summary>
        public ICommand DataLogFileFilterCmd
        {
            get
            {
                if (this._dataLogFileFilterCmd == null)
                {
                    this._dataLogFileFilterCmd = new RelayCommand(param => this.DataLogFileFilterExec());
                }
                return this._dataLogFileFilterCmd;
            }
        }

        /// <summary>
        /// Refreshes DataLogFileCsvRegister from the CSV files in LogsFolder and always returns
        /// true once the loop ends. Files are read one after another, and each file's header is
        /// parsed by GetLogsInfo. A folder that does not exist makes GetFiles throw, and that
        /// exception goes to the caller.
        /// </summary>
        public async Task<bool> LoadLogsFiles()
        {
            DirectoryInfo dirInfo = new DirectoryInfo(LogsFolder);
            FileInfo[] Files = dirInfo.GetFiles("*.csv");
            // The register is cleared before the scan, so files that were removed or that now fail
            // to parse drop out of the list.
            DataLogFileCsvRegister.Clear();
            foreach (FileInfo file in Files)
            {
                // A zero-length file has no header to read. It is deleted from disk in the else
                // branch rather than listed.
                if (file.Length > 0)
                {
                    DatalogManager.LogRegisterView newItem = new DatalogManager.LogRegisterView();
                    // GetLogsInfo returns null for any file whose header fails its checks, and
                    // those files are skipped quietly without being deleted.
                    newItem = await GetLogsInfo(file.FullName);
                    if (newItem != null)
                    {
                        // The file path, name and write time come from the file system, not from
                        // the file's contents.
                        newItem.LogFilePath = file.FullName;
                        newItem.LogFileName = file.Name;
                        // Formats the last write time as day/month/year and 24-hour time. A file
                        // written at 14:05 on 3 March 2021 shows as 03/03/2021 14:05.
                        newItem.LastUpdated = file.LastWriteTime.ToString("dd/MM/yyyy HH:mm");
                        DataLogFileCsvRegister.Add(newItem);
                    }
                }
                else
                {
                    File.Delete(file.FullName);
                }
            }
            return true;
        }

        /// <summary>
        /// Filter text for the log-file list by converter ID, used by
        /// LogsFilesFilterExecByConverterID.
        /// </summary>
        public string LogsFilesFilterConverterID
        {
            get
            {
                return this._logsFilesFilterConverterID;
            }
            set
            {
                if (this._logsFilesFilterConverterID != value)
                {
                    this._logsFilesFilterConverterID = value;
                    this.OnPropertyChanged("LogsFilesFilterConverterID");
                }
            }
        }

        /// <summary>
        /// Filter text for the device log-data table by converter ID, used by
        /// LogsDataFilterExecByConverterID.
        /// </summary>
        public string LogsDataFilterConverterID
        {
            get
            {
                return this._logsDataFilterConverterID;
            }
            set
            {
                if (this._logsDataFilterConverterID != value)
                {
                    this._logsDataFilterConverterID = value;
                    this.OnPropertyChanged("LogsDataFilterConverterID");
                }
            }
        }

        /// <summary>
        /// Rebuilds DataLogFileCsvRegisterFiltered with the files whose ConverterID contains
        /// LogsFilesFilterConverterID, ignoring case. With the filter "ab", a ConverterID of
        /// "XAB12" matches.
        /// </summary>
        public void LogsFilesFilterExecByConverterID()
        {
            DataLogFileCsvRegisterFiltered.Clear();
            // A null filter is replaced by an empty string, and that goes through the setter, so a
            // PropertyChanged event is raised too.
            if (LogsFilesFilterConverterID == null) LogsFilesFilterConverterID = "";
            // If the source register is null, the filtered list is still left cleared, and the
            // view shows nothing.
            if (DataLogFileCsvRegister != null)
            {
                foreach (var item in DataLogFileCsvRegister)
                {
                    if (item.ConverterID != null)
                    {
                        if (item.ConverterID.Contains(LogsFilesFilterConverterID, StringComparison.OrdinalIgnoreCase))
                        {
                            DataLogFileCsvRegisterFiltered.Add(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does the same thing for the device log-data table: it rebuilds
        /// DataLogsDevicesTableFiltered from DataLogsDevicesTable by converter ID, ignoring case.
        /// </summary>
        public void LogsDataFilterExecByConverterID()
        {
            DataLogsDevicesTableFiltered.Clear();
            if (LogsDataFilterConverterID == null) LogsDataFilterConverterID = "";
            if (DataLogsDevicesTable != null)
            {
                foreach (var item in DataLogsDevicesTable)
                {
                    if (item.ConverterID != null)
                    {
                        if (item.ConverterID.Contains(LogsDataFilterConverterID, StringComparison.OrdinalIgnoreCase))
                        {
                            DataLogsDevicesTableFiltered.Add(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Filter text for the log-file list by sensor ID, used by LogsFilesFilterExecBySensorID.
        /// </summary>
        public string LogsFilesFilterSensorID
        {
            get
            {
                return this._logsFilesFilterSensorID;
            }
            set
            {
                if (this._logsFilesFilterSensorID != value)
                {
                    this._logsFilesFilterSensorID = value;
                    this.OnPropertyChanged("LogsFilesFilterSensorID");
                }
            }
        }

        /// <summary>
        /// Filter text for the device log-data table by sensor ID, used by
        /// LogsDataFilterExecBySensorID.
        /// </summary>
        public string LogsDataFilterSensorID
        {
            get
            {
                return this._logsDataFilterSensorID;
            }
            set
            {
                if (this._logsDataFilterSensorID != value)
                {
                    this._logsDataFilterSensorID = value;
                    this.OnPropertyChanged("LogsDataFilterSensorID");
                }
            }
        }

        /// <summary>
        /// Rebuilds the filtered file list by sensor ID. This match is case-sensitive, while the
        /// converter ID filter on the same list ignores case.
        /// </summary>
        public void LogsFilesFilterExecBySensorID()
        {
            DataLogFileCsvRegisterFiltered.Clear();
            if (LogsFilesFilterSensorID == null) LogsFilesFilterSensorID = "";
            if (DataLogFileCsvRegister != null)
            {
                foreach (var item in DataLogFileCsvRegister)
                {
                    // The row check here is made on ConverterID, but the match is made on
                    // SensorID.
                    if (item.ConverterID != null)
                    {
                        if (item.SensorID.Contains(LogsFilesFilterSensorID))
                        {
                            DataLogFileCsvRegisterFiltered.Add(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the filtered device table with the rows whose SensorID contains
        /// LogsDataFilterSensorID, ignoring case. Rows with a null SensorID are left out.
        /// </summary>
        public void LogsDataFilterExecBySensorID()
        {
            DataLogsDevicesTableFiltered.Clear();
            if (LogsDataFilterSensorID == null) LogsDataFilterSensorID = "";
            if (DataLogsDevicesTable != null)
            {
                foreach (var item in DataLogsDevicesTable)
                {
                    if (item.SensorID != null)
                    {
                        if (item.SensorID.Contains(LogsDataFilterSensorID, StringComparison.OrdinalIgnoreCase))
                        {
                            DataLogsDevicesTableFiltered.Add(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Filter text for the log-file list by file name, used by LogsFilesFilterExecByFileName.
        /// </summary>
        public string LogsFilesFilterFileName
        {
            get
            {
                return this._logsFilesFilterFileName;
            }
            set
            {
                if (this._logsFilesFilterFileName != value)
                {
                    this._logsFilesFilterFileName = value;
                    this.OnPropertyChanged("LogsFilesFilterFileName");
                }
            }
        }

        /// <summary>
        /// Filter text for the device log-data table by tag, used by LogsDataFilterExecByTag.
        /// </summary>
        public string LogsDataFilterTag
        {
            get
            {
                return this._logsDataFilterTag;
            }
            set
            {
                if (this._logsDataFilterTag != value)
                {
                    this._logsDataFilterTag = value;
                    this.OnPropertyChanged("LogsDataFilterTag");
                }
            }
        }

        /// <summary>
        /// Rebuilds the filtered file list with the files whose LogFileName contains
        /// LogsFilesFilterFileName, ignoring case. A filter of ".csv" matches every file that
        /// LoadLogsFiles listed.
        /// </summary>
        public void LogsFilesFilterExecByFileName()
        {
            DataLogFileCsvRegisterFiltered.Clear();
            if (LogsFilesFilterFileName == null) LogsFilesFilterFileName = "";
            if (DataLogFileCsvRegister != null)
            {
                foreach (var item in DataLogFileCsvRegister)
                {
                    // Only files with a converter ID can appear. Every entry that LoadLogsFiles
                    // adds already passed GetLogsInfo's converter checks.
                    if (item.ConverterID != null)
                    {
                        if (item.LogFileName.Contains(LogsFilesFilterFileName, StringComparison.OrdinalIgnoreCase))
                        {
                            DataLogFileCsvRegisterFiltered.Add(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the whole file register into the filtered list without any filter. Use it to
        /// reset the view, for example after LoadLogsFiles.
        /// </summary>
        public void LogsFilesListUpdate()
        {
            DataLogFileCsvRegisterFiltered.Clear();
            if (DataLogFileCsvRegister != null)
            {
                foreach (var item in DataLogFileCsvRegister)
                {
                    DataLogFileCsvRegisterFiltered.Add(item);
                }
            }
        }

        /// <summary>
        /// Rebuilds the filtered device table with the rows whose Tag contains LogsDataFilterTag,
        /// ignoring case. Rows with a null Tag never appear, even when the filter is empty.
        /// </summary>
        public void LogsDataFilterExecByTag()
        {
            DataLogsDevicesTableFiltered.Clear();
            if (LogsDataFilterTag == null) LogsDataFilterTag = "";
            if (DataLogsDevicesTable != null)
            {
                foreach (var item in DataLogsDevicesTable)
                {
                    if (item.Tag != null)
                    {
                        if (item.Tag.Contains(LogsDataFilterTag, StringComparison.OrdinalIgnoreCase))
                        {
                            DataLogsDevicesTableFiltered.Add(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A tag string that raises PropertyChanged on change. It is not read anywhere in this
        /// file.
        /// </summary>
        public string DeviceTag
        {
            get
            {
                return this._deviceTag;
            }
            set
            {
                if (this._deviceTag != value)
                {
                    this._deviceTag = value;
                    this.OnPropertyChanged("DeviceTag");
                }
            }
        }

        /// <summary>
        /// Reads the header lines of one CSV log file and returns a register entry with the sensor
        /// and converter IDs and models and the log count, or null if the header does not fit. As a
        /// side effect it stores the raw header lines in the members ConverterInfo, SensorInfo,
        /// FileDateTime and FileInfo. Those members keep the last file read, even when it was
        /// rejected.
        /// </summary>
        private async Task<DatalogManager.LogRegisterView> GetLogsInfo(string logFileName)
        {
            if (File.Exists(logFileName))
            {
                try
                {
                    // The using block closes the reader on every return path, including the early
                    // null returns.
                    using (var reader = new StreamReader(logFileName))
                    {
                        // An empty file gives a null line here. The Length call that follows then
                        // throws, and the catch below turns that into a null result.
                        string readLine = await reader.ReadLineAsync();
                        // && binds tighter than ||, so a header is accepted when the first line is
                        // exactly one character long or when it contains "Converter". A first line
                        // of "," passes, and a two-character first line without "Converter" is
                        // rejected.
                        if (readLine.Length > 0 && readLine.Length < 2 || readLine.Contains("Converter"))
                        {
                            // Only the first element of this array is ever used, as the split
                            // character. Its Length, which is the length of the first line,
                            // decides below whether that line was a single delimiter character.
                            char[] delimiter = new char[readLine.Length];
                            // A line containing '@' is swapped for ";". So when the
                            // single-character first line is "@", the delimiter read below becomes
                            // ';'.
                            if (readLine.Contains('@'))
                            {
                                readLine = ";";
                                delimiter[0] = ';';
                            }
                            // A one-character first line is the delimiter itself. It is copied
                            // into delimiter[0], and the converter line is the next line.
                            if (delimiter.Length == 1)
                            {
                                using (StringReader stringReader = new StringReader(readLine))
                                {
                                    stringReader.Read(delimiter, 0, 1);
                                }
                                // In this branch the header takes five lines: delimiter,
                                // converter, sensor, date and log info.
                                ConverterInfo = await reader.ReadLineAsync();
                            }
                            else
                            {
                                // When the first line is the converter line itself, the delimiter
                                // defaults to ';', and the header is one line shorter.
                                delimiter[0] = ';';
                                ConverterInfo = readLine;
                            }
                            // ReadLineAsync returns null past the end of the file. A header that
                            // is too short then fails at the Contains or Split calls that follow,
                            // and the catch returns null.
                            SensorInfo = await reader.ReadLineAsync();
                            FileDateTime = await reader.ReadLineAsync();
                            FileInfo = await reader.ReadLineAsync();

                            // Accepts the file only when the converter line contains at least one
                            // of these four substrings. Files from any other converter return null
                            // and are not listed.
                            if (!ConverterInfo.Contains("608") && !ConverterInfo.Contains("406") && !ConverterInfo.Contains("M10") && !ConverterInfo.Contains("7000"))
                                return null;

                            // GetID is applied to both the sensor line and the converter line.
                            // GetSensorModel and GetConverterModel skip different fixed prefix
                            // lengths because those two lines have different layouts.
                            string sensorID = GetID(SensorInfo);
                            string sensorModel = GetSensorModel(SensorInfo);
                            string converterID = GetID(ConverterInfo);
                            string converterModel = GetConverterModel(ConverterInfo);

                            // Sensor IDs shorter than seven characters make the file be rejected.
                            if (sensorID.Length < 7)
                                return null;

                            // Splits the log-info line on the delimiter. For the line "Logs;250"
                            // with ';', fields[0] is "Logs" and fields[1] is "250", so
                            // HighestDownloadedRow becomes 250.
                            string[] fields = FileInfo.Split(delimiter[0], StringSplitOptions.None);
                            if (fields[0].Contains("Logs"))
                            {
                                // A missing second field, a value that is not a number, a negative
                                // value or one above uint's range all throw here, and the result
                                // becomes null.
                                uint numOfLogs = Convert.ToUInt32(fields[1]);
                                return new DatalogManager.LogRegisterView() { SensorID = sensorID, SensorModel = sensorModel, ConverterID = converterID, ConverterModel = converterModel, HighestDownloadedRow = numOfLogs };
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
            return null;
        }

        /// <summary>
        /// Pulls an ID out of a header line. Lines of eight characters or fewer are returned
        /// unchanged. Without '[', it takes everything after the first ':' and removes the spaces,
        /// so "ID: 12 345 67" gives "1234567". With '[', it takes the text between '[' and the next
        /// ']' and drops its first four characters, so "S5 [ABC 1234567]" gives "1234567".
        /// </summary>
        private string GetID(string _info)
        {
            if (_info.Length > 8)
            {
                int i = _info.IndexOf('[');
                string x = "";
                if (i == -1)
                {
                    // If there is no ':' either, IndexOf returns -1 and Substring(0) keeps the
                    // whole line, without its spaces.
                    i = _info.IndexOf(':');
                    x = _info.Substring(i + 1).Replace(" ", "");
                }
                else
                {
                    x = _info.Substring(i + 1);
                    // If no ']' follows the '[', or fewer than four characters lie between them,
                    // Substring throws. Inside GetLogsInfo that makes the file be rejected.
                    i = x.IndexOf(']');
                    x = x.Substring(0, i);
                    x = x.Substring(4);
                }
                return x;
            }
            else return _info;
        }

        /// <summary>
        /// Pulls the converter model out of a line that contains '['. It drops the first ten
        /// characters and the last character, then cuts just before the next '[' and also drops the
        /// character in front of it. For "Converter:M1 [ABC 1234567]", Substring(10, 15) is "M1
        /// [ABC 1234567", '[' is at index 3, and the result is "M1". Lines of eight characters or
        /// fewer, and lines without '[', give an empty string.
        /// </summary>
        private string GetConverterModel(string _info)
        {
            string x = "";
            if (_info.Length > 8)
            {
                int i = _info.IndexOf('[');
                if (i != -1)
                {
                    x = _info.Substring(10, _info.Length - 11);
                    i = x.IndexOf('[');
                    // The i - 1 drops the character before '[', which is usually a space. If '['
                    // is the very first character left, i - 1 is -1 and Substring throws.
                    x = x.Substring(0, i - 1);
                }
                return x;
            }
            else
            {
                return x;
            }
        }

        /// <summary>
        /// Works like GetConverterModel, but it skips seven leading characters and takes Length -
        /// 11 characters, so four characters are cut from the end. For "Sensor:S5 [ABC 1234567]",
        /// which is 23 characters long, Substring(7, 12) is "S5 [ABC 1234", and cutting before "["
        /// gives "S5".
        /// </summary>
        private string GetSensorModel(string _info)
        {
            string x = "";
            if (_info.Length > 8)
            {
                int i = _info.IndexOf('[');
                if (i != -1)
                {
                    x = _info.Substring(7, _info.Length - 11);
                    i = x.IndexOf('[');
                    x = x.Substring(0, i - 1);
                }
                return x;
            }
            else
            {
                return x;
            }
        }

        /// <summary>
        /// Rebuilds DatalogManager's filtered register with the rows whose LogFileName contains
        /// DataLogFileFilter. The match is case-sensitive. DataLogFileFilterCmd runs this method,
        /// and rows with a null LogFileName are left out.
        /// </summary>
        public void DataLogFileFilterExec()
        {
            DatalogManager.Instance.DataLogRegisterFiltered.Clear();
            if (DataLogFileFilter == null) DataLogFileFilter = "";
            foreach (DatalogManager.LogRegisterView item in DatalogManager.Instance.DataLogRegisterView)
            {
                if (item.LogFileName != null)
                {
                    if (item.LogFileName.Contains(DataLogFileFilter))
                    {
                        DatalogManager.Instance.DataLogRegisterFiltered.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Parameter group list that is created the first time it is read. It starts with one
        /// placeholder row at Index 0 named "SelectToAdd", whose Info is a TypeByte, so the bound
        /// grid always has a row to select for adding a parameter. The groups that follow are built
        /// the same way.
        /// </summary>
        public ObservableCollection<ParameterView> MidWritableParams
        {
            get
            {
                if (_midWritableParams == null)
                {
                    _midWritableParams = new ObservableCollection<ParameterView>();
                    ParameterView newParView = new ParameterView();
                    newParView.Index = 0;
                    newParView.Name = "SelectToAdd";
                    newParView.Description = "Select This Row To Add New Param";
                    newParView.Info = new TypeByte();
                    _midWritableParams.Add(newParView);
                }
                return _midWritableParams;
            }
            // Only code in this class can replace the list. PropertyChanged is raised only when
            // the reference changes, and edits made inside the collection report through its own
            // change events.
            private set
            {
                if (_midWritableParams != value)
                {
                    _midWritableParams = value;
                    OnPropertyChanged("MidWritableParams");
                }
            }
        }

        /// <summary>
        /// Parameter group list, created when first read, that starts with the same "SelectToAdd"
        /// placeholder row.
        /// </summary>
        public ObservableCollection<ParameterView> MidWritableCom
        {
            get
            {
                if (_midWritableCom == null)
                {
                    _midWritableCom = new ObservableCollection<ParameterView>();
                    ParameterView newParView = new ParameterView();
                    newParView.Index = 0;
                    newParView.Name = "SelectToAdd";
                    newParView.Description = "Select This Row To Add New Param";
                    newParView.Info = new TypeByte();
                    _midWritableCom.Add(newParView);
                }
                return _midWritableCom;
            }
            private set
            {
                if (_midWritableCom != value)
                {
                    _midWritableCom = value;
                    OnPropertyChanged("MidWritableCom");
                }
            }
        }

        /// <summary>
        /// Parameter group list, created when first read, that starts with the same "SelectToAdd"
        /// placeholder row.
        /// </summary>
        public ObservableCollection<ParameterView> MidWritable420mA
        {
            get
            {
                if (_midWritable420mA == null)
                {
                    _midWritable420mA = new ObservableCollection<ParameterView>();
                    ParameterView newParView = new ParameterView();
                    newParView.Index = 0;
                    newParView.Name = "SelectToAdd";
                    newParView.Description = "Select This Row To Add New Param";
                    newParView.Info = new TypeByte();
                    _midWritable420mA.Add(newParView);
                }
                return _midWritable420mA;
            }
            private set
            {
                if (_midWritable420mA != value)
                {
                    _midWritable420mA = value;
                    OnPropertyChanged("MidWritable420mA");
                }
            }
        }

        /// <summary>
        /// Flow-rate measurement options group. It is built when first read and seeded with the
        /// "SelectToAdd" row.
        /// </summary>
        public ObservableCollection<ParameterView> FlowrateMeasOption
        {
            get
            {
                if (_flowrateMeasOption == null)
                {
                    _flowrateMeasOption = new ObservableCollection<ParameterView>();
                    ParameterView newParView = new ParameterView();
                    newParView.Index = 0;
                    newParView.Name = "SelectToAdd";
                    newParView.Description = "Select This Row To Add New Param";
                    newParView.Info = new TypeByte();
                    _flowrateMeasOption.Add(newParView);
                }
                return _flowrateMeasOption;
            }
            private set
            {
                if (_flowrateMeasOption != value)
                {
                    _flowrateMeasOption = value;
                    OnPropertyChanged("FlowrateMeasOption");
                }
            }
        }

        /// <summary>
        /// Visualization options group. It is built when first read and seeded with the
        /// "SelectToAdd" row.
        /// </summary>
        public ObservableCollection<ParameterView> VisualizationOption
        {
            get
            {
                if (_visualizationOption == null)
                {
                    _visualizationOption = new ObservableCollection<ParameterView>();
                    ParameterView newParView = new ParameterView();
                    newParView.Index = 0;
                    newParView.Name = "SelectToAdd";
                    newParView.Description = "Select This Row To Add New Param";
                    newParView.Info = new TypeByte();
                    _visualizationOption.Add(newParView);
                }
                return _visualizationOption;
            }
            private set
            {
                if (_visualizationOption != value)
                {
                    _visualizationOption = value;
                    OnPropertyChanged("VisualizationOption");
                }
            }
        }

        /// <summary>
        /// Flow measurement acquisition setup group. It is built when first read and seeded with
        /// the "SelectToAdd" row.
        /// </summary>
        public ObservableCollection<ParameterView> FlowMeasAcquisitionSetup
        {
            get
            {
                if (_flowMeasAcquisitionSetup == null)
                {
                    _flowMeasAcquisitionSetup = new ObservableCollection<ParameterView>();
                    ParameterView newParView = new ParameterView();
                    newParView.Index = 0;
                    newParView.Name = "SelectToAdd";
                    newParView.Description = "Select This Row To Add New Param";
                    newParView.Info = new TypeByte();
                    _flowMeasAcquisitionSetup.Add(newParView);
                }
                return _flowMeasAcquisitionSetup;
            }
            private set
            {
                if (_flowMeasAcquisitionSetup != value)
                {
                    _flowMeasAcquisitionSetup = value;
                    OnPropertyChanged("FlowMeasAcquisitionSetup");
                }
            }
        }

        /// <summary>
        /// Flow measurement conditioning group. It is built when first read and seeded with the
        /// "SelectToAdd" row.
        /// </summary>
        public ObservableCollection<ParameterView> FlowMeasConditioning
        {
            get
            {
                if (_flowMeasConditioning == null)
                {
                    _flowMeasConditioning = new ObservableCollection<ParameterView>();
                    ParameterView newParView = new ParameterView();
                    newParView.Index = 0;
                    newParView.Name = "SelectToAdd";
                    newParView.Description = "Select This Row To Add New Param";
                    newParView.Info = new TypeByte();
                    _flowMeasConditioning.Add(newParView);
                }
                return _flowMeasConditioning;
            }
            private set
            {
                if (_flowMeasConditioning != value)
                {
                    _flowMeasConditioning = value;
                    OnPropertyChanged("FlowMeasConditioning");
                }
            }
        }

        /// <summary>
        /// Sensor parameter group. It is built when first read and seeded with the "SelectToAdd"
        /// row.
        /// </summary>
        public ObservableCollection<ParameterView> Sensor
        {
            get
            {
                if (_sensor == null)
                {
                    _sensor = new ObservableCollection<ParameterView>();
                    ParameterView newParView = new ParameterView();
                    newParView.Index = 0;
                    newParView.Name = "SelectToAdd";
                    newParView.Description = "Select This Row To Add New Param";
                    newParView.Info = new TypeByte();
                    _sensor.Add(newParView);
                }
                return _sensor;
            }
            private set
            {
                if (_sensor != value)
                {
                    _sensor = value;
                    OnPropertyChanged("Sensor");
                }
            }
        }

        /// <summary>
        /// Linearization parameter group. It is built when first read and seeded with the
        /// "SelectToAdd" row.
        /// </summary>
        public ObservableCollection<ParameterView> Linearization
        {
            get
            {
                if (_linearization == null)
                {
                    _linearization = new ObservableCollection<ParameterView>();
                    ParameterView newParView = new ParameterView();
                    newParView.Index = 0;
                    newParView.Name = "SelectToAdd";
                    newParView.Description = "Select This Row To Add New Param";
                    newParView.Info = new TypeByte();
                    _linearization.Add(newParView);
                }
                return _linearization;
            }
            private set
            {
                if (_linearization != value)
                {
                    _linearization = value;
                    OnPropertyChanged("Linearization");
                }
            }
        }

        /// <summary>
        /// Pulse output parameter group. It is built when first read and seeded with the
        /// "SelectToAdd" row.
        /// </summary>
        public ObservableCollection<ParameterView> PulseOutput
        {
            get
            {
                if (_pulseOutput == null)
                {
                    _pulseOutput = new ObservableCollection<ParameterView>();
                    ParameterView newParView = new ParameterView();
                    newParView.Index = 0;
                    newParView.Name = "SelectToAdd";
                    newParView.Description = "Select This Row To Add New Param";
                    newParView.Info = new TypeByte();
                    _pulseOutput.Add(newParView);
                }
                return _pulseOutput;
            }
            private set
            {
                if (_pulseOutput != value)
                {
                    _pulseOutput = value;
                    OnPropertyChanged("PulseOutput");
                }
            }
        }

        /// <summary>
        /// 4-20 mA output parameter group. It is built when first read and seeded with the
        /// "SelectToAdd" row.
        /// </summary>
        public ObservableCollection<ParameterView> Out420mA
        {
            get
            {
                if (_out420mA == null)
                {
                    _out420mA = new ObservableCollection<ParameterView>();
                    ParameterView newParView = new ParameterView();
                    newParView.Index = 0;
                    newParView.Name = "SelectToAdd";
                    newParView.Description = "Select This Row To Add New Param";
                    newParView.Info = new TypeByte();
                    _out420mA.Add(newParView);
                }
                return _out420mA;
            }
            private set
            {
                if (_out420mA != value)
                {
                    _out420mA = value;
                    OnPropertyChanged("Out420mA");
                }
            }
        }

        /// <summary>
        /// Empty pipe detection group. Here the placeholder's Info is set after the row has been
        /// added to the collection, while most other groups set it before.
        /// </summary>
        public ObservableCollection<ParameterView> EmptyPipeDetection
        {
            get
            {
                if (_emptyPipeDetection == null)
                {
                    _emptyPipeDetection = new ObservableCollection<ParameterView>();
                    ParameterView newParView = new ParameterView();
                    newParView.Index = 0;
                    newParView.Name = "SelectToAdd";
                    newParView.Description = "Select This Row To Add New Param";
                    _emptyPipeDetection.Add(newParView);
                    newParView.Info = new TypeByte();
                }
                return _emptyPipeDetection;
            }
            private set
            {
                if (_emptyPipeDetection != value)
                {
                    _emptyPipeDetection = value;
                    OnPropertyChanged("EmptyPipeDetection");
                }
            }
        }

        /// <summary>
        /// Pressure measurement group. As in EmptyPipeDetection, the placeholder's Info is assigned
        /// after the Add.
        /// </summary>
        public ObservableCollection<ParameterView> PressureMeasure
        {
            get
            {
                if (_pressureMeasure == null)
                {
                    _pressureMeasure = new ObservableCollection<ParameterView>();
                    ParameterView newParView = new ParameterView();
                    newParView.Index = 0;
                    newParView.Name = "SelectToAdd";
                    newParView.Description = "Select This Row To Add New Param";
                    _pressureMeasure.Add(newParView);
                    newParView.Info = new TypeByte();
                }
                return _pressureMeasure;
            }
            private set
            {
                if (_pressureMeasure != value)
                {
                    _pressureMeasure = value;
                    OnPropertyChanged("PressureMeasure");
                }
            }
        }

        /// <summary>
        /// Temperature and energy meter group. It is built when first read and seeded with the
        /// "SelectToAdd" row.
        /// </summary>
        public ObservableCollection<ParameterView> TemperatureAndEnergyMeter
        {
            get
            {
                if (_temperatureAndEnergyMeter == null)
                {
                    _temperatureAndEnergyMeter = new ObservableCollection<ParameterView>();
                    ParameterView newParView = new ParameterView();
                    newParView.Index = 0;
                    newParView.Name = "SelectToAdd";
                    newParView.Description = "Select This Row To Add New Param";
                    newParView.Info = new TypeByte();
                    _temperatureAndEnergyMeter.Add(newParView);
                }
                return _temperatureAndEnergyMeter;
            }
            private set
            {
                if (_temperatureAndEnergyMeter != value)
                {
                    _temperatureAndEnergyMeter = value;
                    OnPropertyChanged("TemperatureAndEnergyMeter");
                }
            }
        }

        /// <summary>
        /// Timeout and password group. It is built when first read and seeded with the
        /// "SelectToAdd" row.
        /// </summary>
        public ObservableCollection<ParameterView> TimeoutAndPassword
        {
            get
            {
                if (_timeoutAndPassword == null)
                {
                    _timeoutAndPassword = new ObservableCollection<ParameterView>();
                    ParameterView newParView = new ParameterView();
                    newParView.Index = 0;
                    newParView.Name = "SelectToAdd";
                    newParView.Description = "Select This Row To Add New Param";
                    newParView.Info = new TypeByte();
                    _timeoutAndPassword.Add(newParView);
                }
                return _timeoutAndPassword;
            }
            private set
            {
                if (_timeoutAndPassword != value)
                {
                    _timeoutAndPassword = value;
                    OnPropertyChanged("TimeoutAndPassword");
                }
            }
        }

        /// <summary>
        /// GSM parameter group. It is built when first read and seeded with the "SelectToAdd" row.
        /// </summary>
        public ObservableCollection<ParameterView> GsmParams
        {
            get
            {
                if (_gsmParams == null)
                {
                    _gsmParams = new ObservableCollection<ParameterView>();
                    ParameterView newParView = new ParameterView();
                    newParView.Index = 0;
                    newParView.Name = "SelectToAdd";
                    newParView.Description = "Select This Row To Add New Param";
                    newParView.Info = new TypeByte();
                    _gsmParams.Add(newParView);
                }
                return _gsmParams;
            }
            private set
            {
                if (_gsmParams != value)
                {
                    _gsmParams = value;
                    OnPropertyChanged("GsmParams");
                }
            }
        }

        /// <summary>
        /// Bluetooth parameter group. It is built when first read and seeded with the "SelectToAdd"
        /// row.
        /// </summary>
        public ObservableCollection<ParameterView> Bluetooth
        {
            get
            {
                if (_bluetooth == null)
                {
                    _bluetooth = new ObservableCollection<ParameterView>();
                    ParameterView newParView = new ParameterView();
                    newParView.Index = 0;
                    newParView.Name = "SelectToAdd";
                    newParView.Description = "Select This Row To Add New Param";
                    newParView.Info = new TypeByte();
                    _bluetooth.Add(newParView);
                }
                return _bluetooth;
            }
            private set
            {
                if (_bluetooth != value)
                {
                    _bluetooth = value;
                    OnPropertyChanged("Bluetooth");
                }
            }
        }

        /// <summary>
        /// Modbus parameter group. Unlike the other groups, its placeholder row gets no
        /// Description, so it keeps whatever default ParameterView gives it.
        /// </summary>
        public ObservableCollection<ParameterView> Modbus
        {
            get
            {
                if (_modbus == null)
                {
                    _modbus = new ObservableCollection<ParameterView>();
                    ParameterView newParView = new ParameterView();
                    newParView.Index = 0;
                    newParView.Name = "SelectToAdd";
                    newParView.Info = new TypeByte();
                    _modbus.Add(newParView);
                }
                return _modbus;
            }
            private set
            {
                if (_modbus != value)
                {
                    _modbus = value;
                    OnPropertyChanged("Modbus");
                }
            }
        }

        /// <summary>
        /// Utility parameter group. It is built when first read and seeded with the "SelectToAdd"
        /// row.
        /// </summary>
        public ObservableCollection<ParameterView> Utility
        {
            get
            {
                if (_utility == null)
                {
                    _utility = new ObservableCollection<ParameterView>();
                    ParameterView newParView = new ParameterView();
                    newParView.Index = 0;
                    newParView.Name = "SelectToAdd";
                    newParView.Description = "Select This Row To Add New Param";
                    newParView.Info = new TypeByte();
                    _utility.Add(newParView);
                }
                return _utility;
            }
            private set
            {
                if (_utility != value)
                {
                    _utility = value;
                    OnPropertyChanged("Utility");
                }
            }
        }

        /// <summary>
        /// Advanced parameter group. It is built when first read and seeded with the "SelectToAdd"
        /// row.
        /// </summary>
        public ObservableCollection<ParameterView> Advanced
        {
            get
            {
                if (_advanced == null)
                {
                    _advanced = new ObservableCollection<ParameterView>();
                    ParameterView newParView = new ParameterView();
                    newParView.Index = 0;
                    newParView.Name = "SelectToAdd";
                    newParView.Description = "Select This Row To Add New Param";
                    newParView.Info = new TypeByte();
                    _advanced.Add(newParView);
                }
                return _advanced;
            }
            private set
            {
                if (_advanced != value)
                {
                    _advanced = value;
                    OnPropertyChanged("Advanced");
                }
            }
        }

        /// <summary>
        /// Enable state for the "save as" button. PropertyChanged is raised only when the value
        /// changes.
        /// </summary>
        public bool SaveFileAsBtnIsEnabled
        {
            get
            {
                return _saveFileAsBtnIsEnabled;
            }
            set
            {
                if (value != _saveFileAsBtnIsEnabled)
                {
                    _saveFileAsBtnIsEnabled = value;
                    OnPropertyChanged("SaveFileAsBtnIsEnabled");
                }
            }
        }

        /// <summary>
        /// Enable state for the "save" button. PropertyChanged is raised only when the value
        /// changes.
        /// </summary>
        public bool SaveFileBtnIsEnabled
        {
            get
            {
                return _saveFileBtnIsEnabled;
            }
            set
            {
                if (value != _saveFileBtnIsEnabled)
                {
                    _saveFileBtnIsEnabled = value;
                    OnPropertyChanged("SaveFileBtnIsEnabled");
                }
            }
        }

        /// <summary>
        /// Menu File
        /// </summary>
        public ParametersMenu RunningMenu
        {
            get
            {
                return _runningMenu;
            }
            // Replacing the menu object raises RunningMenu's change notification. Changes made
            // inside the same menu object do not raise it.
            set
            {
                if (_runningMenu != value)
                {
                    _runningMenu = value;
                    OnPropertyChanged("RunningMenu");
                }
            }
        }

        /// <summary>
        /// Save Menu File
        /// </summary>
        public void SaveMenuFile(ParametersMenu _newMenu)
        {
            // Asks the user for a target file and writes the given menu there as XML. The
            // suggested name joins "MenuCfg_" and the running device, and the dialog opens in
            // SettingsFolder. Nothing is written if the dialog is cancelled or closed, because
            // ShowDialog then does not return true.
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();

            // With OverwritePrompt set, the user must confirm before an existing file is replaced.
            dlg.OverwritePrompt = true;
            dlg.InitialDirectory = SettingsFolder;
            dlg.DefaultExt = ".xml";
            dlg.FileName = $"MenuCfg_{DeviceParameters.RunningDevice}";
            dlg.Filter = "Xml file (*.xml)|*.xml|All files (*.*)|*.*";

            // Show save file dialog box
            bool? result = dlg.ShowDialog();

            // Process save file dialog box results
            if (result == true)
            {
                // XmlSerializer writes the public fields and properties of ParametersMenu it can
                // serialize. The type needs a parameterless constructor, or this constructor
                // throws before the try block.
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(ParametersMenu));
                try
                {
                    TextWriter fileWriter = new StreamWriter(dlg.FileName);
                    xmlSerializer.Serialize(fileWriter, _newMenu);
                    fileWriter.Close();
                    // DataChanged is cleared only after serialization succeeds, so a failed save
                    // leaves the menu marked as changed.
                    DataChanged = false;
                }
                catch (Exception ex)
                {
                    // The error is shown only when CommExcEnable is set. Otherwise the failure is
                    // swallowed, and DataChanged stays true.
                    if (CommExcEnable) MessageBox.Show(ex.Message);
                }
            }
        }
    }
}
