/*
 * Walks a GSM board's settings one entry per call: a read sequence fills the view model's phone,
 * e-mail and schedule fields, and matching write sequences send edited settings and identification
 * values back. Each step stops DataDownloadTimer, advances PAR_Read_Index up to PAR_Read_MaxIndex,
 * and sends the command for that index; WriteGSMParam_Completed restarts the timer while
 * DataTabEnabled is false. Reaching the last index runs a closing block that updates visibility
 * flags and shared CommResources state. It also exposes commands that open a confirmation dialog
 * for a memory or log reset. That dialog reports its outcome through the shared
 * CommandDialogParams singleton.
 */
using CyvaLio.Utility;
using UniversalConnect;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Threading.Tasks;
using WPFLocalizeExtension.Engine;
using UniversalConnect.StdCommands;

namespace CyvaLio.ViewModels
{
    public partial class UserControlGSMViewModel : ObservableObject
    {
        #region Read GSM Params

        /// <summary>
        /// Runs one read step per call, and DataDownloadTimer is stopped at entry. Below the last
        /// index it only advances and sends the next read. At the last index it copies the
        /// downloaded values into the editable fields, updates connection state, and may hand off
        /// to a converter-data or clock update instead of sending a read.
        /// </summary>
        private void ReadGSMConfigParams()
        {
            DataDownloadTimer.Stop();
            // The index is incremented before the switch, so each call reads the entry one past
            // the one read on the previous call.
            if (PAR_Read_Index < PAR_Read_MaxIndex)
                PAR_Read_Index++;
            else
            {
                // Stored values have the form "name;number". For example, "Home;5550100" gives the
                // name "Home" and the number "5550100", and any parts after a second ';' are
                // ignored. A value with no ';' still sets the name and then throws on index 1,
                // leaving the number unchanged. A null value throws before either field is set.
                // The empty catch keeps one bad entry from stopping the rest.
                try
                {
                    string[] Mobile_data = DeviceMeasures.GSM_Mobile_num_1.Value.Split(';');
                    Phone1_Name = Mobile_data[0];
                    Phone1_Number = Mobile_data[1];
                }
                catch { }
                try
                {
                    string[] Mobile_data = DeviceMeasures.GSM_Mobile_num_2.Value.Split(';');
                    Phone2_Name = Mobile_data[0];
                    Phone2_Number = Mobile_data[1];
                }
                catch { }
                try
                {
                    string[] Mobile_data = DeviceMeasures.GSM_Mobile_num_3.Value.Split(';');
                    Phone3_Name = Mobile_data[0];
                    Phone3_Number = Mobile_data[1];
                }
                catch { }
                try
                {
                    string[] Mobile_data = DeviceMeasures.GSM_Mobile_num_4.Value.Split(';');
                    Phone4_Name = Mobile_data[0];
                    Phone4_Number = Mobile_data[1];
                }
                catch { }
                try
                {
                    string[] Mobile_data = DeviceMeasures.GSM_Mobile_num_5.Value.Split(';');
                    Phone5_Name = Mobile_data[0];
                    Phone5_Number = Mobile_data[1];
                }
                catch { }
                EnablePhones();
                try
                {
                    string[] Mail_address = DeviceMeasures.GSM_Mail_address_1.Value.Split(';');
                    Email1_Name = Mail_address[0];
                    Email1_Address = Mail_address[1];
                }
                catch { }
                try
                {
                    string[] Mail_address = DeviceMeasures.GSM_Mail_address_2.Value.Split(';');
                    Email2_Name = Mail_address[0];
                    Email2_Address = Mail_address[1];
                }
                catch { }
                try
                {
                    string[] Mail_address = DeviceMeasures.GSM_Mail_address_3.Value.Split(';');
                    Email3_Name = Mail_address[0];
                    Email3_Address = Mail_address[1];
                }
                catch { }
                try
                {
                    string[] Mail_address = DeviceMeasures.GSM_Mail_address_4.Value.Split(';');
                    Email4_Name = Mail_address[0];
                    Email4_Address = Mail_address[1];
                }
                catch { }
                try
                {
                    string[] Mail_address = DeviceMeasures.GSM_Mail_address_5.Value.Split(';');
                    Email5_Name = Mail_address[0];
                    Email5_Address = Mail_address[1];
                }
                catch { }
                EnableEmails();
                // Schedule values are copied unchanged and are not parsed or range-checked here,
                // so whatever the board returned is what the UI shows.
                Loc_SMS_DayOfWeek = DeviceMeasures.GSM_Days_of_Week_sms.Value;
                Loc_SMS_DayOfMonth = DeviceMeasures.GSM_Days_of_Month_sms.Value;
                Loc_SMS_Hour = DeviceMeasures.GSM_Hours_sms.Value;
                Loc_EMAIL_DayOfWeek = DeviceMeasures.GSM_Days_of_Week_email.Value;
                Loc_EMAIL_DayOfMonth = DeviceMeasures.GSM_Days_of_Month_email.Value;
                Loc_EMAIL_Hour = DeviceMeasures.GSM_Hours_email.Value;
                Loc_ELOG_DayOfWeek = DeviceMeasures.GSM_Days_of_Week_email_att.Value;
                Loc_ELOG_DayOfMonth = DeviceMeasures.GSM_Days_of_Month_email_att.Value;
                Loc_ELOG_Hour = DeviceMeasures.GSM_Hours_email_att.Value;
                Loc_FTP_DayOfWeek = DeviceMeasures.GSM_Days_of_Week_Data.Value;
                Loc_FTP_DayOfMonth = DeviceMeasures.GSM_Days_of_Month_Data.Value;
                Loc_FTP_Hour = DeviceMeasures.GSM_Hours_Data.Value;
                EnableEmails();
                // The first full download after connecting marks the board as connected and
                // enables saving. Every later download only reports completion.
                if (!GSM_Connected)
                {
                    GSM_Connected = true;
                    GSM_ConnectedVis = Visibility.Visible;
                    GSM_ConnectedVisNeg = Visibility.Hidden;
                    LocalizeDictionary.Instance.GetLocalizedObject("commandCompletedtext", null, LocalizeDictionary.Instance.Culture).ToString();

                    UserInterface.ShowSystemMSG("GSM Board Connected");

                    SaveFileAsEnabled = true;
                    // GSM_RefreshData is raised only when connection refresh is enabled, so with
                    // refresh disabled the first connection does not request further refreshes.
                    if (CommResources.ConnectionRefreshEnabled)
                        CommResources.GSM_RefreshData = true;
                }
                else
                    UserInterface.ShowSystemMSG("Download Completed");

                DownloadBarVis = Visibility.Collapsed;
                DataTabEnabled = true;
                CommResources.GSM_ParametersDownloaded = true;
                // A completed download clears the flag that the reset handler sets once a memory
                // reset has been confirmed.
                GSM_EEpromResetoccured = false;
                // The comparison uses the hours plus the tens digit of the minutes. For "14:37:05"
                // this gives "143". A device time of "14:39:50" also gives "143", so no update is
                // requested, while "14:41:00" gives "144" and requests one. Loc_GsmTime must
                // contain a ':' followed by at least one character, otherwise this throws outside
                // any catch.
                string[] t = Loc_GsmTime.Split(':');
                string LocalTime = t[0] + t[1].Substring(0, 1);
                string PcTime = "";
                // Without a device time there is nothing to compare, so no clock update is
                // requested.
                if (CommResources.DeviceTime != null)
                {
                    string[] u = CommResources.DeviceTime.Split(':');
                    PcTime = u[0] + u[1].Substring(0, 1);
                    UpdateClockRequest = !PcTime.Contains(LocalTime);
                }
                else
                    UpdateClockRequest = false;
                // If either stored ID differs from the one entered in the UI, UpdateConverterData
                // runs and the clock check is skipped here. UpdateClockRequest stays set, and
                // WriteGSMidentificationParams acts on it when its own sequence finishes.
                if ((String.Compare(DeviceMeasures.GSM_Converter_ID.Value, UserInterface.ConverterId.Value) != 0) ||
                    (String.Compare(DeviceMeasures.GSM_Sensor_ID.Value, UserInterface.SensorId.Value) != 0))
                {
                    UpdateConverterData();
                    return;
                }
                else
                {
                    // The clock is only updated directly when both IDs already match.
                    if (UpdateClockRequest)
                    {
                        UpdateClock();
                        return;
                    }
                }
            }
            // If neither return above was taken, control still reaches this switch with the index
            // unchanged after the closing block, and the entry at that index is sent.
            switch (PAR_Read_Index)
            {
                case 1: ReadGSMParamCmd(DeviceMeasures.GSM_Mobile_num_1); break;
                case 2: ReadGSMParamCmd(DeviceMeasures.GSM_Mobile_num_2); break;
                case 3: ReadGSMParamCmd(DeviceMeasures.GSM_Mobile_num_3); break;
                case 4: ReadGSMParamCmd(DeviceMeasures.GSM_Mobile_num_4); break;
                case 5: ReadGSMParamCmd(DeviceMeasures.GSM_Mobile_num_5); break;
                case 6: ReadGSMParamCmd(DeviceMeasures.GSM_Mail_address_1); break;
                case 7: ReadGSMParamCmd(DeviceMeasures.GSM_Mail_address_2); break;
                case 8: ReadGSMParamCmd(DeviceMeasures.GSM_Mail_address_3); break;
                case 9: ReadGSMParamCmd(DeviceMeasures.GSM_Mail_address_4); break;
                case 10: ReadGSMParamCmd(DeviceMeasures.GSM_Mail_address_5); break;
                case 11: ReadGSMParamCmd(DeviceMeasures.GSM_Days_of_Week_sms); break;
                case 12: ReadGSMParamCmd(DeviceMeasures.GSM_Days_of_Month_sms); break;
                case 13: ReadGSMParamCmd(DeviceMeasures.GSM_Hours_sms); break;
                case 14: ReadGSMParamCmd(DeviceMeasures.GSM_Days_of_Week_email); break;
                case 15: ReadGSMParamCmd(DeviceMeasures.GSM_Days_of_Month_email); break;
                case 16: ReadGSMParamCmd(DeviceMeasures.GSM_Hours_email); break;
                case 17: ReadGSMParamCmd(DeviceMeasures.GSM_Days_of_Week_email_att); break;
                case 18: ReadGSMParamCmd(DeviceMeasures.GSM_Days_of_Month_email_att); break;
                case 19: ReadGSMParamCmd(DeviceMeasures.GSM_Hours_email_att); break;
                case 20: ReadGSMParamCmd(DeviceMeasures.GSM_Days_of_Week_Data); break;
                case 21: ReadGSMParamCmd(DeviceMeasures.GSM_Days_of_Month_Data); break;
                case 22: ReadGSMParamCmd(DeviceMeasures.GSM_Hours_Data); break;
                case 23: ReadGSMParamCmd(DeviceMeasures.GSM_Converter_ID); break;
                case 24: ReadGSMParamCmd(DeviceMeasures.GSM_Sensor_ID); break;
                // Indexes 25 to 31 call dedicated read routines rather than the generic parameter
                // read. Any index outside 1 to 31 sends nothing.
                case 25: ReadDateTime(); break; 
                case 26: ReadGSMSystemInfo(); break;
                case 27: ReadGSMmodemInfo(); break;
                case 28: ReadGSMDataLogMemoryInfo(); break;
                case 29: ReadGSMLastLogRow(); break;
                case 30: ReadGSMLastEventRow(); break;
                case 31: ReadGSMIPAddress(); break;
            }
        }
        #endregion
        #region Write GSM Params
        /// <summary>
        /// The RelayCommand is built on first access and cached. Executing it starts the download
        /// timer in WriteConfigParams mode, which begins an upload of the editable settings.
        /// </summary>
        public ICommand UploadParamFile_Cmd
        {
            get
            {
                if (_uploadParamFile_Cmd == null)
                {
                    _uploadParamFile_Cmd = new RelayCommand((param) =>
                    {
                        DataDownloadTimerStart(GSM_Commode.WriteConfigParams);
                    });
                }
                return _uploadParamFile_Cmd;
            }
        }
        /// <summary>
        /// Sends a single parameter write to the open port. Each call creates a new command object
        /// and attaches the completion handler to it.
        /// </summary>
        private void WriteGSMParamCmd(ITargetWritable var)
        {
            WriteGSMPar cmd = new(Connection.portHandler)
            {
                Variable = var
            };
            cmd.Completed += WriteGSMParam_Completed;
            cmd.send();
        }
        /// <summary>
        /// Restarting the timer only while DataTabEnabled is false is what chains the steps. Once a
        /// sequence sets DataTabEnabled to true at its last index, the next completion no longer
        /// restarts the timer, and the loop ends.
        /// </summary>
        private void WriteGSMParam_Completed(object sender, CommandCompletedEventArgs e)
        {
            if (!DataTabEnabled)
                DataDownloadTimer.Start();
        }
        /// <summary>
        /// Stepped the same way as the read sequence, but this one copies each edited UI value into
        /// its device variable and then writes it. The completion message is shown at the last
        /// index, and the write for that index is still dispatched by the switch.
        /// </summary>
        private void WriteGSMConfigParams()
        {
            DataDownloadTimer.Stop();
            if (PAR_Read_Index < PAR_Read_MaxIndex)
                PAR_Read_Index++;
            else
            {
                DownloadBarVis = Visibility.Collapsed;
                DataTabEnabled = true;
                UserInterface.ShowSystemMSG("Upload Completed");
            }
            // Cases 1 to 22 follow the same order as reads 1 to 22. An index above 22 writes
            // nothing, so no completion event arrives for that step.
            switch (PAR_Read_Index)
            {
                case 1:
                    // Each phone entry is sent as name, ';', the matching area code, then the
                    // number. For example, a name "Home", area code "39" and number "5550100" give
                    // "Home;395550100".
                    string Name1 = Phone1_Name + ";" + CommonResources.Instance.AreaCode1 + Phone1_Number;
                    DeviceMeasures.GSM_Mobile_num_1.Value = Name1;
                    WriteGSMParamCmd(DeviceMeasures.GSM_Mobile_num_1);
                    break;
                case 2:
                    string Name2 = Phone2_Name + ";" + CommonResources.Instance.AreaCode2 + Phone2_Number;
                    DeviceMeasures.GSM_Mobile_num_2.Value = Name2;
                    WriteGSMParamCmd(DeviceMeasures.GSM_Mobile_num_2);
                    break;
                case 3:
                    string Name3 = Phone3_Name + ";" + CommonResources.Instance.AreaCode3 + Phone3_Number;
                    DeviceMeasures.GSM_Mobile_num_3.Value = Name3;
                    WriteGSMParamCmd(DeviceMeasures.GSM_Mobile_num_3);
                    break;
                case 4:
                    string Name4 = Phone4_Name + ";" + CommonResources.Instance.AreaCode4 + Phone4_Number;
                    DeviceMeasures.GSM_Mobile_num_4.Value = Name4;
                    WriteGSMParamCmd(DeviceMeasures.GSM_Mobile_num_4);
                    break;
                case 5:
                    string Name5 = Phone5_Name + ";" + CommonResources.Instance.AreaCode5 + Phone5_Number;
                    DeviceMeasures.GSM_Mobile_num_5.Value = Name5;
                    WriteGSMParamCmd(DeviceMeasures.GSM_Mobile_num_5);
                    break;
                case 6:
                    // E-mail entries use the same "name;address" layout that the read step splits
                    // apart, with no area-code part.
                    string MailAddress1 = Email1_Name + ";" + Email1_Address;
                    DeviceMeasures.GSM_Mail_address_1.Value = MailAddress1;
                    WriteGSMParamCmd(DeviceMeasures.GSM_Mail_address_1);
                    break;
                case 7:
                    string MailAddress2 = Email2_Name + ";" + Email2_Address;
                    DeviceMeasures.GSM_Mail_address_2.Value = MailAddress2;
                    WriteGSMParamCmd(DeviceMeasures.GSM_Mail_address_2);
                    break;
                case 8:
                    string MailAddress3 = Email3_Name + ";" + Email3_Address;
                    DeviceMeasures.GSM_Mail_address_3.Value = MailAddress3;
                    WriteGSMParamCmd(DeviceMeasures.GSM_Mail_address_3);
                    break;
                case 9:
                    string MailAddress4 = Email4_Name + ";" + Email4_Address;
                    DeviceMeasures.GSM_Mail_address_4.Value = MailAddress4;
                    WriteGSMParamCmd(DeviceMeasures.GSM_Mail_address_4);
                    break;
                case 10:
                    string MailAddress5 = Email5_Name + ";" + Email5_Address;
                    DeviceMeasures.GSM_Mail_address_5.Value = MailAddress5;
                    WriteGSMParamCmd(DeviceMeasures.GSM_Mail_address_5);
                    break;
                case 11:
                    DeviceMeasures.GSM_Days_of_Week_sms.Value = Loc_SMS_DayOfWeek;
                    WriteGSMParamCmd(DeviceMeasures.GSM_Days_of_Week_sms);
                    break;
                case 12:
                    DeviceMeasures.GSM_Days_of_Month_sms.Value = Loc_SMS_DayOfMonth;
                    WriteGSMParamCmd(DeviceMeasures.GSM_Days_of_Month_sms);
                    break;
                case 13:
                    DeviceMeasures.GSM_Hours_sms.Value = Loc_SMS_Hour;
                    WriteGSMParamCmd(DeviceMeasures.GSM_Hours_sms);
                    break;
                case 14:
                    DeviceMeasures.GSM_Days_of_Week_email.Value = Loc_EMAIL_DayOfWeek;
                    WriteGSMParamCmd(DeviceMeasures.GSM_Days_of_Week_email);
                    break;
                case 15:
                    DeviceMeasures.GSM_Days_of_Month_email.Value = Loc_EMAIL_DayOfMonth;
                    WriteGSMParamCmd(DeviceMeasures.GSM_Days_of_Month_email);
                    break;
                case 16:
                    DeviceMeasures.GSM_Hours_email.Value = Loc_EMAIL_Hour;
                    WriteGSMParamCmd(DeviceMeasures.GSM_Hours_email);
                    break;
                case 17:
                    DeviceMeasures.GSM_Days_of_Week_email_att.Value = Loc_ELOG_DayOfWeek;
                    WriteGSMParamCmd(DeviceMeasures.GSM_Days_of_Week_email_att);
                    break;
                case 18:
                    DeviceMeasures.GSM_Days_of_Month_email_att.Value = Loc_ELOG_DayOfMonth;
                    WriteGSMParamCmd(DeviceMeasures.GSM_Days_of_Month_email_att);
                    break;
                case 19:
                    DeviceMeasures.GSM_Hours_email_att.Value = Loc_ELOG_Hour;
                    WriteGSMParamCmd(DeviceMeasures.GSM_Hours_email_att);
                    break;
                case 20:
                    DeviceMeasures.GSM_Days_of_Week_Data.Value = Loc_FTP_DayOfWeek;
                    WriteGSMParamCmd(DeviceMeasures.GSM_Days_of_Week_Data);
                    break;
                case 21:
                    DeviceMeasures.GSM_Days_of_Month_Data.Value = Loc_FTP_DayOfMonth;
                    WriteGSMParamCmd(DeviceMeasures.GSM_Days_of_Month_Data);
                    break;
                case 22:
                    DeviceMeasures.GSM_Hours_Data.Value = Loc_FTP_Hour;
                    WriteGSMParamCmd(DeviceMeasures.GSM_Hours_Data);
                    break;
            }
        }
        /// <summary>
        /// Writes the identification values taken from the UI: converter ID, sensor ID, an FTP
        /// username, a derived FTP password and a sender mail address. The last index also performs
        /// any clock update left pending by the read sequence.
        /// </summary>
        private void WriteGSMidentificationParams()
        {
            DataDownloadTimer.Stop();
            if (PAR_Read_Index < PAR_Read_MaxIndex)
                PAR_Read_Index++;
            else
            {
                DownloadBarVis = Visibility.Collapsed;
                DataTabEnabled = true;
                UserInterface.ShowSystemMSG("Update Params Completed");
                // UpdateClockRequest is cleared after use so that a later pass does not update the
                // clock again.
                if (UpdateClockRequest)
                {
                    UpdateClock();
                    UpdateClockRequest = false;
                }
            }
            switch (PAR_Read_Index)
            {
                case 1:
                    DeviceMeasures.GSM_Converter_ID.Value = UserInterface.ConverterId.Value;
                    WriteGSMParamCmd(DeviceMeasures.GSM_Converter_ID);
                    break;
                case 2:
                    DeviceMeasures.GSM_Sensor_ID.Value = UserInterface.SensorId.Value;
                    WriteGSMParamCmd(DeviceMeasures.GSM_Sensor_ID);
                    break;
                case 3:
                    // The FTP username is set to the sensor ID exactly as entered.
                    DeviceMeasures.GSM_FTP_username.Value = UserInterface.SensorId.Value;
                    WriteGSMParamCmd(DeviceMeasures.GSM_FTP_username);
                    break;
                case 4:
                    DeviceMeasures.GSM_FTP_password.Value = GetPasswordSensorID(UserInterface.SensorId.Value);
                    WriteGSMParamCmd(DeviceMeasures.GSM_FTP_password);
                    break;
                case 5:
                    // The sender address is the sensor ID followed by a fixed domain suffix.
                    DeviceMeasures.GSM_Mail_address_sender.Value = UserInterface.SensorId.Value + "@sensor-mail.example";
                    WriteGSMParamCmd(DeviceMeasures.GSM_Mail_address_sender);
                    break;
            }
        }
        /// <summary>
        /// Pads the sensor ID on the right with '0' until it is at least 8 characters long. It then
        /// takes everything from the fourth character on as a number n and appends (1 + n)² to the
        /// padded ID. For example, "12345" becomes "12345000", n is 45000, and the result is
        /// "12345000" + "2025090001". A null ID throws.
        /// </summary>
        private string GetPasswordSensorID(string Sensor_ID)
        {
            while (Sensor_ID.Length < 8)
                Sensor_ID = Sensor_ID + '0';
            // If the tail is not a valid UInt64 (for example it contains letters), TryParse leaves
            // s1 at 0, so "1" is appended.
            UInt64.TryParse(Sensor_ID.Substring(3), out UInt64 s1);
            // The arithmetic is done in UInt64, so large tails make the square wrap around in an
            // unchecked context rather than throw.
            return Sensor_ID + ((1 + s1) * (1 + s1)).ToString();
        }
        #endregion

        #region GSM Modem
        public ICommand GSM_EepromReset_Cmd
        {
            get
            {
                if (_gsm_EepromReset_Cmd == null)
                {
                    _gsm_EepromReset_Cmd = new RelayCommand((param) =>
                    {
                        GSM_EepromReset();
                    });
                }
                return _gsm_EepromReset_Cmd;
            }
        }
        public ICommand GSM_FormatLog_Cmd
        {
            get
            {
                if (_gsm_FormatLog_Cmd == null)
                {
                    _gsm_FormatLog_Cmd = new RelayCommand((param) =>
                    {
                        GSM_FormatLog();

                    });
                }
                return _gsm_FormatLog_Cmd;
            }
        }
        /// <summary>
        /// Every access returns the same shared instance, so handlers subscribed to it stay
        /// attached across dialogs until they remove themselves.
        /// </summary>
        public CommandDialogParams CmdDialogParams { get { return CommandDialogParams.Instance; } }
        /// <summary>
        /// Prepares a write of GSM_Reset_Eeprom and hands it to the shared dialog settings. It then
        /// opens a CommandDialog that lets the user run or cancel the write. The result is handled
        /// asynchronously by GSM_EepromReset_PropertyChanged.
        /// </summary>
        private void GSM_EepromReset()
        {
            string Title = "RESET MODEM MEMORY";
            string Message = "GSM internal memory reset";
            string SubMessage = "All data will be erased, save a settings file before continue";
            WriteGSM_Test = new WriteGSMTest(Connection.portHandler);
            // This value is what distinguishes the memory reset from the log format, which writes
            // a different value into the same variable.
            DeviceMeasures.GSM_Reset_Eeprom.Value = 0x6971;
            WriteGSM_Test.Variable = DeviceMeasures.GSM_Reset_Eeprom;
            // The handler is subscribed before the command is set and the dialog is shown, so a
            // Result change raised by the dialog cannot be missed.
            CmdDialogParams.PropertyChanged += GSM_EepromReset_PropertyChanged;
            CmdDialogParams.Title = Title;
            CmdDialogParams.Message = Message;
            CmdDialogParams.SubMessage = SubMessage;
            CmdDialogParams.AllowCancelOperation = true;
            CmdDialogParams.OutMsgLevel = CommandDialogParams.outMsgLevels.all;
            CmdDialogParams.ProgressBarEnabled = false;
            CmdDialogParams.SetCommand(WriteGSM_Test);
            cmdDlg = new CommandDialog(CommandDialog.OnclosingMode.Start)
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            // Show is non-modal and returns at once, so this method ends before the user decides.
            // The outcome arrives only through the Result property change.
            cmdDlg.Show();
        }
        /// <summary>
        /// Reacts only to changes of Result. It detaches itself on the first such change whatever
        /// the value, so each dialog gets at most one pass. Because it is async void, the delay
        /// below does not block the caller.
        /// </summary>
        private async void GSM_EepromReset_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Result")
            {
                CmdDialogParams.PropertyChanged -= GSM_EepromReset_PropertyChanged;
                if (CmdDialogParams.Result != CommandDialogParams.CommandDialogOutcomes.None)
                {
                    switch (CmdDialogParams.Result)
                    {
                        case CommandDialogParams.CommandDialogOutcomes.OK:

                            // On OK, the user is told to reconnect, this converter's stored GSM
                            // events are removed from the local database, and the new-events badge
                            // is cleared.
                            UIElements.Instance.ShowSystemMSG("Please reconnect the GSM module after 30 seconds");
                            SqLiteDataAccess.Instance.RemoveGsmEvents(UserInterface.ConverterId.Value);
                            CommResources.GSM_NewEventsBadge = string.Empty;
                            // The two-second pause lets the message be seen before the connection
                            // is dropped.
                            await Task.Delay(2000);
                            GsmDisconnect();
                            // The flag is set after disconnecting, and the next full download
                            // clears it again.
                            GSM_EEpromResetoccured = true;
                            break;
                        case CommandDialogParams.CommandDialogOutcomes.Abort:
                            break;
                        // Any other outcome leaves the handler without further action. A None
                        // result is also ignored here, but the handler is already detached at that
                        // point.
                        default:
                            return;
                    }
                }
            }
        }
        /// <summary>
        /// Built the same way as the memory reset, but with a different reset value and different
        /// texts. It subscribes the same result handler, so an OK result here runs the same steps:
        /// removing events, clearing the badge and disconnecting.
        /// </summary>
        private void GSM_FormatLog()
        {
            string Title = "RESET LOG MEMORY";
            string Message = "GSM internal log memory reset";
            string SubMessage = "All log data will be erased";
            WriteGSM_Test = new WriteGSMTest(Connection.portHandler);
            DeviceMeasures.GSM_Reset_Eeprom.Value = 0x6981;
            WriteGSM_Test.Variable = DeviceMeasures.GSM_Reset_Eeprom;
            CmdDialogParams.PropertyChanged += GSM_EepromReset_PropertyChanged;
            CmdDialogParams.Title = Title;
            CmdDialogParams.Message = Message;
            CmdDialogParams.SubMessage = SubMessage;
            CmdDialogParams.AllowCancelOperation = true;
            CmdDialogParams.OutMsgLevel = CommandDialogParams.outMsgLevels.all;
            CmdDialogParams.ProgressBarEnabled = false;
            CmdDialogParams.SetCommand(WriteGSM_Test);
            cmdDlg = new CommandDialog(CommandDialog.OnclosingMode.Start)
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            cmdDlg.Show();
        }
        #endregion
    }
}
