/*
 * Moves a fixed set of GSM board settings between the board and the ReadOnlyParameters variables.
 * The string indexer finds each variable by property name via reflection, shows its text and
 * converts edited text back into the variable's type. Download and upload both go through
 * Transfer, which sends one read or write command per name in SettingNames, in order, and drives a
 * progress bar. The network search reads the list of visible networks, parses it and replaces the
 * available-network list.
 */
using System.Windows;
using System.Windows.Input;
using UniversalConnect;
using UniversalConnect.StdCommands;

namespace CyvaLio
{
    /// <summary>
    /// GSM board settings the GSM page does not edit (identity, sender, SIM, APN, SMTP, FTP): the
    /// view binds each one by its ReadOnlyParameters name through the indexer, e.g. [GSM_APN_Name].
    /// Download reads them all from the board, Upload writes them all back. Networks lists the
    /// networks the modem sees.
    /// </summary>
    public class GSMSettingsViewModel : ObservableObject
    {
        /// <summary>
        /// The order of this array is the transfer order. Each entry must name a ReadOnlyParameters
        /// property whose value is ITargetWritable. There are 21 names, which also sets LoadingMax.
        /// </summary>
        private static readonly string[] SettingNames =
        {
            "GSM_Converter_ID", "GSM_Sensor_ID", "GSM_Enable_remote_update", "GSM_Mail_address_sender",
            "GSM_SIM_PIN", "GSM_SMS_Service_center", "GSM_APN_Name", "GSM_APN_username", "GSM_APN_password",
            "GSM_En_data_roaming", "GSM_SMTP_server", "GSM_SMTP_Port", "GSM_SMTP_username", "GSM_SMTP_password",
            "GSM_FTP_server", "GSM_FTP_username", "GSM_FTP_password", "GSM_FTP_workdir_1", "GSM_FTP_workdir_2",
            "GSM_FTP_workdir_3", "GSM_Email_send_by_ftp",
        };

        /// <summary>
        /// Each command is built on its first get and the same instance is returned after that.
        /// </summary>
        private ICommand _settingsDownloadCmd;
        private ICommand _settingsUploadCmd;
        private ICommand _networksSearchCmd;
        private string _statusMessage;
        private double _loadingIndex;
        private Visibility _loadingVisibility = Visibility.Collapsed;

        /// <summary>
        /// The singletons are exposed so the view can bind to them directly.
        /// </summary>
        public CommonResources CommResources => CommonResources.Instance;
        public ConnectionManager Connection => ConnectionManager.Instance;
        public ReadOnlyParameters DeviceMeasures => ReadOnlyParameters.Instance;
        public UIElements UserInterface => UIElements.Instance;

        public string this[string name]
        {
            // Shows the variable's text form, as ValAsString produces it.
            get { return Setting(name).ValAsString; }
            set
            {
                // String variables take the text as it is. UInt16 and Byte variables take it only
                // when it parses and fits, so "300" is rejected for a byte. Any other type or text
                // leaves the stored value unchanged.
                switch (Setting(name))
                {
                    case WritableStringTargetVariable s:
                        s.Value = value;
                        break;
                    case WritableUInt16TargetVariable u when ushort.TryParse(value, out ushort n):
                        u.Value = n;
                        break;
                    case WritableByteTargetVariable b when byte.TryParse(value, out byte n):
                        b.Value = n;
                        break;
                }
                // Raised even when nothing was stored, so the bound boxes re-read the value and
                // drop rejected input.
                OnPropertyChanged("Item[]");
            }
        }

        /// <summary>
        /// Looks the variable up by name via reflection. An unknown name makes GetProperty return
        /// null, so the call throws; a property that is not ITargetWritable fails the cast.
        /// </summary>
        private ITargetWritable Setting(string name) => (ITargetWritable)typeof(ReadOnlyParameters).GetProperty(name).GetValue(DeviceMeasures);

        /// <summary>
        /// Equals the number of settings, 21, so LoadingIndex reaches it once every setting is
        /// transferred.
        /// </summary>
        public double LoadingMax => SettingNames.Length;

        public double LoadingIndex
        {
            get { return _loadingIndex; }
            set
            {
                if (value != _loadingIndex)
                {
                    _loadingIndex = value;
                    OnPropertyChanged(nameof(LoadingIndex));
                }
            }
        }

        public string StatusMessage
        {
            get { return _statusMessage; }
            set
            {
                if (value != _statusMessage)
                {
                    _statusMessage = value;
                    OnPropertyChanged(nameof(StatusMessage));
                }
            }
        }

        public Visibility LoadingVisibility
        {
            get { return _loadingVisibility; }
            set
            {
                if (value != _loadingVisibility)
                {
                    _loadingVisibility = value;
                    OnPropertyChanged(nameof(LoadingVisibility));
                }
            }
        }

        /// <summary>
        /// Download and upload share Transfer. The factory builds a fresh read or write command for
        /// each setting, bound to that setting's variable.
        /// </summary>
        public ICommand SettingsDownloadCmd => _settingsDownloadCmd ??= new RelayCommand(async param =>
            await Transfer("Reading GSM settings...", "Download Completed", name => new ReadGSMPar(Connection.portHandler) { Variable = Setting(name) }));

        public ICommand SettingsUploadCmd => _settingsUploadCmd ??= new RelayCommand(async param =>
            await Transfer("Writing GSM settings...", "Upload Completed", name => new WriteGSMPar(Connection.portHandler) { Variable = Setting(name) }));

        public ICommand NetworksSearchCmd => _networksSearchCmd ??= new RelayCommand(async param => await NetworksSearch());

        /// <summary>
        /// One command per setting, one after the other; stops at the first that fails.
        /// </summary>
        private async Task Transfer(string message, string doneMessage, System.Func<string, Command> command)
        {
            StatusMessage = message;
            LoadingVisibility = Visibility.Visible;
            // Resets the progress bar before the first command.
            LoadingIndex = 0;
            foreach (string name in SettingNames)
            {
                // Commands are awaited one at a time. At the first failure the loop ends: settings
                // already transferred keep their values, but the view is not notified of them.
                if (!ConnectionManager.Ok(await ConnectionManager.Exec(command(name))))
                {
                    StatusMessage = "Board not responding";
                    // The error text appends the failing variable's string form.
                    UserInterface.ShowSystemMSG("Error on " + Setting(name));
                    LoadingVisibility = Visibility.Collapsed;
                    return;
                }
                LoadingIndex++;
            }
            // "Item[]" refreshes every indexer binding at once, after all settings have succeeded.
            OnPropertyChanged("Item[]");
            StatusMessage = doneMessage;
            UserInterface.ShowSystemMSG(doneMessage);
            LoadingVisibility = Visibility.Collapsed;
        }

        private async Task NetworksSearch()
        {
            StatusMessage = "Searching networks...";
            LoadingVisibility = Visibility.Visible;
            // Filled by the read command with the modem's raw network list.
            Networks_List networks = new Networks_List();
            if (ConnectionManager.Ok(await ConnectionManager.Exec(new ReadGSMTest(Connection.portHandler) { Variable = networks })))
            {
                // The parsed list is stored on CommonResources, then copied into the device list
                // after that list is cleared, so no stale networks remain.
                CommResources.GSM_NetworksInfo = GsmNetwork.Parse(networks.Value.ToArray());
                DeviceMeasures.GSM_AvaiableNetworks.Clear();
                DeviceMeasures.GSM_AvaiableNetworks.AddRange(CommResources.GSM_NetworksInfo);
                StatusMessage = DeviceMeasures.GSM_AvaiableNetworks.Count + " networks found";
            }
            else
            {
                // On failure both network lists keep their previous contents.
                StatusMessage = "Error Reading GSM Networks";
            }
            LoadingVisibility = Visibility.Collapsed;
        }
    }
}
