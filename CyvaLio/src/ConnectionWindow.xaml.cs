/*
 * Code-behind for a WPF window that sets up a serial, RS-485, Modbus, IR or Bluetooth link through
 * the shared CommonResources and ConnectionManager singletons. The constructor picks which
 * controls are visible from the connection type and the available ports. The Bluetooth scan path
 * runs from BTScan_Click into the SearchDevices state machine, which gathers raw characters from
 * the dongle, splits them into lines and fills the found-devices list. Connect and Suspend both go
 * through BTStartConnect into BluetoothConnectDevice. Failed attempts are retried by a one-second
 * DispatcherTimer, and ConnectionRetryCount, NewConnectionTry and ConnectionRunning carry the
 * retry state between those calls. All handlers run on the UI thread and share these fields across
 * their awaits.
 */
using FieldVerificator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using WinForms = System.Windows.Forms;
using WPFLocalizeExtension.Engine;
using System.Windows.Threading;
using UniversalConnect;
using static UniversalConnect.commPortHandler;

namespace CyvaLio
{
    /// <summary>
    /// Logica di interazione per ConnectionWindow.xaml
    /// </summary>
    public partial class ConnectionWindow : Window
    {
        /// <summary>
        /// Drives connection retries; BluetoothConnectDevice starts it after a failed attempt, and
        /// the tick handler stops it once it has launched the next try.
        /// </summary>
        DispatcherTimer BluetoothRetryTimer;
        /// <summary>
        /// Loop condition of SearchDevices; BTScan_Click sets it true to start a scan, and
        /// BTDevices_SelectionChanged reads it to tell a running scan from a finished one.
        /// </summary>
        private bool ScanRunning = false;
        /// <summary>
        /// Current step of SearchDevices; BTScan_Click resets it to StartScan before each scan so a
        /// stale End or Error from the last scan is not reused.
        /// </summary>
        private SerachStates SearchState = SerachStates.StartScan;
        /// <summary>
        /// Last result returned by BluetoothSearchDevice, or Error when the dongle refuses to start
        /// scanning.
        /// </summary>
        private BTSearchStates ScanState = BTSearchStates.Running;
        /// <summary>
        /// Set by a failed attempt that will be retried and consumed by the timer tick, so that one
        /// tick starts exactly one new attempt.
        /// </summary>
        private bool NewConnectionTry = false;
        /// <summary>
        /// True while the Abort button is offered during retries; clearing it from BTStartConnect
        /// makes the next failed attempt end the retry loop. A connect or the end of the retries
        /// clears it too and gives the button back its Connect label.
        /// </summary>
        private bool ConnectionRunning = false;
        /// <summary>
        /// Failed attempts in the current connect sequence; a value of 0 marks the first failure,
        /// which sets up the stepped progress bar and the Abort label.
        /// </summary>
        private byte ConnectionRetryCount = 0;
        /// <summary>
        /// Baud rate remembered by BaudRateSelection_SelectionChanged; the link is restarted only
        /// when the user value differs from it and it is not 0.
        /// </summary>
        private int memUserBaudrate = 0;


        /// <summary>
        /// StartScan asks the dongle to begin, Searching polls until the result changes, End turns
        /// the collected characters into a string and Decode builds the device list; Timeout and
        /// Error only restore the controls.
        /// </summary>
        private enum SerachStates { StartScan, Searching, Decode, Timeout, Error, End };

        /// <summary>
        /// Localized texts are read once, when the window is constructed, using the culture current
        /// at that moment; a later culture change does not refresh these fields.
        /// </summary>
        private string NoPortSelectedMsg = LocalizeDictionary.Instance.GetLocalizedObject("serialPortNameNull", null, LocalizeDictionary.Instance.Culture).ToString();
        private string NoPortAvaiableMsg = LocalizeDictionary.Instance.GetLocalizedObject("serialPortUnavaiable", null, LocalizeDictionary.Instance.Culture).ToString();
        private string searchMsg = LocalizeDictionary.Instance.GetLocalizedObject("searchTxt", null, LocalizeDictionary.Instance.Culture).ToString();
        private string connectMsg = LocalizeDictionary.Instance.GetLocalizedObject("connectTxt", null, LocalizeDictionary.Instance.Culture).ToString();
        private string connectionMsg = LocalizeDictionary.Instance.GetLocalizedObject("connectionTxt", null, LocalizeDictionary.Instance.Culture).ToString();
        private string connectFailMsg = LocalizeDictionary.Instance.GetLocalizedObject("connectFailTxt", null, LocalizeDictionary.Instance.Culture).ToString();
        private string connectionFailMsg = LocalizeDictionary.Instance.GetLocalizedObject("connectionFailTxt", null, LocalizeDictionary.Instance.Culture).ToString();
        private string connectionErrorMsg = LocalizeDictionary.Instance.GetLocalizedObject("connectionErrorTxt", null, LocalizeDictionary.Instance.Culture).ToString();
        private string disconnectMsg = LocalizeDictionary.Instance.GetLocalizedObject("disconnectTxt", null, LocalizeDictionary.Instance.Culture).ToString();
        private string disconnectionMsg = LocalizeDictionary.Instance.GetLocalizedObject("disconnectionTxt", null, LocalizeDictionary.Instance.Culture).ToString();
        private string disconnectFailMsg = LocalizeDictionary.Instance.GetLocalizedObject("disconnectFailTxt", null, LocalizeDictionary.Instance.Culture).ToString();
        private string disconnectionFailMsg = LocalizeDictionary.Instance.GetLocalizedObject("disconnectionFailTxt", null, LocalizeDictionary.Instance.Culture).ToString();
        private string disconnectionRetryMsg = LocalizeDictionary.Instance.GetLocalizedObject("disconnectionRetryTxt", null, LocalizeDictionary.Instance.Culture).ToString();
        /// <summary>
        /// Title and troubleshooting text shared by every dongle failure box in the scan and
        /// connect paths.
        /// </summary>
        private string dongleErrorTitleMsg = LocalizeDictionary.Instance.GetLocalizedObject("dongleErrorTitleTxt", null, LocalizeDictionary.Instance.Culture).ToString();
        private string dongleErrorTrShMsg = LocalizeDictionary.Instance.GetLocalizedObject("dongleErrorTrShTxt", null, LocalizeDictionary.Instance.Culture).ToString();

        /// <summary>
        /// Filled by AddNewDevices after a scan and then copied into
        /// CommResources.BluetoothDevices; it is emptied before each decode.
        /// </summary>
        List<BluetoothDevice> ScanList = new List<BluetoothDevice>();

        /// <summary>
        /// Sets control visibility from the connection type chosen before the window opened, sets
        /// the port hint, prepares the retry timer and copies the stored paired devices into the
        /// bound list.
        /// </summary>
        public ConnectionWindow()
        {
            InitializeComponent();

            // Address and baud rate apply only to the bus types RS-485 and Modbus; Hidden rather
            // than Collapsed keeps their layout space.
            if ((CommResources.ConnectionType == CommonResources.ConnType.Rs485) || (CommResources.ConnectionType == CommonResources.ConnType.Modbus))
            {
                AddressLabel.Visibility = Visibility.Visible;
                AddressValue.Visibility = Visibility.Visible;
                BaudLabel.Visibility = Visibility.Visible;
                BaudRateSelection.Visibility = Visibility.Visible;
            }
            else
            {
                AddressLabel.Visibility = Visibility.Hidden;
                AddressValue.Visibility = Visibility.Hidden;
                BaudLabel.Visibility = Visibility.Hidden;
                BaudRateSelection.Visibility = Visibility.Hidden;
            }


            // With no serial port on the machine, the port box is disabled and its hint says that
            // none is available.
            if (System.IO.Ports.SerialPort.GetPortNames().Length == 0)
            {
                CommResources.ComPortSelectionHint = NoPortAvaiableMsg;
                ComPortSelection.IsEnabled = false;
            }
            else
            {
                if (CommResources.UserCommPort != "")
                {
                    // A stored port that is not the item the combo box shows is treated as not
                    // selected: for example, a stored "COM3" with no item selected clears the
                    // selection and asks for a port.
                    if (CommResources.UserCommPort != (string)ComPortSelection.SelectedItem)
                    {
                        CommResources.ComPortSelectionHint = NoPortSelectedMsg;
                        ComPortSelection.SelectedIndex = -1;
                    }
                    else
                    {
                        ComPortSelection.IsEnabled = true;
                    }
                }
                else
                {
                    // With no stored port, mode selection stays disabled until
                    // ComPortSelection_SelectionChanged enables it after a port is chosen.
                    ComPortSelection.SelectedIndex = -1;
                    CommResources.ComPortSelectionHint = NoPortSelectedMsg;

                    ComPortSelection.IsEnabled = true;
                    CommModeSelection.IsEnabled = false;
                }
            }

            if (CommResources.ConnectionType == CommonResources.ConnType.Bluetooth)
            {
                // The found-devices box stays hidden until a scan starts; Disconnect starts
                // disabled and is enabled below when a link is already up.
                ConnectionBluetooth.Visibility = Visibility.Visible;
                VisibleDevicesBox.Visibility = Visibility.Hidden;
                BTDisconnect.IsEnabled = false;
                BTSetAsDefault.IsEnabled = false;
            }
            else
            {
                ConnectionBluetooth.Visibility = Visibility.Hidden;
                VisibleDevicesBox.Visibility = Visibility.Hidden;
                BTSetAsDefault.IsEnabled = false;
            }

            // new TimeSpan(0, 0, 0, 1) is 0 days, 0 hours, 0 minutes and 1 second, so a retry
            // follows one second after a failure; Stop keeps it idle until a failure starts it.
            BluetoothRetryTimer = new DispatcherTimer();
            BluetoothRetryTimer.Tick += BluetoothRetryTimer_Tick;
            BluetoothRetryTimer.Interval = new TimeSpan(0, 0, 0, 1);
            BluetoothRetryTimer.Stop();

            // The bar stays hidden until a scan or a connect attempt shows it, and it is
            // indeterminate until the first connection failure switches it to counted steps.
            ScanBar.Visibility = Visibility.Hidden;
            ScanBar.IsIndeterminate = true;
            BTScan.Content = searchMsg;

            // The bound paired list is rebuilt from PairedDevicesList, the same rebuild done after
            // set-as-default and remove, so both lists hold the same devices in the same order.
            CommResources.BluetoothDevicesPaired.Clear();
            for (int i = 0; i < CommResources.PairedDevicesList.Count; i++)
            {
                CommResources.BluetoothDevicesPaired.Add(CommResources.PairedDevicesList[i]);
            }

            // When the link is already up as the window opens, scanning is blocked and only
            // Disconnect is offered.
            if (Connection.BluetoothConnected)
            {
                BTScan.IsEnabled = false;
                BTDisconnect.IsEnabled = true;
            }
        }
        /// <summary>
        /// Both properties forward to singletons, so connection state outlives this window.
        /// </summary>
        public CommonResources CommResources { get { return CommonResources.Instance; } }
        public ConnectionManager Connection { get { return ConnectionManager.Instance; } }

        /// <summary>
        /// Starts a retry only when NewConnectionTry is set, clearing the flag first;
        /// BluetoothConnectDevice is async void and returns at its first pending await, so the
        /// timer is stopped while that attempt is still running.
        /// </summary>
        private void BluetoothRetryTimer_Tick(object sender, EventArgs e)
        {
            if (NewConnectionTry)
            {
                NewConnectionTry = false;
                BluetoothConnectDevice();
                BluetoothRetryTimer.Stop();
            }
        }

        /// <summary>
        /// State machine run as async void from BTScan_Click. It loops until ScanRunning is false
        /// and awaits the dongle between steps, so the UI thread stays free. Setting ScanRunning
        /// false from outside, as BTScan_Click and BTDevices_SelectionChanged do, ends the loop at
        /// its next check and skips the Decode step; the scan controls are then restored.
        /// </summary>
        private async void SearchDevices()
        {
            // DevicesBuffer is handed to BluetoothSearchDevice on every Searching step, and what
            // it holds when End is reached becomes DevicesString for Decode.
            List<char> DevicesBuffer = new List<char>();
            string DevicesString = "";

            while (ScanRunning)
            {
                switch (SearchState)
                {
                    case SerachStates.StartScan:
                        // If the dongle will not start scanning, the next pass goes to Error,
                        // which only restores the controls without decoding.
                        if (await Connection.StartBluetoothScan())
                        {
                            SearchState = SerachStates.Searching;
                        }
                        else
                        {
                            ScanState = BTSearchStates.Error;
                            SearchState = SerachStates.Error;
                        }
                        break;

                    case SerachStates.Searching:
                        // Each call is awaited, so the UI thread is free between polls; the result
                        // decides the next step below.
                        ScanState = await Connection.BluetoothSearchDevice(DevicesBuffer, 10);

                        switch (ScanState)
                        {
                            // Running leaves SearchState unchanged, so the next loop pass polls
                            // the dongle again.
                            case BTSearchStates.Running: break;

                            case BTSearchStates.Timeout:
                                SearchState = SerachStates.Timeout;
                                break;

                            case BTSearchStates.Error:
                                SearchState = SerachStates.Error;
                                break;

                            case BTSearchStates.End:
                                SearchState = SerachStates.End;
                                break;
                        }
                        break;

                    // Timeout and Error end the loop without decoding, so the found list keeps
                    // whatever it held; BTScan_Click emptied it before the scan.
                    case SerachStates.Timeout:
                        ScanBar.Visibility = Visibility.Hidden;
                        VisibleDevicesBox.Visibility = Visibility.Visible;
                        BTDevicesPaired.IsEnabled = true;
                        BTScan.Content = searchMsg;
                        BTScan.IsEnabled = true;
                        ScanRunning = false;
                        break;

                    case SerachStates.Error:
                        ScanBar.Visibility = Visibility.Hidden;
                        VisibleDevicesBox.Visibility = Visibility.Visible;
                        BTDevicesPaired.IsEnabled = true;
                        BTScan.Content = searchMsg;
                        BTScan.IsEnabled = true;
                        ScanRunning = false;
                        break;

                    // End restores the controls but leaves ScanRunning true, so one more pass
                    // reaches Decode; a normal scan runs StartScan, Searching (repeated), End,
                    // Decode and then leaves the loop.
                    case SerachStates.End:
                        ScanBar.Visibility = Visibility.Hidden;
                        VisibleDevicesBox.Visibility = Visibility.Visible;
                        BTDevicesPaired.IsEnabled = true;
                        BTScan.Content = searchMsg;
                        BTScan.IsEnabled = true;
                        char[] Buff = DevicesBuffer.ToArray();
                        DevicesString = new string(Buff);
                        SearchState = SerachStates.Decode;
                        break;

                    case SerachStates.Decode:
                        // Each CR LF pair starts a new entry: "A\r\nB\r\n" splits into "A", "B"
                        // and an empty last entry, all of which go to AddNewDevices.
                        string[] DevicesArray = DevicesString.Split("\r\n");
                        ScanList.Clear();
                        // The third argument of AddNewDevices follows the filter check box; an
                        // indeterminate check box counts as unchecked.
                        if (FilterCheckBox.IsChecked.GetValueOrDefault())
                        {
                            Connection.AddNewDevices(ScanList, DevicesArray, true);
                        }
                        else
                        {
                            Connection.AddNewDevices(ScanList, DevicesArray, false);
                        }

                        // Found devices are appended to the bound list, which BTScan_Click cleared
                        // before the scan started.
                        foreach (BluetoothDevice Det in ScanList)
                        {
                            CommResources.BluetoothDevices.Add(Det);
                        }
                        ScanRunning = false;
                        break;
                }
            }
            // A scan stopped from outside leaves the loop here, so the UI is restored as on a
            // timeout.
            ScanBar.Visibility = Visibility.Hidden;
            BTDevicesPaired.IsEnabled = true;
            BTScan.Content = searchMsg;
            BTScan.IsEnabled = true;
        }

        /// <summary>
        /// While a scan runs, a click only asks it to stop and disables the button until
        /// SearchDevices re-enables it. Otherwise the dongle port is opened if needed, the connect
        /// controls and selection are cleared, any open link is stopped, the dongle is put into
        /// programming mode with the scan duration, and SearchDevices starts.
        /// </summary>
        private async void BTScan_Click(object sender, RoutedEventArgs e)
        {
            if (ScanRunning)
            {
                ScanRunning = false;
                BTScan.IsEnabled = false;
            }
            else
            {
                Connection.CheckBluetoothPort();

                if (!Connection.BluetoothRunning)
                {
                    // If the dongle port cannot be opened, the user sees the troubleshooting box,
                    // the Bluetooth connection is closed in Restart mode and the paired selection
                    // is cleared before returning.
                    if (!Connection.OpenBluetoothCom())
                    {
                        MessageBox.Show(dongleErrorTrShMsg, dongleErrorTitleMsg, MessageBoxButton.OK, MessageBoxImage.Error);
                        await Connection.CloseBluetoothConnection(ConnectionManager.DisconnectionMode.Restart);
                        BTDevicesPaired.SelectedItem = null;
                        return;
                    }
                }

                BTConnect.IsEnabled = false;
                BTSuspend.IsEnabled = false;
                BTSuspend.IsEnabled = false;
                CommResources.BluetoothDevices.Clear();
                // Clearing the chosen device here keeps Connect and Remove from acting on a device
                // from the previous list.
                DeviceToPair = null;
                BTSetAsDefault.IsEnabled = false;
                BTRemoveDevice.IsEnabled = false;

                // Any open link is stopped and closed before the dongle is reconfigured for
                // scanning.
                if (Connection.Status != ConnectionManager.ConnectionStatus.Closed)
                {
                    Connection.Stop();
                    Connection.Close();
                }
                
                if (await Connection.SetBluetoothProgrammingMode())
                {
                    // The scan duration is sent to the dongle as text.
                    if (await Connection.SetBluetoothScan(CommResources.BTScanDuration.ToString()))
                    {
                        ScanBar.IsIndeterminate = true;
                        ScanBar.Visibility = Visibility.Visible;
                        VisibleDevicesBox.Visibility = Visibility.Visible;
                        BTDevicesPaired.IsEnabled = false;
                        BTScan.IsEnabled = false;
                        ScanRunning = true;
                        SearchState = SerachStates.StartScan;
                        ScanState = BTSearchStates.Running;
                        // SearchDevices is async void and not awaited, so the click handler
                        // returns while the scan continues; the three fields above are set just
                        // before so the loop starts clean.
                        this.SearchDevices();
                    }
                    else
                    {
                        MessageBox.Show(dongleErrorTrShMsg, dongleErrorTitleMsg, MessageBoxButton.OK, MessageBoxImage.Error);
                        await Connection.CloseBluetoothConnection(ConnectionManager.DisconnectionMode.Restart);
                        BTDevicesPaired.SelectedItem = null;
                    }
                }
                else
                {
                    MessageBox.Show(dongleErrorTrShMsg, dongleErrorTitleMsg, MessageBoxButton.OK, MessageBoxImage.Error);
                    await Connection.CloseBluetoothConnection(ConnectionManager.DisconnectionMode.Restart);
                    BTDevicesPaired.SelectedItem = null;
                }                
            }
        }

        /// <summary>
        /// GoToSuspendMode false selects the full connection branch in BluetoothConnectDevice;
        /// BTSuspend_Click sets it true and shares the same path.
        /// </summary>
        private void BTConnect_Click(object sender, RoutedEventArgs e)
        {
            CommResources.GoToSuspendMode = false;
            BTStartConnect();            
        }

        private async void BTStartConnect()
        {
            // While retries are pending, a press acts as Abort: it only relabels and disables the
            // buttons, and a retry already scheduled by the timer still runs.
            if (ConnectionRunning)
            {
                ConnectionRunning = false;
                BTConnect.Content = " Connect ";
                BTConnect.IsEnabled = false;
                BTSuspend.IsEnabled = false;
                return;
            }

            // Nothing happens without a chosen device; the dongle checks that follow mirror those
            // in BTScan_Click.
            if (DeviceToPair != null)
            {
                Connection.CheckBluetoothPort();

                if (!Connection.BluetoothRunning)
                {
                    if (!Connection.OpenBluetoothCom())
                    {
                        MessageBox.Show(dongleErrorTrShMsg, dongleErrorTitleMsg, MessageBoxButton.OK, MessageBoxImage.Error);
                        await Connection.CloseBluetoothConnection(ConnectionManager.DisconnectionMode.Restart);
                        BTDevicesPaired.SelectedItem = null;
                        return;
                    }
                }

                BTConnect.IsEnabled = false;
                BTSuspend.IsEnabled = false;
                BTScan.IsEnabled = false;
                BTSetAsDefault.IsEnabled = false;
                BTRemoveDevice.IsEnabled = false;

                if (Connection.Status != ConnectionManager.ConnectionStatus.Closed)
                {
                    Connection.Stop();
                    Connection.Close();
                }
                
                // The retry count is reset here so the first failure of this sequence sets up the
                // stepped progress bar and the Abort button.
                if (await Connection.SetBluetoothProgrammingMode())
                {
                    ConnectionRetryCount = 0;
                    ScanBar.IsIndeterminate = true;
                    ScanBar.Visibility = Visibility.Visible;
                    this.BluetoothConnectDevice();
                }
                else
                {
                    MessageBox.Show(dongleErrorTrShMsg, dongleErrorTitleMsg, MessageBoxButton.OK, MessageBoxImage.Error);
                    await Connection.CloseBluetoothConnection(ConnectionManager.DisconnectionMode.Restart);
                    BTScan.IsEnabled = true;
                    BTDevicesPaired.SelectedItem = null;
                }
            }
        }

        /// <summary>
        /// Makes one connection attempt to DeviceToPair and acts on its outcome; BTStartConnect
        /// calls it once, and later calls come from the retry timer.
        /// </summary>
        private async void BluetoothConnectDevice()
        {
            Connection.Message = "Starting BT Connection...";
            Connection.BluetoothStartConnection(DeviceToPair);
            ConnectionState State = await Connection.BluetoothConnect();

            switch (State)
            {
                // Both modes clear the Abort state, mark the link connected and start the
                // connection manager; suspend mode then removes the device from the found list and
                // keeps scanning available, while normal mode stores it as the paired device and
                // offers Disconnect.
                case ConnectionState.Connected:
                    ConnectionRunning = false;
                    BTConnect.Content = " Connect ";
                    BTConnect.IsEnabled = false;
                    BTSuspend.IsEnabled = false;
                    BTScan.IsEnabled = true;
                    Connection.BluetoothConnected = true;
                    // This name comes from the paired device stored before this attempt (the one
                    // being connected when none was paired yet); the suspend branch never updates it.
                    CommResources.LastDeviceConnectedName = (CommResources.PairedDevice ?? DeviceToPair).Name;
                    CommResources.BluetoothDeviceVisibility = Visibility.Visible;

                    if (CommResources.GoToSuspendMode)
                    {
                        BTScan.IsEnabled = true;
                        ScanBar.Visibility = Visibility.Hidden;
                        // Removing the device from the found list means it is not offered again
                        // after a suspend connection.
                        CommResources.BluetoothDevices.Remove(DeviceToPair);
                    }
                    else
                    {
                        UIElements.Instance.ConnectState = UIElements.ConnInfo.Stop;
                        BTScan.IsEnabled = false;
                        BTDisconnect.IsEnabled = true;
                        // The connected device becomes the stored paired device and is added to or
                        // updated in the pair list.
                        CommResources.PairedDevice = DeviceToPair;
                        CommResources.UpdatePairList(DeviceToPair);
                        VisibleDevicesBox.Visibility = Visibility.Hidden;
                        ScanBar.Visibility = Visibility.Hidden;
                    }
                    Connection.Start();

                    break;


                // Error and NoCarrier share the retry logic and differ only in the message shown
                // when the retries end.
                case ConnectionState.Error:

                case ConnectionState.NoCarrier:
                    // On the first failure the bar switches to counted steps from 0 to 5 and
                    // Connect becomes Abort, so the user can stop the retries.
                    if (ConnectionRetryCount == 0)
                    {
                        ScanBar.IsIndeterminate = false;
                        ScanBar.Value = 0;
                        ScanBar.Maximum = 5;
                        BTConnect.Content = " Abort ";
                        BTConnect.IsEnabled = true;
                        BTSuspend.IsEnabled = true;
                        ConnectionRunning = true;
                    }

                    // The post-increment compares the old count: failures with counts 0 to 4
                    // schedule a retry, and the failure seen at count 5 ends it, so a sequence
                    // makes at most six attempts and the bar reaches 5. ConnectionRunning false,
                    // set by an Abort press, ends it earlier.
                    if ((ConnectionRetryCount++ >= 5) || (ConnectionRunning == false))
                    {
                        ScanBar.Visibility = Visibility.Hidden;
                        ConnectionRetryCount = 0;
                        ConnectionRunning = false;
                        BTConnect.Content = " Connect ";
                        BTConnect.IsEnabled = true;
                        BTSuspend.IsEnabled = true;
                        BTScan.IsEnabled = true;
                        // The pending attempt is aborted on the connection manager before the
                        // failure message is shown.
                        Connection.BluetoothAbortConnection();

                        if (State == ConnectionState.NoCarrier)
                        {
                            MessageBox.Show(connectionFailMsg, connectFailMsg, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }

                        if (State == ConnectionState.Error)
                        {
                            MessageBox.Show(connectionErrorMsg, connectFailMsg, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                    }
                    else
                    {
                        // Otherwise the next attempt is flagged for the timer, which fires one
                        // second later, and the bar advances one step.
                        NewConnectionTry = true;
                        ScanBar.Value = ScanBar.Value + 1;
                        BluetoothRetryTimer.Start();
                    }

                    break;
            }

        }

        /// <summary>
        /// The mode is read from CommResources.ConnectionType, not from the event arguments;
        /// selection events raised while the XAML is still loading are ignored by the IsInitialized
        /// check.
        /// </summary>
        private void CommModeSelection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (this.IsInitialized)
            {
                if (CommResources.ConnectionType == CommonResources.ConnType.Bluetooth)
                {
                    AddressLabel.Visibility = Visibility.Hidden;
                    AddressValue.Visibility = Visibility.Hidden;
                    BaudLabel.Visibility = Visibility.Hidden;
                    BaudRateSelection.Visibility = Visibility.Hidden;
                    ConnectionBluetooth.Visibility = Visibility.Visible;

                    // The ConnectionModbus panel is touched only in advanced mode, and Modbus is
                    // the only mode that shows it.
                    if (CommResources.AdvancedMode)
                    {
                        ConnectionModbus.Visibility = Visibility.Hidden;
                    }

                    // Switching to any of the four modes handled here hides the found-devices box;
                    // a new scan shows it again.
                    if (BTDevices != null)
                    {
                        VisibleDevicesBox.Visibility = Visibility.Hidden;
                    }
                }

                if (CommResources.ConnectionType == CommonResources.ConnType.Rs485)
                {
                    BaudLabel.Visibility = Visibility.Visible;
                    BaudRateSelection.Visibility = Visibility.Visible;
                    AddressLabel.Visibility = Visibility.Visible;
                    AddressValue.Visibility = Visibility.Visible;

                    if(CommResources.AdvancedMode)
                    {                        
                        ConnectionModbus.Visibility = Visibility.Hidden;
                    }

                    if (ConnectionBluetooth != null)
                    {
                        ConnectionBluetooth.Visibility = Visibility.Hidden;
                    }

                    if (BTDevices != null)
                    {
                        VisibleDevicesBox.Visibility = Visibility.Hidden;
                    }
                }

                // IR needs neither an address nor a baud rate, so both are hidden.
                if (CommResources.ConnectionType == CommonResources.ConnType.IrCom)
                {
                    BaudLabel.Visibility = Visibility.Hidden;
                    BaudRateSelection.Visibility = Visibility.Hidden;
                    AddressLabel.Visibility = Visibility.Hidden;
                    AddressValue.Visibility = Visibility.Hidden;

                    if (CommResources.AdvancedMode)
                    {
                        ConnectionModbus.Visibility = Visibility.Hidden;
                    }

                    if (ConnectionBluetooth != null)
                    {
                        ConnectionBluetooth.Visibility = Visibility.Hidden;
                    }

                    if (BTDevices != null)
                    {
                        VisibleDevicesBox.Visibility = Visibility.Hidden;
                    }
                }

                // Modbus shows address and baud rate like RS-485 and additionally shows the Modbus
                // panel in advanced mode.
                if (CommResources.ConnectionType == CommonResources.ConnType.Modbus)
                {
                    BaudLabel.Visibility = Visibility.Visible;
                    BaudRateSelection.Visibility = Visibility.Visible;
                    AddressLabel.Visibility = Visibility.Visible;
                    AddressValue.Visibility = Visibility.Visible;

                    if (CommResources.AdvancedMode)
                    {
                        ConnectionModbus.Visibility = Visibility.Visible;
                    }

                    if (ConnectionBluetooth != null)
                    {
                        ConnectionBluetooth.Visibility = Visibility.Hidden;
                    }

                    if (BTDevices != null)
                    {
                        VisibleDevicesBox.Visibility = Visibility.Hidden;
                    }
                }
            }
        }

        /// <summary>
        /// The button is disabled first so it cannot be pressed again while the close is awaited;
        /// after success or the replug prompt it stays disabled, and scanning is offered again.
        /// </summary>
        private async void BTDisconnect_Click(object sender, RoutedEventArgs e)
        {
            BTDisconnect.IsEnabled = false;

            if (await Connection.CloseBluetoothConnection(ConnectionManager.DisconnectionMode.Normal))
            {
                UIElements.Instance.ShowSystemMSG(disconnectionMsg);
                BTConnect.IsEnabled = false;
                BTSuspend.IsEnabled = false;
                BTSetAsDefault.IsEnabled = false;
                BTRemoveDevice.IsEnabled = false;
                BTScan.IsEnabled = true;
                BTDevicesPaired.SelectedItem = null;
                Connection.Stop();
            }
            else
            {
                // When a normal close fails, the user is asked to replug the dongle, and the
                // controls are then reset as if the close had succeeded.
                if (MessageBox.Show("Please unconnect Bluetooth Dongle\r\nthan reconnect it and click OK", "Disconnection Failed", MessageBoxButton.OK, MessageBoxImage.Error) == MessageBoxResult.OK)
                {
                    BTConnect.IsEnabled = false;
                    BTSuspend.IsEnabled = false;
                    BTSetAsDefault.IsEnabled = false;
                    BTRemoveDevice.IsEnabled = false;
                    BTScan.IsEnabled = true;
                    BTDevicesPaired.SelectedItem = null;
                    PairedDevicesBox.IsEnabled = true;
                    Connection.Stop();
                }
            }
        }

        /// <summary>
        /// Device chosen in either list; Connect, Suspend, Set as default and Remove all act on it,
        /// and BTScan_Click clears it.
        /// </summary>
        private BluetoothDevice DeviceToPair;

        /// <summary>
        /// Acts only on a non-empty paired list. With a link up, only Disconnect is offered;
        /// otherwise Connect, Suspend, Set as default and Remove are enabled for the chosen device.
        /// Any exception in the block is swallowed, leaving the buttons as they were.
        /// </summary>
        private void BTDevicesPaired_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.IsInitialized && CommResources.BluetoothDevicesPaired != null && CommResources.BluetoothDevicesPaired.Count > 0)
            {
                try
                {
                    if (BTDevicesPaired.SelectedItem != null)
                    {
                        DeviceToPair = (BluetoothDevice)BTDevicesPaired.SelectedItem;

                        if (Connection.BluetoothConnected)
                        {
                            BTConnect.IsEnabled = false;
                            BTSuspend.IsEnabled = false;
                            BTDisconnect.IsEnabled = true;
                            BTSetAsDefault.IsEnabled = false;
                            BTRemoveDevice.IsEnabled = false;
                            BTScan.IsEnabled = false;

                        }
                        else
                        {
                            BTConnect.IsEnabled = true;
                            BTSuspend.IsEnabled = true;
                            BTDisconnect.IsEnabled = false;
                            BTSetAsDefault.IsEnabled = true;
                            BTRemoveDevice.IsEnabled = true;
                        }
                    }
                }
                catch
                { }
            }
        }

        /// <summary>
        /// The button is enabled only right after a paired device is chosen. Every stored entry is
        /// written back: for example, with three stored devices and one address match, one is saved
        /// as last paired and two as not, in three database updates. Several entries with the same
        /// address would all be marked.
        /// </summary>
        private void BTSetAsDefault_Click(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < CommResources.PairedDevicesList.Count; i++)
            {
                if (CommResources.PairedDevicesList[i].Address.Equals(DeviceToPair.Address))
                {
                    CommResources.PairedDevicesList[i].LastPaired = true;
                    SqLiteDataAccess.Instance.UpdateBluetoothDeviceLastPaired(CommResources.PairedDevicesList[i]);
                }
                else
                {
                    CommResources.PairedDevicesList[i].LastPaired = false;
                    SqLiteDataAccess.Instance.UpdateBluetoothDeviceLastPaired(CommResources.PairedDevicesList[i]);
                }
            }

            // The bound list is rebuilt so it shows the changed LastPaired flags.
            CommResources.BluetoothDevicesPaired.Clear();

            for (int i = 0; i < CommResources.PairedDevicesList.Count; i++)
            {
                CommResources.BluetoothDevicesPaired.Add(CommResources.PairedDevicesList[i]);
            }

            // DataChanged records that the stored device list was modified.
            CommResources.DataChanged = true;
            BTSetAsDefault.IsEnabled = false;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Device readiness is updated from the current settings before the window closes.
            CommResources.UpdateDeviceReady();
            this.Close();
        }

        /// <summary>Writes the settings file with the values shown.</summary>
        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            CommResources.SaveCfgFilesCmd();
        }

        private void BaudRateSelection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only IR and RS-485 restart the link on a baud change; Modbus and Bluetooth are left
            // as they are.
            if(CommResources.ConnectionType == CommonResources.ConnType.IrCom || CommResources.ConnectionType == CommonResources.ConnType.Rs485)
            {
                if (CommResources.UserBaudrate != memUserBaudrate && memUserBaudrate != 0)
                {
                    memUserBaudrate = CommResources.UserBaudrate;
                    Connection.Close();
                    Connection.Start();
                }
            }

            
        }

        /// <summary>
        /// During a scan, choosing a device whose name contains "MC_" stops the scan and disables
        /// the button until SearchDevices ends. That ends it before Decode, so the scan lists
        /// nothing new.
        /// </summary>
        private void BTDevices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.IsInitialized && CommResources.BluetoothDevices != null && CommResources.BluetoothDevices.Count > 0)
            {
                if (ScanRunning)
                {
                    // The selected item is kept even when the scan goes on, so Connect can use it
                    // after the scan ends.
                    DeviceToPair = (BluetoothDevice)BTDevices.SelectedItem;

                    // A cleared selection (SelectedItem null) leaves the scan running.
                    if (DeviceToPair?.Name.Contains("MC_") == true)
                    {
                        ScanRunning = false;
                        BTScan.IsEnabled = false;
                    }
                }
                else
                {
                    try
                    {
                        DeviceToPair = (BluetoothDevice)BTDevices.SelectedItem;
                        BTConnect.IsEnabled = true;
                        BTSuspend.IsEnabled = true;
                        BTRemoveDevice.IsEnabled = false;
                        BTSetAsDefault.IsEnabled = false;
                    }
                    catch
                    { }
                }
            }
        }

        /// <summary>
        /// The device is removed by reference from the stored list, so a device chosen in the found
        /// grid is not removed; its rows in the database are deleted by address.
        /// </summary>
        private void BTRemoveDevice_Click(object sender, RoutedEventArgs e)
        {
            // Without a chosen device the click does nothing.
            if(DeviceToPair != null)
            {
                CommResources.PairedDevicesList.Remove(DeviceToPair);
                SqLiteDataAccess.Instance.RemoveBluetoothDevice(DeviceToPair);

                // The bound list is rebuilt from the stored list so the removed device disappears
                // from the paired grid.
                CommResources.BluetoothDevicesPaired.Clear();

                for (int i = 0; i < CommResources.PairedDevicesList.Count; i++)
                {
                    CommResources.BluetoothDevicesPaired.Add(CommResources.PairedDevicesList[i]);
                }

                CommResources.DataChanged = true;
                BTRemoveDevice.IsEnabled = false;
            }
        }

        private void BTSuspend_Click(object sender, RoutedEventArgs e)
        {
            // GoToSuspendMode true makes a successful connection take the suspend branch of
            // BluetoothConnectDevice.
            CommResources.GoToSuspendMode = true;
            BTStartConnect();
        }

        /// <summary>
        /// Once a port is chosen, mode selection is enabled; for Bluetooth the dongle port is
        /// reopened with its name marked unknown, and for IR or RS-485 the IR port is opened. The
        /// Bluetooth panel is shown only when the dongle port opens.
        /// </summary>
        private void ComPortSelection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.IsInitialized && CommResources.UserCommPort != null)
            {
                CommModeSelection.IsEnabled = true;

                if (CommResources.ConnectionType == CommonResources.ConnType.Bluetooth)
                {
                    // The running flag is cleared before OpenBluetoothCom so the dongle is treated
                    // as not open on the newly chosen port.
                    if (Connection.BluetoothRunning)
                    {
                        Connection.BluetoothRunning = false;
                    }

                    Connection.DongleNameUnknown = true;

                    if (Connection.OpenBluetoothCom())
                    {
                        ConnectionBluetooth.Visibility = Visibility.Visible;

                        if (BTDevices != null)
                        {
                            VisibleDevicesBox.Visibility = Visibility.Hidden;
                        }
                    }
                }

                // IR and RS-485 share the same port opening call, and both hide the Bluetooth
                // panel.
                if (CommResources.ConnectionType == CommonResources.ConnType.IrCom ||
                    CommResources.ConnectionType == CommonResources.ConnType.Rs485)
                {
                    Connection.OpenIrCom();

                    if (ConnectionBluetooth != null)
                    {
                        ConnectionBluetooth.Visibility = Visibility.Hidden;
                    }

                    if (BTDevices != null)
                    {
                        VisibleDevicesBox.Visibility = Visibility.Hidden;
                    }
                }
            }
        }
    }
}
