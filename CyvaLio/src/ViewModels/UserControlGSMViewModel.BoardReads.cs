/*
 * Reads GSM board data over the connection's port handler and exposes it to the view as
 * change-notifying properties, and also offers connect, disconnect and status commands. Each read
 * method resets its retry counter, binds a new ReadGSMTest to one DeviceMeasures variable,
 * subscribes a completion handler and sends it. The handler decodes the returned bytes into
 * CommResources or into this view model's properties. On success, and also after the last failed
 * attempt, it starts DataDownloadTimer when DataTabEnabled is false and sets UpdateClockEnabled
 * back to true. Connect and disconnect go through SendOperationCommand, which switches the
 * connection to oneshot mode before sending a board Operation.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

using PelneTia;

namespace CyvaLio.ViewModels
{
    /// <summary>
    /// View model for the GSM control
    /// </summary>
    public partial class UserControlGSMViewModel : ObservableObject
    {
        #region GSM Properties
        /// <summary>
        /// Bindable firmware text; like every property in this file, its setter raises
        /// OnPropertyChanged only when the new value differs from the stored one, so assigning the
        /// same value causes no view refresh.
        /// </summary>
        public string GSM_ModemInfo_ModemFW_r2
        {
            get { return _gsm_ModemInfo_ModemFW_r2; }
            set
            {
                if (_gsm_ModemInfo_ModemFW_r2 != value)
                {
                    _gsm_ModemInfo_ModemFW_r2 = value;
                    OnPropertyChanged(nameof(GSM_ModemInfo_ModemFW_r2));
                }
            }
        }
        public string GSM_ModemInfo_ModemFW_r3
        {
            get { return _gsm_ModemInfo_ModemFW_r3; }
            set
            {
                if (_gsm_ModemInfo_ModemFW_r3 != value)
                {
                    _gsm_ModemInfo_ModemFW_r3 = value;
                    OnPropertyChanged(nameof(GSM_ModemInfo_ModemFW_r3));
                }
            }
        }
        /// <summary>
        /// Visibility of the extended firmware fields; it is a WPF Visibility value, so the view
        /// can bind to it without a converter.
        /// </summary>
        public Visibility GSM_ModemInfo_FwExtendedVis
        {
            get { return _gsm_ModemInfo_FwExtendedVis; }
            set
            {
                if (_gsm_ModemInfo_FwExtendedVis != value)
                {
                    _gsm_ModemInfo_FwExtendedVis = value;
                    OnPropertyChanged(nameof(GSM_ModemInfo_FwExtendedVis));
                }
            }
        }
        /// <summary>
        /// Bindable text holding the modem's IMSI, raised to the view only on change.
        /// </summary>
        public string GSM_ModemInfo_IMSI
        {
            get { return _gsm_ModemInfo_IMSI; }
            set
            {
                if (_gsm_ModemInfo_IMSI != value)
                {
                    _gsm_ModemInfo_IMSI = value;
                    OnPropertyChanged(nameof(GSM_ModemInfo_IMSI));
                }
            }
        }
        /// <summary>
        /// Bindable text holding the SIM's CCID, raised to the view only on change.
        /// </summary>
        public string GSM_ModemInfo_CCID
        {
            get { return _gsm_ModemInfo_CCID; }
            set
            {
                if (_gsm_ModemInfo_CCID != value)
                {
                    _gsm_ModemInfo_CCID = value;
                    OnPropertyChanged(nameof(GSM_ModemInfo_CCID));
                }
            }
        }
        #endregion

        #region Last Event Read
        /// <summary>
        /// General function to read the last GSM event
        /// </summary>
        private void ReadGSMLastEventRow()
        {
            // The status text is shown before anything is sent, so the view already shows progress
            // while the read is pending.
            GSMComMessage = "Reading Last Error Event...";
            // The counter is reset here because the completion handler counts failed attempts
            // against it; without the reset, an earlier run's failures would shorten this run's
            // retries.
            ReadGSMLastEventRowRetry = 0;
            // A new command object is built on every call, so the handler subscribed below is
            // attached to this instance only.
            ReadGSMState = new UniversalConnect.StdCommands.ReadGSMTest(this.Connection.portHandler);
            ReadGSMState.Variable = DeviceMeasures.GSM_LastEvent as UniversalConnect.StdCommands.ITargetVariable;
            ReadGSMState.Completed += new UniversalConnect.CommandCompletedEventHandler(ReadGSMLastEventRow_Completed);
            ReadGSMState.send();
        }
        private void ReadGSMLastEventRow_Completed(object sender, UniversalConnect.CommandCompletedEventArgs e)
        {
            // Success needs both no transport error and a CommandSuccess outcome; anything else
            // falls through to the retry branch.
            if (e.Error == null && e.Result.Outcome == UniversalConnect.CommandResultOutcomes.CommandSuccess)
            {
                // The handler is removed before any processing, so the next ReadGSMLastEventRow
                // call on a new command does not also fire on this one. Removing a freshly built
                // delegate works because delegates to the same method and target compare equal.
                ReadGSMState.Completed -= new UniversalConnect.CommandCompletedEventHandler(ReadGSMLastEventRow_Completed);

                // An empty payload skips decoding and leaves GSM_Online unchanged, but the timer
                // and clock steps below still run.
                if (DeviceMeasures.GSM_LastEvent.Value.Count > 0)
                {
                    // Decode turns the raw bytes into an event line with an Id and a Message; the
                    // result is stored in CommResources, which other code reads.
                    CommResources.GSM_LastEventLine = UniversalConnect.StdCommands.GsmEvents.Decode(DeviceMeasures.GSM_LastEvent.Value.ToArray());

                    // if Error is not defined, report an error message
                    if (CommResources.GSM_LastEventLine.Id != UInt16.MaxValue)
                    {
                        // mark the error CHIP as "New"  only if a new error has been registered
                        if (CommResources.GSM_LastEventLine.Id > CommResources.GSM_LastEventDownloaded)
                        {
                            // Example: with GSM_LastEventDownloaded at 5 and a decoded Id of 7,
                            // the badge becomes "New". Id 7 is then recorded as downloaded, so the
                            // next read of Id 7 takes the else branch and shows "7".
                            CommResources.GSM_NewEventsBadge = "New";
                        }
                        else if (CommResources.GSM_LastEventLine.Id > 0)
                        {
                            // An Id of 0 changes neither this badge nor the stored log, so an
                            // earlier badge stays as it was.
                            CommResources.GSM_NewEventsBadge = CommResources.GSM_LastEventLine.Id.ToString();
                        }

                        // feed in the event logs collection from the second row onward only
                        if (CommResources.GSM_LastEventLine.Id > 0)
                        {
                            // The downloaded Id is updated before storage, and it is the value the
                            // next read compares against to decide whether the badge shows "New".
                            CommResources.GSM_LastEventDownloaded = CommResources.GSM_LastEventLine.Id;

                            // Convert "battery too low" message to "board not ready" unless this is a factory mode
                            if ((CommResources.FactoryMode == false) && CommResources.GSM_LastEventLine.Message.Contains("Battery Too Low"))
                            {
                                // The message is rewritten on the shared line object before it is
                                // saved, so the database receives the rewritten text outside
                                // factory mode.
                                CommResources.GSM_LastEventLine.Message = "Board Not Ready";
                            }

                            // The event is stored keyed by the converter and sensor ids from
                            // UserInterface; both .Value accessors are read here, so they must be
                            // set before a read runs.
                            SqLiteDataAccess.Instance.AddGsmEvent(UserInterface.ConverterId.Value, UserInterface.SensorId.Value, CommResources.GSM_LastEventLine);
                            // Enables the event log view only once at least one event with a
                            // non-zero Id has been stored.
                            CommResources.GSM_EventLogViewEnabled = true;
                        }
                    }
                    else
                    {
                        // UInt16.MaxValue is the Id value that marks an undefined event, so only a
                        // message is shown and nothing is stored.
                        UserInterface.ShowSystemMSG("GSM Last Event ID Error");                
                    }

                    // Marks the board online whenever a non-empty payload was decoded, even when
                    // the Id was the undefined value.
                    CommResources.GSM_Online = true;
                }

                // start the secondary timer loop if it wasn't started
                if (DataTabEnabled == false) DataDownloadTimer.Start();

                // Re-enable the clock icon
                UpdateClockEnabled = true;
            }
            else
            {
                // Retry trace: the first failure sets the counter to 1 and resends, the second
                // sets it to 2 and resends, and the third reaches 3 and gives up. That makes three
                // attempts in all.
                ReadGSMLastEventRowRetry++;

                // Giving up still restarts the timer and re-enables the clock, so the UI is not
                // left waiting after a failed read.
                if (ReadGSMLastEventRowRetry > 2)
                {
                    // start the secondary timer loop if it wasn't started
                    if (DataTabEnabled == false) DataDownloadTimer.Start();

                    // Re-enable the clock icon
                    UpdateClockEnabled = true;

                    UserInterface.ShowSystemMSG("Error Reading GSM Last Event");
                }
                else
                {
                    // Resends the same command object, so the handler already subscribed to it
                    // fires again for the next attempt.
                    ReadGSMState.send();
                }
            }
        }
        #endregion

        #region Event Log Table
        /// <summary>
        /// Setter compares list references, so adding to or removing from the current list in place
        /// raises no notification; assign a new list instance to refresh the view.
        /// </summary>
        public List<UniversalConnect.StdCommands.GsmEventsLine> GSM_EventLogs_List   //!<  List for the unsorted log events
        {
            get { return _gsm_EventLogs_List; }
            set
            {
                if (value != _gsm_EventLogs_List)
                {
                    _gsm_EventLogs_List = value;
                    OnPropertyChanged(nameof(GSM_EventLogs_List));
                }
            }
        }
        /// <summary>
        /// Holds the sorted copy of the event lines; it follows the same rule of reference
        /// comparison before raising a change.
        /// </summary>
        public List<UniversalConnect.StdCommands.GsmEventsLine> GSM_EventLogs_List_Sorted   //!< List for the sorted log events
        {
            get { return _gsm_EventLogs_List_Sorted; }
            set
            {
                if (value != _gsm_EventLogs_List_Sorted)
                {
                    _gsm_EventLogs_List_Sorted = value;
                    OnPropertyChanged(nameof(GSM_EventLogs_List_Sorted));
                }
            }
        }
        #endregion

        #region Reading GSM Last Log Row

        /// <summary>
        /// Same start pattern as ReadGSMLastEventRow, but it targets GSM_LastLog and uses its own
        /// command field and retry counter, so the two reads do not share state.
        /// </summary>
        void ReadGSMLastLogRow()
        {
            // The status text is the same as the last-event read, so the view cannot tell these
            // two reads apart by this message.
            GSMComMessage = "Reading Last Error Event...";
            ReadGSMLogRowRetry = 0;
            ReadGSMLogRow = new UniversalConnect.StdCommands.ReadGSMTest(this.Connection.portHandler);
            ReadGSMLogRow.Variable = DeviceMeasures.GSM_LastLog as UniversalConnect.StdCommands.ITargetVariable;
            ReadGSMLogRow.Completed += new UniversalConnect.CommandCompletedEventHandler(ReadGSMLogRow_Completed);
            ReadGSMLogRow.send();
        }
        void ReadGSMLogRow_Completed(object sender, UniversalConnect.CommandCompletedEventArgs e)
        {
            if (e.Error == null && e.Result.Outcome == UniversalConnect.CommandResultOutcomes.CommandSuccess)
            {
                // Removes this handler from the command that just succeeded before the payload is
                // processed.
                ReadGSMLogRow.Completed -= new UniversalConnect.CommandCompletedEventHandler(ReadGSMLogRow_Completed);

                if (DeviceMeasures.GSM_LastLog.Value.Count > 0)
                {
                    // Decodes the latest data-log row into GSM_LastSavedLogLine using the
                    // GarvavanDataLog format.
                    DeviceMeasures.GSM_LastSavedLogLine = UniversalConnect.StdCommands.GarvavanDataLog.Decode(DeviceMeasures.GSM_LastLog.Value.ToArray());
                    // Clearing first means GSM_LogRecords holds exactly one entry, the latest row,
                    // after every successful non-empty read.
                    DeviceMeasures.GSM_LogRecords.Clear();
                    DeviceMeasures.GSM_LogRecords.Add(DeviceMeasures.GSM_LastSavedLogLine);
                }

                // start the secondary timer loop if it wasn't started
                if (DataTabEnabled == false) DataDownloadTimer.Start();

                // Re-enable the clock icon
                UpdateClockEnabled = true;
            }
            else
            {
                // Same three-attempt limit as the other reads.
                ReadGSMLogRowRetry++;

                if (ReadGSMLogRowRetry > 2)
                {
                    // start the secondary timer loop if it wasn't started
                    if (DataTabEnabled == false) DataDownloadTimer.Start();

                    // Re-enable the clock icon
                    UpdateClockEnabled = true;

                    // Shown only after the third failed attempt, once the timer and clock steps
                    // above have run.
                    UserInterface.ShowSystemMSG("Error Reading GSM Last Log Row");
                }
                else
                {
                    ReadGSMLogRow.send();
                }
            }
        }
        #endregion

        #region Reading GSM Data log Memory Infos
        /// <summary>
        /// Starts the read of the data-log memory counters; the reply is parsed by
        /// ReadDataLogMemoryInfo_Completed.
        /// </summary>
        void ReadGSMDataLogMemoryInfo()
        {
            GSMComMessage = "Reading Data Log Memory Info...";
            ReadDataLogMemoryRetry = 0;
            ReadDataLogMemoryInfo = new UniversalConnect.StdCommands.ReadGSMTest(this.Connection.portHandler);
            ReadDataLogMemoryInfo.Variable = DeviceMeasures.GSM_DataLogMemoryInfo as UniversalConnect.StdCommands.ITargetVariable;
            ReadDataLogMemoryInfo.Completed += new UniversalConnect.CommandCompletedEventHandler(ReadDataLogMemoryInfo_Completed);
            ReadDataLogMemoryInfo.send();
        }
        void ReadDataLogMemoryInfo_Completed(object sender, UniversalConnect.CommandCompletedEventArgs e)
        {
            if (e.Error == null && e.Result.Outcome == UniversalConnect.CommandResultOutcomes.CommandSuccess)
            {
                // Removes this handler from the completed command before the counters are parsed.
                ReadDataLogMemoryInfo.Completed -= new UniversalConnect.CommandCompletedEventHandler(ReadDataLogMemoryInfo_Completed);

                // An empty payload leaves all four counters at their previous values.
                if (DeviceMeasures.GSM_DataLogMemoryInfo.Value.Count > 0)
                {
                    // The payload holds three little-endian 32-bit counters at byte offsets 0, 4
                    // and 8, so at least 12 bytes are read.
                    GSM_DataLogInfo_TotalRows = UniversalConnect.Utility.Endianness.LEconverter.LEArrayToUInt32(DeviceMeasures.GSM_DataLogMemoryInfo.Value.ToArray(), 0);
                    GSM_DataLogInfo_SavedRows = UniversalConnect.Utility.Endianness.LEconverter.LEArrayToUInt32(DeviceMeasures.GSM_DataLogMemoryInfo.Value.ToArray(), 4);
                    GSM_DataLogInfo_UnsentRows = UniversalConnect.Utility.Endianness.LEconverter.LEArrayToUInt32(DeviceMeasures.GSM_DataLogMemoryInfo.Value.ToArray(), 8);
                    // Sent rows are derived rather than read. Example: 500 saved and 120 unsent
                    // give 380 sent.
                    GSM_DataLogInfo_SentRows = GSM_DataLogInfo_SavedRows - GSM_DataLogInfo_UnsentRows;
                }

                // start the secondary timer loop if it wasn't started
                if (DataTabEnabled == false) DataDownloadTimer.Start();

                // Re-enable the clock icon
                UpdateClockEnabled = true;
            }
            else
            {
                // Same three-attempt limit as the other reads.
                ReadDataLogMemoryRetry++;

                if (ReadDataLogMemoryRetry > 2)
                {
                    // start the secondary timer loop if it wasn't started
                    if (DataTabEnabled == false) DataDownloadTimer.Start();

                    // Re-enable the clock icon
                    UpdateClockEnabled = true;

                    // Shown only after the third failed attempt.
                    UserInterface.ShowSystemMSG("Error Reading GSM Memory Info");
                }
                else
                {
                    ReadDataLogMemoryInfo.send();
                }
            }
        }

        #region properties
        /// <summary>
        /// Total row count from bytes 0 to 3 of the memory-info payload.
        /// </summary>
        public UInt32 GSM_DataLogInfo_TotalRows
        {
            get { return _gsm_DataLogInfo_TotalRows; }
            set
            {
                if (_gsm_DataLogInfo_TotalRows != value)
                {
                    _gsm_DataLogInfo_TotalRows = value;
                    OnPropertyChanged(nameof(GSM_DataLogInfo_TotalRows));
                }
            }
        }
        /// <summary>
        /// Saved row count from bytes 4 to 7; it is the minuend for GSM_DataLogInfo_SentRows.
        /// </summary>
        public UInt32 GSM_DataLogInfo_SavedRows
        {
            get { return _gsm_DataLogInfo_SavedRows; }
            set
            {
                if (_gsm_DataLogInfo_SavedRows != value)
                {
                    _gsm_DataLogInfo_SavedRows = value;
                    OnPropertyChanged(nameof(GSM_DataLogInfo_SavedRows));
                }
            }
        }
        /// <summary>
        /// Unsent row count from bytes 8 to 11; it is subtracted from the saved count.
        /// </summary>
        public UInt32 GSM_DataLogInfo_UnsentRows
        {
            get { return _gsm_DataLogInfo_UnsentRows; }
            set
            {
                if (_gsm_DataLogInfo_UnsentRows != value)
                {
                    _gsm_DataLogInfo_UnsentRows = value;
                    OnPropertyChanged(nameof(GSM_DataLogInfo_UnsentRows));
                }
            }
        }
        /// <summary>
        /// Set only by the memory-info handler, as the saved count minus the unsent count.
        /// </summary>
        public UInt32 GSM_DataLogInfo_SentRows
        {
            get { return _gsm_DataLogInfo_SentRows; }
            set
            {
                if (_gsm_DataLogInfo_SentRows != value)
                {
                    _gsm_DataLogInfo_SentRows = value;
                    OnPropertyChanged(nameof(GSM_DataLogInfo_SentRows));
                }
            }
        }
        #endregion
        #endregion

        #region Reading System Info
        /// <summary>
        /// Starts the system-info read that sets firmware, hardware and battery state in
        /// CommResources.
        /// </summary>
        void ReadGSMSystemInfo()
        {
            GSMComMessage = "Reading System Info...";
            ReadSystemInfoRetry = 0;
            ReadSystemInfo = new UniversalConnect.StdCommands.ReadGSMTest(this.Connection.portHandler);
            ReadSystemInfo.Variable = DeviceMeasures.GSM_System_Info as UniversalConnect.StdCommands.ITargetVariable;
            ReadSystemInfo.Completed += new UniversalConnect.CommandCompletedEventHandler(ReadSystemInfo_Completed);
            ReadSystemInfo.send();
        }
        void ReadSystemInfo_Completed(object sender, UniversalConnect.CommandCompletedEventArgs e)
        {
            if (e.Error == null && e.Result.Outcome == UniversalConnect.CommandResultOutcomes.CommandSuccess)
            {
                ReadSystemInfo.Completed -= new UniversalConnect.CommandCompletedEventHandler(ReadDataLogMemoryInfo_Completed);

                // Byte 0 is the firmware revision and byte 1 the release, in that reversed order,
                // and bytes 2 and 3 hold the hardware release as little-endian 16 bits.
                if (DeviceMeasures.GSM_System_Info.Value.Count > 0)
                {
                    CommResources.GSM_FW_Release = DeviceMeasures.GSM_System_Info.Value[1];
                    CommResources.GSM_FW_Revision = DeviceMeasures.GSM_System_Info.Value[0];
                    CommResources.GSM_HW_Release = UniversalConnect.Utility.Endianness.LEconverter.LEArrayToUInt16(DeviceMeasures.GSM_System_Info.Value.ToArray(), 2);

                    // Make log format visible if FW release and revision are at least 1.19
                    if ((ushort)(CommResources.GSM_FW_Release * 100 + CommResources.GSM_FW_Revision) >= 119) CommResources.GSM_FormatLogVisibility = Visibility.Visible;
                    else CommResources.GSM_FormatLogVisibility = Visibility.Collapsed;

                    // Make event log available only if FW revision is >= 1.17
                    if (((CommResources.GSM_FW_Release * 100) + CommResources.GSM_FW_Revision) > 116) CommResources.GSM_EventLogEnabled = true;

                    // Assign Battery Voltage and update the battery icon
                    if (DeviceMeasures.GSM_System_Info.Value.Count > 19)
                    {
                        CommResources.GSM_BatteryVoltage = (float)UniversalConnect.Utility.Endianness.LEconverter.LEArrayToUInt32(DeviceMeasures.GSM_System_Info.Value.ToArray(), 16);
                        // Dividing by 1000 scales the raw integer. Example: 3700 becomes 3.7,
                        // which is then compared with the thresholds.
                        CommResources.GSM_BatteryVoltage /= 1000;

                        // Thresholds are checked from highest to lowest with strict greater-than,
                        // so a voltage exactly equal to a threshold falls to the next lower icon.
                        if (CommResources.GSM_BatteryVoltage > CommResources.GSM_BatteryVoltage_Full) CommResources.GSM_BatteryLevelIcon = MaterialDesignThemes.Wpf.PackIconKind.BatteryHigh;
                        else if (CommResources.GSM_BatteryVoltage > CommResources.GSM_BatteryVoltage_Mid) CommResources.GSM_BatteryLevelIcon = MaterialDesignThemes.Wpf.PackIconKind.BatteryMedium;
                        else if (CommResources.GSM_BatteryVoltage > CommResources.GSM_BatteryVoltage_Low) CommResources.GSM_BatteryLevelIcon = MaterialDesignThemes.Wpf.PackIconKind.BatteryLow;
                        else
                        {
                            // At or below the low threshold the outline icon is shown and the
                            // battery text turns OrangeRed. The error badge is set only in factory
                            // mode.
                            CommResources.GSM_BatteryLevelIcon = MaterialDesignThemes.Wpf.PackIconKind.BatteryOutline;
                            if (CommResources.FactoryMode == true) GSM_ErrorBadge = "Err";
                            GSM_BatteryForeground = System.Windows.Media.Brushes.OrangeRed;
                        }
                    }
                }

                // start the secondary timer loop if it wasn't started
                if (DataTabEnabled == false) DataDownloadTimer.Start();

                // Re-enable the clock icon
                UpdateClockEnabled = true;
            }
            else
            {
                // Same three-attempt limit as the other reads.
                ReadSystemInfoRetry++;

                if (ReadSystemInfoRetry > 2)
                {
                    // start the secondary timer loop if it wasn't started
                    if (DataTabEnabled == false) DataDownloadTimer.Start();

                    // Re-enable the clock icon
                    UpdateClockEnabled = true;

                    UserInterface.ShowSystemMSG("Error Reading GSM System Info");
                }
                else
                {
                    ReadSystemInfo.send();
                }
            }
        }
        #endregion

        #region Reading GSM IP Address
        /// <summary>
        /// Starts the IP address read; unlike the other reads it sets no GSMComMessage.
        /// </summary>
        void ReadGSMIPAddress()
        {
            ReadGSM_IpAddressRetry = 0;
            ReadGSMIpAddress = new UniversalConnect.StdCommands.ReadGSMTest(this.Connection.portHandler);
            ReadGSMIpAddress.Variable = DeviceMeasures.GSM_IP_Address as UniversalConnect.StdCommands.ITargetVariable;
            ReadGSMIpAddress.Completed += new UniversalConnect.CommandCompletedEventHandler(ReadGSMIpAddress_Completed);
            ReadGSMIpAddress.send();
        }
        void ReadGSMIpAddress_Completed(object sender, UniversalConnect.CommandCompletedEventArgs e)
        {
            if (e.Error == null && e.Result.Outcome == UniversalConnect.CommandResultOutcomes.CommandSuccess)
            {
                // The handler is not removed on success here; each call builds a new command, so
                // the subscription stays on that instance only.
                if (DeviceMeasures.GSM_IP_Address.Value.Count > 0)
                {
                    // Each address part is a 32-bit little-endian value, at offsets 0, 4, 8 and
                    // 12, so 16 bytes are read.
                    UInt32 ipAddr_1 = UniversalConnect.Utility.Endianness.LEconverter.LEArrayToUInt32(DeviceMeasures.GSM_IP_Address.Value.ToArray(), 0);
                    UInt32 ipAddr_2 = UniversalConnect.Utility.Endianness.LEconverter.LEArrayToUInt32(DeviceMeasures.GSM_IP_Address.Value.ToArray(), 4);
                    UInt32 ipAddr_3 = UniversalConnect.Utility.Endianness.LEconverter.LEArrayToUInt32(DeviceMeasures.GSM_IP_Address.Value.ToArray(), 8);
                    UInt32 ipAddr_4 = UniversalConnect.Utility.Endianness.LEconverter.LEArrayToUInt32(DeviceMeasures.GSM_IP_Address.Value.ToArray(), 12);
                    GSM_IP_Address = ipAddr_1.ToString() + "." + ipAddr_2.ToString() + "." + ipAddr_3.ToString() + "." + ipAddr_4.ToString();

                    // An all-zero address is treated as having no address: it sets the error badge
                    // and colours the IP text OrangeRed.
                    if (ipAddr_1 == 0 && ipAddr_2 == 0 && ipAddr_3 == 0 && ipAddr_4 == 0)
                    {
                        GSM_ErrorBadge = "Err";
                        GSM_IpForeground = System.Windows.Media.Brushes.OrangeRed;
                    }
                }

                // start the secondary timer loop if it wasn't started
                if (DataTabEnabled == false) DataDownloadTimer.Start();

                // Re-enable the clock icon
                UpdateClockEnabled = true;
            }
            else
            {
                ReadGSM_IpAddressRetry++;

                if (ReadGSM_IpAddressRetry > 2)
                {
                    // start the secondary timer loop if it wasn't started
                    if (DataTabEnabled == false) DataDownloadTimer.Start();

                    // Re-enable the clock icon
                    UpdateClockEnabled = true;

                    UserInterface.ShowSystemMSG("Error Reading GSM IP Address");
                    // After three failed attempts the IP is marked as an error the same way an
                    // all-zero address is.
                    GSM_ErrorBadge = "Err";
                    GSM_IpForeground = System.Windows.Media.Brushes.OrangeRed;
                }
                else
                {
                    ReadGSMIpAddress.send();
                }
            }
        }
        /// <summary>
        /// IP Address of the GSM Modem
        /// </summary>
        public string GSM_IP_Address
        {
            // Holds the dotted text built by ReadGSMIpAddress_Completed; like the other
            // properties, it raises a change only on a new value.
            get { return _gsm_IP_Address; }
            set
            {
                if (_gsm_IP_Address != value)
                {
                    _gsm_IP_Address = value;
                    OnPropertyChanged(nameof(GSM_IP_Address));
                }
            }
        }
        #endregion

        #region Connect or Disconnect GSM Boards to/from an IP Network

        /// <summary>
        /// Test connection command
        /// </summary>
        public ICommand GsmConnectSimpleCmd
        {
            get
            {
                // The command is created on first access and cached, so every binding gets the
                // same instance.
                if (_gsmConnectSimpleCmd == null)
                {
                    _gsmConnectSimpleCmd = new RelayCommand(param => GsmConnectSimple());
                }
                return _gsmConnectSimpleCmd;
            }
        }
        /// <summary>
        /// Sends the same GSMConnect operation as GsmConnect, but with LoadGSMParams false, so the
        /// two differ only in that flag.
        /// </summary>
        void GsmConnectSimple()
        {
            LoadGSMParams = false;
            CommResources.ConnectionRefreshEnabled = false;   // do not allow refresh during reconnect operation
            // Refresh stays disabled after this call; nothing in this method turns
            // ConnectionRefreshEnabled back on.
            SendOperationCommand(UniversalConnect.StdCommands.BoardOperation.GSMConnect);
        }

        /// <summary>
        /// Read GSM status command
        /// </summary>
        public ICommand GetGSMStatus_Cmd
        {
            get
            {
                // Built once on first access and reused afterwards.
                if (_getGSMStatus_Cmd == null)
                {
                    _getGSMStatus_Cmd = new RelayCommand(param => GetGSMStatus());
                }
                return _getGSMStatus_Cmd;
            }
        }
        /// <summary>
        /// Sets the test variable to 1 and writes it to the board; the outcome is only reported as
        /// a message and nothing is retried.
        /// </summary>
        void WriteGSMDataTestCmd()
        {
            (DeviceMeasures.GSM_Data_Test_Connection as UniversalConnect.StdCommands.WritableByteTargetVariable).Value = 1; // start test

            // send value to device
            UniversalConnect.StdCommands.WriteGSMTest WriteValue = new UniversalConnect.StdCommands.WriteGSMTest(this.Connection.portHandler);
            WriteValue.Variable = DeviceMeasures.GSM_Data_Test_Connection as UniversalConnect.StdCommands.ITargetWritable;
            WriteValue.Completed += new UniversalConnect.CommandCompletedEventHandler(WriteGSMDataTest_Completed);
            WriteValue.send();
        }
        /// <summary>
        /// Reports success or failure of the data-test write; the handler is not removed and no
        /// retry is made.
        /// </summary>
        private void WriteGSMDataTest_Completed(object sender, UniversalConnect.CommandCompletedEventArgs e)
        {
            if (e.Error == null && e.Result.Outcome == UniversalConnect.CommandResultOutcomes.CommandSuccess)
            {
                UserInterface.ShowSystemMSG("Data Test Sent");
            }
            else
            {
                UserInterface.ShowSystemMSG("Data Test Send Error");
            }
        }
        /// <summary>
        /// A new status command is created per call and the result is read from the sender in the
        /// handler.
        /// </summary>
        void GetGSMStatus()
        {
            UniversalConnect.StdCommands.GetGSMStatus GsmStatusCmd = new UniversalConnect.StdCommands.GetGSMStatus(this.Connection.portHandler);
            GsmStatusCmd.Completed += new UniversalConnect.CommandCompletedEventHandler(GetGSMStatus_Completed);
            GsmStatusCmd.send();
        }
        void GetGSMStatus_Completed(object sender, UniversalConnect.CommandCompletedEventArgs e)
        {
            // The command is taken from sender so its Status can be read; the handler is
            // subscribed only to GetGSMStatus instances.
            UniversalConnect.StdCommands.GetGSMStatus cmd = sender as UniversalConnect.StdCommands.GetGSMStatus;

            if (e.Error == null && e.Result.Outcome == UniversalConnect.CommandResultOutcomes.CommandSuccess)
            {
                // Get information from the Board about its status and if it is busy or not
                if (cmd.Status.Busy == 1)
                {
                    UserInterface.ShowSystemMSG("GSM Board is busy");
                }
                else
                {
                    UserInterface.ShowSystemMSG("GSM Board is ready");
                }
            }
            else
            {
                UserInterface.ShowSystemMSG("Error Reading GSM Status");
            }
        }
        /// <summary>
        /// Shows the sensor id read from GSM_Sensor_ID as a string variable, or an error message
        /// when the read failed.
        /// </summary>
        void GetGSMSensorID_Completed(object sender, UniversalConnect.CommandCompletedEventArgs e)
        {
            if (e.Error == null && e.Result.Outcome == UniversalConnect.CommandResultOutcomes.CommandSuccess)
            {
                UserInterface.ShowSystemMSG("Sensor ID:" + (DeviceMeasures.GSM_Sensor_ID as UniversalConnect.StdCommands.WritableStringTargetVariable).Value);
            }
            else
            {
                UserInterface.ShowSystemMSG("Error Reading Sensor ID");
            }
        }

        #region GSM Connect
        /// <summary>
        /// Commad sent to GSM (which are connected by the instrument by awtaining a connection to the networks)
        /// </summary>
        public ICommand GsmConnectCmd
        {
            get
            {
                // Built once on first access and reused afterwards.
                if (_gsmConnectCmd == null)
                {
                    _gsmConnectCmd = new RelayCommand(param => GsmConnect());
                }
                return _gsmConnectCmd;
            }
        }
        /// <summary>
        /// Sets LoadGSMParams to true before the operation is sent, so whatever reads the flag
        /// after this click sees true.
        /// </summary>
        void GsmConnect()
        {
            // enable loading the GSM Parameters only on connect button click
            LoadGSMParams = true;

            // inhibit parameter refresh no during the process
            CommResources.ConnectionRefreshEnabled = false;   // do not allow refresh during reconnect operation

            // send operation
            SendOperationCommand(UniversalConnect.StdCommands.BoardOperation.GSMConnect);
        }
        #endregion

        #region GSM Disconnect
        /// <summary>
        /// Commad sent to GSM to disconnect it from the networks
        /// </summary>
        public ICommand GsmDisconnectCmd
        {
            get
            {
                // Built once on first access and reused afterwards.
                if (_gsmDisconnectCmd == null)
                {
                    _gsmDisconnectCmd = new RelayCommand(param => GsmDisconnect());
                }
                return _gsmDisconnectCmd;
            }
        }
        /// <summary>
        /// Stops the download loop and hides the progress bar before the disconnect operation is
        /// sent.
        /// </summary>
        void GsmDisconnect()
        {
            // reset timer loop update
            DataDownloadTimer.Stop();
            DownloadBarVis = Visibility.Collapsed;

            // send operation
            SendOperationCommand(UniversalConnect.StdCommands.BoardOperation.GSMDisconnect);
        }
        #endregion



        #region Command Byte Transmission
        /// <summary>
        /// Connection flag for the GSM link, raised to the view only on change.
        /// </summary>
        public bool GSM_Connected
        {
            get { return _gsm_Connected; }
            set
            {
                if (value != _gsm_Connected)
                {
                    _gsm_Connected = value;
                    OnPropertyChanged(nameof(GSM_Connected));
                }
            }
        }

        /// <summary>
        /// GsmConnected status is the test (i.e. GSM sensor issues a new connect without caring for the current status of its remote connections)
        /// Connect with GSM is the actual connect media to the networks
        /// </summary>
        public GSM_Commode GSM_Mode
        {
            // Current connection mode value, raised to the view only on change.
            get { return _gsm_Mode; }
            set
            {
                if (value != _gsm_Mode)
                {
                    _gsm_Mode = value;
                    OnPropertyChanged(nameof(GSM_Mode));
                }
            }
        }

        /// <summary>
        /// update the communication status message within the GSM graphics
        /// </summary>
        public string GSMComMessage
        {
            // Status text set by each read method before its command is sent.
            get { return _gsmComMessage; }
            set
            {
                if (value != _gsmComMessage)
                {
                    _gsmComMessage = value;
                    OnPropertyChanged(nameof(GSMComMessage));
                }
            }
        }
        #endregion

        #region Wake Up Schedule
        /// <summary>
        /// GSM Wake-up timer interval in seconds
        /// </summary>
        public UInt32 GSM_WakeupTimer
        {
            // Wake-up interval value, raised to the view only on change.
            get { return _gsm_WakeupTimer; }
            set
            {
                if (value != _gsm_WakeupTimer)
                {
                    _gsm_WakeupTimer = value;
                    OnPropertyChanged(nameof(GSM_WakeupTimer));
                }
            }
        }

        /// <summary>
        /// GSM wake-up timer and scheduler (hh:mm =seconds) interval/schdeduled to check if a new communication is requested
        /// </summary>
        public UInt32 GSM_WakeupTime
        {
            // Scheduled wake-up value, raised to the view only on change.
            get { return _gsm_WakeupTime; }
            set
            {
                if (value != _gsm_WakeupTime)
                {
                    _gsm_WakeupTime = value;
                    OnPropertyChanged(nameof(GSM_WakeupTime));
                }
            }
        }

        /// <summary>
        /// Wake-up scheduled communication parameters (timer and   schedule) have no been set or were lost/erased.
        /// </summary>
        public bool GSM_EEpromResetoccured
        {
            // Flag raised to the view when it changes between true and false.
            get { return _gsm_EEpromResetoccured; }
            set
            {
                if (value != _gsm_EEpromResetoccured)
                {
                    _gsm_EEpromResetoccured = value;
                    OnPropertyChanged(nameof(GSM_EEpromResetoccured));
                }
            }
        }
        #endregion

        #region Data Download
        /// <summary>
        /// Visibility of the Connetced UI elements for GSM monitor
        /// </summary>
        public Visibility GSM_ConnectedVis
        {
            // Visibility for elements shown while connected; paired with GSM_ConnectedVisNeg for
            // the opposite elements.
            get { return _gsm_ConnectedVis; }
            set
            {
                if (value != _gsm_ConnectedVis)
                {
                    _gsm_ConnectedVis = value;
                    OnPropertyChanged(nameof(GSM_ConnectedVis));
                }
            }
        }

        /// <summary>
        /// Negative visibility of the Connetced UI elements for GSM monitor
        /// </summary>
        public Visibility GSM_ConnectedVisNeg
        {
            // Opposite visibility of GSM_ConnectedVis; this setter does not keep the two in step,
            // so callers set both.
            get { return _gsm_ConnectedVisNeg; }
            set
            {
                if (value != _gsm_ConnectedVisNeg)
                {
                    _gsm_ConnectedVisNeg = value;
                    OnPropertyChanged(nameof(GSM_ConnectedVisNeg));
                }
            }
        }

        #endregion
        #region Connect/Disconnect Board commands
        /// <summary>
        /// async void with no try/catch, so an exception from OneshotMode is not returned to the
        /// caller. Callers get control back at the first await, before the operation is sent.
        /// </summary>
        private async void SendOperationCommand(UniversalConnect.StdCommands.BoardOperation op)
        {
            // The connection is switched to oneshot mode with the Command delay before the
            // operation is built, so the send below goes out in that mode.
            await Connection.OneshotMode(ConnectionManager.OneshotDelayTime.Command);

            // The data tab is turned off, so the read handlers' check of DataTabEnabled will start
            // DataDownloadTimer when they finish.
            DataTabEnabled = false;
            // Resets the retry count used for the connection operation before a new send.
            RetryConnection = 0;

            // A new Operation replaces ConnectionOp on each call; its result is handled by
            // ConnectionOp_Completed.
            ConnectionOp = new UniversalConnect.StdCommands.Operation(this.Connection.portHandler);
            ConnectionOp.OperationCode = op;
            ConnectionOp.Completed += new UniversalConnect.CommandCompletedEventHandler(ConnectionOp_Completed);
            ConnectionOp.send();
        }
        #endregion
        #endregion
    }
}
