/*
 * Keeps the register of downloaded log files and the state the data log views share. The register
 * list is loaded lazily from an XML file in the settings folder. UpdateDataLogRegister writes the
 * list back to that file and rebuilds the two observable view lists from it. RenameLogFile moves
 * the open file and updates its register entry to the new path. The missing-row search stores the
 * lowest and highest row, the gap figures and the missed-row count on the
 * PelneTia.ReadOnlyParameters singleton. DataManagerReady, LastLogReady and NewLinesReady are
 * plain properties that raise no change events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UniversalConnect.StdCommands;
using static UniversalConnect.Modbus.Protocol;

namespace CyvaLio
{
    /// <summary>
    /// The open log file, the register of log files (settings folder, LogRegister.xml) and the
    /// state the data log page, the downloads and the connection share.
    /// </summary>
    public class DatalogManager : ObservableObject
    {
        private static DatalogManager _instance;
        private string _dataLogFileName = "--";
        /// <summary>
        /// Null until DataLogRegister is first read. After that the same list is kept, so the XML
        /// file is not read again.
        /// </summary>
        private List<LogRegister> _dataLogRegister;

        public static DatalogManager Instance => _instance ??= new DatalogManager();

        /// <summary>
        /// One log file of the register; LogFileName holds the full path.
        /// </summary>
        public record LogRegister
        {
            public string ConverterID { get; set; }
            public string SensorID { get; set; }
            public string LogFileName { get; set; }
            /// <summary>
            /// The row range already downloaded into this file; it is copied unchanged into the
            /// view entries.
            /// </summary>
            public uint HighestDownloadedRow { get; set; }
            public uint LowestDownloadedRow { get; set; }
        }

        /// <summary>
        /// A log file as the lists show it.
        /// </summary>
        public class LogRegisterView
        {
            public string ConverterID { get; set; }
            public string ConverterModel { get; set; }
            public string SensorID { get; set; }
            public string SensorModel { get; set; }
            public string LogFileName { get; set; }
            public string LogFilePath { get; set; }
            public uint HighestDownloadedRow { get; set; }
            public uint LowestDownloadedRow { get; set; }
            public string LastUpdated { get; set; }
        }

        /// <summary>
        /// "--" while no file is open.
        /// </summary>
        public string DataLogFileName
        {
            get { return _dataLogFileName; }
            set { if (value != _dataLogFileName) { _dataLogFileName = value; OnPropertyChanged(nameof(DataLogFileName)); } }
        }
        public string DataLogFilePath { get; set; }
        public bool DataManagerReady { get; set; }
        public bool LastLogReady { get; set; }
        public bool NewLinesReady { get; set; }

        /// <summary>
        /// Loads on first use. A missing file, or one that fails to deserialize, leaves an empty
        /// list, because the empty list is assigned before the try and the catch swallows the
        /// error.
        /// </summary>
        public List<LogRegister> DataLogRegister
        {
            get
            {
                if (_dataLogRegister == null)
                {
                    _dataLogRegister = new List<LogRegister>();
                    string file = CommonResources.Instance.SettingsFolder + CommonResources.Instance.LogRegisterName;
                    try
                    {
                        if (File.Exists(file))
                            using (StreamReader reader = new StreamReader(file))
                                _dataLogRegister = (List<LogRegister>)new XmlSerializer(typeof(List<LogRegister>)).Deserialize(reader);
                    }
                    catch { }
                }
                return _dataLogRegister;
            }
        }
        public ObservableCollection<LogRegisterView> DataLogRegisterView { get; } = new ObservableCollection<LogRegisterView>();
        public ObservableCollection<LogRegisterView> DataLogRegisterFiltered { get; } = new ObservableCollection<LogRegisterView>();

        /// <summary>
        /// Saves the register and rebuilds its lists.
        /// </summary>
        public void UpdateDataLogRegister()
        {
            // Overwrites the whole XML file with the current list. The folder and the file name
            // are joined by plain concatenation, so SettingsFolder has to end in a path separator.
            using (StreamWriter writer = new StreamWriter(CommonResources.Instance.SettingsFolder + CommonResources.Instance.LogRegisterName))
                new XmlSerializer(typeof(List<LogRegister>)).Serialize(writer, DataLogRegister);
            // Both lists are cleared and refilled with the same view objects, so any filtering of
            // DataLogRegisterFiltered is undone.
            DataLogRegisterView.Clear();
            DataLogRegisterFiltered.Clear();
            foreach (LogRegister reg in DataLogRegister)
            {
                // LogFilePath keeps the full path and LogFileName only the file name. LastUpdated
                // is the file's last write time, or a dashed placeholder when the file no longer
                // exists. The model fields stay null.
                LogRegisterView view = new LogRegisterView
                {
                    ConverterID = reg.ConverterID, SensorID = reg.SensorID, LogFilePath = reg.LogFileName, LogFileName = Path.GetFileName(reg.LogFileName),
                    HighestDownloadedRow = reg.HighestDownloadedRow, LowestDownloadedRow = reg.LowestDownloadedRow,
                    LastUpdated = File.Exists(reg.LogFileName) ? File.GetLastWriteTime(reg.LogFileName).ToString("dd/MM/yyyy HH:mm") : "--/--/-- --:--",
                };
                DataLogRegisterView.Add(view);
                DataLogRegisterFiltered.Add(view);
            }
        }

        /// <summary>
        /// Renames the open log file, in its folder, to _newName.
        /// </summary>
        public void RenameLogFile(string _newName)
        {
            // The new file goes in the same folder as the open one, so _newName should be a bare
            // file name.
            string newPath = Path.Combine(Path.GetDirectoryName(DataLogFilePath), _newName);
            // The file is moved first. If the move throws, the register, DataLogFilePath and
            // DataLogFileName all stay unchanged.
            File.Move(DataLogFilePath, newPath);
            // The entry is matched by exact full-path text. A file missing from the register is
            // still renamed, but nothing is saved.
            LogRegister reg = DataLogRegister.FirstOrDefault(r => r.LogFileName == DataLogFilePath);
            if (reg != null)
            {
                reg.LogFileName = newPath;
                UpdateDataLogRegister();
            }
            DataLogFilePath = newPath;
            DataLogFileName = _newName;
        }

        /// <summary>
        /// Rows sorted by row number: sets the lowest and highest row, the first missing row, the
        /// length of its gap and the number of rows missing in between; with _addDummy each missing
        /// row is added to the list as a rowDummy row (no time).
        /// </summary>
        public void SearchMissingRows(List<DataLogLine> _rows, bool _addDummy)
        {
            // Precondition: _rows must already be in ascending row order.
            List<uint> missing = MissingRows(_rows.Select(r => r.RowNumber).ToList());
            // Dummy rows are appended after the existing rows and carry only RowNumber and Errors.
            if (_addDummy)
                _rows.AddRange(missing.Select(n => new DataLogLine { RowNumber = n, Errors = DataLogLine.DataLogError.rowDummy }));
        }

        public void SearchMissingRows608(List<MBDataLogLine> _rows)
        {
            // Runs only for the figures MissingRows stores; no dummy rows are added here.
            MissingRows(_rows.Select(r => r.RowNumber).ToList());
        }

        private List<uint> MissingRows(List<uint> _rowNumbers)
        {
            PelneTia.ReadOnlyParameters measures = PelneTia.ReadOnlyParameters.Instance;
            List<uint> missing = new List<uint>();
            // For each pair of neighbours, every number strictly between them counts as missing. A
            // duplicate or a descending pair adds nothing, because the start is already at or past
            // the end.
            for (int i = 1; i < _rowNumbers.Count; i++)
                for (uint n = _rowNumbers[i - 1] + 1; n < _rowNumbers[i]; n++)
                    missing.Add(n);
            // Example: rows 1,2,5,6,9 give missing 3,4,7,8, lowest 1, highest 9, total 4, first
            // missed 3 and MissedRowNumber 2. An empty list sets every figure to 0.
            measures.LowestDownloadedRow = _rowNumbers.Count == 0 ? 0 : _rowNumbers[0];
            measures.HighestDownloadedRow = _rowNumbers.Count == 0 ? 0 : _rowNumbers[^1];
            measures.MissedRowNumberTotal = (uint)missing.Count;
            measures.FirstMissedRow = missing.Count == 0 ? 0 : missing[0];
            // Counts the missing numbers that follow on from the first one without a break. With
            // nothing missing the predicate is never called, so the count is 0.
            measures.MissedRowNumber = (uint)missing.TakeWhile((n, i) => n == missing[0] + i).Count();
            return missing;
        }
    }
}
