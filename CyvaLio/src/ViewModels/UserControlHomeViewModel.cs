/*
 * Backs the home screen of a WPF tool that reads a flow-measuring device over a serial or
 * Bluetooth link and Modbus. It subscribes to PropertyChanged on shared singletons for measures,
 * UI state and the connection, and turns raw values into display strings whose digit counts come
 * from device settings. It also checks pulse-output settings against the full-scale flow. Commands
 * open helper windows, reset counters or target errors through shared dialog-parameter objects,
 * and run a Bluetooth scan as a polling state machine. They also write register groups to the
 * device by chaining Modbus sends through completion events. Every write stops the connection's
 * working timer first and restarts it once a success or failure result arrives.
 */
using CyvaLio.Connection;
using CyvaLio.Modbus;
using CyvaLio.Modbus.Map;
using CyvaLio.Properties;
using CyvaLio.Tools;
using CyvaLio.Utility;
using PelneTia;
using MaterialDesignThemes.Wpf;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using UniversalConnect;
using UniversalConnect.Memory;
using UniversalConnect.Modbus;
using static UniversalConnect.Modbus.Protocol;
using UniversalConnect.StdCommands;
using static CyvaLio.Utility.CommandDialogParams;
using static CyvaLio.Utility.OperationDialog;
using static CyvaLio.Utility.OperationDialogParams;

namespace CyvaLio.ViewModels
{
    /// <summary>
    /// View model for the home view. Change notifications go through OnPropertyChanged with literal
    /// property names, so renaming a property means renaming its string as well, or the bindings
    /// stop updating.
    /// </summary>
    internal class UserControlHomeViewModel : ObservableObject
    {

        /// <summary>
        /// Selects which of four accumulators the single counter display shows. The AccViewUnit
        /// setter casts the value to a byte for the device, so member order sets the numbers sent:
        /// TotPositive 0, TotNegative 1, ParPositive 2, ParNegative 3.
        /// </summary>
        public enum AccView
        {


            TotPositive,
            TotNegative,
            ParPositive,
            ParNegative
        }
        private IList<string> SerialPortsList = new List<string>();
        /// <summary>
        /// Reused on every decode step of the scan: it is cleared, filled by
        /// Connection.AddNewDevices, and then copied item by item into
        /// CommResources.BluetoothDevices.
        /// </summary>
        private List<BluetoothDevice> ScanList = new List<BluetoothDevice>();
        private ICommand _searchDevicesCmd;
        private Visibility _bluetoothDevicesSearchVisibility;
        private Visibility _bluetoothDevicesSearchVisibilityNeg;
        private Visibility _scanBarVisibility;
        private bool _scanBarIsIndeterminate;
        private bool _searchDevicesEnabled;
        /// <summary>
        /// Current step of the ScanDevices loop. SearchDevices sets it to StartScan just before the
        /// loop is started.
        /// </summary>
        private SerachStates SearchState;
        /// <summary>
        /// Result of the last Bluetooth poll. ScanDevices maps End, Timeout and Error onto
        /// SearchState; any other value keeps the loop polling.
        /// </summary>
        private commPortHandler.BTSearchStates ScanState;
        /// <summary>
        /// Loop condition for ScanDevices. Pressing the search command again while it is true
        /// clears it, and the loop then exits at its next check.
        /// </summary>
        private bool ScanRunning;

        private Dictionary<string, CommonResources.ConnType> CommModeList;
        private Dictionary<string, BluetoothDevice> DevicesPairedList;
        /// <summary>
        /// Both dongle error strings are looked up once, when the instance is built, in the culture
        /// active at that moment.
        /// </summary>
        private string dongleErrorTitleMsg = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("dongleErrorTitleTxt", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture).ToString();
        private string dongleErrorTrShMsg = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("dongleErrorTrShTxt", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture).ToString();

        private ICommand _openCalculatorCmd;
        /// <summary>
        /// Kept so the command can tell whether a calculator window is already open.
        /// </summary>
        private Window CalculatorWindow;

        private ICommand _openChangeDeviceModelCmd;
        private Window ChangeDeviceModelWindow;

        /// <summary>
        /// Polls every two seconds while no connection is open. It is created and started by
        /// StartAutodetectCOM.
        /// </summary>
        private DispatcherTimer AutodetectCOM;

        private AccView _accViewUnit;
        private ICommand _resetCountersCmd;
        private bool _resetButtonEnabled;
        private string _accViewInfo;

        public int TotalizerMaxDigit = 8;
        public int FlowMaxDigit = 5;

        /// <summary>
        /// Wires the measure, connection and UI singletons to this instance, builds the accumulator
        /// choices, enables every save button, starts the autodetect timer and sets the Bluetooth
        /// panel for the connection mode active at startup.
        /// </summary>
        public UserControlHomeViewModel()
        {
            // Each measure object raises its own PropertyChanged, so each one gets a dedicated
            // handler that rebuilds only its own display string.
            DeviceMeasures.TotalPositiveM3.PropertyChanged += TotalPositiveM3_PropertyChanged;
            DeviceMeasures.FlowRateMS.PropertyChanged += FlowRateMS_PropertyChanged;
            DeviceMeasures.FlowRateTU.PropertyChanged += FlowRateTU_PropertyChanged;
            DeviceMeasures.FlowRatePERC.PropertyChanged += FlowRatePERC_PropertyChanged;
            DeviceMeasures.PressureProbe.PropertyChanged += PressureProbe_PropertyChanged;
            DeviceMeasures.TemperatureT1.PropertyChanged += TemperatureT1_PropertyChanged;
            DeviceMeasures.TemperatureT2.PropertyChanged += TemperatureT2_PropertyChanged;
            Connection.PropertyChanged += Connection_PropertyChanged;
            UserInterface.PropertyChanged += UserInterface_PropertyChanged;

            // Keys are the display text and values the enum. A CollectionView over a Dictionary
            // enumerates KeyValuePair items, so the view can show Key and select Value.
            Dictionary<string, AccView> Details = new Dictionary<string, AccView>();

            Details.Add("Total Positive", AccView.TotPositive);
            Details.Add("Total Negative", AccView.TotNegative);
            Details.Add("Partial Positive", AccView.ParPositive);
            Details.Add("Partial Negative", AccView.ParNegative);

            AccViewUnits = new CollectionView(Details);


            // The four save buttons start enabled. Each save disables its own button until its
            // write chain reaches success or failure.
            PulseEnabled = true;
            SensorEnabled = true;
            TechUnitEnabled = true;
            CutOffEnabled = true;
            SearchDevicesEnabled = true;
            BluetoothDevicesSearchVisibility = Visibility.Collapsed;
            BluetoothDevicesSearchVisibilityNeg = Visibility.Visible;
            // No pulse warning is shown until CheckPulses runs for the first time.
            UserInterface.PulseErrorBadge = null;
            UserInterface.OpenCalculatorVisibility = Visibility.Collapsed;
            CommResources.NewsText = "";
            // Starts the two-second readiness polling before any connection exists.
            StartAutodetectCOM();
            // Applies the rule from the ConnectionModeIcon branch of Connection_PropertyChanged
            // once, for the mode active at construction. The search panel and its negated
            // counterpart are always set to opposite visibility.
            if (Connection.ConnectionModeIcon == PackIconKind.BluetoothConnect)
            {
                BluetoothDevicesSearchVisibility = Visibility.Visible;
                BluetoothDevicesSearchVisibilityNeg = Visibility.Collapsed;
            }
            else
            {
                BluetoothDevicesSearchVisibility = Visibility.Collapsed;
                BluetoothDevicesSearchVisibilityNeg = Visibility.Visible;
            }
        }

        public ICommand SearchDevicesCmd
        {
            get
            {
                // The command is created on first access and then reused, so every binding gets
                // the same instance.
                if (_searchDevicesCmd == null)
                {
                    _searchDevicesCmd = new RelayCommand(param => SearchDevices());
                }
                return _searchDevicesCmd;
            }
        }
        /// <summary>
        /// Toggles a Bluetooth scan. If a scan is running, it stops it. Otherwise it gets the
        /// dongle port open, closes any device session, puts the dongle into programming and scan
        /// mode, and then starts the ScanDevices loop without awaiting it.
        /// </summary>
        private async void SearchDevices()
        {
            // Stop path: clearing ScanRunning ends the ScanDevices loop after its current await,
            // and the button is disabled in the meantime.
            if (ScanRunning)
            {
                ScanRunning = false;
                SearchDevicesEnabled = false;
            }
            else
            {
                // Dongle port recovery: one open attempt, then CloseCom and a single retry. Two
                // failures show the localized error, restart the Bluetooth connection and end the
                // method.
                Connection.CheckBluetoothPort();
                if (Connection.BluetoothRunning == false)
                {
                    if (Connection.OpenBluetoothCom() == false)
                    {
                        Connection.CloseCom();
                        if (Connection.OpenBluetoothCom() == false)
                        {

                            MessageBox.Show(dongleErrorTrShMsg, dongleErrorTitleMsg, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                            await Connection.CloseBluetoothConnection(ConnectionManager.DisconnectionMode.Restart);
                            return;
                        }
                    }
                }
                // Earlier results are cleared before the new scan, so the list only holds devices
                // found in this run.
                CommResources.BluetoothDevices.Clear();
                // Any device session that is not Closed is stopped and closed before the dongle is
                // reprogrammed for scanning.
                if (Connection.Status != ConnectionManager.ConnectionStatus.Closed)
                {
                    Connection.Stop();
                    Connection.Close();
                }
                // The scan needs two dongle steps in order: programming mode first, then the scan
                // command with BTScanDuration passed as text. A failure of either step shows the
                // dongle error and restarts the Bluetooth connection.
                if (await Connection.SetBluetoothProgrammingMode())
                {
                    if (await Connection.SetBluetoothScan(CommResources.BTScanDuration.ToString()))
                    {
                        // The UI switches to scanning before the loop starts: an indeterminate bar
                        // and a disabled button. Both state fields are reset, so the first
                        // iteration runs StartScan.
                        ScanBarIsIndeterminate = true;
                        ScanBarVisibility = Visibility.Visible;
                        SearchDevicesEnabled = false;
                        ScanRunning = true;
                        SearchState = SerachStates.StartScan;
                        ScanState = commPortHandler.BTSearchStates.Running;
                        // ScanDevices is async void and is not awaited, so SearchDevices returns
                        // while the loop keeps running on the UI context.
                        ScanDevices();
                    }
                    else
                    {
                        MessageBox.Show(dongleErrorTrShMsg, dongleErrorTitleMsg, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                        await Connection.CloseBluetoothConnection(ConnectionManager.DisconnectionMode.Restart);
                    }
                }
                else
                {
                    MessageBox.Show(dongleErrorTrShMsg, dongleErrorTitleMsg, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                    await Connection.CloseBluetoothConnection(ConnectionManager.DisconnectionMode.Restart);
                }

            }
        }
        /// <summary>
        /// Steps of the scan loop. End and Decode run on consecutive iterations, so the buffer is
        /// frozen before it is parsed.
        /// </summary>
        private enum SerachStates
        {
            StartScan = 0,
            Searching,
            Decode,
            Timeout,
            Error,
            End
        }


        /// <summary>
        /// Polling state machine that runs while ScanRunning is true. The normal path is StartScan,
        /// then Searching (repeated while polls report anything other than End, Timeout or Error),
        /// then End, then Decode, and Decode clears ScanRunning. Timeout and Error hide the bar,
        /// re-enable the button and stop. Characters from every poll accumulate in DevicesBuffer
        /// and are joined only at End.
        /// </summary>
        private async void ScanDevices()
        {
            List<char> DevicesBuffer = new List<char>();
            string DevicesString = "";
            while (ScanRunning)
            {
                switch (SearchState)
                {
                    case SerachStates.StartScan:

                        // A failed scan start goes straight to Error, which stops the loop on the
                        // next iteration.
                        if (await Connection.StartBluetoothScan())
                        {
                            SearchState = SerachStates.Searching;
                        }
                        else
                        {
                            ScanState = commPortHandler.BTSearchStates.Error;
                            SearchState = SerachStates.Error;
                        }
                        break;

                    case SerachStates.Searching:
                        // Each poll appends the characters it receives to DevicesBuffer. A
                        // returned state other than End, Timeout or Error leaves SearchState at
                        // Searching, so the next iteration polls again.
                        ScanState = await Connection.BluetoothSearchDevice(DevicesBuffer, 10);
                        if(ScanState == commPortHandler.BTSearchStates.End)
                        {
                            SearchState = SerachStates.End;
                        }
                        else if(ScanState == commPortHandler.BTSearchStates.Timeout)
                        {
                            SearchState = SerachStates.Timeout;
                        }
                        else if(ScanState == commPortHandler.BTSearchStates.Error)
                        {
                            SearchState = SerachStates.Error;
                        }
                        
                        break;

                    // Timeout and Error have the same effect: the bar hides, the button is
                    // re-enabled and the loop ends. Devices already in the buffer are not decoded.
                    case SerachStates.Timeout:
                        ScanBarVisibility = Visibility.Collapsed;
                        SearchDevicesEnabled = true;
                        ScanRunning = false;
                        break;

                    case SerachStates.Error:
                        ScanBarVisibility = Visibility.Collapsed;
                        SearchDevicesEnabled = true;
                        ScanRunning = false;
                        break;

                    // End does not stop the loop. It turns the collected characters into one
                    // string and hands over to Decode on the next iteration.
                    case SerachStates.End:
                        ScanBarVisibility = Visibility.Collapsed;
                        SearchDevicesEnabled = true;
                        char[] buf = DevicesBuffer.ToArray();
                        DevicesString = new string(buf);
                        SearchState = SerachStates.Decode;
                        break;

                    case SerachStates.Decode:
                        // Device entries are separated by CRLF. An empty buffer splits into a
                        // single empty entry, which is passed to AddNewDevices as it is.
                        string[] DevicesStrings = DevicesString.Split("\r\n");
                        ScanList.Clear();
                        Connection.AddNewDevices(ScanList, DevicesStrings, false);
                        // Found devices are copied into the shared collection, so the view bound
                        // to CommResources.BluetoothDevices sees them.
                        foreach(BluetoothDevice device in ScanList)
                        {
                            CommResources.BluetoothDevices.Add(device);
                        }
                        ScanRunning = false;
                        break;
                }
            }
        }



        /// <summary>
        /// Like the other bound properties here, the setter raises a notification only when the
        /// value actually changes, so repeated assignments do not refresh bindings.
        /// </summary>
        public Visibility BluetoothDevicesSearchVisibility
        {
            get
            {
                return _bluetoothDevicesSearchVisibility;
            }
            set
            {
                if (value != _bluetoothDevicesSearchVisibility)
                {
                    _bluetoothDevicesSearchVisibility = value;
                    OnPropertyChanged("BluetoothDevicesSearchVisibility");
                }
            }
        }
        /// <summary>
        /// This class always sets this value opposite to BluetoothDevicesSearchVisibility, so the
        /// view shows either the search panel or its alternative.
        /// </summary>
        public Visibility BluetoothDevicesSearchVisibilityNeg
        {
            get
            {
                return _bluetoothDevicesSearchVisibilityNeg;
            }
            set
            {
                if (value != _bluetoothDevicesSearchVisibilityNeg)
                {
                    _bluetoothDevicesSearchVisibilityNeg = value;
                    OnPropertyChanged("BluetoothDevicesSearchVisibilityNeg");
                }
            }
        }
        /// <summary>
        /// Visible while a scan runs. It is collapsed at End, Timeout or Error.
        /// </summary>
        public Visibility ScanBarVisibility
        {
            get
            {
                return _scanBarVisibility;
            }
            set
            {
                if (value != _scanBarVisibility)
                {
                    _scanBarVisibility = value;
                    OnPropertyChanged("ScanBarVisibility");
                }
            }
        }
        public bool ScanBarIsIndeterminate
        {
            get
            {
                return _scanBarIsIndeterminate;
            }
            set
            {
                if (value != _scanBarIsIndeterminate)
                {
                    _scanBarIsIndeterminate = value;
                    OnPropertyChanged("ScanBarIsIndeterminate");
                }
            }
        }
        /// <summary>
        /// Cleared while a scan runs or is being stopped, and set again when the loop reaches End,
        /// Timeout or Error.
        /// </summary>
        public bool SearchDevicesEnabled
        {
            get
            {
                return _searchDevicesEnabled;
            }
            set
            {
                if (value != _searchDevicesEnabled)
                {
                    _searchDevicesEnabled = value;
                    OnPropertyChanged("SearchDevicesEnabled");
                }
            }
        }

        /// <summary>
        /// The three pulse-setting handlers share one body: any change re-runs CheckPulses. They
        /// are attached in UserInterface_PropertyChanged.
        /// </summary>
        private void PulseOutputTechUnit_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CheckPulses(); 
        }
        private void PulseLength_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CheckPulses();
        }
        private void PulseOutputVolume_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CheckPulses();
        }
        // reperisce se MPE sblocco interfaccia  principale
        private void UserInterface_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only to MainUserInterfaceOn notifications. Pulse handlers are attached only
            // when the PulseCheckEnabled setting is on and UserInterfaceOn is true. The first
            // check then runs only if MainUserInterfaceOn is also true.
            if (e.PropertyName == "MainUserInterfaceOn")
            {
                if (Settings.Default.PulseCheckEnabled)
                {
                    if (UserInterface.UserInterfaceOn)
                    {
                        UserInterface.PulseOutputVolume.PropertyChanged += PulseOutputVolume_PropertyChanged;
                        UserInterface.PulseOutputTechUnit.PropertyChanged += PulseOutputTechUnit_PropertyChanged;
                        UserInterface.PulseLength.PropertyChanged += PulseLength_PropertyChanged;
                        if (UserInterface.MainUserInterfaceOn)
                        {
                            this.CheckPulses();
                        }
                    }

                }

                // In factory mode the reset button is enabled on every such notification,
                // whichever accumulator is selected.
                if (CommResources.FactoryMode)
                {
                    ResetButtonEnabled = true;
                }

            }

        }

        //colora a rosso il campo 
        private void CheckPulses()
        {
            // Checks the pulse output settings against full-scale flow and sets PulseErrorBadge.
            // Settings come from MC608_Device registers when RunningKey is Running, and from
            // UserInterface values otherwise. velMaxM is full-scale flow in litres per second and
            // pulseAvH the same in litres per hour. lungh is the pulse length divided by 1000, and
            // pulseVol the volume per pulse in litres.
            double kLitri = 0;
            double velMaxM = 0;
            double lungh = 0;
            double temp = 0;
            double pulseAvH = 0;
            double pulseVol = 0;
            double tempPuls = 0;

            // On the Running path, GetVelocity608 turns the full scale into a velocity before the
            // factor is applied. On the other path, the stored full scale divided by 10 is used as
            // the velocity.
            if (DeviceParameters.RunningKey == Parameters.RunningKeys.Running)
            {
                pulseVol = ConvertToL(MC608_Device.PulseOutputVolume.Value);

                // ConversionFactor with L and s gives litres per second per m/s of velocity. For a
                // 100 mm sensor that is about 7.854, so 1 m/s full scale gives velMaxM of 7.854
                // L/s.
                kLitri = ConversionFactor(ConverterCalculatorUtilities.FlowUnit.L, ConverterCalculatorUtilities.TempUnit.s, MC608_Device.SensorDiameter.Value, ConverterCalculatorUtilities.DiamUnit.mm);
                velMaxM = GetVelocity608(MC608_Device.FlowrateFullScale.Value) * kLitri;

                // With h instead of s, the same 100 mm sensor gives about 28274, the litres per
                // hour for 1 m/s.
                kLitri = ConversionFactor(ConverterCalculatorUtilities.FlowUnit.L, ConverterCalculatorUtilities.TempUnit.h, MC608_Device.SensorDiameter.Value, ConverterCalculatorUtilities.DiamUnit.mm);
                pulseAvH = GetVelocity608(MC608_Device.FlowrateFullScale.Value) * kLitri;

                // For example, a PulseLength of 50 becomes 0.05.
                lungh = Convert.ToSingle(MC608_Device.PulseLength.Value) / 1000f;
            }
            else
            {
                pulseVol = ConvertToL(UserInterface.PulseOutputVolume.Value);

                kLitri = ConversionFactor(ConverterCalculatorUtilities.FlowUnit.L, ConverterCalculatorUtilities.TempUnit.s, UserInterface.SensorDiameter.Value, ConverterCalculatorUtilities.DiamUnit.mm);
                velMaxM = Convert.ToSingle(UserInterface.FlowrateFullscale.Value / 10) * kLitri;

                kLitri = ConversionFactor(ConverterCalculatorUtilities.FlowUnit.L, ConverterCalculatorUtilities.TempUnit.h, UserInterface.SensorDiameter.Value, ConverterCalculatorUtilities.DiamUnit.mm);
                pulseAvH = Convert.ToSingle(UserInterface.FlowrateFullscale.Value / 10) * kLitri;

                lungh = Convert.ToSingle(UserInterface.PulseLength.Value) / 1000f;
            }

            // temp is the volume that flows at full scale during two pulse lengths. tempPuls is
            // half the time between pulses at full scale. Example: pulseVol 1 L, velMaxM 7.854 L/s
            // and lungh 0.05 give temp 0.785 L and tempPuls 0.0637, so neither overlap test fires.
            temp = velMaxM * (2.0 * lungh);
            tempPuls = pulseVol / (2.0 * velMaxM);
            // Badge and calculator button are cleared first, so a passing check removes an earlier
            // warning.
            UserInterface.PulseErrorBadge = null;
            UserInterface.OpenCalculatorVisibility = Visibility.Collapsed;

            // A pulse longer than half the pulse period at full scale is flagged as overlap. The
            // method then returns, so the battery check is skipped.
            if (lungh > tempPuls)
            {
                UserInterface.PulseErrorBadge = "Err 401-Pulse Overlap";
                UserInterface.OpenCalculatorVisibility = Visibility.Visible;
                return;
            }

            // Same overlap badge, tested in volume terms: one pulse's volume is below what flows
            // during two pulse lengths at full scale.
            if (pulseVol < temp)
            {
                UserInterface.PulseErrorBadge = "Err 401-Pulse Overlap";
                UserInterface.OpenCalculatorVisibility = Visibility.Visible;
                return;
            }
            // On battery power only, the full-scale rate in litres per hour, the volume per pulse
            // and the pulse length multiplied back by 1000 are checked. A false result sets the
            // consumption badge.
            if (CommResources.PowerMode == CommonResources.PowerModes.Battery)
            {
                if (Calculator.CheckPowerConsumption(pulseAvH, pulseVol, lungh * 1000) == false)
                {
                    UserInterface.PulseErrorBadge = "High Battery Consumption";
                    UserInterface.OpenCalculatorVisibility = Visibility.Visible;
                }
            }

        }





        // apre la calcolatrice
        public ICommand OpenCalculatorCmd
        {
            // Lazily created like the other commands in this class.
            get
            {
                if (_openCalculatorCmd == null)
                {
                    _openCalculatorCmd = new RelayCommand(param => OpenCalculator());
                }
                return _openCalculatorCmd;
            }
        }
        private void OpenCalculator()
        {
            // Creates the calculator window on first use, or again after it was closed, since a
            // closed window is no longer loaded. While one is still open, the command leaves it as
            // it is and opens nothing.
            if (CalculatorWindow == null)
            {
                CalculatorWindow = new ConverterCalculator();
                CalculatorWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                CalculatorWindow.Show();
            }
            else
            {
                if (CalculatorWindow.IsLoaded == false)
                {
                    CalculatorWindow = new ConverterCalculator();
                    CalculatorWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    CalculatorWindow.Show();
                }
            }
        }

        // apre la finestra di aggiornamento
        public ICommand OpenChangeDeviceModelCmd
        {
            // Lazily created command for the device model window.
            get
            {
                if (_openChangeDeviceModelCmd == null)
                {
                    _openChangeDeviceModelCmd = new RelayCommand(param => OpenChangeDeviceModel());
                }
                return _openChangeDeviceModelCmd;
            }
        }
        private void OpenChangeDeviceModel()
        {
            // Same open-once rule as OpenCalculator, using its own window field.
            if (ChangeDeviceModelWindow == null)
            {
                ChangeDeviceModelWindow = new ChangeDeviceModel();
                ChangeDeviceModelWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                ChangeDeviceModelWindow.Show();
            }
            else
            {
                if (ChangeDeviceModelWindow.IsLoaded == false)
                {
                    ChangeDeviceModelWindow = new ChangeDeviceModel();
                    ChangeDeviceModelWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    ChangeDeviceModelWindow.Show();
                }
            }
        }


        /// <summary>
        /// Converts a full-scale flow in the device's FlowUnit and FlowTimebase into mean velocity
        /// across the sensor bore. f1 turns the volume unit into cubic metres and f2 turns the
        /// timebase into per hour, giving m3/h. Dividing by the bore area in m2 and then by 3600
        /// gives m/s. Example: 10 L/s on 100 mm: 10 × 0.001 × 3600 = 36 m3/h, area 0.05² × 3.14 =
        /// 0.00785 m2, result ≈ 1.27 m/s.
        /// </summary>
        public double GetVelocity608(float ValorePortata)
        {
            // A unit or timebase value outside the cases below leaves its factor at 1.
            float f1 = 1;
            float f2 = 1;

            switch ((ConverterCalculatorUtilities.FlowUnit608)MC608_Device.FlowUnit.Value)
            {
                case ConverterCalculatorUtilities.FlowUnit608.mL:
                    f1 = 0.000001f;
                    break;
                case ConverterCalculatorUtilities.FlowUnit608.cL:
                    f1 = 0.00001f;
                    break;
                case ConverterCalculatorUtilities.FlowUnit608.dL:
                    f1 = 0.0001f;
                    break;
                case ConverterCalculatorUtilities.FlowUnit608.L:
                    f1 = 0.001f;
                    break;
                case ConverterCalculatorUtilities.FlowUnit608.hL:
                    f1 = 0.1f;
                    break;
                case ConverterCalculatorUtilities.FlowUnit608.m3:
                    f1 = 1f;
                    break;
                case ConverterCalculatorUtilities.FlowUnit608.ML:
                    f1 = 1000f;
                    break;
                case ConverterCalculatorUtilities.FlowUnit608.in3:
                    f1 = 0.0000163871f;
                    break;
                case ConverterCalculatorUtilities.FlowUnit608.ft3:
                    f1 = 0.283168f;
                    break;
                case ConverterCalculatorUtilities.FlowUnit608.gal:
                    f1 = 0.00378541f;
                    break;
                case ConverterCalculatorUtilities.FlowUnit608.bbl:
                    f1 = 0.159f;
                    break;
            }

            switch ((ConverterCalculatorUtilities.TempUnit)MC608_Device.FlowTimebase.Value)
            {
                case ConverterCalculatorUtilities.TempUnit.s:
                    f2 = 3600f;
                    break;
                case ConverterCalculatorUtilities.TempUnit.m:
                    f2 = 60f;
                    break;
                case ConverterCalculatorUtilities.TempUnit.h:
                    f2 = 1f;
                    break;
                case ConverterCalculatorUtilities.TempUnit.d:
                    f2 = 1f / 24;
                    break;
            }

            // After this line the value is in cubic metres per hour.
            ValorePortata *= f1 * f2;

            // The diameter divided by 2000 is the radius in metres when the diameter is in
            // millimetres; for example, 100 gives 0.05.
            double temp = Convert.ToDouble(MC608_Device.SensorDiameter.Value, CultureInfo.InvariantCulture) / 2000;
            double area = Math.Pow(temp, 2) * 3.14;
            return ValorePortata / area / Math.Pow(3600, 1);
        }

        /// <summary>
        /// Returns the factor that turns a velocity in m/s into the requested unit. For FlowUnit m
        /// it is a time factor only, for example 3600 for h. For volume units it is π × 2.5 × D² ×
        /// kLiters × kDevice with D in mm. Here 2.5 × 0.0001 equals 10^-6 / 4 × 1000, which folds
        /// the circle area, the mm² to m² step and litres per m3 together. kDevice then scales
        /// seconds to minutes, hours or days.
        /// </summary>
        private double ConversionFactor(ConverterCalculatorUtilities.FlowUnit _flowUnit, ConverterCalculatorUtilities.TempUnit _tempUnit, double _diameterValue, ConverterCalculatorUtilities.DiamUnit _diamUnit)
        {
            double kLiters = 0;
            double kDevice = 0;//lmh
            double kCalculator = 0;

            // kLiters is the chosen unit per litre, for example 0.264172 gallons per litre.
            switch (_flowUnit)//Volume per second
            {
                case ConverterCalculatorUtilities.FlowUnit.m: kLiters = 1; break;
                case ConverterCalculatorUtilities.FlowUnit.m3: kLiters = 0.001; break;
                case ConverterCalculatorUtilities.FlowUnit.L: kLiters = 1; break;
                case ConverterCalculatorUtilities.FlowUnit.ML: kLiters = 0.000001; break;
                case ConverterCalculatorUtilities.FlowUnit.ft3: kLiters = 0.0353147; break;
                case ConverterCalculatorUtilities.FlowUnit.gal: kLiters = 0.264172; break;
                case ConverterCalculatorUtilities.FlowUnit.BBL: kLiters = 0.0062898107; break;
            }

            // Each kDevice value is 0.0001 times the seconds in the unit: 60, 3600, 86400.
            switch (_tempUnit)//per second
            {
                case ConverterCalculatorUtilities.TempUnit.s: kDevice = 0.0001; break;
                case ConverterCalculatorUtilities.TempUnit.m: kDevice = 0.006; break;
                case ConverterCalculatorUtilities.TempUnit.h: kDevice = 0.36; break;
                case ConverterCalculatorUtilities.TempUnit.d: kDevice = 8.64; break;
            }

            // kLiters is not used on this branch. A velocity unit needs only the time factor.
            if (_flowUnit == ConverterCalculatorUtilities.FlowUnit.m)//velocity 
            {
                switch (_tempUnit)//per second
                {
                    case ConverterCalculatorUtilities.TempUnit.s: kCalculator = 1; break;
                    case ConverterCalculatorUtilities.TempUnit.m: kCalculator = 60; break;
                    case ConverterCalculatorUtilities.TempUnit.h: kCalculator = 3600; break;
                    case ConverterCalculatorUtilities.TempUnit.d: kCalculator = 86400; break;
                }
            }
            else//volume
            {
                double diameterValue = 0;
                switch (_diamUnit)
                {
                    case ConverterCalculatorUtilities.DiamUnit.mm: diameterValue = _diameterValue; break;
                    // Inch diameters are converted to millimetres before use, so the formula below
                    // always works in mm.
                    case ConverterCalculatorUtilities.DiamUnit.inches: diameterValue = _diameterValue * 25.399999618530273; break;
                }
                kCalculator = Math.PI * 2.5 * diameterValue * diameterValue * kLiters * kDevice;
            }
            return kCalculator;
        }




        /// <summary>
        /// Scales a pulse volume to litres using the pulse unit of whichever source is active. For
        /// example, 5 with gal gives about 18.93. A unit outside the cases leaves the value
        /// unchanged.
        /// </summary>
        public double ConvertToL(double _pulseVol)
        {
            double pulseVol = _pulseVol;

            if (DeviceParameters.RunningKey == Parameters.RunningKeys.Running)
            {
                switch ((ConverterCalculatorUtilities.FlowUnit608)MC608_Device.PulseOutputTechUnit.Value)
                {
                    case ConverterCalculatorUtilities.FlowUnit608.mL: pulseVol *= 0.001; break;
                    case ConverterCalculatorUtilities.FlowUnit608.cL: pulseVol *= 0.01; break;
                    case ConverterCalculatorUtilities.FlowUnit608.dL: pulseVol *= 0.1; break;
                    case ConverterCalculatorUtilities.FlowUnit608.L: pulseVol *= 1; break;
                    case ConverterCalculatorUtilities.FlowUnit608.hL: pulseVol *= 100; break;
                    case ConverterCalculatorUtilities.FlowUnit608.m3: pulseVol *= 1000; break;
                    case ConverterCalculatorUtilities.FlowUnit608.ML: pulseVol *= 1000000; break;
                    case ConverterCalculatorUtilities.FlowUnit608.in3: pulseVol *= 0.0163871; break;
                    case ConverterCalculatorUtilities.FlowUnit608.ft3: pulseVol *= 28.31690879986443; break;
                    case ConverterCalculatorUtilities.FlowUnit608.gal: pulseVol *= 3.785420099981877; break;
                    case ConverterCalculatorUtilities.FlowUnit608.bbl: pulseVol *= 158.99; break;
                }
            }
            else//Pro
            {
                switch ((ConverterCalculatorUtilities.PulUnit)UserInterface.PulseOutputTechUnit.Value)
                {
                    case ConverterCalculatorUtilities.PulUnit.mL: pulseVol *= 0.001; break;
                    case ConverterCalculatorUtilities.PulUnit.L: pulseVol *= 1; break;
                    case ConverterCalculatorUtilities.PulUnit.m3: pulseVol *= 1000; break;
                    case ConverterCalculatorUtilities.PulUnit.gal: pulseVol *= 3.785420099981877; break;
                }
            }

            return pulseVol;
        }

        private  void CalibrationDate_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Keeps the first eight characters. Substring throws if ValAsString is shorter than
            // eight.
            LocCalibrationDate = UserInterface.CalibrationDate.ValAsString.Substring(0, 8);
        }



        // monitora lo stato della conessione
        private void Connection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // After each Modbus update, the flow display strings are taken from MC608_Device's own
            // value strings, and the unit is shown as FlowUnit text, a slash, and FlowTimebase
            // text.
            if (e.PropertyName == "ModbusDataUpdated")
            {

                UserInterface.FlowRateTU_UI = MC608_Device.FlowScaled.ValAsString;
                UserInterface.FlowRateMS_UI = MC608_Device.FlowMs.ValAsString;
                UserInterface.FlowRatePERC_UI = MC608_Device.FlowPerc.ValAsString;
                UserInterface.FlowRateUnit_UI = MC608_Device.FlowUnit.ValAsString + "/" + MC608_Device.FlowTimebase.ValAsString;

            }
            // Keeps the Bluetooth search panel in step with the connection mode whenever its icon
            // changes.
            if (e.PropertyName == "ConnectionModeIcon")
            {
                if (Connection.ConnectionModeIcon == PackIconKind.BluetoothConnect)
                {
                    BluetoothDevicesSearchVisibility = Visibility.Visible;
                    BluetoothDevicesSearchVisibilityNeg = Visibility.Collapsed;
                }
                else
                {
                    BluetoothDevicesSearchVisibility = Visibility.Collapsed;
                    BluetoothDevicesSearchVisibilityNeg = Visibility.Visible;
                }
            }

        }



        //funzioni per formattare stampaggi read only
        private void TemperatureT2_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Temperatures and pressure reuse the flow-rate digit count. For example,
            // FlowrateNdigit 2 gives format F2, and 21.456 becomes 21.46 with the current
            // culture's decimal separator.
            string format = "F" + UserInterface.FlowrateNdigit.Value;
            TempT2Str = DeviceMeasures.TemperatureT2.Value.ToString(format);
        }
        private void TemperatureT1_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string format = "F" + UserInterface.FlowrateNdigit.Value;
            TempT1Str = DeviceMeasures.TemperatureT1.Value.ToString(format);
        }
        private void PressureProbe_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string format = "F" + UserInterface.FlowrateNdigit.Value;
            PressureStr = DeviceMeasures.PressureProbe.Value.ToString(format);
        }



        private void StartAutodetectCOM()
        {
            // A DispatcherTimer ticks on the UI thread, so the tick handler can touch bound state
            // directly.
            AutodetectCOM = new DispatcherTimer();
            AutodetectCOM.Tick += new EventHandler(AutodetectCOM_Tick);
            AutodetectCOM.Interval = new TimeSpan(0, 0, 0, 2);
            AutodetectCOM.Start();
        }

        private void AutodetectCOM_Tick(object sender, EventArgs e)
        {
            // Device readiness is refreshed only while the connection is Closed. During a session,
            // ticks do nothing.
            if (Connection.Status == ConnectionManager.ConnectionStatus.Closed)
            {
                CommResources.UpdateDeviceReady();
            }
        }
        /// <summary>
        /// Source for the accumulator selector, built once in the constructor.
        /// </summary>
        public CollectionView AccViewUnits
        {
            get; set;
        }
        /// <summary>
        /// Changing the selection decides whether reset is allowed, tells the device or refreshes
        /// the display, and then notifies.
        /// </summary>
        public AccView AccViewUnit
        {
            get
            {
                return _accViewUnit;
            }
            set
            {
                if (value != _accViewUnit)
                {
                    _accViewUnit = value;
                    // In read-only mode reset stays disabled. Otherwise partial counters can be
                    // reset, and totals only in factory mode or with a running licence whose
                    // ModoLicenza is 1.
                    if (CommResources.ReadOnlyMode)
                    {
                        ResetButtonEnabled = false;
                    }
                    else
                    {
                        ResetButtonEnabled = false;
                        switch (_accViewUnit)
                        {
                            case AccView.ParPositive:
                                ResetButtonEnabled = true;
                                break;
                            case AccView.ParNegative:
                                ResetButtonEnabled = true;
                                break;
                            case AccView.TotPositive:
                                if (CommonResources.Instance.FactoryMode || (CommonResources.Instance.RunningLicence != null && CommonResources.Instance.RunningLicence.ModoLicenza == 1))
                                {
                                    ResetButtonEnabled = true;
                                }
                                break;
                            case AccView.TotNegative:
                                if (CommonResources.Instance.FactoryMode || (CommonResources.Instance.RunningLicence != null && CommonResources.Instance.RunningLicence.ModoLicenza == 1))
                                {
                                    ResetButtonEnabled = true;
                                }
                                break;
                        }
                    }
                    // With Modbus running, the choice is written to MC608_Device as a byte
                    // (TotPositive 0 … ParNegative 3). Otherwise UpdateAccumulator rebuilds the
                    // display at once from cached values.
                    if (Connection.ModbusRunning)
                    {
                        MC608_Device.AccViewUnit = (byte)value;
                    }
                    else
                    {
                       UpdateAccumulator();
                        
                    }
                    // Notification comes last, after the reset button and device state are
                    // updated.
                    OnPropertyChanged("AccViewUnit");
                }
            }
        }
        public ICommand ResetCountersCmd
        {
            get
            {
                if (_resetCountersCmd == null)
                {
                    _resetCountersCmd = new RelayCommand(param => ResetCounters());
                }
                return _resetCountersCmd;
            }
        }
        /// <summary>
        /// Puts the connection into one-shot command mode, then configures the shared
        /// OperationDialogParams for the selected accumulator and shows the dialog. The Result
        /// handler restarts the connection afterwards.
        /// </summary>
        private async void ResetCounters()
        {
            await Connection.OneshotMode(ConnectionManager.OneshotDelayTime.Command);
            // The handler is attached before the dialog opens, so its first Result change is seen.
            OperationDialogParams.PropertyChanged += OperationDialogParams_PropertyChanged;

            OperationDialogParams.AllowCancelOperation = true;
            OperationDialogParams.OutMsgLevel = OperationDialogParams.outMsgLevels.all;
            OperationDialogParams.ProgressBarIsIndeterminate = true;
            OperationDialogParams.Title = "Reset Counter";
            // Bluetooth links get the port's long timeout. Other links keep whatever Timeout the
            // shared parameters already hold.
            if (CommonResources.Instance.ConnectionType == CommonResources.ConnType.Bluetooth)
            {
                OperationDialogParams.Timeout = Connection.portHandler.PortLongTimeout;
            }

            // The reset operation and its localized prompt follow the accumulator currently shown.
            switch (AccViewUnit)
            {
                case AccView.ParPositive:
                    OperationDialogParams.SetOperation(BoardOperation.ResetPartialPositive);
                    OperationDialogParams.Message = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("resetPositive", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture).ToString();
                    break;
                case AccView.ParNegative:
                    OperationDialogParams.SetOperation(BoardOperation.ResetPartialNegative);
                    OperationDialogParams.Message = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("resetNegative", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture).ToString();
                    break;
                case AccView.TotPositive:
                    OperationDialogParams.SetOperation(BoardOperation.ResetTotalPositive);
                    OperationDialogParams.Message = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("resetTPositive", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture).ToString();
                    break;
                case AccView.TotNegative:
                    OperationDialogParams.SetOperation(BoardOperation.ResetTotalNegative);
                    OperationDialogParams.Message = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("resetTNegative", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture).ToString();
                    break;
            }
            OperationDialogParams.SubMessage = "Confirm?";




            // Show is not modal, so this method returns while the dialog is still open.
            opDlg = new OperationDialog(OnclosingMode.Start);
            opDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            opDlg.Show();
        }
        Window opDlg;
        /// <summary>
        /// Detaches on the first Result notification, whatever its value. Only OK, Abort and Error
        /// restart polling with Connection.Start. None and any other outcome return without
        /// restarting.
        /// </summary>
        private void OperationDialogParams_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Result")
            {
                OperationDialogParams.PropertyChanged -= OperationDialogParams_PropertyChanged;
                if (OperationDialogParams.Result != OperationDialogParams.OperationDialogOutcomes.None)
                {
                    switch (OperationDialogParams.Result)
                    {
                        case OperationDialogParams.OperationDialogOutcomes.OK:
                            break;
                        case OperationDialogParams.OperationDialogOutcomes.Abort:
                            break;
                        case OperationDialogParams.OperationDialogOutcomes.Error:
                            break;
                        default:
                            return;
                    }
                    Connection.Start();
                }
            }
        }
        /// <summary>
        /// Bound to the counter reset button. It is set by the AccViewUnit setter and by factory
        /// mode in UserInterface_PropertyChanged.
        /// </summary>
        public bool ResetButtonEnabled
        {
            get
            {
                return _resetButtonEnabled;
            }
            set
            {
                if (value != _resetButtonEnabled)
                {
                    _resetButtonEnabled = value;
                    OnPropertyChanged("ResetButtonEnabled");
                }
            }
        }
        /// <summary>
        /// Short tag next to the counter: T, T-, P, P- or ? from UpdateAccumulator, or T from the
        /// fast path.
        /// </summary>
        public string AccViewInfo
        {
            get
            {
                return _accViewInfo;
            }
            set
            {
                if (value != _accViewInfo)
                {
                    _accViewInfo = value;
                    OnPropertyChanged("AccViewInfo");
                }
            }
        }


        /// <summary>
        /// Skipped while FlowrateNdigit is not yet available, so no format string is built from a
        /// missing value.
        /// </summary>
        private void FlowRatePERC_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (UserInterface.FlowrateNdigit != null)
            {
                string format = "F" + UserInterface.FlowrateNdigit.Value;
                UserInterface.FlowRatePERC_UI = DeviceMeasures.FlowRatePERC.Value.ToString(format);
            }

        }
        private void FlowRateMS_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (UserInterface.FlowrateNdigit != null)
            {
                string format = "F" + UserInterface.FlowrateNdigit.Value;
                UserInterface.FlowRateMS_UI = DeviceMeasures.FlowRateMS.Value.ToString(format);
            }
        }
        


        /// <summary>
        /// Only Value changes count. With the full UI on, the selected accumulator is rebuilt.
        /// Before that, once first data has arrived, only the positive total is shown in quick
        /// form.
        /// </summary>
        private void TotalPositiveM3_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
            {
                if (UserInterface.UserInterfaceOn)
                {
                    UpdateAccumulator();
                }
                else
                {
                    if (Connection.FirstDataReceived)
                    {
                        UpadateAccumulatorFast();
                    }
                }
            }
        }



        private void UpadateAccumulatorFast()
        {
            // The quick view always shows the positive total, so the tag is fixed to T.
            AccViewInfo = "T";

            // For MC406 over Bluetooth, the quick view shows dashes instead of a number.
            if ((DeviceParameters.RunningKey == Parameters.RunningKeys.MC406) && (CommResources.ConnectionType == CommonResources.ConnType.Bluetooth))
            {
                UserInterface.AccumulatorView_str = "---";
            }
            else
            {
                if (DeviceMeasures.TotalPositiveM3.Value == 0)
                {
                    UserInterface.AccumulatorView_str = "0";
                }
                else
                {

                    // F0 rounds to whole units; for example, 1234.56 shows as 1235.
                    string str = DeviceMeasures.TotalPositiveM3.Value.ToString("F0");
                    UserInterface.AccumulatorView_str = str;
                }

            }
        }


        // visualizza stampaggi accumulatori
        private void UpdateAccumulator()
        {
            // Builds all four accumulator strings and the selected one. For MC406 over Bluetooth,
            // raw values go through TotalizerConverter with AccumulatorsTechUnit. Otherwise they
            // are shown as received.
            string str;
            double lTotP;
            double lTotN;
            double lParP;
            double lParN;
            if ((DeviceParameters.RunningKey == Parameters.RunningKeys.MC406) && (CommResources.ConnectionType == CommonResources.ConnType.Bluetooth))
            {
                lTotP = CommResources.TotalizerConverter(DeviceMeasures.TotalPositiveM3.Value, UserInterface.AccumulatorsTechUnit.Value);
                lTotN = CommResources.TotalizerConverter(DeviceMeasures.TotalNegativeM3.Value, UserInterface.AccumulatorsTechUnit.Value);
                lParP = CommResources.TotalizerConverter(DeviceMeasures.PartialPositiveM3.Value, UserInterface.AccumulatorsTechUnit.Value);
                lParN = CommResources.TotalizerConverter(DeviceMeasures.PartialNegativeM3.Value, UserInterface.AccumulatorsTechUnit.Value);
            }
            else
            {
                lTotP = DeviceMeasures.TotalPositiveM3.Value;
                lTotN = DeviceMeasures.TotalNegativeM3.Value;
                lParP = DeviceMeasures.PartialPositiveM3.Value;
                lParN = DeviceMeasures.PartialNegativeM3.Value;
            }

            // The four fixed strings always use two decimals, whatever AccumulatorNdigit is.
            UserInterface.TotalPositiveM3_str = lTotP.ToString("F2");
            UserInterface.TotalNegativeM3_str = lTotN.ToString("F2");
            UserInterface.PartialPositiveM3_str = lParP.ToString("F2");
            UserInterface.PartialNegativeM3_str = lParN.ToString("F2");


            // The selected accumulator uses AccumulatorNdigit; for example, 3 gives F3, so 12.3456
            // shows as 12.346.
            string format2 = "F" + UserInterface.AccumulatorNdigit.Value;
            switch (AccViewUnit)
            {
                case AccView.TotPositive:
                    str = lTotP.ToString(format2);
                    AccViewInfo = "T";
                    break;
                case AccView.TotNegative:
                    str = lTotN.ToString(format2);
                    AccViewInfo = "T-";
                    break;
                case AccView.ParPositive:
                    str = lParP.ToString(format2);
                    AccViewInfo = "P";
                    break;
                case AccView.ParNegative:
                    str = lParN.ToString(format2);
                    AccViewInfo = "P-";
                    break;
                // Covers values outside the four enum members: the display shows 0 with a ? tag.
                default:
                    str = "0";
                    AccViewInfo = "?";
                    break;
            }
            UserInterface.AccumulatorView_str = str;
        }

        //visualizza stampaggi receptor speed
        private void FlowRateTU_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {


            // With the full UI on, the unit label, the full-scale value and the formatted flow are
            // rebuilt. This needs both FlowrateTechUnit and FlowrateTimeBase to be present.
            if (UserInterface.UserInterfaceOn)
            {
                if (UserInterface.FlowrateTechUnit != null && UserInterface.FlowrateTimeBase != null)
                {
                    // The unit label is built from the parameter descriptions, for example a
                    // volume unit and a timebase joined by a slash.
                    UserInterface.FlowRateUnit_UI =
                       CommResources.ParDescripionToUnitConverter(UserInterface.FlowrateTechUnit.ValAsString)
                       + "/" +
                       CommResources.ParDescripionToUnitConverter(UserInterface.FlowrateTimeBase.ValAsString);

                    // Full scale is recomputed on every flow update, so a unit or diameter change
                    // shows up with the next value.
                    FlowRateFullScale_Converter();

                    string format = "F" + UserInterface.FlowrateNdigit.Value;
                    UserInterface.FlowRateTU_UI = DeviceMeasures.FlowRateTU.Value.ToString(format);
                }
            }
            else
            {
                // Before the full UI is on and after first data: zero shows as 0, other values
                // with two decimals.
                if (Connection.FirstDataReceived)
                {
                    if (DeviceMeasures.FlowRateTU.Value == 0)
                    {
                        UserInterface.FlowRateTU_UI = "0";
                    }
                    else
                    {
                        UserInterface.FlowRateTU_UI = DeviceMeasures.FlowRateTU.Value.ToString("F2");
                    }

                }
            }
        }

        /// <summary>
        /// Factors from the last FlowRateFullScale_Converter call. A unit value missing from its
        /// switch leaves the previous factor in place.
        /// </summary>
        public double kUT;
        public double kTB;
        public double FullScaleFactor;
        public const double PGRECO = 3.141592653589793;
        private void FlowRateFullScale_Converter()
        {
            // The guard compares raw codes with the enum values of s and m3. Lower codes skip the
            // conversion and leave LocFlowFullScale untouched.
            if (UserInterface.FlowrateTimeBase.Value >= Convert.ToUInt16((int)ConverterCalculatorUtilities.TempUnit.s) && UserInterface.FlowrateTechUnit.Value >= Convert.ToUInt16((int)ConverterCalculatorUtilities.FlowUnit.m3))
            {
                switch ((ConverterCalculatorUtilities.FlowUnit)UserInterface.FlowrateTechUnit.Value)
                {
                    case ConverterCalculatorUtilities.FlowUnit.m3: kUT = 0.001; break;
                    case ConverterCalculatorUtilities.FlowUnit.L: kUT = 1; break;
                    case ConverterCalculatorUtilities.FlowUnit.ML: kUT = 0.000001; break;
                    case ConverterCalculatorUtilities.FlowUnit.ft3: kUT = 0.0353147; break;
                    case ConverterCalculatorUtilities.FlowUnit.gal: kUT = 0.264172; break;
                    case ConverterCalculatorUtilities.FlowUnit.BBL: kUT = 0.0062898107; break;
                }

                switch ((ConverterCalculatorUtilities.TempUnit)UserInterface.FlowrateTimeBase.Value)
                {
                    case ConverterCalculatorUtilities.TempUnit.s: kTB = 0.0001; break;
                    case ConverterCalculatorUtilities.TempUnit.m: kTB = 0.006; break;
                    case ConverterCalculatorUtilities.TempUnit.h: kTB = 0.36; break;
                    case ConverterCalculatorUtilities.TempUnit.d: kTB = 8.64; break;
                }

                // For m3 the factor is 1. Other units use the same π × 2.5 × D² × k formula as
                // ConversionFactor; for example, L with s on 100 mm gives 7.854.
                if (UserInterface.FlowrateTechUnit.Value == Convert.ToUInt16((int)ConverterCalculatorUtilities.FlowUnit.m3))
                {
                    FullScaleFactor = 1;
                }
                else
                {
                    FullScaleFactor = Math.PI * 2.5 * UserInterface.SensorDiameter.Value * UserInterface.SensorDiameter.Value * kUT * kTB;

                }

                // For example, FlowrateFullscale 25 with factor 7.854 gives 19.635.
                UserInterface.LocFlowFullScale_Value = (UserInterface.FlowrateFullscale.Value) * FullScaleFactor / 10;




                // A formatting failure is caught and ignored, which leaves the previous string on
                // screen.
                try
                {
                    string format = "F" + UserInterface.FlowrateNdigit.Value;
                    UserInterface.LocFlowFullScale_ValAsString = UserInterface.LocFlowFullScale_Value.ToString(format);
                }
                catch (Exception ex)
                {
                    ex.ToString();
                }
            }
        }





        private ICommand _resetTargetErrorsCmd;
        /// <summary>
        /// Lazily created command that clears the target's errors.
        /// </summary>
        public ICommand ResetTargetErrorsCmd
        {
            get
            {
                if (_resetTargetErrorsCmd == null)
                {
                    _resetTargetErrorsCmd = new RelayCommand(param => ResetTargetErrors());
                }
                return _resetTargetErrorsCmd;
            }
        }
        public CommandDialogParams CommandDialogParams
        {
            get
            {
                // Exposes the shared command dialog parameters, so the dialog and this view model
                // work on the same object.
                return CommandDialogParams.Instance;
            }
        }
        Window cmdDlg;
        /// <summary>
        /// Same pattern as ResetCounters, using CommandDialogParams. It enters one-shot mode, wraps
        /// an ErrorsReset on the current port, attaches the Result handler and shows the dialog.
        /// AutoExec is called only after the dialog is visible.
        /// </summary>
        private async void ResetTargetErrors()
        {
            await Connection.OneshotMode(ConnectionManager.OneshotDelayTime.Command);
            ErrorsReset cmd = new ErrorsReset(Connection.portHandler);
            CommandDialogParams.SetCommand(cmd);
            CommandDialogParams.PropertyChanged += ResetTargetErrors_PropertyChanged;
            CommandDialogParams.AllowCancelOperation = true;
            CommandDialogParams.OutMsgLevel = CommandDialogParams.outMsgLevels.all;
            CommandDialogParams.ProgressBarVisibility = Visibility.Visible;
            CommandDialogParams.ProgressBarIsIndeterminate = true;
            cmdDlg = new CommandDialog(CommandDialog.OnclosingMode.Start);
            cmdDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            cmdDlg.Show();
            CommandDialogParams.AutoExec();
        }
        private void ResetTargetErrors_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Ignores Result None. On OK, local error indicators and the active list are cleared
            // and ErrReqPending is set. Any other outcome shows Fail. In both cases the handler
            // detaches, the dialog closes and polling restarts.
            if (e.PropertyName == "Result")
            {
                if (CommandDialogParams.Result != CommandDialogParams.CommandDialogOutcomes.None)
                {
                    if (CommandDialogParams.Result == CommandDialogParams.CommandDialogOutcomes.OK)
                    {
                        CommResources.ErrorPresenceVisibility = Visibility.Hidden;
                        CommResources.ErrorListVisibility = Visibility.Collapsed;
                        CommResources.NoErrorVisibility = Visibility.Visible;
                        CommResources.ActiveErrorsListClear();
                        CommandDialogParams.PropertyChanged -= ResetTargetErrors_PropertyChanged;
                        Connection.ErrReqPending = true;
                        cmdDlg.Close();
                    }
                    else
                    {
                        CommandDialogParams.PropertyChanged -= ResetTargetErrors_PropertyChanged;
                        cmdDlg.Close();
                        MessageBox.Show("Fail", "Reset Target's Errors Command", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    Connection.Start();
                }
            }
        }

     
        private ICommand _resetCountersMC608Cmd;
        public ICommand ResetCountersMC608Cmd
        {
            get
            {
                if (_resetCountersMC608Cmd == null)
                {
                    _resetCountersMC608Cmd = new RelayCommand(param => ResetCountersMC608());
                }
                return _resetCountersMC608Cmd;
            }
        }
        /// <summary>
        /// Sends nothing directly. It stages a message, function code and password on the
        /// connection for the selected accumulator, and shows the banner in the brand colour. After
        /// a one-second wait it sets SendFunctionRequest with one retry.
        /// </summary>
        private async void ResetCountersMC608()
        {
            // Codes and passwords are used as written for each accumulator. A value outside the
            // four cases leaves the previously staged values on the connection.
            switch (AccViewUnit)
            {
                case AccView.ParPositive:
                    Connection.ResetCounterMessage = "Reset Partial Positive...";
                    Connection.SendFunctionCode = 15;
                    Connection.SendFunctionPassword = 86;
                    break;
                case AccView.ParNegative:
                    Connection.ResetCounterMessage = "Reset Partial Negative...";
                    Connection.SendFunctionCode = 25;
                    Connection.SendFunctionPassword = 86;
                    break;
                case AccView.TotPositive:
                    Connection.ResetCounterMessage = "Reset Total Positive...";
                    Connection.SendFunctionCode = 35;
                    Connection.SendFunctionPassword = 85;
                    break;
                case AccView.TotNegative:
                    Connection.ResetCounterMessage = "Reset Total Negative...";
                    Connection.SendFunctionCode = 35;
                    Connection.SendFunctionPassword = 85;
                    break;
            }
            Connection.ResetCounterMessageBackground = new SolidColorBrush(Color.FromArgb(
                    ActiveSkin.BrandMainColorAlfa,
                    ActiveSkin.BrandMainColorRed,
                    ActiveSkin.BrandMainColorGreen,
                    ActiveSkin.BrandMainColorBlue));
            Connection.ResetCounterVisibility = Visibility.Visible;
            await Task.Delay(1 * 1000);
            Connection.SendFunctionRequest = true;
            Connection.SendFunctionRetry = 1;
        }





        /// <summary>
        /// Upload banner state shared by every save command. It is set by StartUploadingShow,
        /// SuccessUploadingShow and FailUploadingShow.
        /// </summary>
        private Brush _uploadMessageBackground;
        public Brush UploadMessageBackground
        {
            get
            {
                return _uploadMessageBackground;
            }
            set
            {
                if (value != _uploadMessageBackground)
                {
                    _uploadMessageBackground = value;
                    OnPropertyChanged("UploadMessageBackground");
                }
            }
        }
        private string _uploadMessage;
        public string UploadMessage
        {
            get
            {
                return _uploadMessage;
            }
            set
            {
                if (value != _uploadMessage)
                {
                    _uploadMessage = value;
                    OnPropertyChanged("UploadMessage");
                }
            }
        }
        private Visibility _uploadMessageVisibility;
        public Visibility UploadMessageVisibility
        {
            get
            {
                return _uploadMessageVisibility;
            }
            set
            {
                if (value != _uploadMessageVisibility)
                {
                    _uploadMessageVisibility = value;
                    OnPropertyChanged("UploadMessageVisibility");
                }
            }
        }


        /// <summary>
        /// Bound to the pulse save button. It is cleared by SavePulse and set again by its
        /// completion handler.
        /// </summary>
        private bool _pulseEnabled;
        public bool PulseEnabled
        {
            get
            {
                return _pulseEnabled;
            }
            set
            {
                if (value != _pulseEnabled)
                {
                    _pulseEnabled = value;
                    OnPropertyChanged("PulseEnabled");
                }
            }
        }
        /// <summary>
        /// Bound to the sensor save button. It is cleared by SaveSensor and set again by whichever
        /// step of its chain ends it.
        /// </summary>
        private bool _sensorEnabled;
        public bool SensorEnabled
        {
            get
            {
                return _sensorEnabled;
            }
            set
            {
                if (value != _sensorEnabled)
                {
                    _sensorEnabled = value;
                    OnPropertyChanged("SensorEnabled");
                }
            }
        }
        private bool _techUnitEnabled;
        public bool TechUnitEnabled
        {
            get
            {
                return _techUnitEnabled;
            }
            set
            {
                if (value != _techUnitEnabled)
                {
                    _techUnitEnabled = value;
                    OnPropertyChanged("TechUnitEnabled");
                }
            }
        }
        private bool _cutOffEnabled;
        public bool CutOffEnabled
        {
            get
            {
                return _cutOffEnabled;
            }
            set
            {
                if (value != _cutOffEnabled)
                {
                    _cutOffEnabled = value;
                    OnPropertyChanged("CutOffEnabled");
                }
            }
        }

        /// <summary>
        /// Written only by CalibrationDate_PropertyChanged, as the first eight characters of the
        /// device value.
        /// </summary>
        private string _locCalibrationDate;
        public string LocCalibrationDate
        {
            get
            {
                return _locCalibrationDate;
            }
            set
            {
                if (value != _locCalibrationDate)
                {
                    _locCalibrationDate = value;
                    OnPropertyChanged("LocCalibrationDate");
                }
            }
        }

        private ICommand _savePulseCmd;
        public ICommand SavePulseCmd
        {
            get
            {
                if (_savePulseCmd == null)
                {
                    _savePulseCmd = new RelayCommand(param => SavePulse());
                }
                return _savePulseCmd;
            }
        }
        /// <summary>
        /// Every save command follows the same order: disable its button, show Uploading, wait one
        /// second, stop the Modbus working timer, and copy values into MC608_Device.Registers with
        /// UpdateRegisters. Only then does the write chain start; its completion handler restarts
        /// the timer.
        /// </summary>
        private async void SavePulse()
        {
            PulseEnabled = false;
            StartUploadingShow();
            await Task.Delay(1 * 1000);
            Connection.MBWorkingTimerStop();
            MC608_Device.UpdateRegisters();
            UpdatePulse();
        }
        private void UpdatePulse()
        {
            // Writes the register range from VpulseUT to MaxPulsesFreq from the shared register
            // image. The handler is attached after the write is configured and before it is sent,
            // so it is in place when completion fires.
            MBCommands.WriteRegisters(Connection.portHandler, MC608_Device.Registers, CommResources.UserMbAddress, Registri_CMD3_16.VpulseUT, Registri_CMD3_16.MaxPulsesFreq, 3, Commands.SendMode.Normal);
            MBCommands.WriteRegistersCompleted += new PropertyChangedEventHandler(MBCommands_UpdatePulseCompleted);
            MBCommands.WriteRegistersSend();
        }
        /// <summary>
        /// Acts only on success or failed. Any other result keeps the handler attached for a later
        /// notification. Either final result detaches it, sets RefreshData, re-enables the button,
        /// shows the banner and restarts the working timer.
        /// </summary>
        private void MBCommands_UpdatePulseCompleted(object sender, PropertyChangedEventArgs e)
        {
            Commands cmd = sender as Commands;
            if (cmd.WriteRegisters_CommandResult.Result == ModbusTransferResult.success)
            {
                UIElements.Instance.RefreshData = true;
                MBCommands.WriteRegistersCompleted -= MBCommands_UpdatePulseCompleted;
                PulseEnabled = true;
                SuccessUploadingShow();
                Connection.MBWorkingTimerStart();
            }
            else if (cmd.WriteRegisters_CommandResult.Result == ModbusTransferResult.failed)
            {
                UIElements.Instance.RefreshData = true;
                MBCommands.WriteRegistersCompleted -= MBCommands_UpdatePulseCompleted;
                PulseEnabled = true;
                FailUploadingShow();
                Connection.MBWorkingTimerStart();
            }
        }


        private ICommand _saveSensorCmd;
        public ICommand SaveSensorCmd
        {
            get
            {
                if (_saveSensorCmd == null)
                {
                    _saveSensorCmd = new RelayCommand(param => SaveSensor());
                }
                return _saveSensorCmd;
            }
        }

        
        /// <summary>
        /// Asks for confirmation first. Answering No leaves the button, banner and timer unchanged.
        /// </summary>
        private async void SaveSensor()
        {
            if (MessageBox.Show("Are you sure to change coupled sensor data?", "Sensor Data Change",MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                SensorEnabled = false;
                StartUploadingShow();
                await Task.Delay(1 * 1000);
                Connection.MBWorkingTimerStop();
                MC608_Device.UpdateRegisters();
                FactoryWriteEbnable();
            }
        }
        /// <summary>
        /// First step of the sensor chain: sends a function with the constant 1666 and a
        /// one-element buffer. Sensor registers are written only after it succeeds.
        /// </summary>
        private void FactoryWriteEbnable()
        {
            ushort[] buf ={ 54917 };
            MBCommands.SendFunction(Connection.portHandler, CommResources.UserMbAddress, 1666, buf, 3, Commands.SendMode.Normal);
            MBCommands.SendFunctionCompleted += new PropertyChangedEventHandler(MBCommands_FactoryWriteEbnable);
            MBCommands.SendFunctionSend();
        }
        private void MBCommands_FactoryWriteEbnable(object sender, PropertyChangedEventArgs e)
        {
            // Success moves on to UpdateSensor. Failure ends the chain with the Fail banner,
            // re-enables the button and restarts the working timer.
            Commands cmd = sender as Commands;
            if (cmd.SendFunction_CommandResult.Result == ModbusTransferResult.success)
            {
                MBCommands.SendFunctionCompleted -= MBCommands_FactoryWriteEbnable;
                UpdateSensor();
            }
            else if (cmd.SendFunction_CommandResult.Result == ModbusTransferResult.failed)
            {
                MBCommands.SendFunctionCompleted -= MBCommands_FactoryWriteEbnable;
                SensorEnabled = true;
                FailUploadingShow();
                Connection.MBWorkingTimerStart();
            }
        }
        private void UpdateSensor()
        {
            // Second step: writes the range from Serial_convert to Diametro_sensore. Its success
            // leads to UpdateKA.
            MBCommands.WriteRegisters(Connection.portHandler, MC608_Device.Registers, CommResources.UserMbAddress, Registri_CMD3_16.Serial_convert, Registri_CMD3_16.Diametro_sensore, 3, Commands.SendMode.Normal);
            MBCommands.WriteRegistersCompleted += new PropertyChangedEventHandler(MBCommands_UpdateSensorCompleted);
            MBCommands.WriteRegistersSend();
        }
        private void MBCommands_UpdateSensorCompleted(object sender, PropertyChangedEventArgs e)
        {
            Commands cmd = sender as Commands;
            if (cmd.WriteRegisters_CommandResult.Result == ModbusTransferResult.success)
            {
                UIElements.Instance.RefreshData = true;
                MBCommands.WriteRegistersCompleted -= MBCommands_UpdateSensorCompleted;
                UpdateKA();
            }
            else if (cmd.WriteRegisters_CommandResult.Result == ModbusTransferResult.failed)
            {
                UIElements.Instance.RefreshData = true;
                MBCommands.WriteRegistersCompleted -= MBCommands_UpdateSensorCompleted;
                SensorEnabled = true;
                FailUploadingShow();
                Connection.MBWorkingTimerStart();
            }
        }
        private void UpdateKA()
        {
            // Third step: writes the single register KA_main. Only its success shows Success for
            // the whole sensor chain.
            MBCommands.WriteRegisters(Connection.portHandler, MC608_Device.Registers, CommResources.UserMbAddress, Registri_CMD3_16.KA_main, Registri_CMD3_16.KA_main, 30, Commands.SendMode.Normal);
            MBCommands.WriteRegistersCompleted += new PropertyChangedEventHandler(MBCommands_UpdateKACompleted);
            MBCommands.WriteRegistersSend();
        }
        private void MBCommands_UpdateKACompleted(object sender, PropertyChangedEventArgs e)
        {
            Commands cmd = sender as Commands;
            if (cmd.WriteRegisters_CommandResult.Result == ModbusTransferResult.success)
            {
                UIElements.Instance.RefreshData = true;
                MBCommands.WriteRegistersCompleted -= MBCommands_UpdateKACompleted;
                SensorEnabled = true;
                SuccessUploadingShow();
                Connection.MBWorkingTimerStart();
            }
            else if (cmd.WriteRegisters_CommandResult.Result == ModbusTransferResult.failed)
            {
                UIElements.Instance.RefreshData = true;
                MBCommands.WriteRegistersCompleted -= MBCommands_UpdateKACompleted;
                SensorEnabled = true;
                FailUploadingShow();
                Connection.MBWorkingTimerStart();
            }
        }


        private ICommand _saveTUnintCmd;
        public ICommand SaveTUnintCmd
        {
            get
            {
                if (_saveTUnintCmd == null)
                {
                    _saveTUnintCmd = new RelayCommand(param => SaveTUnint());
                }
                return _saveTUnintCmd;
            }
        }
        private async void SaveTUnint()
        {
            TechUnitEnabled = false;
            StartUploadingShow();
            await Task.Delay(1 * 1000);
            Connection.MBWorkingTimerStop();
            MC608_Device.UpdateRegisters();
            UpdateTUnit();
        }
        private void UpdateTUnit()
        {

            // Writes the range from VflowUT to VaccUT with the same completion pattern as the
            // pulse write.
            MBCommands.WriteRegisters(Connection.portHandler, MC608_Device.Registers, CommResources.UserMbAddress, Registri_CMD3_16.VflowUT, Registri_CMD3_16.VaccUT, 3, Commands.SendMode.Normal);
            MBCommands.WriteRegistersCompleted += new PropertyChangedEventHandler(MBCommands_UpdateTUnitCompleted);
            MBCommands.WriteRegistersSend();
        }
        private void MBCommands_UpdateTUnitCompleted(object sender, PropertyChangedEventArgs e)
        {
            Commands cmd = sender as Commands;
            if (cmd.WriteRegisters_CommandResult.Result == ModbusTransferResult.success)
            {
                UIElements.Instance.RefreshData = true;
                MBCommands.WriteRegistersCompleted -= MBCommands_UpdateTUnitCompleted;
                TechUnitEnabled = true;
                SuccessUploadingShow();
                Connection.MBWorkingTimerStart();
            }
            else if (cmd.WriteRegisters_CommandResult.Result == ModbusTransferResult.failed)
            {
                UIElements.Instance.RefreshData = true;
                MBCommands.WriteRegistersCompleted -= MBCommands_UpdateTUnitCompleted;
                TechUnitEnabled = true;
                FailUploadingShow();
                Connection.MBWorkingTimerStart();
            }
        }


        private ICommand _cutoffSetCmd;
        public ICommand CutoffSetCmd
        {
            get
            {
                if (_cutoffSetCmd == null)
                {
                    _cutoffSetCmd = new RelayCommand(param => CutoffSet());
                }
                return _cutoffSetCmd;
            }
        }
        private async void CutoffSet()
        {
            CutOffEnabled = false;
            StartUploadingShow();
            await Task.Delay(1 * 1000);
            Connection.MBWorkingTimerStop();
            MC608_Device.UpdateRegisters();
            UpdateCutOff();
        }
        private void UpdateCutOff()
        {
            // Writes the single register CutOffPercent with the same completion pattern as the
            // pulse write.
            MBCommands.WriteRegisters(Connection.portHandler, MC608_Device.Registers, CommResources.UserMbAddress, Registri_CMD3_16.CutOffPercent, Registri_CMD3_16.CutOffPercent, 3, Commands.SendMode.Normal);
            MBCommands.WriteRegistersCompleted += new PropertyChangedEventHandler(MBCommands_UpdateCutOffCompleted);
            MBCommands.WriteRegistersSend();
        }
        private void MBCommands_UpdateCutOffCompleted(object sender, PropertyChangedEventArgs e)
        {
            Commands cmd = sender as Commands;
            if (cmd.WriteRegisters_CommandResult.Result == ModbusTransferResult.success)
            {
                UIElements.Instance.RefreshData = true;
                MBCommands.WriteRegistersCompleted -= MBCommands_UpdateCutOffCompleted;
                CutOffEnabled = true;
                SuccessUploadingShow();
                Connection.MBWorkingTimerStart();
            }
            else if (cmd.WriteRegisters_CommandResult.Result == ModbusTransferResult.failed)
            {
                UIElements.Instance.RefreshData = true;
                MBCommands.WriteRegistersCompleted -= MBCommands_UpdateCutOffCompleted;
                CutOffEnabled = true;
                FailUploadingShow();
                Connection.MBWorkingTimerStart();
            }
        }

        private void StartUploadingShow()
        {
            UploadMessage = "Uploading...";
            // The uploading banner uses the active skin's brand colour. Success and failure
            // replace it with green or red.
            UploadMessageBackground = new SolidColorBrush(Color.FromArgb(
                    ActiveSkin.BrandMainColorAlfa,
                    ActiveSkin.BrandMainColorRed,
                    ActiveSkin.BrandMainColorGreen,
                    ActiveSkin.BrandMainColorBlue));
            UploadMessageVisibility = Visibility.Visible;
        }
        /// <summary>
        /// Async void: shows a green Success banner and hides it two seconds later without blocking
        /// the caller.
        /// </summary>
        private async void SuccessUploadingShow()
        {
            UploadMessage = "Success";
            UploadMessageBackground = Brushes.Green;
            await Task.Delay(2 * 1000);
            UploadMessageVisibility = Visibility.Collapsed;
        }
        private async void FailUploadingShow()
        {
            // Same as the success banner, but red with Fail.
            UploadMessage = "Fail";
            UploadMessageBackground = Brushes.Red;
            await Task.Delay(2 * 1000);
            UploadMessageVisibility = Visibility.Collapsed;
        }

        //public flag
        public SkinData ActiveSkin
        {
            // These getters return process-wide Instance objects, so this view model and the rest
            // of the program read and write the same state.
            get
            {
                return SkinData.Instance;
            }
        }
        public UIElements UserInterface
        {
            get
            {
                return UIElements.Instance;
            }
        }
        public WritableParameters WrParameters
        {
            get
            {
                return WritableParameters.Instance;
            }
        }
        public ConverterCalculatorUtilities Calculator
        {
            get
            {
                return ConverterCalculatorUtilities.Instance;
            }
        }
        public Parameters DeviceParameters
        {
            get
            {
                return Parameters.Instance;
            }
        }
        public CommonResources CommResources
        {
            get
            {
                return CommonResources.Instance;
            }
        }
        public ReadOnlyParameters DeviceMeasures
        {
            get
            {
                return ReadOnlyParameters.Instance;
            }
        }
        public ConnectionManager Connection
        {
            get
            {
                return ConnectionManager.Instance;
            }
        }
        public OperationDialogParams OperationDialogParams
        {
            get
            {
                return OperationDialogParams.Instance;
            }
        }
        public WebUpdateService UpdateService
        {
            get
            {
                return WebUpdateService.Instance;
            }
        }
        public MC608 MC608_Device
        {
            get
            {
                return MC608.Instance;
            }
        }
        public Commands MBCommands
        {
            get
            {
                return Commands.Instance;
            }
        }


        //btn flag
        private ICommand _startConnectionCmd;
        /// <summary>
        /// A single command toggles the connection; ConnectionManager decides whether to open or
        /// close it.
        /// </summary>
        public ICommand StartConnectionCmd
        {
            get
            {
                if (_startConnectionCmd == null)
                    _startConnectionCmd = new RelayCommand(param => Connection.ToggleConnection());
                return _startConnectionCmd;
            }
        }

        //apre la finestra connection wizard
        private ICommand _openWizardCmd;
        public ICommand OpenWizardCmd
        {
            get
            {
                if (_openWizardCmd == null)
                {
                    _openWizardCmd = new RelayCommand(param => OpenConnectionWizard());
                }
                return _openWizardCmd;
            }
        }
        Window ConnWizardWIn;
        /// <summary>
        /// Same open-once rule as the calculator: a new wizard window only if none exists or the
        /// last one was closed.
        /// </summary>
        private void OpenConnectionWizard()
        {
            if (ConnWizardWIn == null)
            {
                ConnWizardWIn = new ConnectionWizard();
                ConnWizardWIn.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                ConnWizardWIn.Show();
            }
            else
            {
                if (ConnWizardWIn.IsLoaded == false)
                {
                    ConnWizardWIn = new ConnectionWizard();
                    ConnWizardWIn.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    ConnWizardWIn.Show();
                }
            }
        }


        //apre la finestra fullscale
        private ICommand _openFullScaleSetCmd;
        public ICommand OpenFullScaleSetCmd
        {
            get
            {
                if (_openFullScaleSetCmd == null)
                {
                    _openFullScaleSetCmd = new RelayCommand(param => OpenFullScaleSet());
                }
                return _openFullScaleSetCmd;
            }
        }
        Window FullScaleWin;
        /// <summary>
        /// Open-once rule for the full-scale window.
        /// </summary>
        private void OpenFullScaleSet()
        {
            if (FullScaleWin == null)
            {
                FullScaleWin = new FullScaleSet();
                FullScaleWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                FullScaleWin.Show();
            }
            else
            {
                if (FullScaleWin.IsLoaded == false)
                {
                    FullScaleWin = new FullScaleSet();
                    FullScaleWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    FullScaleWin.Show();
                }
            }
        }

        //apre la finestra flow simulation 4-20 mA
        private ICommand _openFlowSimCmd;
        public ICommand OpenFlowSimCmd
        {
            get
            {
                if (_openFlowSimCmd == null)
                {
                    _openFlowSimCmd = new RelayCommand(param => OpenFlowSim());
                }
                return _openFlowSimCmd;
            }
        }
        Window FlowSimWin;
        private void OpenFlowSim()
        {
            // The same open-once rule written as a single condition.
            if (FlowSimWin == null || FlowSimWin.IsLoaded == false)
            {
                FlowSimWin = new FlowSymWindow();
                FlowSimWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                FlowSimWin.Show();
            }
        }


        //apre la finestra diameter set
        private ICommand _openDiameterSetCmd;
        public ICommand OpenDiameterSetCmd
        {
            get
            {
                if (_openDiameterSetCmd == null)
                {
                    _openDiameterSetCmd = new RelayCommand(param => OpenDiameterSet());
                }
                return _openDiameterSetCmd;
            }
        }
        Window DiameterSetWin;
        /// <summary>
        /// Open-once rule for the diameter window.
        /// </summary>
        private void OpenDiameterSet()
        {
            if (DiameterSetWin == null)
            {
                DiameterSetWin = new DiameterSet();
                DiameterSetWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                DiameterSetWin.Show();
            }
            else
            {
                if (DiameterSetWin.IsLoaded == false)
                {
                    DiameterSetWin = new DiameterSet();
                    DiameterSetWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    DiameterSetWin.Show();
                }
            }
        }


        //apre la finestra KA set
        private ICommand _openKaSetCmd;
        public ICommand OpenKaSetCmd
        {
            get
            {
                if (_openKaSetCmd == null)
                {
                    _openKaSetCmd = new RelayCommand(param => OpenKaSet());
                }
                return _openKaSetCmd;
            }
        }
        Window KaSetWin;
        /// <summary>
        /// Open-once rule for the KA window.
        /// </summary>
        private void OpenKaSet()
        {
            if (KaSetWin == null)
            {
                KaSetWin = new KaSet();
                KaSetWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                KaSetWin.Show();
            }
            else
            {
                if (KaSetWin.IsLoaded == false)
                {
                    KaSetWin = new KaSet();
                    KaSetWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    KaSetWin.Show();
                }
            }
        }

        private string _filePath;
        public string FilePath
        {
            get
            {
                return _filePath;
            }
            private set
            {
                if (_filePath != value)
                {
                    _filePath = value;
                    OnPropertyChanged("FilePath");
                }
            }
        }
        /// <summary>
        /// Written only by PressureProbe_PropertyChanged. The private setters keep these strings
        /// read-only for the view.
        /// </summary>
        private string _pressureStr;
        public string PressureStr
        {
            get
            {
                return _pressureStr;
            }
            private set
            {
                if (_pressureStr != value)
                {
                    _pressureStr = value;
                    OnPropertyChanged("PressureStr");
                }
            }
        }
        /// <summary>
        /// Written only by TemperatureT1_PropertyChanged, formatted with the flow-rate digit count.
        /// </summary>
        private string _tempT1Str;
        public string TempT1Str
        {
            get
            {
                return _tempT1Str;
            }
            private set
            {
                if (_tempT1Str != value)
                {
                    _tempT1Str = value;
                    OnPropertyChanged("TempT1Str");
                }
            }
        }
        /// <summary>
        /// Written only by TemperatureT2_PropertyChanged, formatted with the flow-rate digit count.
        /// </summary>
        private string _tempT2Str;
        public string TempT2Str
        {
            get
            {
                return _tempT2Str;
            }
            private set
            {
                if (_tempT2Str != value)
                {
                    _tempT2Str = value;
                    OnPropertyChanged("TempT2Str");
                }
            }
        }
    }
}
