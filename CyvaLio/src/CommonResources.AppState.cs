/*
 * Holds the application's shared interface and preference state as bindable properties on one
 * ObservableObject, so WPF bindings learn of each change through OnPropertyChanged. Every setter
 * except ConnectionType's first compares the new value with its backing field, and only a real
 * change stores the value and raises a notification. Many setters also set the shared DataChanged
 * flag; transient flags and most visibilities do not. The user-level flags cascade: MonitorMode
 * sets FactoryMode, FactoryMode sets DebugMode, and DebugMode sets AdvancedMode. Most of these
 * paths call UserLevelChange, which rebuilds the level text, the icon, the read/write flag and the
 * two visibilities from whatever the flags hold at that moment.
 */
namespace CyvaLio
{
    using System;
    using System.Windows;
    using MaterialDesignThemes.Wpf;
    using UniversalConnect;
    using static UniversalConnect.Memory.Parameters;
    using static UniversalConnect.StdCommands.GetTestMode420mAStatus;

    public partial class CommonResources : ObservableObject
    {
        #region App Modes

        /// <summary>
        /// For strings, != compares content ordinally. An equal string built elsewhere therefore
        /// raises no notification, while null and an empty string count as different values and do
        /// raise one.
        /// </summary>
        public string ComPortSelectionHint
        {
            get { return _comPortSelectionHint; }
            set { if (value != _comPortSelectionHint) {
                    _comPortSelectionHint = value;
                    OnPropertyChanged(nameof(ComPortSelectionHint));
                }
            }
        }

        /// <summary>
        /// Like the other plain flags in this region, a change here is only stored and announced.
        /// It never touches DataChanged, so toggling it does not mark the state as modified.
        /// </summary>
        public bool ComPortSelectionEnabled
        {
            get { return _comPortSelectionEnabled; }
            set { if (value != _comPortSelectionEnabled) {
                    _comPortSelectionEnabled = value;
                    OnPropertyChanged(nameof(ComPortSelectionEnabled));
                }
            }
        }

        /// <summary>
        /// Nothing in this class derives AppModeInfo or the visibilities below from this flag, so
        /// callers must keep them consistent themselves.
        /// </summary>
        public bool AppMode
        {
            get { return _appMode; }
            set { if (value != _appMode) {
                    _appMode = value;
                    OnPropertyChanged(nameof(AppMode));
                }
            }
        }

        public string AppModeInfo
        {
            get { return _appModeInfo; }
            set { if (value != _appModeInfo) {
                    _appModeInfo = value;
                    OnPropertyChanged(nameof(AppModeInfo));
                }
            }
        }

        /// <summary>
        /// Visibility is the WPF enum with Visible, Hidden and Collapsed. This property and the two
        /// MidWritable visibilities are not linked in any setter, so each must be assigned on its
        /// own.
        /// </summary>
        public Visibility AppModeMidVisibility
        {
            get { return _appModeMidVisibility; }
            set { if (value != _appModeMidVisibility) {
                    _appModeMidVisibility = value;
                    OnPropertyChanged(nameof(AppModeMidVisibility));
                }
            }
        }

        public Visibility MidWritableComVisibility
        {
            get { return _midWritableComVisibility; }
            set { if (value != _midWritableComVisibility) {
                    _midWritableComVisibility = value;
                    OnPropertyChanged(nameof(MidWritableComVisibility));
                }
            }
        }

        public Visibility MidWritable420mAVisibility
        {
            get { return _midWritable420mAVisibility; }
            set { if (value != _midWritable420mAVisibility) {
                    _midWritable420mAVisibility = value;
                    OnPropertyChanged(nameof(MidWritable420mAVisibility));
                }
            }
        }

        /// <summary>
        /// Shared modified flag that many setters below raise. Assigning true while it is already
        /// true raises nothing, so listeners see only the false-to-true transition. No setter here
        /// sets it back to false; clearing it is left to the callers.
        /// </summary>
        public bool DataChanged
        {
            get { return _dataChanged; }
            set { if (value != _dataChanged) {
                    _dataChanged = value;
                    OnPropertyChanged(nameof(DataChanged));
                }
            }
        }

        /// <summary>
        /// Plain flag with no side effects; it does not raise DataChanged.
        /// </summary>
        public bool GoToSuspendMode
        {
            get { return _goToSuspendMode; }
            set { if (value != _goToSuspendMode) {
                    _goToSuspendMode = value;
                    OnPropertyChanged(nameof(GoToSuspendMode));
                }
            }
        }

        /// <summary>
        /// This property, LastDeviceConnected and LastDeviceConnectedName never update each other.
        /// A caller recording a new device must set all three to keep them describing the same
        /// device.
        /// </summary>
        public RunningKeys LastDeviceConnectedType
        {
            get { return _lastDeviceConnectedType; }
            set { if (value != _lastDeviceConnectedType) {
                    _lastDeviceConnectedType = value;
                    OnPropertyChanged(nameof(LastDeviceConnectedType));
                }
            }
        }

        public string LastDeviceConnected
        {
            get { return _lastDeviceConnected; }
            set { if (value != _lastDeviceConnected) {
                    _lastDeviceConnected = value;
                    OnPropertyChanged(nameof(LastDeviceConnected));
                }
            }
        }

        public string LastDeviceConnectedName
        {
            get { return _lastDeviceConnectedName; }
            set { if (value != _lastDeviceConnectedName) {
                    _lastDeviceConnectedName = value;
                    OnPropertyChanged(nameof(LastDeviceConnectedName));
                }
            }
        }

        /// <summary>
        /// AppRestoreMode and AppRestoreButtonEnable are independent: changing the mode does not
        /// enable or disable the button.
        /// </summary>
        public RestoreMode AppRestoreMode
        {
            get { return _appRestoreMode; }
            set { if (value != _appRestoreMode) {
                    _appRestoreMode = value;
                    OnPropertyChanged(nameof(AppRestoreMode));
                }
            }
        }

        public bool AppRestoreButtonEnable
        {
            get { return _appRestoreButtonEnable; }
            set { if (value != _appRestoreButtonEnable) {
                    _appRestoreButtonEnable = value;
                    OnPropertyChanged(nameof(AppRestoreButtonEnable));
                }
            }
        }

        /// <summary>
        /// GraphRecording, GraphInizialized and GraphOn are separate booleans. No setter enforces
        /// an order between them, and none marks DataChanged.
        /// </summary>
        public bool GraphRecording
        {
            get { return _graphRecording; }
            set { if (value != _graphRecording) { _graphRecording = value; OnPropertyChanged(nameof(GraphRecording)); } }
        }

        public bool GraphInizialized
        {
            get { return _graphInizialized; }
            set { if (value != _graphInizialized) { _graphInizialized = value; OnPropertyChanged(nameof(GraphInizialized)); } }
        }

        public bool GraphOn
        {
            get { return _graphOn; }
            set { if (value != _graphOn) { _graphOn = value; OnPropertyChanged(nameof(GraphOn)); } }
        }

        /// <summary>
        /// The backing field is stored before DataChanged is raised. Any handler reacting to
        /// DataChanged's notification therefore already reads the new port through the getter, even
        /// though UserCommPort's own notification fires after it.
        /// </summary>
        public string UserCommPort
        {
            get { return _userCommPort; }
            set
            {
                if (value != _userCommPort)
                {
                    _userCommPort = value;
                    DataChanged = true;
                    OnPropertyChanged(nameof(UserCommPort));
                }
            }
        }

        /// <summary>
        /// Unlike UserCommPort, a baud-rate change does not raise DataChanged.
        /// </summary>
        public int PortBaudRate
        {
            get { return _portBaudRate; }
            set { if (value != _portBaudRate) { _portBaudRate = value; OnPropertyChanged(nameof(PortBaudRate)); } }
        }

        /// <summary>
        /// Any double is accepted, including zero and negatives. Because NaN != NaN is always true,
        /// assigning NaN counts as a change every time and raises DataChanged and a notification on
        /// each assignment.
        /// </summary>
        public double ConnectionPingInterval
        {
            get { return _connectionPingInterval; }
            set
            {
                if (value != _connectionPingInterval)
                {
                    _connectionPingInterval = value;
                    DataChanged = true;
                    OnPropertyChanged(nameof(ConnectionPingInterval));
                }
            }
        }

        /// <summary>
        /// Same pattern as ConnectionPingInterval. No check relates the two intervals to each other
        /// or bounds their range.
        /// </summary>
        public double ConnectionWorkingInterval
        {
            get { return _connectionWorkingInterval; }
            set
            {
                if (value != _connectionWorkingInterval)
                {
                    _connectionWorkingInterval = value;
                    DataChanged = true;
                    OnPropertyChanged(nameof(ConnectionWorkingInterval));
                }
            }
        }

        /// <summary>
        /// RestartBTDelay and ResetBTDelay do not raise DataChanged, unlike the two connection
        /// intervals above.
        /// </summary>
        public double RestartBTDelay
        {
            get { return _restartBTDelay; }
            set { if (_restartBTDelay != value) { _restartBTDelay = value; OnPropertyChanged(nameof(RestartBTDelay)); } }
        }

        public double ResetBTDelay
        {
            get { return _resetBTDelay; }
            set { if (_resetBTDelay != value) { _resetBTDelay = value; OnPropertyChanged(nameof(ResetBTDelay)); } }
        }

        /// <summary>
        /// Being a bool, this setting has exactly two states. A change raises DataChanged.
        /// </summary>
        public bool TempUnit
        {
            get { return _tempUnit; }
            set
            {
                if (value != _tempUnit)
                {
                    _tempUnit = value;
                    DataChanged = true;
                    OnPropertyChanged(nameof(TempUnit));
                }
            }
        }
        #endregion App modes


        #region User Modes

        /// <summary>
        /// CommExcEnable and BootloadEnable raise DataChanged. BootloadRunningKey and BootMode
        /// below only store and notify.
        /// </summary>
        public bool CommExcEnable
        {
            get { return _commExcEnable; }
            set
            {
                if (value != _commExcEnable)
                {
                    _commExcEnable = value;
                    DataChanged = true;
                    OnPropertyChanged(nameof(CommExcEnable));
                }
            }
        }

        public bool BootloadEnable
        {
            get { return _bootloadEnable; }
            set
            {
                if (value != _bootloadEnable)
                {
                    _bootloadEnable = value;
                    DataChanged = true;
                    OnPropertyChanged(nameof(BootloadEnable));
                }
            }
        }

        public RunningKeys BootloadRunningKey
        {
            get { return _bootloadRunningKey; }
            set
            {
                if (value != _bootloadRunningKey)
                {
                    _bootloadRunningKey = value;
                    OnPropertyChanged(nameof(BootloadRunningKey));
                }
            }
        }

        public BootModeType BootMode
        {
            get { return _bootMode; }
            set
            {
                if (value != _bootMode)
                {
                    _bootMode = value;
                    OnPropertyChanged(nameof(BootMode));
                }
            }
        }


        /// <summary>
        /// The value is only stored here. AdvancedMode and FactoryMode force it to false, and the
        /// last branch of UserLevelChange forces it to true, so a value assigned directly can be
        /// overwritten at the next level change.
        /// </summary>
        public bool BasicMode
        {
            get { return _basicMode; }
            set
            {
                if (value != _basicMode)
                {
                    _basicMode = value;
                    OnPropertyChanged(nameof(BasicMode));
                }
            }
        }

        /// <summary>
        /// The field is stored before UserLevelChange runs, so the recomputed label already
        /// reflects the new value. For example, switching it off while ReadOnlyMode and FactoryMode
        /// are false sets BasicMode false, then UserLevelChange falls through to its last branch,
        /// sets BasicMode back to true and shows "Basic". Switching it on shows "Advanced", or
        /// "Debug" if DebugMode is already true.
        /// </summary>
        public bool AdvancedMode
        {
            get { return _advancedMode; }
            set {
                if (value != _advancedMode)
                {
                    _advancedMode = value;
                    BasicMode = false;
                    DataChanged = true;
                    UserLevelChange();
                    OnPropertyChanged(nameof(AdvancedMode));
                }
            }
        }

        /// <summary>
        /// Switching it on from all-false: _factoryMode becomes true, then DebugMode true leads to
        /// AdvancedMode true. The nested UserLevelChange calls already see FactoryMode and show
        /// "Factory" ("Monitor" if MonitorMode is set). The visibility, BasicMode, DataChanged and
        /// a final recomputation follow.
        /// </summary>
        public bool FactoryMode
        {
            get { return _factoryMode; }
            set
            {
                if(value != _factoryMode) {
                    _factoryMode = value;
                    // This runs the full DebugMode setter: it assigns AdvancedMode, writes the
                    // persisted setting and recomputes the level. It does nothing if DebugMode
                    // already equals the value.
                    DebugMode = value;
                    FactoryModeVisibility = value ? Visibility.Visible : Visibility.Collapsed;
                    // When switching off, the cascade above may already have set BasicMode true
                    // through UserLevelChange's last branch. This line clears it again, and the
                    // UserLevelChange two lines below recomputes. With ReadOnlyMode false,
                    // FactoryMode false and AdvancedMode cleared, it sets BasicMode true once
                    // more.
                    BasicMode = false;
                    DataChanged = true;
                    UserLevelChange();
                    OnPropertyChanged(nameof(FactoryMode));
                }
            }
        }

        /// <summary>
        /// ReadOnlyMode wins over every other level in UserLevelChange but changes none of the
        /// other flags. Switching it off restores the label derived from the flags as they stand,
        /// and it does not raise DataChanged.
        /// </summary>
        public bool ReadOnlyMode
        {
            get { return _readOnlyMode; }
            set
            {
                if (value != _readOnlyMode)
                {
                    _readOnlyMode = value;
                    UserLevelChange();
                    OnPropertyChanged(nameof(ReadOnlyMode));
                }
            }
        }

        /// <summary>
        /// Every real change is written to the application settings under the key "DebugMode" and
        /// saved, so that setting must exist. AdvancedMode follows this value in both directions:
        /// debug on forces advanced on, and debug off forces advanced off. _debugMode is stored
        /// first, so the UserLevelChange reached through AdvancedMode already shows "Debug" when
        /// switching on. DataChanged is raised only through AdvancedMode, and only if that value
        /// actually changes.
        /// </summary>
        public bool DebugMode
        {
            get { return _debugMode; }
            set
            {
                if (value != _debugMode)
                {
                    _debugMode = value;
                    AdvancedMode = value;
                    Properties.Settings.Default["DebugMode"] = _debugMode;
                    Properties.Settings.Default.Save();
                    UserLevelChange();
                    OnPropertyChanged(nameof(DebugMode));
                }
            }
        }

        /// <summary>
        /// UserLevelChange writes this flag as the inverse of ReadOnlyMode, so a value set directly
        /// lasts only until the next level change.
        /// </summary>
        public bool ReadWriteMode
        {
            get { return _readWriteMode; }
            set
            {
                if (value != _readWriteMode)
                {
                    _readWriteMode = value;
                    OnPropertyChanged(nameof(ReadWriteMode));
                }
            }
        }

        /// <summary>
        /// UserLevelChange sets this and ReadWriteModeVisibility as an opposite pair, one Visible
        /// and the other Collapsed.
        /// </summary>
        public Visibility ReadOnlyModeVisibility
        {
            get { return _readOnlyModeVisibility; }
            set
            {
                if (value != _readOnlyModeVisibility)
                {
                    _readOnlyModeVisibility = value;
                    OnPropertyChanged(nameof(ReadOnlyModeVisibility));
                }
            }
        }

        public Visibility ReadWriteModeVisibility
        {
            get { return _readWriteModeVisibility; }
            set
            {
                if (value != _readWriteModeVisibility)
                {
                    _readWriteModeVisibility = value;
                    OnPropertyChanged(nameof(ReadWriteModeVisibility));
                }
            }
        }

        /// <summary>
        /// Plain visibility; nothing in this class assigns it.
        /// </summary>
        public Visibility NewsCardVisibility
        {
            get { return _newsCardVisibility; }
            set
            {
                if (_newsCardVisibility != value)
                {
                    _newsCardVisibility = value;
                    OnPropertyChanged(nameof(NewsCardVisibility));
                }
            }
        }


        /// <summary>
        /// SimulationEnabled and ChangeDeviceNameEnabled only store and notify; neither raises
        /// DataChanged.
        /// </summary>
        public bool SimulationEnabled
        {
            get { return _simulationEnabled; }
            set
            {
                if (value != _simulationEnabled)
                {
                    _simulationEnabled = value;
                    OnPropertyChanged(nameof(SimulationEnabled));
                }
            }
        }

        public bool ChangeDeviceNameEnabled
        {
            get { return _changeDeviceNameEnabled; }
            set
            {
                if(value != _changeDeviceNameEnabled)
                {
                    _changeDeviceNameEnabled = value;
                    OnPropertyChanged(nameof(ChangeDeviceNameEnabled));
                }
            }
        }

        /// <summary>
        /// _monitorMode is stored before FactoryMode is assigned, so the UserLevelChange reached
        /// through the FactoryMode setter can choose the "Monitor" label. That setter body runs
        /// only when FactoryMode actually changes. Switching monitor off also switches factory off,
        /// and through that cascade clears DebugMode and AdvancedMode.
        /// </summary>
        public bool MonitorMode
        {
            get { return _monitorMode; }
            set
            {
                if (value != _monitorMode)
                {
                    _monitorMode = value;
                    FactoryMode = value;
                    DataChanged = true;
                    OnPropertyChanged(nameof(MonitorMode));
                }
            }
        }

        /// <summary>
        /// A byte holds 0 to 255. No further range check is made, and any change raises
        /// DataChanged.
        /// </summary>
        public byte ZeroStabilitySNumber
        {
            get { return _zeroStabilitySNumber; }
            set
            {
                if (value != _zeroStabilitySNumber)
                {
                    _zeroStabilitySNumber = value;
                    DataChanged = true;
                    OnPropertyChanged(nameof(ZeroStabilitySNumber));
                }
            }
        }

        /// <summary>
        /// A float compares like a double, so NaN counts as a change on every assignment. OffsetMax
        /// below follows the same rule.
        /// </summary>
        public float ZeroStabilityDevMax
        {
            get { return _zeroStabilityDevMax; }
            set
            {
                if (value != _zeroStabilityDevMax)
                {
                    _zeroStabilityDevMax = value;
                    DataChanged = true;
                    OnPropertyChanged(nameof(ZeroStabilityDevMax));
                }
            }
        }

        public float OffsetMax
        {
            get { return _offsetMax; }
            set
            {
                if (value != _offsetMax)
                {
                    _offsetMax = value;
                    DataChanged = true;
                    OnPropertyChanged(nameof(OffsetMax));
                }
            }
        }

        #endregion User Modes

        #region Temp View Modes

        /// <summary>
        /// TempViewMode and the three TempView visibilities are independent. Nothing here derives
        /// the visibilities from the mode, so callers must set them together.
        /// </summary>
        public bool TempViewMode
        {
            get { return _tempViewMode; }
            set 
            { 
                if(value != _tempViewMode)
                {
                    _tempViewMode = value;
                    OnPropertyChanged(nameof(TempViewMode));
                }
            }
        }

        public Visibility TempViewModeVisibility
        {
            get { return _tempViewModeVisibility; }
            set
            {
                if (value != _tempViewModeVisibility)
                {
                    _tempViewModeVisibility = value;
                    OnPropertyChanged(nameof(TempViewModeVisibility));
                }
            }
        }

        public Visibility TempViewRWVisibility
        {
            get { return _tempViewRWVisibility; }
            set
            {
                if(value != _tempViewRWVisibility)
                {
                    _tempViewRWVisibility = value;
                    OnPropertyChanged(nameof(TempViewRWVisibility));
                }
            }
        }

        public Visibility TempViewRVisibility
        {
            get { return _tempViewRVisibility; }
            set
            {
                if (value != _tempViewRVisibility)
                {
                    _tempViewRVisibility = value;
                    OnPropertyChanged(nameof(TempViewRVisibility));
                }
            }
        }


        #endregion Temp View Modes

        #region Data Management
        // ---> RTC Adjustment
        /// <summary>
        /// Compared by ticks like any DateTime, so a change in Kind alone does not raise the
        /// notification.
        /// </summary>
        public DateTime TargetDateTime
        {
            get
            {
                return _targetDateTime;
            }

            set
            {
                if (value != _targetDateTime)
                {
                    _targetDateTime = value;
                    OnPropertyChanged(nameof(TargetDateTime));
                }
            }
        }
        //
        // ---> START > EVENTS MANAGEMENT
        uint _logsToExportUser = 500;
        /// <summary>
        /// The field is initialised to 500 where it is declared, so the getter returns 500 before
        /// any assignment, and assigning 500 again raises nothing. As a uint it cannot hold a
        /// negative count.
        /// </summary>
        public uint LogsToExportUser
        {
            get { return _logsToExportUser; }
            set { if (value != _logsToExportUser) {
                    _logsToExportUser = value;
                    DataChanged = true;
                    OnPropertyChanged(nameof(LogsToExportUser));
                }
            }
        }

        /// <summary>
        /// DownloadRowEnabled, ConfirmChangeLogNumberEnabled and ManualDownloadOk are plain state
        /// flags that do not raise DataChanged.
        /// </summary>
        public bool DownloadRowEnabled
        {
            get { return _downloadRowEnabled; }
            set
            { 
                if (value != _downloadRowEnabled)
                {
                    _downloadRowEnabled = value;
                    OnPropertyChanged(nameof(DownloadRowEnabled));
                }
            }
        }

        public bool ConfirmChangeLogNumberEnabled
        {
            get { return _confirmChangeLogNumberEnabled; }
            set
            {
                if (value != _confirmChangeLogNumberEnabled)
                {
                    _confirmChangeLogNumberEnabled = value;
                    OnPropertyChanged(nameof(ConfirmChangeLogNumberEnabled));
                }
            }
        }

        public bool ManualDownloadOk
        {
            get { return _manualDownloadOk; }
            set
            {
                if (value != _manualDownloadOk)
                {
                    _manualDownloadOk = value;
                    OnPropertyChanged(nameof(ManualDownloadOk));
                }
            }
        }
        // ---> END > EVENTS MANAGEMENT
        //
        // ---> START > DATA MANAGEMENT 
        public DataSyncMode AutoSyncMode
        {
            get { return _autoSyncMode; }
            // A change of sync mode raises DataChanged; AutoSyncCompleted below does not.
            set { if (value != _autoSyncMode) {
                    _autoSyncMode = value;
                    DataChanged = true;
                    OnPropertyChanged(nameof(AutoSyncMode));
                }
            }
        }

        public bool AutoSyncCompleted
        {
            get { return _autoSyncCompleted; }
            set
            {
                if (value != _autoSyncCompleted) 
                {
                    _autoSyncCompleted = value;
                    OnPropertyChanged(nameof(AutoSyncCompleted));
                }
            }
        }
        // ---> END > DATA MANAGEMENT
        //
        // ---> START > TEMP LICENCE

        TempLicenza _runningLicence;
        /// <summary>
        /// RunningLicence, RunningTempLicenceKey and RunningTempLicenceExpiringStr are assigned
        /// independently. Setting the licence does not refresh the key or the expiry text.
        /// </summary>
        public TempLicenza RunningLicence
        {
            get { return _runningLicence; }
            set
            {
                if (value != _runningLicence)
                {
                    _runningLicence = value;
                    OnPropertyChanged(nameof(RunningLicence));
                }
            }
        }

        public string RunningTempLicenceKey
        {
            get { return _runningTempLicenceKey; }
            set { if (value != _runningTempLicenceKey) { _runningTempLicenceKey = value; OnPropertyChanged(nameof(RunningTempLicenceKey)); } }
        }

        public string RunningTempLicenceExpiringStr
        {
            get { return _runningTempLicenceExpiringStr; }
            set { if (value != _runningTempLicenceExpiringStr) { _runningTempLicenceExpiringStr = value; OnPropertyChanged(nameof(RunningTempLicenceExpiringStr)); } }
        }
        // ---> END > TEMP LICENCE
        
        #endregion Data Management

        #region Bluetooth Management

        public byte BluetoothRS485_HW_Version_Mem
        {
            // None of the three properties in this region raise DataChanged; they only store and
            // notify.
            get
            {
                return _bluetoothRS485_HW_Version_Mem;
            }
            set
            {
                if (this._bluetoothRS485_HW_Version_Mem != value)
                {
                    this._bluetoothRS485_HW_Version_Mem = value;
                    OnPropertyChanged(nameof(BluetoothRS485_HW_Version_Mem));
                }
            }
        }

        public string OldFWBt
        {
            get
            {
                return this._oldFWBt;
            }
            set
            {
                if (this._oldFWBt != value)
                {
                    this._oldFWBt = value;
                    OnPropertyChanged(nameof(OldFWBt));
                }
            }
        }

        /// <summary>
        /// The name keeps its lowercase form, and bindings must use it exactly as written.
        /// </summary>
        public PowerModes memPowerMode
        {
            get { return _memPowerMode; }
            set
            {
                if (this._memPowerMode != value)
                {
                    this._memPowerMode = value;
                    OnPropertyChanged(nameof(memPowerMode));
                }
            }
        }

        #endregion Bluetooth Management

        /// <summary>
        /// The FactoryMode setter writes this as Visible or Collapsed, so a value set directly is
        /// replaced at the next factory toggle.
        /// </summary>
        public Visibility FactoryModeVisibility 
        { 
            get { return _factoryModeVisibility; } 
            set { if (value != _factoryModeVisibility) { _factoryModeVisibility = value; OnPropertyChanged(nameof(FactoryModeVisibility)); } } 
        }

        #region User level
        /// <summary>
        /// The public setter can be used, but UserLevelChange rewrites this text on every call, so
        /// a value set directly lasts only until the next level change.
        /// </summary>
        public string UserLevelTxt { 
            get { return _userLevelTxt ; } 
            set { if (value != _userLevelTxt) { _userLevelTxt = value; OnPropertyChanged(nameof(UserLevelTxt)); } } 
        }

        /// <summary>
        /// The private setter means only code inside CommonResources can change the icon. In the
        /// code shown, only UserLevelChange does.
        /// </summary>
        public PackIconKind UserLevelIcon
        {
            get
            {
                return _userLevelIcon;
            }
            private set
            {
                if (_userLevelIcon != value)
                {
                    _userLevelIcon = value;
                    OnPropertyChanged(nameof(UserLevelIcon));
                }
            }
        }

        /// <summary>
        /// Checks the flags in a fixed priority: ReadOnlyMode first, then FactoryMode (with
        /// MonitorMode choosing "Monitor" over "Factory"), then AdvancedMode (with DebugMode
        /// choosing "Debug" over "Advanced"), and Basic otherwise. For example, ReadOnlyMode and
        /// FactoryMode both true yields "Read Only" with the AccountSearch icon. Each assignment
        /// goes through a setter that notifies only on a real change, so repeated calls with
        /// unchanged flags raise nothing.
        /// </summary>
        public void UserLevelChange()
        {
            if (ReadOnlyMode)
            {
                UserLevelTxt = "Read Only";
                UserLevelIcon = PackIconKind.AccountSearch;
                ReadWriteMode = false;
                ReadOnlyModeVisibility = Visibility.Visible;
                ReadWriteModeVisibility = Visibility.Collapsed;
            }
            else
            {
                // The FactoryMode cascade also sets AdvancedMode and DebugMode, so these flags are
                // usually true together. Testing FactoryMode first keeps the label at "Factory" or
                // "Monitor" rather than "Debug".
                if(FactoryMode)
                {
                    if (MonitorMode)
                    {
                        UserLevelTxt = "Monitor";
                        UserLevelIcon = PackIconKind.Tools;
                    }
                    else
                    {
                        UserLevelTxt = "Factory";
                        UserLevelIcon = PackIconKind.ShieldAccount;
                    }
                }
                else if (AdvancedMode)
                {
                    if (DebugMode)
                    {
                        UserLevelTxt = "Debug";
                        UserLevelIcon = PackIconKind.Bug;
                    }
                    else
                    {
                        UserLevelTxt = "Advanced";
                        UserLevelIcon = PackIconKind.AccountTie;
                    }
                }
                else
                {
                    // This is the only line that sets BasicMode to true. The other branches leave
                    // BasicMode untouched, relying on the mode setters to have cleared it.
                    BasicMode = true;
                    UserLevelTxt = "Basic";
                    UserLevelIcon = PackIconKind.Account;
                }
                // Runs after whichever of the three non-read-only branches was taken, switching
                // the interface into read/write state.
                ReadWriteMode = true;
                ReadOnlyModeVisibility = Visibility.Collapsed;
                ReadWriteModeVisibility = Visibility.Visible;
            }
        }

       
        /// <summary>
        /// Nothing in this class ties this visibility to DebugMode; it changes only when assigned.
        /// </summary>
        public Visibility DebugModeVisibility
        {
            get { return _debugModeVisibility; }
            set
            {
                if (value != _debugModeVisibility)
                {
                    _debugModeVisibility = value;
                    OnPropertyChanged(nameof(DebugModeVisibility));
                }
            }
        }

        /// <summary>
        /// ViewEvents and UserLanguage raise DataChanged. The language string is stored as given,
        /// and nothing here checks or applies it.
        /// </summary>
        public bool ViewEvents
        {
            get { return _viewEvents; }
            set
            {
                if (value != _viewEvents)
                {
                    _viewEvents = value;
                    DataChanged = true;
                    OnPropertyChanged(nameof(ViewEvents));
                }
            }
        }

        public string UserLanguage
        {
            get { return _userLanguage; }
            set
            {
                if (value != _userLanguage)
                {
                    _userLanguage = value;
                    DataChanged = true;
                    OnPropertyChanged(nameof(UserLanguage));
                }
            }
        }

        /// <summary>
        /// LogsUnit, LogsFlowUnit and LogsFlowTimebase are bytes with no range check, and their
        /// code meanings are not defined here. LogsEnFlowConv does not gate the other two in these
        /// setters.
        /// </summary>
        public byte LogsUnit
        {
            get { return _logsUnit; }
            set
            {
                if (value != _logsUnit)
                {
                    _logsUnit = value;
                    DataChanged = true;
                    OnPropertyChanged(nameof(LogsUnit));
                }
            }
        }

        public bool LogsEnFlowConv
        {
            get { return _logsEnFlowConv; }
            set
            {
                if (value != _logsEnFlowConv)
                {
                    _logsEnFlowConv = value;
                    DataChanged = true;
                    OnPropertyChanged(nameof(LogsEnFlowConv));
                }
            }
        }

        public byte LogsFlowUnit
        {
            get { return _logsFlowUnit; }
            set
            {
                if (value != _logsFlowUnit)
                {
                    _logsFlowUnit = value;
                    DataChanged = true;
                    OnPropertyChanged(nameof(LogsFlowUnit));
                }
            }
        }

        public byte LogsFlowTimebase
        {
            get { return _logsFlowTimebase; }
            set
            {
                if (value != _logsFlowTimebase)
                {
                    _logsFlowTimebase = value;
                    DataChanged = true;
                    OnPropertyChanged(nameof(LogsFlowTimebase));
                }
            }
        }



        /// <summary>
        /// A change raises DataChanged like the other log options.
        /// </summary>
        public bool LogsXml
        {
            get { return _logsXml; }
            set
            {
                if (value != _logsXml)
                {
                    _logsXml = value;
                    DataChanged = true;
                    OnPropertyChanged(nameof(LogsXml));
                }
            }
        }

        /// <summary>
        /// Despite its name, this holds a Visibility rather than a bool, so bindings must treat it
        /// as a visibility value.
        /// </summary>
        public Visibility ChangeDEviceEnabled
        {
            get { return _changeDEviceEnabled; }
            set
            {
                if(value!= _changeDEviceEnabled)
                {
                    _changeDEviceEnabled = value;
                    OnPropertyChanged(nameof(ChangeDEviceEnabled));
                }
            }
        }

        /// <summary>
        /// Plain visibility with no side effects.
        /// </summary>
        public Visibility MainUserInterfaceOnVisibility
        {
            get
            {
                return _mainUserInterfaceOnVisibility;
            }
            set
            {
                if (value != _mainUserInterfaceOnVisibility)
                {
                    _mainUserInterfaceOnVisibility = value;
                    OnPropertyChanged(nameof(MainUserInterfaceOnVisibility));
                }
            }
        }

        #endregion User level

        public ConnType ConnectionType
        {
            get
            {
                return _connectionType;
            }
            set
            {
                // There is no equality guard. Every assignment, even of the current value, stores
                // it, updates the connection icon, sets DataChanged and raises the notification.
                _connectionType = value;
                switch (_connectionType)
                {
                    case ConnType.Bluetooth:
                        Connection.ConnectionModeIcon = PackIconKind.BluetoothConnect;
                        break;
                    case ConnType.IrCom:
                        Connection.ConnectionModeIcon = PackIconKind.AccessPoint;
                        break;
                    case ConnType.Rs485:
                        Connection.ConnectionModeIcon = PackIconKind.LanConnect;
                        break;
                    case ConnType.Modbus:
                        Connection.ConnectionModeIcon = PackIconKind.Lan;
                        // A ConnType value other than these four cases leaves
                        // Connection.ConnectionModeIcon at whatever it held before.
                        break;
                }
                DataChanged = true;
                OnPropertyChanged(nameof(ConnectionType));
            }
        }
        
        /// <summary>
        /// PairedDeviceVisibility, BaudrateVisibility, AddressVisibility and BTIconVisibility are
        /// not derived from ConnectionType here; each must be assigned by the caller.
        /// </summary>
        public Visibility PairedDeviceVisibility
        {
            get
            {
                return _pairedDeviceVisibility;
            }
            set
            {
                if (value != _pairedDeviceVisibility)
                {
                    _pairedDeviceVisibility = value;
                    OnPropertyChanged(nameof(PairedDeviceVisibility));
                }
            }
        }

        public Visibility BaudrateVisibility
        {
            get
            {
                return _baudrateVisibility;
            }
            set
            {
                if (value != _baudrateVisibility)
                {
                    _baudrateVisibility = value;
                    OnPropertyChanged(nameof(BaudrateVisibility));
                }
            }
        }

        public Visibility AddressVisibility
        {
            get
            {
                return _addressVisibility;
            }
            set
            {
                if (value != _addressVisibility)
                {
                    _addressVisibility = value;
                    OnPropertyChanged(nameof(AddressVisibility));
                }
            }
        }

        public Visibility BTIconVisibility
        {
            get
            {
                return _btIconVisibility;
            }
            set
            {
                if (value != _btIconVisibility)
                {
                    _btIconVisibility = value;
                    OnPropertyChanged(nameof(BTIconVisibility));
                }
            }
        }

        /// <summary>
        /// Scan duration is an int with no range check; a change raises DataChanged.
        /// </summary>
        public int BTScanDuration
        {
            get { return _btScanDuration; }
            set
            {
                if (value != _btScanDuration)
                {
                    _btScanDuration = value;
                    DataChanged = true;
                    OnPropertyChanged(nameof(BTScanDuration));
                }
            }
        }

        public int BTConnectionTime
        {
            get { return _btConnectionTime; }
            set
            {
                if (value != _btConnectionTime)
                {
                    _btConnectionTime = value;
                    DataChanged = true;
                    // Each real change also sets BTConnectionTimeNewTimeOut to true, and no setter
                    // here sets it back to false.
                    BTConnectionTimeNewTimeOut = true;
                    OnPropertyChanged(nameof(BTConnectionTime));
                }
            }
        }

        public test_mode TestStatus
        {
            get
            {
                return _testStatus;
            }
            set
            {
                if (value != _testStatus)
                {
                    _testStatus = value;
                    OnPropertyChanged(nameof(TestStatus));
                }
            }
        }

        #region app data

        /// <summary>
        /// Folder paths are stored exactly as given, with no normalisation or existence check, so a
        /// path with and without a trailing separator counts as a change. Most folder setters raise
        /// DataChanged.
        /// </summary>
        public string BackupFolder
        {
            get { return _backupFolder; }
            set { if (value != _backupFolder) { _backupFolder = value; DataChanged = true; OnPropertyChanged(nameof(BackupFolder)); } }
        }

        public string ConfFolder
        {
            get { return _confFolder; }
            set { if (value != _confFolder) { _confFolder = value; DataChanged = true; OnPropertyChanged(nameof(ConfFolder)); } }
        }

        public string LogsFolder
        {
            get { return _logsFolder; }
            set { if (value != _logsFolder) { _logsFolder = value; DataChanged = true; OnPropertyChanged(nameof(LogsFolder)); } }
        }

        /// <summary>
        /// Unlike the folders around it, SessionLogsFolder does not raise DataChanged; DataFolder
        /// below does not either.
        /// </summary>
        public string SessionLogsFolder
        {
            get { return _sessionLogsFolder; }
            set { if (value != _sessionLogsFolder) { _sessionLogsFolder = value; OnPropertyChanged(nameof(SessionLogsFolder)); } }
        }

        public string EventsFolder
        {
            get { return _eventsFolder; }
            set { if (value != _eventsFolder) { _eventsFolder = value; DataChanged = true; OnPropertyChanged(nameof(EventsFolder)); } }
        }

        public string GraphFolder
        {
            get { return _graphFolder; }
            set { if (value != _graphFolder) { _graphFolder = value; DataChanged = true; OnPropertyChanged(nameof(GraphFolder)); } }
        }

        public string FirmwareFolder
        {
            get { return _firmwareFolder; }
            set { if (value != _firmwareFolder) { _firmwareFolder = value; DataChanged = true; OnPropertyChanged(nameof(FirmwareFolder)); } }
        }

        public string DownloadFolder
        {
            get { return _downloadFolder; }
            set { if (value != _downloadFolder) { _downloadFolder = value; DataChanged = true; OnPropertyChanged(nameof(DownloadFolder)); } }
        }

        public string SettingsFolder
        {
            get { return _settingsFolder; }
            set { if (value != _settingsFolder) { _settingsFolder = value; DataChanged = true; OnPropertyChanged(nameof(SettingsFolder)); } }
        }

        public string DataFolder
        {
            get { return _dataFolder; }
            set { if (value != _dataFolder) { _dataFolder = value; OnPropertyChanged(nameof(DataFolder)); } }
        }

        /// <summary>
        /// File types and the three separators below raise DataChanged. A separator is a single
        /// char, one UTF-16 unit.
        /// </summary>
        public string LogsFileType
        {
            get { return _logsFileType; }
            set { if (value != _logsFileType) { _logsFileType = value; DataChanged = true; OnPropertyChanged(nameof(LogsFileType)); } }
        }

        public string EventsFileType
        {
            get { return _eventsFileType; }
            set { if (value != _eventsFileType) { _eventsFileType = value; DataChanged = true; OnPropertyChanged(nameof(EventsFileType)); } }
        }

        public string GraphFileType
        {
            get { return _GraphFileType; }
            set { if (value != _GraphFileType) { _GraphFileType = value; DataChanged = true; OnPropertyChanged(nameof(GraphFileType)); } }
        }

        public char LogsSeparator
        {
            get { return _logsSeparator; }
            set { if (value != _logsSeparator) { _logsSeparator = value; DataChanged = true; OnPropertyChanged(nameof(LogsSeparator)); } }
        }

        public char EventsSeparator
        {
            get { return _eventsSeparator; }
            set { if (value != _eventsSeparator) { _eventsSeparator = value; DataChanged = true; OnPropertyChanged(nameof(EventsSeparator)); } }
        }

        public char GraphSeparator
        {
            get { return _graphSeparator; }
            set { if (value != _graphSeparator) { _graphSeparator = value; DataChanged = true; OnPropertyChanged(nameof(GraphSeparator)); } }
        }

        /// <summary>
        /// GraphTimeHours, GraphTimeMinutes and GraphUnitSelected do not raise DataChanged. Hours
        /// and minutes are separate doubles with no normalisation, so 90 minutes stays 90 and is
        /// not folded into hours.
        /// </summary>
        public double GraphTimeHours
        {
            get { return _graphTimeHours; }
            set { if (_graphTimeHours != value) { _graphTimeHours = value; OnPropertyChanged(nameof(GraphTimeHours)); } }
        }

        public double GraphTimeMinutes
        {
            get { return _graphTimeMinutes; }
            set { if (_graphTimeMinutes != value) { _graphTimeMinutes = value; OnPropertyChanged(nameof(GraphTimeMinutes)); } }
        }

        public byte GraphUnitSelected
        {
            get { return _graphUnitSelected; }
            set { if (_graphUnitSelected != value) { _graphUnitSelected = value; OnPropertyChanged(nameof(GraphUnitSelected)); } }
        }
        #endregion app data

        #region Tech Data

        /// <summary>
        /// AdvancedModeEnabled is separate from AdvancedMode: setting one never changes the other.
        /// </summary>
        public bool AdvancedModeEnabled
        {
            get { return _advancedModeEnabled; }
            set
            {
                if (value != _advancedModeEnabled)
                {
                    _advancedModeEnabled = value;
                    OnPropertyChanged(nameof(AdvancedModeEnabled));
                }
            }
        }

        #region 808 Converter

        /// <summary>
        /// Plain flag that only stores and notifies.
        /// </summary>
        public bool Converter_808_Type
        {
            get { return _converter_808_Type; }
            set
            {
                if (value != _converter_808_Type)
                {
                    _converter_808_Type = value;
                    OnPropertyChanged(nameof(Converter_808_Type));
                }
            }
        }

        #endregion 808 Converter

        /// <summary>
        /// The flow strings in this region are assigned independently. FlowDeltaStr, for example,
        /// is not computed from FlowMaxStr and FlowMinStr in these setters.
        /// </summary>
        public string FlowrateTechUnitStr
        {
            get { return _flowrateTechUnitStr; }
            set
            {
                if (value != _flowrateTechUnitStr)
                {
                    _flowrateTechUnitStr = value;
                    OnPropertyChanged(nameof(FlowrateTechUnitStr));
                }
            }
        }

        public string FlowrateTimeBaseStr
        {
            get { return _flowrateTimeBaseStr; }
            set
            {
                if (value != _flowrateTimeBaseStr)
                {
                    _flowrateTimeBaseStr = value;
                    OnPropertyChanged(nameof(FlowrateTimeBaseStr));
                }
            }
        }

        public string FlowPERStr
        {
            get { return _flowPERStr; }
            set
            {
                if (value != _flowPERStr)
                {
                    _flowPERStr = value;
                    OnPropertyChanged(nameof(FlowPERStr));
                }
            }
        }

        public string FlowMSStr
        {
            get { return _flowMSStr; }
            set
            {
                if (value != _flowMSStr)
                {
                    _flowMSStr = value;
                    OnPropertyChanged(nameof(FlowMSStr));
                }
            }
        }

        public string FlowMaxStr
        {
            get { return this._flowMaxStr; }
            set
            {
                if (this._flowMaxStr != value)
                {
                    this._flowMaxStr = value;
                    OnPropertyChanged(nameof(FlowMaxStr));
                }
            }
        }

        public string FlowMinStr
        {
            get { return this._flowMinStr; }
            set
            {
                if (this._flowMinStr != value)
                {
                    this._flowMinStr = value;
                    OnPropertyChanged(nameof(FlowMinStr));
                }
            }
        }

        public string FlowDeltaStr
        {
            get { return this._flowDeltaStr; }
            set
            {
                if (this._flowDeltaStr != value)
                {
                    this._flowDeltaStr = value;
                    OnPropertyChanged(nameof(FlowDeltaStr));
                }
            }
        }

        #region import Data for Graph

        /// <summary>
        /// The import properties do not reset each other. Changing the file name leaves
        /// ImportGraphDataOk and ImportGraphDataType as they were.
        /// </summary>
        public string ImportGraphFileName
        { 
            get { return this._importGraphFileName; }
            set { if(this._importGraphFileName != value)
                {
                    this._importGraphFileName = value;
                    OnPropertyChanged(nameof(ImportGraphFileName));
                }
            }
        }

        public GraphImportType ImportGraphDataType
        {
            get { return this._importGraphDataType; }
            set { if (this._importGraphDataType != value)
                {
                    this._importGraphDataType = value;
                    OnPropertyChanged(nameof(ImportGraphDataType));
                }
            }
        }

        public bool ImportGraphDataOk
        {
            get { return this._importGraphDataOk; }
            set { if(this._importGraphDataOk != value)
                {
                    this._importGraphDataOk = value;
                    OnPropertyChanged(nameof(ImportGraphDataOk));
                }
            }
        }

        public bool ImportTotNeg
        {
            get { return this._importTotNeg; }
            set
            {
                if (this._importTotNeg != value)
                {
                    this._importTotNeg = value;
                    OnPropertyChanged(nameof(ImportTotNeg));
                }
            }
        }

        /// <summary>
        /// Uses the same DateTime comparison as TargetDateTime. The value is not checked against
        /// GraphTimeHours or GraphTimeMinutes.
        /// </summary>
        public DateTime StartGraphTime
        {
            get
            { return this._startGraphTime; }

            set
            {
                if (this._startGraphTime != value)
                {
                    this._startGraphTime = value;
                    OnPropertyChanged(nameof(StartGraphTime));
                }
            }
        }



        #endregion import Data for Graph
        #endregion Tech Data
    }
}
