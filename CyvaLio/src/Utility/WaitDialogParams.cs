/*
 * Holds the bindable state of a wait dialog: message texts, a time-left display, progress-bar
 * range and value, and a stop button. Each setter stores a new value and calls OnPropertyChanged
 * only when the value differs, so bindings refresh just on real changes. The stop command sets
 * Stop and disables the button, and Reset restores the starting state before the dialog is reused.
 */
using System;

using System.Windows;
using System.Windows.Input;

namespace CyvaLio.Utility
{
    public class WaitDialogParams : ObservableObject
    {
        /// <summary>
        /// Backing store for Instance; stays null until Instance is first read.
        /// </summary>
        private static WaitDialogParams _instance;

        private string _title;
        private string _message;
        private string _subMessage;

        /// <summary>
        /// Neither the constructor nor Reset assigns the time-left fields, so they keep whatever
        /// the last use left.
        /// </summary>
        private Visibility _timeLeftVisibility;
        private string _timeLeftStr;
        private DateTime _timeLeft;

        /// <summary>
        /// Until Reset runs, these hold type defaults: Visible, a 0 to 0 range, value 0, not
        /// indeterminate.
        /// </summary>
        private Visibility _progressBarVisibility;
        private int _progressBarMax;
        private int _progressBarMin;
        private int _progressBarValue;
        private bool _progressBarIsIndeterminate;

        private Visibility _buttonStopCmdVisibility;
        private bool _buttonStopCmdEnabled;

        /// <summary>
        /// Raised by the stop command; stays true until Reset or a direct assignment clears it.
        /// </summary>
        private bool _stop;
        private ICommand _buttonStopCmd;

        /// <summary>
        /// Stop = false equals the field default, so only the first two assignments raise
        /// notifications.
        /// </summary>
        public WaitDialogParams()
        {
            ButtonStopCmdVisibility = Visibility.Collapsed;
            ButtonStopCmdEnabled = true;
            Stop = false;
        }


        #region Public_Members
        public static WaitDialogParams Instance
        {
            get
            {
                // Built on the first read; every later read returns the same object.
                if (_instance == null)
                {
                    _instance = new WaitDialogParams();
                }
                return _instance;
            }
        }
        public string Title
        {
            get { return _title; }
            // Every setter follows this pattern: assigning the current text again, e.g. "Done"
            // twice, notifies only once.
            set { if (value != _title) { _title = value; OnPropertyChanged("Title"); } }
        }

        public string Message
        {
            get { return _message; }
            set { if (value != _message) { _message = value; OnPropertyChanged("Message"); } }
        }

        public string SubMessage
        {
            get { return _subMessage; }
            set { if (value != _subMessage) { _subMessage = value; OnPropertyChanged("SubMessage"); } }
        }

        public Visibility TimeLeftVisibility
        {
            get { return _timeLeftVisibility; }
            set { if (value != _timeLeftVisibility) { _timeLeftVisibility = value; OnPropertyChanged("TimeLeftVisibility"); } }
        }

        public string TimeLeftStr
        {
            get { return _timeLeftStr; }
            set { if (value != _timeLeftStr) { _timeLeftStr = value; OnPropertyChanged("TimeLeftStr"); } }
        }

        public DateTime TimeLeft
        {
            get { return _timeLeft; }
            set { if (value != _timeLeft) { _timeLeft = value; OnPropertyChanged("TimeLeft"); } }
        }

        public Visibility ProgressBarVisibility
        {
            get { return _progressBarVisibility; }
            set { if (value != _progressBarVisibility) { _progressBarVisibility = value; OnPropertyChanged("ProgressBarVisibility"); } }
        }

        public int ProgressBarMax
        {
            get { return _progressBarMax; }
            set { if (value != _progressBarMax) { _progressBarMax = value; OnPropertyChanged("ProgressBarMax"); } }
        }

        public int ProgressBarMin
        {
            get { return _progressBarMin; }
            set { if (value != _progressBarMin) { _progressBarMin = value; OnPropertyChanged("ProgressBarMin"); } }
        }

        public int ProgressBarValue
        {
            get { return _progressBarValue; }
            set { if (value != _progressBarValue) { _progressBarValue = value; OnPropertyChanged("ProgressBarValue"); } }
        }

        public bool ProgressBarIsIndeterminate
        {
            get { return _progressBarIsIndeterminate; }
            set { if (value != _progressBarIsIndeterminate) { _progressBarIsIndeterminate = value; OnPropertyChanged("ProgressBarIsIndeterminate"); } }
        }

        public Visibility ButtonStopCmdVisibility
        {
            get { return _buttonStopCmdVisibility; }
            set { if (value != _buttonStopCmdVisibility) { _buttonStopCmdVisibility = value; OnPropertyChanged("ButtonStopCmdVisibility"); } }
        }

        public bool ButtonStopCmdEnabled
        {
            get { return _buttonStopCmdEnabled; }
            set { if (value != _buttonStopCmdEnabled) { _buttonStopCmdEnabled = value; OnPropertyChanged("ButtonStopCmdEnabled"); } }
        }

        public bool Stop
        {
            get { return _stop; }
            set { if (value != _stop) { _stop = value; OnPropertyChanged("Stop"); } }
        }

        public ICommand ButtonStopCmd
        {
            get
            {
                // Created once and cached, so every binding shares one command; the invoker's
                // parameter is ignored.
                if (_buttonStopCmd == null)
                {
                    _buttonStopCmd = new RelayCommand(param => StopWork());
                }
                return _buttonStopCmd;
            }
        }

        #endregion

        #region Private_Methods

        /// <summary>
        /// With the button already disabled, a second call changes nothing and raises no
        /// notifications.
        /// </summary>
        private void StopWork()
        {
            Stop = true;
            ButtonStopCmdEnabled = false;
        }

        public void Reset()
        {
            Title = "";
            Message = "";
            SubMessage = "";

            // Leaves the bar indeterminate over 0 to 100 at value 0.
            ProgressBarIsIndeterminate = true;
            ProgressBarVisibility = Visibility.Visible;
            ProgressBarMin = 0;
            ProgressBarMax = 100;
            ProgressBarValue = 0;

            ButtonStopCmdVisibility = Visibility.Collapsed;
            ButtonStopCmdEnabled = true;

            // Besides the constructor, only this method sets Stop back to false.
            Stop = false;
        }
     
        #endregion

    }
}
