/*
 * Drives a WPF view that switches the connected device between its RealTime and Test420mA modes
 * and, while in test mode, reads and writes a simulated flow level. Each button runs a
 * RelayCommand that disables the buttons that must wait, builds a new device command over the
 * shared connection and sends it. The matching Completed handler checks the outcome, shows a
 * localized message box and re-enables buttons, so the enabled flags work as a small state
 * machine. The requested mode is held in NewStatus between the set call and its completion, and
 * the confirmed mode is written to the shared CommonResources.TestStatus. The flow maximum, step
 * and display format are worked out once, in the constructor, from the UI's full-scale, unit,
 * time-base, diameter and digit settings.
 */
using CyvaLio.Utility;
using PelneTia;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using UniversalConnect;
using UniversalConnect.Memory;
using UniversalConnect.StdCommands;

namespace CyvaLio
{
    /// <summary>
    /// Instance creates one shared object on first access. The constructor is public, though, so
    /// any object built separately keeps its own button and value state.
    /// </summary>
    public class FlowSimViewModel : ObservableObject
    {
        private static FlowSimViewModel _instance;
        /// <summary>
        /// Each command object is created the first time its property is read and reused after
        /// that, so bindings always get the same ICommand.
        /// </summary>
        private ICommand _getTest420mAStatus_Cmd;
        private ICommand _getFlowValue_Cmd;
        private ICommand _setFlow_Cmd;
        /// <summary>
        /// These three flags gate the mode, read-flow and write-flow buttons. Each request clears
        /// the flags whose buttons must not be pressed while it is in flight, and its completion
        /// handler sets them again.
        /// </summary>
        private bool _getTest420mAStatusEnabled;
        private bool _getFlowButtonEnabled;
        private bool _setFlowButtonEnabled;
        private double _flowValue;
        private string _flowValueTxt;
        private double _flowValueMax;
        private double _ticValue;
        private string _nDigits;
        private string _enableBtnContent;
        /// <summary>
        /// These are written as side effects of FlowRate_Converter. A unit or time-base code that
        /// matches no case keeps the previous value, which is 0 on first use, and that makes the
        /// full-scale factor 0.
        /// </summary>
        public double kUT;
        public double kTB;
        public double FullScaleFactor;
        public const double PGRECO = Math.PI;

        /// <summary>
        /// Holds the mode the user asked for. It is stored before SetTest420mAStatus sends, so that
        /// SetTest420mAStatus_Completed can commit it to CommResources.TestStatus and choose the
        /// button caption once the device confirms.
        /// </summary>
        private GetTestMode420mAStatus.test_mode NewStatus;

        /// <summary>
        /// These strings are resolved once, when the object is built, using the culture current at
        /// that moment. The completion handlers instead look up their own strings on every call.
        /// </summary>
        private string Title = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("flowSimulationTitle", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture).ToString();
        private string DisableMsg = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("disableMsg", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture).ToString();
        private string EnableMsg = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("enableMsg", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture).ToString();
        private string UpdateValueFail = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("updateValueFail", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture).ToString();

        public FlowSimViewModel()
        {
            // _flowValue already starts at 0, so this assignment raises no notification, and
            // FlowValueTxt stays null until the flow value first changes.
            FlowValue = 0;

            // The UI full-scale, unit, time-base and diameter values are read only here, so later
            // changes to them do not alter FlowValueMax.
            FlowValueMax = FlowRate_Converter(UserInterface.FlowrateFullscale.Value);

            // Tic value modification due to the number of digits
            switch (UserInterface.FlowrateNdigit.Value)
            {
                // A digit count n gives a step of 10^-n and the fixed-point format Fn; for
                // example, 2 gives a step of 0.01 and shows 12.3456 as "12.35". A count outside 0
                // to 4 leaves TicValue at 0 and NDigits null, and double.ToString(null) then uses
                // the general format.
                case 0:
                    TicValue = 1;
                    NDigits = "F0";
                    break;
                case 1:
                    TicValue = 0.1;
                    NDigits = "F1";
                    break;
                case 2:
                    TicValue = 0.01;
                    NDigits = "F2";
                    break;
                case 3:
                    TicValue = 0.001;
                    NDigits = "F3";
                    break;
                case 4:
                    TicValue = 0.0001;
                    NDigits = "F4";
                    break;
            }
            // Only the mode button starts enabled. Reading and writing flow are unlocked by a
            // successful switch to test mode, or by declining to leave test mode.
            GetTest420mAStatusEnabled = true;
            GetFlowButtonEnabled = false;
            SetFlowButtonEnabled = false;
            EnableBtnContent = "Enable";
        }

        public static FlowSimViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new FlowSimViewModel();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Converts a full-scale setting into a flow maximum: value / 10 times FullScaleFactor.
        /// That factor is 1 for unit code 1; otherwise it is π/4·D² times 10, times the unit factor
        /// kUT, times the time-base factor kTB.
        /// </summary>
        private double FlowRate_Converter(double value)
        {
            // Unit codes other than 2 to 7 leave kUT unchanged. Code 1 does not need kUT because
            // it takes the fixed factor below.
            switch (UserInterface.FlowrateTechUnit.Value)
            {
                case 2:
                    kUT = 0.001;
                    break;
                case 3:
                    kUT = 1;
                    break;
                case 4:
                    kUT = 0.000001;
                    break;
                case 5:
                    kUT = 0.0353147;
                    break;
                case 6:
                    kUT = 0.264172;
                    break;
                case 7:
                    kUT = 0.0062898107;
                    break;
            }

            // Time-base codes other than 1 to 4 leave kTB unchanged.
            switch (UserInterface.FlowrateTimeBase.Value)
            {
                case 1:
                    kTB = 0.0001;
                    break;
                case 2:
                    kTB = 0.006;
                    break;
                case 3:
                    kTB = 0.36;
                    break;
                case 4:
                    kTB = 8.64;
                    break;
            }

            // Full scale vel value
            if (UserInterface.FlowrateTechUnit.Value == 1)
            {
                FullScaleFactor = 1.0;
            }
            else
            {
                // Example: unit code 3 (kUT 1), time base 3 (kTB 0.36) and diameter 10 give
                // 0.785398 × 10 × 100 × 1 × 0.36 ≈ 282.74.
                FullScaleFactor = (PGRECO / 4) * 10 * UserInterface.SensorDiameter.Value * UserInterface.SensorDiameter.Value * kUT * kTB;
            }

            // With that factor, a full-scale value of 10 returns 1 × 282.74 = 282.74. With unit
            // code 1, the same value returns 1.
            return (value / 10) * FullScaleFactor;
        }

        public ICommand GetTest420mAStatus_Cmd
        {
            get
            {
                if (_getTest420mAStatus_Cmd == null)
                {
                    _getTest420mAStatus_Cmd = new RelayCommand(param => GetTest420mAStatus());
                }
                return _getTest420mAStatus_Cmd;
            }
        }
        /// <summary>
        /// Starts the mode toggle by first reading the device's current mode. All three buttons
        /// stay disabled until GetTest420mAStatusCompleted decides which ones to re-enable.
        /// </summary>
        private void GetTest420mAStatus()
        {
            GetTest420mAStatusEnabled = false;
            GetFlowButtonEnabled = false;
            SetFlowButtonEnabled = false;

            // A new command object is built for each request, so each Completed subscription
            // belongs to one send and handlers do not pile up.
            GetTestMode420mAStatus cmd = new GetTestMode420mAStatus(Connection.portHandler, DeviceParameters.RunningKey);

            cmd.Completed += GetTest420mAStatusCompleted;
            cmd.send();
        }

        /// <summary>
        /// A successful read records the mode in the shared CommResources and asks whether to
        /// switch to the other mode. A Yes chains into SetTest420mAStatus and leaves the buttons
        /// disabled for that request; a No restores the buttons that fit the current mode.
        /// </summary>
        private void GetTest420mAStatusCompleted(object sender, CommandCompletedEventArgs e)
        {
            GetTestMode420mAStatus cmd = sender as GetTestMode420mAStatus;

            if (sender == null) return;

            if (e.Error == null && e.Result.Outcome == CommandResultOutcomes.CommandSuccess)
            {
                // The mode just read is recorded even if the user then declines to change it.
                CommResources.TestStatus = cmd.Status;
                if (CommResources.TestStatus == GetTestMode420mAStatus.test_mode.Test420mA)
                {   // Test mode active
                    MessageBoxResult result = MessageBox.Show(DisableMsg, Title, MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (result == MessageBoxResult.Yes)
                    {
                        NewStatus = GetTestMode420mAStatus.test_mode.RealTime;
                        SetTest420mAStatus(NewStatus);

                    }
                    else
                    {
                        // Staying in test mode keeps flow reading available. Writing stays
                        // disabled until a read succeeds.
                        GetFlowButtonEnabled = true;
                        GetTest420mAStatusEnabled = true;
                    }
                }
                else
                {   // RealTime mode

                    MessageBoxResult result = MessageBox.Show(EnableMsg, Title, MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        NewStatus = GetTestMode420mAStatus.test_mode.Test420mA;
                        SetTest420mAStatus(NewStatus);
                    }
                    else
                    {
                        // In real-time mode flow cannot be read or written, so only the mode
                        // button comes back.
                        GetFlowButtonEnabled = false;
                        GetTest420mAStatusEnabled = true;
                    }
                }
            }
            else
            {
                // A failed read restores only the mode button and leaves both flow buttons
                // disabled.
                MessageBox.Show(UpdateValueFail, Title);
                GetTest420mAStatusEnabled = true;
                GetFlowButtonEnabled = false;
            }
        }

        /// <summary>
        /// Maps the status enum onto the write command's own enum: RealTime stays RealTime, and
        /// every other value becomes Test420mA.
        /// </summary>
        private void SetTest420mAStatus(GetTestMode420mAStatus.test_mode Status)
        {
            TestMode420mA cmd = new TestMode420mA(Connection.portHandler,
                DeviceParameters.RunningKey);
            if (Status == GetTestMode420mAStatus.test_mode.RealTime)
                cmd.Mode = TestMode420mA.test_mode.RealTime;
            else
                cmd.Mode = TestMode420mA.test_mode.Test420mA;

            cmd.Completed += SetTest420mAStatus_Completed;
            cmd.send();
        }

        /// <summary>
        /// On success, commits NewStatus as the shared mode and sets the caption and read-flow
        /// button to match it. On failure, the shared mode and the buttons keep the state left by
        /// the status read, with both flow buttons disabled. The mode button is re-enabled on
        /// either path.
        /// </summary>
        private void SetTest420mAStatus_Completed(object sender, CommandCompletedEventArgs e)
        {
            if (sender == null) return;

            // Looked up on each completion, so these strings follow the culture current at that
            // time.
            string msgTitle = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("updateValueMsg", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture).ToString();
            string msgOk = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("updateValueOk", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture).ToString();
            string msgNotOk = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("updateValueFail", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture).ToString();

            if (e.Error == null && e.Result.Outcome == CommandResultOutcomes.CommandSuccess)
            {
                MessageBox.Show(msgOk, msgTitle);
                CommResources.TestStatus = NewStatus;
                if (NewStatus == GetTestMode420mAStatus.test_mode.Test420mA)
                {
                    // These caption strings are literals and are not taken from the localization
                    // dictionary.
                    EnableBtnContent = "Disable";
                    GetFlowButtonEnabled = true;
                }
                else
                {
                    EnableBtnContent = "Enable";
                    GetFlowButtonEnabled = false;
                }
            }
            else
            {
                MessageBox.Show(msgNotOk, msgTitle);
            }

            GetTest420mAStatusEnabled = true;
        }

        public ICommand GetFlowValue_Cmd
        {
            get
            {
                if (_getFlowValue_Cmd == null)
                {
                    _getFlowValue_Cmd = new RelayCommand(param => GetFlowValue());
                }
                return _getFlowValue_Cmd;
            }
        }

        /// <summary>
        /// Reads the current simulated flow level from the device. Writing is disabled until the
        /// read completes successfully.
        /// </summary>
        private void GetFlowValue()
        {
            {
                SetFlowButtonEnabled = false;

                Get420mATestFlowLev cmd = new Get420mATestFlowLev(Connection.portHandler,
                    DeviceParameters.RunningKey);

                cmd.Completed += GetFlowLevelCompleted;
                cmd.send();
            }
        }

        /// <summary>
        /// A successful read enables writing and loads the device's level into FlowValue, which
        /// also refreshes FlowValueTxt. Success shows no message; failure shows one and leaves
        /// writing disabled.
        /// </summary>
        void GetFlowLevelCompleted(object sender, CommandCompletedEventArgs e)
        {
            Get420mATestFlowLev cmd = sender as Get420mATestFlowLev;

            if (sender == null) return;

            string msgTitle = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("readValueMsg", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture).ToString();
            string msgOk = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("updateValueOk", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture).ToString();
            string msgNotOk = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("updateValueFail", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture).ToString();

            if (e.Error == null && e.Result.Outcome == CommandResultOutcomes.CommandSuccess)
            {
                SetFlowButtonEnabled = true;
                FlowValue = cmd.FlowLevel;
            }
            else
            {
                MessageBox.Show(msgNotOk, msgTitle);
            }
        }

        public ICommand SetFlow_Cmd
        {
            get
            {
                if (_setFlow_Cmd == null)
                {
                    _setFlow_Cmd = new RelayCommand(param => SetFlow());
                }
                return _setFlow_Cmd;
            }
        }

        /// <summary>
        /// Writes FlowValue to the device as the simulated level. Both flow buttons stay disabled
        /// until SetFlowCompleted runs.
        /// </summary>
        private void SetFlow()
        {
            {
                SetFlowButtonEnabled = false;
                GetFlowButtonEnabled = false;

                Set420mATestFlowLev cmd = new Set420mATestFlowLev(Connection.portHandler,
                    DeviceParameters.RunningKey);
                // The value is narrowed to float for the command, so digits beyond float precision
                // are dropped; for example, 0.1 is sent as about 0.100000001.
                cmd.FlowLevel = (float)FlowValue;
                cmd.Completed += SetFlowCompleted;
                cmd.send();
            }
        }

        /// <summary>
        /// On success, reloads FlowValue from the command so the display follows the value the
        /// command holds. Unlike the read path, both flow buttons come back on either outcome.
        /// </summary>
        void SetFlowCompleted(object sender, CommandCompletedEventArgs e)
        {
            Set420mATestFlowLev cmd = sender as Set420mATestFlowLev;

            if (sender == null) return;

            string msgTitle = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("updateValueMsg", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture).ToString();
            string msgOk = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("updateValueOk", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture).ToString();
            string msgNotOk = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("updateValueFail", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture).ToString();

            if (e.Error == null && e.Result.Outcome == CommandResultOutcomes.CommandSuccess)
            {
                MessageBox.Show(msgOk, msgTitle);
                FlowValue = cmd.FlowLevel;
            }
            else
            {
                MessageBox.Show(msgNotOk, msgTitle);
            }

            SetFlowButtonEnabled = true;
            GetFlowButtonEnabled = true;
        }

        #region Enabled
        /// <summary>
        /// Each setter in these regions stores the value and raises PropertyChanged only when it
        /// differs from the current one, so assigning the same value again does not notify
        /// bindings.
        /// </summary>
        public bool GetTest420mAStatusEnabled
        {
            get { return _getTest420mAStatusEnabled; }
            set
            {
                if (value != _getTest420mAStatusEnabled)
                {
                    _getTest420mAStatusEnabled = value;
                    OnPropertyChanged("GetTest420mAStatusEnabled");
                }
            }
        }

        public bool GetFlowButtonEnabled
        {
            get { return _getFlowButtonEnabled; }
            set
            {
                if (value != _getFlowButtonEnabled)
                {
                    _getFlowButtonEnabled = value;
                    OnPropertyChanged("GetFlowButtonEnabled");
                }
            }
        }

        public bool SetFlowButtonEnabled
        {
            get { return _setFlowButtonEnabled; }
            set
            {
                if (value != _setFlowButtonEnabled)
                {
                    _setFlowButtonEnabled = value;
                    OnPropertyChanged("SetFlowButtonEnabled");
                }
            }
        }
        #endregion

        #region Value
        public double FlowValue
        {
            get { return _flowValue; }
            set
            {
                if (value != _flowValue)
                {
                    _flowValue = value;
                    // FlowValueTxt is formatted with NDigits before FlowValue raises its own
                    // notification, so FlowValueTxt listeners are told first. With NDigits "F1",
                    // 3.456 becomes "3.5".
                    FlowValueTxt = FlowValue.ToString(NDigits);
                    OnPropertyChanged("FlowValue");
                }
            }
        }

        public string FlowValueTxt
        {
            get { return _flowValueTxt; }
            set
            {
                if (value != _flowValueTxt)
                {
                    _flowValueTxt = value;
                    OnPropertyChanged("FlowValueTxt");
                }
            }
        }

        public double FlowValueMax
        {
            get { return _flowValueMax; }
            set
            {
                if (value != _flowValueMax)
                {
                    _flowValueMax = value;
                    OnPropertyChanged("FlowValueMax");
                }
            }
        }

        public double TicValue
        {
            get { return _ticValue; }
            set
            {
                if (value != _ticValue)
                {
                    _ticValue = value;
                    OnPropertyChanged("TicValue");
                }
            }
        }

        public string NDigits 
        { 
            get { return _nDigits; }
            set
            {
                if (value != _nDigits)
                {
                    _nDigits = value;
                    OnPropertyChanged("NDigits");
                }
            }
        }

        public string EnableBtnContent
        {
            get { return _enableBtnContent; }
            set
            {
                if (value != _enableBtnContent)
                {
                    _enableBtnContent = value;
                    OnPropertyChanged("EnableBtnContent");
                }
            }
        }
        #endregion

        #region PelneTia public properties
        /// <summary>
        /// Each property here returns the shared singleton on every access, so bindings and this
        /// view model reach the same objects. DeviceParameters supplies the RunningKey and
        /// Connection supplies the portHandler that every command is built with.
        /// </summary>
        public Parameters DeviceParameters
        {
            get { return Parameters.Instance; }
        }

        /// <summary>
        /// Configures skins and colors depending on the operation settings and types
        /// of operations taking place.
        /// </summary>
        public SkinData ActiveSkin
        {
            get { return SkinData.Instance; }
        }

        /// <summary>
        /// Common resources saves/shares variables, controls and commands.
        /// </summary>
        public CommonResources CommResources
        {
            get { return CommonResources.Instance; }
        }

        /// <summary>
        /// Singleton Parameter that manages and contains current connection settings.
        /// the communication through one serial port and the related commands to send
        /// the transmitter and retrieve result.
        /// </summary>
        public ConnectionManager Connection
        {
            get { return ConnectionManager.Instance; }
        }

        /// <summary>
        /// Container Class for User Interface Parameters. 
        /// </summary>
        public UIElements UserInterface
        {
            get { return UIElements.Instance; }
        }

        /// <summary>
        /// Instance of a configuration object of the settings from and to the transmitter.
        /// </summary>
        public WritableParameters WrParameters
        {
            get { return WritableParameters.Instance; }
        }

        public OperationDialogParams OperationDialogParams
        {
            get { return OperationDialogParams.Instance; }
        }

        public CommandDialogParams CommandDialogParams
        {
            get { return CommandDialogParams.Instance; }
        }
        #endregion
    }
}
