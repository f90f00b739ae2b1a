/*
 * Drives a WPF screen that talks over one serial link to a field verification box and its sensor
 * test board, and loads and saves report and log files. A 100 ms DispatcherTimer runs
 * VerificatorHandler, which opens the local SQLite database once after each connect, shows the
 * test panel that matches the connected device, and periodically resends the info request to the
 * box. A second timer, ticking every 2 s, walks the SensorTestStep state machine one command at a
 * time. Each serial command is a fresh command object whose Completed handler copies results into
 * bound properties; the info and sensor handlers also restart the timer that was stopped before
 * sending. Report databases are ';'-separated text files that pass through FileCrypt, and after
 * every change the in-memory lists in DataAccess are copied again into their ObservableCollection
 * views. Shared flags such as VerificatorOnline, DatabaseReady and SensorBoardOnline decide which
 * path runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Serialization;
using MaterialDesignThemes.Wpf;
using Microsoft.Win32;
using UniversalConnect;
using UniversalConnect.Memory;
using PelneTia;
using UniversalConnect.StdCommands;
using System.Windows.Threading;
using Microsoft.Data.Sqlite;
using System.Security.Cryptography;
using CyvaLio.Utility;

namespace FieldVerificator
{
    /// <summary>
    /// This view model is created eagerly as a singleton. It owns the serial link to the
    /// verification box, the sensor-board test state machine, and the report and log loading and
    /// saving.
    /// </summary>
    public class MainPageViewModel : ObservableObject
    {
        #region Singleton
        //	Singleton
        #region Singleton

        // The singleton
        private static MainPageViewModel _instance = new MainPageViewModel();

        // Returns the instance
        public static MainPageViewModel Instance => _instance;

        #endregion

        #endregion

        #region Preview Reading Values
        /// <summary>
        /// These pass-through properties expose other singletons for binding. Each getter returns
        /// the shared Instance, so bindings and this class always work on the same object.
        /// </summary>
        public PelneTia.WritableParameters WrParameters => WritableParameters.Instance;

        public PelneTia.ReadOnlyParameters DeviceMeasures => ReadOnlyParameters.Instance;

        public UniversalConnect.Memory.Parameters DeviceParameters => UniversalConnect.Memory.Parameters.Instance;

        public SharedControls FieldVerificatorShared => SharedControls.Instance;

        public PelneTia.SkinData ActiveSkin => SkinData.Instance;

        /// <summary>
        /// DatabaseManager holds the report and test lists that this class fills and rebuilds,
        /// while SQLite work goes through static DataAccess methods called directly.
        /// </summary>
        public DataAccess DatabaseManager => DataAccess.Instance;
        #endregion

        #region Instance Variables
        // Field Verificator serial port handler
        private commPortHandler _portHandler;
        /// <summary>
        /// Replaced by GetFieldVerificatorInfo whenever the box is not yet online, and handed to
        /// every command object created afterwards, so all commands share this one link until the
        /// next fresh connect.
        /// </summary>
        public commPortHandler portHandler
        {
            get { return _portHandler; }
			set
            {
                _portHandler = value;
                OnPropertyChanged("portHandler");
            }
		}

        /// <summary>
        /// Backing list for SerialPortsCom. RefreshPortName clears and refills it, then wraps it in
        /// a new CollectionView.
        /// </summary>
        private IList<string> SerialPortsList = new List<string>();
        private CollectionView _serialPortsCom;
        public CollectionView SerialPortsCom
        {
            get { return _serialPortsCom; }

            set
            {
                if (value != _serialPortsCom)
                {
                    _serialPortsCom = value;
                    OnPropertyChanged("SerialPortsCom");
                }
            }
        }

        private string _fvCommPort;
        /// <summary>
        /// The constructor leaves the connect button disabled until a port is picked here. Setting
        /// the same name again does nothing, so the button keeps its current state.
        /// </summary>
        public string FvCommPort
        {
            get { return _fvCommPort; }

            set
            {
                if (value != _fvCommPort)
                {
                    _fvCommPort = value;
                    // Choosing any new port enables the connect button.
                    StartConnectionEnabled = true;
                    OnPropertyChanged("FvCommPort");
                }
            }
        }

        private string _connectionButtonText;
        /// <summary>
        /// Switched between "Connect" and "Disconnect" by DisconnectVerificator and by the first
        /// successful info reply. ConnectVerificator decides what to do from VerificatorOnline, not
        /// from this text.
        /// </summary>
        public string ConnectionButtonText
        {
            get { return _connectionButtonText; }

            set
            {
                if (value != _connectionButtonText)
                {
                    _connectionButtonText = value;
                    OnPropertyChanged("ConnectionButtonText");
                }
            }
        }

        private bool _startConnectionEnabled;
        public bool StartConnectionEnabled
        {
            get { return _startConnectionEnabled; }
            set
            {
                if (value != _startConnectionEnabled)
                {
                    _startConnectionEnabled = value;
                    OnPropertyChanged("StartConnectionEnabled");
                }
            }
        }

        private bool _fieldVerificatorReady;
        public bool FieldVerificatorReady
        {
            get { return _fieldVerificatorReady; }
            set
            {
                if (value != _fieldVerificatorReady)
                {
                    _fieldVerificatorReady = value;
                    OnPropertyChanged("FieldVerificatorReady");
                }
            }
        }
        private uint _dacValue;

        /// <summary>
        /// Sent to the box by SetVerificationDac. After a successful reply it is set again from the
        /// command object's own DacValue, and a failed reply leaves it unchanged.
        /// </summary>
        public uint DacValue
        {
            get { return _dacValue; }
            set
            {
                if (value != _dacValue)
                {
                    _dacValue = value;
                    OnPropertyChanged("DacValue");
                }
            }
        }

        private ushort _simulationValue;

        /// <summary>
        /// Sent by SetSimulationValue, so its range is that of a ushort, 0 to 65535. Like DacValue,
        /// it is written back from the command object only on success.
        /// </summary>
        public ushort SimulationValue
        {
            get { return _simulationValue; }
            set
            {
                if (value != _simulationValue)
                {
                    _simulationValue = value;
                    OnPropertyChanged("SimulationValue");
                }
            }
        }

        /// <summary>
        /// The 100 ms handler timer. It is stopped while an info request is pending and when
        /// disconnected, and in this class only GetFVInfo_Completed starts it.
        /// </summary>
        private DispatcherTimer VerificatorHandlerTimer;
        private byte[] SensorTestResultData = new byte[32];
        /// <summary>
        /// Holds the limits used for grading. It starts with the values a new ParametriVerificator
        /// carries, and LoadVerificatorParams overwrites them from the settings file when that file
        /// exists.
        /// </summary>
        private ParametriVerificator Parametri = new ParametriVerificator();

        public List<ReportLine> ReportList = new List<ReportLine>();
        public ObservableCollection<ReportLine> ReportView = new ObservableCollection<ReportLine>();
        public List<RisultatiTest.TestStep> TestList = new List<RisultatiTest.TestStep>();
        public ObservableCollection<RisultatiTest.TestStep> TestView = new ObservableCollection<RisultatiTest.TestStep>();
        #endregion

        #region Constructor
        /// <summary>
        /// Runs when the static _instance is initialised. It resets the UI flags, lists the ports,
        /// prepares the sensor results, writes a default settings file if none exists and builds
        /// the handler timer without starting it.
        /// </summary>
        public MainPageViewModel()
        {
            StartConnectionEnabled = false;
            FieldVerificatorReady = false;
            SensorBoardOnline = false;
            // All three test panels start hidden. Only the Run state of VerificatorHandler makes
            // one of them visible.
            FieldVerificatorShared.MC406TestVisibility = Visibility.Collapsed;
            FieldVerificatorShared.MC608TestVisibility = Visibility.Collapsed;
            FieldVerificatorShared.MC7000TestVisibility = Visibility.Collapsed;
            FieldVerificatorShared.VerificatorOnline = false;
            FieldVerificatorShared.VerificatorOnlineVisibility = Visibility.Collapsed;
            FieldVerificatorShared.DatabaseReady = false;
            ReportInfoCardVisibility = Visibility.Collapsed;
            FieldVerificatorShared.FvSaveReportInfoEnabled = false;
            FieldVerificatorShared.FvSaveReportInfo = false;

            // The port list is filled here so the combo box has entries before the user opens it.
            // RisultatiTest.Init_Sensore is called before any reading is copied into
            // RisultatiTest.Sensore.
            RefreshPortName();
            RisultatiTest.Init_Sensore();
            // Run at startup so a default settings file exists before any test reads limits.
            SaveVerificatorParamsDefault();

            // The timer is only created and wired here. It does not start until the first
            // successful info reply, so no handler tick runs before the box has answered.
            VerificatorHandlerTimer = new DispatcherTimer();
            VerificatorHandlerTimer.Tick += new EventHandler(VerificatorHandlerTimer_Tick);
            // This is a 100 ms tick. VerificatorHandler's ping counter is measured in these ticks.
            VerificatorHandlerTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            // Starting in Init means the first tick after a connect goes through the database
            // setup pass.
            VerificatorHandlerState = VerificatorHandlerStates.Init;

            // The public key is loaded once at startup. Every later encrypt and decrypt goes
            // through FileCrypt.Instance.
            FileCrypt.Instance.ImportPublicKey();

            // The report buttons stay disabled and hidden until the Init pass or a loaded database
            // file turns them on.
            FieldVerificatorShared.OpenReportBtnIsEnabled = false;
            FieldVerificatorShared.AddReportBtnVisibility = Visibility.Collapsed;
            FieldVerificatorShared.RemoveReportBtnVisibility = Visibility.Collapsed;
            FieldVerificatorShared.SaveDataBaseBtnVisibility = Visibility.Collapsed;
            ConnectionButtonText = "Connect";
        }
        #endregion

        #region Parameters
        public string Model;
        public string FWrelease;
        public string SeialNumber;
        public string CalibrationDate;

        public string DataSolutionPath => "\\Example Instruments\\ExampleLink\\";

        /// <summary>
        /// The leading backslash supplies the path separator when this is appended to
        /// DatabaseFolder in SaveVerificatorParamsDefault and LoadVerificatorParams.
        /// </summary>
        public string VerificatorSettingsFile => "\\VerificatorSettings.xml";
        #endregion

        #region Verificator Handler Timer
        /// <summary>
        /// Every tick goes straight to VerificatorHandler. Because this is a DispatcherTimer, the
        /// handler runs on the UI thread and can set bound properties directly.
        /// </summary>
        private void VerificatorHandlerTimer_Tick(object sender, EventArgs e)
        {
            VerificatorHandler();
        }
        #endregion

        #region Verificator ICommands
        private ICommand _toggleConnectCmd;
        /// <summary>
        /// Each command property creates its RelayCommand on the first get and returns the same
        /// instance afterwards. This one connects or disconnects through ConnectVerificator.
        /// </summary>
        public ICommand ToggleConnectCmd
        {
            get
            {
                if (_toggleConnectCmd == null)
                    _toggleConnectCmd = new RelayCommand((param) => this.ConnectVerificator());
                return _toggleConnectCmd;
            }
        }

        private ICommand _refreshPortNameCmd;
        public ICommand RefreshPortNameCmd
        {
            get
            {
                if (_refreshPortNameCmd == null)
                    _refreshPortNameCmd = new RelayCommand((param) => this.RefreshPortName());
                return _refreshPortNameCmd;
            }
        }

        /// <summary>
        /// SetVerificationOn only raises a request flag in SharedControls and sends nothing over
        /// the port from this class.
        /// </summary>
        private ICommand _setVerificationOnCmd;
        public ICommand SetVerificationOnCmd
        {
            get
            {
                if (_setVerificationOnCmd == null)
                    _setVerificationOnCmd = new RelayCommand((param) => this.SetVerificationOn());
                return _setVerificationOnCmd;
            }
        }

        private ICommand _resVerificationOnCmd;
        public ICommand ResVerificationOnCmd
        {
            get
            {
                if (_resVerificationOnCmd == null)
                    _resVerificationOnCmd = new RelayCommand((param) => this.ResVerificationOn());
                return _resVerificationOnCmd;
            }
        }

        private ICommand _setVerificationDacCmd;
        public ICommand SetVerificationDacCmd
        {
            get
            {
                if (_setVerificationDacCmd == null)
                    _setVerificationDacCmd = new RelayCommand((param) => this.SetVerificationDac());
                return _setVerificationDacCmd;
            }
        }

        /// <summary>
        /// Bound to SaveVerificatorParamsDefault, so pressing it writes a file only when none
        /// exists yet and never replaces current settings.
        /// </summary>
        private ICommand _saveVerificatorParamsCmd;
        public ICommand SaveVerificatorParamsCmd
        {
            get
            {
                if (_saveVerificatorParamsCmd == null)
                    _saveVerificatorParamsCmd = new RelayCommand((param) => this.SaveVerificatorParamsDefault());
                return _saveVerificatorParamsCmd;
            }
        }

        private ICommand _setSimulationValueCmd;
        public ICommand SetSimulationValueCmd
        {
            get
            {
                if (_setSimulationValueCmd == null)
                    _setSimulationValueCmd = new RelayCommand((param) => this.SetSimulationValue());
                return _setSimulationValueCmd;
            }
        }

        private ICommand _openSaveReportCmd;
        public ICommand OpenSaveReportCmd
        {
            get
            {
                if (_openSaveReportCmd == null)
                    _openSaveReportCmd = new RelayCommand((param) => this.OpenSaveReport());
                return _openSaveReportCmd;
            }
        }

        private ICommand _saveReportCmd;
        public ICommand SaveReportCmd
        {
            get
            {
                if (_saveReportCmd == null)
                    _saveReportCmd = new RelayCommand((param) => this.SaveReport());
                return _saveReportCmd;
            }
        }

        private ICommand _cancelReportCmd;
        public ICommand CancelReportCmd
        {
            get
            {
                if (_cancelReportCmd == null)
                    _cancelReportCmd = new RelayCommand((param) => this.CancelReport());
                return _cancelReportCmd;
            }
        }

        private ICommand _openReportCmd;
        public ICommand OpenReportCmd
        {
            get
            {
                if (_openReportCmd == null)
                    _openReportCmd = new RelayCommand((param) => this.OpenReport());
                return _openReportCmd;
            }
        }

        private ICommand _openDatabaseCmd;
        public ICommand OpenDatabaseCmd
        {
            get
            {
                if (_openDatabaseCmd == null)
                    _openDatabaseCmd = new RelayCommand((param) => this.OpenDatabase());
                return _openDatabaseCmd;
            }
        }

        private ICommand _addReportCmd;
        public ICommand AddReportCmd
        {
            get
            {
                if (_addReportCmd == null)
                    _addReportCmd = new RelayCommand((param) => this.AddReport());
                return _addReportCmd;
            }
        }

        private ICommand _removeReportCmd;
        public ICommand RemoveReportCmd
        {
            get
            {
                if (_removeReportCmd == null)
                    _removeReportCmd = new RelayCommand((param) => this.RemoveReport());
                return _removeReportCmd;
            }
        }

        private ICommand _saveReportFileCmd;
        public ICommand SaveReportFileCmd
        {
            get
            {
                if (_saveReportFileCmd == null)
                    _saveReportFileCmd = new RelayCommand((param) => this.SaveReportFile());
                return _saveReportFileCmd;
            }
        }

        private ICommand _openLogCmd;
        public ICommand OpenLogCmd
        {
            get
            {
                if (_openLogCmd == null)
                    _openLogCmd = new RelayCommand((param) => this.OpenLog());
                return _openLogCmd;
            }
        }

        /// <summary>
        /// Triggers one read of the two ADS1115 channels. The results are stored in SharedControls,
        /// not in this class.
        /// </summary>
        private ICommand _getADS1115ValuesCmd;
        public ICommand GetADS1115ValuesCmd
        {
            get
            {
                if (_getADS1115ValuesCmd == null)
                    _getADS1115ValuesCmd = new RelayCommand((param) => this.GetADS1115Values());
                return _getADS1115ValuesCmd;
            }
        }
        #endregion

        #region Test Variables
        /// <summary>
        /// Counts 100 ms handler ticks since the last info request. It is reset to 0 when a request
        /// is sent and on the first successful connect.
        /// </summary>
        private byte _pingCounter;
        public byte PingCounter
        {
            get
            {
                return _pingCounter;
            }
            set
            {
                if (value != _pingCounter)
                {
                    _pingCounter = value;
                    OnPropertyChanged("PingCounter");
                }
            }
        }

        /// <summary>
        /// In this class it is set true only when PingCounter has passed 50, and it is cleared in
        /// the same tick once the request is sent.
        /// </summary>
        private bool _pingRequest;
        public bool PingRequest 
        { 
            get { return _pingRequest;} 
            set 
            { 
                if(value != _pingRequest)
                {
                    _pingRequest = value;
                    OnPropertyChanged("PingRequest");
                }
            } 
        }

        /// <summary>
        /// Status text written by SensorTestFV_Completed for each board answer, for example
        /// "Standby", "In Progress" or "Time Out".
        /// </summary>
        private string _sensorTestStatus;
        public string SensorTestStatus 
        { 
            get { return _sensorTestStatus; } 
            set 
            {
                if(value != _sensorTestStatus)
                {
                    _sensorTestStatus = value;
                    OnPropertyChanged("SensorTestStatus");
                }  
            } 
        }

        /// <summary>
        /// The three ADC readings change only on a successful GetFVadcValues reply. Otherwise they
        /// keep their last values, or 0 before the first read.
        /// </summary>
        public uint ADC1_Value
        {
            get { return _adc1_Value; }
            set
            {
                if (value != _adc1_Value)
                {
                    _adc1_Value = value;
                    OnPropertyChanged("ADC1_Value");
                }
            }
        }
        private uint _adc1_Value;


        public uint ADC2_Value
        {
            get { return _adc2_Value; }
            set
            {
                if (value != _adc2_Value)
                {
                    _adc2_Value = value;
                    OnPropertyChanged("ADC2_Value");
                }
            }
        }
        private uint _adc2_Value;

        public uint ADC3_Value
        {
            get { return _adc3_Value; }
            set
            {
                if (value != _adc3_Value)
                {
                    _adc3_Value = value;
                    OnPropertyChanged("ADC3_Value");
                }
            }
        }
        private uint _adc3_Value;

        /// <summary>
        /// Shown while PopolaDataGrid reads a file. It is set to Hidden, not Collapsed, at the end,
        /// so the ring keeps its layout space.
        /// </summary>
        public Visibility LoadingRingVisibility
        {
            get { return _loadingRingVisibility; }
            set
            {
                if (value != _loadingRingVisibility)
                {
                    _loadingRingVisibility = value;
                    OnPropertyChanged("LoadingRingVisibility");
                }
            }
        }
        private Visibility _loadingRingVisibility;

        /// <summary>
        /// OpenSaveReport makes the info card visible and CancelReport hides it again. The
        /// constructor starts it collapsed.
        /// </summary>
        public Visibility ReportInfoCardVisibility
        {
            get { return _reportInfoCardVisibility; }
            set
            {
                if (value != _reportInfoCardVisibility)
                {
                    _reportInfoCardVisibility = value;
                    OnPropertyChanged("ReportInfoCardVisibility");
                }
            }
        }
        private Visibility _reportInfoCardVisibility;
        #endregion

        #region New ICommands
        private ICommand _getVerificationAdcCmd;
        public ICommand GetVerificationAdcCmd
        {
            get
            {
                if (_getVerificationAdcCmd == null)
                {
                    _getVerificationAdcCmd = new RelayCommand((param) => this.GetVerificationAdc());
                }

                return _getVerificationAdcCmd;
            }
        }

        /// <summary>
        /// These sensor commands send right away, outside the SensorPingTimer steps. Their answers
        /// still go through SensorTestFV_Completed, which sets the next step and starts the ping
        /// timer.
        /// </summary>
        private ICommand _sendSensorTestPingCmd;
        public ICommand SendSensorTestPingCmd
        {
            get
            {
                if (_sendSensorTestPingCmd == null)
                {
                    _sendSensorTestPingCmd = new RelayCommand((param) => this.SendSensorTestPing());
                }

                return _sendSensorTestPingCmd;
            }
        }

        private ICommand _sendSensorTestDryCmd;
        public ICommand SendSensorTestDryCmd
        {
            get
            {
                if (_sendSensorTestDryCmd == null)
                {
                    _sendSensorTestDryCmd = new RelayCommand((param) => this.SendSensorTestDry());
                }

                return _sendSensorTestDryCmd;
            }
        }

        /// <summary>
        /// In this class the wet test is sent only through this command. No timer step sends it.
        /// </summary>
        private ICommand _sendSensorTestWetCmd;
        public ICommand SendSensorTestWetCmd
        {
            get
            {
                if (_sendSensorTestWetCmd == null)
                {
                    _sendSensorTestWetCmd = new RelayCommand((param) => this.SendSensorTestWet());
                }

                return _sendSensorTestWetCmd;
            }
        }

        private ICommand _sendSensorTestGetResultsCmd;
        public ICommand SendSensorTestGetResultsCmd
        {
            get
            {
                if (_sendSensorTestGetResultsCmd == null)
                {
                    _sendSensorTestGetResultsCmd = new RelayCommand((param) => this.SendSensorTestGetResults());
                }

                return _sendSensorTestGetResultsCmd;
            }
        }
        #endregion

        #region Initialization Verificator Handler
        /// <summary>
        /// Init lasts for one tick after each successful connect, and Run then repeats on every
        /// following tick.
        /// </summary>
        private enum VerificatorHandlerStates
        {
            Init,
            Run
        }

        /// <summary>
        /// The constructor and the first successful info reply set it to Init. Only
        /// VerificatorHandler moves it to Run.
        /// </summary>
        private VerificatorHandlerStates VerificatorHandlerState;

        /// <summary>
        /// This runs on each 100 ms tick. Init opens the local SQLite database once, and Run then
        /// follows the connected device type and re-checks the box.
        /// </summary>
        public void VerificatorHandler()
        {
            switch(VerificatorHandlerState)
            {
                case VerificatorHandlerStates.Init:
                    // DatabaseReady guards the setup, so the database is initialised once per
                    // connection. DisconnectVerificator and PopolaDataGrid clear the flag.
                    if (!FieldVerificatorShared.DatabaseReady)
                    {
                        // The database path is rebuilt from DatabaseFolder on each Init pass, so a
                        // changed folder takes effect at the next connect.
                        FieldVerificatorShared.FvDatabase = FieldVerificatorShared.DatabaseFolder + "\\FieldVerificator_Database.sqlite";
                        InitDatabase(FieldVerificatorShared.FvDatabase);
                        // Settings are read on the same one-time pass, after the database, so from
                        // here on the grading limits come from the file if it exists.
                        LoadVerificatorParams();
                        FieldVerificatorShared.DatabaseReady = true;

                        // These values mark the local database as the active source in the UI.
                        // Loading a file through OpenDatabase later replaces the name.
                        FieldVerificatorShared.DbFileName = "FieldVerificator_Database";
                        FieldVerificatorShared.DbFileNameForeground = Brushes.Black;
                        FieldVerificatorShared.OpenReportBtnIsEnabled = true;
                        FieldVerificatorShared.AddReportBtnVisibility = Visibility.Visible;
                        FieldVerificatorShared.RemoveReportBtnVisibility = Visibility.Visible;
                    }
                    // Run is entered even when DatabaseReady was already true, so a reconnect with
                    // the database still open goes straight to the device checks.
                    VerificatorHandlerState = VerificatorHandlerStates.Run;
                    break;

                case VerificatorHandlerStates.Run:
				    // The panel choice reads DeviceOnline and RunningKey from the shared
				    // singletons. When DeviceOnline is false, the panels keep whatever visibility
				    // they already had.
				    if (FieldVerificatorShared.DeviceOnline)
				    {					
                        // Exactly one of the three test panels is made visible, chosen by the
                        // running key of the connected device. Any other key hides all three.
                        switch (DeviceParameters.RunningKey)
                        {
						    case UniversalConnect.Memory.Parameters.RunningKeys.MC3:
                                MC406_Test();
							break;

                            case UniversalConnect.Memory.Parameters.RunningKeys.MC7Batch:
                                MC7000_Test();
                            break;

						    case UniversalConnect.Memory.Parameters.RunningKeys.MC6:
						    MC608_Test();
						    break;

						    default:
						    TestNone();
						    break;
					    }
				    }

				    // The periodic re-check of the box runs only while both boards are online and
				    // no simulator test is marked running.
				    if (FieldVerificatorShared.VerificatorOnline && SensorBoardOnline && !FieldVerificatorShared.TestRunning)
				    {
					    // The counter climbs to 51, and the tick after that raises PingRequest. At
					    // the 100 ms tick this is roughly 5.2 s between re-checks.
					    if(PingCounter <= 50)
						    PingCounter++;
					    else
						    PingRequest = true;

					    // PingRequest is checked in the same tick that raised it, so the request
					    // goes out on the tick where the counter is already above 50.
					    if (PingRequest)
                        {
						    // Stop the timer first so no further tick fires another request while
						    // this one is pending. GetFVInfo_Completed restarts it.
						    VerificatorHandlerTimer.Stop();
						    // Counter and flag are cleared before sending, so counting starts
						    // again from zero once GetFVInfo_Completed restarts the timer.
						    PingCounter = 0;
						    PingRequest = false;
						    GetFieldVerificatorInfo();
					    }
				    }
                break;
        }
    }

        /// <summary>
        /// Calls DataAccess.InitializeDatabase on the given path, then copies the stored reports
        /// and test steps into DatabaseManager's lists and views. An empty table leaves the earlier
        /// view contents as they were.
        /// </summary>
        private void InitDatabase(string _database)
        {
            DataAccess.InitializeDatabase(_database);

            // GetReportList assigns a new list object, so the grid's items source is pointed at
            // that new list below.
            DatabaseManager.ReportList = DataAccess.GetReportList(_database);
            if (DatabaseManager.ReportList.Count != 0)
            {
                DatabaseManager.ReportView.Clear();
                DatabaseManager.ReportList.ForEach(p => { DatabaseManager.ReportView.Add(p); });
                // The items source is set to null and then reassigned so the binding sees a new
                // value and refreshes. Reassigning the same list alone would not raise a change.
                FieldVerificatorShared.ReportDbItemsSource = null;
                FieldVerificatorShared.ReportDbItemsSource = DatabaseManager.ReportList;
            }

            // The test steps are copied into FileTestView only. Unlike the report grid, no items
            // source is reassigned for them here.
            DatabaseManager.FileTestList = DataAccess.GetTestList(_database);
            if (DatabaseManager.FileTestList.Count != 0)
            {
                DatabaseManager.FileTestView.Clear();
                DatabaseManager.FileTestList.ForEach(p => { DatabaseManager.FileTestView.Add(p); });
            }
        }
        #endregion

        #region Simulator Test
            /// <summary>
            /// TestRunning is set and cleared within the same call, so it is never true between
            /// ticks. These methods only switch which panel is visible.
            /// </summary>
            private void MC406_Test()
        {
                FieldVerificatorShared.TestRunning = true;
                FieldVerificatorShared.MC406TestVisibility = Visibility.Visible;
			    FieldVerificatorShared.MC608TestVisibility = Visibility.Collapsed;
                FieldVerificatorShared.MC7000TestVisibility = Visibility.Collapsed;
                FieldVerificatorShared.TestRunning = false;
        }

        /// <summary>
        /// Shows only the MC7000 panel. It follows the same set-then-clear TestRunning pattern as
        /// MC406_Test.
        /// </summary>
        private void MC7000_Test()
        { 
			FieldVerificatorShared.TestRunning = true;
			FieldVerificatorShared.MC406TestVisibility = Visibility.Collapsed;
			FieldVerificatorShared.MC608TestVisibility = Visibility.Collapsed;
			FieldVerificatorShared.MC7000TestVisibility = Visibility.Visible;
			FieldVerificatorShared.TestRunning = false;
        }

        /// <summary>
        /// Shows only the MC608 panel. TestRunning is cleared again before the method returns.
        /// </summary>
        private void MC608_Test()
        {             
            FieldVerificatorShared.TestRunning = true;
            FieldVerificatorShared.MC406TestVisibility = Visibility.Collapsed;
			FieldVerificatorShared.MC608TestVisibility = Visibility.Visible;
			FieldVerificatorShared.MC7000TestVisibility = Visibility.Collapsed;
			FieldVerificatorShared.TestRunning = false;
        }

	    /// <summary>
	    /// Used for any running key other than the three handled ones. It hides every panel and,
	    /// unlike the others, only clears TestRunning.
	    /// </summary>
	    private void TestNone()
	    {
		    FieldVerificatorShared.TestRunning = false;
		    FieldVerificatorShared.MC406TestVisibility = Visibility.Collapsed;
		    FieldVerificatorShared.MC608TestVisibility = Visibility.Collapsed;
		    FieldVerificatorShared.MC7000TestVisibility = Visibility.Collapsed;
	    }
        #endregion

        #region Connect
        /// <summary>
        /// Rebuilds the port list from the system on each call. With no ports the combo box gets an
        /// empty view, and FvCommPort keeps its old value even if that port is gone.
        /// </summary>
        public void RefreshPortName()
        {
            string[] ports = SerialPort.GetPortNames();
            SerialPortsList.Clear();
            foreach (var port in ports)
            {
                // GetPortNames can list a name twice, so duplicates are skipped to keep the combo
                // box list unique.
                if (!SerialPortsList.Contains(port))
                    SerialPortsList.Add(port);

            }
            // A new CollectionView is assigned each time, so the setter's reference check always
            // sees a new value and raises the change.
            SerialPortsCom = new CollectionView(SerialPortsList);
        }


        /// <summary>
        /// Decides from VerificatorOnline alone. When online it disconnects; otherwise it sends an
        /// info request, and only a successful reply marks the box online.
        /// </summary>
        public void ConnectVerificator()
        {
            if (FieldVerificatorShared.VerificatorOnline)
                DisconnectVerificator();
            else
                GetFieldVerificatorInfo();
        }

        /// <summary>
        /// This tears down the link and clears the identity and database state. The next connect
        /// therefore starts with a fresh Init pass.
        /// </summary>
        public void DisconnectVerificator()
        {
            portHandler.close();
            FieldVerificatorShared.MC406TestVisibility = Visibility.Collapsed;
            FieldVerificatorShared.MC608TestVisibility = Visibility.Collapsed;
            // Both timers stop here, so neither the handler tick nor a sensor step runs until the
            // next successful connect starts them again.
            VerificatorHandlerTimer.Stop();
            StopSensorPingTimer();
            FieldVerificatorShared.FvModel = "";
            FieldVerificatorShared.FvFWrelease = "";
            FieldVerificatorShared.FvSeialNumber = "";
            FieldVerificatorShared.FvCalibrationDate = "";
            // Clearing VerificatorOnline makes the next ConnectVerificator create a new port
            // handler on the port selected at that time.
            FieldVerificatorShared.VerificatorOnline = false;
            // Clearing DatabaseReady lets the next Init pass reopen the database and reload the
            // settings.
            FieldVerificatorShared.DatabaseReady = false;
            FieldVerificatorShared.DbFileName = "";
            FieldVerificatorShared.DbFileNameForeground = Brushes.Black;
            FieldVerificatorShared.OpenReportBtnIsEnabled = false;
            FieldVerificatorShared.AddReportBtnVisibility = Visibility.Collapsed;
            FieldVerificatorShared.RemoveReportBtnVisibility = Visibility.Collapsed;
            ConnectionButtonText = "Connect";
        }

        /// <summary>
        /// Serves both the first connect and the periodic re-check. GetFVInfo_Completed tells them
        /// apart by VerificatorOnline.
        /// </summary>
        public void GetFieldVerificatorInfo()
        {
            // The port handler is made again on each connect, with the port chosen at that moment
            // and a fixed 115200 baud. The periodic re-check while online reuses it, so picking
            // another port in FvCommPort takes effect at the next connect.
            if (!FieldVerificatorShared.VerificatorOnline)
                portHandler = new commPortHandler(FvCommPort, 115200);

            // A new command object is made for every request, and its Completed handler is
            // attached before send so the reply is not missed.
            GetFVInfo GetFVInfo = new GetFVInfo(portHandler);
            GetFVInfo.Completed += GetFVInfo_Completed;
            GetFVInfo.send();
        }

        /// <summary>
        /// The sender is cast to GetFVInfo, so this handler must be attached only to GetFVInfo
        /// objects. A null sender is ignored without touching any state.
        /// </summary>
        private void GetFVInfo_Completed(object sender, CommandCompletedEventArgs e)
        {
            if (sender == null)
                return;

            GetFVInfo _GetFVInfo = sender as GetFVInfo;

            // Result is cast to CommandResult only after Error is checked. The && stops evaluation
            // when an error is present, so an errored reply never reaches the cast.
            if (e.Error == null && ((CommandResult)e.Result).Outcome == CommandResultOutcomes.CommandSuccess)
            {
                // Unsubscribe first so this command instance can't call back again after the state
                // below is set.
                _GetFVInfo.Completed -= GetFVInfo_Completed;
                // The identity fields, the button text and the ping timer are set only on the
                // first successful reply. A later periodic re-check only restarts the handler
                // timer.
                if (!FieldVerificatorShared.VerificatorOnline)
                {
                    // The identity values are copied from the received info into SharedControls
                    // for display. DisconnectVerificator blanks them again.
                    FieldVerificatorShared.FvModel = _GetFVInfo.FV_Info.RecievedFVInfo.Model;
                    FieldVerificatorShared.FvFWrelease = _GetFVInfo.FV_Info.RecievedFVInfo.FWrelease;
                    FieldVerificatorShared.FvSeialNumber = _GetFVInfo.FV_Info.RecievedFVInfo.SeialNumber;
                    FieldVerificatorShared.FvCalibrationDate = _GetFVInfo.FV_Info.RecievedFVInfo.CalibrationDate;
                    ConnectionButtonText = "Disconnect";
                    FieldVerificatorShared.VerificatorOnline = true;
                    PingCounter = 0;
                    PingRequest = false;
                    // Going back to Init makes the next tick reopen the local database if
                    // DisconnectVerificator has cleared DatabaseReady.
                    VerificatorHandlerState = VerificatorHandlerStates.Init;
                    StartSensorPingTimer();
                }

                // Every successful info reply restarts the handler timer. This includes the
                // periodic re-check, which stops the timer before it sends the request, so the
                // ticks resume only when the box answers.
                VerificatorHandlerTimer.Start();
            }
            else
            {
                // A failed or errored reply drops the whole connection. The handler is
                // unsubscribed on both branches, so each request object raises into this method at
                // most once.
                _GetFVInfo.Completed -= GetFVInfo_Completed;
                DisconnectVerificator();
            }
        }
        #endregion

        #region Verificator Commands
        /// <summary>
        /// Only raises the request flag. Repeated clicks leave a pending request as it is, and
        /// nothing here clears the flag.
        /// </summary>
        private void SetVerificationOn()
        {
            if (!FieldVerificatorShared.SetVerificationModeReq)
                FieldVerificatorShared.SetVerificationModeReq = true;
        }

        /// <summary>
        /// Same pattern as SetVerificationOn, but for the reset request flag.
        /// </summary>
        private void ResVerificationOn()
        {
            if (!FieldVerificatorShared.ResVerificationModeReq)
                FieldVerificatorShared.ResVerificationModeReq = true;
        }

        /// <summary>
        /// Sends the current DacValue and returns at once. The reply is handled later in
        /// SetFVdacValue_Completed.
        /// </summary>
        private void SetVerificationDac()
        {
            SetFVdacValue SetFVdacValue = new SetFVdacValue(portHandler);
            SetFVdacValue.DacValue = DacValue;
            SetFVdacValue.Completed += SetFVdacValue_Completed;
            SetFVdacValue.send();
        }

        /// <summary>
        /// On success DacValue is taken back from the command object. On failure or error the
        /// handler does nothing, and it is never unsubscribed from the instance.
        /// </summary>
        private void SetFVdacValue_Completed(object sender, CommandCompletedEventArgs e)
        {
            if (sender == null)
                return;

            SetFVdacValue _SetFVdacValue = sender as SetFVdacValue;

            if (e.Error == null && ((CommandResult)e.Result).Outcome == CommandResultOutcomes.CommandSuccess)
            {
                DacValue = _SetFVdacValue.DacValue;
            }
        }

        /// <summary>
        /// Sends the current SimulationValue in a new command object. The result arrives through
        /// SetFVsimulationValue_Completed.
        /// </summary>
        private void SetSimulationValue()
        {
            SetFVSimulationValue SetFVsimulationValue = new SetFVSimulationValue(portHandler);
            SetFVsimulationValue.SimulationValue = SimulationValue;
            SetFVsimulationValue.Completed += SetFVsimulationValue_Completed;
            SetFVsimulationValue.send();
        }

        /// <summary>
        /// Writes SimulationValue back from the command on success. A failed reply changes nothing
        /// and shows no message.
        /// </summary>
        private void SetFVsimulationValue_Completed(object sender, CommandCompletedEventArgs e)
        {
            if (sender == null)
                return;

            SetFVSimulationValue _SetFVsimulationValue = sender as SetFVSimulationValue;

            if (e.Error == null && ((CommandResult)e.Result).Outcome == CommandResultOutcomes.CommandSuccess)
            {
                SimulationValue = _SetFVsimulationValue.SimulationValue;
            }
        }

        /// <summary>
        /// Requests the three ADC readings of the box. The properties are updated only when the
        /// reply succeeds.
        /// </summary>
        private void GetVerificationAdc()
        {
            GetFVadcValues GetFVadcValues = new GetFVadcValues(portHandler);
            GetFVadcValues.Completed += GetFVadcValues_Completed;
            GetFVadcValues.send();
        }

        private void GetFVadcValues_Completed(object sender, CommandCompletedEventArgs e)
        {
            if (sender == null)
                return;

            GetFVadcValues _GetFVadcValues = sender as GetFVadcValues;

            if (e.Error == null && ((CommandResult)e.Result).Outcome == CommandResultOutcomes.CommandSuccess)
            {
                ADC1_Value = _GetFVadcValues.FV_Adc.RecievedFVAdcValues.ADC1_Value;
                ADC2_Value = _GetFVadcValues.FV_Adc.RecievedFVAdcValues.ADC2_Value;
                ADC3_Value = _GetFVadcValues.FV_Adc.RecievedFVAdcValues.ADC3_Value;
            }
        }

        /// <summary>
        /// Reads both ADS1115 channels. Channel 0 fills the 4-20 mA raw, voltage and current
        /// values, and channel 1 fills the coil current values in SharedControls.
        /// </summary>
        private void GetADS1115Values()
        {
            GetFVads1115Values GetFVads1115Values = new GetFVads1115Values(portHandler);
            GetFVads1115Values.Completed += GetFVads1115Values_Completed;
            GetFVads1115Values.send();
        }

        private void GetFVads1115Values_Completed(object sender, CommandCompletedEventArgs e)
        {
            if (sender == null)
                return;

            GetFVads1115Values _GetFVads1115Values = sender as GetFVads1115Values;

            if (e.Error == null && ((CommandResult)e.Result).Outcome == CommandResultOutcomes.CommandSuccess)
            {
                // Each channel gives three values: a raw count, a voltage and a current, all
                // copied as they are received.
                FieldVerificatorShared.ADS_420mA_RawValue		= _GetFVads1115Values.FV_ADS1115.RecievedFVads1115Values.CH0_RawValue;
                FieldVerificatorShared.ADS_420mA_VoltageValue	= _GetFVads1115Values.FV_ADS1115.RecievedFVads1115Values.CH0_VoltageValue;
				FieldVerificatorShared.ADS_420mA_CurrentValue	= _GetFVads1115Values.FV_ADS1115.RecievedFVads1115Values.CH0_CurrentValue;

                FieldVerificatorShared.ADS_ICoil_RawValue		= _GetFVads1115Values.FV_ADS1115.RecievedFVads1115Values.CH1_RawValue;
				FieldVerificatorShared.ADS_ICoil_VoltageValue	= _GetFVads1115Values.FV_ADS1115.RecievedFVads1115Values.CH1_VoltageValue;
				FieldVerificatorShared.ADS_ICoil_CurrentValue	= _GetFVads1115Values.FV_ADS1115.RecievedFVads1115Values.CH1_CurrentValue;
			}
		}

        #endregion

        #region Sensor Board
        /// <summary>
        /// Set true by a Standby answer and false when the box stops responding. The Standby step
        /// pings only while it is false, and VerificatorHandler re-checks the box only while it is
        /// true.
        /// </summary>
        private bool _sensorBoardOnline;
        public bool SensorBoardOnline
        {
            get
            {
                return _sensorBoardOnline;
            }
            set
            {
                if (value != _sensorBoardOnline)
                {
                    _sensorBoardOnline = value;
                    OnPropertyChanged("SensorBoardOnline");
                }
            }
        }
        /// <summary>
        /// Acts as the board status lamp: LimeGreen for Standby, YellowGreen for an error or
        /// timeout, and Red for offline or no reply from the box.
        /// </summary>
        private Brush _sensorBoardState;
        public Brush SensorBoardState
        {
            get { return _sensorBoardState; }

            set
            {
                if (value != _sensorBoardState)
                {
                    _sensorBoardState = value;
                    OnPropertyChanged("SensorBoardState");
                }
            }
        }

        /// <summary>
        /// Switched on together with the wet button by EnableSensorTest and off by
        /// DisableSensorTest. The abort button always gets the opposite state in those two helpers.
        /// </summary>
        private bool _testDryBtnIsEnabled;
        public bool TestDryBtnIsEnabled
        {
            get
            {
                return _testDryBtnIsEnabled;
            }
            set
            {
                if (value != _testDryBtnIsEnabled)
                {
                    _testDryBtnIsEnabled = value;
                    OnPropertyChanged("TestDryBtnIsEnabled");
                }
            }
        }

        private bool _testWetBtnIsEnabled;
        public bool TestWetBtnIsEnabled
        {
            get
            {
                return _testWetBtnIsEnabled;
            }
            set
            {
                if (value != _testWetBtnIsEnabled)
                {
                    _testWetBtnIsEnabled = value;
                    OnPropertyChanged("TestWetBtnIsEnabled");
                }
            }
        }

        private bool _abortSensTestBtnIsEnabled;
        public bool AbortSensTestBtnIsEnabled
        {
            get
            {
                return _abortSensTestBtnIsEnabled;
            }
            set
            {
                if (value != _abortSensTestBtnIsEnabled)
                {
                    _abortSensTestBtnIsEnabled = value;
                    OnPropertyChanged("AbortSensTestBtnIsEnabled");
                }
            }
        }

        private float _sensorTestCoil;
        public float SensorTestCoil 
        { 
            get 
            { 
                return _sensorTestCoil;
            } 
            set
            {
                if(value != _sensorTestCoil)
                {
                    _sensorTestCoil = value;
                    OnPropertyChanged("SensorTestCoil");
                }
            }
        }

        private float _sensorTestRL_DC;
        public float SensorTestRL_DC 
        { 
            get 
            { 
                return _sensorTestRL_DC;
            } 
            set
            {
                if(value != _sensorTestRL_DC)
                {
                    _sensorTestRL_DC = value;
                    OnPropertyChanged("SensorTestRL_DC");
                }    
            }
        }

        /// <summary>
        /// Display text for the coil resistance: "--" after ClearSensorResults, "&gt;1KOhm" above
        /// 1000, and the RtoKohm text otherwise.
        /// </summary>
        private string _resistanceValue;
        public string ResistanceValue
        {
            get
            {
                return _resistanceValue;
            }
            set
            {
                if (value != _resistanceValue)
                {
                    _resistanceValue = value;
                    OnPropertyChanged("ResistanceValue");
                }
            }
        }

        /// <summary>
        /// Background of the resistance box: green, yellow-green or red after grading, and
        /// transparent after ClearSensorResults.
        /// </summary>
        private Brush _resistanceVauleBackground;
        public Brush ResistanceVauleBackground
        {
            get { return _resistanceVauleBackground; }

            set
            {
                if (value != _resistanceVauleBackground)
                {
                    _resistanceVauleBackground = value;
                    OnPropertyChanged("ResistanceVauleBackground");
                }
            }
        }

        /// <summary>
        /// Set to "ABORTED" by SensorError and to "--" by ClearSensorResults.
        /// </summary>
        private string _testSensorResult;
        public string TestSensorResult
        {
            get
            {
                return _testSensorResult;
            }
            set
            {
                if (value != _testSensorResult)
                {
                    _testSensorResult = value;
                    OnPropertyChanged("TestSensorResult");
                }
            }
        }
        private Brush _testSensorResultBackground;
        public Brush TestSensorResultBackground
        {
            get { return _testSensorResultBackground; }

            set
            {
                if (value != _testSensorResultBackground)
                {
                    _testSensorResultBackground = value;
                    OnPropertyChanged("TestSensorResultBackground");
                }
            }
        }

        /// <summary>
        /// The four isolation lamps are set only by ModulaLedsTest, each from one RH_* grade
        /// through LedTest.
        /// </summary>
        private Brush _isolationACCheck;
        public Brush IsolationACCheck
        {
            get { return _isolationACCheck; }

            set
            {
                if (value != _isolationACCheck)
                {
                    _isolationACCheck = value;
                    OnPropertyChanged("IsolationACCheck");
                }
            }
        }

        private Brush _isolationDCCheck;
        public Brush IsolationDCCheck
        {
            get { return _isolationDCCheck; }

            set
            {
                if (value != _isolationDCCheck)
                {
                    _isolationDCCheck = value;
                    OnPropertyChanged("IsolationDCCheck");
                }
            }
        }

        private Brush _isolationTCCheck;
        public Brush IsolationTCCheck
        {
            get { return _isolationTCCheck; }

            set
            {
                if (value != _isolationTCCheck)
                {
                    _isolationTCCheck = value;
                    OnPropertyChanged("IsolationTCCheck");
                }
            }
        }

        private Brush _isolationECCheck;
        public Brush IsolationECCheck
        {
            get { return _isolationECCheck; }

            set
            {
                if (value != _isolationECCheck)
                {
                    _isolationECCheck = value;
                    OnPropertyChanged("IsolationECCheck");
                }
            }
        }

        /// <summary>
        /// Collapsed by SensorError when a run is aborted.
        /// </summary>
        private Visibility _sensorTestRingVisibility;
        public Visibility SensorTestRingVisibility
        {
            get
            {
                return _sensorTestRingVisibility;
            }
            set
            {
                if (value != _sensorTestRingVisibility)
                {
                    _sensorTestRingVisibility = value;
                    OnPropertyChanged("SensorTestRingVisibility");
                }
            }
        }
        #endregion

        #region Sensor Ping Timer
        /// <summary>
        /// Each value names what the next SensorPingTimer tick does. The sending steps stop the
        /// timer and send one command, while End, Error and Offline update state and return to
        /// Standby without sending.
        /// </summary>
        public enum SensorTestStep
        {
            Standby,
            Start,
            Wait,
            GetResults,
            End,
            Error,
            Offline,
            VerificatorOffline
        }

        /// <summary>
        /// Written by SensorTestFV_Completed after each answer and read on the next tick.
        /// StartSensorPingTimer and StopSensorPingTimer reset it to Standby.
        /// </summary>
        private SensorTestStep STestStep;

        /// <summary>
        /// Replaced on each connect. StopSensorPingTimer stops the previous one and removes its
        /// Tick handler.
        /// </summary>
        private DispatcherTimer SensorPingTimer;

        /// <summary>
        /// A new timer is built on every connect, and its 2 s tick drives the SensorTestStep state
        /// machine. Each step that sends a command stops the timer, and SensorTestFV_Completed
        /// restarts it, so at most one sensor command is outstanding.
        /// </summary>
        private void StartSensorPingTimer()
        {
            SensorPingTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(2000)
            };
            SensorPingTimer.Tick += new EventHandler(SensorPingTimer_Tick);
            STestStep = SensorTestStep.Standby;
            // The first tick comes 2 s after the connect. Because the board is not yet marked
            // online, Standby then sends the first ping.
            SensorPingTimer.Start();
        }

        // Stop Ping Timer
        private void StopSensorPingTimer()
        {
            // The null check covers a disconnect that happens before any connect has built the
            // timer, such as a failed first info reply.
            if (SensorPingTimer != null)
            {
                SensorPingTimer.Stop();
                // Removing the handler means this stopped timer can no longer drive the state
                // machine. The next connect builds a new timer anyway.
                SensorPingTimer.Tick -= new EventHandler(SensorPingTimer_Tick);
            }
            // Resetting to Standby means the next connect starts from the ping step.
            STestStep = SensorTestStep.Standby;
        }

        // Ping Timer Ticks
        private void SensorPingTimer_Tick(object sender, EventArgs e)
        {
            switch(STestStep)
            {
                case SensorTestStep.Standby:
                    // In Standby the board is pinged only while it is offline. Once Standby
                    // marks it online, the idle ticks do nothing.
                    if (!SensorBoardOnline)
                    {
                        SensorPingTimer.Stop();
                        SendSensorTestPing();
                    }
                    break;

                // Start sends the dry test and waits for its answer before any further tick.
                case SensorTestStep.Start:
                    SensorPingTimer.Stop();
                    SendSensorTestDry();
                    break;

                // Wait pings again to poll a test in progress. The answer chooses the next step,
                // so polling continues every 2 s while the board reports a test in progress.
                case SensorTestStep.Wait:
                    SensorPingTimer.Stop();
                    SendSensorTestPing();
                    break;

                // GetResults asks for the readings. A COMPLETED answer to this command moves the
                // step to End instead of asking again.
                case SensorTestStep.GetResults:
                    SensorPingTimer.Stop();
                    SendSensorTestGetResults(); 
                    break;

                // End and Error only update the display and fall back to Standby. They send
                // nothing, so the timer keeps running.
                case SensorTestStep.End:
                    // Grading runs on the tick after the results arrived. The step then returns to
                    // Standby, where idle ticks send nothing while the board is online.
                    RisultatoSensorTest();
                    STestStep = SensorTestStep.Standby;
                    break;

                case SensorTestStep.Error:
                    SensorError();
                    STestStep = SensorTestStep.Standby;
                    break;

                // Offline returns to Standby without sending. Whether Standby then pings depends
                // on SensorBoardOnline, which an Offline answer leaves unchanged.
                case SensorTestStep.Offline:
                    STestStep = SensorTestStep.Standby;
                    break;

                // This state is set when the box itself stops answering. Disconnecting stops this
                // timer and resets the step to Standby.
                case SensorTestStep.VerificatorOffline:
                    // DisconnectVerificator calls StopSensorPingTimer, which stops this timer,
                    // removes this handler and resets the step. So this case runs once per loss of
                    // the box.
                    DisconnectVerificator();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// An aborted run is appended to the test log as a fixed step with ID 99, so it stays
        /// separate from the TestID sequence. The whole view is then rebuilt.
        /// </summary>
        private void SensorError()
        {
            RisultatiTest.TestStep AbortTest = new RisultatiTest.TestStep();
            AbortTest.ID = 99;
            AbortTest.Description = "Simulator Error";
            AbortTest.Reference = "Abort";
            AbortTest.Result = "Error";
            // The abort step goes into the same TestList as the graded steps, so it shows in the
            // log view in the order it happened.
            DatabaseManager.TestList.Add(AbortTest);
            DatabaseManager.TestView.Clear();
            // The view is cleared and refilled from the list in list order. The
            // ObservableCollection raises one reset and then one add for each item.
            DatabaseManager.TestList.ForEach(p => { DatabaseManager.TestView.Add(p); });

            SensorTestRingVisibility = Visibility.Collapsed;
            
			TestSensorResultBackground = new SolidColorBrush(Colors.Red);
            TestSensorResult = "ABORTED";
        }

        /// <summary>
        /// Each sender builds a new SensorTestFV on the shared portHandler, sets its command type
        /// and routes the answer to SensorTestFV_Completed.
        /// </summary>
        private void SendSensorTestPing()
        {
            SensorTestFV SensorTestFV = new SensorTestFV(portHandler);
            SensorTestFV.CommandType = SensorTestFV.SensorTestCmd.Ping;
            SensorTestFV.Completed += SensorTestFV_Completed;
            SensorTestFV.send();
        }

		/// <summary>
		/// The wet test uses the same flow as the dry test. It differs only in the command type it
		/// sets.
		/// </summary>
		private void SendSensorTestWet()
		{
			SensorTestFV SensorTestFV = new SensorTestFV(portHandler);
			SensorTestFV.CommandType = SensorTestFV.SensorTestCmd.WetTest;
			SensorTestFV.Completed += SensorTestFV_Completed;
			SensorTestFV.send();
		}

		private void SendSensorTestDry()
        {
            SensorTestFV SensorTestFV = new SensorTestFV(portHandler);
            SensorTestFV.CommandType = SensorTestFV.SensorTestCmd.DryTest;
            SensorTestFV.Completed += SensorTestFV_Completed;
            SensorTestFV.send();
        }

        private void SendSensorTestGetResults()
        {
            SensorTestFV SensorTestFV = new SensorTestFV(portHandler);
            SensorTestFV.CommandType = SensorTestFV.SensorTestCmd.GetResults;
            SensorTestFV.Completed += SensorTestFV_Completed;
            SensorTestFV.send();
        }

        /// <summary>
        /// Each answer from the board sets the step for the next tick. READY leads to Standby, BUSY
        /// to Wait (ping again), COMPLETED to GetResults (to End after GetResults), and ERROR or TIMEOUT to Error. A
        /// transport failure or non-success result leads to VerificatorOffline.
        /// </summary>
        private void SensorTestFV_Completed(object sender, CommandCompletedEventArgs e)
        {
            if (sender == null)
                return;

            SensorTestFV _SensorTestFV = sender as SensorTestFV;

            if (e.Error == null && ((CommandResult)e.Result).Outcome == CommandResultOutcomes.CommandSuccess)
            {
                switch (_SensorTestFV.CommandAnswer)
                {
                    // A Standby answer enables the dry and wet buttons and marks the board online.
                    // That also lets VerificatorHandler resume its periodic re-checks of the box.
                    case SensorTestFV.SensorTestAnswer.Standby:
                        EnableSensorTest();
                        SensorBoardState = new SolidColorBrush(Colors.LimeGreen);
                        SensorTestStatus = "Standby";
                        SensorBoardOnline = true;
                        STestStep = SensorTestStep.Standby;
                        break;

                    // While the board reports a test in progress, only the status text changes and
                    // the next tick pings again.
                    case SensorTestFV.SensorTestAnswer.TestInProgress:
                        SensorTestStatus = "In Progress";
                        STestStep = SensorTestStep.Wait;
                        break;

                    // An ERROR answer leaves SensorBoardOnline as it was. The Error step then logs
                    // the abort on the next tick and returns to Standby.
                    case SensorTestFV.SensorTestAnswer.TestError:
                        SensorBoardState = new SolidColorBrush(Colors.YellowGreen);
                        SensorTestStatus = "Error";
                        STestStep = SensorTestStep.Error;
                        break;

                    case SensorTestFV.SensorTestAnswer.TestCompleted:

                        // The readings are copied on every COMPLETED; the answer to GetResults carries
                        // them and leads to End, where RisultatoSensorTest grades only R_Coil.
                        RisultatiTest.Sensore.R_Coil =    _SensorTestFV.R_Coil;
                        RisultatiTest.Sensore.RL_DC =     _SensorTestFV.RL_DC;
                        RisultatiTest.Sensore.RL_EC =     _SensorTestFV.RL_EC;
                        RisultatiTest.Sensore.RL_TC =     _SensorTestFV.RL_TC;

                        RisultatiTest.Sensore.RH_AC =     _SensorTestFV.RH_AC;
                        RisultatiTest.Sensore.RH_DC =     _SensorTestFV.RH_DC;
                        RisultatiTest.Sensore.RH_EC =     _SensorTestFV.RH_EC;
                        RisultatiTest.Sensore.RH_TC =     _SensorTestFV.RH_TC;

						SensorTestStatus = "Completed";
                        // For example, a COMPLETED answer to a Wait ping sets GetResults. The next
                        // tick sends GetResults, and the COMPLETED answer to that sets End, so the
                        // readings are graded one tick, 2 s, later.
                        STestStep = _SensorTestFV.CommandType == SensorTestFV.SensorTestCmd.GetResults ? SensorTestStep.End : SensorTestStep.GetResults;
                        break;

                    // Offline disables the test buttons and turns the lamp red, but it does not
                    // clear SensorBoardOnline.
                    case SensorTestFV.SensorTestAnswer.Offline:
                        DisableSensorTest();
                        SensorBoardState = new SolidColorBrush(Colors.Red);
                        SensorTestStatus = "Offline";
                        STestStep = SensorTestStep.Offline;
                        break;

                    // A timeout is handled like an error, with the same lamp colour and the same
                    // Error step, and only the status text differs.
                    case SensorTestFV.SensorTestAnswer.TimeOut:
                        SensorBoardState = new SolidColorBrush(Colors.YellowGreen);
                        SensorTestStatus = "Time Out";
                        STestStep = SensorTestStep.Error;
                        break;

                    // Any other answer changes nothing here, but the timer is still restarted
                    // below, so the same step runs again on the next tick.
                    default:
                        break;
                }
            }
            else
            {
                // A transport error or a non-success result is treated as the box itself not
                // answering, not just the sensor board. The buttons are disabled and the step
                // leads to a disconnect.
                DisableSensorTest();
                SensorBoardState = new SolidColorBrush(Colors.Red);
                SensorTestStatus = "Verificator Board Not Responding";
                STestStep = SensorTestStep.VerificatorOffline;
                SensorBoardOnline = false;
            }

            // Unsubscribe from this instance before restarting the timer, so a late callback can't
            // drive the state machine twice.
            _SensorTestFV.Completed -= SensorTestFV_Completed;
            // This restarts the timer in every case, including the VerificatorOffline path. That
            // path relies on the next tick to disconnect.
            SensorPingTimer.Start();
        }

        /// <summary>
        /// The coil resistance is graded against R_Coil_min..R_Coil_max inclusive. The result is
        /// logged as a report step with the next TestID.
        /// </summary>
        private void RisultatoSensorTest()
        {
            // Values above 1000 Ω are shown as a fixed ">1KOhm" label instead of the scaled
            // number. The log line below still uses the scaled value.
            if (RisultatiTest.Sensore.R_Coil > 1000.0)
            {
                ResistanceValue = ">1KOhm";
            }
            else
            {
                ResistanceValue = RtoKohm(RisultatiTest.Sensore.R_Coil);
            }

            // The limits come from Parametri, which the settings file may have replaced. For
            // example, with limits 10 and 200 a reading of 150 grades PASS_Verify and 250 grades
            // FAIL.
            float Min_Coil_Sensor = Parametri.TestSensore.R_Coil_min;
            float Max_Coil_Sensor = Parametri.TestSensore.R_Coil_max;
            if (RisultatiTest.Sensore.R_Coil >= Min_Coil_Sensor && RisultatiTest.Sensore.R_Coil <= Max_Coil_Sensor)
            {
                RisultatiTest.Sensore.Esito_R_Coil = RisultatiTest.Esito.PASS_Verify;
                ResistanceVauleBackground = new SolidColorBrush(Colors.LimeGreen);
            }
            else if (RisultatiTest.Sensore.R_Coil >= Parametri.TestSensore.R_Coil_min && RisultatiTest.Sensore.R_Coil <= Parametri.TestSensore.R_Coil_max)
            {
                RisultatiTest.Sensore.Esito_R_Coil = RisultatiTest.Esito.PASS_Def;
                ResistanceVauleBackground = new SolidColorBrush(Colors.YellowGreen);
            }
            else
            {
                // Any reading outside the inclusive range grades FAIL. This includes 0 whenever
                // the minimum is above 0.
                RisultatiTest.Sensore.Esito_R_Coil = RisultatiTest.Esito.FAIL;
                ResistanceVauleBackground = new SolidColorBrush(Colors.Red);
            }

            // Notifica_Log returns the following ID, so this assignment advances the shared
            // counter for the next logged step.
            TestID = Notifica_Log(TestID, "Sens.", RisultatiTest.Sensore.Test_R_Coil, ">" + RtoKohm(Min_Coil_Sensor) + "/<" + RtoKohm(Max_Coil_Sensor), RtoKohm(RisultatiTest.Sensore.R_Coil), RisultatiTest.Sensore.Esito_R_Coil);
        }

        /// <summary>
        /// Used when the board is offline or the box does not answer. It switches off both test
        /// buttons and switches on the abort button.
        /// </summary>
        private void DisableSensorTest()
        {
            TestDryBtnIsEnabled = false;
            TestWetBtnIsEnabled = false;
            AbortSensTestBtnIsEnabled = true;
        }

        /// <summary>
        /// Called on every Standby answer, so the buttons are enabled again after each finished or
        /// aborted run.
        /// </summary>
        private void EnableSensorTest()
        {
            TestDryBtnIsEnabled = true;
            TestWetBtnIsEnabled = true;
            AbortSensTestBtnIsEnabled = false;
        }
        #endregion

        #region Risultati
        /// <summary>
        /// Static, so step numbering keeps counting across reconnects and nothing in this class
        /// resets it. For example, the first logged step gets 1 and TestID then becomes 2.
        /// </summary>
        private static int TestID = 1;

        /// <summary>
        /// Fills in the TestStep object passed in, appends that same object to TestList and
        /// rebuilds TestView. Passing the same object again adds a second reference to it, which
        /// shows the latest values in both rows.
        /// </summary>
        private int Notifica_Log(int ID, string device, RisultatiTest.TestStep Test, string reference, string reading, RisultatiTest.Esito result)
        {
            Test.Device = device;
            Test.Reference = reference;
            // This is a post-increment. The step gets the ID passed in, and the caller receives
            // that ID plus one (in 5, stored 5, returned 6).
            Test.ID = ID++;
            Test.Reading = reading;
            // Both PASS grades are written as the same "PASS" text. Only the colour set elsewhere
            // tells them apart.
            switch (result)
            {
                // DaEseguire maps to "N.E.". A value outside these four cases leaves Result as it
                // was on the object.
                case RisultatiTest.Esito.DaEseguire:
                    Test.Result = "N.E.";
                break;

                case RisultatiTest.Esito.FAIL:
                    Test.Result = "FAIL";
                break;

                case RisultatiTest.Esito.PASS_Def:
                    Test.Result = "PASS";
                break;

                case RisultatiTest.Esito.PASS_Verify:
                    Test.Result = "PASS";
                break;
            }
            DatabaseManager.TestList.Add(Test);
            DatabaseManager.TestView.Clear();
            DatabaseManager.TestList.ForEach(p => { DatabaseManager.TestView.Add(p); });
            return ID;
        }

        /// <summary>
        /// The unit is scaled by thresholds: 1500000 → "1.5 MOhm", 2500 → "2.5 KOhm", 12.34 → "12.3
        /// Ohm". The "#.0" format drops the leading zero, so 0.5 → ".5 Ohm". The number uses the
        /// current culture's decimal separator.
        /// </summary>
        private string RtoKohm(float value)
        {
            string ohm = "Ohm";

            if (value >= 1000000.0f)
            {                
                float mohm = value / 1000000.0f;
                // The default float ToString is used, so the number of digits varies. For example,
                // 1234567 gives "1.234567 MOhm" and 2500 gives "2.5 KOhm".
                return mohm.ToString() + " M" + ohm;
            }

            if (value >= 1000.0f)
            {
                return (value / 1000.0f).ToString() + " K" + ohm;
            }

            // Values below 1000 keep one decimal. A reading of 0 prints ".0 Ohm", and negative
            // values keep their sign, as in "-5.0 Ohm".
            return value.ToString("#.0 ") + ohm;
        }
        #endregion

        #region Modula Led
        /// <summary>
        /// PASS_Verify shows green, PASS_Def yellow-green, FAIL red, and not yet run grey. Any
        /// other value shows transparent.
        /// </summary>
        private Brush LedTest(RisultatiTest.Esito res)
		{
			if (res == RisultatiTest.Esito.PASS_Verify)
			{
				return new SolidColorBrush(Colors.LimeGreen);
			}

			if (res == RisultatiTest.Esito.PASS_Def)
			{
				return new SolidColorBrush(Colors.YellowGreen);
			}

			if (res == RisultatiTest.Esito.FAIL)
            {
                return new SolidColorBrush(Colors.Red);
            }

            if (res == RisultatiTest.Esito.DaEseguire)
            {
                return new SolidColorBrush(Colors.Gray);
            }

            return new SolidColorBrush(Colors.Transparent);
        }

        /// <summary>
        /// All readings are reset to 0 and every grade to DaEseguire. The LEDs are refreshed
        /// afterwards so they show grey instead of an earlier result.
        /// </summary>
        private void ClearSensorResults()
        {
            RisultatiTest.Sensore.R_Coil = 0.0f;
            RisultatiTest.Sensore.RL_DC = 0.0f;
            RisultatiTest.Sensore.RL_EC = 0.0f;
            RisultatiTest.Sensore.RL_TC = 0.0f;

            RisultatiTest.Sensore.RH_AC = 0.0f;
            RisultatiTest.Sensore.RH_DC = 0.0f;
            RisultatiTest.Sensore.RH_EC = 0.0f;
            RisultatiTest.Sensore.RH_TC = 0.0f;

            RisultatiTest.Sensore.Esito_R_Coil = RisultatiTest.Esito.DaEseguire;

            RisultatiTest.Sensore.Esito_RL_DC = RisultatiTest.Esito.DaEseguire;
            RisultatiTest.Sensore.Esito_RL_EC = RisultatiTest.Esito.DaEseguire;
            RisultatiTest.Sensore.Esito_RL_TC = RisultatiTest.Esito.DaEseguire;

            RisultatiTest.Sensore.Esito_RH_AC = RisultatiTest.Esito.DaEseguire;
            RisultatiTest.Sensore.Esito_RH_DC = RisultatiTest.Esito.DaEseguire;
            RisultatiTest.Sensore.Esito_RH_EC = RisultatiTest.Esito.DaEseguire;
            RisultatiTest.Sensore.Esito_RH_TC = RisultatiTest.Esito.DaEseguire;

            RisultatiTest.Sensore.Esito = RisultatiTest.Esito.DaEseguire;

            ModulaLedsTest();

            // The "--" placeholders and transparent backgrounds mark that no result is shown yet,
            // until RisultatoSensorTest or SensorError sets them again.
            ResistanceValue = "--";
            ResistanceVauleBackground = new SolidColorBrush(Colors.Transparent);

            TestSensorResultBackground = new SolidColorBrush(Colors.Transparent);
            TestSensorResult = "--";
        }

        /// <summary>
        /// Only the four RH_* isolation grades have lamps. The RL_* grades and the coil grade are
        /// not shown through LedTest here.
        /// </summary>
        private void ModulaLedsTest()
        {
            IsolationACCheck = LedTest(RisultatiTest.Sensore.Esito_RH_AC);
            IsolationDCCheck = LedTest(RisultatiTest.Sensore.Esito_RH_DC);
            IsolationECCheck = LedTest(RisultatiTest.Sensore.Esito_RH_EC);
            IsolationTCCheck = LedTest(RisultatiTest.Sensore.Esito_RH_TC);
        }
        #endregion

        #region Settings
        /// <summary>
        /// This writes the built-in limits as an XML settings file only when the settings folder
        /// already exists and the file is absent. An existing file is never overwritten, and
        /// nothing is written if the folder is missing.
        /// </summary>
        private void SaveVerificatorParamsDefault()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(SettingsFile));
            SettingsFile settings = new SettingsFile();

            // Each group of limits is copied under a prefixed name. LoadVerificatorParams reads
            // the same file back through SettingsFile.Load and CopyTo.
            settings.Simulazione_DAC_Zero = Parametri.Simul.DAC_Zero;
            settings.Simulazione_zero_Res_min = Parametri.Simul.zero_Res_min;
            settings.Simulazione_zero_Res_max = Parametri.Simul.zero_Res_max;
            settings.Simulazione_DAC_Low_608 = Parametri.Simul.DAC_Low_608;
            settings.Simulazione_DAC_Low_406 = Parametri.Simul.DAC_Low_406;
            settings.Simulazione_Low_Res_min = Parametri.Simul.Low_Res_min;
            settings.Simulazione_Low_Res_max = Parametri.Simul.Low_Res_max;
            settings.Simulazione_HI_Res_min = Parametri.Simul.HI_Res_min;
            settings.Simulazione_HI_Res_max = Parametri.Simul.HI_Res_max;
            settings.Simulazione_DAC_Hi_608 = Parametri.Simul.DAC_Hi_608;
            settings.Simulazione_DAC_Hi_406 = Parametri.Simul.DAC_Hi_406;
            settings.Simulazione_Tolleranza_MaxPerc = Parametri.Simul.Tolleranza_MaxPerc;
            settings.Simulazione_Tolleranza_MinPerc = Parametri.Simul.Tolleranza_MinPerc;

            settings.TestSens_R_Coil_min = Parametri.TestSensore.R_Coil_min;
            settings.TestSens_R_Coil_max = Parametri.TestSensore.R_Coil_max;
            settings.TestSens_RL_Min = Parametri.TestSensore.RL_Min;
            settings.TestSens_RH_Min = Parametri.TestSensore.RH_Min;
            settings.TestSens_MaxDiffPerc = Parametri.TestSensore.MaxDiffPerc;

            settings.I4_20mA_Offset_min = Parametri.Para4_20mA.Offset_min;
            settings.I4_20mA_Offset_max = Parametri.Para4_20mA.Offset_max;
            settings.I4_20mA_Offset_limit = Parametri.Para4_20mA.Offset_limit;
            settings.I4_20mA_I4mA_min = Parametri.Para4_20mA.I4mA_min;
            settings.I4_20mA_I4mA_max = Parametri.Para4_20mA.I4mA_max;
            settings.I4_20mA_I4mA_limit = Parametri.Para4_20mA.I4mA_limit;
            settings.I4_20mA_I12mA_min = Parametri.Para4_20mA.I12mA_min;
            settings.I4_20mA_I12mA_max = Parametri.Para4_20mA.I12mA_max;
            settings.I4_20mA_I12mA_limit = Parametri.Para4_20mA.I12mA_limit;
            settings.I4_20mA_I20mA_min = Parametri.Para4_20mA.I20mA_min;
            settings.I4_20mA_I20mA_max = Parametri.Para4_20mA.I20mA_max;
            settings.I4_20mA_I20mA_limit = Parametri.Para4_20mA.I20mA_limit;

            settings.ParaICoil_Offset_min = Parametri.ICoil.Offset_min;
            settings.ParaICoil_Offset_max = Parametri.ICoil.Offset_max;
            settings.ParaICoil_I_125mA_min = Parametri.ICoil.I_125mA_min;
            settings.ParaICoil_I_125mA_max = Parametri.ICoil.I_125mA_max;
            settings.ParaICoil_I_65mA_min = Parametri.ICoil.I_65mA_min;
            settings.ParaICoil_I_65mA_max = Parametri.ICoil.I_65mA_max;
            settings.ParaICoil_I_50mA_min = Parametri.ICoil.I_50mA_min;
            settings.ParaICoil_I_50mA_max = Parametri.ICoil.I_50mA_max;
            settings.ParaICoil_I_31mA_min = Parametri.ICoil.I_31mA_min;
            settings.ParaICoil_I_31mA_max = Parametri.ICoil.I_31mA_max;
            settings.ParaICoil_I_25mA_min = Parametri.ICoil.I_25mA_min;
            settings.ParaICoil_I_25mA_max = Parametri.ICoil.I_25mA_max;
            settings.ParaICoil_Tolleranza_MinPerc = Parametri.ICoil.Tolleranza_MinPerc;
            settings.ParaICoil_Tolleranza_MaxPerc = Parametri.ICoil.Tolleranza_MaxPerc;

            // DatabaseFolder is read at call time. When called from the constructor, it is
            // whatever SharedControls holds at startup.
            string settingsFolder = FieldVerificatorShared.DatabaseFolder;
            string settingsPath = settingsFolder + VerificatorSettingsFile;

            if (Directory.Exists(settingsFolder))
            {
                if (File.Exists(settingsPath))
                    return;

                // A write error is shown in a message box and the method returns normally, so
                // startup goes on without the file.
                try
                {
                    TextWriter writer = new StreamWriter(settingsPath);
                    serializer.Serialize(writer, settings);
                    writer.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        // The limits in VerificatorSettings.xml replace the built-in ones.
        private void LoadVerificatorParams()
        {
            string settingsPath = FieldVerificatorShared.DatabaseFolder + VerificatorSettingsFile;
            try
            {
                // A missing file leaves Parametri unchanged. A load error is shown in a message
                // box instead of being thrown out of the timer tick.
                if (File.Exists(settingsPath))
                    SettingsFile.Load(settingsPath).CopyTo(Parametri);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        #endregion

        #region Report
        /// <summary>
        /// Only shows the info card. The save itself goes through SaveReportCmd.
        /// </summary>
        private void OpenSaveReport()
        {
            ReportInfoCardVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Delegates to SharedControls.SaveReport. The info card is not hidden here, unlike in
        /// CancelReport.
        /// </summary>
        private void SaveReport()
        {
            FieldVerificatorShared.SaveReport();
        }

        /// <summary>
        /// Hides the card and clears both save flags in SharedControls, so a reopened card starts
        /// with them off.
        /// </summary>
        private void CancelReport()
        {
            ReportInfoCardVisibility = Visibility.Collapsed;
            FieldVerificatorShared.FvSaveReportInfoEnabled = false;
            FieldVerificatorShared.FvSaveReportInfo = false;
        }

        /// <summary>
        /// ViewReport holds the selected report. With none selected, a message box asks for a
        /// selection and no viewer opens.
        /// </summary>
        private void OpenReport()
        {
            if (FieldVerificatorShared.ViewReport != null)
            {
                // The viewer is shown with Show, not ShowDialog, so this method returns at once
                // while the window stays open.
                Window viewer = FieldVerificatorShared.ReportViewer();
                viewer.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                viewer.Show();
            }
            else
            {
                MessageBox.Show("Please Select a Report");
            }
        }

        /// <summary>
        /// Lets the user pick a database file, passes it through FileCrypt and hands the readable
        /// file to PopolaDataGrid, which replaces the current report list.
        /// </summary>
        private void OpenDatabase()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            // A folder that no longer exists falls back to DatabaseFolder before the dialog opens.
            // AddReport, SaveReportFile and OpenLog do the same.
            if (!Directory.Exists(FieldVerificatorShared.FolderPath))
                FieldVerificatorShared.FolderPath = FieldVerificatorShared.DatabaseFolder;

            openFileDialog.InitialDirectory = FieldVerificatorShared.FolderPath;
            openFileDialog.DefaultExt = ".enc";
            openFileDialog.Filter = "Verificator Encrypted DataBase Files(*.vdb;)|*.vdb;|All files(*.*)|*.*";

            if (openFileDialog.ShowDialog() == true)
            {
                // DecryptFile returns an empty string on failure. If the result contains
                // "NO_CRYPTED", the selected file is read as it is. Otherwise the result is a
                // decrypted copy, which is deleted after loading.
                string decryptedFile = FileCrypt.Instance.DecryptFile(openFileDialog.FileName);
                if (decryptedFile != string.Empty)
                {
                    FieldVerificatorShared.FolderPath = Path.GetDirectoryName(openFileDialog.FileName);
                    // "NO_CRYPTED" in the returned text is the only signal that the selected file
                    // is read directly instead of a decrypted copy.
                    if (decryptedFile.Contains("NO_CRYPTED"))
                        PopolaDataGrid(openFileDialog.FileName, false);
                    else
                        PopolaDataGrid(decryptedFile, true);

                    // The name shown is the selected file, not the decrypted copy. It is set while
                    // PopolaDataGrid may still be reading, because that method returns at its
                    // first await.
                    FieldVerificatorShared.DbFileName = Path.GetFileName(openFileDialog.FileName);
                }
                else
                {
                    MessageBox.Show("Error Decripting File", "Decryp", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Each line holds one report as 35 fields split on ';', in the same order SaveDataBase
        /// writes them. Fields 12, 13, 14 and 17 are parsed with the invariant culture, and an
        /// empty field reads as 0.
        /// </summary>
        private async void PopolaDataGrid(string FileName, bool deleteafterLoad)
        {
            // The list is cleared before reading, so a file with no valid lines leaves the grid
            // showing the previous view. The view is rebuilt only when something was read.
            DatabaseManager.ReportList.Clear();
            // The ring is shown before the first await, so it appears right away while the file is
            // read.
            LoadingRingVisibility = Visibility.Visible;

            try
            {
                // ReadLineAsync lets the caller resume at the first await. The rest of this method
                // continues later on the UI thread.
                using (StreamReader reader = new StreamReader(FileName))
                {
                    string line;
                    while ((line = await reader.ReadLineAsync()) != null)
                    {
                        // Split keeps empty fields, so "a;;b" gives three fields. A line with
                        // fewer than 35 fields throws at the first missing index, which ends
                        // reading through the catch below and keeps the reports read so far.
                        string[] fields = line.Split(';');
                        ReportLine report = new ReportLine();
                        // Convert.ToInt32 uses the current culture. A non-numeric ID also ends
                        // reading through the catch.
                        report.ID = Convert.ToInt32(fields[0]);
                        report.Data_Test = fields[1];
                        report.OperatoreTest = fields[2];
                        report.Modello_Sensore = fields[3];
                        report.Matricola_Sensore = fields[4];
                        report.Modello_Convertitore = fields[5];
                        report.Matricola_Convertitore = fields[6];
                        report.KA = fields[7];
                        report.FondoScala = fields[8];
                        report.Impulsi = fields[9];
                        report.AnalogOut = fields[10];
                        report.Simulation = fields[11];
                        // Example: "12.5" parses as 12.5 whatever the system culture is, and an
                        // empty field becomes 0.0 without calling Convert.
                        report.Zero_read = fields[12] != "" ? Convert.ToDouble(fields[12], CultureInfo.InvariantCulture) : 0.0;
                        report.Hi_read = fields[13] != "" ? Convert.ToDouble(fields[13], CultureInfo.InvariantCulture) : 0.0;
                        report.LO_read = fields[14] != "" ? Convert.ToDouble(fields[14], CultureInfo.InvariantCulture) : 0.0;
                        report.EmptyPype = fields[15];
                        report.EnergyCoil = fields[16];
                        report.ICoil_Read = fields[17] != "" ? Convert.ToDouble(fields[17], CultureInfo.InvariantCulture) : 0.0;
                        report.IO = fields[18];
                        report.TempPCB = fields[19];
                        report.CoilResistance = fields[20];
                        report.IsolationAC = fields[21];
                        report.IsolationTC = fields[22];
                        report.IsolationDC = fields[23];
                        report.IsolationEC = fields[24];
                        report.TestType = fields[25];
                        report.Company = fields[26];
                        report.CompanyLocation = fields[27];
                        report.Customer = fields[28];
                        report.CustomerLocation = fields[29];
                        report.Note = fields[30];
                        report.SW_Ver_Verificator = fields[31];
                        report.SN_Verificator = fields[32];
                        report.DataCalibrazione = fields[33];
                        report.NuovaCalibrazione = fields[34];
                        DatabaseManager.ReportList.Add(report);
                    }
                    reader.Close();
                }
            }
            catch
            {
            }

            // The delete runs after the reader is disposed, so the decrypted copy is no longer
            // open when it is removed.
            if (deleteafterLoad)
                File.Delete(FileName);

            if (DatabaseManager.ReportList.Count > 0)
            {
                DatabaseManager.ReportView.Clear();
                DatabaseManager.ReportList.ForEach(p => { DatabaseManager.ReportView.Add(p); });
                FieldVerificatorShared.ReportDbItemsSource = null;
                FieldVerificatorShared.ReportDbItemsSource = DatabaseManager.ReportList;
                FieldVerificatorShared.DbFileNameForeground = Brushes.Black;
                FieldVerificatorShared.OpenReportBtnIsEnabled = true;
                FieldVerificatorShared.AddReportBtnVisibility = Visibility.Visible;
                FieldVerificatorShared.RemoveReportBtnVisibility = Visibility.Visible;
                FieldVerificatorShared.DatabaseLoaded = true;
            }

            // After loading a file, DatabaseReady is false, so AddReport and RemoveReport change
            // only the in-memory list, not the SQLite database. The next Init tick reopens SQLite.
            FieldVerificatorShared.DatabaseReady = false;
            // The ring is hidden even when reading failed, because the catch above swallows the
            // error and execution goes on.
            LoadingRingVisibility = Visibility.Hidden;
        }

        /// <summary>
        /// Uses the same pick-and-decrypt flow as OpenDatabase, but for a single report file that
        /// is appended instead of replacing the list.
        /// </summary>
        private void AddReport()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            if (!Directory.Exists(FieldVerificatorShared.FolderPath))
                FieldVerificatorShared.FolderPath = FieldVerificatorShared.DatabaseFolder;

            openFileDialog.InitialDirectory = FieldVerificatorShared.FolderPath;
            openFileDialog.DefaultExt = ".vrp";
            openFileDialog.Filter = "Report Files(*.vrp;)|*.vrp;|All files(*.*)|*.*";

            if (openFileDialog.ShowDialog() == true)
            {
                // The same empty-string and "NO_CRYPTED" checks as in OpenDatabase decide which
                // file AddToDataGrid reads and whether it deletes that file afterwards.
                string decryptedFile = FileCrypt.Instance.DecryptFile(openFileDialog.FileName);
                if (decryptedFile != string.Empty)
                {
                    FieldVerificatorShared.FolderPath = Path.GetDirectoryName(openFileDialog.FileName);
                    if (decryptedFile.Contains("NO_CRYPTED"))
                        AddToDataGrid(openFileDialog.FileName, false);
                    else
                        AddToDataGrid(decryptedFile, true);
                }
                else
                {
                    MessageBox.Show("Error Decripting File", "Decryp", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Only the first line of a report file is read, so one file adds exactly one report. It is
        /// appended to the current list, not replacing it.
        /// </summary>
        private async void AddToDataGrid(string FileName, bool deleteafterLoad)
        {
            try
            {
                using (StreamReader reader = new StreamReader(FileName))
                {
                    string line;
                    if ((line = await reader.ReadLineAsync()) != null)
                    {
                        string[] fields = line.Split(';');
                        ReportLine report = new ReportLine();
                        // Fields are parsed in the same 35-field order as in PopolaDataGrid, so a
                        // report file uses the database line layout.
                        report.ID = Convert.ToInt32(fields[0]);
                        report.Data_Test = fields[1];
                        report.OperatoreTest = fields[2];
                        report.Modello_Sensore = fields[3];
                        report.Matricola_Sensore = fields[4];
                        report.Modello_Convertitore = fields[5];
                        report.Matricola_Convertitore = fields[6];
                        report.KA = fields[7];
                        report.FondoScala = fields[8];
                        report.Impulsi = fields[9];
                        report.AnalogOut = fields[10];
                        report.Simulation = fields[11];
                        report.Zero_read = fields[12] != "" ? Convert.ToDouble(fields[12], CultureInfo.InvariantCulture) : 0.0;
                        report.Hi_read = fields[13] != "" ? Convert.ToDouble(fields[13], CultureInfo.InvariantCulture) : 0.0;
                        report.LO_read = fields[14] != "" ? Convert.ToDouble(fields[14], CultureInfo.InvariantCulture) : 0.0;
                        report.EmptyPype = fields[15];
                        report.EnergyCoil = fields[16];
                        report.ICoil_Read = fields[17] != "" ? Convert.ToDouble(fields[17], CultureInfo.InvariantCulture) : 0.0;
                        report.IO = fields[18];
                        report.TempPCB = fields[19];
                        report.CoilResistance = fields[20];
                        report.IsolationAC = fields[21];
                        report.IsolationTC = fields[22];
                        report.IsolationDC = fields[23];
                        report.IsolationEC = fields[24];
                        report.TestType = fields[25];
                        report.Company = fields[26];
                        report.CompanyLocation = fields[27];
                        report.Customer = fields[28];
                        report.CustomerLocation = fields[29];
                        report.Note = fields[30];
                        report.SW_Ver_Verificator = fields[31];
                        report.SN_Verificator = fields[32];
                        report.DataCalibrazione = fields[33];
                        report.NuovaCalibrazione = fields[34];
                        DatabaseManager.ReportList.Add(report);

                        // The save button appears once the list has been changed in memory, so the
                        // change can be exported with SaveReportFile.
                        FieldVerificatorShared.SaveDataBaseBtnVisibility = Visibility.Visible;
                        // The report is also stored in SQLite only while the local database is the
                        // active source.
                        if (FieldVerificatorShared.DatabaseReady)
                            FieldVerificatorShared.AddExternalReport(report);
                    }
                }
            }
            catch
            {
            }

            if (deleteafterLoad)
                File.Delete(FileName);

            // The view is rebuilt whenever the list is not empty, even if this file added nothing
            // because reading failed.
            if (DatabaseManager.ReportList.Count > 0)
            {
                DatabaseManager.ReportView.Clear();
                DatabaseManager.ReportList.ForEach(p => { DatabaseManager.ReportView.Add(p); });
                FieldVerificatorShared.ReportDbItemsSource = null;
                FieldVerificatorShared.ReportDbItemsSource = DatabaseManager.ReportList;
            }
        }

        /// <summary>
        /// Removes the selected report. With nothing selected it returns without any change.
        /// </summary>
        private void RemoveReport()
        {
            if (FieldVerificatorShared.ViewReport == null)
                return;

            // The row is deleted from SQLite only while it is the active source. The in-memory
            // list is updated in both cases.
            if (FieldVerificatorShared.DatabaseReady)
                DataAccess.DeleteData(FieldVerificatorShared.FvDatabase, FieldVerificatorShared.ViewReport.ID);

            // Remove uses ReportLine's equality, which compares references unless that type
            // overrides Equals, so the selected object must be the one held in ReportList.
            DatabaseManager.ReportList.Remove(FieldVerificatorShared.ViewReport);
            // Showing the save button lets the shortened list be exported, which matters most when
            // a loaded file, not SQLite, is the source.
            FieldVerificatorShared.SaveDataBaseBtnVisibility = Visibility.Visible;

            DatabaseManager.ReportView.Clear();
            DatabaseManager.ReportList.ForEach(p => { DatabaseManager.ReportView.Add(p); });
            FieldVerificatorShared.ReportDbItemsSource = null;
            FieldVerificatorShared.ReportDbItemsSource = DatabaseManager.ReportList;
        }

        /// <summary>
        /// Asks for a target .vdb file, with a time-stamped default name, and passes the path to
        /// SaveDataBase.
        /// </summary>
        private void SaveReportFile()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            if (!Directory.Exists(FieldVerificatorShared.FolderPath))
                FieldVerificatorShared.FolderPath = FieldVerificatorShared.DatabaseFolder;

            saveFileDialog.InitialDirectory = FieldVerificatorShared.FolderPath;
            saveFileDialog.DefaultExt = ".vdb";
            saveFileDialog.Filter = "Verificator DataBase Files(*.vdb;)|*.vdb;|All files(*.*)|*.*";
            // The "hh" format is a 12-hour clock, so morning and evening saves in the same day and
            // minute get the same default name.
            saveFileDialog.FileName = "DataBase_" + DateTime.Now.ToString("MM_dd_yyyy_hh_mm") + ".vdb";

            // Cancelling the dialog saves nothing and keeps FolderPath as it was.
            if (saveFileDialog.ShowDialog() == true)
            {
                SaveDataBase(saveFileDialog.FileName);
                // FolderPath is set here even when SaveDataBase reported an error, because
                // SaveDataBase catches its own exceptions.
                FieldVerificatorShared.FolderPath = Path.GetDirectoryName(saveFileDialog.FileName);
            }
        }

        /// <summary>
        /// Writes the bound reports to a plain .tmp file next to the target, then encrypts that
        /// file into the chosen path and deletes the temp copy.
        /// </summary>
        private void SaveDataBase(string FileName)
        {
            // The temp file sits next to the target with its extension replaced by .tmp. For
            // example, C:\Data\DataBase_01.vdb gives C:\Data\DataBase_01.tmp. The name must
            // contain a '.' after the last backslash.
            int nameStart = FileName.LastIndexOf("\\") + 1;
            string tempFile = Path.GetDirectoryName(FileName) + "\\" + FileName.Substring(nameStart, FileName.LastIndexOf(".") - nameStart) + ".tmp";
            // The export takes whatever the grid is bound to, in its current order. Each row is
            // written on one line in the 35-field layout that PopolaDataGrid reads.
            ReportLine[] reports = FieldVerificatorShared.ReportDbItemsSource.Cast<ReportLine>().ToArray();

            try
            {
                using (StreamWriter writer = new StreamWriter(tempFile))
                {
                    foreach (ReportLine report in reports)
                    {
                        // The ID and the four double values use the invariant culture, matching
                        // the invariant parsing in PopolaDataGrid. Text fields are written without
                        // escaping, so a ';' inside one would shift the later fields when read
                        // back.
                        writer.WriteLine(report.ID.ToString(CultureInfo.InvariantCulture) + ";" +
                                         report.Data_Test + ";" +
                                         report.OperatoreTest + ";" +
                                         report.Modello_Sensore + ";" +
                                         report.Matricola_Sensore + ";" +
                                         report.Modello_Convertitore + ";" +
                                         report.Matricola_Convertitore + ";" +
                                         report.KA + ";" +
                                         report.FondoScala + ";" +
                                         report.Impulsi + ";" +
                                         report.AnalogOut + ";" +
                                         report.Simulation + ";" +
                                         report.Zero_read.ToString(CultureInfo.InvariantCulture) + ";" +
                                         report.Hi_read.ToString(CultureInfo.InvariantCulture) + ";" +
                                         report.LO_read.ToString(CultureInfo.InvariantCulture) + ";" +
                                         report.EmptyPype + ";" +
                                         report.EnergyCoil + ";" +
                                         report.ICoil_Read.ToString(CultureInfo.InvariantCulture) + ";" +
                                         report.IO + ";" +
                                         report.TempPCB + ";" +
                                         report.CoilResistance + ";" +
                                         report.IsolationAC + ";" +
                                         report.IsolationTC + ";" +
                                         report.IsolationDC + ";" +
                                         report.IsolationEC + ";" +
                                         report.TestType + ";" +
                                         report.Company + ";" +
                                         report.CompanyLocation + ";" +
                                         report.Customer + ";" +
                                         report.CustomerLocation + ";" +
                                         report.Note + ";" +
                                         report.SW_Ver_Verificator + ";" +
                                         report.SN_Verificator + ";" +
                                         report.DataCalibrazione + ";" +
                                         report.NuovaCalibrazione);
                    }
                    writer.Close();

                    // The name and folder are updated before encryption, so they change even if
                    // EncryptFile then throws.
                    FieldVerificatorShared.DbFileName = Path.GetFileName(FileName);
                    FieldVerificatorShared.FolderPath = Path.GetDirectoryName(FileName);
                }

                // Encryption runs only after the writer is disposed, so the plain text is fully
                // flushed. The plain temp file is deleted right after.
                FileCrypt.Instance.EncryptFile(tempFile, FileName);
                File.Delete(tempFile);
            }
            catch (Exception ex)
            {
                // A failed save is reported and leaves no plain-text copy behind.
                if (File.Exists(tempFile))
                    File.Delete(tempFile);
                MessageBox.Show(ex.Message);
            }
        }
        #endregion

        #region Log
        /// <summary>
        /// Opens a log file chosen by the user and passes it to PopolaLogGrid, which replaces the
        /// current test list.
        /// </summary>
        private void OpenLog()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            if (!Directory.Exists(FieldVerificatorShared.FolderPath))
                FieldVerificatorShared.FolderPath = FieldVerificatorShared.DatabaseFolder;

            openFileDialog.InitialDirectory = FieldVerificatorShared.FolderPath;
            openFileDialog.DefaultExt = ".log";
            openFileDialog.Filter = "Verificator Log Files(*.log;)|*.log;|All files(*.*)|*.*";

            // Cancelling the dialog leaves the current log view and header fields as they are.
            if (openFileDialog.ShowDialog() == true)
                PopolaLogGrid(openFileDialog.FileName);
        }

        /// <summary>
        /// The first line is a header with three fields (converter ID, sensor ID, log date). Each
        /// following line is one test step with six ';'-separated fields.
        /// </summary>
        private async void PopolaLogGrid(string FileName)
        {
            // The list is cleared up front, but the view is rebuilt only if at least one step was
            // read, so an empty log leaves the old rows visible.
            DatabaseManager.TestList.Clear();

            try
            {
                using (StreamReader reader = new StreamReader(FileName))
                {
                    // The header is read first. An empty file makes the line null, so Split
                    // throws, the catch absorbs it and the header fields keep their earlier
                    // values.
                    string line = await reader.ReadLineAsync();
                    string[] fields = line.Split(';');
                    FieldVerificatorShared.LogFileConvIDContent = fields[0];
                    FieldVerificatorShared.LogFileSensIDContent = fields[1];
                    FieldVerificatorShared.LogFileLogDateContent = fields[2];

                    while ((line = await reader.ReadLineAsync()) != null)
                    {
                        fields = line.Split(';');
                        RisultatiTest.TestStep step = new RisultatiTest.TestStep();
                        // Each step line needs at least six fields and a numeric ID. The first
                        // line that breaks this stops reading, but the steps read before it are
                        // kept.
                        step.ID = Convert.ToInt32(fields[0]);
                        step.Device = fields[1];
                        step.Description = fields[2];
                        step.Reference = fields[3];
                        step.Reading = fields[4];
                        step.Result = fields[5];
                        DatabaseManager.TestList.Add(step);
                    }
                }
            }
            catch
            {
            }

            if (DatabaseManager.TestList.Count != 0)
            {
                DatabaseManager.TestView.Clear();
                DatabaseManager.TestList.ForEach(p => { DatabaseManager.TestView.Add(p); });
            }
        }
        #endregion
    }
}
