/*
 * Drives the GSM test page. Each action writes one or more board variables through WriteGSMTest
 * commands, then usually calls Refresh to read the status back. Refresh reads signal, operator,
 * sending and test status and the board clock with ReadGSMTest commands, then fills the bound
 * texts. SMS and e-mail go to contacts in the board's books; the zero-based index selected on the
 * page is sent as a 1-based contact number. When a file is attached, its bytes go to the board and
 * a separate attachment trigger is used. Board writes in each action are chained with &&, so a
 * failed write stops the ones after it.
 */
using System.IO;
using System.Globalization;
using System.Windows.Input;
using MaterialDesignThemes.Wpf;
using UniversalConnect.StdCommands;

namespace CyvaLio
{
    /// <summary>
    /// Tests of the GSM board: its network state, an SMS or e-mail to a contact of its books, the
    /// data and FTP connection tests, its clock, modem reset and standby.
    /// </summary>
    public class GSMTestViewModel : ObservableObject
    {
        /// <summary>
        /// Sent unchanged as the value of the modem reset and modem shutdown variables.
        /// </summary>
        private const ushort ModemResetKey = 0x47C5;
        private const ushort ModemShutdownKey = 0x57D3;

        /// <summary>
        /// 99 means unknown, so the icon shows SignalOff until the first Refresh.
        /// </summary>
        private byte _signalLevel = 99;
        private string _operatorName, _brand, _status, _gsmDate, _gsmTime;
        /// <summary>
        /// The message texts start empty rather than null. A null attachment means a plain e-mail
        /// is sent.
        /// </summary>
        private string _smsText = string.Empty, _emailText = string.Empty, _attachmentFile;
        /// <summary>
        /// Zero-based positions in the contact lists; the board receives position + 1, that is
        /// contact 1 to 5.
        /// </summary>
        private int _smsContact, _emailContact;
        private ICommand _refreshCmd, _sendSmsCmd, _sendEmailCmd, _attachFileCmd, _removeFileCmd, _lastLogCmd,
                         _testConnectionCmd, _ftpTestConnectionCmd, _syncDateTimeCmd, _modemResetCmd, _modemStandbyCmd;

        public CommonResources CommResources => CommonResources.Instance;
        public ConnectionManager Connection => ConnectionManager.Instance;
        public ReadOnlyParameters DeviceMeasures => ReadOnlyParameters.Instance;
        public UIElements UserInterface => UIElements.Instance;

        /// <summary>
        /// The board's books as it holds them ("name;number"); the position is the contact number sent.
        /// </summary>
        public string[] PhoneContacts => new[] { DeviceMeasures.GSM_Mobile_num_1.Value, DeviceMeasures.GSM_Mobile_num_2.Value, DeviceMeasures.GSM_Mobile_num_3.Value, DeviceMeasures.GSM_Mobile_num_4.Value, DeviceMeasures.GSM_Mobile_num_5.Value };
        /// <summary>
        /// Builds a new array on each read from the current values of the five address variables;
        /// position i is contact i + 1.
        /// </summary>
        public string[] EmailContacts => new[] { DeviceMeasures.GSM_Mail_address_1.Value, DeviceMeasures.GSM_Mail_address_2.Value, DeviceMeasures.GSM_Mail_address_3.Value, DeviceMeasures.GSM_Mail_address_4.Value, DeviceMeasures.GSM_Mail_address_5.Value };

        /// <summary>
        /// Bound to the selected index of the contact list.
        /// </summary>
        public int SmsContact { get => _smsContact; set => Set(ref _smsContact, value, nameof(SmsContact)); }
        public int EmailContact { get => _emailContact; set => Set(ref _emailContact, value, nameof(EmailContact)); }
        public string SmsText { get => _smsText; set => Set(ref _smsText, value, nameof(SmsText)); }
        public string EmailText { get => _emailText; set => Set(ref _emailText, value, nameof(EmailText)); }
        public string AttachmentFile { get => _attachmentFile; set => Set(ref _attachmentFile, value, nameof(AttachmentFile)); }
        public string OperatorName { get => _operatorName; set => Set(ref _operatorName, value, nameof(OperatorName)); }
        public string Brand { get => _brand; set => Set(ref _brand, value, nameof(Brand)); }
        public string Status { get => _status; set => Set(ref _status, value, nameof(Status)); }
        public string GsmDate { get => _gsmDate; set => Set(ref _gsmDate, value, nameof(GsmDate)); }
        public string GsmTime { get => _gsmTime; set => Set(ref _gsmTime, value, nameof(GsmTime)); }

        /// <summary>
        /// Signal quality as the modem gives it: 0..31, 99 unknown.
        /// </summary>
        public byte SignalLevel
        {
            get { return _signalLevel; }
            set
            {
                Set(ref _signalLevel, value, nameof(SignalLevel));
                // SignalKind is raised on every set, even when the level is unchanged.
                OnPropertyChanged(nameof(SignalKind));
            }
        }

        /// <summary>
        /// Thresholds: 0 gives the outline icon, 1–9 one bar, 10–19 two, 20–31 three, and anything
        /// above 31, such as 99, SignalOff. For example, 15 gives SignalCellular2.
        /// </summary>
        public PackIconKind SignalKind => SignalLevel > 31 ? PackIconKind.SignalOff
                                        : SignalLevel == 0 ? PackIconKind.SignalCellularOutline
                                        : SignalLevel < 10 ? PackIconKind.SignalCellular1
                                        : SignalLevel < 20 ? PackIconKind.SignalCellular2 : PackIconKind.SignalCellular3;

        public ICommand RefreshCmd => _refreshCmd ??= new RelayCommand(async param => await Refresh());

        public ICommand SendSmsCmd => _sendSmsCmd ??= new RelayCommand(async param =>
        {
            DeviceMeasures.GSM_SMS_Body.Value = SmsText;
            DeviceMeasures.GSM_SMS_Send.Value = (byte)(SmsContact + 1);
            // The body is written before the send trigger; if the body write fails, && skips the
            // trigger. Refresh then reads back the sending status.
            Report(await Write(DeviceMeasures.GSM_SMS_Body) && await Write(DeviceMeasures.GSM_SMS_Send), "SMS Sent", "SMS Send Error");
            await Refresh();
        });

        public ICommand SendEmailCmd => _sendEmailCmd ??= new RelayCommand(async param =>
        {
            DeviceMeasures.GSM_Mail_Body.Value = EmailText;
            bool sent = await Write(DeviceMeasures.GSM_Mail_Body);
            // With an attachment, the whole file is read into the attachment variable and the
            // contact goes to GSM_Send_Attach; without one, GSM_Mail_Send is used instead. Each
            // step runs only if the body write succeeded.
            if (sent && AttachmentFile != null)
            {
                DeviceMeasures.GSM_Mail_Attachment.Value = new(File.ReadAllBytes(AttachmentFile));
                DeviceMeasures.GSM_Send_Attach.Value = (byte)(EmailContact + 1);
                sent = await Write(DeviceMeasures.GSM_Mail_Attachment) && await Write(DeviceMeasures.GSM_Send_Attach);
            }
            else if (sent)
            {
                DeviceMeasures.GSM_Mail_Send.Value = (byte)(EmailContact + 1);
                sent = await Write(DeviceMeasures.GSM_Mail_Send);
            }
            Report(sent, "E-mail Sent", "E-mail Send Error");
            await Refresh();
        });

        public ICommand AttachFileCmd => _attachFileCmd ??= new RelayCommand(param =>
        {
            // The dialog opens in the data folder; cancelling leaves the current attachment.
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog { InitialDirectory = CommResources.DataFolder };
            if (dialog.ShowDialog() == true)
                AttachmentFile = dialog.FileName;
        });

        public ICommand RemoveFileCmd => _removeFileCmd ??= new RelayCommand(param => AttachmentFile = null);

        /// <summary>
        /// Puts the board's last log row into both messages.
        /// </summary>
        public ICommand LastLogCmd => _lastLogCmd ??= new RelayCommand(async param =>
        {
            // Decodes only when the read succeeds and returns at least GarvavanDataLog.Size bytes.
            // Otherwise an error is shown and both texts are left as they were.
            if (await Read(DeviceMeasures.GSM_LastLog) && DeviceMeasures.GSM_LastLog.Value.Count >= GarvavanDataLog.Size)
            {
                GarvavanDataLog row = GarvavanDataLog.Decode(DeviceMeasures.GSM_LastLog.Value.ToArray());
                // Invariant culture keeps a decimal point in the numbers. The same line overwrites
                // both the SMS and the e-mail text.
                SmsText = EmailText = string.Format(CultureInfo.InvariantCulture, "{0:dd/MM/yyyy HH:mm} Flow={1} T+={2} T-={3} P={4}",
                                                    row.Timestamp, row.Flow, row.TotalPositive, row.TotalNegative, row.Pressure);
            }
            else
                UserInterface.ShowSystemMSG("Error Reading GSM Last Log Row");
        });

        public ICommand TestConnectionCmd => _testConnectionCmd ??= new RelayCommand(async param =>
        {
            // Writing 1 starts the test; its result appears later as GSM_Data_Test_Status in
            // Refresh.
            DeviceMeasures.GSM_Data_Test_Connection.Value = 1;
            Report(await Write(DeviceMeasures.GSM_Data_Test_Connection), "Data Test Sent", "Data Test Send Error");
            await Refresh();
        });

        public ICommand FtpTestConnectionCmd => _ftpTestConnectionCmd ??= new RelayCommand(async param =>
        {
            DeviceMeasures.GSM_FTP_Test_Connection.Value = 1;
            Report(await Write(DeviceMeasures.GSM_FTP_Test_Connection), "FTP Test Sent", "FTP Test Send Error");
            await Refresh();
        });

        public ICommand SyncDateTimeCmd => _syncDateTimeCmd ??= new RelayCommand(async param =>
        {
            // Sends the PC's local time in the form GsmClock.Format produces.
            DeviceMeasures.GSM_Sync_Date_Time.Value = GsmClock.Format(System.DateTime.Now);
            Report(await Write(DeviceMeasures.GSM_Sync_Date_Time), "GSM Date Time Updated", "Error Writing GSM Date Time");
            await Refresh();
        });

        public ICommand ModemResetCmd => _modemResetCmd ??= new RelayCommand(async param =>
        {
            DeviceMeasures.GSM_Modem_Reset.Value = ModemResetKey;
            // Unlike the other actions, reset and standby do not call Refresh afterwards.
            Report(await Write(DeviceMeasures.GSM_Modem_Reset), "Modem Reset Sent", "Modem Reset Error");
        });

        public ICommand ModemStandbyCmd => _modemStandbyCmd ??= new RelayCommand(async param =>
        {
            DeviceMeasures.GSM_Modem_shutdown.Value = ModemShutdownKey;
            Report(await Write(DeviceMeasures.GSM_Modem_shutdown), "Modem Standby Sent", "Modem Standby Error");
        });

        /// <summary>
        /// Reads the board's network and sending state and its clock. The operator, when the modem
        /// gives it as a PLMN number, is looked up in the imported operator database.
        /// </summary>
        private async Task Refresh()
        {
            // The || chain stops at the first failed read. Then no property is updated and the
            // values already shown remain.
            if (!await Read(DeviceMeasures.GSM_Signal_strength) || !await Read(DeviceMeasures.GSM_Operator_name) ||
                !await Read(DeviceMeasures.GSM_SMS_Sending_Status) || !await Read(DeviceMeasures.GSM_Mail_Sending_Status) ||
                !await Read(DeviceMeasures.GSM_Data_Test_Status) || !await Read(DeviceMeasures.GSM_FTP_Test_Status) ||
                !await Read(DeviceMeasures.GSM_Get_Date_Time))
            {
                UserInterface.ShowSystemMSG("Error Reading GSM State");
                return;
            }
            SignalLevel = DeviceMeasures.GSM_Signal_strength.Value;
            OperatorName = DeviceMeasures.GSM_Operator_name.Value;
            // A numeric operator is taken as a PLMN and shown as "brand (operator)" from the
            // operator database; a text name leaves Brand empty.
            Brand = uint.TryParse(OperatorName, out uint plmn)
                  ? SqLiteDataAccess.Instance.GetBrandFromPlmn(plmn) + " (" + SqLiteDataAccess.Instance.GetOperatorFromPlmn(plmn) + ")" : string.Empty;
            Status = "SMS: " + DeviceMeasures.GSM_SMS_Sending_Status.Value + "  E-mail: " + DeviceMeasures.GSM_Mail_Sending_Status.Value
                   + "  Data: " + DeviceMeasures.GSM_Data_Test_Status.Value + "  FTP: " + DeviceMeasures.GSM_FTP_Test_Status.Value;
            // A clock value that GsmClock cannot parse shows dashed placeholders in both fields.
            bool dated = GsmClock.TryParse(DeviceMeasures.GSM_Get_Date_Time.Value, out System.DateTime date);
            GsmDate = dated ? date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) : "--/--/----";
            GsmTime = dated ? date.ToString("HH:mm:ss", CultureInfo.InvariantCulture) : "--:--:--";
        }

        /// <summary>
        /// Each call builds one command for the given variable and awaits its result.
        /// </summary>
        private async Task<bool> Read(ITargetVariable variable) => ConnectionManager.Ok(await ConnectionManager.Exec(new ReadGSMTest(Connection.portHandler) { Variable = variable }));

        private async Task<bool> Write(ITargetWritable variable) => ConnectionManager.Ok(await ConnectionManager.Exec(new WriteGSMTest(Connection.portHandler) { Variable = variable }));

        private void Report(bool done, string doneMessage, string errorMessage) => UserInterface.ShowSystemMSG(done ? doneMessage : errorMessage);

        /// <summary>
        /// Equals also handles null and boxed values; no change event is raised when the value is
        /// the same.
        /// </summary>
        private void Set<T>(ref T field, T value, string name)
        {
            if (!Equals(field, value))
            {
                field = value;
                OnPropertyChanged(name);
            }
        }
    }
}
