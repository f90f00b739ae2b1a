/*
 * Keeps two ZedGraph charts, one for standard converters and one for MC608 devices, in step with
 * log rows from the connected device, from log files and from the SQLite database. When the shared
 * UI raises a connection property, the control registers the device, loads its stored rows, may
 * start a sync and starts a one-second timer. Each tick writes the newly received batch to the
 * database and reloads the view and graph. Opening a file reads binary or delimited text logs
 * straight into the displayed collections, while a separate import parses a text log into the
 * database and moves the file to Backup. Panes, curves, flow limits and the import flag are
 * static, so they are shared across instances.
 */
using CyvaLio.Modbus;
using CyvaLio.Tools;
using CyvaLio.Utility;
using CyvaLio.ViewModels;
using PelneTia;
using MaterialDesignThemes.Wpf;
using Microsoft.Win32;
using UniversalConnect.Memory;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using static UniversalConnect.Modbus.Protocol;
using UniversalConnect.StdCommands;
using ZedGraph;
using static ZedGraph.Axis;
using System.Diagnostics;
using UniversalConnect;
using System.Windows.Media;
using System.Windows.Automation.Text;

namespace CyvaLio
{
    /// <summary>
    /// Logica di interazione per UserControlDataLog.xaml
    /// </summary>
    public partial class UserControlDataLog
    {
        /// <summary>
        /// Holds the settings window so the settings button shows at most one at a time; it is
        /// replaced only after the previous window has unloaded.
        /// </summary>
        private Window DataLogSettingsWindow;
        /// <summary>
        /// Expected row count read from field 1 of a text log's info line during a database import.
        /// It also becomes the migration bar maximum while rows are parsed.
        /// </summary>
        private double LogNumbers;
        /// <summary>
        /// True while redraws may rescale the axes. A zoom on either graph clears it, and the
        /// zoom-out and reset buttons of either graph set it again, so both graphs share one
        /// setting.
        /// </summary>
        private bool RefreshOn = true;

        /// <summary>
        /// Holds the tag editor window so the edit button opens at most one at a time.
        /// </summary>
        private Window EditTagTool;
        /// <summary>
        /// Identity parsed from a text log's header lines by ImportCsvDataLogToDatabase. The IDs
        /// become the database keys for every row that import saves, and the models fill a new
        /// device entry.
        /// </summary>
        private string SensorID;
        private string ConverterID;
        private string SensorModel;
        private string ConverterModel;
        /// <summary>
        /// Working lists rebuilt on every UpdateGraph call: first the displayed rows without the
        /// rowDummy flag, then those rows ordered by timestamp for plotting.
        /// </summary>
        private List<DataLogLine> LogGraphData;
        private List<DataLogLine> LogGraphDataSorted;
        /// <summary>
        /// Rows for the connected sensor loaded when the standard interface comes on.
        /// UpdateLogDatabase and LoadSelectedDataBtn_Click declare local lists with this name and
        /// do not touch this field.
        /// </summary>
        private List<DataLogLine> LogDataFromDB = new List<DataLogLine>();
        /// <summary>
        /// MC608 rows loaded when the MC608 interface comes on, looked up by both converter and
        /// sensor ID.
        /// </summary>
        private List<MBDataLogLine> LogData608FromDB = new List<MBDataLogLine>();

        //Global Vars for DataLogGraph external checkbox
        private bool flowCurveMBIsVisibleIsChecked = false;
        /// <summary>
        /// These flags and the flow flag above mirror the MC608 checkboxes. Their Checked and
        /// Unchecked handlers set them before redrawing, and UpdateGraphMC608 reads the flags
        /// instead of the checkboxes themselves.
        /// </summary>
        private bool totalPosCurveMBIsVisibleIsChecked = false;
        private bool totalNegCurveMBIsVisibleIsChecked = false;
        private bool pcbTempCurveMBIsVisibleIsChecked = false;
        /// <summary>
        /// Row count captured before or during an import. The "Imported N rows" and "Loaded N rows"
        /// messages subtract it, and each of those paths sets it to 0 just before reporting.
        /// </summary>
        private int MemDataLogCount = 0;
        /// <summary>
        /// When OffsetEnable is true, RowOffset is added to every row number read from a standard
        /// text log. ImportDataLogLines clears OffsetEnable at its start.
        /// </summary>
        private bool OffsetEnable = false;
        private uint RowOffset = 0;

        /// <summary>
        /// Size of one binary log row in bytes.
        /// </summary>
        private const long LOGROW_SIZE_DATA = 34;

        public System.Windows.Threading.DispatcherTimer ImportFileTimer = new System.Windows.Threading.DispatcherTimer();
        public string FlowUnit;
        /// <summary>
        /// Culture used for numbers and dates in text logs, so a '.' decimal separator and
        /// month-first dates are read the same on any system locale.
        /// </summary>
        public System.Globalization.CultureInfo graphInvariantCulture = System.Globalization.CultureInfo.InvariantCulture;
        /// <summary>
        /// Dialog window shared by the file-not-found, delete file, delete data and database import
        /// prompts. Each answer handler closes whichever dialog this field refers to at that
        /// moment.
        /// </summary>
        private MessageToolWindow msgTool;
        /// <summary>
        /// File name captured when rename editing starts. Save compares the current name against it
        /// before calling the rename.
        /// </summary>
        private string OldFileName;
        /// <summary>
        /// Converter and sensor header text of the last log parsed, in binary or text form. GetID
        /// and the two model helpers extract IDs and models from these strings.
        /// </summary>
        private string ConverterInfo;
        private string SensorInfo;
        /// <summary>
        /// Date line of a text log. It may carry a file version as its second delimited field.
        /// </summary>
        private string FileDateTime;
        /// <summary>
        /// 0 means row dates are still being probed with the invariant parser. 1 means the fixed
        /// "dd/MM/yyyy HH:mm" format is used for every remaining row.
        /// </summary>
        private uint FileVersion;
        /// <summary>
        /// Info line of a text log: field 1 holds the row count, and fields 3, 5 and 7 hold the
        /// flow, total and board temperature unit names.
        /// </summary>
        private string FileInfo;
        //Graph external curves
        private static GraphPane readingsPane;           // Graph

        /// <summary>
        /// Curves are static, so all instances of this control share them.
        /// </summary>
        private static LineItem flowCurve;               // Flow curve
        /// <summary>
        /// These curves start hidden with hidden legend entries, and flow is then turned on through
        /// its checkbox. UpdateGraph decides T1, T2 and pressure visibility from the log type of
        /// each row.
        /// </summary>
        private static LineItem flowNegCurve;            // Negative Flow curve
        private static LineItem totalPosCurve;           // TotalPositive curve
        private static LineItem totalNegCurve;           // TotalNegative curve
        private static LineItem pcbTempCurve;            // PCBTemp curve
        /// <summary>
        /// The T1, T2 and pressure curves receive points only from rows whose log type carries
        /// those values. Flow rows leave them empty.
        /// </summary>
        private static LineItem tempT1Curve;             // TempT1 curve
        private static LineItem tempT2Curve;             // TempT2 curve
        private static LineItem pressureCurve;           // Pressure curve

        //MC608 
        
        private static GraphPane readingsPaneMB;           // Graph
        
        /// <summary>
        /// The MC608 graph has flow, totals and board temperature only, with no aux temperature or
        /// pressure curves.
        /// </summary>
        private static LineItem flowCurveMB;               // Flow curve
        private static LineItem totalPosCurveMB;           // TotalPositive curve
        private static LineItem totalNegCurveMB;           // TotalNegative curve
        private static LineItem pcbTempCurveMB;            // PCBTemp curve

        /// <summary>
        /// Flow extremes shown in the max, min and delta labels. Both UpdateGraph and
        /// UpdateGraphMC608 feed them through SetMinMax.
        /// </summary>
        public static float MaxFlowValue;
        public static float MinFlowValue;
        public static float DeltaFlowValue;
        // False until SetMinMax has seen a value since the last reset.
        private static bool MinMaxSet;
        

        /// <summary>
        /// While true, the tick handler skips the standard database write. The constructor and the
        /// text import error path set it false.
        /// </summary>
        private static bool ImportRunning;
        /// <summary>
        /// One-second timer created stopped in InitGraph. It is started only when a device
        /// interface comes on, and its tick moves received rows into the database.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer AddGraphDataTimer;

        public UserControlDataLog() //Constructor
        {
            InitializeComponent();

            // Both panes are built before any data arrives. InitGraph also subscribes to
            // UserInterface changes and creates the tick timer, so it must run before a connection
            // event can arrive.
            InitGraph();
            InitGraphMB();
            // Replaces the shared displayed-records collection, so rows shown by an earlier
            // control instance are not carried over.
            DeviceMeasures.DataLogRecords = new ObservableRangeCollection<DataLogLine>();
            ImportRunning = false;
            LoadingMessage.Visibility = Visibility.Collapsed;
            DeviceMeasures.DownloadDataVisibility = Visibility.Collapsed;
            // Readiness flags start false, so the timer cannot write rows until a connection has
            // loaded the device's stored data.
            DataManager.DataManagerReady = false;
            DataManager.LastLogReady = false;
            DeviceMeasures.BinExportEnabled = false;
            // The file buttons stay disabled until a file is picked in the file grid, and the load
            // and delete data buttons until a device is picked in the device table.
            OpenLogFileBtn.IsEnabled = false;
            DeleteLogFileBtn.IsEnabled = false;
            OpeLogFileFolderBtn.IsEnabled = false;
            LoadFileToDatabaseBtn.IsEnabled = false;
            LoadSelectedDataBtn.IsEnabled = false;
            DeleteSelectedDataBtn.IsEnabled = false;
            // Rename controls start in view mode: the name text and Rename button are visible,
            // while the edit box and Save button are hidden.
            FileNameBlock.Visibility = Visibility.Visible;
            RenameFileBox.Visibility = Visibility.Collapsed;
            RenameLogFileButton.Visibility = Visibility.Visible;
            SaveLogFileButton.Visibility = Visibility.Collapsed;

            // Placeholder device and register give the bindings objects with a dashed timestamp
            // before anything has been selected.
            CommResources.DataLogsSelectedDevice = new DatabaseDeviceInfo();
            CommResources.DataLogsSelectedDevice.LastUpdated = "--/--/-- --:--";
            CommResources.OpenRegister = new DatalogManager.LogRegisterView();
            CommResources.OpenRegister.LastUpdated = "--/--/-- --:--";
            CommResources.MigrationToolBarVisibility = Visibility.Collapsed;
            DataContext = new ViewModels.UserControlDataLogViewModel();
        }

        //
        //DataLog Graph
        //

        //********************************************************************** DataLog ***************
        private void InitGraph()
        {
            // The pane and curves are static, so each new instance rebinds them to its own graph
            // control and drops the previous curves.
            readingsPane = dataLogGraphControl.GraphPane;

            // Init info curves
            flowCurve = readingsPane.AddCurve("Flow rate", new PointPairList(), System.Drawing.Color.Blue, SymbolType.None);
            // Every curve starts with an empty point list and no symbols, so it draws as a plain
            // line once UpdateGraph adds points.
            flowNegCurve = readingsPane.AddCurve("Negative Flow rate", new PointPairList(), System.Drawing.Color.Red, SymbolType.None);
            totalPosCurve = readingsPane.AddCurve("Total Positive", new PointPairList(), System.Drawing.Color.Red, SymbolType.None);
            totalNegCurve = readingsPane.AddCurve("Total Negative", new PointPairList(), System.Drawing.Color.Orchid, SymbolType.None);
            pcbTempCurve = readingsPane.AddCurve("Converter Temp.", new PointPairList(), System.Drawing.Color.Orange, SymbolType.None);
            tempT1Curve = readingsPane.AddCurve("Temperature T1", new PointPairList(), System.Drawing.Color.BlueViolet, SymbolType.None);
            tempT2Curve = readingsPane.AddCurve("Temperature T2", new PointPairList(), System.Drawing.Color.LawnGreen, SymbolType.None);
            pressureCurve = readingsPane.AddCurve("Pressure [bar]", new PointPairList(), System.Drawing.Color.DarkSlateGray, SymbolType.None);

            // The X axis holds XDate values. Its minimum starts at the current time, and
            // UpdateGraph moves its maximum to the newest plotted row.
            var startDate = new XDate(DateTime.Now);
            readingsPane.XAxis.Title.Text = "Time";
            readingsPane.XAxis.Type = AxisType.Date;
            readingsPane.XAxis.Scale.Format = "MMM dd HH:mm:ss";
            readingsPane.XAxis.MajorGrid.IsVisible = true;
            readingsPane.XAxis.Scale.Min = startDate;

            readingsPane.YAxis.Title.Text = "Values";
            readingsPane.YAxis.Scale.MajorStepAuto = true;  // Set values auto
            readingsPane.YAxis.Scale.MinorStepAuto = true;
            readingsPane.YAxis.MajorGrid.IsVisible = true;
            // Y limits, steps and format start automatic, so the axis fits whatever curves are
            // visible after each AxisChange.
            readingsPane.YAxis.Scale.MaxAuto = true;
            readingsPane.YAxis.Scale.MinAuto = true;
            readingsPane.YAxis.Scale.MagAuto = true;
            readingsPane.YAxis.Scale.FormatAuto = true;
            readingsPane.YAxis.CrossAuto = true;
            readingsPane.YAxis.Type = AxisType.Linear;

            readingsPane.Title.Text = "Last Data Graph";

            // All four extra curves and their legend entries start hidden. Flow is hidden here
            // too, and the checkbox below turns it on.
            flowCurve.IsVisible = false;
            flowNegCurve.IsVisible = false;
            flowNegCurve.Label.IsVisible = false;
            tempT1Curve.IsVisible = false;
            tempT1Curve.Label.IsVisible = false;
            tempT2Curve.IsVisible = false;
            tempT2Curve.Label.IsVisible = false;
            pressureCurve.IsVisible = false;
            pressureCurve.Label.IsVisible = false;

            // The tick handler writes standard rows only while this flag is true, so a fresh
            // control starts with nothing pending.
            Connection.DatalogsRecveived = false;
            // Connection, MC608 connection and import requests all reach this control through this
            // one subscription.
            UserInterface.PropertyChanged += UserInterface_PropertyChanged;
            // Setting IsChecked raises Checked, which redraws the graph once during
            // initialisation.
            flowCurveIsVisible.IsChecked = true;
            // Draws again after the checkbox change. If the checkbox was already checked, WPF
            // raises no Checked event, so this call still brings the graph in line with the
            // records.
            UpdateGraph();
            // The timer is created and stopped at once. UserInterface_PropertyChanged starts it
            // when a device interface comes on.
            AddGraphDataTimer = new DispatcherTimer();
            AddGraphDataTimer.Interval = new TimeSpan(0, 0, 0, 1);
            AddGraphDataTimer.Tick += AddGraphDataTimer_Tick;
            AddGraphDataTimer.Stop();
            dataLogGraphControl.Refresh();
            // AxisChange recalculates the scales from the current curve data after the first draw.
            dataLogGraphControl.AxisChange();
            dataLogGraphControl.IsShowHScrollBar = false;
            dataLogGraphControl.IsShowVScrollBar = false;
            dataLogGraphControl.IsAutoScrollRange = true;
            // The zoom handler turns off the automatic rescale that later redraws would otherwise
            // apply.
            dataLogGraphControl.ZoomEvent += DataLogGraphControl_ZoomEvent;
        }


        /// <summary>
        /// Any manual zoom stops the automatic rescale on new data.
        /// </summary>
        private void DataLogGraphControl_ZoomEvent(ZedGraphControl sender, ZoomState oldState, ZoomState newState)
        {
            RefreshOn = false;
        }

        //************************************************************************************* MC608 ***************
        private void InitGraphMB()
        {
            // As with the standard graph, the static MC608 pane and curves are rebound to this
            // instance's control.
            readingsPaneMB = dataLogGraphControlMB.GraphPane;

            // Init info curves
            flowCurveMB = readingsPaneMB.AddCurve("Flow rate", new PointPairList(), System.Drawing.Color.Blue, SymbolType.None);
            totalPosCurveMB = readingsPaneMB.AddCurve("Total Positive", new PointPairList(), System.Drawing.Color.Red, SymbolType.None);
            totalNegCurveMB = readingsPaneMB.AddCurve("Total Negative", new PointPairList(), System.Drawing.Color.Orchid, SymbolType.None);
            pcbTempCurveMB = readingsPaneMB.AddCurve("Converter Temp.", new PointPairList(), System.Drawing.Color.Orange, SymbolType.None);

            // Same date axis setup as the standard graph: XDate values starting at the current
            // time.
            var startDate = new XDate(DateTime.Now);
            readingsPaneMB.XAxis.Title.Text = "Time";
            readingsPaneMB.XAxis.Type = AxisType.Date;
            readingsPaneMB.XAxis.Scale.Format = "MMM dd HH:mm:ss";
            readingsPaneMB.XAxis.MajorGrid.IsVisible = true;
            readingsPaneMB.XAxis.Scale.Min = startDate;

            readingsPaneMB.YAxis.Title.Text = "Values";
            readingsPaneMB.YAxis.Scale.MajorStepAuto = true;  // Set values auto
            readingsPaneMB.YAxis.Scale.MinorStepAuto = true;
            readingsPaneMB.YAxis.MajorGrid.IsVisible = true;
            readingsPaneMB.YAxis.Scale.MaxAuto = true;
            readingsPaneMB.YAxis.Scale.MinAuto = true;
            readingsPaneMB.YAxis.Scale.MagAuto = true;
            readingsPaneMB.YAxis.Scale.FormatAuto = true;
            readingsPaneMB.YAxis.CrossAuto = true;
            readingsPaneMB.YAxis.Type = AxisType.Linear;

            readingsPaneMB.Title.Text = "Last Data Graph";

            // Setting the checkbox raises its Checked handler, which sets
            // flowCurveMBIsVisibleIsChecked and redraws. The other MC608 flags stay false, so
            // those curves start hidden.
            flowCurveMB.IsVisible = false;
            flowCurveMBIsVisible.IsChecked = true;
            // Draws once more so the graph matches the current MC608 records even when no Checked
            // event was raised.
            UpdateGraphMC608();
            dataLogGraphControlMB.Refresh();
            dataLogGraphControlMB.AxisChange();
            dataLogGraphControlMB.IsShowHScrollBar = false;
            dataLogGraphControlMB.IsShowVScrollBar = false;
            dataLogGraphControlMB.IsAutoScrollRange = true;
            // The MC608 graph has its own zoom handler, but both handlers clear the same
            // RefreshOn.
            dataLogGraphControlMB.ZoomEvent += DataLogGraphControlMB_ZoomEvent;
        }

        private void DataLogGraphControlMB_ZoomEvent(ZedGraphControl sender, ZoomState oldState, ZoomState newState)
        {
            // Clearing the shared flag here also stops the automatic rescale of the standard
            // graph.
            RefreshOn = false;
        }

        private void UserInterface_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The switch acts only on these three property names. Any other change is ignored.
            switch (e.PropertyName)
            {
                case "UserInterfaceOn":
                    if (UserInterface.UserInterfaceOn)
                    {
                        // On connection the device is registered in the database if it is absent,
                        // with tag "No Tag". Otherwise its stored tag is shown.
                        CommResources.DatalogVisibility = Visibility.Visible;
                        // The lookup uses the connected converter and sensor IDs. An empty result
                        // is taken to mean the device is not yet in the database.
                        List<DatabaseDeviceInfo> DatalogSingleDevice = SqlDataAccess.GetLogsDevicesList(UserInterface.ConverterId.ValAsString, UserInterface.SensorId.ValAsString);
                        if (DatalogSingleDevice.Count == 0)
                        {
                            // Registers the device with a zero row count in the standard log
                            // table, dated now in day/month/year form. The tag and device table
                            // update only when the insert reports success.
                            if (SqlDataAccess.AddLogsDevice(UserInterface.ConverterId.ValAsString, UserInterface.DeviceName.ValAsString, UserInterface.SensorId.ValAsString, UserInterface.SensorModel.ValAsString, "No Tag", 0, CommResources.DataLogsTableName, DateTime.Now.ToString("dd/MM/yyyy HH:mm")))
                            {
                                CommResources.DeviceTag = "No Tag";
                                CommResources.UpdateDeviceTable();
                            }
                        }
                        else
                        {
                            // When several entries match, the first one's tag is shown.
                            CommResources.DeviceTag = DatalogSingleDevice[0].Tag;
                        }
                        // Rows are sorted by row number for the missing-row search, then by
                        // timestamp for the graph.
                        LogDataFromDB = SqlDataAccess.GetLogsList(null, UserInterface.SensorId.ValAsString);
                        // The list was loaded by sensor ID alone, with a null converter argument.
                        // The row-number sort gives SearchMissingRows its expected order.
                        LogDataFromDB.Sort(CommResources.CompareRowRowNumber);
                        // The displayed collection is filled while the list is still in row-number
                        // order. Only the local list is re-sorted by timestamp afterwards, and
                        // UpdateGraph orders rows by time on its own.
                        DeviceMeasures.DataLogRecords.Clear();
                        DeviceMeasures.DataLogRecords.AddRange(LogDataFromDB);
                        DataManager.SearchMissingRows(LogDataFromDB, true);
                        LogDataFromDB.Sort(CommResources.CompareRowTimestamp);
                        UpdateGraph();
                        // With manual sync the user starts sync by hand. Otherwise sync starts
                        // by itself once per session, unless it is already running or completed.
                        if (CommResources.AutoSyncMode == CommonResources.DataSyncMode.Manual)
                        {
                            // Manual mode only enables the sync and reset buttons. No sync is
                            // started here.
                            DeviceMeasures.SyncButtonEnabled = true;
                            DeviceMeasures.ResetSyncButtonEnabled = true;
                        }
                        else
                        {
                            if (!DeviceMeasures.SyncRunning && !CommResources.AutoSyncCompleted)
                            {
                                ViewModels.UserControlDataLogViewModel.Instance.StartSyncDataLog(false);
                            }
                        }
                        // Set only after stored rows are loaded and the sync decision is made. The
                        // standard tick write waits on this flag.
                        DataManager.DataManagerReady = true;
                        // The tick handler only stores rows after DataManagerReady is set here.
                        AddGraphDataTimer.Start();
                    }
                    break;
                case "UserInterfaceMC608On":
                    if ((UserInterface.UserInterfaceMC608On))
                    {
                        // Hidden, not Collapsed, so the standard data log area keeps its layout
                        // space while an MC608 is connected.
                        CommResources.DatalogVisibility = Visibility.Hidden;
                        // The MC608 lookup uses the IDs read from the MC608 device object, not
                        // from UserInterface.
                        List<DatabaseDeviceInfo> DatalogSingleDeviceMB = SqlDataAccess.GetLogsDevicesList(MC608_Device.ConverterID.ValAsString, MC608_Device.SensorId.ValAsString);
                        if (DatalogSingleDeviceMB.Count == 0)
                        {
                            // Same registration as the standard path, but with the converter model
                            // as name and the MC608 table name.
                            if (SqlDataAccess.AddLogsDevice(MC608_Device.ConverterID.ValAsString, MC608_Device.ConverterModel.ValAsString, MC608_Device.SensorId.ValAsString, MC608_Device.SensorModel.ValAsString, "No Tag", 0, CommResources.DataLogsTableMC608Name, DateTime.Now.ToString("dd/MM/yyyy HH:mm")))
                            {
                                CommResources.DeviceTag = "No Tag";
                                CommResources.UpdateDeviceTable();
                            }
                        }
                        else
                        {
                            CommResources.DeviceTag = DatalogSingleDeviceMB[0].Tag;
                        }
                        // Unlike the standard path, MC608 rows are loaded by both converter and
                        // sensor ID.
                        LogData608FromDB = SqlDataAccess.GetLogsListMC608(MC608_Device.ConverterID.ValAsString, MC608_Device.SensorId.ValAsString);
                        // SearchMissingRows608 gets row-number order. The displayed collection
                        // below is filled after the timestamp sort, unlike the standard branch.
                        LogData608FromDB.Sort(CommResources.CompareRowRowNumber608);
                        DataManager.SearchMissingRows608(LogData608FromDB);
                        LogData608FromDB.Sort(CommResources.CompareRowTimestamp608);
                        DeviceMeasures.DataLogRecordsMB.Clear();
                        DeviceMeasures.DataLogRecordsMB.AddRange(LogData608FromDB);

                        // The MC608 graph is drawn from DataLogRecordsMB, which now holds the
                        // stored rows.
                        UpdateGraphMC608();
                        // The same readiness flag and timer serve both device families. The tick
                        // handler picks the branch from RunningKey.
                        DataManager.DataManagerReady = true;
                        AddGraphDataTimer.Start();
                    }
                    break;
                    case "ImportLogFile":
                    if(UserInterface.ImportLogFile)
                    {
                    // Cleared first so the request acts as a one-shot trigger: setting it true
                    // again asks for a new import.
                    UserInterface.ImportLogFile = false;
                    // A name of exactly "--" means no file is open, so the import is skipped.
                    if ((DataManager.DataLogFileName.Contains("--")) && (DataManager.DataLogFileName.Length==2))
                        {
                            // Leaves the handler without showing the file dialog.
                            return;
                        }
                    // With true, the chosen file is read where it is, without copying and without
                    // changing the current log file name.
                    ImportLogLinesFromFile(true);
                    }
                    break;
            }
        }

        /// <summary>
        /// Async tick handler. A RunningKey of 0xFF selects the MC608 path, and anything else
        /// selects the standard converter path.
        /// </summary>
        private async void AddGraphDataTimer_Tick(object? sender, EventArgs e)
        {
            // When RunningKey equals Running, the MC608 branch handles the tick. Every other key
            // takes the standard branch.
            if (DeviceParameters.RunningKey == Parameters.RunningKeys.Running)
            {
                // The MC608 rows are stored only after a download has finished, and the flag is
                // cleared first so one update is handled once.
                if (MC608_Device.DataLogUpdated && !MC608_Device.DataLogDownLoading)
                    {
                        MC608_Device.DataLogUpdated = false;
                        // UpdateMC608LogDatabase returns true on every path, so this block runs
                        // whenever a finished download was flagged.
                        if (await UpdateMC608LogDatabase())
                        {
                            DeviceMeasures.AddRowButtonEnabled = true;
                            DeviceMeasures.SyncButtonEnabled = true;
                            // Export is enabled only when the displayed MC608 collection has rows.
                            if (DeviceMeasures.DataLogRecordsMB.Count != 0)
                                {
                                    DeviceMeasures.BinExportEnabled = true;
                                }
                            // Once per completed download, the sync and download panels are
                            // hidden, settings are re-enabled and the connection's working timer
                            // restarts. Clearing DataLogDownLoaded keeps this from repeating on
                            // later ticks.
                            if (MC608_Device.DataLogDownLoaded)
                                {
                                    DeviceMeasures.SyncPanelVisibility = Visibility.Collapsed;
                                    DeviceMeasures.DownloadDataVisibility = Visibility.Collapsed;
                                    DeviceMeasures.SettingsBtnEnabled = true;
                                    this.Connection.MBWorkingTimerStart();
                                    MC608_Device.DataLogDownLoaded = false;
                                }
                        }
                    }
            }
            else
            {
                // All three must hold: the device's stored data loaded, no import flagged as
                // running, and a received batch pending.
                if ((DataManager.DataManagerReady) && (!ImportRunning) && (this.Connection.DatalogsRecveived))
                {
                    // The timer is stopped while rows are written, so the next tick cannot start a
                    // second write over the same DataRecords. It is restarted only after a
                    // successful update.
                    AddGraphDataTimer.Stop();
                    // The buttons stay disabled while the batch is written, so no row can be added
                    // and no sync started during the write.
                    DeviceMeasures.AddRowButtonEnabled = false;
                    DeviceMeasures.SyncButtonEnabled = false;
                    if (await UpdateLogDatabase())
                    {
                        DeviceMeasures.AddRowButtonEnabled = true;
                        DeviceMeasures.SyncButtonEnabled = true;
                        AddGraphDataTimer.Start();
                        // Clearing the flag makes later ticks wait for the next received batch
                        // before writing again.
                        this.Connection.DatalogsRecveived = false;
                    }
                }

            }
        }

        /// <summary>
        /// Writes the rows just received from the device to SQLite, then reloads all rows for the
        /// sensor into the view. It returns true in every case, so the tick always restarts the
        /// timer.
        /// </summary>
        public async Task<bool> UpdateLogDatabase()
        {
            // Decides whether this batch shows the progress panel.
            bool ViewUpdateDb = false;
            // NewLinesReady is the trigger and is cleared at once, so one batch is handled by one
            // call. With a null ConverterId nothing is written and the method still returns true.
            if (DataManager.NewLinesReady && UserInterface.ConverterId != null)
            {
                DataManager.NewLinesReady = false;
                // An empty batch writes nothing, yet DownloadRowEnabled is still set below.
                if (DeviceMeasures.DataRecords.Count != 0)
                {
                    // The progress panel is shown only for 50 or more rows and only when no sync
                    // is running.
                    if (!DeviceMeasures.SyncRunning && (DeviceMeasures.DataRecords.Count >= 50))
                    {
                        ViewUpdateDb = true;
                    }
                    if (ViewUpdateDb)
                    {
                        DeviceMeasures.SyncPanelVisibility = Visibility.Visible;
                        // Example: 120 received rows give a bar from 0 to 120, and after the 37th
                        // row the text reads "Updating Database 37/120".
                        DeviceMeasures.SyncBarMax = Convert.ToUInt32(DeviceMeasures.DataRecords.Count);
                        DeviceMeasures.SyncBarValue = 0;
                        // A short pause lets the panel draw before the write loop starts.
                        await Task.Delay(100);
                    }
                    // DataRecords is read in its received order. Its rows are cleared only after
                    // the reload below.
                    foreach (DataLogLine line in DeviceMeasures.DataRecords)
                    {
                        // Each row is stored under the connected converter and sensor IDs.
                        SqlDataAccess.AddLog(UserInterface.ConverterId.ValAsString, UserInterface.SensorId.ValAsString, line);
                        if (ViewUpdateDb)
                        {
                            DeviceMeasures.SyncBarValue++;
                            DeviceMeasures.SyncMessage = "Updating Database " + DeviceMeasures.SyncBarValue.ToString() + "/" + DeviceMeasures.SyncBarMax.ToString();
                        }
                        // Yields to the dispatcher after each row so the UI and the progress text
                        // keep updating during long writes.
                        await Task.Delay(1);
                    }
                    // Reloaded by sensor ID alone, so the view shows every stored row for the
                    // sensor, not only this batch.
                    List<DataLogLine> LogDataFromDB = SqlDataAccess.GetLogsList(null, UserInterface.SensorId.ValAsString);
                    // The device entry's row count becomes the reloaded total, e.g. 500 stored
                    // rows plus a batch of 20 gives 520.
                    SqlDataAccess.UpdateRowNumberDevice(UserInterface.ConverterId.ValAsString, UserInterface.SensorId.ValAsString, Convert.ToUInt32(LogDataFromDB.Count));
                    // Missing-row detection needs row-number order. The view and graph then need
                    // timestamp order, so the list is sorted twice.
                    LogDataFromDB.Sort(CommResources.CompareRowRowNumber);
                    DataManager.SearchMissingRows(LogDataFromDB, true);
                    LogDataFromDB.Sort(CommResources.CompareRowTimestamp);
                    // The displayed rows are replaced with the full reloaded list in timestamp
                    // order.
                    DeviceMeasures.DataLogRecords.Clear();
                    DeviceMeasures.DataLogRecords.AddRange(LogDataFromDB);
                    // Refreshes the device table so it shows the new row count.
                    CommResources.UpdateDeviceTable();
                    // The received rows are cleared only after they are stored, so a failure
                    // before this point keeps them for the next tick.
                    DeviceMeasures.DataRecords.Clear();
                    UpdateGraph();
                    // During a sync, each stored batch triggers the next sync step.
                    if (DeviceMeasures.SyncRunning)
                    {
                        ViewModels.UserControlDataLogViewModel.Instance.SyncDataLogRun(true);
                    }
                    if (ViewUpdateDb)
                    {
                        DeviceMeasures.SyncPanelVisibility = Visibility.Collapsed;
                    }
                }
                // Re-enabled whenever new lines were flagged, even when the batch was empty.
                CommResources.DownloadRowEnabled = true;
                return true;
            }
            // Reached when no batch was flagged or ConverterId is null. True keeps the timer
            // running.
            return true;
        }

        /// <summary>
        /// MC608 version of the database update. It uses the same 50-row progress threshold and the
        /// same row-number then timestamp sort.
        /// </summary>
        private async Task<bool> UpdateMC608LogDatabase()
        {
            bool ViewUpdateDb = false;
            // An empty MC608 batch returns true at once and leaves DownloadRowEnabled unchanged.
            if (MC608_Device.DataRecordsMB.Count != 0)
            {
                if (!DeviceMeasures.SyncRunning && (MC608_Device.DataRecordsMB.Count >= 50))
                {
                    ViewUpdateDb = true;
                }
                if (ViewUpdateDb)
                {
                    DeviceMeasures.SyncPanelVisibility = Visibility.Visible;
                    // Example: a batch of 80 rows gives a bar maximum of 80, advanced by one per
                    // stored row.
                    DeviceMeasures.SyncBarMax = Convert.ToUInt32(MC608_Device.DataRecordsMB.Count);
                    DeviceMeasures.SyncBarValue = 0;
                    await Task.Delay(100);
                }
                // A pause of 1 ms after each row keeps the dispatcher responsive while the batch
                // is stored.
                foreach (MBDataLogLine line in MC608_Device.DataRecordsMB)
                {
                    // Rows are stored under the MC608 device's converter and sensor IDs.
                    SqlDataAccess.AddLogMC608(MC608_Device.ConverterID.ValAsString, MC608_Device.SensorId.ValAsString, line);
                    if (ViewUpdateDb)
                    {
                        DeviceMeasures.SyncBarValue++;
                        DeviceMeasures.SyncMessage = "Updating Database " + DeviceMeasures.SyncBarValue.ToString() + "/" + DeviceMeasures.SyncBarMax.ToString();
                    }
                    await Task.Delay(1);
                }
                // Reloaded by both IDs, then sorted by row number for the missing-row search and
                // by timestamp for display.
                List<MBDataLogLine> LogData608FromDB = SqlDataAccess.GetLogsListMC608(MC608_Device.ConverterID.ValAsString, MC608_Device.SensorId.ValAsString);
                SqlDataAccess.UpdateRowNumberDevice(MC608_Device.ConverterID.ValAsString, MC608_Device.SensorId.ValAsString, Convert.ToUInt32(LogData608FromDB.Count));
                LogData608FromDB.Sort(CommResources.CompareRowRowNumber608);
                DataManager.SearchMissingRows608(LogData608FromDB);
                LogData608FromDB.Sort(CommResources.CompareRowTimestamp608);
                DeviceMeasures.DataLogRecordsMB.Clear();
                DeviceMeasures.DataLogRecordsMB.AddRange(LogData608FromDB);
                // The device row count is written twice, first from the database list and then
                // from the displayed collection. Both come from the same list.
                SqlDataAccess.UpdateRowNumberDevice(MC608_Device.ConverterID.ValAsString, MC608_Device.SensorId.ValAsString, Convert.ToUInt32(DeviceMeasures.DataLogRecordsMB.Count));
                CommResources.UpdateDeviceTable();
                // The batch is cleared only after it is stored, so the next download fills an
                // empty list.
                MC608_Device.DataRecordsMB.Clear();
                UpdateGraphMC608();
                // Allows the next row download after the batch is stored.
                CommResources.DownloadRowEnabled = true;
                return true;
            }
            return true;
        }


        /// <summary>
        /// Upadte Graph
        /// </summary>
        private void UpdateGraph()
        {
            // Any exception while drawing is swallowed, so a failed redraw leaves the graph partly
            // cleared.
            try
            {
                // Clear vars
                flowCurve.Clear();
                // Each standard curve and its legend entry follow the checkbox state. A checkbox
                // with a null state would throw into the empty catch below.
                flowCurve.IsVisible = flowCurveIsVisible.IsChecked.Value;
                flowCurve.Label.IsVisible = flowCurveIsVisible.IsChecked.Value;
                totalPosCurve.Clear();
                totalPosCurve.IsVisible = totalPosCurveIsVisible.IsChecked.Value;
                totalPosCurve.Label.IsVisible = totalPosCurveIsVisible.IsChecked.Value;
                totalNegCurve.Clear();
                totalNegCurve.IsVisible = totalNegCurveIsVisible.IsChecked.Value;
                totalNegCurve.Label.IsVisible = totalNegCurveIsVisible.IsChecked.Value;
                pcbTempCurve.Clear();
                pcbTempCurve.IsVisible = pcbTempCurveIsVisible.IsChecked.Value;
                pcbTempCurve.Label.IsVisible = pcbTempCurveIsVisible.IsChecked.Value;

                // The T1, T2 and pressure curves are emptied here, but their visibility is left to
                // the row types in the loop.
                tempT1Curve.Clear();
                tempT2Curve.Clear();
                pressureCurve.Clear();

                // Rebuilt on every redraw from DeviceMeasures.DataLogRecords, so the graph always
                // matches the displayed rows.
                LogGraphData = new List<DataLogLine>();
                LogGraphDataSorted = new List<DataLogLine>();


                // Rows flagged rowDummy exist only to mark gaps. They are kept out of the graph.
                foreach (DataLogLine LogLine in DeviceMeasures.DataLogRecords)
                {
                    if (LogLine.Errors != DataLogLine.DataLogError.rowDummy)
                    {
                        LogGraphData.Add(LogLine);
                    }
                }
                // OrderBy is a stable sort, so rows with equal timestamps keep their order from
                // the collection.
                LogGraphDataSorted = LogGraphData.OrderBy(Line => Line.Timestamp).ToList();
                foreach (DataLogLine LogLine in LogGraphDataSorted)
                {
                    // XDate turns the timestamp into ZedGraph's double date value, which is the X
                    // coordinate for every curve of this row.
                    double T = new XDate(LogLine.Timestamp);
                    // Flow, both totals and board temperature get a point for every non-dummy row,
                    // whatever its log type.
                    flowCurve.AddPoint(T, LogLine.Flow);
                    totalPosCurve.AddPoint(T, LogLine.TotalPositive);
                    totalNegCurve.AddPoint(T, LogLine.TotalNegative);
                    pcbTempCurve.AddPoint(T, LogLine.PCBtemperature);
                    
                    // Visibility of the T1, T2 and pressure curves and of their checkboxes is set
                    // row by row, so the type of the last plotted row decides what stays shown.
                    switch (LogLine.LogType)
                    {
                        // Flow rows carry no aux values, so all three extra curves and their
                        // checkbox, description and color controls collapse. Rows of a type not
                        // listed in this switch add no extra points and leave the extras as the
                        // previous row set them.
                        case DataLogLine.DataLogType.Flow:
                            tempT1Curve.IsVisible = false;
                            tempT1Curve.Label.IsVisible = false;
                            tempT1CurveIsVisible.Visibility = Visibility.Collapsed;
                            tempT1CurveDescription.Visibility = Visibility.Collapsed;
                            tempT1CurveColor.Visibility = Visibility.Collapsed;

                            tempT2Curve.IsVisible = false;
                            tempT2Curve.Label.IsVisible = false;
                            tempT2CurveIsVisible.Visibility = Visibility.Collapsed;
                            tempT2CurveDescription.Visibility = Visibility.Collapsed;
                            tempT2CurveColor.Visibility = Visibility.Collapsed;

                            pressureCurve.IsVisible = false;
                            pressureCurve.Label.IsVisible = false;
                            pressureCurveIsVisible.Visibility = Visibility.Collapsed;
                            pressureCurveDescription.Visibility = Visibility.Collapsed;
                            pressureCurveColor.Visibility = Visibility.Collapsed;

                            break;
                        // Pressure rows plot only the pressure curve among the extras, and it
                        // shows only if its checkbox is checked.
                        case DataLogLine.DataLogType.Pressure:
                            tempT1Curve.IsVisible = false;
                            tempT1Curve.Label.IsVisible = false;
                            tempT1CurveIsVisible.Visibility = Visibility.Collapsed;
                            tempT1CurveDescription.Visibility = Visibility.Collapsed;
                            tempT1CurveColor.Visibility = Visibility.Collapsed;

                            tempT2Curve.IsVisible = false;
                            tempT2Curve.Label.IsVisible = false;
                            tempT2CurveIsVisible.Visibility = Visibility.Collapsed;
                            tempT2CurveDescription.Visibility = Visibility.Collapsed;
                            tempT2CurveColor.Visibility = Visibility.Collapsed;

                            // The checkbox state decides the curve, while the checkbox itself is
                            // made visible so the user can toggle it.
                            pressureCurve.IsVisible = pressureCurveIsVisible.IsChecked.Value;
                            pressureCurve.Label.IsVisible = pressureCurveIsVisible.IsChecked.Value;
                            pressureCurveIsVisible.Visibility = Visibility.Visible;
                            pressureCurveDescription.Visibility = Visibility.Visible;
                            pressureCurveColor.Visibility = Visibility.Visible;
                            
                            pressureCurve.AddPoint(T, LogLine.Pressure);
                            break;
                            
                        // AuxTemper1 rows plot AuxFloat1 on the T1 curve. T2 and pressure are
                        // hidden.
                        case DataLogLine.DataLogType.AuxTemper1:
                            tempT1Curve.IsVisible = tempT1CurveIsVisible.IsChecked.Value;
                            tempT1Curve.Label.IsVisible = tempT1CurveIsVisible.IsChecked.Value;
                            tempT1CurveIsVisible.Visibility = Visibility.Visible;
                            tempT1CurveDescription.Visibility = Visibility.Visible;
                            tempT1CurveColor.Visibility = Visibility.Visible;
                            
                            tempT1Curve.AddPoint(T, LogLine.AuxFloat1);
                            
                            tempT2Curve.IsVisible = false;
                            tempT2Curve.Label.IsVisible = false;
                            tempT2CurveIsVisible.Visibility = Visibility.Collapsed;
                            tempT2CurveDescription.Visibility = Visibility.Collapsed;
                            tempT2CurveColor.Visibility = Visibility.Collapsed;

                            pressureCurve.IsVisible = false;
                            pressureCurve.Label.IsVisible = false;
                            pressureCurveIsVisible.Visibility = Visibility.Collapsed;
                            pressureCurveDescription.Visibility = Visibility.Collapsed;
                            pressureCurveColor.Visibility = Visibility.Collapsed;

                            break;
                        // AuxTemper1Press rows plot AuxFloat1 on T1 and the Pressure value on the
                        // pressure curve. T2 is hidden.
                        case DataLogLine.DataLogType.AuxTemper1Press:
                            tempT1Curve.IsVisible = tempT1CurveIsVisible.IsChecked.Value;
                            tempT1Curve.Label.IsVisible = tempT1CurveIsVisible.IsChecked.Value;
                            tempT1CurveIsVisible.Visibility = Visibility.Visible;
                            tempT1CurveDescription.Visibility = Visibility.Visible;
                            tempT1CurveColor.Visibility = Visibility.Visible;

                            tempT1Curve.AddPoint(T, LogLine.AuxFloat1);

                            tempT2Curve.IsVisible = false;
                            tempT2Curve.Label.IsVisible = false;
                            tempT2CurveIsVisible.Visibility = Visibility.Collapsed;
                            tempT2CurveDescription.Visibility = Visibility.Collapsed;
                            tempT2CurveColor.Visibility = Visibility.Collapsed;

                            pressureCurve.IsVisible = pressureCurveIsVisible.IsChecked.Value;
                            pressureCurve.Label.IsVisible = pressureCurveIsVisible.IsChecked.Value;
                            pressureCurveIsVisible.Visibility = Visibility.Visible;
                            pressureCurveDescription.Visibility = Visibility.Visible;
                            pressureCurveColor.Visibility = Visibility.Visible;

                            pressureCurve.AddPoint(T, LogLine.Pressure);
                            break;
                        // AuxBothTemp rows plot AuxFloat1 on T1 and AuxFloat2 on T2. Pressure is
                        // hidden.
                        case DataLogLine.DataLogType.AuxBothTemp:
                            tempT1Curve.IsVisible = tempT1CurveIsVisible.IsChecked.Value;
                            tempT1Curve.Label.IsVisible = tempT1CurveIsVisible.IsChecked.Value;
                            tempT1CurveIsVisible.Visibility = Visibility.Visible;
                            tempT1CurveDescription.Visibility = Visibility.Visible;
                            tempT1CurveColor.Visibility = Visibility.Visible;

                            tempT1Curve.AddPoint(T, LogLine.AuxFloat1);

                            tempT2Curve.IsVisible = tempT2CurveIsVisible.IsChecked.Value;
                            tempT2Curve.Label.IsVisible = tempT2CurveIsVisible.IsChecked.Value;
                            tempT2CurveIsVisible.Visibility = Visibility.Visible;
                            tempT2CurveDescription.Visibility = Visibility.Visible;
                            tempT2CurveColor.Visibility = Visibility.Visible;

                            // AuxFloat2 is plotted only for this type.
                            tempT2Curve.AddPoint(T, LogLine.AuxFloat2);
                            
                            pressureCurve.IsVisible = false;
                            pressureCurve.Label.IsVisible = false;
                            pressureCurveIsVisible.Visibility = Visibility.Collapsed;
                            pressureCurveDescription.Visibility = Visibility.Collapsed;
                            pressureCurveColor.Visibility = Visibility.Collapsed;

                        break;
                        // AuxTemperPulse rows are drawn like AuxTemper1Press: T1 from AuxFloat1
                        // plus the pressure curve.
                        case DataLogLine.DataLogType.AuxTemperPulse:
                            tempT1Curve.IsVisible = tempT1CurveIsVisible.IsChecked.Value;
                            tempT1Curve.Label.IsVisible = tempT1CurveIsVisible.IsChecked.Value;
                            tempT1CurveIsVisible.Visibility = Visibility.Visible;
                            tempT1CurveDescription.Visibility = Visibility.Visible;
                            tempT1CurveColor.Visibility = Visibility.Visible;

                            tempT1Curve.AddPoint(T, LogLine.AuxFloat1);

                            tempT2Curve.IsVisible = false;
                            tempT2Curve.Label.IsVisible = false;
                            tempT2CurveIsVisible.Visibility = Visibility.Collapsed;
                            tempT2CurveDescription.Visibility = Visibility.Collapsed;
                            tempT2CurveColor.Visibility = Visibility.Collapsed;

                            pressureCurve.IsVisible = pressureCurveIsVisible.IsChecked.Value;
                            pressureCurve.Label.IsVisible = pressureCurveIsVisible.IsChecked.Value;
                            pressureCurveIsVisible.Visibility = Visibility.Visible;
                            pressureCurveDescription.Visibility = Visibility.Visible;
                            pressureCurveColor.Visibility = Visibility.Visible;

                            pressureCurve.AddPoint(T, LogLine.Pressure);
                            break;

                    }
                    // Every plotted row updates the shared flow limits, whatever its type.
                    SetMinMax(LogLine.Flow);
                    // The X range ends at the newest plotted timestamp.
                    readingsPane.XAxis.Scale.Max = T;       // leggo sempre ultima data in tabella
                }

                // Three decimals plus the current flow unit text. For example, a maximum of 12.5
                // shows as "12.500" followed by the unit.
                MaxValueLabel.Text = MaxFlowValue.ToString("F3") + " " + UIElements.Instance.FlowUnitStr;
                MinValueLabel.Text = MinFlowValue.ToString("F3") + " " + UIElements.Instance.FlowUnitStr;
                DeltaValueLabel.Text = DeltaFlowValue.ToString("F3") + " " + UIElements.Instance.FlowUnitStr;

                // While a sync runs, export and add-row stay as the sync left them.
                if (!DeviceMeasures.SyncRunning)
                {
                    DeviceMeasures.BinExportEnabled = true;
                    DeviceMeasures.AddRowButtonEnabled = true;
                }
                // After a manual zoom RefreshOn is false, so new data does not reset the user's
                // view until Zoom Out or Reset is pressed.
                if (RefreshOn)
                {
                    // Invalidate repaints the control, and AutoZoom then rescales both axes to the
                    // new data.
                    dataLogGraphControl.Invalidate();
                    AutoZoom();
                } 
            }
            catch
            {
            }
        }

        /// <summary>
        /// Upadte Graph
        /// </summary>
        private void UpdateGraphMC608()
        {
                // Clear vars
                flowCurveMB.Clear();
                // Visibility comes from the mirrored flags, not from the checkboxes. This method
                // has no try/catch, so an exception while drawing reaches its caller.
                flowCurveMB.IsVisible = flowCurveMBIsVisibleIsChecked;
                flowCurveMB.Label.IsVisible = flowCurveMBIsVisibleIsChecked;
                totalPosCurveMB.Clear();
                totalPosCurveMB.IsVisible = totalPosCurveMBIsVisibleIsChecked;
                totalPosCurveMB.Label.IsVisible = totalPosCurveMBIsVisibleIsChecked;
                totalNegCurveMB.Clear();
                totalNegCurveMB.IsVisible = totalNegCurveMBIsVisibleIsChecked;
                totalNegCurveMB.Label.IsVisible = totalNegCurveMBIsVisibleIsChecked;
                pcbTempCurveMB.Clear();
                pcbTempCurveMB.IsVisible = pcbTempCurveMBIsVisibleIsChecked;
                pcbTempCurveMB.Label.IsVisible = pcbTempCurveMBIsVisibleIsChecked;

                List<MBDataLogLine> LogGraphDataMB = new List<MBDataLogLine>();
                List<MBDataLogLine> LogGraphDataSortedMB = new List<MBDataLogLine>();

                // Every MC608 row is plotted, because this list has no rowDummy filter.
                LogGraphDataMB.AddRange(DeviceMeasures.DataLogRecordsMB);
                LogGraphDataSortedMB = LogGraphDataMB.OrderBy(Line => Line.Timestamp).ToList();

                // For each row in time order, the four curves get a point and the X maximum moves
                // to that row's time.
                foreach (MBDataLogLine LogLineMB in LogGraphDataSortedMB)
                {
                    double T = new XDate(LogLineMB.Timestamp);
                    flowCurveMB.AddPoint(T, LogLineMB.Flow);
                    totalPosCurveMB.AddPoint(T, LogLineMB.TotalPositive);
                    totalNegCurveMB.AddPoint(T, LogLineMB.TotalNegative);
                    pcbTempCurveMB.AddPoint(T, LogLineMB.PCBtemperature);
                    SetMinMax(LogLineMB.Flow);
                    readingsPaneMB.XAxis.Scale.Max = T;       // leggo sempre ultima data in tabella
                }
                
                // The MC608 graph writes the same three labels as the standard graph, so the last
                // redraw of either one decides what they show.
                MaxValueLabel.Text = MaxFlowValue.ToString("F3") + " " + UIElements.Instance.FlowUnitStr;
                MinValueLabel.Text = MinFlowValue.ToString("F3") + " " + UIElements.Instance.FlowUnitStr;
                DeltaValueLabel.Text = DeltaFlowValue.ToString("F3") + " " + UIElements.Instance.FlowUnitStr;
                
                // The same shared RefreshOn controls whether this redraw rescales the MC608 axes.
                if (RefreshOn)
                {
                    dataLogGraphControlMB.Invalidate();
                    AutoZoomMB();
                }
            
        }

        /// <summary>
        /// Settings Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SettingsBtn_Click(object sender, RoutedEventArgs e)
        {
            // At most one settings window at a time. A new one is created only when none exists or
            // the previous one has been closed.
            if (DataLogSettingsWindow == null)
            {
                // The window is centered and shown modeless, so the data log stays usable.
                DataLogSettingsWindow = new DataLogSettings();
                DataLogSettingsWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                DataLogSettingsWindow.Show();
            }
            else
            {
                // IsLoaded turns false after the window has closed, which tells a closed window
                // apart from an open one.
                if (!DataLogSettingsWindow.IsLoaded)
                { 
                    DataLogSettingsWindow = new DataLogSettings();
                    DataLogSettingsWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    DataLogSettingsWindow.Show();
                }
            }
        }

        /// <summary>
        /// Auto Zoom Graph data
        /// </summary>
        public void AutoZoom()
        {
            // Every axis setting goes back to automatic, which undoes a manual zoom. AxisChange
            // then fits the ranges to the curve data before Refresh repaints.
            readingsPane.XAxis.Scale.MinAuto = true;
            readingsPane.XAxis.Scale.MaxAuto = true;
            readingsPane.XAxis.Scale.MajorStepAuto = true;  // Set values auto
            readingsPane.XAxis.Scale.MinorStepAuto = true;
            readingsPane.XAxis.Scale.MagAuto = true;
            readingsPane.XAxis.CrossAuto = true;

            readingsPane.YAxis.Scale.MinAuto = true;
            readingsPane.YAxis.Scale.MaxAuto = true;
            readingsPane.YAxis.Scale.MajorStepAuto = true;  // Set values auto
            readingsPane.YAxis.Scale.MinorStepAuto = true;
            readingsPane.YAxis.Scale.MagAuto = true;
            readingsPane.YAxis.Scale.FormatAuto = true;
            readingsPane.YAxis.CrossAuto = true;
            // The scales are recomputed before repainting, so the repaint uses the new ranges.
            dataLogGraphControl.AxisChange();
            dataLogGraphControl.Refresh();
        }

        /// <summary>
        /// Auto Zoom Graph data MC608
        /// </summary>
        public void AutoZoomMB()
        {
            // Same reset as AutoZoom, applied to the MC608 pane and control.
            readingsPaneMB.XAxis.Scale.MinAuto = true;
            readingsPaneMB.XAxis.Scale.MaxAuto = true;
            readingsPaneMB.XAxis.Scale.MajorStepAuto = true;  // Set values auto
            readingsPaneMB.XAxis.Scale.MinorStepAuto = true;
            readingsPaneMB.XAxis.Scale.MagAuto = true;
            readingsPaneMB.XAxis.CrossAuto = true;

            readingsPaneMB.YAxis.Scale.MinAuto = true;
            readingsPaneMB.YAxis.Scale.MaxAuto = true;
            readingsPaneMB.YAxis.Scale.MajorStepAuto = true;  // Set values auto
            readingsPaneMB.YAxis.Scale.MinorStepAuto = true;
            readingsPaneMB.YAxis.Scale.MagAuto = true;
            readingsPaneMB.YAxis.Scale.FormatAuto = true;
            readingsPaneMB.YAxis.CrossAuto = true;
            dataLogGraphControlMB.AxisChange();
            dataLogGraphControlMB.Refresh();
        }


        private void graphImport_Click(object? sender, RoutedEventArgs e)
        {
            // False makes the picked file the current log file, copied into LogsFolder if it lies
            // elsewhere.
            ImportLogLinesFromFile(false);
        }
        /// <summary>
        /// With _addRow false, a file picked outside LogsFolder is copied there first, overwriting
        /// any file of the same name, and the copy becomes the current log file.
        /// </summary>
        private void ImportLogLinesFromFile(bool _addRow)
        {
            // The dialog offers csv, txt and bin logs, with an all-files option.
            OpenFileDialog openFileDlg = new OpenFileDialog();                  // Create new version of OpenFileDialog
            // Starts in the folder last used for logs. The folder of the picked file is stored
            // back below.
            openFileDlg.InitialDirectory = CommResources.SessionLogsFolder;       // Set folder
            openFileDlg.DefaultExt = "." + CommResources.LogsFileType;
            openFileDlg.Filter = "Log Files(*.csv;*.txt;*.bin)|*.csv;*.txt;*.bin|All files(*.*)|*.*";

            // Display OpenFileDialog by calling ShowDialog method 
            Nullable<bool> result = openFileDlg.ShowDialog();
            // ShowDialog returns a nullable bool. Only an explicit true goes on, so Cancel or
            // closing the dialog does nothing.
            if (result == true)
            {
                // Open document
                string? filename = openFileDlg.FileName;
                if (!_addRow)
                {
                    // The folder test compares path strings, so a path that differs only in letter
                    // case or a trailing separator also counts as outside and is copied.
                    if (Path.GetDirectoryName(openFileDlg.FileName) != CommResources.LogsFolder)
                    {
                        filename = CommResources.LogsFolder + "\\" + Path.GetFileName(openFileDlg.FileName);
                    File.Copy(openFileDlg.FileName, filename, true);
                    }
                    // The original folder is stored, not LogsFolder, so the next dialog opens
                    // where the user picked from.
                    CommResources.SessionLogsFolder = Path.GetDirectoryName(openFileDlg.FileName);
                }
                
                if (!_addRow)
                {
                    // From here on the current log file name and path point at the copy, or at the
                    // original when it was already in LogsFolder.
                    DataManager.DataLogFileName = Path.GetFileName(filename);
                    DataManager.DataLogFilePath = filename;
                }
                
                // ImportDataLogLines is async void, so this returns when the import first awaits.
                // A binary file has no await on its path and is parsed fully before this returns.
                ImportDataLogLines(filename);
            }
        }

        /// <summary>
        /// Async void: exceptions after the first await are not returned to the caller. Parse
        /// errors are reported through messages instead.
        /// </summary>
        private async void ImportDataLogLines(string _file)
        {
            DataLogLine ImportLine;
            MBDataLogLine MBImportLine;
            List<DataLogLine> ImportLines = new List<DataLogLine>();
            List<MBDataLogLine> MBImportLines = new List<MBDataLogLine>();
            byte[] BytesBuffer;
            
            // The message shows for the whole import. It is collapsed at the end, and the text
            // header path also collapses it after its row loop.
            LoadingMessage.Visibility = Visibility.Visible;

            //consider the file may contain a binary data log
            bool IsBin = Path.GetExtension(_file).Contains("bin");

            // Cleared at the start of every import, so no row offset applies unless something sets
            // it again.
            OffsetEnable = false;
            if (IsBin)
            {
                //File contains binary data log
                //LOG FILE TYPE: BIN
                //BIN data log begins with converter and sensor info, then the rows follow
                //Each data log row is a structure composed by 34 bytes
                //The last elements of the file are a couple of strings, reporting units of measure for flow, total and board temperature
                try
                {
                    // Binary layout: an 8-byte ASCII converter field and an 8-byte sensor field,
                    // then fixed 34-byte rows, then a ';'-separated trailer with the flow, total
                    // and board temperature units. The whole file is read into memory before
                    // parsing.
                    BinaryReader reader = new BinaryReader(new FileStream(_file, FileMode.Open, FileAccess.Read));
                    // Creating loading bar
                    loadingBar.IsIndeterminate = false;         // To create loading bar
                    // Value works as the loop cursor below as well as showing progress.
                    loadingBar.Value = 0;                       // Set value 0

                    // Create variables
                    long numBytes = new FileInfo(_file).Length;         //total file length

                    // The bar's range is the file size in bytes, so the cursor counts bytes
                    // against it.
                    loadingBar.Maximum = numBytes;

                    // ReadBytes returns its own array, at most this long, which replaces the one
                    // allocated here.
                    BytesBuffer = new byte[numBytes];
                    // Reading file
                    BytesBuffer = reader.ReadBytes(BytesBuffer.Length);
                    reader.Close();

                    // Byte offset into BytesBuffer. Each field read below moves it forward in file
                    // order.
                    int ByteStep = 0;                       //FILE POINTER INDEX

                    // Each 8-byte header field is decoded as ASCII without trimming.
                    ConverterInfo = System.Text.Encoding.ASCII.GetString(BytesBuffer, ByteStep, 8);
                    ByteStep += 8;
                    SensorInfo = System.Text.Encoding.ASCII.GetString(BytesBuffer, ByteStep, 8);
                    ByteStep += 8;
                    // The progress bar doubles as the parse cursor. The loop below stops once it
                    // comes within 15 of the file length, so the trailer is never read as a row.
                    loadingBar.Value += 24;

                    //DATA_BIN
                    while (loadingBar.Value < (numBytes - 15))
                    {
                        // A fresh row object per 34-byte record.
                        ImportLine = new DataLogLine();

                        // Read row
                        ImportLine.Flow = BitConverter.ToSingle(BytesBuffer, ByteStep);        ByteStep += 4;
                        // BitConverter reads in the machine's byte order, 4 bytes per float.
                        ImportLine.TotalPositive = BitConverter.ToSingle(BytesBuffer, ByteStep); ByteStep += 4;
                        ImportLine.TotalNegative = BitConverter.ToSingle(BytesBuffer, ByteStep); ByteStep += 4;

                        // Date and time take five single bytes in the order hour, minute, day,
                        // month, year, with no seconds.
                        byte Hour = BytesBuffer[ByteStep++];
                        byte Min = BytesBuffer[ByteStep++];
                        byte Day = BytesBuffer[ByteStep++];
                        byte Month = BytesBuffer[ByteStep++];
                        byte Year = BytesBuffer[ByteStep++];
                        // An impossible date, such as month 0 on an erased row, becomes the
                        // default DateTime instead of aborting the whole file.
                        try
                        {
                            // The year is stored as an offset from 2000, so a byte of 24 gives
                            // 2024. Times are read as UTC.
                            ImportLine.Timestamp = new DateTime(2000 + Year, Month, Day, Hour, Min, 0, 0, DateTimeKind.Utc);
                        }
                        catch
                        {
                            // The default DateTime shows as 01/01/0001, the same value the text
                            // import uses to spot empty rows.
                            ImportLine.Timestamp = new DateTime();
                        }
                        byte tempBoard = BytesBuffer[ByteStep++];
                        // Board temperature is stored with a +50 offset, so a raw 75 means 25
                        // degrees.
                        tempBoard -= 50;
                        // The byte result becomes the integer board temperature.
                        ImportLine.PCBtemperature = tempBoard;
                        // Battery voltage is stored in tenths, so a raw 36 means 3.6.
                        ImportLine.BatteryVoltage = Convert.ToSingle(BytesBuffer[ByteStep++]) / 10;
                        // The error byte is cast straight to the flag enum, so the flags keep
                        // their stored bits.
                        ImportLine.Errors = (DataLogLine.DataLogError)BytesBuffer[ByteStep++];
                        // Row number is a 2-byte unsigned value, so binary rows number from 0 to
                        // 65535.
                        ImportLine.RowNumber = BitConverter.ToUInt16(BytesBuffer, ByteStep); ByteStep += 2;
                        ImportLine.AuxFloat1 = BitConverter.ToSingle(BytesBuffer, ByteStep); ByteStep += 4;
                        ImportLine.AuxFloat2 = BitConverter.ToSingle(BytesBuffer, ByteStep); ByteStep += 4;
                        // Battery energy and log type are single bytes. The log type decides which
                        // extra curves UpdateGraph draws.
                        ImportLine.BatteryEnergy = BytesBuffer[ByteStep++];
                        ImportLine.LogType = (DataLogLine.DataLogType)BytesBuffer[ByteStep++];

                        // Two reserved bytes close the 34-byte row: 12 for the three floats, 5 for
                        // the date, 3 for temperature, battery and errors, 2 for the row number, 8
                        // for the aux floats, 2 for energy and type, and these 2.
                        byte Reserved_1 = BytesBuffer[ByteStep++];
                        byte Reserved_2 = BytesBuffer[ByteStep++];

                        // The first row, or any higher row number, sets the highest row. Only a
                        // row that is not a new highest can lower the lowest row.
                        if ((DeviceMeasures.HighestDownloadedRow == 0) || (ImportLine.RowNumber > DeviceMeasures.HighestDownloadedRow))
                        {
                            DeviceMeasures.HighestDownloadedRow = ImportLine.RowNumber;
                        }
                        else if (ImportLine.RowNumber < DeviceMeasures.LowestDownloadedRow)
                        {
                            DeviceMeasures.LowestDownloadedRow = ImportLine.RowNumber;
                        }
                        // Rows are collected in file order and sorted by timestamp after parsing.
                        ImportLines.Add(ImportLine);


                        // Advances the loop cursor by one row. ByteStep has already moved by the
                        // same 34 bytes field by field.
                        loadingBar.Value += LOGROW_SIZE_DATA;                       //LOGROW_SIZE_DATA +=  34 array of bytes
                    }
                    // Shows how many rows the binary file held.
                    UIElements.Instance.LogLastRow_UI = Convert.ToUInt32(ImportLines.Count);

                    // Whatever follows the last row is the units trailer. Fields 0, 1 and 2 are
                    // flow, total and board temperature units.
                    string[] BinDataArr = System.Text.Encoding.ASCII.GetString(BytesBuffer, ByteStep, (int)numBytes - ByteStep).Split(";");

                    // A trailer with fewer than three fields throws here and ends in the catch
                    // below, after the rows were parsed but before they are shown.
                    UIElements.Instance.FlowUnitStr = "[" + BinDataArr[0] + "]";
                    UIElements.Instance.TotUnitStr = "[" + BinDataArr[1] + "]";
                    UIElements.Instance.BoardTUnitStr = "[" + BinDataArr[2] + "]";
                }
                catch (Exception ex)
                {
                    // Parse errors show the exception message and end the import before any rows
                    // reach the view.
                    UserInterface.ShowSystemMSG(ex.Message);
                    return;
                }
            }
            else
            {
                try
                {
                    // The using block closes the file at its end, including on an exception.
                    using (StreamReader reader = new StreamReader(_file))
                    {
                        // An empty file gives null, so the length test below throws into the outer
                        // catch, which shows the message.
                        string ImportStr = await reader.ReadLineAsync();

                        // A one-character first line is the field delimiter. A first line
                        // containing "Converter" means there is no delimiter line and the header
                        // starts at once. Any other first line falls through to the plain ';'
                        // format further down.
                        if ((ImportStr.Length > 0 && ImportStr.Length < 2)||(ImportStr.Contains("Converter")))
                        {
                            // Sized from the first line: a one-character line gives one slot
                            // filled below, while a header line gives a longer array whose first
                            // slot is set to ';'.
                            char[] Delimiter = new char[ImportStr.Length];
                            bool ConverterOnFirstLine;
                            // '@' is not used as a separator. It is mapped to ';' so the
                            // one-character branch below takes ';' as delimiter.
                            if (ImportStr.Contains('@'))
                            { 
                                ImportStr = ";";
                                Delimiter[0] = ';';
                            }

                            // Delimiter was sized from the first line, so length 1 means the first
                            // line held only the delimiter. The next four lines are then
                            // converter, sensor, date/version and file info.
                            if (Delimiter.Length == 1)
                            {
                                // Copies the single delimiter character into Delimiter[0].
                                StringReader del = new StringReader(ImportStr);
                                _ = del.Read(Delimiter, 0, 1);
                                ImportStr = await reader.ReadLineAsync();
                                ConverterInfo = ImportStr;
                                ImportStr = await reader.ReadLineAsync();
                                SensorInfo = ImportStr;
                                ImportStr = await reader.ReadLineAsync();
                                FileDateTime = ImportStr;
                                ImportStr = await reader.ReadLineAsync();
                                FileInfo = ImportStr;
                                // False records that a delimiter line came before the four header
                                // lines.
                                ConverterOnFirstLine = false;
                            }
                            else
                            {
                                // The header-first form always uses ';'.
                                Delimiter[0] = ';';
                                ConverterInfo = ImportStr;
                                ImportStr = await reader.ReadLineAsync();
                                SensorInfo = ImportStr;
                                ImportStr = await reader.ReadLineAsync();
                                FileDateTime = ImportStr;
                                ImportStr = await reader.ReadLineAsync();
                                FileInfo = ImportStr;
                                // Read later only by the MC608 branch, to decide whether
                                // MemDataLogCount is captured.
                                ConverterOnFirstLine = true;
                            }

                            // The date line may carry a version after the delimiter. Without one
                            // the version stays 0 and each row's date format is probed below.
                            string[] dateSplit = FileDateTime.Split(Delimiter[0]);
                            if (dateSplit.Length > 1)
                            {
                                // A non-numeric version throws and ends the import in the outer
                                // catch.
                                FileVersion = Convert.ToUInt32(dateSplit[1]);
                            }
                            else
                            {
                                FileVersion = 0;
                            }

                            // The info line is split with the same delimiter as the rows.
                            string[] split = FileInfo.Split(Delimiter[0]);

                            // Field 1 of the info line is the row count. Fields 3, 5 and 7 are the
                            // flow, total and board temperature units, each read only when the line
                            // has that field.
                            double LogRows = Convert.ToDouble(split[1]);
                            // Units are wrapped in brackets, so a unit field "x" shows as "[x]".
                            if (split.Length > 3) UIElements.Instance.FlowUnitStr = "[" + split[3] + "]";
                            if (split.Length > 5) UIElements.Instance.TotUnitStr = "[" + split[5] + "]";
                            if (split.Length > 7) UIElements.Instance.BoardTUnitStr = "[" + split[7] + "]";

                            // The bar switches from indeterminate to a determinate range for the
                            // row loop.
                            loadingBar.IsIndeterminate = false;
                            loadingBar.Value = 1;
                            loadingBar.Maximum = new FileInfo(_file).Length;

                            //skip column names
                            await reader.ReadLineAsync();

                            // Reads to the end of the file. Each line is split with the file's
                            // delimiter.
                            while ((ImportStr = await reader.ReadLineAsync()) != null)
                            {
                                string[] line = ImportStr.Split(Delimiter[0]);

                                // Any converter header containing "608" selects the MC608 column
                                // layout: time, errors, flow, total +, total -, type, aux1, aux2,
                                // board temp, battery V, battery energy, row number.
                                if (ConverterInfo.Contains("608"))
                                {
                                    // A row that fails to parse, including one with too few
                                    // fields, is dropped by the catch below and the loop goes on.
                                    try
                                    {
                                        if (!ConverterOnFirstLine)
                                        {
                                            // For a file that began with a delimiter line, the
                                            // count of pending MC608 device rows is noted. It is
                                            // set to 0 before the final message.
                                            MemDataLogCount = MC608_Device.DataRecordsMB.Count;
                                        }
                                        // Every MC608 row hides the standard data log area, as on
                                        // an MC608 connection.
                                        CommResources.DatalogVisibility = Visibility.Hidden;
                                        MBImportLine = new MBDataLogLine();
                                        // Version 0 tries an invariant-culture date first. On the
                                        // first failure it switches to version 1, so this row and
                                        // all later rows use the fixed "dd/MM/yyyy HH:mm" format.
                                        if(FileVersion ==0)
                                        {
                                            try
                                        {
                                            // The invariant culture reads month-first dates, such
                                            // as "03/14/2024 10:30".
                                            MBImportLine.Timestamp = DateTime.Parse(line[0], graphInvariantCulture);
                                        }
                                        catch
                                        {
                                            FileVersion = 1;    //file regional version
                                        }
                                        }
                                        if (FileVersion == 1)
                                        {
                                            string dateFormatIta = "dd/MM/yyyy HH:mm";
                                            // Example: "14/03/2024 10:30" gives 14 March. A text
                                            // with seconds makes ParseExact throw, and the row is
                                            // dropped.
                                            MBImportLine.Timestamp = DateTime.ParseExact(line[0], dateFormatIta, graphInvariantCulture);
                                        }
                                        
                                        // An empty field leaves its property at the default.
                                        // Errors and battery energy stay as text in the MC608
                                        // layout.
                                        if (line[1] != "") MBImportLine.Errors = line[1];
                                        if (line[2] != "") MBImportLine.Flow = Convert.ToSingle(line[2], graphInvariantCulture);
                                        if (line[3] != "") MBImportLine.TotalPositive = Convert.ToSingle(line[3], graphInvariantCulture);
                                        if (line[4] != "") MBImportLine.TotalNegative = Convert.ToSingle(line[4], graphInvariantCulture);
                                        // In this layout LogType is a plain number, not a type
                                        // name as in the standard layout.
                                        if (line[5] != "") MBImportLine.LogType = Convert.ToByte(line[5]);
                                        if (line[6] != "") MBImportLine.AuxFloat1 = Convert.ToSingle(line[6], graphInvariantCulture);
                                        if (line[7] != "") MBImportLine.AuxFloat2 = Convert.ToSingle(line[7], graphInvariantCulture);
                                        // The last two characters are a unit suffix. "25°C"
                                        // becomes 25 before conversion.
                                        if (line[8] != "") MBImportLine.PCBtemperature = Convert.ToInt32(line[8].Remove(line[8].Length - 2));
                                        if (line[9] != "") MBImportLine.BatteryVoltage = Convert.ToSingle(line[9], graphInvariantCulture);
                                        if (line[10] != "") MBImportLine.BatteryEnergy = line[10];
                                        // The row number is read only when present, so a row
                                        // without one keeps the default value.
                                        if (line[11] != "") MBImportLine.RowNumber = Convert.ToUInt32(line[11]);

                                        // In text files the first row sets the highest row and
                                        // every later row overwrites the lowest. This assumes the
                                        // file lists rows from highest to lowest.
                                        if (DeviceMeasures.HighestDownloadedRow == 0)
                                        {
                                            DeviceMeasures.HighestDownloadedRow = MBImportLine.RowNumber;
                                        }
                                        else
                                        {
                                            DeviceMeasures.LowestDownloadedRow = MBImportLine.RowNumber;
                                        }
                                        // Collected rows are sorted by timestamp once the whole
                                        // file has been read.
                                        MBImportLines.Add(MBImportLine);
                                    }
                                    catch (Exception ex)
                                    {
                                        string msg = ex.Message;
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        // Captured per row, so the last value is the pending
                                        // standard row count. It is set to 0 before the final
                                        // message.
                                        MemDataLogCount = DeviceMeasures.DataRecords.Count;
                                        // Every standard row shows the standard data log area.
                                        CommResources.DatalogVisibility = Visibility.Visible;
                                        // A default-DateTime timestamp marks an empty row. Those
                                        // rows are skipped entirely.
                                        if (!line[0].Contains("01/01/0001"))
                                        {
                                            ImportLine = new DataLogLine();
                                            // Same date probing as the MC608 branch: invariant
                                            // first, then the fixed format for this row and all
                                            // later rows.
                                            if (FileVersion == 0)
                                            {
                                                try
                                                {
                                                    ImportLine.Timestamp = DateTime.Parse(line[0], graphInvariantCulture);
                                                }
                                                catch
                                                {
                                                    FileVersion = 1;    //file regional version
                                                }
                                            }
                                            if (FileVersion == 1)
                                            {
                                                string dateFormatIta = "dd/MM/yyyy HH:mm";
                                                ImportLine.Timestamp = DateTime.ParseExact(line[0], dateFormatIta, graphInvariantCulture);
                                            }
                                            // Standard layout by column: 0 time, 1 errors, 2 flow,
                                            // 3 total +, 4 total -, 5 type, 6 aux1, 7 aux2, 8
                                            // pressure, 9 board temp, 10 battery V, 11 battery
                                            // energy, 12 row number.
                                            if (line[6] != "") ImportLine.AuxFloat1 = Convert.ToSingle(line[6], graphInvariantCulture);
                                            if (line[7] != "") ImportLine.AuxFloat2 = Convert.ToSingle(line[7], graphInvariantCulture);
                                            // Battery energy is an integer in this layout, unlike
                                            // the MC608 text field.
                                            if (line[11] != "") ImportLine.BatteryEnergy = Convert.ToInt32(line[11]);
                                            if (line[10] != "") ImportLine.BatteryVoltage = Convert.ToSingle(line[10], graphInvariantCulture);
                                            // Error text goes through StringToDataLogError, which
                                            // accepts flag names joined by "--".
                                            if (line[1] != "") ImportLine.Errors = this.StringToDataLogError(line[1]);
                                            if (line[2] != "") ImportLine.Flow = Convert.ToSingle(line[2], graphInvariantCulture);
                                            // The type name decides which extra curves UpdateGraph
                                            // draws for this row.
                                            if (line[5] != "") ImportLine.LogType = this.StringToDataLogType(line[5]);
                                            if (line[9] != "") ImportLine.PCBtemperature = Convert.ToInt32(line[9].Remove(line[9].Length - 2));
                                            if (line[8] != "") ImportLine.Pressure = Convert.ToSingle(line[8], graphInvariantCulture);
                                            // Row number is the one field with no empty check. A
                                            // row without it throws and is dropped.
                                            ImportLine.RowNumber = Convert.ToUInt32(line[12]);
                                            // With the offset on, e.g. RowOffset 1000, a file row
                                            // 5 is stored as 1005.
                                            if (OffsetEnable) ImportLine.RowNumber += RowOffset;
                                            if (line[4] != "") ImportLine.TotalNegative = Convert.ToSingle(line[4], graphInvariantCulture);
                                            if (line[3] != "") ImportLine.TotalPositive = Convert.ToSingle(line[3], graphInvariantCulture);

                                            if (DeviceMeasures.HighestDownloadedRow == 0)
                                            {
                                                DeviceMeasures.HighestDownloadedRow = ImportLine.RowNumber;
                                            }
                                            else
                                            {
                                                DeviceMeasures.LowestDownloadedRow = ImportLine.RowNumber;
                                            }

                                            // Only rows that parsed through every field reach the
                                            // list.
                                            ImportLines.Add(ImportLine);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        string msg = ex.Message;
                                    }
                                }
                                // With a known row count the bar counts rows. Otherwise it counts
                                // characters against the file length.
                                if (LogRows != 0)
                                {
                                    loadingBar.Value += 1;
                                }
                                else
                                {
                                    loadingBar.Value += ImportStr.Length;
                                }
                            }
                            // Hidden here for header-format files. The end of the method hides it
                            // again.
                            LoadingMessage.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            // A first line that is neither a delimiter nor a converter header
                            // clears the flow limits before the scan, so the next redraw seeds
                            // them again.
                            MaxFlowValue = 0;
                            MinFlowValue = 0;
                            MinMaxSet = false;
                            string[] HeaderColumns;
                            char[] LineDelimiters;
                            int DateColumn;
                            // An empty first line means a quoted export with the date at field 19.
                            // Otherwise the date and time sit in fields 4 and 3 and are joined as
                            // "date time".
                            if (ImportStr.Length == 0)
                            {
                                // The header is the second line. If it is missing, Split on null
                                // throws into the outer catch.
                                HeaderColumns = (await reader.ReadLineAsync()).Split(';');
                                // Splitting on quote, ';' and backslash breaks quoted fields
                                // apart, so field indexes count the empty pieces around the quotes
                                // too.
                                LineDelimiters = new char[] { '"', ';', '\\', '"' };
                                DateColumn = 19;
                            }
                            else
                            {
                                // The first line is itself the column header.
                                HeaderColumns = ImportStr.Split(';');
                                LineDelimiters = new char[] { ';' };
                                DateColumn = 4;
                            }
                            try
                            {
                                if (HeaderColumns.Length != 0)
                                {
                                    loadingBar.IsIndeterminate = false;
                                    loadingBar.Value = 1;
                                    loadingBar.Maximum = new FileInfo(_file).Length;
                                    // Starts true so the first line is read. A line after
                                    // StopGraphTime ends the loop.
                                    bool InGraphRange = true;
                                    // '&' evaluates both sides, so a line is always read before
                                    // the range test. Reading stops at the first line after
                                    // StopGraphTime. This branch only moves the progress bar and
                                    // adds no rows.
                                    while (((ImportStr = await reader.ReadLineAsync()) != null) & InGraphRange)
                                    {
                                        string[] fields = ImportStr.Split(LineDelimiters);
                                        // A line whose date field is missing or cannot be parsed
                                        // is ignored and the scan goes on.
                                        try
                                        {
                                            DateTime LineTime;
                                            if (LineDelimiters.Length == 1)
                                            {
                                                // Example: time "10:30" in field 3 and date
                                                // "2024-03-14" in field 4 are parsed together as
                                                // "2024-03-14 10:30".
                                                LineTime = DateTime.Parse(fields[DateColumn] + " " + fields[DateColumn - 1], graphInvariantCulture);
                                            }
                                            else
                                            {
                                                LineTime = DateTime.Parse(fields[DateColumn], graphInvariantCulture);
                                            }
                                            // Lines before StartGraphTime are passed over without
                                            // moving the bar. Lines inside the range move it by
                                            // their length.
                                            if (LineTime < CommResources.StartGraphTime)
                                            {
                                                InGraphRange = true;
                                            }
                                            else if (LineTime > CommResources.StopGraphTime)
                                            {
                                                InGraphRange = false;
                                            }
                                            else
                                            {
                                                loadingBar.Value += ImportStr.Length;
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Covers I/O and header errors: it clears ImportRunning, shows the message and
                    // returns before the view is touched.
                    ImportRunning = false;
                    MessageBox.Show(ex.Message);
                    return;
                }
            }

            // ConverterInfo is the value left by this or an earlier import. It decides which table
            // receives the rows.
            if (ConverterInfo.Contains("608"))
            {
                // The displayed MC608 rows are replaced, not merged, with the imported ones.
                MemDataLogCount = 0;
                DeviceMeasures.DataLogRecordsMB.Clear();
                // After sorting, the "lowest" date is taken from the last element and the
                // "highest" from the first. This relies on the order that CompareRowTimestamp608
                // produces.
                MBImportLines.Sort(CommResources.CompareRowTimestamp608);
                DeviceMeasures.DataLogRecordsMB.AddRange(MBImportLines);
                // Shows how many rows are now displayed.
                UIElements.Instance.LogLastRow_UI = Convert.ToUInt32(DeviceMeasures.DataLogRecordsMB.Count);
                if (DeviceMeasures.DataLogRecordsMB.Count != 0)
                {
                    DeviceMeasures.LowestDownloadedRowDateTime = DeviceMeasures.DataLogRecordsMB[DeviceMeasures.DataLogRecordsMB.Count - 1].Timestamp.ToString("dd/MM/yyyy HH:mm");
                    DeviceMeasures.HighestDownloadedRowDateTime = DeviceMeasures.DataLogRecordsMB[0].Timestamp.ToString("dd/MM/yyyy HH:mm");
                }
                // Redraws the MC608 graph from the replaced collection.
                UpdateGraphMC608();
                // MemDataLogCount was just zeroed, so the reported number is the full imported
                // count.
                UIElements.Instance.ShowSystemMSG("Imported " + (DeviceMeasures.DataLogRecordsMB.Count - MemDataLogCount).ToString() + " rows");
            }
            else
            {
                // The same replacement for standard rows. UpdateGraph then drops rowDummy rows and
                // orders the rest by time on its own.
                MemDataLogCount = 0;
                DeviceMeasures.DataLogRecords.Clear();
                // The same rule applies here: the first and last elements after sorting give the
                // highest and lowest dates.
                ImportLines.Sort(CommResources.CompareRowTimestamp);
                DeviceMeasures.DataLogRecords.AddRange(ImportLines);
                UpdateGraph();
                // Set after the redraw, from the number of rows now displayed.
                UIElements.Instance.LogLastRow_UI = Convert.ToUInt32(DeviceMeasures.DataLogRecords.Count);
                if (DeviceMeasures.DataLogRecords.Count != 0)
                {
                    DeviceMeasures.LowestDownloadedRowDateTime = DeviceMeasures.DataLogRecords[DeviceMeasures.DataLogRecords.Count - 1].Timestamp.ToString("dd/MM/yyyy HH:mm");
                    DeviceMeasures.HighestDownloadedRowDateTime = DeviceMeasures.DataLogRecords[0].Timestamp.ToString("dd/MM/yyyy HH:mm");
                }
                UIElements.Instance.ShowSystemMSG("Imported " + (DeviceMeasures.DataLogRecords.Count - MemDataLogCount).ToString() + " rows");
            }
            // Also hides the loading message for the binary path, which has no other place that
            // hides it.
            LoadingMessage.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Set Min Max y label value
        /// </summary>
        /// <param name="_value"></param>
        private void SetMinMax(double _value)
        {

            // The first value since a reset, zero included, seeds both limits. For flows 2, 5,
            // -1 this gives max 5, min -1, delta 6.
            if (!MinMaxSet)
            {
                MaxFlowValue = (float)_value;
            }
            // Comparisons run in float, so a double flow is rounded before it can widen the range.
            if (MaxFlowValue < (float)_value)
            {
                MaxFlowValue = (float)_value;
            }

            if (!MinMaxSet)
            {
                MinFlowValue = (float)_value;
                MinMaxSet = true;
            }

            // A value below the current minimum lowers it, e.g. a minimum of -1 and a new value of
            // -3 gives -3.
            if (MinFlowValue > (float)_value)
            {
                MinFlowValue = (float)_value;
            }
            // The limits persist across redraws and across both graphs. Only ResetMaxMin_Click or
            // a text import clears them.
            DeltaFlowValue = MaxFlowValue - MinFlowValue;
        }


        /// <summary>
        /// Auto Zoom
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void graphZoomOut_Click(object? sender, RoutedEventArgs e)
        {
            // Zoom Out restores the automatic rescale.
            AutoZoom();
            // Set after AutoZoom, so later redraws rescale as data arrives.
            RefreshOn = true;
        }
        /// <summary>
        /// Reset max min
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ResetMaxMin_Click(object? sender, RoutedEventArgs e)
        {
            // Also restores the standard graph's title.
            readingsPane.Title.Text = "Last Data Graph";
            // Clearing the limits lets the next redraw seed them again from the data.
            MaxFlowValue = 0;
            MinFlowValue = 0;
            DeltaFlowValue = 0;
            MinMaxSet = false;
            RefreshOn = true;
            // The redraw seeds the limits again from the displayed rows and rescales, since
            // RefreshOn is now true.
            UpdateGraph();
        }

        /// <summary>
        /// DataLog Error
        /// </summary>
        /// <param name="_errors"></param>
        private DataLogLine.DataLogError StringToDataLogError(string _errors)
        {
            // Tries the text as an enum expression first. Turning "--" into "," lets
            // "RtcBad--Flow" parse as both flags through Enum.TryParse, and the name scan below
            // runs only when that fails.
            if (Enum.TryParse(_errors.Replace("--", ","), out DataLogLine.DataLogError stored)) return stored;
            string[] charSeparators = { "--" };
            // Errors arrive as flag names joined by "--". Each name found adds its flag value to
            // the byte.
            string[] stringarr = _errors.Split(charSeparators, StringSplitOptions.None);
            // Starts at no flags, so a token naming no known flag adds nothing.
            byte errors = 0;
            foreach (string errorStr in stringarr)
            {
                // A token naming rowDummy contributes only that flag. Other names in the same
                // token are ignored.
                if (errorStr.Contains(nameof(DataLogLine.DataLogError.rowDummy)))
                {
                    errors = (byte)(errors + (byte)DataLogLine.DataLogError.rowDummy);
                }
                else
                {
                    if (errorStr.Contains(nameof(DataLogLine.DataLogError.RtcBad))) { errors = (byte)(errors + (byte)DataLogLine.DataLogError.RtcBad); }
                    if (errorStr.Contains(nameof(DataLogLine.DataLogError.D))) { errors = (byte)(errors + (byte)DataLogLine.DataLogError.D); }
                    if (errorStr.Contains(nameof(DataLogLine.DataLogError.fRAM))) { errors = (byte)(errors + (byte)DataLogLine.DataLogError.fRAM); }
                    if (errorStr.Contains(nameof(DataLogLine.DataLogError.Reference))) { errors = (byte)(errors + (byte)DataLogLine.DataLogError.Reference); }
                    if (errorStr.Contains(nameof(DataLogLine.DataLogError.Temperature))) { errors = (byte)(errors + (byte)DataLogLine.DataLogError.Temperature); }
                    if (errorStr.Contains(nameof(DataLogLine.DataLogError.Flow))) { errors = (byte)(errors + (byte)DataLogLine.DataLogError.Flow); }
                    if (errorStr.Contains(nameof(DataLogLine.DataLogError.Spare_pulse_variant))) { errors = (byte)(errors + (byte)DataLogLine.DataLogError.Spare_pulse_variant); }
                    if (errorStr.Contains(nameof(DataLogLine.DataLogError.Low_Flow_Alarm))) { errors = (byte)(errors + (byte)DataLogLine.DataLogError.Low_Flow_Alarm); }
                    if (errorStr.Contains(nameof(DataLogLine.DataLogError.High_Temp_Alarm))) { errors = (byte)(errors + (byte)DataLogLine.DataLogError.High_Temp_Alarm); }
                    if (errorStr.Contains(nameof(DataLogLine.DataLogError.Batteries_low))) { errors = (byte)(errors + (byte)DataLogLine.DataLogError.Batteries_low); }
                }
            }
            // The summed byte is cast back to the flag enum.
            return (DataLogLine.DataLogError)errors;
        }
        /// <summary>
        /// DataLog Type
        /// </summary>
        /// <param name="_datalogtype"></param>
        /// <returns></returns>
        private DataLogLine.DataLogType StringToDataLogType(string _datalogtype)
        {
            // Checks run in order and the last match wins. "AuxTemper1Press" also contains
            // "AuxTemper1", so its check must stay last. Unknown text gives Flow.
            DataLogLine.DataLogType DataType = DataLogLine.DataLogType.Flow;
            // Each enum ToString gives the member name, so the tests match names inside the text.
            if (_datalogtype.Contains(DataLogLine.DataLogType.Flow.ToString()))
            {
                DataType = DataLogLine.DataLogType.Flow;
            }
            if (_datalogtype.Contains(DataLogLine.DataLogType.AuxBothTemp.ToString()))
            {
                DataType = DataLogLine.DataLogType.AuxBothTemp;
            }
            if (_datalogtype.Contains(DataLogLine.DataLogType.AuxTemperPulse.ToString()))
            {
                DataType = DataLogLine.DataLogType.AuxTemperPulse;
            }
            if (_datalogtype.Contains(DataLogLine.DataLogType.Pressure.ToString()))
            {
                DataType = DataLogLine.DataLogType.Pressure;
            }
            if (_datalogtype.Contains(DataLogLine.DataLogType.AuxTemper1.ToString()))
            {
                DataType = DataLogLine.DataLogType.AuxTemper1;
            }
            if (_datalogtype.Contains(DataLogLine.DataLogType.AuxTemper1Press.ToString()))
            {
                DataType = DataLogLine.DataLogType.AuxTemper1Press;
            }
            return DataType;
        }

        /// <summary>
        /// Zoom out and restart max and min values
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void graphZoomOutMB_Click(object sender, RoutedEventArgs e)
        {
            // Turns the automatic rescale back on for both graphs, since RefreshOn is shared.
            RefreshOn = true;
            AutoZoomMB();
        }

        /// <summary>
        /// Reset max min
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ResetMaxMinMB_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the standard graph, this reset does not clear the max, min or delta values.
            RefreshOn = true;
            // Zooms the MC608 graph back to its full data range.
            AutoZoomMB();
        }

        /// <summary>
        /// Return Only ID
        /// </summary>
        /// <param name="_info"></param>
        private string GetID(string _info)
        {
            // Strings of 8 characters or fewer are returned as they are.
            if (_info.Length > 8)
            {
                int Index = _info.IndexOf('[');
                string Result;
                // Without '[' the ID is everything after ':' with spaces removed, so "Sensor: AB
                // 12" gives "AB12".
                if (Index == -1)
                {
                    Index = _info.IndexOf(':');
                    // Without ':' IndexOf gives -1, so the whole string, with its spaces removed,
                    // becomes the ID.
                    Result = _info.Substring(Index + 1).Replace(@" ", "");
                }
                else
                {
                    // With '[' the ID is the bracket content minus its first 4 characters, so "x
                    // [SN: 1234567]" gives "1234567".
                    Result = _info.Substring(Index + 1);
                    Index = Result.IndexOf(']');
                    Result = Result.Substring(0, Index);
                    // Drops the first four characters inside the bracket. Content shorter than
                    // four characters throws.
                    Result = Result.Substring(4);
                }
                return Result;
            }
            else
            {
                return _info;
            }
        }
        /// <summary>
        /// Return Only Converter model
        /// </summary>
        /// <param name="_info"></param>
        private string GetConverterModel(string _info)
        {
            string Result = "";
            // Info of 8 characters or fewer gives an empty model.
            if (_info.Length > 8)
            {
                int Index = _info.IndexOf('[');
                if (Index != -1)
                {
                    // The model text is assumed to start at character 10 and end one character
                    // before the next '['. Info without '[' gives an empty model.
                    Result = _info.Substring(10, _info.Length - 11);
                    // Example: "Converter ABCD [SN: 12345678]" is cut to "ABCD [SN: 12345678" and
                    // then to "ABCD". The Index-1 drops the space before the bracket.
                    Index = Result.IndexOf('[');
                    Result = Result.Substring(0, Index-1);
                    return Result;
                }
                else
                {
                    return Result;
                }
            }
            else
            {
                return Result;
            }
        }
        /// <summary>
        /// Return Only Sensor model
        /// </summary>
        /// <param name="_info"></param>
        private string GetSensorModel(string _info)
        {
            string Result = "";
            if (_info.Length > 8)
            {
                int Index = _info.IndexOf('[');
                if (Index != -1)
                {
                    // Same rule as the converter model, but the model is assumed to start at
                    // character 7.
                    Result = _info.Substring(7, _info.Length - 11);
                    // Example: "Sensor XY12 [SN: 12345678]" is cut to "XY12 [SN: 12345" and then
                    // to "XY12".
                    Index = Result.IndexOf('[');
                    Result = Result.Substring(0, Index-1);
                    return Result;
                }
                else
                {
                    return Result;
                }
            }
            else
            {
                return Result;
            }
        }
        /// <summary>
        /// Link Update Graph event with checked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void flowCurveIsVisible_Checked(object? sender, RoutedEventArgs e)
        {
            // A full redraw applies the checkbox state. It also rebuilds every point and may
            // rescale.
            UpdateGraph();
        }
        /// <summary>
        /// Link Update Graph event with un checked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void flowCurveIsVisible_Unchecked(object? sender, RoutedEventArgs e)
        {
            // Unchecking takes the same redraw path, so the curve and its legend entry hide.
            UpdateGraph();
        }

        private void RenameLogFileButton_Click(object sender, RoutedEventArgs e)
        {
            // A name of exactly "--" means no file is open, so there is nothing to rename.
            if ((DataManager.DataLogFileName.Contains("--")) && (DataManager.DataLogFileName.Length == 2))
            {
                return;
            }
            OldFileName = DataManager.DataLogFileName;
            // Renaming is blocked during a sync. OldFileName is kept so Save can tell whether the
            // name changed.
            if (DeviceMeasures.SyncRunning) return;
            // Swaps the name text for the edit box, and the Rename button for Save.
            FileNameBlock.Visibility = Visibility.Collapsed;
            RenameFileBox.Visibility = Visibility.Visible;
            RenameLogFileButton.Visibility = Visibility.Collapsed;
            SaveLogFileButton.Visibility = Visibility.Visible;
        }

        private void SaveLogFileButton_Click(object? sender, RoutedEventArgs e)
        {
            FileNameBlock.Visibility = Visibility.Visible;
            RenameFileBox.Visibility = Visibility.Collapsed;
            RenameLogFileButton.Visibility = Visibility.Visible;
            SaveLogFileButton.Visibility = Visibility.Collapsed;
            // Compares the name property with the value captured at edit start. RenameLogFile then
            // gets the edit box text.
            if (!OldFileName.Equals(DataManager.DataLogFileName))
            {
                DataManager.RenameLogFile(RenameFileBox.Text);
            }
        }

        private void DatalogFileGrid_SelectionChanged(object? sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A cleared selection casts to null, so OpenRegister becomes null while the
                // buttons stay enabled. Each button handler checks OpenRegister for null.
                CommResources.OpenRegister = (DatalogManager.LogRegisterView)DatalogFileGrid.SelectedItem;
                OpenLogFileBtn.IsEnabled = true;
                DeleteLogFileBtn.IsEnabled = true;
                OpeLogFileFolderBtn.IsEnabled = true;
                LoadFileToDatabaseBtn.IsEnabled = true;
            }
            catch { }
        }
        

        private void OpenLogFileBtn_Click(object sender, RoutedEventArgs e)
        {
            if (CommResources.OpenRegister != null)
            {
                // A missing file leads to the remove-from-list prompt instead of an import.
                if (File.Exists(CommResources.OpenRegister.LogFilePath))
                {
                    // While a device interface is active, opening a file does not replace the
                    // current log file name.
                    if (!UserInterface.MainUserInterfaceOn)
                    {
                        DataManager.DataLogFileName = CommResources.OpenRegister.LogFileName;
                        DataManager.DataLogFilePath = CommResources.OpenRegister.LogFilePath;
                    }
                    MemDataLogCount = DeviceMeasures.DataRecords.Count;
                    // Starts the async import and returns. The file is read where it is, without
                    // copying.
                    ImportDataLogLines(CommResources.OpenRegister.LogFilePath);
                    return;
                }
                    MessageToolParams.Result = MessageTool.MessageBoxResult.None;
                    MessageToolParams.Icon = PackIconKind.Delete;
                    MessageToolParams.Title = "File not found";
                    MessageToolParams.Message = "File " + CommResources.OpenRegister.LogFileName + " not found\r\nRemove from list?";
                    // The handler is attached before the dialog opens and detaches itself on the
                    // answer.
                    MessageToolParams.PropertyChanged += RemoveReg_PropertyChanged;
                    msgTool = new MessageToolWindow();
                    msgTool.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    msgTool.Show();
                
            }
        }

       
        private void RemoveReg_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            
             if (e.PropertyName == "Result")
            {
                    // The handler unsubscribes on the first Result change, so one dialog answer is
                    // acted on only once. The same rule applies to the other dialog handlers.
                    MessageToolParams.PropertyChanged -= RemoveReg_PropertyChanged;
                    switch (MessageToolParams.Result)
                    {
                        case MessageTool.MessageBoxResult.OK:
                            // A new LogRegister is built from the selected entry's fields.
                            // List.Remove matches through Equals, so the matching depends on how
                            // LogRegister compares.
                            var reg = new DatalogManager.LogRegister();
                            reg.ConverterID = CommResources.OpenRegister.ConverterID;
                            reg.SensorID = CommResources.OpenRegister.SensorID;
                            reg.LogFileName = CommResources.OpenRegister.LogFilePath;
                            reg.HighestDownloadedRow = CommResources.OpenRegister.HighestDownloadedRow;
                            reg.LowestDownloadedRow = CommResources.OpenRegister.LowestDownloadedRow;

                        // The register update and the message follow the Remove call whatever it
                        // returned.
                        DataManager.DataLogRegister.Remove(reg);
                        DataManager.UpdateDataLogRegister();
                        UIElements.Instance.ShowSystemMSG("File Removed");
                        msgTool.Close();
                        break;
                            case MessageTool.MessageBoxResult.Cancelled:
                                msgTool.Close();
                                break;
                        }
                    }
                   
                }

        private void DeleteLogFileBtn_Click(object sender, RoutedEventArgs e)
        {
            if (CommResources.OpenRegister != null)
            {
                MessageToolParams.Result = MessageTool.MessageBoxResult.None;
                MessageToolParams.Icon = PackIconKind.Trash;
                MessageToolParams.Title = "Delete Log File";
                // The prompt shows only the file name part of the path.
                MessageToolParams.Message = "Delete " + Path.GetFileName(CommResources.OpenRegister.LogFileName) + " ?";
                MessageToolParams.PropertyChanged += MsgTollCfg_PropertyChanged;
                msgTool = new MessageToolWindow();
                msgTool.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                msgTool.Show();
            }
        }
        private async void MsgTollCfg_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Result")
            {
                MessageToolParams.PropertyChanged -= MsgTollCfg_PropertyChanged;
                switch (MessageToolParams.Result)
                {
                    case MessageTool.MessageBoxResult.OK:
                        try
                        {
                            // The file is deleted before the list reloads. When LoadLogsFiles
                            // reports success, the converter filter is cleared and applied again.
                            File.Delete(CommResources.OpenRegister.LogFilePath);
                            if(await CommResources.LoadLogsFiles())
                            {
                                CommResources.LogsFilesFilterConverterID = "";
                                CommResources.LogsFilesFilterExecByConverterID();
                            }
                            UIElements.Instance.ShowSystemMSG("File Deleted");
                        }
                        catch (Exception ex)
                        {
                            // A delete or reload error shows as a system message, and the dialog
                            // still closes.
                            UIElements.Instance.ShowSystemMSG(ex.Message);
                        }
                        msgTool.Close();
                        break;
                    case MessageTool.MessageBoxResult.Cancelled:
                        msgTool.Close();
                        break;
                }
            }


        }

        private void totalPosCurveMBIsVisible_Checked(object sender, RoutedEventArgs e)
        {
            // Mirrors the checkbox into the flag UpdateGraphMC608 reads, then redraws. The other
            // MC608 handlers below do the same for their curves.
            totalPosCurveMBIsVisibleIsChecked = true;
            UpdateGraphMC608();
        }

        private void totalPosCurveMBIsVisible_Unchecked(object sender, RoutedEventArgs e)
        {
            totalPosCurveMBIsVisibleIsChecked = false;
            UpdateGraphMC608();
        }

        private void totalNegCurveMBIsVisible_Checked(object sender, RoutedEventArgs e)
        {
            totalNegCurveMBIsVisibleIsChecked = true;
            UpdateGraphMC608();
        }


        private void totalNegCurveMBIsVisible_Unchecked(object sender, RoutedEventArgs e)
        {
            totalNegCurveMBIsVisibleIsChecked = false;
            UpdateGraphMC608();
        }

        private void pcbTempCurveMBIsVisible_Checked(object sender, RoutedEventArgs e)
        {
            pcbTempCurveMBIsVisibleIsChecked = true;
            UpdateGraphMC608();
        }

        private void pcbTempCurveMBIsVisible_Unchecked(object sender, RoutedEventArgs e)
        {
            pcbTempCurveMBIsVisibleIsChecked = false;
            UpdateGraphMC608();
        }

        private void OpeLogFileFolderBtn_Click(object sender, RoutedEventArgs e)
        {
            if (CommResources.OpenRegister != null)
            {
                string? folderName = Path.GetDirectoryName(CommResources.OpenRegister.LogFilePath);
                try
                {
                    // Opens Windows Explorer from the WINDIR folder on the log's directory. A
                    // failure to start shows its message.
                    Process.Start(Environment.GetEnvironmentVariable("WINDIR") + "\\explorer.exe", folderName);
                }
                catch (Exception errorMessage)
                {
                    MessageBox.Show(errorMessage.Message);
                }
            }
        }

        private void LogsFilterBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Stores the filter text and applies it again on every keystroke.
            CommResources.LogsFilesFilterConverterID = LogsFilterBox.Text;
            CommResources.LogsFilesFilterExecByConverterID();
        }

        private void LogsSensorFilterBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Filters the file list by sensor ID as the text changes.
            CommResources.LogsFilesFilterSensorID = LogsSensorFilterBox.Text;
            CommResources.LogsFilesFilterExecBySensorID();
        }

        private void LogsFileFilterBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Filters the file list by file name as the text changes.
            CommResources.LogsFilesFilterFileName = LogsFileFilterBox.Text;
            CommResources.LogsFilesFilterExecByFileName();
        }

        private void SaveDeviceTagBtn_Click(object sender, RoutedEventArgs e)
        {
            // The tag is saved for the connected device's IDs, not for the device selected in the
            // table.
            if (SqlDataAccess.UpdateTagDevice(UserInterface.ConverterId.ValAsString, UserInterface.SensorId.ValAsString, CommResources.DeviceTag))
            {
                UIElements.Instance.ShowSystemMSG("Tag Updated");
            }
            else
            {
                UIElements.Instance.ShowSystemMSG("Tag Update Error");
            }
        }

        private void DatalogDeviceTableGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // An item that is not a DatabaseDeviceInfo gives null here, and the buttons are
            // enabled anyway.
            CommResources.DataLogsSelectedDevice = DatalogDeviceTableGrid.SelectedItem as DatabaseDeviceInfo;
            LoadSelectedDataBtn.IsEnabled = true;
            DeleteSelectedDataBtn.IsEnabled = true;
        }

        private void LoadSelectedDataBtn_Click(object sender, RoutedEventArgs e)
        {
            // The table name decides the layout. Devices stored in the MC608 table load into the
            // MC608 collection and graph.
            if (!CommResources.DataLogsSelectedDevice.DataTable.Contains("MC608"))
            {
                CommResources.DatalogVisibility = Visibility.Visible;
                // Loaded by the selected converter and sensor IDs. An empty result leaves the view
                // unchanged.
                List<DataLogLine> LogDataFromDB = SqlDataAccess.GetLogsList(CommResources.DataLogsSelectedDevice.ConverterID, CommResources.DataLogsSelectedDevice.SensorID);
                if (LogDataFromDB.Count != 0)
                {
                    MemDataLogCount = 0;
                    DeviceMeasures.DataLogRecords.Clear();
                    // Timestamp order is needed because the lowest and highest dates below are
                    // read from the list ends.
                    LogDataFromDB.Sort(CommResources.CompareRowTimestamp);
                    DeviceMeasures.DataLogRecords.AddRange(LogDataFromDB);
                    UpdateGraph();
                    // Shows the number of rows now displayed.
                    UserInterface.LogLastRow_UI = Convert.ToUInt32(DeviceMeasures.DataLogRecords.Count);
                    // This depends on CompareRowTimestamp order: the last element is shown as
                    // lowest and the first as highest.
                    DeviceMeasures.LowestDownloadedRowDateTime = DeviceMeasures.DataLogRecords[DeviceMeasures.DataLogRecords.Count - 1].Timestamp.ToString("dd/MM/yyyy HH:mm");
                    DeviceMeasures.HighestDownloadedRowDateTime = DeviceMeasures.DataLogRecords[0].Timestamp.ToString("dd/MM/yyyy HH:mm");
                    UIElements.Instance.ShowSystemMSG("Loaded " + (DeviceMeasures.DataLogRecords.Count - MemDataLogCount).ToString() + " rows");
                    // Export is enabled once rows are displayed.
                    DeviceMeasures.BinExportEnabled = true;
                }
            }
            else
            {
                // MC608 data hides the standard area, the same as on an MC608 connection.
                CommResources.DatalogVisibility = Visibility.Hidden;
                // The MC608 rows load from their own table by the selected IDs.
                List<MBDataLogLine> LogData608FromDB = SqlDataAccess.GetLogsListMC608(CommResources.DataLogsSelectedDevice.ConverterID, CommResources.DataLogsSelectedDevice.SensorID);
                if (LogData608FromDB.Count > 0)
                {
                    MemDataLogCount = 0;
                    DeviceMeasures.DataLogRecordsMB.Clear();
                    LogData608FromDB.Sort(CommResources.CompareRowTimestamp608);
                    DeviceMeasures.DataLogRecordsMB.AddRange(LogData608FromDB);                
                    UserInterface.LogLastRow_UI = Convert.ToUInt32(DeviceMeasures.DataLogRecordsMB.Count);
                    DeviceMeasures.LowestDownloadedRowDateTime = DeviceMeasures.DataLogRecordsMB[DeviceMeasures.DataLogRecordsMB.Count - 1].Timestamp.ToString("dd/MM/yyyy HH:mm");
                    DeviceMeasures.HighestDownloadedRowDateTime = DeviceMeasures.DataLogRecordsMB[0].Timestamp.ToString("dd/MM/yyyy HH:mm");
                    // The MC608 graph is drawn after the date labels are set.
                    UpdateGraphMC608();
                    UIElements.Instance.ShowSystemMSG("Loaded " + (DeviceMeasures.DataLogRecordsMB.Count-MemDataLogCount).ToString() + " rows");
                    DeviceMeasures.BinExportEnabled = true;
                }
            }
        }

        private void DeleteSelectedDataBtn_Click(object sender, RoutedEventArgs e)
        {
            if (CommResources.DataLogsSelectedDevice != null)
            {
                MessageToolParams.Result = MessageTool.MessageBoxResult.None;
                MessageToolParams.Icon = PackIconKind.Trash;
                MessageToolParams.Title = "Delete Log Data";
                MessageToolParams.Message = "Delete selected data?";
                MessageToolParams.PropertyChanged += DeleteSelectedData_PropertyChanged;
                msgTool = new MessageToolWindow();
                msgTool.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                msgTool.Show();
            }
        }

        private void DeleteSelectedData_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Result")
            {
                MessageToolParams.PropertyChanged -= DeleteSelectedData_PropertyChanged;
                switch (MessageToolParams.Result)
                {
                    case MessageTool.MessageBoxResult.OK:
                        bool res = false;
                        if (CommResources.DataLogsSelectedDevice.DataTable.Contains("MC608"))
                        {
                            // Log rows are deleted by sensor ID alone, with a null converter
                            // argument, so all rows for that sensor go.
                            if (SqlDataAccess.DeleteData(CommResources.DataLogsTableMC608Name, null, CommResources.DataLogsSelectedDevice.SensorID))
                            {
                                res = true;
                            }
                        }
                        else
                        {
                            if (SqlDataAccess.DeleteData(CommResources.DataLogsTableName, null, CommResources.DataLogsSelectedDevice.SensorID))
                            {
                                res = true;
                            }
                        }
                        // The device row is deleted only if its log rows were deleted first.
                        if (res)
                        {
                            // The device entry is deleted by the same sensor ID, and the table
                            // refreshes only if that delete reports success.
                            if (SqlDataAccess.DeleteData(CommResources.DataLogsDevicesTableName, null, CommResources.DataLogsSelectedDevice.SensorID))
                            {
                                CommResources.UpdateDeviceTable();
                            }
                        }
                        msgTool.Close();
                        break;
                    case MessageTool.MessageBoxResult.Cancelled:
                        msgTool.Close();
                        break;
                }
            }
        }

        private void LogsDataConverterFilterBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The device table is filtered by converter ID on every text change.
            CommResources.LogsDataFilterConverterID = LogsDataConverterFilterBox.Text;
            CommResources.LogsDataFilterExecByConverterID();
        }

        private void LogsDataSensorFilterBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The device table is filtered by sensor ID on every text change.
            CommResources.LogsDataFilterSensorID = LogsDataSensorFilterBox.Text;
            CommResources.LogsDataFilterExecBySensorID();
        }

        private void LogsDataTagFilterBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The device table is filtered by tag on every text change.
            CommResources.LogsDataFilterTag = LogsDataTagFilterBox.Text;
            CommResources.LogsDataFilterExecByTag();
        }

        private void flowCurveMBIsVisible_Checked(object sender, RoutedEventArgs e)
        {
            // Same mirror-then-redraw pattern as the other MC608 checkboxes.
            flowCurveMBIsVisibleIsChecked = true;
            UpdateGraphMC608();
        }

        private void flowCurveMBIsVisible_Unchecked(object sender, RoutedEventArgs e)
        {
            flowCurveMBIsVisibleIsChecked = false;
            UpdateGraphMC608();
        }

        private void LoadFileToDatabaseBtn_Click(object sender, RoutedEventArgs e)
        {
            if (CommResources.OpenRegister != null)
            {
                MessageToolParams.Result = MessageTool.MessageBoxResult.None;
                MessageToolParams.Icon = PackIconKind.Trash;
                MessageToolParams.Title = "Import Log Data";
                MessageToolParams.Message = "Import selected data to the DataBase?";
                // The answer handler runs the import after the user confirms.
                MessageToolParams.PropertyChanged += LoadFileToDatabase_PropertyChanged;
                msgTool = new MessageToolWindow();
                msgTool.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                msgTool.Show();
            }
        }



        private async void LoadFileToDatabase_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Result")
            {
                MessageToolParams.PropertyChanged -= LoadFileToDatabase_PropertyChanged;
                switch (MessageToolParams.Result)
                {
                    case MessageTool.MessageBoxResult.OK:
                        // The dialog closes before the long import starts.
                        msgTool.Close();
                        // The migration bar shows parse and save progress for the import.
                        CommResources.MigrationToolBarVisibility = Visibility.Visible;
                        OpenLogFileBtn.IsEnabled = false;
                        DeleteLogFileBtn.IsEnabled = false;
                        OpeLogFileFolderBtn.IsEnabled = false;
                        LoadFileToDatabaseBtn.IsEnabled = false;
                        // The file buttons stay disabled until the import finishes, so the same
                        // file cannot be opened, deleted or imported twice at once.
                        if (await ImportCsvDataLogToDatabase(CommResources.OpenRegister.LogFilePath))
                        {
                            UserInterface.ShowSystemMSG("File Data Imported");
                        }
                        else
                        {
                            UserInterface.ShowSystemMSG("Error Importing File Data");
                        }
                        // The toolbar hides and the file buttons come back whether or not the
                        // import succeeded.
                        CommResources.MigrationToolBarVisibility = Visibility.Collapsed;
                        OpenLogFileBtn.IsEnabled = true;
                        DeleteLogFileBtn.IsEnabled = true;
                        OpeLogFileFolderBtn.IsEnabled = true;
                        LoadFileToDatabaseBtn.IsEnabled = true;
                        break;
                    case MessageTool.MessageBoxResult.Cancelled:
                        msgTool.Close();
                        break;
                }
            }
        }

        private void EditTagBtn_Click(object sender, RoutedEventArgs e)
        {
            // Needs a selected device with a table name. Otherwise the click does nothing.
            if (CommResources.DataLogsSelectedDevice != null && CommResources.DataLogsSelectedDevice.DataTable != null)
            {
                if (EditTagTool == null)
                {
                    EditTagTool = new ChangeDeviceTag();
                    EditTagTool.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    EditTagTool.Show();
                }
                else
                {
                    // A closed editor is replaced by a new one. An open one is left as it is.
                    if (!EditTagTool.IsLoaded)
                    { 
                        EditTagTool = new ChangeDeviceTag();
                        EditTagTool.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        EditTagTool.Show();
                    }
                
                }
            }
        }

        /// <summary>
        /// Parses a text log and appends its rows to the database. On success the file is moved to
        /// the Backup folder and the device row is created or its row count updated.
        /// </summary>
        private async Task<bool> ImportCsvDataLogToDatabase(string _file)
        {
            List<DataLogLine> ImportLines = new List<DataLogLine>();
            List<MBDataLogLine> MBImportLines = new List<MBDataLogLine>();
            // Backup sits inside LogsFolder and is created on first use after a successful parse.
            string BackupFolder = CommResources.LogsFolder + @"\Backup";
            // Start of the span added to the total elapsed time at the end.
            DateTime StartImportTime = DateTime.Now;
            
            try
            {
                using (StreamReader reader = new StreamReader(_file))
                {
                    string ImportStr = await reader.ReadLineAsync();
                    // Same header detection as ImportDataLogLines: a one-character delimiter line
                    // or a line containing "Converter". Anything else is rejected as unsupported.
                    if ((ImportStr.Length > 0 && ImportStr.Length < 2) || (ImportStr.Contains("Converter")))
                    {
                        char[] Delimiter = new char[ImportStr.Length];
                        if (ImportStr.Contains('@'))
                        {
                            ImportStr = ";";
                            Delimiter[0] = ';';
                        }
                        // As in the file import, one slot means the first line held only the
                        // delimiter, and four header lines follow it.
                        if (Delimiter.Length == 1)
                        {
                            StringReader del = new StringReader(ImportStr);
                            _ = del.Read(Delimiter, 0, 1);
                            ImportStr = await reader.ReadLineAsync();
                            ConverterInfo = ImportStr;
                            ImportStr = await reader.ReadLineAsync();
                            SensorInfo = ImportStr;
                            ImportStr = await reader.ReadLineAsync();
                            FileDateTime = ImportStr;
                            ImportStr = await reader.ReadLineAsync();
                            FileInfo = ImportStr;
                        }
                        else
                        {
                            Delimiter[0] = ';';
                            ConverterInfo = ImportStr;
                            ImportStr = await reader.ReadLineAsync();
                            SensorInfo = ImportStr;
                            ImportStr = await reader.ReadLineAsync();
                            FileDateTime = ImportStr;
                            ImportStr = await reader.ReadLineAsync();
                            FileInfo = ImportStr;
                        }

                        // The version after the delimiter on the date line chooses the date
                        // format. Without one, dates are probed row by row.
                        string[] dateSplit = FileDateTime.Split(Delimiter[0]);
                        if (dateSplit.Length > 1)
                        {
                            // A non-numeric version throws into the outer catch, and the import
                            // returns false.
                            FileVersion = Convert.ToUInt32(dateSplit[1]);
                        }
                        else
                        {
                            FileVersion = 0;
                        }

                        // Only files whose converter header names one of these four models are
                        // accepted.
                        if ((!ConverterInfo.Contains("608")) && (!ConverterInfo.Contains("406")) && (!ConverterInfo.Contains("M10")) && (!ConverterInfo.Contains("7000")))
                        {
                            UIElements.Instance.ShowSystemMSG("Errore: Non è presente il modello del convertitore");
                            return false;
                        }
                        // IDs and models are taken from the header lines. See GetID and the model
                        // helpers for the shapes they expect.
                        SensorID = GetID(SensorInfo);
                        SensorModel = GetSensorModel(SensorInfo);
                        ConverterID = GetID(ConverterInfo);
                        ConverterModel = GetConverterModel(ConverterInfo);
                        // Sensor IDs shorter than 7 characters are rejected before any row is
                        // read.
                        if (SensorID.Length < 7)
                        {
                            // The message shows the rejected ID, and nothing has been saved at
                            // this point.
                            UIElements.Instance.ShowSystemMSG("Errore: Matricola sensore non valida: " + SensorID);
                            return false;
                        }
                        string[] split = FileInfo.Split(Delimiter[0]);
                        // Field 1 of the info line is the expected row count, used as the bar
                        // maximum while parsing. It is parsed in the current culture.
                        LogNumbers = Convert.ToDouble(split[1]);                            
                        CommResources.MigrationToolBarMax = LogNumbers;
                        CommResources.MigrationToolBarValue = 0;
                        CommResources.MigrationToolMessageTxt = "Loading rows: " + CommResources.MigrationToolBarValue.ToString() + "/" + CommResources.MigrationToolBarMax.ToString();
                        //skip column names
                        await reader.ReadLineAsync();
                        while ((ImportStr = await reader.ReadLineAsync()) != null)
                        {
                            string[] line = ImportStr.Split(Delimiter[0]);
                            // The "608" test picks the MC608 column layout for each row, the same
                            // as the file import.
                            if (ConverterInfo.Contains("608"))
                            {
                                try
                                {
                                    MBDataLogLine MBImportLine = new MBDataLogLine();
                                    // Same date probing as the file import. The switch to version
                                    // 1 holds for the rest of the file.
                                    if (FileVersion == 0)
                                    {
                                        try
                                        {
                                            MBImportLine.Timestamp = DateTime.Parse(line[0], graphInvariantCulture);
                                        }
                                        catch
                                        {
                                            FileVersion = 1;    //file regional version
                                        }
                                    }
                                    if (FileVersion == 1)
                                    {
                                        string dateFormatIta = "dd/MM/yyyy HH:mm";
                                        MBImportLine.Timestamp = DateTime.ParseExact(line[0], dateFormatIta, graphInvariantCulture);
                                    }
                                    if (line[1] != "") MBImportLine.Errors = line[1];
                                    if (line[2] != "") MBImportLine.Flow = Convert.ToSingle(line[2], graphInvariantCulture);
                                    if (line[3] != "") MBImportLine.TotalPositive = Convert.ToSingle(line[3], graphInvariantCulture);
                                    if (line[4] != "") MBImportLine.TotalNegative = Convert.ToSingle(line[4], graphInvariantCulture);
                                    // LogType is a plain number in the MC608 layout.
                                    if (line[5] != "") MBImportLine.LogType = Convert.ToByte(line[5]);
                                    if (line[6] != "") MBImportLine.AuxFloat1 = Convert.ToSingle(line[6], graphInvariantCulture);
                                    if (line[7] != "") MBImportLine.AuxFloat2 = Convert.ToSingle(line[7], graphInvariantCulture);
                                    if (line[8] != "") MBImportLine.PCBtemperature = Convert.ToInt32(line[8].Remove(line[8].Length - 2));
                                    if (line[9] != "") MBImportLine.BatteryVoltage = Convert.ToSingle(line[9], graphInvariantCulture);
                                    if (line[10] != "") MBImportLine.BatteryEnergy = line[10];
                                    if (line[11] != "") MBImportLine.RowNumber = Convert.ToUInt32(line[11]);
                                    MBImportLines.Add(MBImportLine);
                                    // Each row waits 10 ms for the progress bar, so 1000 rows take
                                    // at least 10 s to parse and another 10 s to save.
                                    await Task.Delay(10);
                                    // The bar advances only for rows that parsed. A dropped row
                                    // leaves it short of the expected count.
                                    CommResources.MigrationToolBarValue++;
                                    CommResources.MigrationToolMessageTxt = "Loading rows: " + CommResources.MigrationToolBarValue.ToString() + "/" + CommResources.MigrationToolBarMax.ToString();
                                    
                                }
                                catch (Exception ex)
                                {
                                    string msg = ex.Message;
                                }
                            }
                            else
                            {
                                try
                                {
                                    // Rows dated 01/01/0001 are skipped and do not move the bar.
                                    if (!line[0].Contains("01/01/0001"))
                                    {
                                        DataLogLine ImportLine = new DataLogLine();
                                        if (FileVersion == 0)
                                        {
                                            try
                                            {
                                                ImportLine.Timestamp = DateTime.Parse(line[0], graphInvariantCulture);
                                            }
                                            catch
                                            {
                                                FileVersion = 1;    //file regional version
                                            }
                                        }
                                        if (FileVersion == 1)
                                        {
                                            string dateFormatIta = "dd/MM/yyyy HH:mm";
                                            ImportLine.Timestamp = DateTime.ParseExact(line[0], dateFormatIta, graphInvariantCulture);
                                        }
                                        if (line[6] != "") ImportLine.AuxFloat1 = Convert.ToSingle(line[6], graphInvariantCulture);
                                        if (line[7] != "") ImportLine.AuxFloat2 = Convert.ToSingle(line[7], graphInvariantCulture);
                                        if (line[11] != "") ImportLine.BatteryEnergy = Convert.ToInt32(line[11]);
                                        if (line[10] != "") ImportLine.BatteryVoltage = Convert.ToSingle(line[10], graphInvariantCulture);
                                        // Error and type texts use the same converters as the file
                                        // import.
                                        if (line[1] != "") ImportLine.Errors = StringToDataLogError(line[1]);
                                        if (line[2] != "") ImportLine.Flow = Convert.ToSingle(line[2], graphInvariantCulture);
                                        if (line[5] != "") ImportLine.LogType = StringToDataLogType(line[5]);
                                        if (line[9] != "") ImportLine.PCBtemperature = Convert.ToInt32(line[9].Remove(line[9].Length - 2));
                                        if (line[8] != "") ImportLine.Pressure = Convert.ToSingle(line[8], graphInvariantCulture);
                                        // The row number has no empty check, so a row without it
                                        // throws and is dropped by the catch.
                                        ImportLine.RowNumber = Convert.ToUInt32(line[12]);
                                        if (line[4] != "") ImportLine.TotalNegative = Convert.ToSingle(line[4], graphInvariantCulture);
                                        if (line[3] != "") ImportLine.TotalPositive = Convert.ToSingle(line[3], graphInvariantCulture);
                                        ImportLines.Add(ImportLine);
                                        await Task.Delay(10);
                                        CommResources.MigrationToolBarValue++;
                                        CommResources.MigrationToolMessageTxt = "Loading rows: " + CommResources.MigrationToolBarValue.ToString() + "/" + CommResources.MigrationToolBarMax.ToString();

                                    }
                                    
                                }
                                catch (Exception ex)
                                {
                                    string msg = ex.Message;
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
            catch (Exception ex)
            {
                // I/O or header errors show a message box and return false before anything is
                // saved.
                MessageBox.Show(ex.Message);
                return false;
            }

            // Rows are saved only after the whole file has been parsed, into the table that
            // matches the header's model.
            if (ConverterInfo.Contains("608"))
            {
                // Sorted by timestamp before saving. The bar then restarts with the number of
                // parsed rows as its maximum.
                MBImportLines.Sort(CommResources.CompareRowTimestamp608);
                CommResources.MigrationToolBarValue = 0;
                CommResources.MigrationToolBarMax = MBImportLines.Count;
                CommResources.MigrationToolMessageTxt = "Saving rows: " + CommResources.MigrationToolBarValue.ToString() + "/" + CommResources.MigrationToolBarMax.ToString();
                foreach (MBDataLogLine line in MBImportLines)
                {
                    // Saved under the IDs from the file header, not the connected device's IDs.
                    SqlDataAccess.AddLogMC608(ConverterID, SensorID, line);
                    await Task.Delay(10);
                    CommResources.MigrationToolBarValue++;
                    CommResources.MigrationToolMessageTxt = "Saving rows: " + CommResources.MigrationToolBarValue.ToString() + "/" + CommResources.MigrationToolBarMax.ToString();
                }
                // Marks the end of the save loop on the migration bar.
                CommResources.MigrationToolMessageTxt = "Completed";
                // The file's entry leaves the CSV register before the file moves.
                CommResources.DataLogFileCsvRegister.Remove(CommResources.OpenRegister);
                if (!Directory.Exists(BackupFolder))
                {
                    Directory.CreateDirectory(BackupFolder);
                }
                string filename = BackupFolder + "\\" + Path.GetFileName(_file);
                // A file with the same name already in Backup is replaced.
                File.Move(_file, filename, true);
                // Counts every stored row for the device, including earlier imports, for the
                // device entry.
                List<MBDataLogLine> LogData608FromDB = SqlDataAccess.GetLogsListMC608(ConverterID, SensorID);
                // A device seen for the first time gets a "No Tag" entry with the current row
                // count.
                if (SqlDataAccess.GetLogsDevicesList(ConverterID, SensorID).Count == 0)
                {
                // Stored in the MC608 table list with the header's models and the current date.
                SqlDataAccess.AddLogsDevice(ConverterID, ConverterModel, SensorID, SensorModel, "No Tag", (uint)LogData608FromDB.Count, CommResources.DataLogsTableMC608Name, DateTime.Now.ToString("dd/MM/yyyy HH:mm"));
                }
                else
                {
                    // An existing device only gets its row count updated.
                    SqlDataAccess.UpdateRowNumberDevice(ConverterID, SensorID, Convert.ToUInt32(LogData608FromDB.Count));
                }
                DateTime endImportTime = DateTime.Now;
                // Elapsed time adds up over successive imports. It is not reset here.
                CommResources.ElapsedTime+=endImportTime.Subtract(StartImportTime);
                // Example: a total of 1 h 5 min 9 s shows as "01:05.09", since the format puts '.'
                // before the seconds.
                CommResources.ElapsedTimeStr = CommResources.ElapsedTime.ToString(@"hh\:mm\.ss");
                // The MC608 path refreshes the device table but not the log file list.
                CommResources.UpdateDeviceTable();
                return true;
            }
            else
            {
                // The standard path follows the same order: sort, save, move the file, then update
                // the device entry.
                ImportLines.Sort(CommResources.CompareRowTimestamp);
                CommResources.MigrationToolBarValue = 0;
                CommResources.MigrationToolBarMax = ImportLines.Count;
                CommResources.MigrationToolMessageTxt = "Saving rows: " + CommResources.MigrationToolBarValue.ToString() + "/" + CommResources.MigrationToolBarMax.ToString();
                foreach (DataLogLine line in ImportLines)
                {
                    SqlDataAccess.AddLog(ConverterID, SensorID, line);
                    await Task.Delay(10);
                    CommResources.MigrationToolBarValue++;
                    CommResources.MigrationToolMessageTxt = "Saving rows: " + CommResources.MigrationToolBarValue.ToString() + "/" + CommResources.MigrationToolBarMax.ToString();
                }
                CommResources.MigrationToolMessageTxt = "Completed";
                CommResources.DataLogFileCsvRegister.Remove(CommResources.OpenRegister);
                if (!Directory.Exists(BackupFolder))
                {
                    Directory.CreateDirectory(BackupFolder);
                }
                string filename = BackupFolder + "\\" + Path.GetFileName(_file);
                File.Move(_file, filename, true);
                // Only the standard path adds to MigrationToolBarDatabaseNewRows, by the number of
                // parsed rows.
                CommResources.MigrationToolBarDatabaseNewRows += ImportLines.Count;
                // Reloaded to count every stored row for this converter and sensor.
                List<DataLogLine> ProvaList = SqlDataAccess.GetLogsList(ConverterID, SensorID);
                if (SqlDataAccess.GetLogsDevicesList(ConverterID, SensorID).Count == 0)
                {
                // A new device is registered in the standard log table with the stored row count.
                SqlDataAccess.AddLogsDevice(ConverterID, ConverterModel, SensorID, SensorModel, "No Tag", (uint)ProvaList.Count, CommResources.DataLogsTableName, DateTime.Now.ToString("dd/MM/yyyy HH:mm"));
                }
                else
                {
                    SqlDataAccess.UpdateRowNumberDevice(ConverterID, SensorID, Convert.ToUInt32(ProvaList.Count));
                }
                DateTime endImportTime = DateTime.Now;
                CommResources.ElapsedTime += endImportTime.Subtract(StartImportTime);
                CommResources.ElapsedTimeStr = CommResources.ElapsedTime.ToString(@"hh\:mm\.ss");
                // Only the standard path refreshes the log file list. It does not refresh the
                // device table.
                CommResources.LogsFilesListUpdate();
                return true;
            }
        }

        /// <summary>
        /// Accessors for the shared singletons used throughout this control. Each read returns the
        /// current Instance.
        /// </summary>
        public ReadOnlyParameters DeviceMeasures
        {
            get { return ReadOnlyParameters.Instance; }
        }

        public ConnectionManager Connection
        {
            get { return ConnectionManager.Instance; }
        }

        public DatalogManager DataManager
        {
            get { return DatalogManager.Instance; }
        }

        public UIElements UserInterface
        {
            get { return UIElements.Instance; }
        }

        public CyvaLio.Modbus.MC608 MC608_Device
        {
            get { return CyvaLio.Modbus.MC608.Instance; }
        }

        public CommonResources CommResources
        {
            get { return CommonResources.Instance; }
        }

        public SqLiteDataAccess SqlDataAccess
        {
            get { return SqLiteDataAccess.Instance; }
        }

        public UniversalConnect.Memory.Parameters DeviceParameters
        {
            get { return UniversalConnect.Memory.Parameters.Instance; }
        }

        public MessageTool MessageToolParams
        {
            get { return MessageTool.Instance; }
        }

    }



}
