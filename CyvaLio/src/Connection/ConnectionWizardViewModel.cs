/*
 * Backs a connection setup window. It lists serial ports, the connection modes allowed for the
 * last device type and Bluetooth devices, and writes the user's choice into the shared
 * CommonResources settings. The constructor reads the stored settings, picks which selectors show
 * (a fixed Modbus layout in light mode) and subscribes to CommonResources so that newly detected
 * ports refresh the list. SearchDevices prepares the Bluetooth dongle through ConnectionManager.
 * ScanDevices then runs a state loop, driven by the SearchState and ScanRunning fields, that polls
 * for results and rebuilds the device list. SaveConnection copies the choice back and saves the
 * configuration files.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Controls;
using System.Threading;
using System.IO.Ports;
using Microsoft.Win32;
using UniversalConnect;
using UniversalConnect.Memory;
using System.Linq;
using CommResources = CyvaLio.CommonResources;
using PelneTia;
using CyvaLio.Utility;
using CyvaLio.Modbus;

namespace CyvaLio.Connection
{
    public class ConnectionWizardViewModel : ObservableObject
    {
        /// <summary>
        /// Steps of the ScanDevices loop. StartScan leads to Searching, which ends in Timeout,
        /// Error or End, and only End moves on to Decode.
        /// </summary>
        private enum SerachStates { StartScan, Searching, Decode, Timeout, Error, End }

        /// <summary>
        /// The localized texts are read once, when the instance is built, using the culture current
        /// at that moment, so a later culture change does not update them.
        /// </summary>
        private string NoPortSelectedMsg = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject(
        "serialPortNameNull", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture).ToString();
        private string NoPortAvaiableMsg = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject(
            "serialPortUnavaiable", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture).ToString();
        /// <summary>
        /// Backing field for the lazily created shared instance returned by Instance.
        /// </summary>
        private static ConnectionWizardViewModel _instance;
        /// <summary>
        /// Holds the distinct port names from the last refresh that found any ports; SerialPortsCom
        /// wraps this list.
        /// </summary>
        private IList<string> SerialPortsList = new List<string>();
        private ICommand _saveConnectionCmd;
        private bool _saveConnectionEnabled;
        private ICommand _searchDevicesCmd;
        private bool _closeButtonEnabled;
        private ICommand _refreshPortNameCmd;
        private CollectionView _serialPortsCom;
        private Parameters.RunningKeys _lastDeviceConnectedType;
        private Visibility _lightModeVisibility;
        private Visibility _commModeSelectionVisibility;
        private Visibility _comPortSelectionVisibility;
        private Visibility _baudRateSelectionVisibility;
        private Visibility _addressSelectionVisibility;
        private Visibility _btDeviceSelectionVisibility;
        private Visibility _connectionStatusVisibility;
        private CommonResources.ConnType _connectionType;
        private string _userCommPort;
        private int _userBaudrate;
        private CollectionView _commModes;
        private CollectionView _devicesPaired;
        private BluetoothDevice _deviceToConnect;
        private Visibility _scanBarVisibility;
        private bool _scanBarIsIndeterminate;
        private bool _searchDevicesEnabled;
        /// <summary>
        /// Current step of the ScanDevices loop; SearchDevices resets it to StartScan before
        /// starting the loop.
        /// </summary>
        private SerachStates SearchState;
        /// <summary>
        /// Holds the last result ConnectionManager reported for the Bluetooth search, which decides
        /// the next SearchState.
        /// </summary>
        private commPortHandler.BTSearchStates ScanState;
        /// <summary>
        /// Keeps the ScanDevices loop going. Setting it false, from a loop state or from
        /// SearchDevices while a scan runs, ends the loop at its next condition check.
        /// </summary>
        private bool ScanRunning;
        /// <summary>
        /// Devices decoded from the latest scan.
        /// </summary>
        private List<BluetoothDevice> ScanList = new();
        /// <summary>
        /// Maps display name to connection mode for the modes allowed with the last device type;
        /// CommModes wraps it.
        /// </summary>
        private Dictionary<string, CommonResources.ConnType> CommModeList;
        /// <summary>
        /// Maps display text to device for the device combo box. It is built from the stored paired
        /// devices in the constructor and replaced after any scan that finds devices.
        /// </summary>
        private Dictionary<string, BluetoothDevice> DevicesPairedList;

        /// <summary>
        /// The title and troubleshooting text are used by each of the error message boxes in
        /// SearchDevices.
        /// </summary>
        private string dongleErrorTitleMsg = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject(
            "dongleErrorTitleTxt", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture).ToString();
        private string dongleErrorTrShMsg = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject(
            "dongleErrorTrShTxt", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture).ToString();

        /// <summary>
        /// Creates the view model on first read and returns that same object on every later read.
        /// </summary>
        public static ConnectionWizardViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new ConnectionWizardViewModel();
                return _instance;
            }
        }

        /// <summary>
        /// Builds the initial window state from CommonResources. RefreshPortName runs first, so if
        /// the stored port was empty, or only one port exists, CommResources.UserCommPort already
        /// holds that port when it is read below. ConnectionType is assigned before UserBaudrate,
        /// so the rate forced by the ConnectionType setter is replaced by the stored one; for
        /// example, IrCom sets 76800, then a stored 9600 overwrites it. UserCommPort is assigned
        /// after SaveConnectionEnabled is set false, and its setter turns saving back on when the
        /// stored port is not null.
        /// </summary>
        public ConnectionWizardViewModel()
        {
            RefreshPortName();
            SaveConnectionEnabled = false;
            ConnectionStatusVisibility = Visibility.Hidden;
            CloseButtonEnabled = true;
            SearchDevicesEnabled = true;
            CommResources.CloseCommand = false;

            // Light mode hides the mode selector and fixes both the device type and the connection
            // to Modbus, leaving only port and baud rate visible.
            if (CommonResources.Instance.LightMode == true)
            {
                LightModeVisibility = Visibility.Collapsed;
                CommModeSelectionVisibility = Visibility.Collapsed;
                ComPortSelectionVisibility = Visibility.Visible;
                BaudRateSelectionVisibility = Visibility.Visible;
                BTDeviceSelectionVisibility = Visibility.Hidden;
                ScanBarVisibility = Visibility.Hidden;

                LastDeviceConnectedType = Parameters.RunningKeys.Modbus;
                ConnectionType = CommonResources.ConnType.Modbus;
                UserCommPort = CommResources.UserCommPort;
                UserBaudrate = CommResources.UserBaudrate;
            }
            else
            {
                LightModeVisibility = Visibility.Visible;
                CommModeSelectionVisibility = Visibility.Hidden;
                ComPortSelectionVisibility = Visibility.Hidden;
                BaudRateSelectionVisibility = Visibility.Hidden;
                BTDeviceSelectionVisibility = Visibility.Hidden;
                ScanBarVisibility = Visibility.Hidden;

                // When this value differs from the current one, its setter rebuilds CommModes and
                // makes the mode and port selectors visible, replacing the Hidden values set just
                // above.
                LastDeviceConnectedType = CommResources.LastDeviceConnectedType;
                ConnectionType = CommResources.ConnectionType;
                UserCommPort = CommResources.UserCommPort;
                UserBaudrate = CommResources.UserBaudrate;
            }

            // The paired list is built only when CommResources holds paired devices; otherwise
            // DevicesPaired stays null until a scan finds devices.
            if (CommResources.PairedDevicesList.Count != 0)
            {
                DevicesPairedList = new Dictionary<string, BluetoothDevice>();
                // Counts devices without a name: the first unnamed one becomes NoName1, the next
                // NoName2, and named devices do not advance it. The new name is written into the
                // shared device object itself.
                int i = 1;

                foreach (var bts in CommResources.PairedDevicesList)
                {
                    if (bts.Name == "" || bts.Name == string.Empty)
                    {
                        bts.Name = "NoName" + i;
                        i++;
                    }

                    string Value;
                    // This type label is used in the display text only while the address view is
                    // off; types other than MC406 and MUT7000 show as Unknown.
                    switch (bts.Device)
                    {
                        case BluetoothDevice.DeviceTypes.MC406:
                            Value = "MC406";
                            break;
                        case BluetoothDevice.DeviceTypes.MUT7000:
                            Value = "MUT7000/M10";
                            break;
                        default:
                            Value = "Unknown";
                            break;
                    }

                    // The display text is the name followed by either the visible address or the
                    // type label in brackets; for example, a device named Pump of type MC406 shows
                    // as "Pump [MC406]".
                    if (CommResources.ViewBTAddress == true)
                        Value = bts.Name + " [" + bts.AddressVis + "]";
                    else
                        Value = bts.Name + " [" + Value + "]";

                    // Dictionary.Add throws on a repeated key, so a later device with the same
                    // display text is dropped and the first one is kept.
                    try
                    {
                        DevicesPairedList.Add(Value, bts);
                    }
                    catch { }
                }
                DevicesPaired = new CollectionView(DevicesPairedList);
            }
            // Preselects the stored paired device, whether or not a list was built above.
            DeviceToConnect = CommResources.PairedDevice;

            CommModeList = new Dictionary<string, CommonResources.ConnType>();
            // Only NewCOMDetected is acted on by this handler.
            CommResources.PropertyChanged += new PropertyChangedEventHandler(CommResources_PropertyChanged);
        }

        /// <summary>
        /// Refreshes the port list when CommonResources reports a new COM port, then clears the
        /// flag so the next detection can be signalled again.
        /// </summary>
        private void CommResources_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "NewCOMDetected")
            {
                if (CommResources.NewCOMDetected)
                {
                    RefreshPortName();
                    CommResources.NewCOMDetected = false;
                }
            }
        }

        #region SaveConnection
        /// <summary>
        /// The command is created on first read and reused afterwards; it runs SaveConnection.
        /// </summary>
        public ICommand SaveConnectionCmd
        {
            get
            {
                if (_saveConnectionCmd == null)
                {
                    _saveConnectionCmd = new RelayCommand(param => this.SaveConnection());
                }
                return _saveConnectionCmd;
            }
        }

        /// <summary>
        /// Writes the chosen device type, mode, port and baud rate into CommonResources and saves
        /// the configuration files. The Bluetooth device is stored only in Bluetooth mode, and only
        /// after the save call. It then sets CloseCommand, which the constructor cleared, and
        /// enables the link on ConnectionManager.
        /// </summary>
        private void SaveConnection()
        {
            CommResources.LastDeviceConnectedType = this.LastDeviceConnectedType;
            CommResources.ConnectionType = this.ConnectionType;
            CommResources.UserCommPort = this.UserCommPort;
            CommResources.UserBaudrate = this.UserBaudrate;
            CommResources.SaveCfgFilesCmd();

            if (this.ConnectionType == CommonResources.ConnType.Bluetooth)
                CommResources.PairedDevice = this.DeviceToConnect;

            SaveConnectionEnabled = true;
            CloseButtonEnabled = true;
            CommResources.CloseCommand = true;

            this.Connection.LinkEnabled = true;
        }

        /// <summary>
        /// Completion handler that toggles the connection through ConnectionManager and turns
        /// saving off again.
        /// </summary>
        private void ResetCOMBoard_Completed(object sender, CommandCompletedEventArgs e)
        {
            this.Connection.ToggleConnection();

            SaveConnectionEnabled = false;
            CloseButtonEnabled = true;
        }

        /// <summary>
        /// The setter raises PropertyChanged only when the value changes. The other bound
        /// properties below follow the same pattern, except ConnectionType.
        /// </summary>
        public bool SaveConnectionEnabled
        {
            get { return _saveConnectionEnabled; }
            set
            {
                if (value != _saveConnectionEnabled)
                {
                    _saveConnectionEnabled = value;
                    OnPropertyChanged("SaveConnectionEnabled");
                }
            }
        }
        #endregion

        #region SearchDevices
        public ICommand SearchDevicesCmd
        {
            get
            {
                if (_searchDevicesCmd == null)
                {
                    _searchDevicesCmd = new RelayCommand(param => this.SearchDevices());
                }
                return _searchDevicesCmd;
            }
        }

        /// <summary>
        /// Acts as a toggle for the search button. While a scan runs, it only clears ScanRunning
        /// and disables the button. Otherwise it makes sure the dongle port is open, clears the
        /// previous results, closes any open device connection, puts the dongle in programming
        /// mode, sets the scan duration and starts ScanDevices. Each failure shows the dongle error
        /// box and closes the Bluetooth connection in Restart mode.
        /// </summary>
        private async void SearchDevices()
        {
            // The chosen port and baud rate reach CommResources before any scan work, even when
            // the scan later fails.
            CommResources.UserCommPort = UserCommPort;
            CommResources.UserBaudrate = UserBaudrate;

            if (ScanRunning == true)
            {
                ScanRunning = false;
                SearchDevicesEnabled = false;
            }
            else
            {
                #region   
                this.Connection.CheckBluetoothPort();
                if (this.Connection.BluetoothRunning == false)
                {
                    // Retries once: if opening fails, the port is closed and opened again, and
                    // only a second failure shows the error and returns.
                    if (!this.Connection.OpenBluetoothCom())
                    {
                        this.Connection.CloseCom();
                        if (!this.Connection.OpenBluetoothCom())
                        {
                            MessageBox.Show(dongleErrorTrShMsg, dongleErrorTitleMsg, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                            await this.Connection.CloseBluetoothConnection(ConnectionManager.DisconnectionMode.Restart);
                            return;
                        }
                    }
                }
                #endregion

                // The previous results are cleared here, so a scan that ends in Timeout or Error
                // leaves BluetoothDevices empty.
                SaveConnectionEnabled = false;
                CommResources.BluetoothDevices.Clear();

                // Any open device connection is stopped and closed before the dongle is switched
                // into programming mode.
                if (this.Connection.Status != ConnectionManager.ConnectionStatus.Closed)
                {
                    this.Connection.Stop();
                    this.Connection.Close();
                }

                if (await this.Connection.SetBluetoothProgrammingMode() == true)
                {
                    // The scan duration is passed as the string form of
                    // CommResources.BTScanDuration.
                    if (await this.Connection.SetBluetoothScan(CommResources.BTScanDuration.ToString()) == true)
                    {
                        // Shows the busy bar and disables the search button; ScanDevices restores
                        // both when it reaches Timeout, Error or End.
                        ScanBarIsIndeterminate = true;
                        ScanBarVisibility = Visibility.Visible;
                        SearchDevicesEnabled = false;
                        ScanRunning = true;

                        SearchState = SerachStates.StartScan;
                        ScanState = commPortHandler.BTSearchStates.Running;
                        // ScanDevices is not awaited, so its loop continues on its own after this
                        // method returns.
                        ScanDevices();
                    }
                    else
                    {
                        MessageBox.Show(dongleErrorTrShMsg, dongleErrorTitleMsg, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                        await this.Connection.CloseBluetoothConnection(ConnectionManager.DisconnectionMode.Restart);
                    }
                }
                else
                {
                    MessageBox.Show(dongleErrorTrShMsg, dongleErrorTitleMsg, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                    await this.Connection.CloseBluetoothConnection(ConnectionManager.DisconnectionMode.Restart);
                }
            }
        }

        /// <summary>
        /// A state loop that runs while ScanRunning is true. Each pass handles one SearchState:
        /// start the scan, poll for results, end the scan, or decode the collected text into
        /// devices. Timeout and Error end the loop without decoding. End joins the collected
        /// characters, and the following pass decodes them. Timeout, Error and End make the same UI
        /// changes.
        /// </summary>
        private async void ScanDevices()
        {
            // The same buffer is passed to every BluetoothSearchDevice poll and turned into one
            // string at End; because it is local, each scan starts with it empty.
            List<char> DevicesBuffer = new();
            string DevicesString = "";

            while (ScanRunning == true)
            {
                switch (SearchState)
                {
                    case SerachStates.StartScan:
                        if (await this.Connection.StartBluetoothScan() == true)
                            SearchState = SerachStates.Searching;
                        else
                        {
                            ScanState = commPortHandler.BTSearchStates.Error;
                            SearchState = SerachStates.Error;
                        }
                        break;

                    case SerachStates.Searching:
                        // Any result other than Running moves to the matching state. A result that
                        // is none of Timeout, Error or End leaves SearchState at Searching, so
                        // polling goes on in the next pass.
                        ScanState = await this.Connection.BluetoothSearchDevice(DevicesBuffer, 10);
                        if (ScanState != commPortHandler.BTSearchStates.Running)
                        {
                            if (ScanState == commPortHandler.BTSearchStates.Timeout)
                                SearchState = SerachStates.Timeout;
                            else if (ScanState == commPortHandler.BTSearchStates.Error)
                                SearchState = SerachStates.Error;
                            else if (ScanState == commPortHandler.BTSearchStates.End)
                                SearchState = SerachStates.End;
                        }
                        break;

                    // Ends the scan without decoding, re-enabling search and save and showing the
                    // connection status.
                    case SerachStates.Timeout:
                        ScanBarVisibility = Visibility.Collapsed;
                        SearchDevicesEnabled = true;
                        SaveConnectionEnabled = true;
                        ConnectionStatusVisibility = Visibility.Visible;
                        ScanRunning = false;
                        break;

                    case SerachStates.Error:
                        ScanBarVisibility = Visibility.Collapsed;
                        SearchDevicesEnabled = true;
                        SaveConnectionEnabled = true;
                        ConnectionStatusVisibility = Visibility.Visible;
                        ScanRunning = false;
                        break;

                    // ScanRunning stays true here, so the loop makes one more pass, into Decode.
                    case SerachStates.End:
                        ScanBarVisibility = Visibility.Collapsed;
                        SearchDevicesEnabled = true;
                        SaveConnectionEnabled = true;
                        ConnectionStatusVisibility = Visibility.Visible;

                        DevicesString = new string(DevicesBuffer.ToArray());
                        SearchState = SerachStates.Decode;
                        break;

                    case SerachStates.Decode:
                        #region
                        // The scan output is treated as lines separated by CR LF, and
                        // AddNewDevices turns them into devices in ScanList.
                        var LinesList = DevicesString.Split("\r\n");
                        ScanList.Clear();
                        this.Connection.AddNewDevices(ScanList, LinesList, false);

                        // ScanList is a field that is emptied before each decode. Every device it
                        // holds is copied into BluetoothDevices, which SearchDevices empties
                        // before each scan.
                        foreach (var s in ScanList)
                        {
                            CommResources.BluetoothDevices.Add(s);
                        }

                        // When nothing was found, DevicesPaired keeps its earlier content.
                        // Otherwise the list is replaced by this scan's devices only, dropping the
                        // stored paired devices from it.
                        if (ScanList.Count != 0)
                        {
                            DevicesPairedList = new Dictionary<string, BluetoothDevice>();
                            int i = 1;

                            foreach (var bts in ScanList)
                            {
                                try
                                {
                                    // Unnamed devices are numbered from NoName1 again within each
                                    // scan, as in the constructor.
                                    if (bts.Name == "" || bts.Name == string.Empty)
                                    {
                                        bts.Name = "NoName" + i;
                                        i++;
                                    }

                                    string Value;
                                    // Unlike the constructor's list, each entry ends with a space
                                    // and the RSSI, e.g. "Pump [MC406] " followed by the RSSI
                                    // value; the type label appears only while the address view is
                                    // off.
                                    if (CommResources.ViewBTAddress == true)
                                        Value = bts.Name + " [" + bts.AddressVis + "] " + bts.RSSI;
                                    else
                                    {
                                        switch (bts.Device)
                                        {
                                            case BluetoothDevice.DeviceTypes.MC406:
                                                Value = "MC406";
                                                break;
                                            case BluetoothDevice.DeviceTypes.MUT7000:
                                                Value = "MUT7000/M10";
                                                break;
                                            default:
                                                Value = "Unknown";
                                                break;
                                        }

                                        Value = bts.Name + " [" + Value + "] " + bts.RSSI;
                                    }
                                    // This Add sits inside the try, so a duplicate display text
                                    // drops the later device and the loop goes on.
                                    DevicesPairedList.Add(Value, bts);
                                }
                                catch { }
                            }

                            DevicesPaired = new CollectionView(DevicesPairedList);
                        }

                        // Ends the loop after a single decode pass.
                        ScanRunning = false;
                        #endregion
                        break;
                }
            }
        }
        /// <summary>
        /// Enable state of the close button; the constructor, SaveConnection and the reset
        /// completion handler set it true.
        /// </summary>
        public bool CloseButtonEnabled
        {
            get { return _closeButtonEnabled; }
            set
            {
                if (value != _closeButtonEnabled)
                {
                    _closeButtonEnabled = value;
                    OnPropertyChanged("CloseButtonEnabled");
                }
            }
        }
        #endregion

        #region serialPortsNameCom
        public ICommand RefreshPortNameCmd
        {
            get
            {
                if (_refreshPortNameCmd == null)
                {
                    _refreshPortNameCmd = new RelayCommand(param => this.RefreshPortName());
                }
                return _refreshPortNameCmd;
            }
        }

        /// <summary>
        /// Reads the serial port names from the system. With none found, it disables port
        /// selection, shows the no-port hint and keeps the previous list. Otherwise it rebuilds the
        /// list without duplicates. It picks the first port when there is only one or when no port
        /// was stored; for example, COM1 and COM4 with an empty stored port select COM1. The choice
        /// goes to CommResources.UserCommPort, not to this view model's UserCommPort.
        /// </summary>
        public void RefreshPortName()
        {
            string[] ArrayComPortsNames = SerialPort.GetPortNames();

            if ((ArrayComPortsNames == null) || (ArrayComPortsNames.Length == 0))
            {
                this.CommResources.ComPortSelectionHint = NoPortAvaiableMsg;
                this.CommResources.ComPortSelectionEnabled = false;
            }
            else
            {
                // This branch is reached only with at least one name, so SerialPortsList[0] below
                // exists.
                SerialPortsList.Clear();

                foreach (string p in ArrayComPortsNames)
                {
                    if (!SerialPortsList.Contains(p))
                    {
                        SerialPortsList.Add(p);
                    }
                }
                SerialPortsCom = new CollectionView(SerialPortsList);

                // A single port always wins over the stored one; for example, with COM2 stored and
                // only COM5 present, COM5 is selected.
                if ((SerialPortsCom.Count == 1) || (this.CommResources.UserCommPort == ""))
                {
                    this.CommResources.UserCommPort = SerialPortsList[0];
                }
                this.CommResources.ComPortSelectionEnabled = true;
            }
        }

        /// <summary>
        /// Each successful refresh assigns a new CollectionView, so the reference always differs
        /// and the view is notified every time.
        /// </summary>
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
        #endregion

        #region ConnectionMode
        /// <summary>
        /// Changing the device type rebuilds the allowed modes. MUT5000 and MUT6000 allow IrCom and
        /// Bluetooth, MC406 allows Rs485 and Bluetooth, and Modbus allows Modbus and IrCom; any
        /// other type leaves the list empty. Outside light mode it also shows the mode and port
        /// selectors. Assigning the current value does nothing, so nothing is rebuilt.
        /// </summary>
        public Parameters.RunningKeys LastDeviceConnectedType
        {
            get { return _lastDeviceConnectedType; }
            set
            {
                if (value != _lastDeviceConnectedType)
                {
                    _lastDeviceConnectedType = value;

                    // The dictionary is null on the first call from the constructor, which assigns
                    // the field only afterwards.
                    if (CommModeList != null)
                    {
                        CommModeList.Clear();
                    }
                    else
                        CommModeList = new Dictionary<string, CommonResources.ConnType>();

                    switch (_lastDeviceConnectedType)
                    {
                        case Parameters.RunningKeys.MUT5000:
                            CommModeList.Add("IrCom", CommonResources.ConnType.IrCom);
                            CommModeList.Add("Bluetooth", CommonResources.ConnType.Bluetooth);
                            break;
                        case Parameters.RunningKeys.MUT6000:
                            CommModeList.Add("IrCom", CommonResources.ConnType.IrCom);
                            CommModeList.Add("Bluetooth", CommonResources.ConnType.Bluetooth);
                            break;
                        case Parameters.RunningKeys.MC406:
                            CommModeList.Add("Rs485", CommonResources.ConnType.Rs485);
                            CommModeList.Add("Bluetooth", CommonResources.ConnType.Bluetooth);
                            break;
                        case Parameters.RunningKeys.Modbus:
                            CommModeList.Add("Modbus", CommonResources.ConnType.Modbus);
                            CommModeList.Add("IrCom", CommonResources.ConnType.IrCom);
                            break;
                    }

                    // A new view is created on each rebuild, so the bound combo box is notified of
                    // the refilled dictionary.
                    CommModes = new CollectionView(CommModeList);

                    if (CommonResources.Instance.LightMode == false)
                    {
                        CommModeSelectionVisibility = Visibility.Visible;
                        ComPortSelectionVisibility = Visibility.Visible;
                    }
                    OnPropertyChanged("LastDeviceConnectedType");
                }
            }
        }
        #endregion

        #region VisibilitySettings
        /// <summary>
        /// Collapsed in light mode and Visible otherwise, as chosen in the constructor.
        /// </summary>
        public Visibility LightModeVisibility
        {
            get { return _lightModeVisibility; }
            set
            {
                if (value != _lightModeVisibility)
                {
                    _lightModeVisibility = value;
                    OnPropertyChanged("LightModeVisibility");
                }
            }
        }
        public Visibility CommModeSelectionVisibility
        {
            get { return _commModeSelectionVisibility; }
            set
            {
                if (value != _commModeSelectionVisibility)
                {
                    _commModeSelectionVisibility = value;
                    OnPropertyChanged("CommModeSelectionVisibility");
                }
            }
        }
        public Visibility ComPortSelectionVisibility
        {
            get { return _comPortSelectionVisibility; }
            set
            {
                if (value != _comPortSelectionVisibility)
                {
                    _comPortSelectionVisibility = value;
                    OnPropertyChanged("ComPortSelectionVisibility");
                }
            }
        }

        public Visibility BaudRateSelectionVisibility
        {
            get { return _baudRateSelectionVisibility; }
            set
            {
                if (value != _baudRateSelectionVisibility)
                {
                    _baudRateSelectionVisibility = value;
                    OnPropertyChanged("BaudRateSelectionVisibility");
                }
            }
        }

        public Visibility AddressSelectionVisibility
        {
            get { return _addressSelectionVisibility; }
            set
            {
                if (value != _addressSelectionVisibility)
                {
                    _addressSelectionVisibility = value;
                    OnPropertyChanged("AddressSelectionVisibility");
                }
            }
        }

        public Visibility BTDeviceSelectionVisibility
        {
            get { return _btDeviceSelectionVisibility; }
            set
            {
                if (value != _btDeviceSelectionVisibility)
                {
                    _btDeviceSelectionVisibility = value;
                    OnPropertyChanged("BTDeviceSelectionVisibility");
                }
            }
        }

        public Visibility ConnectionStatusVisibility
        {
            get { return _connectionStatusVisibility; }
            set
            {
                if (value != _connectionStatusVisibility)
                {
                    _connectionStatusVisibility = value;
                    OnPropertyChanged("ConnectionStatusVisibility");
                }
            }
        }
        #endregion

        #region UserComboBox
        /// <summary>
        /// Unlike the other setters, this one runs and notifies even when the value is unchanged.
        /// Each mode decides which of the baud rate, Bluetooth device and address selectors is
        /// visible. IrCom forces 76800 baud and Bluetooth forces 115200, while Rs485 and Modbus
        /// keep the current rate and show the baud selector. Any mode not listed changes only the
        /// stored value.
        /// </summary>
        public CommonResources.ConnType ConnectionType
        {
            get { return _connectionType; }
            set
            {
                _connectionType = value;

                switch (_connectionType)
                {
                    case CommonResources.ConnType.IrCom:
                        BaudRateSelectionVisibility = Visibility.Hidden;
                        BTDeviceSelectionVisibility = Visibility.Hidden;
                        AddressSelectionVisibility = Visibility.Hidden;
                        UserBaudrate = 76800;
                        break;
                    case CommonResources.ConnType.Rs485:
                        BaudRateSelectionVisibility = Visibility.Visible;
                        BTDeviceSelectionVisibility = Visibility.Hidden;
                        AddressSelectionVisibility = Visibility.Hidden;
                        break;
                    case CommonResources.ConnType.Bluetooth:
                        BaudRateSelectionVisibility = Visibility.Hidden;
                        BTDeviceSelectionVisibility = Visibility.Visible;
                        AddressSelectionVisibility = Visibility.Hidden;
                        UserBaudrate = 115200;
                        break;
                    case CommonResources.ConnType.Modbus:
                        BaudRateSelectionVisibility = Visibility.Visible;
                        BTDeviceSelectionVisibility = Visibility.Hidden;
                        AddressSelectionVisibility = Visibility.Visible;
                        break;
                }
                OnPropertyChanged("ConnectionType");
            }
        }
        /// <summary>
        /// Any change, from the user or from the constructor, enables saving and shows the
        /// connection status.
        /// </summary>
        public string UserCommPort
        {
            get { return _userCommPort; }
            set
            {
                if (value != _userCommPort)
                {
                    _userCommPort = value;
                    SaveConnectionEnabled = true;
                    ConnectionStatusVisibility = Visibility.Visible;

                    OnPropertyChanged("UserCommPort");
                }
            }
        }
        /// <summary>
        /// Apart from user input, the ConnectionType setter writes this value for IrCom and
        /// Bluetooth.
        /// </summary>
        public int UserBaudrate
        {
            get { return _userBaudrate; }
            set
            {
                if (value != _userBaudrate)
                {
                    _userBaudrate = value;

                    OnPropertyChanged("UserBaudrate");
                }
            }
        }

        public CollectionView CommModes
        {
            get { return _commModes; }
            set
            {
                if (value != _commModes)
                {
                    _commModes = value;
                    OnPropertyChanged("CommModes");
                }
            }
        }

        /// <summary>
        /// Entries are key-value pairs of display text and device, taken from DevicesPairedList.
        /// </summary>
        public CollectionView DevicesPaired
        {
            get { return _devicesPaired; }
            set
            {
                if (value != _devicesPaired)
                {
                    _devicesPaired = value;
                    OnPropertyChanged("DevicesPaired");
                }
            }
        }

        /// <summary>
        /// SaveConnection copies this selection into CommResources only in Bluetooth mode.
        /// </summary>
        public BluetoothDevice DeviceToConnect
        {
            get { return _deviceToConnect; }
            set
            {
                if (value != _deviceToConnect)
                {
                    _deviceToConnect = value;
                    OnPropertyChanged("DeviceToConnect");
                }
            }
        }
        #endregion

        #region Bluetooth
        /// <summary>
        /// SearchDevices makes the bar visible when a scan starts, and the end states of
        /// ScanDevices collapse it.
        /// </summary>
        public Visibility ScanBarVisibility
        {
            get { return _scanBarVisibility; }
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
            get { return _scanBarIsIndeterminate; }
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
        /// Disabled for the length of a scan, and also when SearchDevices is used to stop one; the
        /// Timeout, Error and End states re-enable it.
        /// </summary>
        public bool SearchDevicesEnabled
        {
            get { return _searchDevicesEnabled; }
            set
            {
                if (value != _searchDevicesEnabled)
                {
                    _searchDevicesEnabled = value;
                    OnPropertyChanged("SearchDevicesEnabled");
                }
            }
        }
        #endregion

        #region Instance Objects
        /// <summary>
        /// Each getter returns the shared Instance of its type, so bindings through this view model
        /// reach the same objects as the rest of the program.
        /// </summary>
        public SkinData ActiveSkin
        {
            get { return SkinData.Instance; }
        }

        public UIElements UserInterface
        {
            get { return UIElements.Instance; }
        }

        public Parameters DeviceParameters
        {
            get { return Parameters.Instance; }
        }

        public CommonResources CommResources
        {
            get { return CommonResources.Instance; }
        }

        public ReadOnlyParameters DeviceMeasures
        {
            get { return ReadOnlyParameters.Instance; }
        }

        public ConnectionManager Connection
        {
            get { return ConnectionManager.Instance; }
        }

        public OperationDialogParams OperationDialogParams
        {
            get { return OperationDialogParams.Instance; }
        }

        public WebUpdateService UpdateService
        {
            get { return WebUpdateService.Instance; }
        }

        public MC608 MC608_Device
        {
            get { return MC608.Instance; }
        }
        #endregion
    }
}
