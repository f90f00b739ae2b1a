/*
 * Runs a repeated write test on two device parameters. Once started, a one-second DispatcherTimer
 * first counts WaitTime up to WaitTimeMax, then counts DelayCmd down from PauseTime, and at the
 * end of that countdown sends a WriteEEPROM command for the chosen parameter. The writes alternate
 * between toggling PulseOutputTechUnit between 1 and 2 and toggling PulseOutputVolume between 100
 * and 200. While a write is pending, the tick handler is detached. Cmd_Completed then counts the
 * outcome, logs it into TestResultsCollection and restarts the timer; a failed write is retried
 * with the same value and skips the WaitTime count.
 */
using CyvaLio.Utility;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Collections.ObjectModel;
using System.Printing;
using UniversalConnect;
using UniversalConnect.StdCommands;
using CyvaLio;
using CyvaLio.ViewModels;

namespace CyvaLio.Utility
{
    public class AutosetParamViewModel : ObservableObject
    {
        public AutosetParamViewModel() 
        {
            // Keys are the display texts and values are seconds, with "Off" stored as 0; a
            // CollectionView built over a Dictionary yields KeyValuePair items.
            Dictionary<string, int> comboSrcWriting = new Dictionary<string, int>();
            comboSrcWriting.Add("   Off", 0);
            comboSrcWriting.Add("   1 s", 1);
            comboSrcWriting.Add("   5 s", 5);
            comboSrcWriting.Add("  10 s", 10);
            comboSrcWriting.Add("  20 s", 20);
            PauseInterval = new CollectionView(comboSrcWriting);
            // The default of 5 matches the "   5 s" entry above. Tick counts down from this value,
            // one step per second, before each write.
            PauseTime = 5;

            // This second list runs from 1 s to 10 m, stored in seconds (1 m is 60). It goes to
            // WritingInterval, which nothing else in this class reads.
            Dictionary<string, int> comboSrcPause = new Dictionary<string, int>();
            comboSrcPause.Add("   1 s", 1);
            comboSrcPause.Add("   2 s", 2);
            comboSrcPause.Add("   5 s", 5);
            comboSrcPause.Add("  10 s", 10);
            comboSrcPause.Add("  20 s", 20);
            comboSrcPause.Add("  30 s", 30);
            comboSrcPause.Add("   1 m", 60);
            comboSrcPause.Add("   2 m", 120);
            comboSrcPause.Add("   3 m", 180);
            comboSrcPause.Add("   4 m", 240);
            comboSrcPause.Add("   5 m", 300);
            comboSrcPause.Add("  10 m", 600);
            WritingInterval = new CollectionView(comboSrcPause);

            // Cleared on each start and appended to by AddTestResult once per completed write.
            TestResultsCollection = new ObservableCollection<TestResult>();

            SuccessCounter = 0;
            FailCounter = 0;

            // Starts as true so that the first countdown picks a parameter to write. A failure
            // sets it to false, so the retry rewrites the same SendPar with its unchanged value.
            LastSuccess = true;

            StartStopTxt = "Start";

            // Length of the WaitTime count in one-second ticks. It runs after each start and after
            // each successful write, before the DelayCmd countdown begins.
            WaitTimeMax = 10;

            WaitTime = 0;
            WaitTimeMsgVisibility = Visibility.Visible;
            RunningCommandMsgVisibility = Visibility.Visible;
            // Initial prompt shown before the first Start; StartStop replaces it with "Attesa...".
            RunningCommandMsg = "Seleziona tempo di scrittura e premi Start";
        }

        public CollectionView WritingInterval { get; set; }
        public CollectionView PauseInterval { get; set; }

        #region EVENT PROPERTIES

        /// <summary>
        /// Every setter below stores the value and raises OnPropertyChanged only when the value
        /// differs, so assigning the same value again sends no notification.
        /// </summary>
        int _successCounter;
        public int SuccessCounter
        {
            get { return _successCounter; }
            set
            {
                if (value != _successCounter)
                {
                    _successCounter = value;
                    OnPropertyChanged("SuccessCounter");
                }
            }
        }
        int _failCounter;
        public int FailCounter
        {
            get { return _failCounter; }
            set
            {
                if (value != _failCounter)
                {
                    _failCounter = value;
                    OnPropertyChanged("FailCounter");
                }
            }
        }
        string _startTime;
        public string StartTime
        {
            get { return _startTime; }
            set
            {
                if (value != _startTime)
                {
                    _startTime = value;
                    OnPropertyChanged("StartTime");
                }
            }
        }
        string _firstFailTime;
        public string FirstFailTime
        {
            get { return _firstFailTime; }
            set
            {
                if (value != _firstFailTime)
                {
                    _firstFailTime = value;
                    OnPropertyChanged("FirstFailTime");
                }
            }
        }
        string _firstFailParam;
        public string FirstFailParam
        {
            get { return _firstFailParam; }
            set
            {
                if (value != _firstFailParam)
                {
                    _firstFailParam = value;
                    OnPropertyChanged("FirstFailParam");
                }
            }
        }

        string _messageTxt;
        public string MessageTxt
        {
            get { return _messageTxt; }
            set
            {
                if (value != _messageTxt)
                {
                    _messageTxt = value;
                    OnPropertyChanged("MessageTxt");
                }
            }
        }

        string _waitTimeMsg;
        public string WaitTimeMsg
        {
            get { return _waitTimeMsg; }
            set
            {
                if (value != _waitTimeMsg)
                {
                    _waitTimeMsg = value;
                    OnPropertyChanged("WaitTimeMsg");
                }
            }
        }

        string _runningCommandMsg;
        public string RunningCommandMsg
        {
            get { return _runningCommandMsg; }
            set
            {
                if (value != _runningCommandMsg)
                {
                    _runningCommandMsg = value;
                    OnPropertyChanged("RunningCommandMsg");
                }
            }
        }

        Visibility _waitTimeMsgVisibility;
        public Visibility WaitTimeMsgVisibility
        {
            get { return _waitTimeMsgVisibility; }
            set
            {
                if (value != _waitTimeMsgVisibility)
                {
                    _waitTimeMsgVisibility = value;
                    OnPropertyChanged("WaitTimeMsgVisibility");
                }
            }
        }

        Visibility _runningCommandMsgVisibility;
        public Visibility RunningCommandMsgVisibility
        {
            get { return _runningCommandMsgVisibility; }
            set
            {
                if (value != _runningCommandMsgVisibility)
                {
                    _runningCommandMsgVisibility = value;
                    OnPropertyChanged("RunningCommandMsgVisibility");
                }
            }
        }

        string _startStopTxt;
        public string StartStopTxt
        {
            get { return _startStopTxt; }
            set
            {
                if (value != _startStopTxt)
                {
                    _startStopTxt = value;
                    OnPropertyChanged("StartStopTxt");
                }
            }
        }

        int _waitTimeMax;
        public int WaitTimeMax
        {
            get { return _waitTimeMax; }
            set
            {
                if (value != _waitTimeMax)
                {
                    _waitTimeMax = value;
                    OnPropertyChanged("WaitTimeMax");
                }
            }
        }

        /// <summary>
        /// Number of ticks counted since the last start or success. Tick shows it as "n/WaitTimeMax
        /// s" until it reaches WaitTimeMax; a failure sets it straight to WaitTimeMax.
        /// </summary>
        int _waitTime;
        public int WaitTime
        {
            get { return _waitTime; }
            set
            {
                if (value != _waitTime)
                {
                    _waitTime = value;
                    OnPropertyChanged("WaitTime");
                }
            }
        }

        /// <summary>
        /// True while a run is active. StartStop branches on it to decide whether to stop or start.
        /// </summary>
        bool _waitTimeIsRunning;
        public bool WaitTimeIsRunning
        {
            get { return _waitTimeIsRunning; }
            set
            {
                if (value != _waitTimeIsRunning)
                {
                    _waitTimeIsRunning = value;
                    OnPropertyChanged("WaitTimeIsRunning");
                }



            }
        }

        /// <summary>
        /// Seconds of countdown before each write. A value of 0 also selects the mode in which
        /// one-shot mode is entered once at start instead of before every write.
        /// </summary>
        int _pauseTime;
        public int PauseTime
        {
            get { return _pauseTime; }
            set
            {
                if (value != _pauseTime)
                {
                    _pauseTime = value;
                    OnPropertyChanged("PauseTime");
                }
            }
        }
        #endregion EVENT PROPERTIES

        #region COMMANDS

        System.Windows.Input.ICommand _startStopCmd;
        public System.Windows.Input.ICommand StartStopCmd
        {
            get
            {
                // Created on first access; every later read returns the same instance.
                if (_startStopCmd == null)
                    _startStopCmd = new RelayCommand(param => StartStop());

                return _startStopCmd;
            }
        }

        /// <summary>
        /// Set while a run is active and null after a stop. Completion handling compares against it
        /// to drop replies from a stopped or replaced run.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer WritingTimer;

        private bool LastSuccess;
        /// <summary>
        /// Seconds left before the next write. Tick sends when the value was 0 before its
        /// post-decrement.
        /// </summary>
        private int DelayCmd;
        /// <summary>
        /// The parameter chosen for the current write. It is also the one logged, and the one
        /// retried after a failure.
        /// </summary>
        private ITargetWritable SendPar;
        /// <summary>
        /// Starts as true, so the first write of the first run toggles PulseOutputTechUnit; each
        /// change of parameter flips it.
        /// </summary>
        private bool SendPulseUnit = true;

        /// <summary>
        /// Toggles the test. Stopping detaches the tick handler and nulls the timer, and
        /// Cmd_Completed uses that null to ignore a late reply. With PauseTime 0, one-shot mode is
        /// entered once at start. With PauseTime above 0, each write enters one-shot mode itself.
        /// In both modes the connection is restarted on stop.
        /// </summary>
        private async void StartStop()
        {
            if (WaitTimeIsRunning)
            {
                // If the stop comes while a write is pending, the timer is already stopped and
                // detached. Calling Stop and removing a handler that is not subscribed have no
                // effect in that case.
                WritingTimer.Stop();

                WritingTimer.Tick -= WritingTimer_Tick;
                WritingTimer = null;

                StartStopTxt = "Start";
                WaitTimeIsRunning = false;

                // The connection may still be in one-shot mode in either mode, after a failed
                // or pending write, so it is always restarted here.
                Connection.Start();
            }
            else
            {
                // With PauseTime 0, DelayCmd keeps its previous value, which is 0 on the first
                // run, so the first countdown tick after the WaitTime count sends at once.
                if (PauseTime > 0)
                    DelayCmd = PauseTime;
                else
                    await Connection.OneshotMode(ConnectionManager.OneshotDelayTime.Command);

                RunningCommandMsg = "Attesa...";

                // A new timer is created on each start. The closure in SendWritingCommand compares
                // against this instance, so a reply from an earlier run no longer matches.
                WritingTimer = new System.Windows.Threading.DispatcherTimer();
                WritingTimer.Tick += WritingTimer_Tick;
                WritingTimer.Interval = new TimeSpan(0, 0, 0, 1);
                WritingTimer.Start();
                // With WaitTime at 0, the first ten ticks (WaitTimeMax 10) only count up before
                // any countdown starts.
                WaitTime = 0;

                StartStopTxt = "Stop";
                WaitTimeIsRunning = true;


                StartTime = DateTime.Now.ToShortTimeString();
                FirstFailTime = "";

                // Counters restart from zero so that Cmd_Completed records the next failure as the
                // first one again.
                SuccessCounter = 0;
                FailCounter = 0;

                TestResultsCollection.Clear();

            }
        }

        private void WritingTimer_Tick(object? sender, EventArgs e)
        {
            // Example with WaitTimeMax 10: ticks 1 to 10 display "1/10 s" to "10/10 s". From tick
            // 11 on, WaitTime equals WaitTimeMax and the countdown branch runs instead.
            if (WaitTime >= WaitTimeMax)
            {
                WaitTimeMsg = "Scrittura tra: " + DelayCmd.ToString() + "s";

                // DelayCmd equals PauseTime only on the first countdown tick after a reset.
                // Combined with LastSuccess, this means a new value is chosen once per successful
                // cycle and never on a retry.
                if ((DelayCmd == PauseTime) && LastSuccess)
                {
                    if (SendPulseUnit)
                    {
                        // Toggling guarantees that each write sends a value different from the
                        // previous one for that parameter.
                        if (UserInterface.PulseOutputTechUnit.Value == 1)
                            UserInterface.PulseOutputTechUnit.Value = 2;
                        else
                            UserInterface.PulseOutputTechUnit.Value = 1;

                        SendPar = UserInterface.PulseOutputTechUnit;
                        SendPulseUnit = false;
                    }
                    else
                    {
                        if (UserInterface.PulseOutputVolume.Value == 100)
                            UserInterface.PulseOutputVolume.Value = 200;
                        else
                            UserInterface.PulseOutputVolume.Value = 100;

                        SendPar = UserInterface.PulseOutputVolume;
                        SendPulseUnit = true;
                    }

                    RunningCommandMsg = SendPar.Name + ": " + SendPar.ValAsString;
                }

                // The post-decrement compares the old value. With PauseTime 5, the ticks show 5,
                // 4, 3, 2, 1 and 0, and the write goes out on the sixth countdown tick.
                if (DelayCmd-- == 0)
                {
                    DelayCmd = PauseTime;
                    // Detaching here pairs with the += in Cmd_Completed. Without it, each
                    // completion would add another handler and the ticks would multiply.
                    WritingTimer.Stop();
                    WritingTimer.Tick -= WritingTimer_Tick;
                    WaitTimeMsg = "Scrittura in corso...";
                    SendWritingCommand();
                }
            }
            else
            {
                WaitTimeMsg = (++WaitTime).ToString() + "/" + WaitTimeMax.ToString() + " s";

            }
        }

        private async void SendWritingCommand()
        {
            // Captures the timer of the current run. A reply that arrives after Stop (timer
            // nulled) or after a restart (new timer) then fails the check below and is dropped.
            var timer = WritingTimer;
            // With a nonzero PauseTime, every write enters one-shot mode itself, and Cmd_Completed
            // restarts the connection after a success.
            if (PauseTime > 0)
                await Connection.OneshotMode(ConnectionManager.OneshotDelayTime.Command);

            WriteEEPROM cmd = new WriteEEPROM(Connection.portHandler);
            cmd.Variable = SendPar;
            cmd.Completed += (s, ev) => { if (timer == WritingTimer) Cmd_Completed(s, ev); };

            cmd.send();
        }

        private void Cmd_Completed(object sender, CommandCompletedEventArgs e)
        {
            if (sender == null || WritingTimer == null)
                return;

            // A write counts as a success only when no exception was reported and the result's
            // Outcome is CommandSuccess. Result is cast to CommandResult in both branches.
            if ((e.Error == null) && (((CommandResult)e.Result).Outcome == CommandResultOutcomes.CommandSuccess))
            {
                SuccessCounter++;
                AddTestResult(SendPar, "OK");

                LastSuccess = true;
                RunningCommandMsg = "Attesa...";

                WaitTimeIsRunning = true;
                // Resetting WaitTime to 0 makes the full WaitTime count run again before the next
                // countdown. DelayCmd was already reset to PauseTime in Tick.
                WaitTime = 0;
                // Re-attaching the handler matches the detach in Tick, so exactly one handler is
                // subscribed while the timer runs.
                WritingTimer.Tick += WritingTimer_Tick;
                WritingTimer.Start();

                if (PauseTime > 0)
                    Connection.Start();
            }
            else
            {
                // Only the first failure of a run records its time and parameter; later failures
                // just increase the count.
                if (FailCounter == 0)
                {
                    FirstFailTime = DateTime.Now.ToShortTimeString();
                    FirstFailParam = SendPar.Name + ": " + SendPar.ValAsString;
                }
                FailCounter++;

                // The exception text is logged when there is one; otherwise the device's own
                // result message is logged.
                if (e.Error != null)
                    AddTestResult(SendPar, e.Error.Message);
                else
                    AddTestResult(SendPar, ((CommandResult)e.Result).Message);

                LastSuccess = false;


                RunningCommandMsg = "Riprovo...";

                WaitTimeIsRunning = true;
                // Setting WaitTime to WaitTimeMax skips the WaitTime count. Because LastSuccess is
                // now false, the countdown keeps SendPar as it is, and the same value is written
                // again after PauseTime.
                WaitTime = WaitTimeMax;
                WritingTimer.Tick += WritingTimer_Tick;
                WritingTimer.Start();

            }
        }

        /// <summary>
        /// Appends one row stamped with the current short time. It records the parameter's value at
        /// logging time, which is the value just written.
        /// </summary>
        private void AddTestResult(ITargetWritable par, string result)
        {
            TestResult testResult = new TestResult();

            testResult.Time = DateTime.Now.ToShortTimeString();
            testResult.ParameterInfo = par.Name + ": " + par.ValAsString;
            testResult.Result = result;

            TestResultsCollection.Add(testResult);
        }
        /// <summary>
        /// One row of the log: the time, "Name: value", and "OK" or the error text.
        /// </summary>
        public class TestResult
        {
            public string Time { get; set; }
            public string ParameterInfo { get; set; }
            public string Result { get; set; }
        }

        public ObservableCollection<TestResult> TestResultsCollection { get; set; }
        #endregion COMMANDS


        /// <summary>
        /// Each of these properties returns the shared Instance of its type instead of holding its
        /// own reference.
        /// </summary>
        public UniversalConnect.Memory.Parameters DeviceParameters { get { return UniversalConnect.Memory.Parameters.Instance; } }

        public PelneTia.SkinData ActiveSkin { get { return PelneTia.SkinData.Instance; } }

        public CommonResources CommResources { get { return CommonResources.Instance; } }

        public ConnectionManager Connection { get { return ConnectionManager.Instance; } }

        public UIElements UserInterface { get { return UIElements.Instance; } }

        public FileCfgManager Files { get { return FileCfgManager.Instance; } }

    }


}
