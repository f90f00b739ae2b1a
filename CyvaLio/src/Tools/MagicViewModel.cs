/*
 * Runs two board checks one after the other behind a WPF view, driven by a DispatcherTimer that
 * ticks every 500 ms and branches on the pair TestState/TestPhase. The factory-config check
 * snapshots the device parameters, sends a factory reset, and snapshots them again. It then writes
 * back, one EEPROM write at a time, the list built from the parameters whose value changed. The
 * zero-stability check saves the cutoff, writes zero, collects flow-rate samples, computes their
 * standard deviation and writes the saved cutoff back. Each device command reports through a
 * Completed handler that moves TestPhase or sets a flag such as CutoffOk or ReadMSRunningComplete,
 * and a later tick reads it; StartTest is the entry point, and the zero-stability End phase
 * returns to TestStates.None.
 */
using static CyvaLio.CommonResources;
using CyvaLio.Utility;
using PelneTia;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using UniversalConnect;
using UniversalConnect.Memory;
using UniversalConnect.StdCommands;

namespace CyvaLio.Tools
{
    /// <summary>
    /// Holds bindable state for the factory-config and zero-stability panels and runs both checks.
    /// Every property setter raises PropertyChanged only when the value really changes, so the tick
    /// can re-assign the same status text on each pass without notifying the view again.
    /// </summary>
    public class MagicViewModel : ObservableObject
    {
        #region Test Vars
        /// <summary>
        /// Toggling this flag or _zeroStabTestEnable also moves TestNumber up or down, so
        /// TestNumber tracks how many of the two checks are enabled.
        /// </summary>
        private bool _factoryCfgTestEnable;
        private string _factoryCfgTestStatus;
        private Visibility _factoryCfgTestVisibility;
        private int _factoryCfgTestCounter;
        private int _factoryCfgTestCounterMax;
        private bool _restoreBtnEnabled;

        private bool _zeroStabTestEnable;
        private string _zeroStabTestStatus;
        private Visibility _zeroStabTestVisibility;
        private int _zeroStabTestCounter;
        private int _zeroStabTestCounterMax;
        private Brush _zeroStabResultBrush;
        private Brush _sensorOffsetBrush;
        /// <summary>
        /// Cutoff value read before the zero-stability check writes zero; it is written back in
        /// that check's RestoreStart phase.
        /// </summary>
        private ushort _cutoffBackup;
        /// <summary>
        /// Cleared by SetCutOff before each write and set true only by a successful completion; the
        /// tick polls it to leave the ProcessStart and Restore phases.
        /// </summary>
        private bool _cutoffOk;
        /// <summary>
        /// False while flow samples are being collected and true once ZeroStabTestCounterMax
        /// samples exist. After a read gives up it stays false, which selects the error text in the
        /// Restore phase.
        /// </summary>
        private bool _readMSRunningComplete;
        private float _deviazioneStandard;
        private int _testNumber;
        private int _currentTest;
        /// <summary>
        /// File ID of the snapshot saved in the Idle phase, before the factory reset.
        /// </summary>
        private string _currentbackupFile;
        private string _factorybackupFile;
        private ICommand _startTestCmd;
        private bool _startTestIsEnabled;
        private bool _resultBtnEnabled;
        private Visibility _settingsVisibility;

        /// <summary>
        /// Retry counter shared by the restore, cutoff and flow-read sequences. Each start method
        /// resets it, and only one sequence is active at a time because each phase waits for the
        /// previous one to finish.
        /// </summary>
        private int TryCounter;
        /// <summary>
        /// Each command object is created once per sequence and re-sent for every step and retry,
        /// so its Completed handler is subscribed exactly once.
        /// </summary>
        private WriteEEPROM RestoreCmd;
        private WriteEEPROM SetCutOffCmd;
        private ReadRAM ReadMS;
        private string _currentCfgFile;
        private ICommand _restoreSelectedValuesCmd;

        /// <summary>
        /// TestMachine_Tick branches on both values; the completion handlers move TestPhase between
        /// ticks.
        /// </summary>
        private TestStates TestState;
        private TestPhases TestPhase;
        /// <summary>
        /// Snapshots of the factory-config check: CurrentList and CurrentCmpList are taken before
        /// the reset, BackupList and BackupCmpList after it, and ListaToUpload holds what is
        /// written back.
        /// </summary>
        private List<ITargetWritable> BackupList;
        private List<ITargetWritable> CurrentList;
        private List<ITargetWritable> ListaToUpload;
        private List<BackupCompare> BackupCmpList;
        private List<BackupCompare> CurrentCmpList;
        /// <summary>
        /// Flow-rate readings of the zero-stability check, replaced with a new list each time
        /// reading starts.
        /// </summary>
        private List<ZeroSample> ZeroStabSamples;
        private enum TestPhases 
        {
            Idle,
            Wait,
            ProcessStart,
            Process,
            RestoreStart,
            Restore,
            Skip,
            End
        }
        private enum TestStates
        {
            None,
            FactoryCfgTest,
            ZeroStabTest,
        }
        /// <summary>
        /// One flow reading: SampleNumber is its zero-based index as text and SampleValue the
        /// reading multiplied by 1000.
        /// </summary>
        public class ZeroSample
        {
            public string SampleNumber;
            public float SampleValue;
        }
        /// <summary>
        /// Its ticks drive the state machine. It runs from StartTest until the zero-stability End
        /// phase and is briefly stopped around awaits and the message box.
        /// </summary>
        private DispatcherTimer TestMachine;
        #endregion

        #region Consctructor
        /// <summary>
        /// SettingsVisibility follows CommResources.FactoryMode. The enable flags are set true
        /// before TestNumber, so their setters first raise TestNumber from 0 to 1 to 2, and the
        /// explicit TestNumber = 2 then changes nothing. The timer is built stopped; StartTest
        /// starts it.
        /// </summary>
        public MagicViewModel()
        {
            if(CommResources.FactoryMode) 
            {
                SettingsVisibility = Visibility.Visible;
            }
            else
            {
                SettingsVisibility = Visibility.Collapsed;
            }
            FactoryCfgTestEnable = true;
            FactoryCfgTestStatus = "";
            FactoryCfgTestVisibility = Visibility.Hidden;
            FactoryCfgTestCounter = 0;
            FactoryCfgTestCounterMax = 0;
            RestoreBtnEnabled = false;
            ZeroStabTestEnable = true;
            ZeroStabTestStatus = "";
            ZeroStabTestVisibility = Visibility.Hidden;
            ZeroStabTestCounter = 0;
            ZeroStabTestCounterMax = 0;
            TestNumber = 2;
            CurrentTest = 0;
            ResultBtnEnabled = false;

            TestState = TestStates.None;
            TestPhase = TestPhases.Idle;
            TestMachine = new DispatcherTimer();
            TestMachine.Tick += TestMachine_Tick;
            TestMachine.Interval = new TimeSpan(0, 0, 0, 0, 500);
            TestMachine.Stop();
            StartTestIsEnabled = true;
        }
        #endregion

        #region Test properties
        /// <summary>
        /// Enabling adds one to TestNumber and disabling subtracts one. Only a real change does
        /// either, so setting the same value twice never counts twice.
        /// </summary>
        public bool FactoryCfgTestEnable
        {
            get
            {
                return _factoryCfgTestEnable;
            }
            set
            {
                if (value != _factoryCfgTestEnable)
                {
                    _factoryCfgTestEnable = value;
                    if (_factoryCfgTestEnable == true)
                    {
                        TestNumber++;
                    }
                    else
                    {
                        TestNumber--;
                    }
                    OnPropertyChanged("FactoryCfgTestEnable");
                }
            }
        }
        public string FactoryCfgTestStatus
        {
            get
            {
                return _factoryCfgTestStatus;
            }
            set
            {
                if (value != _factoryCfgTestStatus)
                {
                    _factoryCfgTestStatus = value;
                    OnPropertyChanged("FactoryCfgTestStatus");
                }
            }
        }
        public Visibility FactoryCfgTestVisibility
        {
            get
            {
                return _factoryCfgTestVisibility;
            }
            set
            {
                if (value != _factoryCfgTestVisibility)
                {
                    _factoryCfgTestVisibility = value;
                    OnPropertyChanged("FactoryCfgTestVisibility");
                }
            }
        }
        public int FactoryCfgTestCounter
        {
            get
            {
                return _factoryCfgTestCounter;
            }
            set
            {
                if (_factoryCfgTestCounter != value)
                {
                    _factoryCfgTestCounter = value;
                    OnPropertyChanged("FactoryCfgTestCounter");
                }
            }
        }
        public int FactoryCfgTestCounterMax
        {
            get
            {
                return _factoryCfgTestCounterMax;
            }
            set
            {
                if (_factoryCfgTestCounterMax != value)
                {
                    _factoryCfgTestCounterMax = value;
                    OnPropertyChanged("FactoryCfgTestCounterMax");
                }
            }
        }
        public bool RestoreBtnEnabled
        {
            get
            {
                return _restoreBtnEnabled;
            }
            set
            {
                if (value != _restoreBtnEnabled)
                {
                    _restoreBtnEnabled = value;
                    OnPropertyChanged("RestoreBtnEnabled");
                }
            }
        }

        /// <summary>
        /// Adjusts TestNumber the same way FactoryCfgTestEnable does.
        /// </summary>
        public bool ZeroStabTestEnable
        {
            get
            {
                return _zeroStabTestEnable;
            }
            set
            {
                if (value != _zeroStabTestEnable)
                {
                    _zeroStabTestEnable = value;
                    if (_zeroStabTestEnable == true)
                    {
                        TestNumber++;
                    }
                    else
                    {
                        TestNumber--;
                    }
                    OnPropertyChanged("ZeroStabTestEnable");
                }
            }
        }
        public string ZeroStabTestStatus
        {
            get
            {
                return _zeroStabTestStatus;
            }
            set
            {
                if (value != _zeroStabTestStatus)
                {
                    _zeroStabTestStatus = value;
                    OnPropertyChanged("ZeroStabTestStatus");
                }
            }
        }
        public Visibility ZeroStabTestVisibility
        {
            get
            {
                return _zeroStabTestVisibility;
            }
            set
            {
                if (value != _zeroStabTestVisibility)
                {
                    _zeroStabTestVisibility = value;
                    OnPropertyChanged("ZeroStabTestVisibility");
                }
            }
        }
        public int ZeroStabTestCounter
        {
            get
            {
                return _zeroStabTestCounter;
            }
            set
            {
                if (_zeroStabTestCounter != value)
                {
                    _zeroStabTestCounter = value;
                    OnPropertyChanged("ZeroStabTestCounter");
                }
            }
        }
        public int ZeroStabTestCounterMax
        {
            get
            {
                return _zeroStabTestCounterMax;
            }
            set
            {
                if (_zeroStabTestCounterMax != value)
                {
                    _zeroStabTestCounterMax = value;
                    OnPropertyChanged("ZeroStabTestCounterMax");
                }
            }
        }
        public Brush ZeroStabResultBrush
        {
            get
            {
                return _zeroStabResultBrush;
            }
            set
            {
                if (value != _zeroStabResultBrush)
                {
                    _zeroStabResultBrush = value;
                    OnPropertyChanged("ZeroStabResultBrush");
                }
            }
        }
        public Brush SensorOffsetBrush
        {
            get
            {
                return _sensorOffsetBrush;
            }
            set
            {
                if (value != _sensorOffsetBrush)
                {
                    _sensorOffsetBrush = value;
                    OnPropertyChanged("SensorOffsetBrush");
                }
            }
        }
        public ushort CutoffBackup
        {
            get
            {
                return _cutoffBackup;
            }
            set
            {
                if (_cutoffBackup != value)
                {
                    _cutoffBackup = value;
                    OnPropertyChanged("CutoffBackup");
                }
            }
        }
        public bool CutoffOk
        {
            get
            {
                return _cutoffOk;
            }
            set
            {
                if (_cutoffOk != value)
                {
                    _cutoffOk = value;
                    OnPropertyChanged("CutoffOk");
                }
            }
        }
        public bool ReadMSRunningComplete
        {
            get
            {
                return _readMSRunningComplete;
            }
            set
            {
                if (_readMSRunningComplete != value)
                {
                    _readMSRunningComplete = value;
                    OnPropertyChanged("ReadMSRunningComplete");
                }
            }
        }
        /// <summary>
        /// Sample standard deviation of the last set of flow readings, in the same ×1000 units as
        /// ZeroSample.SampleValue; it is compared against CommResources.ZeroStabilityDevMax.
        /// </summary>
        public float DeviazioneStandard
        {
            get
            {
                return _deviazioneStandard;
            }
            set
            {
                if (_deviazioneStandard != value)
                {
                    _deviazioneStandard = value;
                    OnPropertyChanged("DeviazioneStandard");
                }
            }
        }
        /// <summary>
        /// Number of enabled checks, shown beside CurrentTest. CurrentTest is advanced by the end
        /// of a factory write-back or a cutoff restore, not by the tick's End phases.
        /// </summary>
        public int TestNumber
        {
            get
            {
                return _testNumber;
            }
            set
            {
                if (value != _testNumber)
                {
                    _testNumber = value;
                    OnPropertyChanged("TestNumber");
                }
            }
        }
        public int CurrentTest
        {
            get
            {
                return _currentTest;
            }
            set
            {
                if (value != _currentTest)
                {
                    _currentTest = value;
                    OnPropertyChanged("CurrentTest");
                }
            }
        }
        public string CurrentBackupFile
        {
            get
            {
                return _currentbackupFile;
            }
            set
            {
                if (value != _currentbackupFile)
                {
                    _currentbackupFile = value;
                    OnPropertyChanged("CurrentBackupFile");
                }
            }
        }
        public string FactoryBackupFile
        {
            get
            {
                return _factorybackupFile;
            }
            set
            {
                if (value != _factorybackupFile)
                {
                    _factorybackupFile = value;
                    OnPropertyChanged("FactoryBackupFile");
                }
            }
        }
        /// <summary>
        /// Built lazily on first access. The command has no can-execute check; StartTestIsEnabled
        /// is the flag cleared while a run is active.
        /// </summary>
        public ICommand StartTestCmd
        {
            get
            {
                if (_startTestCmd == null)
                {
                    _startTestCmd = new RelayCommand(param => this.StartTest());
                }
                return _startTestCmd;
            }
        }
        public bool StartTestIsEnabled
        {
            get
            {
                return _startTestIsEnabled;
            }
            set
            {
                if (value != _startTestIsEnabled)
                {
                    _startTestIsEnabled = value;

                    OnPropertyChanged("StartTestIsEnabled");
                }
            }
        }
        public bool ResultBtnEnabled
        {
            get
            {
                return _resultBtnEnabled;
            }
            set
            {
                if (value != _resultBtnEnabled)
                {
                    _resultBtnEnabled = value;
                    OnPropertyChanged("ResultBtnEnabled");
                }
            }
        }
        public Visibility SettingsVisibility
        {
            get
            {
                return _settingsVisibility;
            }
            set
            {
                if (value != _settingsVisibility)
                {
                    _settingsVisibility = value;
                    OnPropertyChanged("SettingsVisibility");
                }
            }
        }

        /// <summary>
        /// Clears progress text and the counter, then starts at FactoryCfgTest/Idle; the first
        /// tick, 500 ms later, decides whether that check runs or is passed over.
        /// StartTestIsEnabled stays false until the zero-stability End phase.
        /// </summary>
        private void StartTest()
        {
            CurrentTest = 0;
            FactoryCfgTestStatus = "";
            ZeroStabTestStatus = "";

            TestMachine.Start();
            TestState = TestStates.FactoryCfgTest;
            TestPhase = TestPhases.Idle;
            StartTestIsEnabled = false;
            
        }
        #endregion
        #region Test Machine
        /// <summary>
        /// Each call performs at most one step for the current TestState and TestPhase. A phase
        /// with no case here, such as Wait in the factory check, does nothing until a completion
        /// handler moves TestPhase. Because this is async void, every phase that awaits stops the
        /// timer first and restarts it afterwards, so no second tick enters while the link is
        /// switching.
        /// </summary>
        private async void TestMachine_Tick(object sender, EventArgs e)
        {
            switch (TestState)
            {
                case TestStates.None:
                    FactoryCfgTestCounter = 0;
                    FactoryCfgTestCounterMax = 0;
                    break;
                case TestStates.FactoryCfgTest:
                    switch (TestPhase)
                    {
                        case TestPhases.Idle:
                            if (FactoryCfgTestEnable == true)
                            {
                                ResultBtnEnabled = false;
                                FactoryCfgTestStatus = "Backup...";
                                FactoryCfgTestVisibility = Visibility.Visible;
                                // Snapshot from before the reset: a Compare-mode backup file is
                                // saved and read back, and only each parameter's Name and its
                                // value as text are kept.
                                BackupFile BackFil = Files.SaveBackupFile(false, FileCfgManager.BackupFileModes.Compare);
                                CurrentBackupFile = BackFil.FileID;
                                CurrentList = Files.LoadParametersList(this.CurrentBackupFile);
                                CurrentCmpList = new List<BackupCompare>();
                                foreach (ITargetWritable par in CurrentList)
                                {
                                    BackupCompare pt = new BackupCompare();
                                    pt.Name = par.Name;
                                    pt.CurrentValue = par.ValAsString;
                                    CurrentCmpList.Add(pt);
                                }
                                TestPhase = TestPhases.ProcessStart;
                            }
                            else
                            {
                                // With the check disabled, the compare list from any earlier run
                                // is emptied and the restore button turned off before control
                                // passes straight to the zero-stability check.
                                CommResources.BackupCompareList.Clear();
                                RestoreBtnEnabled = false;
                                TestState = TestStates.ZeroStabTest;
                                TestPhase = TestPhases.Idle;
                            }
                            break;
                        case TestPhases.ProcessStart:
                            TestMachine.Stop();
                            // The link goes into one-shot mode with the disconnect delay before
                            // the reset is sent. Wait is set before FactoryRestoreStart sends the
                            // command, so the Process or End chosen by the completion cannot be
                            // overwritten by this step.
                            await this.Connection.OneshotMode(ConnectionManager.OneshotDelayTime.Disconnect);
                            TestPhase = TestPhases.Wait;
                            FactoryCfgTestStatus = "Load Factory Params...";
                            FactoryRestoreStart();
                            TestMachine.Start();
                            break;
                        case TestPhases.Process:
                            FactoryCfgTestStatus = "Refresh Params...";
                            // The second snapshot is taken only when UserInterface.UserInterfaceOn
                            // is true; otherwise the phase stays Process and the next tick tries
                            // again.
                            if (UserInterface.UserInterfaceOn == true)
                            {
                                BackupFile BackFil = Files.SaveBackupFile(false, FileCfgManager.BackupFileModes.Compare);
                                BackupList = Files.LoadParametersList(BackFil.FileID);
                                BackupCmpList = new List<BackupCompare>();
                                foreach (ITargetWritable par in BackupList)
                                {
                                    BackupCompare pt = new BackupCompare();
                                    pt.Name = par.Name;
                                    pt.CurrentValue = par.ValAsString;
                                    BackupCmpList.Add(pt);
                                }
                                CommResources.BackupCompareList.Clear();
                                // A name present more than once in either list produces one entry
                                // for every matching pair.
                                foreach (BackupCompare parl in BackupCmpList)
                                {
                                    foreach (BackupCompare par in CurrentCmpList)
                                    {
                                        // Contains together with equal length amounts to exact,
                                        // ordinal name equality.
                                        if ((par.Name.Contains(parl.Name)) && (par.Name.Length == parl.Name.Length))
                                        {
                                            if(par.CurrentValue != parl.CurrentValue)
                                            {
                                                // BackupValue receives the post-reset value and
                                                // CurrentValue the pre-reset one; e.g. a parameter
                                                // reading "5" before and "0" after yields
                                                // BackupValue "0", CurrentValue "5", with Restore
                                                // set true.
                                                BackupCompare cmp = new BackupCompare();
                                                cmp.Name = par.Name;
                                                cmp.Description = par.Name;
                                                cmp.BackupValue = parl.CurrentValue;
                                                cmp.CurrentValue = par.CurrentValue;
                                                cmp.Index = par.Index;
                                                cmp.Restore = true;
                                                CommResources.BackupCompareList.Add(cmp);
                                            }
                                        }
                                    }
                                }
                                // Only changed parameters are written back. If none changed, the
                                // timer is stopped while the message box is open, and the restore
                                // is skipped.
                                if(CommResources.BackupCompareList.Count != 0)
                                {
                                    // RestoreBtnEnabled turns on whenever differences exist; it is
                                    // turned off again only when a later run has the factory check
                                    // disabled.
                                    RestoreBtnEnabled = true;
                                    FactoryCfgTestStatus = "Restore Params...";
                                    // Files.GetListToUpload turns the compare entries into the
                                    // writable items that RestoreValueStart sends in order.
                                    ListaToUpload = Files.GetListToUpload(CommResources.BackupCompareList);
                                    TestPhase = TestPhases.RestoreStart;
                                }
                                else
                                {
                                    FactoryCfgTestStatus = "";
                                    TestMachine.Stop();
                                    MessageBox.Show("No Parameters Modified", "Backup Compare", MessageBoxButton.OK, MessageBoxImage.Information);
                                    TestPhase = TestPhases.End;
                                    TestMachine.Start();
                                }
                            }
                            break;
                        case TestPhases.RestoreStart:
                            TestMachine.Stop();
                            // Same one-shot switch as before the reset, now ahead of the EEPROM
                            // writes. Restore is set before RestoreValueStart so the End set by
                            // the final completion is not overwritten.
                            await this.Connection.OneshotMode(ConnectionManager.OneshotDelayTime.Disconnect);
                            TestPhase = TestPhases.Restore;
                            RestoreValueStart();
                            TestMachine.Start();
                            break;
                        // Stays here while RestoreCmd_Completed walks the list; that handler sets
                        // End after the last write or after too many failures.
                        case TestPhases.Restore:
                            FactoryCfgTestStatus = "Restore Params...running";
                            break;
                        // Changes TestState but leaves TestPhase at Skip and stops the timer, so
                        // nothing further runs until StartTest resets both and restarts it.
                        case TestPhases.Skip:
                            TestState = TestStates.ZeroStabTest;
                            TestMachine.Stop();
                            break;
                        // Restarts the normal connection and hands over to the zero-stability
                        // check at Idle; ResultBtnEnabled is true between the two checks.
                        case TestPhases.End:
                            FactoryCfgTestVisibility = Visibility.Hidden;
                            ResultBtnEnabled = true;
                            TestState = TestStates.ZeroStabTest;
                            TestPhase = TestPhases.Idle;
                            this.Connection.Start();
                            break;
                    }
                    break;
                case TestStates.ZeroStabTest:
                    switch (TestPhase)
                    {
                        case TestPhases.Idle:
                            if (ZeroStabTestEnable == true)
                            {
                                ResultBtnEnabled = false;
                                ZeroStabTestStatus = "Backup...";
                                ZeroStabTestVisibility = Visibility.Visible;
                                // The present cutoff is saved before it is overwritten with zero.
                                CutoffBackup = UserInterface.Cutoff.Value;
                                TestPhase = TestPhases.Wait;
                            }
                            else
                            {
                                TestPhase = TestPhases.End;
                            }
                            break;
                        // In this check, Wait is the step that switches the link and writes cutoff
                        // zero. ProcessStart is set before SetCutOff, which clears CutoffOk, so
                        // the tick then polls for the write to be confirmed.
                        case TestPhases.Wait:
                            TestMachine.Stop();
                            await this.Connection.OneshotMode(ConnectionManager.OneshotDelayTime.Disconnect);
                            TestPhase = TestPhases.ProcessStart;
                            ZeroStabTestStatus = "Set Cut Off zero...";
                            SetCutOff(0);
                            TestMachine.Start();
                            break;
                        case TestPhases.ProcessStart:
                            // If the zero write fails past the retry limit, its handler jumps
                            // straight to End, so on that path the saved cutoff is not written
                            // back.
                            if (CutoffOk == true)
                            {
                                StartReadms();
                                TestPhase = TestPhases.Process;
                                ZeroStabSamples = new List<ZeroSample>();
                                ZeroStabTestStatus = "Reading Samples...";
                            }
                            break;
                        case TestPhases.Process:
                            // StandardDeviation runs only after every sample is collected; a read failure
                            // sets RestoreStart and this phase is left.
                            if (ReadMSRunningComplete == true)
                            {
                                DeviazioneStandard = StandardDeviation(ZeroStabSamples);
                                // The offset is red outside the open range (-OffsetMax, OffsetMax)
                                // and also when it is exactly zero; e.g. with OffsetMax 5, values
                                // 4.9 and -4.9 are green, while 5, -5 and 0 are red.
                                if ((UserInterface.SensorOffset.Value >= CommResources.OffsetMax) || (UserInterface.SensorOffset.Value <= -CommResources.OffsetMax) || (UserInterface.SensorOffset.Value == 0f))
                                {
                                    SensorOffsetBrush = Brushes.Red;
                                }
                                else
                                {
                                    SensorOffsetBrush = Brushes.Green;
                                }
                                // Stability passes only when the deviation is strictly below
                                // ZeroStabilityDevMax; an equal value counts as a failure.
                                if (DeviazioneStandard >= CommResources.ZeroStabilityDevMax)
                                {
                                    ZeroStabResultBrush = Brushes.Red;
                                }
                                else
                                {
                                    ZeroStabResultBrush = Brushes.Green;
                                }
                                TestPhase = TestPhases.RestoreStart;
                            }
                            break;
                        case TestPhases.RestoreStart:
                            TestMachine.Stop();
                            // Restore is set before SetCutOff so the tick waits in that phase for
                            // the write-back of the saved value to be confirmed.
                            ZeroStabTestStatus = "Restore Cut Off: " + this.CutoffBackup.ToString() + " ...";
                            TestPhase = TestPhases.Restore;
                            SetCutOff(CutoffBackup);
                            TestMachine.Start();
                            break;
                        case TestPhases.Restore:
                            // Reached after a full read or after reading gave up;
                            // ReadMSRunningComplete tells the two apart in the status text, and
                            // CurrentTest is advanced in both cases.
                            if (CutoffOk == true)
                            {
                                TestPhase = TestPhases.End;
                                ZeroStabTestStatus = ReadMSRunningComplete ? "Test Completed" : "Read Flow m/s ERROR";
                                CurrentTest = CurrentTest + 1;
                                this.Connection.Start();
                            }
                            break;
                        case TestPhases.Skip:
                            TestState = TestStates.ZeroStabTest;
                            TestMachine.Stop();
                            break;
                        // Last step of a run: the state returns to None, the timer stops, the
                        // start button becomes usable and the connection is restarted.
                        case TestPhases.End:
                            ZeroStabTestVisibility = Visibility.Hidden;
                            TestState = TestStates.None;
                            ResultBtnEnabled = true;
                            TestMachine.Stop();
                            StartTestIsEnabled = true;
                            this.Connection.Start();
                            break;
                    }
                    break;
            }
        }
        #endregion

        #region Test Core
        /// <summary>
        /// Sends a new factory-reset Operation each time it is called; the outcome arrives in
        /// FactoryRestore_Completed. This step has no retry.
        /// </summary>
        private void FactoryRestoreStart()
        {
            FactoryRestore = new Operation(Connection.portHandler);
            FactoryRestore.OperationCode = BoardOperation.FactoryReset;
            FactoryRestore.Completed += FactoryRestore_Completed;
            FactoryRestore.send();
        }
        /// <summary>
        /// On success the connection is restarted and asked to refresh its parameters, and the tick
        /// then takes the second snapshot in Process. Any error or non-success outcome ends the
        /// factory check with nothing written back.
        /// </summary>
        private void FactoryRestore_Completed(object sender, CommandCompletedEventArgs e)
        {
            if (!(sender is Operation f))
            {
                return;
            }

            if (e.Error == null
                && e.Result.Outcome == CommandResultOutcomes.CommandSuccess)
            {
                Connection.Start();
                Connection.RefreshParams();
                TestPhase = TestPhases.Process;
            }
            else
            {
                TestPhase = TestPhases.End;
            }
        }
        private Operation FactoryRestore;
        /// <summary>
        /// Writes ListaToUpload in order from index 0. FactoryCfgTestCounterMax holds the last
        /// index, so 3 items give a maximum of 2. The list needs at least one item, because index 0
        /// is read right away.
        /// </summary>
        public void RestoreValueStart()
        {
            FactoryCfgTestCounter = 0;
            FactoryCfgTestCounterMax = ListaToUpload.Count - 1;
            TryCounter = 0;
            RestoreCmd = new WriteEEPROM(Connection.portHandler);
            RestoreCmd.Variable = ListaToUpload[FactoryCfgTestCounter];
            RestoreCmd.Completed += this.RestoreCmd_Completed;
            RestoreCmd.send();
        }
        /// <summary>
        /// A success resets TryCounter and, while the counter is below the last index, advances to
        /// the next item and re-sends the same command after 500 ms. With 3 items, writes go to
        /// indexes 0, 1 and 2; after the third success the counter is 2, not below 2, so the phase
        /// becomes End and CurrentTest grows.
        /// </summary>
        private async void RestoreCmd_Completed(object sender, CommandCompletedEventArgs e)
        {
            // A sender of any other type leaves RestoreCmd null and ends the chain here.
            RestoreCmd = sender as WriteEEPROM;
            if (RestoreCmd == null)
            {
                return;
            }
            if (e.Error == null
                && e.Result.Outcome == CommandResultOutcomes.CommandSuccess)
            {
                TryCounter = 0;
                if (FactoryCfgTestCounter < FactoryCfgTestCounterMax)
                {
                    FactoryCfgTestCounter++;
                    RestoreCmd.Variable = ListaToUpload[FactoryCfgTestCounter];
                    await Task.Delay(500);
                    RestoreCmd.send();
                }
                else
                {
                    TestPhase = TestPhases.End;
                    CurrentTest = CurrentTest + 1;
                    FactoryCfgTestStatus = "Test Completed";
                    Connection.Start();
                }
            }
            else
            {
                // A failing item is re-sent after 500 ms at the same index. TryCounter counts
                // consecutive failures, since each success resets it; the 11th in a row stops the
                // write-back with an error, leaving later items unwritten.
                TryCounter++;
                if (TryCounter > 10)
                {
                    FactoryCfgTestStatus = "Restore Params ERROR";
                    TestPhase = TestPhases.End;
                    Connection.Start();
                }
                else
                {
                    await Task.Delay(500);
                    RestoreCmd.send();
                }
            }
        }
        /// <summary>
        /// The value is stored into the shared UserInterface.Cutoff item before it is sent, so that
        /// item holds the new value even if the write never succeeds.
        /// </summary>
        public void SetCutOff(ushort value)
        {
            CutoffOk = false;
            TryCounter = 0;
            UserInterface.Cutoff.Value = value;
            SetCutOffCmd = new WriteEEPROM(Connection.portHandler);
            SetCutOffCmd.Variable = UserInterface.Cutoff;
            SetCutOffCmd.Completed += this.SetCutOffCmd_Completed;
            SetCutOffCmd.send();
        }
        /// <summary>
        /// Retries the same command every 500 ms. After the 11th consecutive failure it shows an
        /// error, jumps to End and restarts the connection, leaving CutoffOk false.
        /// </summary>
        private async void SetCutOffCmd_Completed(object sender, CommandCompletedEventArgs e)
        {
            if (!(sender is WriteEEPROM f))
            {
                return;
            }
            if (e.Error == null
                && e.Result.Outcome == CommandResultOutcomes.CommandSuccess)
            {
                TryCounter = 0;
                CutoffOk = true;
            }
            else
            {
                TryCounter++;
                if (TryCounter > 10)
                {
                    ZeroStabTestStatus = "Set Cut Off ERROR";
                    TestPhase = TestPhases.End;
                    Connection.Start();
                }
                else
                {
                    await Task.Delay(500);
                    SetCutOffCmd.send();
                }
            }
        }
        /// <summary>
        /// Prepares ZeroStabilitySNumber readings of FlowRateMS with a single ReadRAM command and
        /// sends the first; ReadMS_Completed re-sends it for the rest.
        /// </summary>
        private void StartReadms()
        {
            ReadMSRunningComplete = false;
            TryCounter = 0;
            ZeroStabTestCounter = 0;
            ZeroStabTestCounterMax = CommResources.ZeroStabilitySNumber;
            ReadMS = new ReadRAM(Connection.portHandler);
            ReadMS.Variable = ReadOnlyParameters.Instance.FlowRateMS;
            ReadMS.Completed += this.ReadMS_Completed;
            ReadMS.send();
        }
        /// <summary>
        /// Each success appends one sample numbered with the counter value before it is
        /// incremented. Reading repeats every 500 ms while fewer than ZeroStabTestCounterMax
        /// samples exist; e.g. with 20, the 20th success sets ReadMSRunningComplete. At least one
        /// sample is taken even when the maximum is 0 or less.
        /// </summary>
        private async void ReadMS_Completed(object sender, CommandCompletedEventArgs e)
        {
            if (!(sender is ReadRAM f))
            {
                return;
            }
            if (e.Error == null
                && e.Result.Outcome == CommandResultOutcomes.CommandSuccess)
            {
                ZeroSample Sample = new ZeroSample();
                Sample.SampleNumber = ZeroStabTestCounter.ToString();
                // Read from FlowRateMS on the same ReadOnlyParameters singleton that
                // ReadMS.Variable was taken from.
                Sample.SampleValue = (DeviceMeasures.FlowRateMS.Value * 1000f);
                ZeroStabSamples.Add(Sample);
                ZeroStabTestCounter++;
                if (ZeroStabSamples.Count < ZeroStabTestCounterMax)
                {
                    await Task.Delay(500);
                    ReadMS.send();
                }
                else
                {
                    ReadMSRunningComplete = true;
                }
            }
            else
            {
                // TryCounter is not reset on success here, so the limit covers all failures over
                // the whole run, not only consecutive ones. Samples already taken are kept, and a
                // failed read is re-sent after 500 ms.
                TryCounter++;
                if (TryCounter > 10)
                {
                    ZeroStabTestStatus = "Read Flow m/s ERROR";
                    // The saved cutoff is still written back; the Restore phase restarts the link.
                    TestPhase = TestPhases.RestoreStart;
                }
                else
                {
                    await Task.Delay(500);
                    ReadMS.send();
                }
            }
        }
        #endregion
        #region Restore
        public string CurrentCfgFile
        {
            get
            {
                return _currentCfgFile;
            }
            set
            {
                if (_currentCfgFile != value)
                {
                    _currentCfgFile = value;
                    OnPropertyChanged("CurrentCfgFile");
                }
            }
        }
        /// <summary>
        /// Built lazily and passes three arguments to Files.RestoreParamList: a file name made of
        /// the ConverterId text plus "_Factory.rst", the current compare list, and the label
        /// "Restore".
        /// </summary>
        public ICommand RestoreSelectedValuesCmd
        {
            get
            {
                if (_restoreSelectedValuesCmd == null)
                {
                    _restoreSelectedValuesCmd = new RelayCommand(param => Files.RestoreParamList(UserInterface.ConverterId.ValAsString + "_Factory.rst", CommResources.BackupCompareList, "Restore"));
                }
                return _restoreSelectedValuesCmd;
            }
        }
        #endregion
        #region Math Utility
        /// <summary>
        /// Sample standard deviation (divisor n − 1) from a running sum and sum of squares:
        /// sqrt((Σx² − n·mean²)/(n − 1)). For samples 1, 2 and 3: sum 6, squares 14, mean 2, (14 −
        /// 12)/2 = 1, result 1.
        /// </summary>
        public float StandardDeviation(List<ZeroSample> data)
        {
            double sum = 0;
            double mean = 0;
            double sumsquares = 0;
            double x = 0;
            int n = data.Count;
            foreach (ZeroSample z in data)
            {
                x = z.SampleValue;
                sum = sum + x;
                sumsquares = sumsquares + (x * x);
            }
            mean = sum / n;
            // With 0 or 1 samples the result is 0; for 0 samples the mean is NaN but is never
            // used.
            if (n > 1)
            {
                return (float)Math.Sqrt((sumsquares - n * mean * mean) / (n - 1));
            }
            else
            {
                return 0f;
            }
        }
        #endregion
        #region Instances
        /// <summary>
        /// Each property here returns a process-wide singleton on every call, so this view model
        /// and the rest of the program share the same parameter, connection, UI and file objects.
        /// </summary>
        public Parameters DeviceParameters
        {
            get
            {
                return Parameters.Instance;
            }
        }
        public WritableParameters WrParameters
        {
            get
            {
                return WritableParameters.Instance;
            }
        }
        public ReadOnlyParameters DeviceMeasures
        {
            get
            {
                return ReadOnlyParameters.Instance;
            }
        }
        public SkinData ActiveSkin
        {
            get
            {
                return SkinData.Instance;
            }
        }
        public CommonResources CommResources
        {
            get
            {
                return CommonResources.Instance;
            }
        }
        public ConnectionManager Connection
        {
            get
            {
                return ConnectionManager.Instance;
            }
        }
        public UIElements UserInterface
        {
            get
            {
                return UIElements.Instance;
            }
        }
        public FileCfgManager Files
        {
            get
            {
                return FileCfgManager.Instance;
            }
        }
        #endregion
    }
}
