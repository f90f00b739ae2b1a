/*
 * Gathers parameters from the enabled groups into one command list, shows each as a hex line and
 * uploads the whole list as a binary file named after the sensor's serial number. Confirm Sensor
 * must run first: it alone sets FileName and hides the credential panel. Add then fills Commands
 * and the hex preview. Upload writes the same records to the data folder and sends that file over
 * FTP. New and Clear reset the shared list and preview together, so the two never disagree.
 */
using System.IO;
using System.Collections.ObjectModel;
using System.Net;
using System.Windows;
using System.Windows.Input;
using UniversalConnect;
using UniversalConnect.StdCommands;

namespace CyvaLio.Tools
{
    /// <summary>
    /// Builds a list of parameter writes for a converter reached through its GSM board and uploads
    /// it to that sensor's folder on the parameters FTP server, where the board fetches it. Each
    /// write is the parameter ID (UInt32), the value size (byte) and the value, little-endian.
    /// </summary>
    public class GSMCommandEditorViewModel : ObservableObject
    {
        /// <summary>
        /// These names must match property names on CommonResources, because Add reads each group
        /// by reflection. Their order sets the order in which parameters enter the list.
        /// </summary>
        private static readonly string[] Groups =
        {
            "FlowrateMeasOption", "VisualizationOption", "FlowMeasAcquisitionSetup", "FlowMeasConditioning", "Advanced", "Sensor",
            "Linearization", "PulseOutput", "Out420mA", "EmptyPipeDetection", "PressureMeasure", "TemperatureAndEnergyMeter",
            "TimeoutAndPassword", "GsmParams", "Bluetooth", "Modbus", "Utility",
        };

        private ICommand _enableAllCmd, _disableAllCmd, _addCommandCmd, _newCommandCmd, _clearCommandCmd, _confirmSensorCmd, _uploadCmd;
        private string _fileName, _sensorSN, _commandsHex;
        private Visibility _credentialVisibility = Visibility.Visible;

        public CommonResources CommResources => CommonResources.Instance;
        public UIElements UserInterface => UIElements.Instance;

        /// <summary>
        /// Groups whose parameters Add puts in the list, by group name.
        /// </summary>
        public Dictionary<string, bool> Enabled { get; } = Groups.ToDictionary(g => g, g => false);

        /// <summary>
        /// Parameters in the order Add found them; the hex preview and the uploaded file are both
        /// built from this list.
        /// </summary>
        public ObservableCollection<ParameterView> Commands { get; } = new ObservableCollection<ParameterView>();

        public string CommandsHex { get => _commandsHex; set => Set(ref _commandsHex, value, nameof(CommandsHex)); }
        public string FileName { get => _fileName; set => Set(ref _fileName, value, nameof(FileName)); }
        public string SensorSN { get => _sensorSN; set => Set(ref _sensorSN, value, nameof(SensorSN)); }
        public Visibility CredentialVisibility { get => _credentialVisibility; set => Set(ref _credentialVisibility, value, nameof(CredentialVisibility)); }

        public ICommand EnableAllCmd => _enableAllCmd ??= new RelayCommand(param => EnableGroups(true));
        public ICommand DisableAllCmd => _disableAllCmd ??= new RelayCommand(param => EnableGroups(false));

        public ICommand AddCommandCmd => _addCommandCmd ??= new RelayCommand(param =>
        {
            // A parameter whose name is already listed is skipped, so pressing Add twice adds
            // nothing new, and on a name clash the earlier group wins.
            foreach (string group in Groups.Where(g => Enabled[g]))
                foreach (ParameterView par in (ObservableCollection<ParameterView>)typeof(CommonResources).GetProperty(group).GetValue(CommResources))
                    if (!Commands.Any(c => c.Name == par.Name))
                        Commands.Add(par);
            // The preview is rebuilt from the whole list, one uppercase hex record per line; a
            // 2-byte value gives 4+1+2 = 7 bytes, or 14 hex characters.
            CommandsHex = string.Join("\r\n", Commands.Select(c => System.Convert.ToHexString(Record(c).ToArray())));
        });

        public ICommand NewCommandCmd => _newCommandCmd ??= new RelayCommand(param =>
        {
            ClearCommands();
            EnableGroups(false);
            // Showing the panel again lets a different serial number be confirmed for the new
            // list.
            CredentialVisibility = Visibility.Visible;
        });

        public ICommand ClearCommandCmd => _clearCommandCmd ??= new RelayCommand(param => ClearCommands());

        public ICommand ConfirmSensorCmd => _confirmSensorCmd ??= new RelayCommand(param =>
        {
            // An empty serial number is ignored and the panel stays visible.
            if (!string.IsNullOrEmpty(SensorSN))
            {
                // Serial 12345 gives 12345.cmd, used both for the local file and the remote name.
                FileName = SensorSN + ".cmd";
                CredentialVisibility = Visibility.Collapsed;
            }
        });

        public ICommand UploadCmd => _uploadCmd ??= new RelayCommand(async param => await Upload());

        /// <summary>
        /// Saves the list in the data folder, then sends it to the server with the sensor's FTP login.
        /// </summary>
        private async Task Upload()
        {
            if (Commands.Count == 0 || string.IsNullOrEmpty(SensorSN))
                return;
            // DataFolder is joined by plain concatenation, so it must end with a path separator.
            string file = CommResources.DataFolder + FileName;
            // Records are written back to back with no separators, the same bytes the preview
            // shows line by line.
            File.WriteAllBytes(file, Commands.SelectMany(Record).ToArray());
            try
            {
                // The blocking FTP calls run off the UI thread; the message after the await is
                // shown once the upload finishes.
                await Task.Run(() =>
                {
                    FtpWebRequest request = (FtpWebRequest)WebRequest.Create(FtpParams.Instance.GarvavanFtpServer + FtpParams.Instance.GarvavanFtpParametersFolder + FileName);
                    request.Method = WebRequestMethods.Ftp.UploadFile;
                    // The FTP login user is the serial number itself.
                    request.Credentials = new NetworkCredential(SensorSN, FtpParams.Instance.GetFtpPassword(SensorSN));
                    using (Stream stream = request.GetRequestStream())
                        stream.Write(File.ReadAllBytes(file));
                    // Getting the response completes the upload; disposing it right away closes
                    // the connection.
                    using (request.GetResponse()) { }
                });
                UserInterface.ShowSystemMSG("Commands uploaded");
            }
            catch (WebException ex)
            {
                // Only errors raised as WebException become a message here.
                UserInterface.ShowSystemMSG("Upload error: " + ex.Message);
            }
        }

        /// <summary>
        /// The ID is turned into little-endian bytes, then one size byte, then the value bytes
        /// taken from Info.
        /// </summary>
        private static List<byte> Record(ParameterView par)
        {
            List<byte> value = par.Info.ToList();
            List<byte> record = new List<byte>(UniversalConnect.Utility.Endianness.LEconverter.toLEArray(OneFrameCommand.IdOf(par.Info)));
            record.Add((byte)value.Count);
            record.AddRange(value);
            return record;
        }

        private void ClearCommands()
        {
            Commands.Clear();
            CommandsHex = string.Empty;
        }

        private void EnableGroups(bool enabled)
        {
            foreach (string group in Groups)
                Enabled[group] = enabled;
            // Changing dictionary entries raises no notification, so Enabled is announced as a
            // whole to refresh the checkboxes.
            OnPropertyChanged(nameof(Enabled));
        }

        private void Set<T>(ref T field, T value, string name)
        {
            // Notifies only on a real change, so re-setting the same value leaves bindings quiet.
            if (!Equals(field, value))
            {
                field = value;
                OnPropertyChanged(name);
            }
        }
    }
}
