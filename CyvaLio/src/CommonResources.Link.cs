/*
 * Holds the bindable state of the device link, the Bluetooth pairing, the home page, the device
 * clock and the user level, plus small helpers for counters, units and dictionary lookups. The
 * link settings and the paired device also set DataChanged whenever they really change, while the
 * other properties only notify. CheckDeviceClock turns DeviceDateTime into the shown date,
 * refreshes the computed DeviceTime and flags a date that differs from the PC's. ChangeUserLevel
 * checks the password of the chosen level before it switches the mode flags.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using UniversalConnect;
using UniversalConnect.StdCommands;

namespace CyvaLio
{
    /// <summary>
    /// Members of the device link and the home page.
    /// </summary>
    public partial class CommonResources
    {
        /// <summary>The reduced program for the MC608 alone (MainWindowLight, own data folder).</summary>
        public bool LightMode
        {
            get { return _lightMode; }
            set { if (value != _lightMode) { _lightMode = value; OnPropertyChanged(nameof(LightMode)); } }
        }

        #region Link settings
        public int UserBaudrate
        {
            get { return _userBaudrate; }
            // DataChanged is set before the notification, so a handler of this property already
            // sees it set; the Modbus settings below and PairedDevice work the same way.
            set { if (value != _userBaudrate) { _userBaudrate = value; DataChanged = true; OnPropertyChanged(nameof(UserBaudrate)); } }
        }
        public byte UserMbAddress
        {
            get { return _userMbAddress; }
            set { if (value != _userMbAddress) { _userMbAddress = value; DataChanged = true; OnPropertyChanged(nameof(UserMbAddress)); } }
        }
        /// <summary>Milliseconds between Modbus frames (reads / writes).</summary>
        public int UserMbFramesDelay
        {
            get { return _userMbFramesDelay; }
            set { if (value != _userMbFramesDelay) { _userMbFramesDelay = value; DataChanged = true; OnPropertyChanged(nameof(UserMbFramesDelay)); } }
        }
        public int UserMbFramesDelayWr
        {
            get { return _userMbFramesDelayWr; }
            set { if (value != _userMbFramesDelayWr) { _userMbFramesDelayWr = value; DataChanged = true; OnPropertyChanged(nameof(UserMbFramesDelayWr)); } }
        }
        /// <summary>
        /// Unlike the link settings above, this flag does not set DataChanged.
        /// </summary>
        public bool SaveBrokenRows
        {
            get { return _saveBrokenRows; }
            set { if (value != _saveBrokenRows) { _saveBrokenRows = value; OnPropertyChanged(nameof(SaveBrokenRows)); } }
        }
        /// <summary>A serial port was plugged in or out.</summary>
        public bool NewCOMDetected
        {
            get { return _newCOMDetected; }
            set { if (value != _newCOMDetected) { _newCOMDetected = value; OnPropertyChanged(nameof(NewCOMDetected)); } }
        }
        /// <summary>The connection wizard may close (its choices are saved).</summary>
        public bool CloseCommand
        {
            get { return _closeCommand; }
            set { if (value != _closeCommand) { _closeCommand = value; OnPropertyChanged(nameof(CloseCommand)); } }
        }
        #endregion

        #region Bluetooth
        /// <summary>
        /// These are fixed file names, one for the paired devices and one with the .bak extension
        /// beside it.
        /// </summary>
        public string PairedDevicesFileName => "PairedDevices.xml";
        public string PairedDevicesFileNameBackup => "PairedDevices.bak";

        public BluetoothDevice PairedDevice
        {
            get { return _pairedDevice; }
            set { if (value != _pairedDevice) { _pairedDevice = value; DataChanged = true; OnPropertyChanged(nameof(PairedDevice)); } }
        }
        /// <summary>Devices found by the last scan.</summary>
        public ObservableCollection<BluetoothDevice> BluetoothDevices => _bluetoothDevices ??= new ObservableCollection<BluetoothDevice>();
        public Visibility BluetoothDeviceVisibility
        {
            get { return _bluetoothDeviceVisibility; }
            set { if (value != _bluetoothDeviceVisibility) { _bluetoothDeviceVisibility = value; OnPropertyChanged(nameof(BluetoothDeviceVisibility)); } }
        }
        /// <summary>Devices are listed by address instead of type.</summary>
        public bool ViewBTAddress
        {
            get { return _viewBTAddress; }
            set { if (value != _viewBTAddress) { _viewBTAddress = value; OnPropertyChanged(nameof(ViewBTAddress)); } }
        }
        public uint BTRowToSync
        {
            get { return _btRowToSync; }
            set { if (value != _btRowToSync) { _btRowToSync = value; OnPropertyChanged(nameof(BTRowToSync)); } }
        }
        /// <summary>A new connection time was chosen: the count-down starts again.</summary>
        public bool BTConnectionTimeNewTimeOut
        {
            get { return _btConnectionTimeNewTimeOut; }
            set { if (value != _btConnectionTimeNewTimeOut) { _btConnectionTimeNewTimeOut = value; OnPropertyChanged(nameof(BTConnectionTimeNewTimeOut)); } }
        }
        public Visibility BTConnectionTimeSpanVisibility
        {
            get { return _btConnectionTimeSpanVisibility; }
            set { if (value != _btConnectionTimeSpanVisibility) { _btConnectionTimeSpanVisibility = value; OnPropertyChanged(nameof(BTConnectionTimeSpanVisibility)); } }
        }
        /// <summary>Time left of the Bluetooth connection.</summary>
        public string BTConnectionTimeSpanToString
        {
            get { return _btConnectionTimeSpanToString; }
            set { if (value != _btConnectionTimeSpanToString) { _btConnectionTimeSpanToString = value; OnPropertyChanged(nameof(BTConnectionTimeSpanToString)); } }
        }
        #endregion

        #region Home page
        public string NewsText
        {
            get { return _newsText; }
            set { if (value != _newsText) { _newsText = value; OnPropertyChanged(nameof(NewsText)); } }
        }
        public PowerModes PowerMode
        {
            get { return _powerMode; }
            set { if (value != _powerMode) { _powerMode = value; OnPropertyChanged(nameof(PowerMode)); } }
        }
        public Visibility DiameterInsertionSetVisibility
        {
            get { return _diameterInsertionSetVisibility; }
            set { if (value != _diameterInsertionSetVisibility) { _diameterInsertionSetVisibility = value; OnPropertyChanged(nameof(DiameterInsertionSetVisibility)); } }
        }
        /// <summary>Home page buttons that write the sensor data (disabled while a write is under way).</summary>
        public bool SensorEnabled
        {
            get { return _sensorEnabled; }
            set { if (value != _sensorEnabled) { _sensorEnabled = value; OnPropertyChanged(nameof(SensorEnabled)); } }
        }
        /// <summary>The MC608 has accepted a factory write since the link started.</summary>
        public bool FactoryWriteEnabled
        {
            get { return _factoryWriteEnabled; }
            set { if (value != _factoryWriteEnabled) { _factoryWriteEnabled = value; OnPropertyChanged(nameof(FactoryWriteEnabled)); } }
        }
        public string PortMonitorErrorData
        {
            get { return _portMonitorErrorData; }
            set { if (value != _portMonitorErrorData) { _portMonitorErrorData = value; OnPropertyChanged(nameof(PortMonitorErrorData)); } }
        }

        public Visibility ErrorPresenceVisibility
        {
            get { return _errorPresenceVisibility; }
            set { if (value != _errorPresenceVisibility) { _errorPresenceVisibility = value; OnPropertyChanged(nameof(ErrorPresenceVisibility)); } }
        }
        public Visibility ErrorListVisibility
        {
            get { return _errorListVisibility; }
            set { if (value != _errorListVisibility) { _errorListVisibility = value; OnPropertyChanged(nameof(ErrorListVisibility)); } }
        }
        public Visibility NoErrorVisibility
        {
            get { return _noErrorVisibility; }
            set { if (value != _noErrorVisibility) { _noErrorVisibility = value; OnPropertyChanged(nameof(NoErrorVisibility)); } }
        }
        /// <summary>The device's active errors, as last read.</summary>
        public ObservableCollection<TargetErrors.ErrorCode> ActiveErrorsList
        {
            // The getter recreates an empty collection if null was assigned, so readers never get
            // null. The setter can swap the instance, and a binding then follows only through the
            // notification.
            get { return _activeErrorsList ??= new ObservableCollection<TargetErrors.ErrorCode>(); }
            set { if (value != _activeErrorsList) { _activeErrorsList = value; OnPropertyChanged(nameof(ActiveErrorsList)); } }
        }
        /// <summary>
        /// Clears whichever instance is current, and the getter creates one first if none exists.
        /// </summary>
        public void ActiveErrorsListClear() => ActiveErrorsList.Clear();

        /// <summary>A counter in m3 in the accumulator unit (code as the flow unit list: 2 m3, 3 L, 4 ML, 5 ft3, 6 gal, 7 bbl).</summary>
        public double TotalizerConverter(double m3, int unit)
        {
            // Codes 3 to 7 pick their own factor; 2 and any other code fall back to UT_m3. The
            // factor is applied per litre, which is why the cubic metres are first multiplied by
            // 1000: unit 3 turns 2 m3 into 2000 × UT_l.
            double perLitre = unit switch { 3 => UT_l, 4 => UT_Ml, 5 => UT_ft3, 6 => UT_gal, 7 => UT_bbl, _ => UT_m3 };
            return m3 * 1000 * perLitre;
        }
        #endregion

        #region Device clock
        public DateTime DeviceDateTime
        {
            get { return _deviceDateTime; }
            set { if (value != _deviceDateTime) { _deviceDateTime = value; OnPropertyChanged(nameof(DeviceDateTime)); } }
        }
        public string DeviceDate
        {
            get { return _deviceDate; }
            set { if (value != _deviceDate) { _deviceDate = value; OnPropertyChanged(nameof(DeviceDate)); } }
        }
        public Visibility DateTimeVisibility
        {
            get { return _dateTimeVisibility; }
            set { if (value != _dateTimeVisibility) { _dateTimeVisibility = value; OnPropertyChanged(nameof(DateTimeVisibility)); } }
        }
        /// <summary>Shown while the device's date is not the PC's.</summary>
        public Visibility ErrorDateTime
        {
            get { return _errorDateTime; }
            set { if (value != _errorDateTime) { _errorDateTime = value; OnPropertyChanged(nameof(ErrorDateTime)); } }
        }
        public void CheckDeviceClock()
        {
            // The '/' in this custom format is the current culture's date separator, whereas
            // DeviceTime formats with the invariant culture.
            DeviceDate = DeviceDateTime.ToString("dd/MM/yyyy");
            // DeviceTime is computed from DeviceDateTime and has no setter, so it is announced
            // here; without this call the shown time stays stale.
            OnPropertyChanged(nameof(DeviceTime));
            // Only the calendar dates are compared, against the PC's local date, so a time gap
            // within the same day shows no error. A DeviceDateTime that was never read keeps its
            // default date and so shows the error.
            ErrorDateTime = DeviceDateTime.Date == DateTime.Now.Date ? Visibility.Collapsed : Visibility.Visible;
        }
        #endregion

        #region User level
        public enum UserLevels { Basic, ReadOnly, Advanced, Debug, Factory }

        /// <summary>
        /// Sets the user level; the levels above Basic need their password. False (and nothing
        /// changed) on a wrong password.
        /// </summary>
        public bool ChangeUserLevel(UserLevels level, string password)
        {
            // Basic, ReadOnly and any other level get no password; Advanced, Debug and Factory
            // each map to their entry in PasswordList.
            string needed = level switch
            {
                UserLevels.Advanced => PasswordList.Advanced,
                UserLevels.Debug => PasswordList.Debug,
                UserLevels.Factory => PasswordList.Factory,
                _ => null,
            };
            // The check is an exact, case-sensitive string comparison, and it returns before any
            // flag changes.
            if (needed != null && password != needed) return false;
            // Every successful change turns MonitorMode off.
            MonitorMode = false;
            FactoryMode = level == UserLevels.Factory;
            // Factory sets only FactoryMode and ReadOnlyMode, leaving DebugMode and AdvancedMode
            // as they were; Debug likewise leaves AdvancedMode as it was.
            if (level != UserLevels.Factory)
            {
                DebugMode = level == UserLevels.Debug;
                // Trace: Basic clears both DebugMode and AdvancedMode; ReadOnly clears both as
                // well and then sets ReadOnlyMode below; Advanced clears DebugMode and sets
                // AdvancedMode.
                if (level != UserLevels.Debug) AdvancedMode = level == UserLevels.Advanced;
            }
            ReadOnlyMode = level == UserLevels.ReadOnly;
            return true;
        }
        #endregion

        #region Units
        /// <summary>
        /// Both methods return the key of the first matching pair met in enumeration, or null when
        /// none matches, since the default KeyValuePair has a null key; with duplicate values the
        /// enumeration order decides which key is returned.
        /// </summary>
        public string KeyByValueByte(Dictionary<string, byte> list, byte value) => list.FirstOrDefault(x => x.Value == value).Key;
        public string KeyByValueBool(Dictionary<string, bool> list, bool value) => list.FirstOrDefault(x => x.Value == value).Key;
        /// <summary>The unit of a description ("Cubic meters [m3]" gives "m3"); a text without one is the unit itself.</summary>
        public string ParDescripionToUnitConverter(string description)
        {
            // The last '[' and the last ']' are used, so "a [x] [m3]" gives "m3"; a null
            // description gives -1 for both and is returned as null.
            int open = description?.LastIndexOf('[') ?? -1, close = description?.LastIndexOf(']') ?? -1;
            // Trace for "Cubic meters [m3]": open is 13 and close is 16, so Substring(14, 2) gives
            // "m3". The text "[]" gives an empty string, and a ']' that comes before the '['
            // returns the text unchanged.
            return open >= 0 && close > open ? description.Substring(open + 1, close - open - 1).Trim() : description;
        }
        #endregion
    }
}
