/*
 * Holds the application's shared state in one CommonResources object that is created on first use
 * and reached through Instance. It keeps the selected parameter and group, the device and web
 * memory models, and a large set of backing fields for visibility flags, settings, GSM schedulers,
 * logs, updates and migration progress. Each filter works the same way: a filter string property
 * raises PropertyChanged by name, and a cached RelayCommand calls an Exec method that clears a
 * target collection and refills it from a source collection. DeviceParametersView has to be filled
 * before the parameter filters or SearchParameterFromName can return anything. The data-log filter
 * writes into DatalogManager.Instance's lists rather than into this object.
 */
using static CyvaLio.DatalogManager;
using PelneTia;
using FieldVerificator;
using MaterialDesignThemes.Wpf;
using Microsoft.Data.Sqlite;
using Ookii.Dialogs.Wpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using UniversalConnect;
using UniversalConnect.Memory;
using UniversalConnect.Models;
using MemoryModel = UniversalConnect.Models.MemoryModelMagNet;
using UniversalConnect.StdCommands;

namespace CyvaLio
{
    public partial class CommonResources : ObservableObject
    {
        #region Singleton class

        /// <summary>
        /// Null until Instance is first read, and only that getter assigns it.
        /// </summary>
        private static CommonResources _instance;
        /// <summary>
        /// Null until PasswordList is first read, so other code here should use the property and
        /// not this field.
        /// </summary>
        private Passwords _passwordList;
        #endregion

        #region Public and Drawing functions
        /// <summary>
        /// Created on first read and kept from then on, so every caller that goes through Instance
        /// shares one object and sees the same state.
        /// </summary>
        public static CommonResources Instance
        {
            get
            {
                // Every read after the first returns the same reference and creates nothing new.
                if (_instance == null) { _instance = new CommonResources(); } return _instance;
            }
        }
        /// <summary>
        /// This class holds no copy: each read returns Parameters.Instance as it is at that moment,
        /// and UserInterface does the same with UIElements.Instance.
        /// </summary>
        public Parameters DeviceParameters
        {
            get { return Parameters.Instance; }
        }
        public UIElements UserInterface
        {
            get { return UIElements.Instance; }
        }
        /// <summary>
        /// Created on first read and kept for the life of this object, so callers never get null.
        /// </summary>
        public Passwords PasswordList
        {
            get
            {
                if (_passwordList == null)
                {
                    _passwordList = new Passwords();
                }
                return _passwordList;
            }
        }
        /// <summary>
        /// Backing field for SelectedParameter. Writing it directly skips the setter's
        /// PropertyChanged, so bound views would keep showing the old selection.
        /// </summary>
        private ParameterView _selectedParameter;
        public ParameterView SelectedParameter
        {
            get { return _selectedParameter; }
            set
            {
                // Equality guard: binding the current value back raises no PropertyChanged, so
                // listeners are not triggered again for a value that did not change.
                if (value != _selectedParameter)
                {
                    _selectedParameter = value;
                    // The string must match the property name exactly. WPF bindings listen by
                    // name, so renaming the property without changing this text stops the UI from
                    // updating, with no error.
                    OnPropertyChanged("SelectedParameter");
                }
            }
        }
        /// <summary>
        /// Set it through SelectedGroup, for the same reason as _selectedParameter, so that
        /// bindings are notified.
        /// </summary>
        private string _selectedGroup;
        public string SelectedGroup
        {
            get { return _selectedGroup; }
            set
            {
                if (value != _selectedGroup)
                {
                    _selectedGroup = value;
                    OnPropertyChanged("SelectedGroup");
                }
            }
        }
        /// <summary>
        /// Returns the entry whose Name equals "EE_" + _parName. Only when none does, it returns
        /// the one equal to "SEE_" + _parName. For "Flow" it tries "EE_Flow", then "SEE_Flow".
        /// Returns null when neither exists, so callers must check the result.
        /// </summary>
        public ParameterView SearchParameterFromName(string _parName)
        {
            string _searchName = "EE_" + _parName;
            // The scan follows list order, so if several entries share the same name, the first
            // one in DeviceParametersView is returned.
            for (int i = 0; i < DeviceParametersView.Count; i++)
            {
                // Entries with a null Name are skipped instead of throwing.
                if (DeviceParametersView[i].Name != null)
                {
                    // Contains together with equal length amounts to an exact, case-sensitive
                    // match. "SEE_Flow" contains "EE_Flow" but is one character longer, so it is
                    // not taken in this first pass.
                    if (DeviceParametersView[i].Name.Contains(_searchName) && (DeviceParametersView[i].Name.Length == _searchName.Length))
                        return DeviceParametersView[i];
                }
            }
            // This pass runs only when no "EE_" name matched, so an EE_ entry always wins over an
            // SEE_ entry with the same suffix.
            _searchName = "SEE_" + _parName;
            // The length test also rejects longer names here. "XSEE_Flow" contains "SEE_Flow" but
            // has one extra character, so it is not returned.
            for (int i = 0; i < DeviceParametersView.Count; i++)
            {
                if (DeviceParametersView[i].Name != null)
                {
                    if (DeviceParametersView[i].Name.Contains(_searchName) && (DeviceParametersView[i].Name.Length == _searchName.Length))
                        return DeviceParametersView[i];
                }
            }
            // Also reached when DeviceParametersView is empty, because neither loop runs.
            return null; // return ERROR
        }
        /// <summary>
        /// Null until the DeviceParametersView getter first runs. After that it holds the list that
        /// the filters and SearchParameterFromName read.
        /// </summary>
        private ObservableCollection<ParameterView> _deviceParametersView;
        /// <summary>
        /// Created empty on first read, so the getter never returns null. The setter compares
        /// references only: clearing or filling the existing collection raises collection events,
        /// not PropertyChanged for this property.
        /// </summary>
        public ObservableCollection<ParameterView> DeviceParametersView
        {
            get
            {
                if (_deviceParametersView == null)
                {
                    _deviceParametersView = new ObservableCollection<ParameterView>();
                }
                return _deviceParametersView;
            }
            set
            {
                // A different collection object raises PropertyChanged, so bindings switch to the
                // new list. The old list is left as it was and is not cleared.
                if (value != _deviceParametersView)
                {
                    _deviceParametersView = value;
                    OnPropertyChanged("DeviceParametersView");
                }
            }
        }
        /// <summary>
        /// Null until first read. Both parameter filters clear and refill this one object rather
        /// than replacing it.
        /// </summary>
        private ObservableCollection<ParameterView> _deviceParametersViewFiltered;
        /// <summary>
        /// Shared output of both device-parameter filters. Whichever filter ran last decides its
        /// contents.
        /// </summary>
        public ObservableCollection<ParameterView> DeviceParametersViewFiltered
        {
            get
            {
                if (_deviceParametersViewFiltered == null)
                {
                    _deviceParametersViewFiltered = new ObservableCollection<ParameterView>();
                }
                return _deviceParametersViewFiltered;
            }
            set
            {
                if (value != _deviceParametersViewFiltered)
                {
                    _deviceParametersViewFiltered = value;
                    OnPropertyChanged("DeviceParametersViewFiltered");
                }
            }
        }
        /// <summary>
        /// Shared by both parameter filters. The same text is matched against Description by one
        /// filter and against Name by the other.
        /// </summary>
        private string _deviceParametersFilter;
        public string DeviceParametersFilter
        {
            get { return _deviceParametersFilter; }
            set
            {
                // For strings, != compares text, not references, so setting the same filter text
                // again raises no notification.
                if (_deviceParametersFilter != value)
                {
                    _deviceParametersFilter = value;
                    OnPropertyChanged("DeviceParametersFilter");
                }
            }
        }
        /// <summary>
        /// Null until DeviceParametersFilterCmd is first read.
        /// </summary>
        private ICommand _deviceParametersFilterCmd;
        public ICommand DeviceParametersFilterCmd
        {
            get
            {
                if (_deviceParametersFilterCmd == null)
                {
                    // Built once and cached, so every binding gets the same command instance. The
                    // command parameter is ignored.
                    _deviceParametersFilterCmd = new RelayCommand(param =>
                    {
                        DeviceParametersFilterExec();
                    }
                    );
                }
                return _deviceParametersFilterCmd;
            }
        }

        /// <summary>
        /// Rebuilds the filtered list from scratch on every run and keeps the order of
        /// DeviceParametersView. Matching is on Description and ignores case.
        /// </summary>
        public void DeviceParametersFilterExec()
        {
            // Clearing first means a filter that matches nothing leaves an empty list, not the
            // results of the previous run.
            DeviceParametersViewFiltered.Clear();
            // A null filter is replaced by "" through the setter, which raises PropertyChanged.
            // Every string contains "", so every parameter with a Description is then listed.
            if (DeviceParametersFilter == null)
            { DeviceParametersFilter = ""; }
            // The loop uses foreach, so DeviceParametersView must not be changed while it runs, or
            // the enumerator throws InvalidOperationException.
            foreach (ParameterView par in DeviceParametersView)
            {
                // A parameter with a null Description is never listed, whatever the filter text.
                if (par.Description != null && par.Description.Contains(DeviceParametersFilter, StringComparison.OrdinalIgnoreCase))
                    DeviceParametersViewFiltered.Add(par);
            }
        }

        /// <summary>
        /// Null until DeviceParametersFilterNameCmd is first read, then cached.
        /// </summary>
        private ICommand _deviceParametersFilterNameCmd;
        public ICommand DeviceParametersFilterNameCmd
        {
            get
            {
                if (_deviceParametersFilterNameCmd == null)
                {
                    _deviceParametersFilterNameCmd = new RelayCommand(param =>
                    {
                        DeviceParametersFilterNameExec();
                    }
                    );
                }
                return _deviceParametersFilterNameCmd;
            }
        }
        /// <summary>
        /// Same rebuild as DeviceParametersFilterExec, but it matches on Name, and this Contains is
        /// ordinal and case-sensitive. "flow" does not match "EE_Flow" here, while the description
        /// filter would match either case.
        /// </summary>
        public void DeviceParametersFilterNameExec()
        {
            // Clears the same list the description filter uses, so the previous description
            // results are dropped.
            DeviceParametersViewFiltered.Clear();
            // As in the description filter, a null filter becomes "" through the setter, so every
            // parameter that has a Name is listed.
            if (DeviceParametersFilter == null)
            { DeviceParametersFilter = ""; }
            foreach (ParameterView par in DeviceParametersView)
            {
                // Parameters with a null Name are never listed by this filter.
                if (par.Name != null)
                {
                    // Contains finds the text anywhere in the name. The filter "EE_" matches both
                    // "EE_Flow" and "SEE_Flow".
                    if (par.Name.Contains(DeviceParametersFilter))
                        DeviceParametersViewFiltered.Add(par);
                }
            }
        }

        /// <summary>
        /// Backing field for DeviceUpdatesFilter. It is compared by text, so setting the same text
        /// again raises nothing.
        /// </summary>
        private string _deviceUpdatesFilter;
        public string DeviceUpdatesFilter
        {
            get { return _deviceUpdatesFilter; }
            set
            {
                if (_deviceUpdatesFilter != value)
                {
                    _deviceUpdatesFilter = value;
                    OnPropertyChanged("DeviceUpdatesFilter");
                }
            }
        }
        private ICommand _deviceUpdatesFilterCmd;
        public ICommand DeviceUpdatesFilterCmd
        {
            get
            {
                if (_deviceUpdatesFilterCmd == null)
                {
                    _deviceUpdatesFilterCmd = new RelayCommand(param =>
                    {
                        DeviceUpdatesFilterExec();
                    }
                    );
                }
                return _deviceUpdatesFilterCmd;
            }
        }

        /// <summary>
        /// Rebuilds ListaDeviceUpdatesViewFiltered from ListaDeviceUpdatesView by a case-sensitive
        /// match on ConverterID. Entries with a null ConverterID are always dropped.
        /// </summary>
        public void DeviceUpdatesFilterExec()
        {
            // Cleared before the refill, so a new filter never adds to the results of the last
            // one.
            ListaDeviceUpdatesViewFiltered.Clear();
            // An empty filter keeps every entry that has a ConverterID.
            if (DeviceUpdatesFilter == null)
            { DeviceUpdatesFilter = ""; }
            // Entries keep the order they have in the source list.
            foreach (UpdateRegisterServer par in ListaDeviceUpdatesView)
            {
                // Example: the filter "12" matches the ConverterIDs "A123" and "1200" but not
                // "A21", because Contains looks for that exact run of characters.
                if (par.ConverterID != null && par.ConverterID.Contains(DeviceUpdatesFilter))
                    ListaDeviceUpdatesViewFiltered.Add(par);
            }

        }
        /// <summary>
        /// The unqualified MemoryModel resolves through the using directives, while the web model
        /// is ViewModels.MemoryModel. These are two distinct types, so the two properties cannot be
        /// assigned to each other.
        /// </summary>
        private MemoryModel _deviceMemoryModel;
        private ViewModels.MemoryModel _webMemoryModel;
        public MemoryModel DeviceMemoryModel
        {
            get { return _deviceMemoryModel; }
            set
            {
                // A reference check: setting the same model object again raises no
                // PropertyChanged. Changes made inside the model are not reported by this setter.
                if (value != _deviceMemoryModel)
                {
                    _deviceMemoryModel = value;
                    OnPropertyChanged("DeviceMemoryModel");
                }
            }
        }
        public ViewModels.MemoryModel WebMemoryModel
        {
            get { return _webMemoryModel; }
            set
            {
                if (value != _webMemoryModel)
                {
                    _webMemoryModel = value;
                    OnPropertyChanged("WebMemoryModel");
                }
            }
        }
        /// <summary>
        /// Backing fields for the data-log register filter. The command field stays null until
        /// DataLogRegisterFilterCmd is first read.
        /// </summary>
        private string _dataLogRegisterFilter;
        private ICommand _dataLogRegisterFilterCmd;

        public string DataLogRegisterFilter
        {
            get { return _dataLogRegisterFilter; }
            set
            {
                if (_dataLogRegisterFilter != value)
                {
                    _dataLogRegisterFilter = value;
                    OnPropertyChanged("DataLogRegisterFilter");
                }
            }
        }
        public ICommand DataLogRegisterFilterCmd
        {
            get
            {
                if (_dataLogRegisterFilterCmd == null)
                {
                    _dataLogRegisterFilterCmd = new RelayCommand(param =>
                    {
                        DataLogRegisterFilterExec();
                    }
                    );
                }
                return _dataLogRegisterFilterCmd;
            }
        }
        /// <summary>
        /// Writes into lists owned by DatalogManager.Instance rather than into this class, so every
        /// view bound to that manager sees the result.
        /// </summary>
        public void DataLogRegisterFilterExec()
        {
            // The filtered list is cleared before the null check. When DataLogRegisterView is null
            // the result is an empty list, not stale entries from an earlier run.
            DatalogManager.Instance.DataLogRegisterFiltered.Clear();
            // A null filter is replaced by "" through the setter, which raises PropertyChanged, so
            // every register that has a ConverterID is listed.
            if (DataLogRegisterFilter == null)
            { DataLogRegisterFilter = ""; }
            // Even when the source is null, the filtered list has already been cleared and the
            // null filter replaced, so the visible result is an empty list.
            if (DatalogManager.Instance.DataLogRegisterView != null)
                foreach (LogRegisterView par in DatalogManager.Instance.DataLogRegisterView)
                {
                    // Case-sensitive match on ConverterID. Registers with a null ConverterID are
                    // never listed.
                    if (par.ConverterID != null && par.ConverterID.Contains(DataLogRegisterFilter))
                        DatalogManager.Instance.DataLogRegisterFiltered.Add(par);
                }
        }
        /// <summary>
        /// Backing fields for the sensor filter. The command is created once by the
        /// DataLogSensorFilterCmd getter and reused after that.
        /// </summary>
        private string _dataLogSensorFilter;
        private ICommand _dataLogSensorFilterCmd;

        public string DataLogSensorFilter
        {
            get { return _dataLogSensorFilter; }
            set
            {
                if (_dataLogSensorFilter != value)
                {
                    _dataLogSensorFilter = value;
                    OnPropertyChanged("DataLogSensorFilter");
                }
            }
        }
        public ICommand DataLogSensorFilterCmd
        {
            get {
                if (_dataLogSensorFilterCmd == null)
                {
                    _dataLogSensorFilterCmd = new RelayCommand(param =>
                    {
                        // The command parameter is ignored, and each run calls
                        // DataLogSensorFilterExec with the current DataLogSensorFilter text.
                        DataLogSensorFilterExec();
                    }
                    );
                }
                return _dataLogSensorFilterCmd;
            }
        }

        /// <summary>Shows or hides the home page's error list.</summary>
        public ICommand ErrorShowCmd
        {
            get {
                if (_errorShowCmd == null)
                {
                    _errorShowCmd = new RelayCommand(param =>
                    {
                        // Only Visible turns into Collapsed. Any other value, Hidden included,
                        // turns into Visible, so the toggle never produces Hidden.
                        ErrorListVisibility = ErrorListVisibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
                    }
                    );
                }
                return _errorShowCmd;
            }
        }

        /// <summary>
        /// Fields declared without an access modifier, like this one and the four ID filters below,
        /// are private by default in C#.
        /// </summary>
        string _dataLogFileFilter;
        private ICommand _dataLogFileFilterCmd;
                
        /// <summary>
        /// The file list and the data list each keep their own converter and sensor ID filter
        /// strings, so filtering one list does not change the other's filter.
        /// </summary>
        string _logsFilesFilterConverterID;
        string _logsDataFilterConverterID;
        string _logsFilesFilterSensorID;
        string _logsDataFilterSensorID;
        private string _logsFilesFilterFileName;
        private string _logsDataFilterTag;
        #endregion

        #region Public

        private string _deviceTag;
        /// <summary>
        /// These fields have no leading underscore. ConverterID and SensorID here belong to this
        /// object and are separate from the properties of the same names on BackupFile and
        /// UpdateRegister.
        /// </summary>
        private string ConverterInfo;
        private string SensorInfo;
        private string FileDateTime;
        private string FileInfo;
        private double LogNumbers;
        private string SensorID;
        private string ConverterID;
        /// <summary>
        /// Each menu section keeps its own collection of ParameterView items, so one parameter view
        /// can appear in more than one section.
        /// </summary>
        private ObservableCollection<ParameterView> _midWritableParams;
        private ObservableCollection<ParameterView> _midWritableCom;
        private ObservableCollection<ParameterView> _midWritable420mA;
        private ObservableCollection<ParameterView> _flowrateMeasOption;
        private ObservableCollection<ParameterView> _visualizationOption;
        private ObservableCollection<ParameterView> _flowMeasAcquisitionSetup;
        private ObservableCollection<ParameterView> _flowMeasConditioning;
        private ObservableCollection<ParameterView> _sensor;
        private ObservableCollection<ParameterView> _linearization;
        private ObservableCollection<ParameterView> _pulseOutput;
        private ObservableCollection<ParameterView> _out420mA;
        private ObservableCollection<ParameterView> _emptyPipeDetection;
        private ObservableCollection<ParameterView> _pressureMeasure;
        private ObservableCollection<ParameterView> _temperatureAndEnergyMeter;
        private ObservableCollection<ParameterView> _timeoutAndPassword;
        private ObservableCollection<ParameterView> _gsmParams;
        private ObservableCollection<ParameterView> _bluetooth;
        private ObservableCollection<ParameterView> _modbus;
        private ObservableCollection<ParameterView> _utility;
        private ObservableCollection<ParameterView> _advanced;
        private ParametersMenu _runningMenu;
        private Visibility _errorPresenceVisibility;
        private ICommand _errorShowCmd;
        /// <summary>
        /// An unassigned Visibility field holds Visible, because Visible is the enum's zero value.
        /// </summary>
        private Visibility _errorListVisibility;
        private Visibility _noErrorVisibility;
        private ObservableCollection<TargetErrors.ErrorCode> _activeErrorsList;
        private ObservableCollection<BackupFile> _backupFileList;
        private Visibility _backupListVisibility;
        private ObservableCollection<BackupCompare> _backupCompareList;
        private Visibility _backupCompareListVisibility;
        private ObservableCollection<BackupFile> _backupFileListFiltered;
        private string _backupListFilter;
        private ICommand _backupListFilterCmd;
        private Visibility _fastDownloadVisibility;
        private bool _restoreBtnIsEnabled;
        private bool _exportBtnIsEnabled;
        private bool _deleteBtnIsEnabled;
        private bool _compareBtnIsEnabled;
        private BackupFile _backupSelected;
        private bool _backupFilterSelect;
        private bool _clonaConverter;
        private Visibility _filterVisibility;
        private PowerModes _powerMode;
        private Visibility _diameterInsertionSetVisibility;
        private bool _lightMode;
        private bool _verificatorEnabled;
        private Visibility _verificatorVisibility;
        private bool _viewBTAddress;
        private bool _newCOMDetected;
        private bool _eesecureJumper;
        /// <summary>
        /// Stored apart from the _deviceDate and _deviceTime strings, and nothing here ties them
        /// together, so setting one leaves the others unchanged.
        /// </summary>
        private System.DateTime _deviceDateTime;
        private string _deviceDate;
        private string _deviceTime;
        private Visibility _dateTimeVisibility;
        private Visibility _errorDateTime;
        private Visibility _datalogVisibility;
        private Visibility _datalogVisibilityMB;
        private string _newsText;
        /// <summary>
        /// These four fields have the same types as ConfigFile's _BaudRate, _MbAddress,
        /// _UserMbFramesDelay and _UserMbFramesDelayWr (int, byte, int, int), so values copy
        /// between them without conversion.
        /// </summary>
        private int _userBaudrate;
        private byte _userMbAddress;
        private int _userMbFramesDelay;
        private int _userMbFramesDelayWr;
        private bool _internetAvaiable;
        private Visibility _internetIconVisibility;
        private bool _factoryWriteEnabled;
        #endregion

        #region UT conversion Variables
        /// <summary>
        /// How much of each unit makes up one litre, with UT_l = 1 as the base. Multiply a litre
        /// value by the constant to convert it, and divide to go back. For example, 500 l × UT_gal
        /// = 132.086 gal, 500 l × UT_m3 = 0.5 m3 and 500 l × UT_ml = 500000 ml.
        /// </summary>
        private const double UT_ml = 1e3;
        private const double UT_l = 1;
        private const double UT_m3 = 0.001;
        /// <summary>
        /// One millionth of the base: 2,000,000 l × UT_Ml = 2.
        /// </summary>
        private const double UT_Ml = 0.000001;
        private const double UT_gal = 0.264172;
        /// <summary>
        /// Worked value: 1000 l × UT_ft3 = 35.3147 ft3. Dividing 35.3147 by UT_ft3 gives 1000 l
        /// again.
        /// </summary>
        private const double UT_ft3 = 0.0353147;
        /// <summary>
        /// The factors are rounded, so converting to a unit and back can differ from the start
        /// value in the last digits.
        /// </summary>
        private const double UT_bbl = 0.0062898107;
        /// <summary>
        /// Worked value: 1,000,000 l × UT_aft = 0.8107085.
        /// </summary>
        private const double UT_aft = 0.0000008107085;
        /// <summary>
        /// Worked value: 1,000,000 l × UT_ain = 9.7285582.
        /// </summary>
        private const double UT_ain = 0.0000097285582;

        /// <summary>
        /// These are const, so their values are compiled into every caller that uses them. Other
        /// classes read them as CommonResources.TotalizerMaxDigit and CommonResources.FlowMaxDigit.
        /// </summary>
        public const int TotalizerMaxDigit = 8;
        public const int FlowMaxDigit = 5;
        /// <summary>
        /// Plain public fields. Writes raise no PropertyChanged, and WPF binds only to properties,
        /// so these cannot drive the UI directly.
        /// </summary>
        public double kUT;
        public double kTB;
        #endregion

        #region Web Info
        /// <summary>
        /// A const equal to Math.PI, fixed when the code is compiled.
        /// </summary>
        public const double PGRECO = Math.PI;
        private bool _btBoardUpdate;

        /// <summary>
        /// Plain List fields raise no change events. The ObservableCollection fields below are the
        /// ones a bound view can track item by item.
        /// </summary>
        private List<UpdateRegister> _listaUpdates;
        private List<UpdateData> _listaFwUpdates;

        private UpdateData _lastMC608FwUpdates;

        private ObservableCollection<UpdateData> _listaFwUpdatesView;
        private Visibility _listaFwUpdatesVisibility;
        private List<UpdateData> _listaUpdatesFiles;
        private ObservableCollection<UpdateData> _listaUpdatesFilesView;
        /// <summary>
        /// Both lists hold UpdateRegisterServer items, the type DeviceUpdatesFilterExec enumerates
        /// and adds, so entries pass between them without conversion.
        /// </summary>
        private ObservableCollection<UpdateRegisterServer> _listaDeviceUpdatesView;
        private ObservableCollection<UpdateRegisterServer> _listaDeviceUpdatesViewFiltered;
        private List<UpdateRegisterServer> _listaDeviceUpdates;
        private List<UpdateRegisterServer> _listaDeviceUpdatesSorted;
        private Visibility _downloadUpdateDataVisibility;

        private uint _lastEventLogNumber;
        /// <summary>
        /// Starts at zero; the explicit initializer equals the default for uint.
        /// </summary>
        private uint _currentEventLogNumber = 0;
        private uint _currentEventLogOffset;
        /// <summary>
        /// A UInt16 holds at most 65535, while the counters above are uint. Assigning a uint here
        /// needs an explicit cast, and in an unchecked context only the low 16 bits are kept: 70000
        /// becomes 4464.
        /// </summary>
        private UInt16 _eventLogNumberMax;
        private EventLogLine _lastEventLine;
        DataLogLine _lastLogLine;
        private Visibility _eventsBarVisibility;
        private bool _eventsBarIsIndeterminate;
        private Visibility _eventsVisibility;
        private bool _eraseEventsEnabled;
        private Visibility _eventsBarEraseVisibility;
        private bool _eventsDownloadEnabled;
        private bool _saveSearchEventsEnabled;
        private bool _eventsHighPriorityDownload;
        /// <summary>
        /// An int count of search results, kept separate from the _searchEvents and
        /// _searchEventsFiltered collections, so it does not update itself when they change.
        /// </summary>
        private int _eventsSearchCountView;
        private ObservableCollection<EventLogLineFull> _searchEvents;
        private ObservableCollection<EventLogLineFull> _searchEventsFiltered;
        private FilterItems _dataFilter;
        private string _eventDataFilter;

        private ObservableCollection<LogRegisterView> _migrationTooldataLogRegister;
        private ObservableRangeCollection<BackupFile> _migrationToolBackupRegister;
        private ObservableRangeCollection<BluetoothDevice> _migrationToolBluetoothList;
        private Visibility _migrationToolBarVisibility;
        private string _migrationToolMessageTxt;
        /// <summary>
        /// Progress values are doubles, the type WPF ProgressBar uses for Maximum and Value. Each
        /// bar has its own max/value pair and its own message string.
        /// </summary>
        private double _migrationToolBarMax;
        private double _migrationToolBarValue;
        private string _migrationToolMessage2Txt;
        private double _migrationToolBar2Max;
        private double _migrationToolBar2Value;
        private double _migrationToolBarDatabaseNewRows;
        /// <summary>
        /// _elapsedTime and _elapsedTimeStr are separate fields, so the string changes only when
        /// code formats it again.
        /// </summary>
        private TimeSpan _elapsedTime;
        private string _elapsedTimeStr;
        private double _migrationToolBarDatabaseNewBackups;

        private List<DatabaseDeviceInfo> _dataLogsDevicesList;
        private ObservableRangeCollection<DatabaseDeviceInfo> _dataLogsDevicesTable;
        private ObservableRangeCollection<DatabaseDeviceInfo> _dataLogsDevicesTableFiltered;
        LogRegisterView _openRegister;
        DatabaseDeviceInfo _dataLogsSelectedDevice;
        private ObservableCollection<LogRegisterView> _dataLogFileCsvRegister;
        private ObservableCollection<LogRegisterView> _dataLogFileCsvRegisterFiltered;
        private string _portMonitorErrorData;
        #endregion

        #region Bluetooth connection
        /// <summary>
        /// A public field holding a Window reference. Assigning it raises no change notification.
        /// </summary>
        public Window ChangeDevice;
        private bool _closeCommand;
        private bool _converterEnabled;
        private bool _sensorEnabled;
        private bool _saveBrokenRows;
        private uint _btSerialN;
        /// <summary>
        /// Start time, span and two string forms are separate fields. The span and its string
        /// change only when code recomputes them from the start time.
        /// </summary>
        private DateTime _btConnectionStartTime;
        private TimeSpan _btConnectionTimeSpan;
        private string _btConnectionTimeSpanToString;
        private string _btConnectionTimeOutToString;
        private Visibility _btConnectionTimeSpanVisibility;
        private bool _btConnectionTimeNewTimeOut;
        private bool _stopDownloadLog;
        private uint _btRowToSync;
        private BluetoothDevice _pairedDevice;
        private Visibility _bluetoothDeviceVisibility;
        private ObservableCollection<BluetoothDevice> _bluetoothDevices;
        private ObservableCollection<BluetoothDevice> _bluetoothDevicesPaired;

        #endregion

        #region GSM
        private string _gsm_ModulePresenceMsg;
        private bool _gsm_powerError;
        private bool _gsm_pinError;
        private bool _gsm_simMissError;
        private bool _gsm_simLockError;
        private float _gsm_batteryVoltage;
        private PackIconKind _gsm_BatteryLevelIcon;
        private PackIconKind _gsm_SimIcon;
        /// <summary>
        /// A byte, so the stored signal level ranges from 0 to 255.
        /// </summary>
        private byte _gsm_signalLevel;
        private byte _gsm_updateParamsReq;
        private byte _gsm_busy;
        private bool _gsm_EventLogEnabled;
        private byte _gsm_FW_Release;
        private byte _gsm_FW_Revision;
        private Visibility _gsm_FormatLogVisibility;
        private UInt16 _gsm_HW_Release;
        private bool _gsm_Enabled;
        private Visibility _gsm_EventLogVisibility;

        private bool _gsm_EventLogViewEnabled;
        private bool _connectionRefreshEnabled;
        private bool _gsm_RefreshData;
        private GsmEventsLine _gsm_LastEventLine;
        private ModemInfo _gsm_ModemInfo;
        private List<NetworkInfo> _gsm_NetworksInfo;
        private NetworkInfo _gsm_SelectedNetworks;
        private string _gsm_SelectedOperatorName;
        private string _gsm_NewEventsBadge;
        private bool _gsm_Online;
        private bool _gsm_viewConnectionSelected;
        private bool _gsm_viewAllSelected;
        /// <summary>
        /// A UInt16 event index, so it can count only up to 65535.
        /// </summary>
        private UInt16 _gsm_LastEventDownloaded;
        private ObservableRangeCollection<GsmEventsLine> _gsm_eventsList;
        private ParameterView _gsmSelectedParam;
        /// <summary>
        /// Retry, timeout and delay settings for the GSM link. All are unsigned except
        /// _gsm_ReadTimeout, which is an int.
        /// </summary>
        private UInt32 _gsm_CommRetry;
        private int _gsm_ReadTimeout;
        private UInt32 _gsm_BoardWakeupDelay;
        private UInt32 _gsm_PingRetry;

        /// <summary>
        /// Each of the five areas has its own code string and its own pair of confirm and edit
        /// visibilities, with nothing shared between areas.
        /// </summary>
        private string _AreaCode1;
        private Visibility _Area1_Confirm_Visibility;
        private Visibility _Area1_Edit_Visibility;
        private string _AreaCode2;
        private Visibility _Area2_Confirm_Visibility;
        private Visibility _Area2_Edit_Visibility;
        private string _AreaCode3;
        private Visibility _Area3_Confirm_Visibility;
        private Visibility _Area3_Edit_Visibility;
        private string _AreaCode4;
        private Visibility _Area4_Confirm_Visibility;
        private Visibility _Area4_Edit_Visibility;
        private string _AreaCode5;
        private Visibility _Area5_Confirm_Visibility;
        private Visibility _Area5_Edit_Visibility;
        /// <summary>
        /// A byte, the underlying type of DeviceSchedulerStruct.TypeOfScheduler, so it casts
        /// directly: 0 is NoneWeb, 1 is HourlyInterval and 2 is DailyAtHour.
        /// </summary>
        private byte _SMS_SchedulerType;
        /// <summary>
        /// Holds an HourlyInterval mask. HourlyIntervalWeb_12h = 0x001001 sets bits 0 and 12, so it
        /// fires at 00 and 12. HourlyIntervalWeb_08h = 0x010101 sets bits 0, 8 and 16.
        /// </summary>
        private UInt32 _SMS_HourlyInterval;
        /// <summary>
        /// A byte that holds DayOfWeek flags combined with OR. Monday and Friday give 2 | 32 = 34.
        /// All seven days give 127.
        /// </summary>
        private byte _SMS_DayOfWeek;
        /// <summary>
        /// Day n is bit n-1, so day 31 is bit 30. Every day of the month gives 0x7FFFFFFF, and the
        /// top bit of the uint is never set.
        /// </summary>
        private UInt32 _SMS_DayOfMonth;
        /// <summary>
        /// An HourOfDays mask, with hour h at bit h. Hours 08 and 17 give 0x100 | 0x20000 =
        /// 0x20100. Only bits 0 to 23 are defined.
        /// </summary>
        private UInt32 _SMS_Hour;
        private Visibility _SMS_HourlyInterval_Visibility;
        private Visibility _SMS_DayOfWeek_Visibility;
        private Visibility _SMS_DayOfMonth_Visibility;
        private Visibility _SMS_Hour_Visibility;
        /// <summary>
        /// The info box and Txt strings are stored next to the numeric masks, and nothing here
        /// rebuilds them when a mask changes.
        /// </summary>
        private string _SMS_ScheduleInfoBox;
        private string _SMS_SchedulerTypeTxt;
        private string _SMS_HourlyIntervalTxt;
        private string _SMS_DayOfWeekTxt;
        private string _SMS_DayOfMonthTxt;
        private string _SMS_HourTxt;
        /// <summary>
        /// The e-mail scheduler uses the same field layout, types and bit masks as the SMS group
        /// above.
        /// </summary>
        private byte _EMAIL_SchedulerType;
        private UInt32 _EMAIL_HourlyInterval;
        private byte _EMAIL_DayOfWeek;
        private UInt32 _EMAIL_DayOfMonth;
        private UInt32 _EMAIL_Hour;
        private Visibility _EMAIL_HourlyInterval_Visibility;
        private Visibility _EMAIL_DayOfWeek_Visibility;
        private Visibility _EMAIL_DayOfMonth_Visibility;
        private Visibility _EMAIL_Hour_Visibility;
        private string _EMAIL_ScheduleInfoBox;
        private string _EMAIL_SchedulerTypeTxt;
        private string _EMAIL_HourlyIntervalTxt;
        private string _EMAIL_DayOfWeekTxt;
        private string _EMAIL_DayOfMonthTxt;
        private string _EMAIL_HourTxt;
        /// <summary>
        /// The ELOG scheduler uses the same layout and masks as the SMS group, so the same casts to
        /// the DeviceSchedulerStruct enums apply.
        /// </summary>
        private byte _ELOG_SchedulerType;
        private UInt32 _ELOG_HourlyInterval;
        private byte _ELOG_DayOfWeek;
        private UInt32 _ELOG_DayOfMonth;
        private UInt32 _ELOG_Hour;
        private Visibility _ELOG_HourlyInterval_Visibility;
        private Visibility _ELOG_DayOfWeek_Visibility;
        private Visibility _ELOG_DayOfMonth_Visibility;
        private Visibility _ELOG_Hour_Visibility;
        private string _ELOG_ScheduleInfoBox;
        private string _ELOG_SchedulerTypeTxt;
        private string _ELOG_HourlyIntervalTxt;
        private string _ELOG_DayOfWeekTxt;
        private string _ELOG_DayOfMonthTxt;
        private string _ELOG_HourTxt;
        /// <summary>
        /// The FTP scheduler uses the same layout and masks as the SMS group, and it is the last of
        /// the four scheduler groups.
        /// </summary>
        private byte _FTP_SchedulerType;
        private UInt32 _FTP_HourlyInterval;
        private byte _FTP_DayOfWeek;
        private UInt32 _FTP_DayOfMonth;
        private UInt32 _FTP_Hour;
        private Visibility _FTP_HourlyInterval_Visibility;
        private Visibility _FTP_DayOfWeek_Visibility;
        private Visibility _FTP_DayOfMonth_Visibility;
        private Visibility _FTP_Hour_Visibility;
        private string _FTP_ScheduleInfoBox;
        private string _FTP_SchedulerTypeTxt;
        private string _FTP_HourlyIntervalTxt;
        private string _FTP_DayOfWeekTxt;
        private string _FTP_DayOfMonthTxt;
        private string _FTP_HourTxt;

        private Visibility _mc406_GSM_Visibility;
        private Visibility _mc608_GSM_Visibility;
        private bool _gsm_ParametersDownloaded;
        private bool _gsm_SettingsDownloaded;
        private Visibility _userControlGSM_Visibility;

        /// <summary>
        /// A full network list and a filtered list held side by side, with the MCC filter text and
        /// an int count of networks.
        /// </summary>
        private ObservableRangeCollection<NetworksDataInfo> _listaNetworks;
        private ObservableCollection<NetworksDataInfo> _listaNetworksFiltered;
        private string _MccFilter;
        private int _NetworksNumber;
        #endregion

        #region Main user interface instrumentation

        private bool _fwUpdated;
        private string _comPortSelectionHint;
        private bool _comPortSelectionEnabled;
        private bool _appMode;
        private string _appModeInfo;
        private Visibility _appModeMidVisibility;
        private Visibility _midWritableComVisibility;
        private Visibility _midWritable420mAVisibility;
        #endregion



        #region Connection management
        private bool _dataChanged;
        private bool _goToSuspendMode;
        private Parameters.RunningKeys _lastDeviceConnectedType;
        private string _lastDeviceConnected;
        private string _lastDeviceConnectedName;
        #endregion

        #region Instrumentation variables
        /// <summary>
        /// Same type as ConfigFile._AppRestoreMode. Until assigned it holds None, the zero member
        /// of RestoreMode.
        /// </summary>
        private RestoreMode _appRestoreMode;
        private bool _appRestoreButtonEnable;
        private bool _graphRecording;
        private bool _graphInizialized;
        private bool _graphOn;
        private string _userCommPort;
        private int _portBaudRate;
        /// <summary>
        /// Same double type as ConfigFile._ConnectionPingInterval and _ConnectionWorkingInterval,
        /// so they copy between the two without conversion.
        /// </summary>
        private double _connectionPingInterval;
        private double _connectionWorkingInterval;
        private double _restartBTDelay;
        private double _resetBTDelay;

        /// <summary>
        /// A bool, as is ConfigFile._TempUnit, so only two temperature units can be chosen.
        /// </summary>
        private bool _tempUnit;
        private bool _commExcEnable;
        private bool _bootloadEnable;
        private Parameters.RunningKeys _bootloadRunningKey;

        #endregion

        #region User liviling modes
        /// <summary>
        /// Until assigned it holds Runtime, the zero value of BootModeType.
        /// </summary>
        private BootModeType _bootMode;
        /// <summary>
        /// Each mode is its own bool, and nothing in these fields keeps them mutually exclusive.
        /// </summary>
        private bool _basicMode;
        private bool _advancedMode;
        private bool _factoryMode;
        private bool _readOnlyMode;
        private bool _debugMode;
        private bool _readWriteMode;
        private Visibility _readOnlyModeVisibility;
        private Visibility _readWriteModeVisibility;
        private Visibility _newsCardVisibility;
        private bool _simulationEnabled;
        private bool _changeDeviceNameEnabled;
        private bool _monitorMode;
        /// <summary>
        /// Same types as ConfigFile's _ZeroStabilitySNumber, _ZeroStabilityDevMax and _OffsetMax
        /// (byte, float, float).
        /// </summary>
        private byte _zeroStabilitySNumber;
        private float _zeroStabilityDevMax;
        private float _offsetMax;
        private bool _tempViewMode;
        private Visibility _tempViewModeVisibility;
        private Visibility _tempViewRWVisibility;
        private Visibility _tempViewRVisibility;

        private bool _downloadRowEnabled;
        private bool _confirmChangeLogNumberEnabled;
        private bool _manualDownloadOk;
        /// <summary>
        /// Until assigned it holds Auto, the first and zero member of DataSyncMode.
        /// </summary>
        private DataSyncMode _autoSyncMode;
        private bool _autoSyncCompleted;

        /// <summary>
        /// The key starts empty rather than null, so string operations on it do not throw before a
        /// licence is loaded.
        /// </summary>
        private string _runningTempLicenceKey = "";
        private string _runningTempLicenceExpiringStr;
        private byte _bluetoothRS485_HW_Version_Mem;
        private string _oldFWBt;
        /// <summary>
        /// A second PowerModes field next to _powerMode. Until assigned it also reads Unknown.
        /// </summary>
        private PowerModes _memPowerMode;
        #endregion

        #region Visibility control

        /// <summary>
        /// Set to Collapsed explicitly, because a Visibility field otherwise starts as Visible, the
        /// zero value.
        /// </summary>
        private Visibility _factoryModeVisibility = Visibility.Collapsed;
        private string _userLevelTxt;
        private PackIconKind _userLevelIcon;
        private Visibility _debugModeVisibility;
        private bool _viewEvents;
        #endregion

        #region Settings area
        /// <summary>
        /// Several fields in this group have a ConfigFile counterpart of the same type, for example
        /// _logsUnit and _LogsUnit as byte, so those settings copy across without conversion.
        /// </summary>
        string _userLanguage;
        private byte _logsUnit;
        private bool _logsEnFlowConv;
        private byte _logsFlowUnit;
        private byte _logsFlowTimebase;
        private bool _logsXml;
        private Visibility _changeDEviceEnabled;
        private Visibility _mainUserInterfaceOnVisibility;
        /// <summary>
        /// Until assigned it holds IrCom, the first and zero member of ConnType.
        /// </summary>
        private ConnType _connectionType;
        private Visibility _pairedDeviceVisibility;
        private Visibility _baudrateVisibility;
        private Visibility _addressVisibility;
        private Visibility _btIconVisibility;
        private int _btScanDuration;
        private int _btConnectionTime;
        private GetTestMode420mAStatus.test_mode _testStatus;

        private string _backupFolder;
        private string _confFolder;
        private string _logsFolder;
        /// <summary>
        /// _sessionLogsFolder, _settingsFolder and _dataFolder have no matching ConfigFile field,
        /// unlike the other folder fields here.
        /// </summary>
        private string _sessionLogsFolder;
        private string _eventsFolder;
        private string _graphFolder;
        private string _firmwareFolder;
        private string _downloadFolder;
        private string _settingsFolder;
        private string _dataFolder;
        private string _logsFileType;
        private string _eventsFileType;
        private string _GraphFileType;
        /// <summary>
        /// A char holds exactly one character and is '\0' until assigned, the same as ConfigFile's
        /// separator fields.
        /// </summary>
        private char _logsSeparator;
        private char _eventsSeparator;
        private char _graphSeparator;
        private double _graphTimeHours;
        private double _graphTimeMinutes;
        private byte _graphUnitSelected;
        private bool _advancedModeEnabled;
        private bool _converter_808_Type;

        #endregion

        #region General monitoring

        private bool _saveFileAsBtnIsEnabled;
        private bool _saveFileBtnIsEnabled;

        #endregion

        #region Graph monitoring
        private string _flowrateTechUnitStr;
        private string _flowrateTimeBaseStr;
        private string _flowPERStr;
        private string _flowMSStr;
        private string _flowMaxStr;
        private string _flowMinStr;
        private string _flowDeltaStr;
        private System.DateTime _targetDateTime;
        private string _importGraphFileName;
        /// <summary>
        /// Until assigned it holds FlowrateData, the zero member of GraphImportType.
        /// </summary>
        private GraphImportType _importGraphDataType;
        private bool _importGraphDataOk;
        private bool _importTotNeg;
        /// <summary>
        /// DateTime fields start as DateTime.MinValue until code sets them.
        /// </summary>
        private System.DateTime _startGraphTime;
        private System.DateTime _stopGraphTime;
        #endregion

        #region Updates
        private bool _updateFWEnable;
        private bool _updateCheckEnable;
        private Visibility _updatePanelVisibility;
        private Visibility _comPortReadyVisibility;
        private Visibility _noComPortVisibility;
        private bool _startConnectionEnabled;
        private Visibility _betaVisibility;

        #endregion

        /// <summary>
        /// These are uint counters. Subtracting past zero in an unchecked context wraps around to
        /// 4,294,967,295 instead of going negative.
        /// </summary>
        private uint _rowToSync;
        private uint _blockToSync;
        private uint _firstLine;
        private uint _missedFirstLine;

        /// <summary>
        /// A string, the same type as TempLicenza.HWid.
        /// </summary>
        private string _hwKey;
    }
}
