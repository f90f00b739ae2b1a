/*
 * Drives the data log page: it opens the download windows, exports the page's rows to CSV, and
 * syncs the database with the converter by reading missing rows block by block. Rows read by the
 * sync or by the last-rows download are appended to DeviceMeasures.DataRecords and flagged through
 * DataManager.NewLinesReady and Connection.DatalogsRecveived, so that the page stores them. The
 * sync then takes its next step when SyncDataLogRun is called again with _stored. Each device read
 * sits between Connection.OneshotMode and Connection.Start, and every other piece of state lives
 * in the singletons listed at the end of the class.
 */
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Input;
using CyvaLio.Modbus;
using CyvaLio.Tools;
using UniversalConnect;
using UniversalConnect.StdCommands;
using static UniversalConnect.Modbus.Protocol;

namespace CyvaLio.ViewModels;

/// <summary>
/// Data log page: the log file register at start, export to CSV, the download windows, and the
/// sync that reads the rows missing from the database from the converter, block by block.
/// </summary>
public class UserControlDataLogViewModel : ObservableObject
{
    /// <summary>
    /// Set by the constructor, so Instance returns the page's own view model once the page has made
    /// one.
    /// </summary>
    private static UserControlDataLogViewModel _instance;
    private ICommand _exportCmd, _addRowCmd, _fastDownloadCmd, _openFolderCmd, _startSyncCmd, _pauseSyncCmd, _stopSyncCmd;
    private Window _downloadWin;
    /// <summary>
    /// The (first row, count) of the block last requested by SyncDataLogRun. The next stored step
    /// compares against it to notice a block that did not advance.
    /// </summary>
    private (uint, uint) _lastBlock;

    /// <summary>
    /// The page's view model once the page exists (the constructor registers itself).
    /// </summary>
    public static UserControlDataLogViewModel Instance => _instance ??= new UserControlDataLogViewModel();

    /// <summary>
    /// Any later construction replaces the registered instance.
    /// </summary>
    public UserControlDataLogViewModel()
    {
        _instance = this;
    }

    public ICommand ExportCmd => _exportCmd ??= new RelayCommand(param => Export());
    public ICommand AddRowCmd => _addRowCmd ??= new RelayCommand(param => OpenDownload(new DataLogManualDownload()));
    /// <summary>
    /// FactoryMode picks which fast download window opens.
    /// </summary>
    public ICommand FastDownloadCmd => _fastDownloadCmd ??= new RelayCommand(param => OpenDownload(CommResources.FactoryMode ? new LogFastDownload() : new LogFastDownloadUser()));
    /// <summary>
    /// Starts Explorer from the WINDIR folder with the logs folder as its argument.
    /// </summary>
    public ICommand OpenFolderCmd => _openFolderCmd ??= new RelayCommand(param => Process.Start(Environment.GetEnvironmentVariable("WINDIR") + @"\explorer.exe", CommResources.LogsFolder));
    /// <summary>
    /// With false, a sync already marked completed for the session keeps that mark.
    /// </summary>
    public ICommand StartSyncCmd => _startSyncCmd ??= new RelayCommand(param => StartSyncDataLog(false));
    public ICommand PauseSyncCmd => _pauseSyncCmd ??= new RelayCommand(param => PauseSyncDataLog(false));
    /// <summary>
    /// A stop marks the sync completed for the session; a pause does not.
    /// </summary>
    public ICommand StopSyncCmd => _stopSyncCmd ??= new RelayCommand(param => PauseSyncDataLog(true));

    /// <summary>
    /// At start: no log file open, the register of log files loaded into its lists.
    /// </summary>
    public void InitDatalogReader()
    {
        // The "--" text stands for no log file open.
        DataManager.DataLogFileName = "--";
        DataManager.UpdateDataLogRegister();
    }

    private void OpenDownload(Window _window)
    {
        // Only one download window can be open at a time. While the previous one is still loaded,
        // the window passed in here is dropped without being shown.
        if (_downloadWin != null && _downloadWin.IsLoaded) return;
        _downloadWin = _window;
        _downloadWin.Show();
    }

    private async void Export()
    {
        Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog
        {
            InitialDirectory = CommResources.LogsFolder,
            FileName = "DataLog_" + DateTime.Now.ToString("ddMMyyyy_HHmm"),
            DefaultExt = ".csv",
            Filter = "Log Files(*.csv)|*.csv|All files(*.*)|*.*",
        };
        // A cancelled dialog exports nothing.
        if (dlg.ShowDialog() != true) return;
        // The visibility of the standard data log decides the export: DataLogRecords when it is
        // visible, otherwise the MB rows in MC608 layout.
        if (CommResources.DatalogVisibility == Visibility.Visible)
            SaveToCsv(dlg.FileName, DeviceMeasures.DataLogRecords.ToList(), null);
        else
            SaveToCsv(dlg.FileName, null, DeviceMeasures.DataLogRecordsMB.ToList());
        UserInterface.ShowSystemMSG("Exported to " + Path.GetFileName(dlg.FileName));
        // The log file lists are reloaded so the new file appears in them.
        await CommResources.LoadLogsFiles();
        CommResources.LogsFilesListUpdate();
    }

    /// <summary>
    /// Writes the rows in the layout the data log page imports: the separator of the settings
    /// alone, converter, sensor, creation, the count with the units, the column names, then one
    /// row a line, times and numbers in invariant culture (file version 0).
    /// </summary>
    private void SaveToCsv(string _file, List<DataLogLine> _rows, List<MBDataLogLine> _rowsMB)
    {
        char sep = CommResources.LogsSeparator;
        CultureInfo inv = CultureInfo.InvariantCulture;
        bool mc608 = _rowsMB != null;
        string converterId = mc608 ? MC608_Device.ConverterID.ValAsString : UserInterface.ConverterId.ValAsString;
        string sensorId = mc608 ? MC608_Device.SensorId.ValAsString : UserInterface.SensorId.ValAsString;
        string model = mc608 ? MC608_Device.ConverterModel.ValAsString : UserInterface.DeviceName.ValAsString;
        string sensorModel = mc608 ? MC608_Device.SensorModel.ValAsString : UserInterface.SensorModel.ValAsString;
        // When neither live interface is on and a database device is selected, its stored identity
        // replaces the live one in the header.
        if (CommResources.DataLogsSelectedDevice?.ConverterID != null && !UserInterface.MainUserInterfaceOn && !UserInterface.UserInterfaceMC608On)
        {
            DatabaseDeviceInfo dev = CommResources.DataLogsSelectedDevice;
            (converterId, sensorId, model, sensorModel) = (dev.ConverterID, dev.SensorID, dev.ConverterModel, dev.SensorModel);
        }
        using StreamWriter writer = new StreamWriter(_file);
        // The separator goes alone on the first line, ahead of the rows that use it.
        writer.WriteLine(sep);
        writer.WriteLine("Converter " + model + " [s/n:" + converterId + "]");
        writer.WriteLine("Sensor " + sensorModel + " [s/n:" + sensorId + "]");
        writer.WriteLine("File created on " + DateTime.Now.ToString(inv));
        // The units lose their brackets, so "[x]" becomes "x"; a null unit is written as an empty
        // field by string.Join.
        writer.WriteLine(string.Join(sep, "Logs", mc608 ? _rowsMB.Count : _rows.Count, "Flow", UserInterface.FlowUnitStr?.Trim('[', ']'),
            "Total", UserInterface.TotUnitStr?.Trim('[', ']'), "Board temperature", UserInterface.BoardTUnitStr?.Trim('[', ']')));
        if (mc608)
        {
            writer.WriteLine(string.Join(sep, "Timestamp", "Errors", "Flow", "Total positive", "Total negative", "Log type", "Aux meas 1", "Aux meas 2", "Board Temperature", "Battery voltage [V]", "Battery Energy [%]", "Row"));
            foreach (MBDataLogLine l in _rowsMB)
                writer.WriteLine(string.Join(sep, l.Timestamp.ToString(inv), l.Errors, l.Flow.ToString(inv), l.TotalPositive.ToString(inv), l.TotalNegative.ToString(inv),
                    l.LogType, l.AuxFloat1.ToString(inv), l.AuxFloat2.ToString(inv), (int)l.PCBtemperature + "°C", l.BatteryVoltage.ToString(inv), l.BatteryEnergy, l.RowNumber));
            // The MC608 file ends here; it has no Pressure column, and its board temperature is
            // cut to a whole number.
            return;
        }
        writer.WriteLine(string.Join(sep, "Timestamp", "Errors", "Flow", "Total positive", "Total negative", "Log type", "Aux meas 1", "Aux meas 2", "Pressure", "Board Temperature", "Battery voltage [V]", "Battery Energy [%]", "Row"));
        foreach (DataLogLine l in _rows)
            writer.WriteLine(string.Join(sep, l.Timestamp.ToString(inv), l.Errors.ToString().Replace(", ", "--"), l.Flow.ToString(inv), l.TotalPositive.ToString(inv), l.TotalNegative.ToString(inv),
                l.LogType, l.AuxFloat1.ToString(inv), l.AuxFloat2.ToString(inv), l.Pressure.ToString(inv), l.PCBtemperature + "°C", l.BatteryVoltage.ToString(inv), l.BatteryEnergy, l.RowNumber));
    }

    /// <summary>
    /// Reads the last LogsToExportUser rows of the converter by row number, hands them to the
    /// page to store in the database and saves them to a CSV file in the logs folder.
    /// </summary>
    public async void DownloadFromToRecordAndSaveToFile()
    {
        uint last = DeviceMeasures.LogLastRow.Value;
        // Example: with last 1000 and LogsToExportUser 250, count is 250 and blocks start at 750,
        // 850 and 950 when RowsPerBlock is 100; the last block holds 50 rows. The Min with last
        // keeps last - count from going below 0.
        uint count = Math.Min(CommResources.LogsToExportUser, last);
        List<DataLogLine> rows = new List<DataLogLine>();
        // The download button stays disabled until the end of the method, success or not.
        CommResources.DownloadRowEnabled = false;
        await Connection.OneshotMode(ConnectionManager.OneshotDelayTime.Command);
        for (uint first = last - count; first < last; first += RowsPerBlock)
        {
            List<DataLogLine> block = await ReadRows(first, Math.Min(RowsPerBlock, last - first));
            // An empty block ends the loop, and the rows read so far are still stored and saved.
            if (block.Count == 0) break;
            rows.AddRange(block);
            UserInterface.ShowSystemMSG("Downloaded " + rows.Count + "/" + count + " rows");
        }
        // Polling resumes before the rows are handed over.
        Connection.Start();
        if (rows.Count != 0)
        {
            foreach (DataLogLine l in rows) DeviceMeasures.DataRecords.Add(l);
            DataManager.NewLinesReady = true;
            Connection.DatalogsRecveived = true;
            // The file name is built from the sensor id and the current minute, in the logs
            // folder.
            string file = CommResources.LogsFolder + "\\DataLog_" + UserInterface.SensorId.ValAsString + "_" + DateTime.Now.ToString("ddMMyyyy_HHmm") + ".csv";
            SaveToCsv(file, rows, null);
            await CommResources.LoadLogsFiles();
            CommResources.LogsFilesListUpdate();
            UserInterface.ShowSystemMSG("Saved To: " + Path.GetFileName(file));
        }
        CommResources.DownloadRowEnabled = true;
    }

    /// <summary>
    /// Starts the sync; _restart first drops the session's completion so it runs again.
    /// </summary>
    public void StartSyncDataLog(bool _restart)
    {
        // Clearing AutoSyncCompleted lets a sync stopped earlier in the session run again.
        if (_restart) CommResources.AutoSyncCompleted = false;
        DeviceMeasures.SyncRunning = true;
        DeviceMeasures.SyncPanelVisibility = Visibility.Visible;
        DeviceMeasures.SyncButtonEnabled = false;
        DeviceMeasures.PauseSyncButtonEnabled = true;
        DeviceMeasures.StopSyncButtonEnabled = true;
        // _stored is false, so the repeated-block check cannot end the first step.
        SyncDataLogRun(false);
    }

    /// <summary>
    /// Pauses the sync, or stops it (_stop) for this session.
    /// </summary>
    private void PauseSyncDataLog(bool _stop)
    {
        // Clearing SyncRunning makes any later SyncDataLogRun return at once.
        DeviceMeasures.SyncRunning = false;
        if (_stop) CommResources.AutoSyncCompleted = true;
        DeviceMeasures.SyncButtonEnabled = true;
        DeviceMeasures.PauseSyncButtonEnabled = false;
        DeviceMeasures.StopSyncButtonEnabled = false;
        DeviceMeasures.SyncPanelVisibility = Visibility.Collapsed;
    }

    /// <summary>
    /// One sync step (again after the page stored the last block, _stored): reads the next
    /// block of rows the database lacks (the newest rows, then the gaps, then the older rows
    /// down to row 0) into DataRecords for the page to store; ends when none is left.
    /// </summary>
    public async void SyncDataLogRun(bool _stored)
    {
        // A paused or stopped sync takes no further steps.
        if (!DeviceMeasures.SyncRunning) return;
        uint last = DeviceMeasures.LogLastRow.Value;
        bool empty = DeviceMeasures.DataLogRecords.Count == 0;
        uint highest = DeviceMeasures.HighestDownloadedRow, lowest = DeviceMeasures.LowestDownloadedRow;
        uint first, count;
        // Newest rows first. Example: with last 500, an empty table and RowsPerBlock 100, count is
        // 100 and first is 400. If the table is not empty, the range starts after the highest
        // stored row.
        if (last != 0 && (empty || highest + 1 < last))
        {
            count = Math.Min(RowsPerBlock, last - (empty ? 0 : highest + 1));
            first = last - count;
            DeviceMeasures.SyncMode = PelneTia.ReadOnlyParameters.LogSyncMode.MissingData;
        }
        else if (DeviceMeasures.MissedRowNumberTotal != 0)
        {
            // Next come the gaps the page reports, starting at the first missed row.
            first = DeviceMeasures.FirstMissedRow;
            count = Math.Min(RowsPerBlock, DeviceMeasures.MissedRowNumber);
            DeviceMeasures.SyncMode = PelneTia.ReadOnlyParameters.LogSyncMode.MissingData;
        }
        else if (lowest != 0)
        {
            // Then older rows below the lowest stored one. Example: lowest 250 gives first 150,
            // count 100; lowest 30 gives first 0, count 30.
            count = Math.Min(RowsPerBlock, lowest);
            first = lowest - count;
            DeviceMeasures.SyncMode = PelneTia.ReadOnlyParameters.LogSyncMode.OldData;
        }
        else
        {
            // With no new rows, no gaps and row 0 reached, the sync stops as completed.
            PauseSyncDataLog(true);
            DeviceMeasures.SyncMessage = "Sync completed";
            return;
        }
        // The same block twice means its rows were read but not stored: the sync would not advance.
        if (_stored && _lastBlock == (first, count))
        {
            PauseSyncDataLog(false);
            DeviceMeasures.SyncMessage = "Sync error: rows " + first + "-" + (first + count - 1) + " not stored";
            return;
        }
        // The request is recorded before reading, so the next stored step can compare against it.
        _lastBlock = (first, count);
        DeviceMeasures.SyncBarMax = last;
        // The progress bar counts the stored rows that are not rowDummy placeholders, capped at
        // last.
        DeviceMeasures.SyncBarValue = Math.Min(last, (uint)DeviceMeasures.DataLogRecords.Count(l => l.Errors != DataLogLine.DataLogError.rowDummy));
        DeviceMeasures.SyncMessage = "Sync rows " + first + "-" + (first + count - 1);
        await Connection.OneshotMode(ConnectionManager.OneshotDelayTime.Command);
        List<DataLogLine> rows = await ReadRows(first, count);
        Connection.Start();
        // A failed read pauses the sync instead of stopping it, so Start can retry the same block.
        if (rows.Count == 0)
        {
            PauseSyncDataLog(false);
            DeviceMeasures.SyncMessage = "Sync error: rows " + first + "-" + (first + count - 1) + " not read";
            return;
        }
        foreach (DataLogLine l in rows) DeviceMeasures.DataRecords.Add(l);
        DataManager.NewLinesReady = true;
        Connection.DatalogsRecveived = true;
    }

    /// <summary>
    /// The block size depends on the link: Bluetooth has its own setting.
    /// </summary>
    private uint RowsPerBlock => CommResources.ConnectionType == CommonResources.ConnType.Bluetooth ? CommResources.BTRowToSync : CommResources.RowToSync;

    private async Task<List<DataLogLine>> ReadRows(uint _first, uint _count)
    {
        GetDataLogLines cmd = new GetDataLogLines(Connection.portHandler) { FirstRow = _first, RowsNumber = (ushort)_count };
        // A failed command gives an empty list, which both callers treat as a failed read.
        return ConnectionManager.Ok(await ConnectionManager.Exec(cmd)) ? cmd.Lines : new List<DataLogLine>();
    }

    /// <summary>
    /// Shortcuts to the shared singletons that hold the page, device and connection state.
    /// </summary>
    public PelneTia.ReadOnlyParameters DeviceMeasures => PelneTia.ReadOnlyParameters.Instance;
    public CommonResources CommResources => CommonResources.Instance;
    public UIElements UserInterface => UIElements.Instance;
    public ConnectionManager Connection => ConnectionManager.Instance;
    public DatalogManager DataManager => DatalogManager.Instance;
    public MC608 MC608_Device => MC608.Instance;
}
