/*
 * Runs one device command behind a shared progress dialog. SetCommand attaches a Command and its
 * events, Exec or AutoExec sends it, and CommandSet_Completed turns the outcome into messages,
 * button states and Result. Failed sends are retried through a one-second DispatcherTimer that
 * resends after a short wait, up to RetryMax times. All state lives on one lazily created
 * instance, so Reset must run between commands to detach event handlers, restore the port timeout
 * and clear texts. Every bindable property raises PropertyChanged only when its value actually
 * changes.
 */
using PelneTia;
using UniversalConnect;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System;
using System.Windows.Threading;

namespace CyvaLio.Utility
{
    public class CommandDialogParams : ObservableObject
    {
        /// <summary>
        /// Verbosity of SubMessage, compared by order: errors appear at any level but none, cancel
        /// and failure texts need failure_only or all, and the success text needs all.
        /// </summary>
        public enum outMsgLevels { none = 0, errors_only = 1, failure_only = 2, all = 4 };

        private static CommandDialogParams _instance = null;

        /// <summary>
        /// Created on first access; every caller gets the same object, so values left by one
        /// command stay until Reset.
        /// </summary>
        public static CommandDialogParams Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CommandDialogParams();
                }
                return _instance;
            }
        }

        private Command _commandSet = null;
        /// <summary>
        /// Handlers added here are removed only by Reset, so each call should follow a Reset to
        /// avoid adding them a second time.
        /// </summary>
        public void SetCommand(Command cmd)
        {
            CommandSet = cmd;
            CommandSet.ProgressChanged += CommandSet_ProgressChanged;
            CommandSet.Completed += CommandSet_Completed;

            // Any exception while adjusting the timeout is swallowed, so the button setup below
            // still runs.
            try
            {
                // Bluetooth links get a fixed 15000 read timeout, IrCom and Rs485 fall back to the
                // port default, and any other connection type keeps its current timeout.
                if (CommonResources.Instance.ConnectionType == CommonResources.ConnType.Bluetooth)
                {
                    CommandSet.PortHandler.ReadTimeout = 15000;
                }

                if (CommonResources.Instance.ConnectionType == CommonResources.ConnType.IrCom || CommonResources.Instance.ConnectionType == CommonResources.ConnType.Rs485)
                {
                    CommandSet.PortHandler.ReadTimeout = CommandSet.PortHandler.PortDefaultTimeout;
                }
            }
            catch
            {
            }
            // Idle state before sending: Close and OK usable, Cancel hidden, progress bar hidden
            // but still taking layout space.
            CloseButtonIsEnabled = true;

            CancelButtonIsEnabled = true;
            CancelButtonVisibility = Visibility.Collapsed;

            OkButtonIsEnabled = true;
            OkButtonVisibility = Visibility.Visible;

            ProgressBarVisibility = Visibility.Hidden;
            // The command's text becomes the title only when none was set, so a title assigned
            // after Reset and before this call wins.
            if (Title == null && CommandSet.ToString() != null)
                Title = CommandSet.ToString();

        }
        
        /// <summary>
        /// Same title fallback as SetCommand, for callers that set the command and text in a
        /// different order.
        /// </summary>
        public void SetMessage()
        {
            if (Title == null && CommandSet.ToString() != null)
                Title = CommandSet.ToString();
        }

        /// <summary>
        /// Handles three cases in order: an exception in e.Error, a cancellation, then the
        /// CommandResult outcome. The exception and failed-outcome cases share one retry counter.
        /// </summary>
        private void CommandSet_Completed(object sender, CommandCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                // Exception text is shown at every level except none.
                if (OutMsgLevel != outMsgLevels.none)
                    SubMessage = "Error: " + e.Error.Message;

                // Post-increment: with RetryMax 5 the counter reads 0 to 4 on the first five
                // failures, each of which schedules a resend; the sixth reads 5 and ends in Error.
                if (RetryCounter++ < RetryMax)
                {
                    Message = "Retry";
                    RetryTimer.Start();
                    return;
                }

                // Retries used up: only Close stays usable.
                CancelButtonVisibility = Visibility.Collapsed;
                CloseButtonIsEnabled = true;
                // A determinate bar stays visible so its last value remains on screen.
                if (ProgressBarIsIndeterminate)
                {
                    ProgressBarVisibility = Visibility.Collapsed;
                }
                Result = CommandDialogOutcomes.Error;
                return;
            }
            else if (e.Cancelled)
            {
                // Only failure_only and all show the cancel text.
                if (OutMsgLevel > outMsgLevels.errors_only)
                    SubMessage = "Command canceled.";

                CancelButtonVisibility = Visibility.Collapsed;
                CloseButtonIsEnabled = true;
                if (ProgressBarIsIndeterminate)
                {
                    ProgressBarVisibility = Visibility.Collapsed;
                }
                Result = CommandDialogOutcomes.Cancel;
                return;
            }

            // Reached only when there was neither an exception nor a cancellation.
            CommandResult res = e.Result as CommandResult;
            if (res.Outcome != CommandResultOutcomes.CommandSuccess)
            {

                // This message ends the command with ChId right away, with no retry and no button
                // changes.
                if (res.Message.Contains("Board Id doesn't match"))
                {
                    Result = CommandDialogOutcomes.ChId;
                    return;
                }

                // While BtBoardUpdate is set, the failure text and the "Retry" text are left
                // unchanged.
                if (!CommonResources.Instance.BtBoardUpdate)
                {
                    if (OutMsgLevel > outMsgLevels.errors_only)
                        SubMessage = res.Message;
                }
                if (RetryCounter++ < RetryMax)
                {
                    if (!CommonResources.Instance.BtBoardUpdate)
                        Message = "Retry";
                    RetryTimer.Start();
                    // Unlike the exception path, Close is blocked while a resend is pending.
                    CloseButtonIsEnabled = false;
                    return;
                }

                CancelButtonVisibility = Visibility.Collapsed;
                CloseButtonIsEnabled = true;
                if (ProgressBarIsIndeterminate)
                {
                    ProgressBarVisibility = Visibility.Collapsed;
                }
                Result = CommandDialogOutcomes.Error;
            }
            else
            {
                Message = "Completed";
                // Only the all level shows the success text.
                if (OutMsgLevel > outMsgLevels.failure_only)
                    SubMessage = "Command success.";

                CancelButtonVisibility = Visibility.Collapsed;
                CloseButtonIsEnabled = true;



                if (ProgressBarIsIndeterminate)
                {
                    ProgressBarVisibility = Visibility.Collapsed;
                }
                Result = CommandDialogOutcomes.OK;
            }
        }

        /// <summary>
        /// Retry settings and counters; RetryCounter and RetryWait go back to 0 in Exec, AutoExec
        /// and Reset.
        /// </summary>
        private int RetryMax = 5;
        /// <summary>
        /// Number of idle ticks before a resend, so with the one-second interval a resend fires on
        /// about the third tick.
        /// </summary>
        private int RetryWaitMax = 2;
        private int RetryCounter = 0;
        private int RetryWait = 0;
        private System.Windows.Threading.DispatcherTimer RetryTimer = null;
        /// <summary>
        /// Trace with RetryWaitMax 2: tick 1 makes RetryWait 1 and the message "Retry.", tick 2
        /// makes it 2 and "Retry..", tick 3 meets the limit, stops the timer and resends.
        /// </summary>
        private void RetryTimer_Tick(object sender, EventArgs e)
        {
            if (RetryWait >= RetryWaitMax)
            { 
                SubMessage = null;
                RetryTimer.Stop();
                // Stopped before resending so further ticks cannot fire a second send while this
                // one runs; RetryWait is cleared for the next failure.
                CommandSet.send();
                RetryWait = 0;
            }
            else
            {
                RetryWait++;
                if (!CommonResources.Instance.BtBoardUpdate)
                    Message = Message + ".";
            }
        }

        /// <summary>
        /// Only SetCommand and Reset change this.
        /// </summary>
        public Command CommandSet
        {
            get
            {
                return _commandSet;
            }
            private set
            {
                if (value != _commandSet)
                {
                    _commandSet = value;
                    OnPropertyChanged("CommandSet");
                }
            }
        }

        private outMsgLevels _outMsgLevel = outMsgLevels.none;
        public outMsgLevels OutMsgLevel
        {
            get
            {
                return _outMsgLevel;
            }
            set
            {
                if (value != _outMsgLevel)
                {
                    _outMsgLevel = value;
                    OnPropertyChanged("OutMsgLevel");
                }
            }
        }

        private bool _okButtonIsEnabled = false;
        public bool OkButtonIsEnabled
        {
            get
            {
                return _okButtonIsEnabled;
            }
            private set
            {
                if (value != _okButtonIsEnabled)
                {
                    _okButtonIsEnabled = value;
                    OnPropertyChanged("OkButtonIsEnabled");
                }
            }
        }

        private Visibility _okButtonVisibility = Visibility.Visible;
        public Visibility OkButtonVisibility
        {
            get
            {
                return _okButtonVisibility;
            }
            set
            {
                if (value != _okButtonVisibility)
                {
                    _okButtonVisibility = value;
                    OnPropertyChanged("OkButtonVisibility");
                }
            }
        }

        /// <summary>
        /// Turning this on or off also shows or hides the Cancel button, but only when the value
        /// actually changes.
        /// </summary>
        private bool _allowCancelOperation = false;
        public bool AllowCancelOperation
        {
            get
            {
                return _allowCancelOperation;
            }
            set
            {
                if (value != _allowCancelOperation)
                {
                    if (value)
                    {
                        CancelButtonVisibility = Visibility.Visible;
                        CancelButtonIsEnabled = true;
                    }
                    else
                    {
                        CancelButtonVisibility = Visibility.Collapsed;
                        CancelButtonIsEnabled = false;
                    }
                    _allowCancelOperation = value;
                    OnPropertyChanged("AllowCancelOperation");
                }
            }
        }

        private Visibility _cancelButtonVisibility = Visibility.Visible;
        public Visibility CancelButtonVisibility
        {
            get
            {
                return _cancelButtonVisibility;
            }
            set
            {
                if (value != _cancelButtonVisibility)
                {
                    _cancelButtonVisibility = value;
                    OnPropertyChanged("CancelButtonVisibility");
                }
            }
        }

        private bool _cancelButtonIsEnabled = false;
        public bool CancelButtonIsEnabled
        {
            get
            {
                return _cancelButtonIsEnabled;
            }
            private set
            {
                if (value != _cancelButtonIsEnabled)
                {
                    _cancelButtonIsEnabled = value;
                    OnPropertyChanged("CancelButtonIsEnabled");
                }
            }
        }

        private bool _closeButtonIsEnabled = false;
        public bool CloseButtonIsEnabled
        {
            get
            {
                return _closeButtonIsEnabled;
            }
            set
            {
                if (value != _closeButtonIsEnabled)
                {
                    _closeButtonIsEnabled = value;
                    OnPropertyChanged("CloseButtonIsEnabled");
                }
            }
        }

        /// <summary>
        /// Runs through SendCmd. Locks Close and OK, shows Cancel and, if enabled, the progress
        /// bar, then prepares the connection before building and sending the frame.
        /// </summary>
        private async void Exec()
        {
            CloseButtonIsEnabled = false;
            CancelButtonIsEnabled = true;
            CancelButtonVisibility = Visibility.Visible;
            OkButtonIsEnabled = false;
            if (ProgressBarEnabled)
            {
                ProgressBarVisibility = Visibility.Visible;
            }
            Message = "Attempting connection...";
            
            // A fresh timer each run, with both counters cleared, so each send starts with the
            // full retry allowance.
            RetryTimer = new System.Windows.Threading.DispatcherTimer();
            RetryTimer.Tick += new EventHandler(RetryTimer_Tick);
            // One second per tick (days, hours, minutes, seconds).
            RetryTimer.Interval = new TimeSpan(0, 0, 0, 1);
            RetryTimer.Stop();
            RetryCounter = 0;
            RetryWait = 0;
            
            // The connection is prepared before the frame is built and sent; this await is what
            // makes the method async.
            await Connection.OneshotMode(ConnectionManager.OneshotDelayTime.Command);
            CommandSet.GetCommandFrame();
            CommandSet.send();
        }

        public ConnectionManager Connection { get { return ConnectionManager.Instance; } }

        /// <summary>
        /// Like Exec, but it also hides OK and sends straight away, with no connection preparation
        /// and no GetCommandFrame call.
        /// </summary>
        public void AutoExec()
        {
            CloseButtonIsEnabled = false;
            CancelButtonIsEnabled = true;
            CancelButtonVisibility = Visibility.Visible;
            OkButtonIsEnabled = false;
            OkButtonVisibility = Visibility.Collapsed;
            if (ProgressBarEnabled)
            {
                ProgressBarVisibility = Visibility.Visible;
            }
            Message = "Attempting connection...";    
            
            RetryTimer = new System.Windows.Threading.DispatcherTimer();
            RetryTimer.Tick += new EventHandler(RetryTimer_Tick);
            RetryTimer.Interval = new TimeSpan(0,0,0,1);
            RetryTimer.Stop();
            RetryCounter = 0;
            RetryWait = 0;
            CommandSet.send();
        }

        /// <summary>
        /// Backing field of Result; writing it directly raises no change notification.
        /// </summary>
        public CommandDialogOutcomes _result = CommandDialogOutcomes.None;

        /// <summary>
        /// Returns the singleton to its default state. CommandSet may be null here, but RetryTimer
        /// and OutMsgLevel are always reset.
        /// </summary>
        public void Reset()
        {
            if (CommandSet != null)
            {
                // Undoes any timeout change made in SetCommand before the command is released.
                CommandSet.PortHandler.ReadTimeout = CommandSet.PortHandler.PortDefaultTimeout;
                CommandSet.ProgressChanged -= CommandSet_ProgressChanged;
                CommandSet.Completed -= CommandSet_Completed;
                CommandSet = null;
            }
            Title = null;
            Message = null;
            SubMessage = null;
            ProgressBarMin = 0;
            ProgressBarMax = 100;
            ProgressBarValue = 0;
            ProgressBarVisibility = Visibility.Hidden;
            ProgressBarIsIndeterminate = false;
            Result = CommandDialogOutcomes.None;
            // After a reset every message level is shown unless a caller lowers it.
            OutMsgLevel = outMsgLevels.all;
            AllowCancelOperation = false;
            // Needed because the AllowCancelOperation setter does nothing when the value was
            // already false, which would leave the button visible.
            CancelButtonVisibility = Visibility.Collapsed;
            RetryCounter = 0;
            // The Tick handler is removed so a dropped timer can no longer resend the old command.
            if (RetryTimer != null)
            {
                RetryTimer.Tick -= RetryTimer_Tick;
                RetryTimer = null;
                RetryWait = 0;
            }
        }

        /// <summary>
        /// Always ends with Result Abort, whether a retry was pending, the command was running, or
        /// both.
        /// </summary>
        public void Cancel()
        {
            // A pending retry is stopped here so the command is not sent again, and the dialog is
            // made closable.
            if (RetryTimer != null && RetryTimer.IsEnabled)
            {
                RetryTimer.Stop();
                CancelButtonVisibility = Visibility.Collapsed;
                CloseButtonIsEnabled = true;
            }
            // The running command is asked to stop only when cancelling is allowed.
            if (AllowCancelOperation)
            {
                CommandSet.cancel();
            }
            Result = CommandDialogOutcomes.Abort;
        }

        #region COMMANDS
        /// <summary>
        /// Built on first access and reused afterwards; the command parameter is ignored.
        /// </summary>
        private ICommand _cancelCmd = null;
        public ICommand CancelCmd
        {
            get
            {
                if (_cancelCmd == null)
                {
                    _cancelCmd = new RelayCommand(
                        param => this.Cancel()
                    );
                }
                return _cancelCmd;
            }
        }


        /// <summary>
        /// Runs Exec, which is async void, so the relay command returns before the send completes.
        /// </summary>
        private ICommand _sendCmd = null;
        public ICommand SendCmd
        {
            get
            {
                if (_sendCmd == null)
                {
                    _sendCmd = new RelayCommand(
                        param => this.Exec()
                    );
                }
                return _sendCmd;
            }
        }

        #endregion

        #region PROPERTIES
        /// <summary>
        /// Like every property below, this setter raises PropertyChanged only when the value
        /// changes.
        /// </summary>
        private string _title = null;
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                if (value != _title)
                {
                    _title = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        private string _message = null;
        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                if (value != _message)
                {
                    _message = value;
                    OnPropertyChanged("Message");
                }
            }
        }

        private string _subMessage = null;
        public string SubMessage
        {
            get
            {
                return _subMessage;
            }
            set
            {
                if (value != _subMessage)
                {
                    _subMessage = value;
                    OnPropertyChanged("SubMessage");
                }
            }
        }

        /// <summary>
        /// Decides whether Exec and AutoExec show the progress bar at all.
        /// </summary>
        private bool _progressBarEnabled = false;
        public bool ProgressBarEnabled
        {
            get
            {
                return _progressBarEnabled;
            }
            set
            {
                if (value != _progressBarEnabled)
                {
                    _progressBarEnabled = value;
                    OnPropertyChanged("ProgressBarEnabled");
                }
            }
        }

        /// <summary>
        /// Starts visible, but Reset sets it to Hidden.
        /// </summary>
        private Visibility _progressBarVisibility = Visibility.Visible;
        public Visibility ProgressBarVisibility
        {
            get
            {
                return _progressBarVisibility;
            }
            set
            {
                if (value != _progressBarVisibility)
                {
                    _progressBarVisibility = value;
                    OnPropertyChanged("ProgressBarVisibility");
                }
            }
        }

        private Visibility _progressBarMsgVisibility = Visibility.Visible;
        public Visibility ProgressBarMsgVisibility
        {
            get
            {
                return _progressBarMsgVisibility;
            }
            set
            {
                if (value != _progressBarMsgVisibility)
                {
                    _progressBarMsgVisibility = value;
                    OnPropertyChanged("ProgressBarMsgVisibility");
                }
            }
        }
        
        /// <summary>
        /// Only Reset sets the range, to 0 through 100.
        /// </summary>
        private int _progressBarMax = 0;
        public int ProgressBarMax
        {
            get
            {
                return _progressBarMax;
            }
            private set
            {
                if (value != _progressBarMax)
                {
                    _progressBarMax = value;
                    OnPropertyChanged("ProgressBarMax");
                }
            }
        }

        private int _progressBarMin = 0;
        public int ProgressBarMin
        {
            get
            {
                return _progressBarMin;
            }
            private set
            {
                if (value != _progressBarMin)
                {
                    _progressBarMin = value;
                    OnPropertyChanged("ProgressBarMin");
                }
            }
        }

        /// <summary>
        /// Updated from the command's ProgressPercentage.
        /// </summary>
        private int _progressBarValue = 0;
        public int ProgressBarValue
        {
            get
            {
                return _progressBarValue;
            }
            set
            {
                if (value != _progressBarValue)
                {
                    _progressBarValue = value;
                    OnPropertyChanged("ProgressBarValue");
                }
            }
        }

        /// <summary>
        /// Hides the percentage text while the bar is indeterminate, because there is no value to
        /// show.
        /// </summary>
        private bool _progressBarIsIndeterminate = false;
        public bool ProgressBarIsIndeterminate
        {
            get
            {
                return _progressBarIsIndeterminate;
            }
            set
            {
                if (value != _progressBarIsIndeterminate)
                {
                    _progressBarIsIndeterminate = value;

                    if (_progressBarIsIndeterminate)
                    {
                        ProgressBarMsgVisibility = Visibility.Collapsed;
                    }
                    else
                    {
                        ProgressBarMsgVisibility = Visibility.Visible;
                    }


                    OnPropertyChanged("ProgressBarIsIndeterminate");
                }
            }
        }

        /// <summary>
        /// Final or current outcome of the dialog; Reset sets it back to None.
        /// </summary>
        public CommandDialogOutcomes Result
        {
            get
            {
                return _result;
            }
            private set
            {
                if (value != _result)
                {
                    _result = value;
                    OnPropertyChanged("Result");
                }
            }
        }

        /// <summary>
        /// None is 0 and OK is 1; the rest count on from 2, so Error is 8 and ChId is 9.
        /// </summary>
        public enum CommandDialogOutcomes
        {
            None = 0,
            OK = 1,
            Cancel,
            Abort,
            Retry,
            Ignore,
            Yes,
            No,
            Error,
            ChId,
            Progress
        }
        #endregion

        #region Command Progress Update Event
        /// <summary>
        /// Progress reports either carry a status string or mean the link is up.
        /// </summary>
        void CommandSet_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            var state = e.UserState as string;
            // The placeholder is set only when no text is shown, so a failure text from an earlier
            // attempt stays until the retry timer clears it.
            if (SubMessage == null)
                SubMessage = "Please wait...";

            if (state != null)
            {
                Message = state;
                // A status containing "Downloading" switches the bar to determinate so the
                // percentage is shown.
                if (Message.Contains("Downloading"))
                {
                    ProgressBarIsIndeterminate = false;
                }
            }
            else
            {
                Message = "Connected";
            }
            // Set for every report, including those with no status string.
            ProgressBarValue = e.ProgressPercentage;
        }
        #endregion
    }
}
