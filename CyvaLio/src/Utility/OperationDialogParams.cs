/*
 * Drives a dialog that runs one board operation and reports its progress and outcome through
 * bindable properties on a single shared object. A caller sets Title, Timeout, ProgressBarMode and
 * OutMsgLevel, then calls SetOperation. SetOperation builds the operation on the connection's port
 * handler, hooks its progress and completion events and sets the first button state. Exec, also
 * reachable through SendOperation, sends the operation. Progress reports update Message and, in
 * Auto mode, the bar; in Timeout mode a one-second timer fills the bar instead. The completion
 * handler, the timer or Cancel sets Result, and Reset unhooks the events and restores the defaults
 * for the next SetOperation.
 */
using PelneTia;
using System;
using System.Windows;
using System.Windows.Threading;
using UniversalConnect;
using UniversalConnect.Memory;
using UniversalConnect.StdCommands;
using WPFLocalizeExtension.Engine;

namespace CyvaLio.Utility {
    public class OperationDialogParams : ObservableObject {

        /// <summary>
        /// This class only ever assigns None, OK, Cancel, Abort or Error to Result; the other
        /// members are never set here.
        /// </summary>
        public enum OperationDialogOutcomes {
            None,
            OK,
            Cancel,
            Abort,
            Retry,
            Ignore,
            Yes,
            No,
            Error
        }

        /// <summary>
        /// In Auto mode the operation's reported percentage drives ProgressBarValue. In Timeout
        /// mode that percentage is ignored and the bar moves one step per second.
        /// </summary>
        public enum ProgressBarModes {
            Auto,
            Timeout
        }

        /// <summary>
        /// The handlers compare these values by their declared order, from none at 0 to retry at 4.
        /// So OutMsgLevel &gt; errors_only holds for failure_only, all and retry. Error text shows
        /// at every level except none, cancel and failure text from failure_only up, and success
        /// text only at all and retry; retry also resends a failed command.
        /// </summary>
        public enum outMsgLevels {
            none,
            errors_only,
            failure_only,
            all,
            retry
        }

        static OperationDialogParams _instance;
        /// <summary>
        /// Exists only after SetOperation has run in Timeout mode. Exec, the tick handler and the
        /// refused-command branch use it only in that mode, and Reset checks it for null.
        /// </summary>
        DispatcherTimer TimeoutTimer;

        public static OperationDialogParams Instance {
            get {
                if (_instance == null) {
                    _instance = new OperationDialogParams();
                }
                return _instance;
            }
        }

        public ConnectionManager Connection {
            get {
                return ConnectionManager.Instance;
            }
        }

        /// <summary>
        /// Set Timeout and ProgressBarMode before this call. The port's read timeout is copied from
        /// Timeout here, and the timer that Exec starts in Timeout mode is created only here. Each
        /// call makes and subscribes to a new Operation, and only Reset unhooks the previous one.
        /// At first OK is shown and enabled, Cancel is hidden and disabled, and the bar stays
        /// hidden until Exec.
        /// </summary>
        public void SetOperation(BoardOperation OpCode) {
            OperationSet = new Operation(Connection.portHandler);
            OperationSet.OperationCode = OpCode;

            OperationSet.ProgressChanged += OperationSet_ProgressChanged;
            OperationSet.Completed += OperationSet_Completed;
            OperationSet.PortHandler.ReadTimeout = Timeout;
            OkButtonIsEnabled = true;
            OkButtonVisibility = Visibility.Visible;
            CancelButtonIsEnabled = false;
            CancelButtonVisibility = Visibility.Collapsed;
            CloseButtonIsEnabled = true;
            ProgressBarVisibility = Visibility.Hidden;
            if (ProgressBarMode == ProgressBarModes.Timeout) {
                ProgressBarValue = 0;
                ProgressBarMax = 100;
                TimeoutTimer = new DispatcherTimer();
                TimeoutTimer.Interval = new TimeSpan(0, 0, 0, 1);
                TimeoutTimer.Tick += TimeoutTimer_Tick;
                TimeoutTimer.Stop();
            }
            // A Title set beforehand is kept; otherwise the operation's own text becomes the
            // title.
            if (Title == null && OperationSet.ToString() != null) {
                Title = OperationSet.ToString();
            }
        }

        /// <summary>
        /// Declares success once the bar is full. From 0 to Max 100 that is 100 increments, so
        /// Result becomes OK on the 101st tick, about 101 s after Exec. If a Result is already set,
        /// the timer stops and leaves that Result. The handler detaches itself so the stopped
        /// timer cannot report twice.
        /// </summary>
        private void TimeoutTimer_Tick(object sender, EventArgs e) {
            if (Result != OperationDialogOutcomes.None) {
                TimeoutTimer.Tick -= TimeoutTimer_Tick;
                TimeoutTimer.Stop();
            } else if (ProgressBarValue >= ProgressBarMax) {
                SubMessage = "Command completed.";
                Result = OperationDialogOutcomes.OK;
                TimeoutTimer.Tick -= TimeoutTimer_Tick;
                TimeoutTimer.Stop();
                CancelButtonVisibility = Visibility.Collapsed;
                OkButtonIsEnabled = true;
            } else {
                ProgressBarValue += 1;
            }
        }

        /// <summary>
        /// Runs for each completed send. The branch depends first on an error, then on
        /// cancellation, and only after that on the returned CommandResult.
        /// </summary>
        private void OperationSet_Completed(object sender, CommandCompletedEventArgs e) {
            CancelButtonVisibility = Visibility.Collapsed;
            OkButtonIsEnabled = true;
            // An indeterminate bar is removed once the operation is over; a determinate bar stays
            // visible at its last value.
            if (ProgressBarIsIndeterminate) {
                ProgressBarVisibility = Visibility.Collapsed;
            }
            if (e.Error != null) {
                if (OutMsgLevel != outMsgLevels.none) {
                    SubMessage = "Error: " + e.Error.Message;
                }
                Result = OperationDialogOutcomes.Error;
            }
            else if (e.Cancelled) {
                if (OutMsgLevel > outMsgLevels.errors_only) {
                    SubMessage = "Command canceled.";
                }
                Result = OperationDialogOutcomes.Cancel;
                
            }
            else {  // execution completed
                // Reached only when there is no error and no cancellation, so e.Result is read
                // here as the command's CommandResult.
                CommandResult cmdRes = e.Result as CommandResult;
                // On a failed outcome Message becomes Failed. A refusal then gives Abort. The
                // retry level resends the same Operation without setting Result, so this handler
                // runs again for the next attempt. Every other level gives Error.
                if (cmdRes.Outcome != CommandResultOutcomes.CommandSuccess) {
                    Message = "Failed";
                    if (OutMsgLevel > outMsgLevels.errors_only) {
                        SubMessage = cmdRes.Message;  // Command return message
                    }
                    if (cmdRes.Message != null && cmdRes.Message.Contains("Command refused by target")) {             // Op work, we do not retry.
                        Result = OperationDialogOutcomes.Abort;
                        // The tick handler would stop anyway once Result is no longer None. Doing
                        // it here shows the bar full at once instead of on the next tick.
                        if (ProgressBarMode == ProgressBarModes.Timeout) {
                            ProgressBarValue = ProgressBarMax;
                            TimeoutTimer.Tick -= TimeoutTimer_Tick;
                            TimeoutTimer.Stop();
                        }
                    } else if (OutMsgLevel == outMsgLevels.retry) {
                        (sender as Operation).send();                                   // Retry command
                    } else {
                        Result = OperationDialogOutcomes.Error;
                    }
                } else {
                     // Success
                    Message = "Completed";
                    // With the level all, which Reset sets, a success sets SubMessage to Command
                    // success.; at failure_only or lower the previous SubMessage stays. In Timeout
                    // mode the timer stops on its next tick because Result is now OK.
                    if (OutMsgLevel > outMsgLevels.failure_only) {
                        SubMessage = "Command success.";
                    }
                    Result = OperationDialogOutcomes.OK;
                }
            }
            // These run after every branch, so whatever the top of the handler set, the dialog
            // ends with OK and Cancel disabled and Close enabled. After a retry they stay that way
            // while the resent command runs.
            OkButtonIsEnabled = false;
            CancelButtonIsEnabled = false;
            CloseButtonIsEnabled = true;
        }

        /// <summary>
        /// Exec sets SubMessage to Running... before sending, so the Please wait... default applies
        /// only if SubMessage has been cleared to null. A string user state replaces Message, and
        /// one that contains Downloading makes the bar determinate; any other state shows
        /// Connected.
        /// </summary>
        private void OperationSet_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e) {
            if (SubMessage == null) {
                SubMessage = "Please wait...";
            }
            if (e.UserState is string userMsg) {
                Message = userMsg;
                if (Message.Contains("Downloading")) {
                    ProgressBarIsIndeterminate = false;
                }
            } else {
                Message = "Connected";
            }
            if (ProgressBarMode == ProgressBarModes.Auto) {
                ProgressBarValue = e.ProgressPercentage;
            }
        }

        /// <summary>
        /// Reads OperationSet, so it has to follow SetOperation. Detaching both events stops the
        /// finished operation from writing into this shared object later, and the port's read
        /// timeout goes back to the handler's default. The rest puts the bar back to 0 of 100 in
        /// Auto mode, with Result None and OutMsgLevel all.
        /// </summary>
        public void Reset() {
            if (TimeoutTimer != null) {
                TimeoutTimer.Tick -= TimeoutTimer_Tick;
                TimeoutTimer.Stop();
            }
            Timeout = OperationSet.PortHandler.PortDefaultTimeout;
            OperationSet.PortHandler.ReadTimeout = Timeout;
            OperationSet.ProgressChanged -= OperationSet_ProgressChanged;
            OperationSet.Completed -= OperationSet_Completed;
            OperationSet = null;
            Title = null;
            Message = null;
            SubMessage = null;
            ProgressBarMin = 0;
            ProgressBarMax = 100;
            ProgressBarValue = 0;
            ProgressBarVisibility = Visibility.Collapsed;
            ProgressBarIsIndeterminate = false;
            ProgressBarMode = ProgressBarModes.Auto;
            Result = OperationDialogOutcomes.None;
            OutMsgLevel = outMsgLevels.all;
            AllowCancelOperation = true;
        }

        Operation _operationSet;
        public Operation OperationSet {
            get { 
                return _operationSet; 
            }
            private set {
                if (value != _operationSet) {
                    _operationSet = value;
                    OnPropertyChanged("OperationSet");
                }
            }
        }

        outMsgLevels _outMsgLevel;
        public outMsgLevels OutMsgLevel {
            get { return _outMsgLevel; }
            set {
                if (value != _outMsgLevel) {
                    _outMsgLevel = value;
                    OnPropertyChanged("OutMsgLevel");
                }
            }
        }

        bool _allowCancelOperation;
        /// <summary>
        /// A real change of the flag also shows and enables, or hides and disables, the Cancel
        /// button. Button changes made later by SetOperation, Exec and the handlers leave the flag
        /// as it is.
        /// </summary>
        public bool AllowCancelOperation {
            get { return _allowCancelOperation; }
            set {
                if (value != _allowCancelOperation) {
                    if (value) {
                        CancelButtonVisibility = Visibility.Visible;
                        CancelButtonIsEnabled = true;
                    } else {
                        CancelButtonVisibility = Visibility.Collapsed;
                        CancelButtonIsEnabled = false;
                    }
                    _allowCancelOperation = value;
                    OnPropertyChanged("AllowCancelOperation");
                }
            }
        }

        Visibility _cancelButtonVisibility;
        public Visibility CancelButtonVisibility {
            get {
                return _cancelButtonVisibility;
            }
            private set {
                if (value != _cancelButtonVisibility) {
                    _cancelButtonVisibility = value;
                    OnPropertyChanged("CancelButtonVisibility");
                }
            }
        }

        Boolean _cancelButtonIsEnabled;
        public Boolean CancelButtonIsEnabled {
            get {
                return _cancelButtonIsEnabled;
            }
            private set {
                if (value != _cancelButtonIsEnabled) {
                    _cancelButtonIsEnabled = value;
                    OnPropertyChanged("CancelButtonIsEnabled");
                }
            }
        }

        Boolean _closeButtonIsEnabled;
        public Boolean CloseButtonIsEnabled {
            get {
                return _closeButtonIsEnabled;
            }
            private set {
                if (value != _closeButtonIsEnabled) {
                    _closeButtonIsEnabled = value;
                    OnPropertyChanged("CloseButtonIsEnabled");
                }
            }
        }

        Boolean _okButtonIsEnabled;
        public Boolean OkButtonIsEnabled {
            get {
                return _okButtonIsEnabled;
            }
            private set {
                if (value != _okButtonIsEnabled) {
                    _okButtonIsEnabled = value;
                    OnPropertyChanged("OkButtonIsEnabled");
                }
            }
        }

        Visibility _okButtonVisibility;
        public Visibility OkButtonVisibility {
            get {
                return _okButtonVisibility;
            }
            private set {
                if (value != _okButtonVisibility) {
                    _okButtonVisibility = value;
                    OnPropertyChanged("OkButtonVisibility");
                }
            }
        }

        // Execute command
        public void Exec() {
            // Puts the dialog in its running state: Cancel enabled, OK and Close disabled, bar
            // visible. The command is sent before the timer starts, so in Timeout mode the count
            // begins after the command has gone out.
            OkButtonIsEnabled = false;
            CancelButtonIsEnabled = true;
            CancelButtonVisibility = Visibility.Visible;
            CloseButtonIsEnabled = false;
            ProgressBarVisibility = Visibility.Visible;
            Message = "Attempting connection...";
            SubMessage = "Running...";
            OperationSet.send();
            if (ProgressBarMode == ProgressBarModes.Timeout) {
                TimeoutTimer.Start();
            }
        }

        // Interrupt command
        public void Cancel() {
            // The operation is told to cancel only when that is allowed, but Result becomes Abort
            // either way, which makes the Timeout timer stop. If the operation then reports a
            // cancelled completion, the completed handler replaces Abort with Cancel.
            if (AllowCancelOperation) {
                OperationSet.cancel();
            }
            Result = OperationDialogOutcomes.Abort;
        }

        System.Windows.Input.ICommand _cancelCmd;       // relay command to run cancel command
        public System.Windows.Input.ICommand CancelCmd {
            get {
                if (_cancelCmd == null) {
                    _cancelCmd = new RelayCommand(param => Cancel());
                }
                return _cancelCmd;
            }
        }

        System.Windows.Input.ICommand _sendOperation;       // relay command to run send command
        public System.Windows.Input.ICommand SendOperation {
            get {
                if (_sendOperation == null) {
                    _sendOperation = new RelayCommand(param => Exec());
                }
                return _sendOperation;
            }
        }

        String _title;
        public String Title {
            get {
                return _title;
            }
            set {
                if (value != _title) {
                    _title = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        String _message;
        public String Message {
            get {
                return _message;
            }
            set {
                if (value != _message) {
                    _message = value;
                    OnPropertyChanged("Message");
                }
            }
        }

        String _subMessage;
        public String SubMessage {
            get {
                return _subMessage;
            }
            set {
                if (value != _subMessage) {
                    _subMessage = value;
                    OnPropertyChanged("SubMessage");
                }
            }
        }

        Visibility _progressBarVisibility;
        public Visibility ProgressBarVisibility {
            get {
                return _progressBarVisibility;
            }
            set {
                if (value != _progressBarVisibility) {
                    _progressBarVisibility = value;
                    OnPropertyChanged("ProgressBarVisibility");
                }
            }
        }

        Visibility _progressBarMsgVisibility;
        public Visibility ProgressBarMsgVisibility {
            get {
                return _progressBarMsgVisibility;
            }
            set {
                if (value != _progressBarMsgVisibility) {
                    _progressBarMsgVisibility = value;
                    OnPropertyChanged("ProgressBarMsgVisibility");
                }
            }
        }

        int _progressBarMax;
        public int ProgressBarMax {
            get {
                return _progressBarMax;
            }
            set {
                if (value != _progressBarMax) {
                    _progressBarMax = value;
                    OnPropertyChanged("ProgressBarMax");
                }
            }
        }

        int _progressBarMin;
        public int ProgressBarMin {
            get {
                return _progressBarMin;
            }
            set {
                if (value != _progressBarMin) {
                    _progressBarMin = value;
                    OnPropertyChanged("ProgressBarMin");
                }
            }
        }

        int _progressBarValue;
        public int ProgressBarValue {
            get {
                return _progressBarValue;
            }
            set {
                if (value != _progressBarValue) {
                    _progressBarValue = value;
                    OnPropertyChanged("ProgressBarValue");
                }
            }
        }

        bool _progressBarIsIndeterminate;
        public bool ProgressBarIsIndeterminate {
            get {
                return _progressBarIsIndeterminate;
            }
            set {
                if (value != _progressBarIsIndeterminate) {
                    _progressBarIsIndeterminate = value;
                    // Indeterminate hides the bar's message and determinate shows it; no other
                    // code in this class sets ProgressBarMsgVisibility.
                    if (_progressBarIsIndeterminate) {
                        ProgressBarMsgVisibility = Visibility.Collapsed;
                    }
                    else {
                        ProgressBarMsgVisibility = Visibility.Visible;
                    }
                    OnPropertyChanged("ProgressBarIsIndeterminate");
                }
            }
        }

        int _timeout = 2000;    // the port's default read timeout, as Reset leaves it
        /// <summary>
        /// SetOperation copies this into the port's ReadTimeout, and Reset replaces it with the
        /// port's default. The setter itself does not touch the port.
        /// </summary>
        public int Timeout {
            get {
                return _timeout;
            }
            set {
                if (value != _timeout) {
                    _timeout = value;
                    OnPropertyChanged("Timeout");
                }
            }
        }

        OperationDialogOutcomes _result;
        /// <summary>
        /// Set only inside this class. It starts at None and goes back to None only through Reset.
        /// The setter ignores repeats, so an outcome equal to the current one raises no
        /// notification.
        /// </summary>
        public OperationDialogOutcomes Result {
            get {
                return _result;
            }
            private set {
                if (value != _result) {
                    _result = value;
                    OnPropertyChanged("Result");
                }
            }
        }

        ProgressBarModes _progressBarMode;
        public ProgressBarModes ProgressBarMode {
            get {
                return _progressBarMode;
            }
            set {
                if (value != _progressBarMode) {
                    _progressBarMode = value;
                    OnPropertyChanged("ProgressBarMode");
                }
            }
        }
    }
}
