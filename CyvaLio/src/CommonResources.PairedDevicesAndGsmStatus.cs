/*
 * Holds the paired Bluetooth device list and a large set of bindable GSM, SMS and e-mail schedule
 * state on the shared CommonResources object. Paired devices sit in PairedDevicesList. They are
 * loaded either from an XML file or from the SQLite store through SqLiteDataAccess, and are copied
 * into the observable BluetoothDevicesPaired collection that the UI binds to. UpdatePairList flags
 * the matched device as LastPaired, clears the flag on every other address, and writes each change
 * to the database. CheckOldPairedDevicesFile imports a legacy XML file into the database once and
 * then renames it. The other settable properties are change-notifying wrappers over backing
 * fields: each setter writes its field and calls OnPropertyChanged only when the value differs,
 * and a few also update a visibility, the signal display or the DataChanged flag.
 */
using System;

namespace CyvaLio
{
    public partial class CommonResources : ObservableObject
    {
        /// <summary>
        /// Paired devices list
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<UniversalConnect.BluetoothDevice> BluetoothDevicesPaired
        {
            // Created on first read and never replaced, so every binding sees the same instance.
            // LoadBtPairedDevices and UpdatePairList refresh it with Clear and Add, which raise
            // collection-change events, not a property change.
            get
            {
                if (_bluetoothDevicesPaired == null)
                {
                    _bluetoothDevicesPaired = new System.Collections.ObjectModel.ObservableCollection<UniversalConnect.BluetoothDevice>();
                }
                return _bluetoothDevicesPaired;
            }
        }

        /// <summary>
        /// Save paired devices
        /// </summary>
        public void SavePairedDevices()
        {
            // The base folder and the two names are joined by plain string concatenation, so any
            // path separators must already be part of DataSolutionPath or PairedDevicesFileName.
            // LoadPairedDevices builds the same path, so saving and loading use one file.
            string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + DataSolutionPath + PairedDevicesFileName;

            // Serializes as List<BluetoothDevice>, the same type that LoadPairedDevices and
            // CheckOldPairedDevicesFile deserialize, so all three share one XML layout.
            System.Xml.Serialization.XmlSerializer writer =
                new System.Xml.Serialization.XmlSerializer(typeof(System.Collections.Generic.List<UniversalConnect.BluetoothDevice>));
            try
            {
                // A StreamWriter built from a path alone overwrites any existing file, so the file
                // holds only the current PairedDevicesList, and an empty list writes an empty XML
                // list.
                System.IO.TextWriter fileOut = new System.IO.StreamWriter(path);
                writer.Serialize(fileOut, PairedDevicesList);
                fileOut.Close();
            }
            catch(Exception exc)
            {
                // Errors from opening or writing appear in a message box only when CommExcEnable
                // is set; otherwise they are dropped and the method returns as if it had saved.
                if(CommExcEnable)
                {
                    System.Windows.MessageBox.Show(exc.Message);
                }
            }
        }

        /// <summary>
        /// Load paired devices
        /// </summary>
        /// <param name="_restoreMode"></param>
        public void LoadPairedDevices(RestoreMode _restoreMode)
        {
            // Same concatenated path as SavePairedDevices, so whatever was last saved is what gets
            // read here.
            string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + DataSolutionPath + PairedDevicesFileName;

            // An AllData restore empties the in-memory list and writes that empty list back at
            // once, overwriting the file, so in this mode the file is never read and PairedDevice
            // is left as it was.
            if (_restoreMode == RestoreMode.AllData)
            {
                PairedDevicesList.Clear();
                SavePairedDevices();
                return;
            }

            // With no file, nothing changes: PairedDevicesList, PairedDevice and
            // LastDeviceConnectedName keep their current values.
            if (System.IO.File.Exists(path))
            {
                System.Xml.Serialization.XmlSerializer reader =
                    new System.Xml.Serialization.XmlSerializer(typeof(System.Collections.Generic.List<UniversalConnect.BluetoothDevice>));

                try
                {
                    // If opening the reader throws, the outer catch handles it and the loop below
                    // still runs over whatever PairedDevicesList already held.
                    System.IO.TextReader fileIn = new System.IO.StreamReader(path);
                    try
                    {
                        // The deserialized list replaces PairedDevicesList as a whole; if
                        // Deserialize throws, the assignment never happens and the previous list
                        // stays.
                        PairedDevicesList = (System.Collections.Generic.List<UniversalConnect.BluetoothDevice>)reader.Deserialize(fileIn);
                        fileIn.Close();
                    }
                    catch (Exception exc)
                    {
                        // Closed in the catch as well, so a file that fails to parse is released
                        // before any message is shown.
                        fileIn.Close();
                        if (CommExcEnable)
                        {
                            System.Windows.MessageBox.Show(exc.Message);
                        }
                    }          
                }
                catch (Exception exc)
                {
                    if (CommExcEnable)
                    {
                        System.Windows.MessageBox.Show(exc.Message);
                    }
                }

                // Runs even when reading failed, rebuilding AddressVis for the list that was
                // already held. Only PairedDevicesList is touched here; the bound
                // BluetoothDevicesPaired collection is not refilled by this method.
                for (int idx = 0; idx < PairedDevicesList.Count; idx++)
                {
                    // Splits the Address into six two-character groups joined by colons. For
                    // example, A1B2C3D4E5F6 becomes A1:B2:C3:D4:E5:F6. Address must have at least
                    // 12 characters: a shorter one makes Substring throw, nothing here catches it,
                    // and characters past the twelfth are dropped.
                    PairedDevicesList[idx].AddressVis = PairedDevicesList[idx].Address.Substring(0, 2) + ":" +
                                                        PairedDevicesList[idx].Address.Substring(2, 2) + ":" +
                                                        PairedDevicesList[idx].Address.Substring(4, 2) + ":" +
                                                        PairedDevicesList[idx].Address.Substring(6, 2) + ":" +
                                                        PairedDevicesList[idx].Address.Substring(8, 2) + ":" +
                                                        PairedDevicesList[idx].Address.Substring(10, 2);
                    // Each flagged entry overwrites PairedDevice in turn, so when several are
                    // flagged the last one in list order wins. With none flagged, PairedDevice and
                    // LastDeviceConnectedName are left unchanged.
                    if (PairedDevicesList[idx].LastPaired == true)
                    {
                        PairedDevice = PairedDevicesList[idx];
                        LastDeviceConnectedName = PairedDevice.Name;
                    }
                }
            }
        }

        /// <summary>
        /// Check old paired devices file to import name
        /// </summary>
        public void CheckOldPairedDevicesFile()
        {
            // The live file and the backup sit in the same folder; the existence of the backup
            // name is what marks the import as done.
            string tmp = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string path = tmp + DataSolutionPath + PairedDevicesFileName;
            string _path = tmp + DataSolutionPath + PairedDevicesFileNameBackup;
            // Starts empty, so a failed read leaves nothing to import and the loop below does no
            // work.
            System.Collections.Generic.List<UniversalConnect.BluetoothDevice> dataList = new System.Collections.Generic.List<UniversalConnect.BluetoothDevice>();

            // With no old file, or with the backup left by an earlier import, there is nothing to
            // import and nothing is renamed.
            if (System.IO.File.Exists(path) && !System.IO.File.Exists(_path))
            {
                System.Xml.Serialization.XmlSerializer reader =
                    new System.Xml.Serialization.XmlSerializer(typeof(System.Collections.Generic.List<UniversalConnect.BluetoothDevice>));

                try
                {
                    // Failures while opening go to the outer catch and failures while parsing go
                    // to the inner one; either way dataList stays empty and the rename still
                    // follows.
                    System.IO.TextReader fileIn = new System.IO.StreamReader(path);
                    try
                    {
                        // The parsed list is used only for the import and does not replace
                        // PairedDevicesList, so the in-memory paired list is not changed by this
                        // method.
                        dataList = (System.Collections.Generic.List<UniversalConnect.BluetoothDevice>)reader.Deserialize(fileIn);
                        fileIn.Close();
                    }
                    catch (Exception exc)
                    {
                        fileIn.Close();
                        if (CommExcEnable)
                        {
                            System.Windows.MessageBox.Show(exc.Message);
                        }
                    }
                }
                catch (Exception exc)
                {
                    if (CommExcEnable)
                    {
                        System.Windows.MessageBox.Show(exc.Message);
                    }
                }

                // After this loop the file is renamed to the backup name, so a later call finds no
                // file and imports nothing again. The rename also happens when deserialization
                // failed and dataList is still empty, so a file that can't be read is moved aside
                // without importing anything.
                for (int idx = 0; idx < dataList.Count; idx++)
                {
                    // Uses the same colon formatting as LoadPairedDevices, so imported entries
                    // carry the same AddressVis as entries loaded from XML. An Address shorter
                    // than 12 characters throws here; that exception leaves the method before the
                    // rename, so the old file stays where it is.
                    dataList[idx].AddressVis = dataList[idx].Address.Substring(0, 2) + ":" +
                                                dataList[idx].Address.Substring(2, 2) + ":" +
                                                dataList[idx].Address.Substring(4, 2) + ":" +
                                                dataList[idx].Address.Substring(6, 2) + ":" +
                                                dataList[idx].Address.Substring(8, 2) + ":" +
                                                dataList[idx].Address.Substring(10, 2);
                    // update database
                    SqLiteDataAccess.AddBluetoothDevice(dataList[idx]);
                }

                // save backup file
                System.IO.File.Move(path, _path);
            }
        }

        /// <summary>
        /// Load paired Bt devices
        /// </summary>
        public void LoadBtPairedDevices()
        {
            // The current list is emptied and then replaced by the list that GetBtDevicesList
            // returns when called with null; from here on the database is the source of
            // PairedDevicesList.
            PairedDevicesList.Clear();
            PairedDevicesList = SqLiteDataAccess.GetBtDevicesList(null);
            // The observable collection is emptied and refilled in the same order, so the UI shows
            // exactly the entries of PairedDevicesList.
            BluetoothDevicesPaired.Clear();
            
            for (int idx = 0; idx < PairedDevicesList.Count; idx++)
            {
                // An empty database result leaves BluetoothDevicesPaired empty, because the clear
                // above always runs before this loop.
                BluetoothDevicesPaired.Add(PairedDevicesList[idx]);
            }

            // Same rule as in LoadPairedDevices: the last flagged entry becomes PairedDevice, and
            // with none flagged the previous PairedDevice stays. AddressVis is not computed in
            // this method.
            for (int idx = 0; idx < PairedDevicesList.Count; idx++)
            {
                if (PairedDevicesList[idx].LastPaired == true)
                {
                    PairedDevice = PairedDevicesList[idx];
                    LastDeviceConnectedName = PairedDevice.Name;
                }
            }
        }

        /// <summary>
        /// Update the paired list
        /// </summary>
        /// <param name="NewDevice"></param>
        /// <returns>true if list changed</returns>
        public bool UpdatePairList(UniversalConnect.BluetoothDevice NewDevice)
        {
            // ret reports whether BluetoothDevicesPaired has to be rebuilt and is the return
            // value; NotFound stays true unless some entry's Address matches NewDevice.Address.
            bool ret = false;
            bool NotFound = true;

            // A single pass marks the matching entry and clears LastPaired on every other entry,
            // writing each change to the database. After the call only entries with NewDevice's
            // address carry the flag.
            for (int idx = 0; idx < PairedDevicesList.Count; idx++)
            {
                // The comparison uses string Equals, which is ordinal and case-sensitive, so
                // A1B2C3D4E5F6 and a1b2c3d4e5f6 count as different devices. Equals is called on
                // the stored Address, so stored entries need a non-null Address.
                if (PairedDevicesList[idx].Address.Equals(NewDevice.Address))
                {
                    // Already the last paired device: nothing is written and ret stays false
                    // unless the name check below finds a change.
                    if(PairedDevicesList[idx].LastPaired)
                    {
                        NotFound = false;
                        ret = false;
                    }
                    else
                    {
                        // Example: the list is [X flagged, Y not] and NewDevice has Y's address
                        // and name. At X the else branch clears its flag; at Y this branch sets
                        // it. Both changes go to the database, ret becomes true and the collection
                        // is rebuilt.
                        PairedDevicesList[idx].LastPaired = true;
                        SqLiteDataAccess.Instance.UpdateBluetoothDeviceLastPaired(PairedDevicesList[idx]);
                        NotFound = false;
                        ret = true;
                    }

                    // check also name changed
                    if (!PairedDevicesList[idx].Name.Equals(NewDevice.Name))
                    {
                        PairedDevicesList[idx].Name = NewDevice.Name;
                        SqLiteDataAccess.Instance.UpdateBluetoothDeviceName(PairedDevicesList[idx]);
                        ret = true;
                    }
                }
                else
                {
                    // Clearing another device's flag does not set ret by itself, so ret depends
                    // only on the matched entry and on whether a new device was added.
                    if (PairedDevicesList[idx].LastPaired)
                    {
                        PairedDevicesList[idx].LastPaired = false;
                        SqLiteDataAccess.Instance.UpdateBluetoothDeviceLastPaired(PairedDevicesList[idx]);
                    }

                }

            }

            // update memory list
            if (NotFound)
            {
                // An unknown address is appended as the new last paired device and inserted into
                // the database. Because no entry matched, the loop above has already cleared every
                // other flag, so this is the only flagged entry.
                NewDevice.LastPaired = true;
                PairedDevicesList.Add(NewDevice);
                SqLiteDataAccess.AddBluetoothDevice(NewDevice);
                ret = true;
            }

            // The bound collection is rebuilt only when ret is true, by clearing it and re-adding
            // every entry, so its order follows PairedDevicesList and a newly added device appears
            // last.
            if(ret)
            {
                BluetoothDevicesPaired.Clear();
                for (int idx = 0; idx < PairedDevicesList.Count; idx++)
                {
                    BluetoothDevicesPaired.Add(PairedDevicesList[idx]);
                }
            }

            return ret;
        }

        #region GSM

        /// <summary>
        /// Gets or sets the GSM module presence message
        /// </summary>
        public string GSM_ModulePresenceMsg
        {
            get
            {
                return _gsm_ModulePresenceMsg;
            }

            set
            {
                // String != compares contents, so assigning equal text raises no PropertyChanged.
                // The name passed to OnPropertyChanged must match the property name for bindings
                // to update, and this holds for every setter below.
                if (value != _gsm_ModulePresenceMsg)
                {
                    _gsm_ModulePresenceMsg = value;
                    OnPropertyChanged("GSM_ModulePresenceMsg");
                }
            }
        }


        /// <summary>
        /// Gets or sets if power error is present
        /// </summary>
        public bool GSM_PowerError
        {
            get
            {
                return _gsm_powerError;
            }

            set
            {
                // As with the other flags here, a notification goes out only on a real change, so
                // writing the same value again leaves bound views untouched.
                if (value != _gsm_powerError)
                {
                    _gsm_powerError = value;
                    OnPropertyChanged("GSM_PowerError");
                }
            }
        }

        /// <summary>
        /// Gets or sets if gsm pin error is present
        /// </summary>
        public bool GSM_PinError
        {
            get
            {
                return _gsm_pinError;
            }

            set
            {
                if (value != _gsm_pinError)
                {
                    _gsm_pinError = value;
                    OnPropertyChanged("GSM_PinError");
                }
            }
        }

        /// <summary>
        /// Gets or sets if gsm sim miss error is present
        /// </summary>
        public bool GSM_SimMissError
        {
            get
            {
                return _gsm_simMissError;
            }

            set
            {
                // The error flags are independent: setting one does not clear or set any other, so
                // each must be reset on its own.
                if (value != _gsm_simMissError)
                {
                    _gsm_simMissError = value;
                    OnPropertyChanged("GSM_SimMissError");
                }
            }
        }

        /// <summary>
        /// Gets or sets if gsm sim lock error is present
        /// </summary>
        public bool GSM_SimLockError
        {
            get
            {
                return _gsm_simLockError;
            }

            set
            {
                if (value != _gsm_simLockError)
                {
                    _gsm_simLockError = value;
                    OnPropertyChanged("GSM_SimLockError");
                }
            }
        }

        /// <summary>
        /// Gets the 1st level(full) GSM battery voltage
        /// </summary>
        public float GSM_BatteryVoltage_Full
        {
            get
            {
                // The three levels are fixed, read-only and ordered full 3.55 > mid 3.50 > low
                // 3.4. Nothing in this file compares them with GSM_BatteryVoltage.
                return 3.55f;
            }
        }

        /// <summary>
        /// Gets the 2nd level(mid) GSM battery voltage
        /// </summary>
        public float GSM_BatteryVoltage_Mid
        {
            get
            {
                return 3.50f;
            }
        }

        /// <summary>
        /// Gets the 3rd level (low) GSM battery voltage
        /// </summary>
        public float GSM_BatteryVoltage_Low
        {
            get
            {
                return 3.4f;
            }
        }

        /// <summary>
        /// Gets or sets battery voltage level
        /// </summary>
        public float GSM_BatteryVoltage
        {
            get
            {
                return _gsm_batteryVoltage;
            }

            set
            {
                // Float values are compared exactly, so any difference, even in the last bit,
                // counts as a change and raises a notification.
                if (value != _gsm_batteryVoltage)
                {
                    _gsm_batteryVoltage = value;
                    OnPropertyChanged("GSM_BatteryVoltage");
                }
            }
        }

        /// <summary>
        /// Gets or sets GSM Battery voltage level icon
        /// </summary>
        public MaterialDesignThemes.Wpf.PackIconKind GSM_BatteryLevelIcon
        {
            get
            {
                return _gsm_BatteryLevelIcon;
            }

            set
            {
                // Setting GSM_BatteryVoltage does not update this icon; the icon changes only
                // through its own setter.
                if (value != _gsm_BatteryLevelIcon)
                {
                    _gsm_BatteryLevelIcon = value;
                    OnPropertyChanged("GSM_BatteryLevelIcon");
                }
            }
        }

        /// <summary>
        /// Gets or sets GSM SIM  status  icon
        /// </summary>
        public MaterialDesignThemes.Wpf.PackIconKind GSM_SimIcon
        {
            get
            {
                return _gsm_SimIcon;
            }

            set
            {
                if (value != _gsm_SimIcon)
                {
                    _gsm_SimIcon = value;
                    OnPropertyChanged("GSM_SimIcon");
                }
            }
        }

        /// <summary>
        /// Gets or sets GSM signal level
        /// </summary>
        public byte GSM_SignalLevel
        {
            get
            {
                return _gsm_signalLevel;
            }

            set
            {
                // An equal byte value skips both the SignalStrenght call and the notification.
                if (value != _gsm_signalLevel)
                {
                    _gsm_signalLevel = value;
                    // Called before OnPropertyChanged, so UIElements receives the new level before
                    // bindings on GSM_SignalLevel refresh.
                    UIElements.Instance.SignalStrenght(value);
                    OnPropertyChanged("GSM_SignalLevel");
                }
            }
        }

        /// <summary>
        /// Gets or sets if the push of parameters is required
        /// </summary>
        public byte GSM_UpdateParamsReq
        {
            get
            {
                return _gsm_updateParamsReq;
            }

            set
            {
                // A byte, not a bool, so any nonzero value is a distinct state, and moving from 1
                // to 2 counts as a change and notifies.
                if (value != _gsm_updateParamsReq)
                {
                    _gsm_updateParamsReq = value;
                    OnPropertyChanged("GSM_UpdateParamsReq");
                }
            }
        }

        /// <summary>
        /// Gets or sets if the GSM module is busy
        /// </summary>
        /// <value>
        /// 0 if idle, else busy
        /// </value>
        public byte GSM_Busy
        {
            get
            {
                return _gsm_busy;
            }

            set
            {
                // Per the value doc, 0 means idle and any other byte means busy. Going from 1 to 2
                // still raises a notification, because the value differs.
                if (value != _gsm_busy)
                {
                    _gsm_busy = value;
                    OnPropertyChanged("GSM_Busy");
                }
            }
        }

        /// <summary>
        /// Gets or sets enabling of Event log of GSM module
        /// </summary>
        public bool GSM_EventLogEnabled
        {
            get
            {
                return _gsm_EventLogEnabled;
            }

            set
            {
                if (value != _gsm_EventLogEnabled)
                {
                    _gsm_EventLogEnabled = value;

                    // The flag also drives GSM_EventLogVisibility: true gives Visible and false
                    // gives Hidden. In WPF, Hidden keeps the element's layout space instead of
                    // collapsing it. The visibility notification is raised before this property's
                    // own.
                    if (_gsm_EventLogEnabled)
                    {
                        GSM_EventLogVisibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        GSM_EventLogVisibility = System.Windows.Visibility.Hidden;
                    }

                    OnPropertyChanged("GSM_EventLogEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets FW Release version on the module
        /// </summary>
        public byte GSM_FW_Release
        {
            get
            {
                return _gsm_FW_Release;
            }

            set
            {
                // Release and revision are separate bytes, each 0 to 255, and each notifies on its
                // own, so a reader that updates both sees two notifications.
                if (_gsm_FW_Release != value)
                {
                    _gsm_FW_Release = value;
                    OnPropertyChanged("GSM_FW_Release");
                }            }
        }

        /// <summary>
        /// Gets or sets FW Revision on the module
        /// </summary>
        public byte GSM_FW_Revision
        {
            get
            {
                return _gsm_FW_Revision;
            }

            set
            {
                if (_gsm_FW_Revision != value)
                {
                    _gsm_FW_Revision = value;
                    OnPropertyChanged("GSM_FW_Revision");
                }            }
        }

        /// <summary>
        /// Gets or sets the visibility of the Log formatting the GSM module
        /// </summary>
        public System.Windows.Visibility GSM_FormatLogVisibility
        {
            get
            {
                return _gsm_FormatLogVisibility;
            }

            set
            {
                if (_gsm_FormatLogVisibility != value)
                {
                    _gsm_FormatLogVisibility = value;
                    OnPropertyChanged("GSM_FormatLogVisibility");
                }
            }
        }

        /// <summary>
        /// Gets or sets HW Release of GSM module
        /// </summary>
        public ushort GSM_HW_Release
        {
            get
            {
                return _gsm_HW_Release;
            }

            set
            {
                // A ushort, so the hardware release spans 0 to 65535, unlike the byte-sized
                // firmware fields.
                if (_gsm_HW_Release != value)
                {
                    _gsm_HW_Release = value;
                    OnPropertyChanged("GSM_HW_Release");
                }
            }
        }

        /// <summary>
        /// Gets or sets if the GSM module is enabled/detected
        /// </summary>
        public bool GSM_Enabled
        {
            get
            {
                return _gsm_Enabled;
            }

            set
            {
                if (value != _gsm_Enabled)
                {
                    _gsm_Enabled = value;
                    OnPropertyChanged("GSM_Enabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets GSM module log visibility
        /// </summary>
        public System.Windows.Visibility GSM_EventLogVisibility
        {
            get
            {
                return _gsm_EventLogVisibility;
            }

            set
            {
                // Can also be set directly without changing GSM_EventLogEnabled, so the two can
                // differ when set independently.
                if (value != _gsm_EventLogVisibility)
                {
                    _gsm_EventLogVisibility = value;
                    OnPropertyChanged("GSM_EventLogVisibility");
                }
            }
        }

        /// <summary>
        /// Gets or sets GSM module log detail enabled
        /// </summary>
        public bool GSM_EventLogViewEnabled
        {
            get
            {
                return _gsm_EventLogViewEnabled;
            }

            set
            {
                if (value != _gsm_EventLogViewEnabled)
                {
                    _gsm_EventLogViewEnabled = value;
                    OnPropertyChanged("GSM_EventLogViewEnabled");
                }
            }
        }


        /// <summary>
        /// Gets or sets if the connection refresh is enabled
        /// </summary>
        public bool ConnectionRefreshEnabled
        {
            get
            {
                return _connectionRefreshEnabled;
            }

            set
            {
                // Same compare-then-notify rule as the GSM members, although its name has no GSM_
                // prefix.
                if (_connectionRefreshEnabled != value)
                {
                    _connectionRefreshEnabled = value;
                    OnPropertyChanged("ConnectionRefreshEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets if refresh data of GSM module is required
        /// </summary>
        public bool GSM_RefreshData
        {
            get
            {
                return _gsm_RefreshData;
            }

            set
            {
                // Only a change between true and false notifies, so setting true twice in a row
                // raises a single notification.
                if (value != _gsm_RefreshData)
                {
                    _gsm_RefreshData = value;
                    OnPropertyChanged("GSM_RefreshData");
                }            }
        }

        /// <summary>
        /// Gets or sets the last event downloaded from the GSM module
        /// </summary>
        public UniversalConnect.StdCommands.GsmEventsLine GSM_LastEventLine
        {
            get
            {
                return _gsm_LastEventLine;
            }

            set
            {
                // Unless GsmEventsLine defines its own == operator, this comparison is by
                // reference: changing fields of the same object and assigning it again raises
                // nothing.
                if (value != _gsm_LastEventLine)
                {
                    _gsm_LastEventLine = value;
                    OnPropertyChanged("GSM_LastEventLine");
                }
            }
        }

        /// <summary>
        /// Gets or sets the info of the GSM module
        /// </summary>
        public UniversalConnect.StdCommands.ModemInfo GSM_ModemInfo
        {
            get
            {
                return _gsm_ModemInfo;
            }

            set
            {
                if (value != _gsm_ModemInfo)
                {
                    _gsm_ModemInfo = value;
                    OnPropertyChanged("GSM_ModemInfo");
                }
            }
        }

        /// <summary>
        /// Gets or sets the info of the Networks available
        /// </summary>
        public System.Collections.Generic.List<UniversalConnect.StdCommands.NetworkInfo> GSM_NetworksInfo
        {
            get
            {
                return _gsm_NetworksInfo;
            }

            set
            {
                // List<T> has no == overload, so this compares references. Adding to or removing
                // from the same instance raises nothing; a new list instance must be assigned for
                // bindings to refresh.
                if (value != _gsm_NetworksInfo)
                {
                    _gsm_NetworksInfo = value;
                    OnPropertyChanged("GSM_NetworksInfo");
                }
            }
        }

        /// <summary>
        /// Gets or sets the info of the Network selected
        /// </summary>
        public UniversalConnect.StdCommands.NetworkInfo GSM_SelectedNetworks
        {
            get
            {
                return _gsm_SelectedNetworks;
            }

            set
            {
                // Same reference rule as GSM_LastEventLine, unless NetworkInfo overloads ==.
                if (value != _gsm_SelectedNetworks)
                {
                    _gsm_SelectedNetworks = value;
                    OnPropertyChanged("GSM_SelectedNetworks");
                }
            }
        }

        /// <summary>
        /// Gets or sets the Name of the operator for manual selection of the Network
        /// </summary>
        public string GSM_SelectedOperatorName
        {
            get
            {
                return _gsm_SelectedOperatorName;
            }

            set
            {
                // Strings compare by content, so retyping the same operator name does not notify,
                // while null and an empty string count as different values.
                if (value != _gsm_SelectedOperatorName)
                    {
                    _gsm_SelectedOperatorName = value;
                    OnPropertyChanged("GSM_SelectedOperatorName");
                }
            }
        }

        /// <summary>
        /// Gets or sets the event badge to be displayed because new event is present
        /// </summary>
        public string GSM_NewEventsBadge
        {
            get
            {
                return _gsm_NewEventsBadge;
            }

            set
            {
                // The badge is a string, so clearing it with null or with an empty string are
                // distinct changes, each raising its own notification.
                if (value != _gsm_NewEventsBadge)
                {
                    _gsm_NewEventsBadge = value;
                    OnPropertyChanged("GSM_NewEventsBadge");
                }
            }
        }

        /// <summary>
        /// Gets or sets if the module is online (connected to GPRS)
        /// </summary>
        public bool GSM_Online
        {
            get
            {
                return _gsm_Online;
            }

            set
            {
                // Only the stored flag changes here; nothing else in this file reacts to the
                // online state.
                if (value != _gsm_Online)
                {
                    _gsm_Online = value;
                    OnPropertyChanged("GSM_Online");
                }
            }
        }

        /// <summary>
        /// Gets or sets if the "Change of connection is selected"
        /// </summary>
        public bool GSM_ViewConnectionSelected
        {
            get
            {
                return _gsm_viewConnectionSelected;
            }

            set
            {
                // The two view selections are separate flags; setting one does not clear the
                // other.
                if (_gsm_viewConnectionSelected != value)
                {
                    _gsm_viewConnectionSelected = value;
                    OnPropertyChanged("GSM_ViewConnectionSelected");
                }
            }
        }


        /// <summary>
        /// Gets or sets if the "ALL" is selected
        /// </summary>
        public bool GSM_ViewAllSelected
        {
            get
            {
                return _gsm_viewAllSelected;
            }

            set
            {
                if (_gsm_viewAllSelected != value)
                {
                    _gsm_viewAllSelected = value;
                    OnPropertyChanged("GSM_ViewAllSelected");
                }
            }
        }

        public ushort GSM_LastEventDownloaded
        {
            get
            {
                return _gsm_LastEventDownloaded;
            }

            set
            {
                // A ushort, so the downloaded-event counter spans 0 to 65535.
                if (_gsm_LastEventDownloaded != value)
                {
                    _gsm_LastEventDownloaded = value;
                    OnPropertyChanged("GSM_LastEventDownloaded");
                }
            }
        }
        
        public PelneTia.ObservableRangeCollection<UniversalConnect.StdCommands.GsmEventsLine> GSM_EventsList
        {
            get
            {
                // Created on first read, so readers never get null. Assigning null raises a
                // notification, and the next read creates a fresh empty collection.
                if (_gsm_eventsList == null)
                {
                    _gsm_eventsList = new PelneTia.ObservableRangeCollection<UniversalConnect.StdCommands.GsmEventsLine>();
                }
                return _gsm_eventsList;
            }

            set
            {
                // Replacing the collection notifies with the property name, and bindings then
                // follow the new instance; the lazy getter only creates a collection when the
                // field is null.
                if (_gsm_eventsList != value)
                {
                    _gsm_eventsList = value;
                    OnPropertyChanged("GSM_EventsList");
                }
            }
        }

        public UniversalConnect.ParameterView GsmSelectedParam
        {
            get
            {
                return _gsmSelectedParam;
            }
            set
            {
                // Compared with !=, which is by reference unless ParameterView overloads ==.
                if (value != _gsmSelectedParam)
                {
                    _gsmSelectedParam = value;
                    OnPropertyChanged("GsmSelectedParam");
                }
            }
        }

        public uint GSM_CommRetry
        {
            get
            {
                return _gsm_CommRetry;
            }
            set
            {
                // This and the three settings below also set DataChanged whenever they change,
                // unlike the other properties in this file. DataChanged is set before the property
                // notification.
                if (value != _gsm_CommRetry)
                {
                    _gsm_CommRetry = value;
                    DataChanged = true;
                    OnPropertyChanged("GSM_CommRetry");
                }
            }
        }

        public int GSM_ReadTimeout
        {
            get
            {
                return _gsm_ReadTimeout;
            }
            set
            {
                // A signed int, unlike the uint retry and delay counts, so negative values are
                // accepted and stored as given.
                if (value != _gsm_ReadTimeout)
                {
                    _gsm_ReadTimeout = value;
                    DataChanged = true;
                    OnPropertyChanged("GSM_ReadTimeout");
                }
            }
        }

        public uint GSM_BoardWakeupDelay
        {
            get
            {
                return _gsm_BoardWakeupDelay;
            }
            set
            {
                // A uint, so the delay cannot go negative; any change sets DataChanged.
                if (value != _gsm_BoardWakeupDelay)
                {
                    _gsm_BoardWakeupDelay = value;
                    DataChanged = true;
                    OnPropertyChanged("GSM_BoardWakeupDelay");
                }
            }
        }

        public uint GSM_PingRetry
        {
            get
            {
                return _gsm_PingRetry;
            }
            set
            {
                // Same pattern as GSM_CommRetry: a change marks DataChanged, and an unchanged
                // value does neither.
                if (value != _gsm_PingRetry)
                {
                    _gsm_PingRetry = value;
                    DataChanged = true;
                    OnPropertyChanged("GSM_PingRetry");
                }
            }
        }

        #region SMS_forward

        public string AreaCode1
        {
            get
            {
                return _AreaCode1;
            }

            set
            {
                // Each of the five area codes pairs with a Confirm and an Edit visibility. Setting
                // the code leaves both visibilities unchanged, so each must be set separately.
                if (value != _AreaCode1)
                {
                    _AreaCode1 = value;
                    OnPropertyChanged("AreaCode1");
                }
            }
        }


        public System.Windows.Visibility Area1_Confirm_Visibility
        {
            get
            {
                return _Area1_Confirm_Visibility;
            }

            set
            {
                // The Confirm and Edit visibilities are independent, so both can be Visible at
                // once unless the caller sets them together.
                if (value != _Area1_Confirm_Visibility)
                {
                    _Area1_Confirm_Visibility = value;
                    OnPropertyChanged("Area1_Confirm_Visibility");
                }
            }
        }


        public System.Windows.Visibility Area1_Edit_Visibility
        {
            get
            {
                return _Area1_Edit_Visibility;
            }

            set
            {
                if (value != _Area1_Edit_Visibility)
                {
                    _Area1_Edit_Visibility = value;
                    OnPropertyChanged("Area1_Edit_Visibility");
                }
            }
        }

        public string AreaCode2
        {
            get
            {
                return _AreaCode2;
            }

            set
            {
                // Second area code, with the same content comparison as AreaCode1: null and an
                // empty string count as different values.
                if (value != _AreaCode2)
                {
                    _AreaCode2 = value;
                    OnPropertyChanged("AreaCode2");
                }
            }
        }

        public System.Windows.Visibility Area2_Confirm_Visibility
        {
            get
            {
                return _Area2_Confirm_Visibility;
            }

            set
            {
                // Same independent Confirm and Edit pair as area 1.
                if (value != _Area2_Confirm_Visibility)
                {
                    _Area2_Confirm_Visibility = value;
                    OnPropertyChanged("Area2_Confirm_Visibility");
                }
            }
        }


        public System.Windows.Visibility Area2_Edit_Visibility
        {
            get
            {
                return _Area2_Edit_Visibility;
            }

            set
            {
                if (value != _Area2_Edit_Visibility)
                {
                    _Area2_Edit_Visibility = value;
                    OnPropertyChanged("Area2_Edit_Visibility");
                }
            }
        }

        public string AreaCode3
        {
            get
            {
                return _AreaCode3;
            }

            set
            {
                // Third area code; it does not change its visibilities.
                if (value != _AreaCode3)
                {
                    _AreaCode3 = value;
                    OnPropertyChanged("AreaCode3");
                }
            }
        }

        public System.Windows.Visibility Area3_Confirm_Visibility
        {
            get
            {
                return _Area3_Confirm_Visibility;
            }

            set
            {
                // Same independent Confirm and Edit pair as area 1.
                if (value != _Area3_Confirm_Visibility)
                {
                    _Area3_Confirm_Visibility = value;
                    OnPropertyChanged("Area3_Confirm_Visibility");
                }
            }
        }


        public System.Windows.Visibility Area3_Edit_Visibility
        {
            get
            {
                return _Area3_Edit_Visibility;
            }

            set
            {
                if (value != _Area3_Edit_Visibility)
                {
                    _Area3_Edit_Visibility = value;
                    OnPropertyChanged("Area3_Edit_Visibility");
                }
            }
        }

        public string AreaCode4
        {
            get
            {
                return _AreaCode4;
            }

            set
            {
                // Fourth area code; same rules as AreaCode1.
                if (value != _AreaCode4)
                {
                    _AreaCode4 = value;
                    OnPropertyChanged("AreaCode4");
                }
            }
        }

        public System.Windows.Visibility Area4_Confirm_Visibility
        {
            get
            {
                return _Area4_Confirm_Visibility;
            }

            set
            {
                // Same independent Confirm and Edit pair as area 1.
                if (value != _Area4_Confirm_Visibility)
                {
                    _Area4_Confirm_Visibility = value;
                    OnPropertyChanged("Area4_Confirm_Visibility");
                }
            }
        }


        public System.Windows.Visibility Area4_Edit_Visibility
        {
            get
            {
                return _Area4_Edit_Visibility;
            }

            set
            {
                if (value != _Area4_Edit_Visibility)
                {
                    _Area4_Edit_Visibility = value;
                    OnPropertyChanged("Area4_Edit_Visibility");
                }
            }
        }

        public string AreaCode5
        {
            get
            {
                return _AreaCode5;
            }

            set
            {
                // Fifth and last area code; same rules as AreaCode1.
                if (value != _AreaCode5)
                {
                    _AreaCode5 = value;
                    OnPropertyChanged("AreaCode5");
                }
            }
        }

        public System.Windows.Visibility Area5_Confirm_Visibility
        {
            get
            {
                return _Area5_Confirm_Visibility;
            }

            set
            {
                if (value != _Area5_Confirm_Visibility)
                {
                    _Area5_Confirm_Visibility = value;
                    OnPropertyChanged("Area5_Confirm_Visibility");
                }
            }
        }


        public System.Windows.Visibility Area5_Edit_Visibility
        {
            get
            {
                return _Area5_Edit_Visibility;
            }

            set
            {
                // Same independent Confirm and Edit pair as area 1.
                if (value != _Area5_Edit_Visibility)
                {
                    _Area5_Edit_Visibility = value;
                    OnPropertyChanged("Area5_Edit_Visibility");
                }
            }
        }
        #endregion SMS_forward

        public byte SMS_SchedulerType
        {
            get
            {
                return _SMS_SchedulerType;
            }
            set
            {
                // Setting the scheduler type does not change the four SMS visibility properties or
                // the Txt strings; each must be set on its own.
                if (value != _SMS_SchedulerType)
                {
                    _SMS_SchedulerType = value;
                    OnPropertyChanged("SMS_SchedulerType");
                }
            }
        }
        public uint SMS_HourlyInterval
        {
            get
            {
                return _SMS_HourlyInterval;
            }
            set
            {
                // The interval is a uint, while SMS_DayOfWeek is a byte and SMS_DayOfMonth a uint.
                // No range is enforced here, so any value of those types is stored.
                if (value != _SMS_HourlyInterval)
                {
                    _SMS_HourlyInterval = value;
                    OnPropertyChanged("SMS_HourlyInterval");
                }
            }
        }
        public byte SMS_DayOfWeek
        {
            get
            {
                return _SMS_DayOfWeek;
            }
            set
            {
                // No range check: any byte from 0 to 255 is stored and notified.
                if (value != _SMS_DayOfWeek)
                {
                    _SMS_DayOfWeek = value;
                    OnPropertyChanged("SMS_DayOfWeek");
                }
            }
        }
        public uint SMS_DayOfMonth
        {
            get
            {
                return _SMS_DayOfMonth;
            }
            set
            {
                if (value != _SMS_DayOfMonth)
                {
                    _SMS_DayOfMonth = value;
                    OnPropertyChanged("SMS_DayOfMonth");
                }
            }
        }
        public uint SMS_Hour
        {
            get
            {
                return _SMS_Hour;
            }
            set
            {
                // Any uint is accepted as the hour; nothing here limits it to a day.
                if (value != _SMS_Hour)
                {
                    _SMS_Hour = value;
                    OnPropertyChanged("SMS_Hour");
                }
            }
        }

        public System.Windows.Visibility SMS_HourlyInterval_Visibility
        {
            get
            {
                return _SMS_HourlyInterval_Visibility;
            }

            set
            {
                // The four SMS visibilities are plain values and are not derived from
                // SMS_SchedulerType in this file.
                if (value != _SMS_HourlyInterval_Visibility)
                {
                    _SMS_HourlyInterval_Visibility = value;
                    OnPropertyChanged("SMS_HourlyInterval_Visibility");
                }
            }
        }

        public System.Windows.Visibility SMS_DayOfWeek_Visibility
        {
            get
            {
                return _SMS_DayOfWeek_Visibility;
            }

            set
            {
                if (value != _SMS_DayOfWeek_Visibility)
                {
                    _SMS_DayOfWeek_Visibility = value;
                    OnPropertyChanged("SMS_DayOfWeek_Visibility");
                }
            }
        }

        public System.Windows.Visibility SMS_DayOfMonth_Visibility
        {
            get
            {
                return _SMS_DayOfMonth_Visibility;
            }

            set
            {
                if (value != _SMS_DayOfMonth_Visibility)
                {
                    _SMS_DayOfMonth_Visibility = value;
                    OnPropertyChanged("SMS_DayOfMonth_Visibility");
                }
            }
        }

        public System.Windows.Visibility SMS_Hour_Visibility
        {
            get
            {
                return _SMS_Hour_Visibility;
            }

            set
            {
                if (value != _SMS_Hour_Visibility)
                {
                    _SMS_Hour_Visibility = value;
                    OnPropertyChanged("SMS_Hour_Visibility");
                }
            }
        }

        /// <summary>
        /// Gets or sets the SMS schedule info text
        /// </summary>
        public string SMS_ScheduleInfoBox
        {
            get
            {
                return _SMS_ScheduleInfoBox;
            }

            set
            {
                // The info text is stored as given; nothing here builds it from the numeric
                // schedule fields.
                if (value != _SMS_ScheduleInfoBox)
                {
                    _SMS_ScheduleInfoBox = value;
                    OnPropertyChanged("SMS_ScheduleInfoBox");
                }
            }
        }

        public string SMS_SchedulerTypeTxt
        {
            get
            {
                return _SMS_SchedulerTypeTxt;
            }

            set
            {
                // The Txt strings are kept apart from their numeric counterparts, so changing
                // SMS_SchedulerType does not update SMS_SchedulerTypeTxt.
                if (value != _SMS_SchedulerTypeTxt)
                {
                    _SMS_SchedulerTypeTxt = value;
                    OnPropertyChanged("SMS_SchedulerTypeTxt");
                }
            }
        }

        public string SMS_HourlyIntervalTxt
        {
            get
            {
                return _SMS_HourlyIntervalTxt;
            }

            set
            {
                // Set separately from SMS_HourlyInterval; the two can disagree.
                if (value != _SMS_HourlyIntervalTxt)
                {
                    _SMS_HourlyIntervalTxt = value;
                    OnPropertyChanged("SMS_HourlyIntervalTxt");
                }
            }
        }

        public string SMS_DayOfWeekTxt
        {
            get
            {
                return _SMS_DayOfWeekTxt;
            }

            set
            {
                if (value != _SMS_DayOfWeekTxt)
                {
                    _SMS_DayOfWeekTxt = value;
                    OnPropertyChanged("SMS_DayOfWeekTxt");
                }
            }
        }

        public string SMS_DayOfMonthTxt
        {
            get
            {
                return _SMS_DayOfMonthTxt;
            }

            set
            {
                if (value != _SMS_DayOfMonthTxt)
                {
                    _SMS_DayOfMonthTxt = value;
                    OnPropertyChanged("SMS_DayOfMonthTxt");
                }
            }
        }

        public string SMS_HourTxt
        {
            get
            {
                return _SMS_HourTxt;
            }

            set
            {
                // Set separately from SMS_Hour; the two can disagree.
                if (value != _SMS_HourTxt)
                {
                    _SMS_HourTxt = value;
                    OnPropertyChanged("SMS_HourTxt");
                }
            }
        }



        public byte EMAIL_SchedulerType
        {
            get
            {
                return _EMAIL_SchedulerType;
            }
            set
            {
                // The e-mail schedule repeats the SMS set with separate backing fields, so
                // changing one schedule never changes the other.
                if (value != _EMAIL_SchedulerType)
                {
                    _EMAIL_SchedulerType = value;
                    OnPropertyChanged("EMAIL_SchedulerType");
                }
            }
        }
        public uint EMAIL_HourlyInterval
        {
            get
            {
                return _EMAIL_HourlyInterval;
            }
            set
            {
                // Same types as the SMS fields: uint interval, byte day of week and uint day of
                // month, with no range checks.
                if (value != _EMAIL_HourlyInterval)
                {
                    _EMAIL_HourlyInterval = value;
                    OnPropertyChanged("EMAIL_HourlyInterval");
                }
            }
        }
        public byte EMAIL_DayOfWeek
        {
            get
            {
                return _EMAIL_DayOfWeek;
            }
            set
            {
                if (value != _EMAIL_DayOfWeek)
                {
                    _EMAIL_DayOfWeek = value;
                    OnPropertyChanged("EMAIL_DayOfWeek");
                }
            }
        }
        public uint EMAIL_DayOfMonth
        {
            get
            {
                return _EMAIL_DayOfMonth;
            }
            set
            {
                if (value != _EMAIL_DayOfMonth)
                {
                    _EMAIL_DayOfMonth = value;
                    OnPropertyChanged("EMAIL_DayOfMonth");
                }
            }
        }
        public uint EMAIL_Hour
        {
            get
            {
                return _EMAIL_Hour;
            }
            set
            {
                if (value != _EMAIL_Hour)
                {
                    _EMAIL_Hour = value;
                    OnPropertyChanged("EMAIL_Hour");
                }
            }
        }

        public System.Windows.Visibility EMAIL_HourlyInterval_Visibility
        {
            get
            {
                return _EMAIL_HourlyInterval_Visibility;
            }

            set
            {
                // As with SMS, these visibilities are not derived from EMAIL_SchedulerType.
                if (value != _EMAIL_HourlyInterval_Visibility)
                {
                    _EMAIL_HourlyInterval_Visibility = value;
                    OnPropertyChanged("EMAIL_HourlyInterval_Visibility");
                }
            }
        }

        public System.Windows.Visibility EMAIL_DayOfWeek_Visibility
        {
            get
            {
                return _EMAIL_DayOfWeek_Visibility;
            }

            set
            {
                if (value != _EMAIL_DayOfWeek_Visibility)
                {
                    _EMAIL_DayOfWeek_Visibility = value;
                    OnPropertyChanged("EMAIL_DayOfWeek_Visibility");
                }
            }
        }

        public System.Windows.Visibility EMAIL_DayOfMonth_Visibility
        {
            get
            {
                return _EMAIL_DayOfMonth_Visibility;
            }

            set
            {
                if (value != _EMAIL_DayOfMonth_Visibility)
                {
                    _EMAIL_DayOfMonth_Visibility = value;
                    OnPropertyChanged("EMAIL_DayOfMonth_Visibility");
                }
            }
        }

        public System.Windows.Visibility EMAIL_Hour_Visibility
        {
            get
            {
                return _EMAIL_Hour_Visibility;
            }

            set
            {
                if (value != _EMAIL_Hour_Visibility)
                {
                    _EMAIL_Hour_Visibility = value;
                    OnPropertyChanged("EMAIL_Hour_Visibility");
                }
            }
        }

        /// <summary>
        /// Gets or sets the e-mail schedule info text
        /// </summary>
        public string EMAIL_ScheduleInfoBox
        {
            get
            {
                return _EMAIL_ScheduleInfoBox;
            }

            set
            {
                // The e-mail info text is stored as given and is separate from
                // SMS_ScheduleInfoBox.
                if (value != _EMAIL_ScheduleInfoBox)
                {
                    _EMAIL_ScheduleInfoBox = value;
                    OnPropertyChanged("EMAIL_ScheduleInfoBox");
                }
            }
        }

        public string EMAIL_SchedulerTypeTxt
        {
            get
            {
                return _EMAIL_SchedulerTypeTxt;
            }

            set
            {
                // Not derived from EMAIL_SchedulerType; the number and the text are set
                // separately.
                if (value != _EMAIL_SchedulerTypeTxt)
                {
                    _EMAIL_SchedulerTypeTxt = value;
                    OnPropertyChanged("EMAIL_SchedulerTypeTxt");
                }
            }
        }

        public string EMAIL_HourlyIntervalTxt
        {
            get
            {
                return _EMAIL_HourlyIntervalTxt;
            }

            set
            {
                if (value != _EMAIL_HourlyIntervalTxt)
                {
                    _EMAIL_HourlyIntervalTxt = value;
                    OnPropertyChanged("EMAIL_HourlyIntervalTxt");
                }
            }
        }

        public string EMAIL_DayOfWeekTxt
        {
            get
            {
                return _EMAIL_DayOfWeekTxt;
            }

            set
            {
                if (value != _EMAIL_DayOfWeekTxt)
                {
                    _EMAIL_DayOfWeekTxt = value;
                    OnPropertyChanged("EMAIL_DayOfWeekTxt");
                }
            }
        }

        public string EMAIL_DayOfMonthTxt
        {
            get
            {
                return _EMAIL_DayOfMonthTxt;
            }

            set
            {
                if (value != _EMAIL_DayOfMonthTxt)
                {
                    // The text keeps the value it was last given, with no check against
                    // EMAIL_DayOfMonth. Unlike SMS, the e-mail block has no Txt string for the
                    // hour.
                    _EMAIL_DayOfMonthTxt = value;
                    OnPropertyChanged("EMAIL_DayOfMonthTxt");
                }
            }
        }

        #endregion GSM

    }
}
