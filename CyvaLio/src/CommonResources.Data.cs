/*
 * Holds the bindable state of the events page, the data log page and the database migration and
 * import views, plus the two routines that refill their lists. Each property raises
 * OnPropertyChanged only when the new value differs. Each list shown in the interface is created
 * on first read and then cleared and refilled in place, so a binding keeps the same instance.
 * EventsFilterExec copies matching rows from SearchEvents into SearchEventsFiltered and updates
 * the count, so SearchEvents and both filter values must be set before it runs. UpdateDeviceTable
 * reads the logs' devices from SqLiteDataAccess.Instance and copies them into the plain list and
 * both tables. The alias on this line lets every file of the project use the nested
 * EventLogLineFull type by its short name.
 */
global using EventLogLineFull = CyvaLio.SqLiteDataAccess.EventLogLineFull;
using System.Collections.ObjectModel;
using System.Windows;
using UniversalConnect;
using UniversalConnect.StdCommands;
using static CyvaLio.DatalogManager;

namespace CyvaLio
{
    /// <summary>
    /// Data log, events and database migration members.
    /// </summary>
    public partial class CommonResources
    {
        #region Events
        /// <summary>
        /// Set with LastEventLine when an event arrives from the device; the events page stores it.
        /// </summary>
        public uint CurrentEventLogNumber
        {
            get { return _currentEventLogNumber; }
            // Setters of this form compare before storing, so assigning the current value raises
            // no PropertyChanged; every property in this file follows the same pattern.
            set { if (value != _currentEventLogNumber) { _currentEventLogNumber = value; OnPropertyChanged(nameof(CurrentEventLogNumber)); } }
        }
        public uint CurrentEventLogOffset
        {
            get { return _currentEventLogOffset; }
            set { if (value != _currentEventLogOffset) { _currentEventLogOffset = value; OnPropertyChanged(nameof(CurrentEventLogOffset)); } }
        }
        public EventLogLine LastEventLine
        {
            get { return _lastEventLine; }
            set { if (value != _lastEventLine) { _lastEventLine = value; OnPropertyChanged(nameof(LastEventLine)); } }
        }
        public Visibility EventsVisibility
        {
            get { return _eventsVisibility; }
            set { if (value != _eventsVisibility) { _eventsVisibility = value; OnPropertyChanged(nameof(EventsVisibility)); } }
        }
        public bool EventsDownloadEnabled
        {
            get { return _eventsDownloadEnabled; }
            set { if (value != _eventsDownloadEnabled) { _eventsDownloadEnabled = value; OnPropertyChanged(nameof(EventsDownloadEnabled)); } }
        }
        public bool SaveSearchEventsEnabled
        {
            get { return _saveSearchEventsEnabled; }
            set { if (value != _saveSearchEventsEnabled) { _saveSearchEventsEnabled = value; OnPropertyChanged(nameof(SaveSearchEventsEnabled)); } }
        }
        public int EventsSearchCountView
        {
            get { return _eventsSearchCountView; }
            set { if (value != _eventsSearchCountView) { _eventsSearchCountView = value; OnPropertyChanged(nameof(EventsSearchCountView)); } }
        }
        /// <summary>
        /// Created on first read and never replaced, so the interface binds once and
        /// EventsFilterExec reads this instance as the unfiltered source.
        /// </summary>
        public ObservableCollection<EventLogLineFull> SearchEvents => _searchEvents ??= new ObservableCollection<EventLogLineFull>();
        public ObservableCollection<EventLogLineFull> SearchEventsFiltered => _searchEventsFiltered ??= new ObservableCollection<EventLogLineFull>();
        /// <summary>
        /// The column EventsFilterExec matches: converter or sensor ID.
        /// </summary>
        public FilterItems DataFilter
        {
            get { return _dataFilter; }
            set { if (value != _dataFilter) { _dataFilter = value; OnPropertyChanged(nameof(DataFilter)); } }
        }
        public string EventDataFilter
        {
            get { return _eventDataFilter; }
            set { if (value != _eventDataFilter) { _eventDataFilter = value; OnPropertyChanged(nameof(EventDataFilter)); } }
        }

        /// <summary>
        /// Refills SearchEventsFiltered with the events whose converter or sensor ID (DataFilter)
        /// contains EventDataFilter, case ignored.
        /// </summary>
        public void EventsFilterExec()
        {
            // Cleared first so a new filter never keeps rows from the previous one; matching rows
            // are added in the order of SearchEvents.
            SearchEventsFiltered.Clear();
            foreach (EventLogLineFull item in SearchEvents)
            {
                // Any DataFilter value other than MatricolaConvertitore selects the sensor column.
                string field = DataFilter == FilterItems.MatricolaConvertitore ? item.Converter : item.Sensor;
                // A null or empty EventDataFilter becomes an empty string, which Contains matches
                // in every text, so every row with a non-null field is kept; rows whose field is
                // null are dropped even then. Example: the filter "ab" keeps a converter "XAB12",
                // since case is ignored.
                if (field != null && field.Contains(EventDataFilter ?? "", StringComparison.OrdinalIgnoreCase))
                    SearchEventsFiltered.Add(item);
            }
            // The count is taken after the loop, so it is 0 when SearchEvents is empty or nothing
            // matches.
            EventsSearchCountView = SearchEventsFiltered.Count;
        }
        #endregion

        #region Data log
        public List<DatabaseDeviceInfo> DataLogsDevicesList
        {
            get { return _dataLogsDevicesList; }
            // List<T> is compared by reference here, so changing the items of the same list and
            // assigning it again raises no notification; only a different list instance is
            // announced.
            set { if (value != _dataLogsDevicesList) { _dataLogsDevicesList = value; OnPropertyChanged(nameof(DataLogsDevicesList)); } }
        }
        /// <summary>
        /// Lazily created and then kept, like the other collections in this file; UpdateDeviceTable
        /// refills it in place.
        /// </summary>
        public ObservableRangeCollection<DatabaseDeviceInfo> DataLogsDevicesTable => _dataLogsDevicesTable ??= new ObservableRangeCollection<DatabaseDeviceInfo>();
        /// <summary>
        /// UpdateDeviceTable fills it with the same rows as DataLogsDevicesTable, so any narrowing
        /// shown in it is undone on each reload.
        /// </summary>
        public ObservableRangeCollection<DatabaseDeviceInfo> DataLogsDevicesTableFiltered => _dataLogsDevicesTableFiltered ??= new ObservableRangeCollection<DatabaseDeviceInfo>();
        public DatabaseDeviceInfo DataLogsSelectedDevice
        {
            get { return _dataLogsSelectedDevice; }
            set { if (value != _dataLogsSelectedDevice) { _dataLogsSelectedDevice = value; OnPropertyChanged(nameof(DataLogsSelectedDevice)); } }
        }
        /// <summary>
        /// The log file selected in the files list.
        /// </summary>
        public LogRegisterView OpenRegister
        {
            get { return _openRegister; }
            set { if (value != _openRegister) { _openRegister = value; OnPropertyChanged(nameof(OpenRegister)); } }
        }
        /// <summary>
        /// The register list and its filtered copy are created on first read and kept; this file
        /// only creates them and never fills them.
        /// </summary>
        public ObservableCollection<LogRegisterView> DataLogFileCsvRegister => _dataLogFileCsvRegister ??= new ObservableCollection<LogRegisterView>();
        public ObservableCollection<LogRegisterView> DataLogFileCsvRegisterFiltered => _dataLogFileCsvRegisterFiltered ??= new ObservableCollection<LogRegisterView>();
        /// <summary>
        /// Standard converter rows shown; the MC608 views (DatalogVisibilityMB) take the other state.
        /// </summary>
        public Visibility DatalogVisibility
        {
            get { return _datalogVisibility; }
            set
            {
                // DatalogVisibilityMB follows only when DatalogVisibility really changes, so the
                // two stay opposite only while DatalogVisibilityMB is not set on its own.
                if (value != _datalogVisibility)
                {
                    _datalogVisibility = value;
                    OnPropertyChanged(nameof(DatalogVisibility));
                    // Visible here hides the MC608 views, and Hidden or Collapsed here shows them;
                    // Hidden, unlike Collapsed, keeps their layout space.
                    DatalogVisibilityMB = value == Visibility.Visible ? Visibility.Hidden : Visibility.Visible;
                }
            }
        }
        public Visibility DatalogVisibilityMB
        {
            get { return _datalogVisibilityMB; }
            set { if (value != _datalogVisibilityMB) { _datalogVisibilityMB = value; OnPropertyChanged(nameof(DatalogVisibilityMB)); } }
        }
        /// <summary>
        /// Asks for the data log page to be read again once the interface is off.
        /// </summary>
        public bool StopDownloadLog
        {
            get { return _stopDownloadLog; }
            set { if (value != _stopDownloadLog) { _stopDownloadLog = value; OnPropertyChanged(nameof(StopDownloadLog)); } }
        }

        /// <summary>
        /// Reloads the devices of the logs table from the database into the device lists.
        /// </summary>
        public void UpdateDeviceTable()
        {
            // The list is read first and then copied into both tables, so after this call all
            // three hold the same devices.
            DataLogsDevicesList = SqLiteDataAccess.Instance.GetLogsDevicesList();
            // Clear followed by AddRange replaces the contents without replacing the collection
            // the interface is bound to.
            DataLogsDevicesTable.Clear();
            DataLogsDevicesTable.AddRange(DataLogsDevicesList);
            DataLogsDevicesTableFiltered.Clear();
            DataLogsDevicesTableFiltered.AddRange(DataLogsDevicesList);
        }
        #endregion

        #region Migration tool and imports
        /// <summary>
        /// These three lists are created on first read and kept for the life of the object, so each
        /// migration view binds to a single instance.
        /// </summary>
        public ObservableCollection<LogRegisterView> MigrationTooldataLogRegister => _migrationTooldataLogRegister ??= new ObservableCollection<LogRegisterView>();
        public ObservableRangeCollection<BackupFile> MigrationToolBackupRegister => _migrationToolBackupRegister ??= new ObservableRangeCollection<BackupFile>();
        public ObservableRangeCollection<BluetoothDevice> MigrationToolBluetoothList => _migrationToolBluetoothList ??= new ObservableRangeCollection<BluetoothDevice>();
        public Visibility MigrationToolBarVisibility
        {
            get { return _migrationToolBarVisibility; }
            set { if (value != _migrationToolBarVisibility) { _migrationToolBarVisibility = value; OnPropertyChanged(nameof(MigrationToolBarVisibility)); } }
        }
        public string MigrationToolMessageTxt
        {
            get { return _migrationToolMessageTxt; }
            set { if (value != _migrationToolMessageTxt) { _migrationToolMessageTxt = value; OnPropertyChanged(nameof(MigrationToolMessageTxt)); } }
        }
        /// <summary>
        /// Two separate progress pairs, each a max and a value with its own message text; setting
        /// one pair leaves the other as it is.
        /// </summary>
        public double MigrationToolBarMax
        {
            get { return _migrationToolBarMax; }
            set { if (value != _migrationToolBarMax) { _migrationToolBarMax = value; OnPropertyChanged(nameof(MigrationToolBarMax)); } }
        }
        public double MigrationToolBarValue
        {
            get { return _migrationToolBarValue; }
            set { if (value != _migrationToolBarValue) { _migrationToolBarValue = value; OnPropertyChanged(nameof(MigrationToolBarValue)); } }
        }
        public string MigrationToolMessage2Txt
        {
            get { return _migrationToolMessage2Txt; }
            set { if (value != _migrationToolMessage2Txt) { _migrationToolMessage2Txt = value; OnPropertyChanged(nameof(MigrationToolMessage2Txt)); } }
        }
        public double MigrationToolBar2Max
        {
            get { return _migrationToolBar2Max; }
            set { if (value != _migrationToolBar2Max) { _migrationToolBar2Max = value; OnPropertyChanged(nameof(MigrationToolBar2Max)); } }
        }
        public double MigrationToolBar2Value
        {
            get { return _migrationToolBar2Value; }
            set { if (value != _migrationToolBar2Value) { _migrationToolBar2Value = value; OnPropertyChanged(nameof(MigrationToolBar2Value)); } }
        }
        public double MigrationToolBarDatabaseNewRows
        {
            get { return _migrationToolBarDatabaseNewRows; }
            set { if (value != _migrationToolBarDatabaseNewRows) { _migrationToolBarDatabaseNewRows = value; OnPropertyChanged(nameof(MigrationToolBarDatabaseNewRows)); } }
        }
        public double MigrationToolBarDatabaseNewBackups
        {
            get { return _migrationToolBarDatabaseNewBackups; }
            set { if (value != _migrationToolBarDatabaseNewBackups) { _migrationToolBarDatabaseNewBackups = value; OnPropertyChanged(nameof(MigrationToolBarDatabaseNewBackups)); } }
        }
        /// <summary>
        /// Time spent importing, summed over the imports since the last reset.
        /// </summary>
        public TimeSpan ElapsedTime
        {
            // ElapsedTimeStr is not derived from this value, so any code that updates the time
            // must set both properties.
            get { return _elapsedTime; }
            set { if (value != _elapsedTime) { _elapsedTime = value; OnPropertyChanged(nameof(ElapsedTime)); } }
        }
        public string ElapsedTimeStr
        {
            get { return _elapsedTimeStr; }
            set { if (value != _elapsedTimeStr) { _elapsedTimeStr = value; OnPropertyChanged(nameof(ElapsedTimeStr)); } }
        }
        #endregion
    }
}
