/*
 * Drives a firmware update of the connected device. The constructor reads version, revision and
 * CRC from the given firmware image. It then either restarts a Bluetooth link in programming mode
 * or, on other links or when bootloading is enabled, starts the download at once. On Bluetooth,
 * RestartBT closes the link, BTConnect reopens the port and sets programming mode, and
 * BluetoothConnectDevice connects with retries before calling FirmwareDownload. FirmwareDownload
 * runs a FirmwareUpdate command through the shared CommandDialogParams and a CommandDialog window,
 * and its Result handler chains a FirmwareDownload command whose handler may record the update.
 * Each step starts the next from a result event, so handlers are subscribed before AutoExec and
 * unsubscribed before the next command is set.
 */
using PelneTia;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using UniversalConnect.Memory;
using UniversalConnect.StdCommands;
using System.Windows.Threading;
using WPFLocalizeExtension.Engine;
using static UniversalConnect.commPortHandler;

namespace CyvaLio.Utility
{
    /// <summary>
    /// Every public setter raises PropertyChanged only when the new value differs, so assigning the
    /// same text or visibility again sends no notification to the bound window.
    /// </summary>
    public class BluetoothUpdateViewModel : ObservableObject
    {
        /// <summary>
        /// Dialog for the command now running; FirmwareDownload and the OK branch of the update
        /// handler each replace it with a new CommandDialog, and the result handlers close it.
        /// </summary>
        private Window cmdDlg;
        private Visibility _updateProgressBarVisibility;
        private Visibility _abortBtnVisibility;
        /// <summary>
        /// Set only by Abort; RestartBT reads it to end with "Aborted" rather than arming the retry
        /// timer when closing the link fails.
        /// </summary>
        private bool Aborting;
        private bool _abortBtnEnable;
        FwImage _fwImage;
        MemImage _memImageLoc;
        private string _fileVersion;
        private string _fileRevision;
        private string _fileCRC;
        private string _fileFW;
        private string _deviceVersion;
        private string _deviceRevision;
        private string _oldFW;
        private string _updateMessageTxt;
        /// <summary>
        /// Maps the uppercase hex CRC text built in the constructor to the label recorded as the
        /// new firmware after a non-Bluetooth download.
        /// </summary>
        private Dictionary<string, string> MIDFw = new Dictionary<string, string>();
        /// <summary>
        /// These messages are looked up once, in the culture that is current when the view model is
        /// built.
        /// </summary>
        private string dongleErrorTitleMsg = LocalizeDictionary.Instance.GetLocalizedObject("dongleErrorTitleTxt", null, LocalizeDictionary.Instance.Culture).ToString();
        private string dongleErrorTrShMsg = LocalizeDictionary.Instance.GetLocalizedObject("dongleErrorTrShTxt", null, LocalizeDictionary.Instance.Culture).ToString();
        private string connectFailMsg = LocalizeDictionary.Instance.GetLocalizedObject("connectFailTxt", null, LocalizeDictionary.Instance.Culture).ToString();
        private string connectionFailMsg = LocalizeDictionary.Instance.GetLocalizedObject("connectionFailTxt", null, LocalizeDictionary.Instance.Culture).ToString();
        private string connectionErrorMsg = LocalizeDictionary.Instance.GetLocalizedObject("connectionErrorTxt", null, LocalizeDictionary.Instance.Culture).ToString();

        private ICommand _abortBtnCmd;
        /// <summary>
        /// Created only on the Bluetooth path of the constructor; it gives RestartBT another try
        /// one second after a failed close.
        /// </summary>
        private DispatcherTimer BluetoothRetryTimer;
        /// <summary>
        /// Rate given to the port handler before the FirmwareUpdate command is created; starts from
        /// the user setting each time FirmwareDownload runs.
        /// </summary>
        private int UpdateBaudrate;
        private bool ConnectionRunning;
        /// <summary>
        /// Counts consecutive failed connects; it is reset to 0 at 6, so a byte never overflows.
        /// </summary>
        private byte ConnectionRetryCount;

        public BluetoothUpdateViewModel(FwImage _fwImage, MemImage _memImage)
        {
            FwImage = _fwImage;
            MemImageLoc = _memImage;
            FileVersion = FwImage.firmwareInfo.version.ToString();
            FileRevision = FwImage.firmwareInfo.revision.ToString();
            // The X format gives uppercase hex without leading zeros, e.g. a crc32 of 255 becomes
            // "FF"; this text is the MIDFw lookup key later.
            FileCRC = FwImage.firmwareInfo.crc32.ToString("X");
            // Version 2 and revision 5 give "2.5"; this label is recorded as the new firmware when
            // the CRC is not in MIDFw.
            FileFW = FileVersion + "." + FileRevision;
            DeviceVersion = DeviceMeasures.FwVersion.ValAsString;
            DeviceRevision = DeviceMeasures.FwRevision.ValAsString;
            Aborting = false;
            AbortBtnVisibility = Visibility.Visible;
            AbortBtnEnable = true;
            // Bluetooth without bootloading first reconnects the device in programming mode; that
            // chain ends in FirmwareDownload once the device connects.
            if (CommResources.ConnectionType == CommonResources.ConnType.Bluetooth && !CommResources.BootloadEnable)
            {
                UpdateMessageTxt = "Restart Connection...";
                UpdateProgressBarVisibility = Visibility.Visible;
                BluetoothRetryTimer = new DispatcherTimer();
                BluetoothRetryTimer.Tick += new EventHandler(BluetoothRetryTimer_Tick);
                // TimeSpan(days, hours, minutes, seconds), so one second.
                BluetoothRetryTimer.Interval = new TimeSpan(0, 0, 0, 1);
                BluetoothRetryTimer.Stop();
                RestartBT();
            }
            else
            {
                UpdateMessageTxt = "Starting Update...";
                UpdateProgressBarVisibility = Visibility.Collapsed;
                // Abort stays disabled on this path; only the Bluetooth path leaves it enabled.
                AbortBtnEnable = false;
                FirmwareDownload();
            }
            // Read only in FirmwareDownload_PropertyChanged after an OK download on a
            // non-Bluetooth link; Add throws on a repeated key, so each CRC text may appear once.
            MIDFw.Add("2B6CF4C7", "1.42 MID");
            MIDFw.Add("C2641A99", "1.38 MID");
            MIDFw.Add("E1A52981", "1.36 MID");
            MIDFw.Add("E7DD52E4", "1.23 MID");
            MIDFw.Add("79413617", "1.21 MID");
            MIDFw.Add("E93E3A1E", "1.16 MID");
            MIDFw.Add("6AA50C55", "1.15 MID");
        }

        public SkinData ActiveSkin => SkinData.Instance;

        /// <summary>
        /// Each of these properties returns a shared singleton, so state set through them is seen
        /// by the rest of the program.
        /// </summary>
        public CommonResources CommResources => CommonResources.Instance;

        public CommandDialogParams CommandDialogParams { get { return CommandDialogParams.Instance; } }

        public ReadOnlyParameters DeviceMeasures => ReadOnlyParameters.Instance;
        public Visibility UpdateProgressBarVisibility
        {
            get { return _updateProgressBarVisibility; }
            set
            {
                if (_updateProgressBarVisibility != value)
                {
                    _updateProgressBarVisibility = value;
                    OnPropertyChanged();
                }
            }
        }

        public Visibility AbortBtnVisibility
        {
            get { return _abortBtnVisibility; }
            set
            {
                if (_abortBtnVisibility != value)
                {
                    _abortBtnVisibility = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool AbortBtnEnable
        {
            get { return _abortBtnEnable; }
            set
            {
                if (_abortBtnEnable != value)
                {
                    _abortBtnEnable = value;
                    OnPropertyChanged();
                }
            }
        }

        public FwImage FwImage
        {
            get { return _fwImage; }
            set
            {
                if (_fwImage != value)
                {
                    _fwImage = value;
                    OnPropertyChanged();
                }
            }
        }

        public MemImage MemImageLoc
        {
            get { return _memImageLoc; }
            set
            {
                if (_memImageLoc != value)
                {
                    _memImageLoc = value;
                    OnPropertyChanged();
                }
            }
        }

        public string FileVersion
        {
            get { return _fileVersion; }
            set
            {
                if (_fileVersion != value)
                {
                    _fileVersion = value;
                    OnPropertyChanged();
                }
            }
        }

        public string FileRevision
        {
            get { return _fileRevision; }
            set
            {
                if (_fileRevision != value)
                {
                    _fileRevision = value;
                    OnPropertyChanged();
                }
            }
        }

        public string FileCRC
        {
            get { return _fileCRC; }
            set
            {
                if (_fileCRC != value)
                {
                    _fileCRC = value;
                    OnPropertyChanged();
                }
            }
        }

        public string FileFW
        {
            get { return _fileFW; }
            set
            {
                if (_fileFW != value)
                {
                    _fileFW = value;
                    OnPropertyChanged();
                }
            }
        }

        public string DeviceVersion
        {
            get { return _deviceVersion; }
            set
            {
                if (_deviceVersion != value)
                {
                    _deviceVersion = value;
                    OnPropertyChanged();
                }
            }
        }

        public string DeviceRevision
        {
            get { return _deviceRevision; }
            set
            {
                if (_deviceRevision != value)
                {
                    _deviceRevision = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Set only after a successful download without bootloading, then passed to
        /// WriteFwUpdateRegister as the old firmware.
        /// </summary>
        public string OldFW
        {
            get { return _oldFW; }
            set
            {
                if (_oldFW != value)
                {
                    _oldFW = value;
                    OnPropertyChanged();
                }
            }
        }
        public string UpdateMessageTxt
        {
            get { return _updateMessageTxt; }
            set
            {
                if (value != _updateMessageTxt)
                {
                    _updateMessageTxt = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Created on first read and kept, so the view binds one command instance; executing it
        /// calls Abort whatever the parameter.
        /// </summary>
        public ICommand AbortBtnCmd
        {
            get
            {
                if (_abortBtnCmd == null)
                {
                    _abortBtnCmd = new RelayCommand(param => Abort());
                }
                return _abortBtnCmd;
            }
        }

        /// <summary>
        /// Abort reuses the Bluetooth restart: if RestartBT cannot close the link, it sees Aborting
        /// and stops with "Aborted" instead of retrying.
        /// </summary>
        private void Abort()
        {
            Aborting = true;
            UpdateMessageTxt = "Aborting...";
            UpdateProgressBarVisibility = Visibility.Visible;
            AbortBtnEnable = false;
            RestartBT();
        }

        /// <summary>
        /// async void, so callers go on at once; the outcome shows only through UpdateMessageTxt
        /// and the calls made from here.
        /// </summary>
        private async void RestartBT()
        {
            // A successful close always goes on to BTConnect, whether or not Aborting is set; only
            // a failed close looks at Aborting.
            if (await Connection.CloseBluetoothConnection(ConnectionManager.DisconnectionMode.Update))
            {
                UpdateMessageTxt = "Restart Connection...";
                BTConnect();
            }
            else
            {
                if (Aborting)
                {
                    UpdateMessageTxt = "Aborted";
                    UpdateProgressBarVisibility = Visibility.Collapsed;
                }
                else
                {
                    // The timer's tick calls RestartBT again after one second and then stops the
                    // timer.
                    BluetoothRetryTimer.Start();
                }
            }
        }

        private async void BTConnect()
        {
            // Waits four seconds after the close before probing the Bluetooth port.
            await Task.Delay(4000);
            Connection.CheckBluetoothPort();
            // A port that is not running is opened; if that fails, the dongle error is shown and
            // the connection closed in Restart mode, ending this attempt.
            if (!Connection.BluetoothRunning)
            {
                if (!Connection.OpenBluetoothCom())
                {
                    MessageBox.Show(dongleErrorTrShMsg, dongleErrorTitleMsg, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                    await Connection.CloseBluetoothConnection(ConnectionManager.DisconnectionMode.Restart);
                    return;
                }
            }
            // Any connection state other than offline or oneshot is stopped and closed before the
            // dongle is switched to programming mode.
            if (Connection.Status != ConnectionManager.ConnectionStatus.offline && Connection.Status != ConnectionManager.ConnectionStatus.oneshot)
            {
                Connection.Stop();
                Connection.Close();
            }
            // Only with programming mode set does the device connect start; otherwise the dongle
            // error is shown and nothing retries.
            if (await Connection.SetBluetoothProgrammingMode())
            {
                BluetoothConnectDevice();
            }
            else
            {
                MessageBox.Show(dongleErrorTrShMsg, dongleErrorTitleMsg, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
            }
        }

        /// <summary>
        /// A retry calls this method again rather than looping; as it is async void, each retry is
        /// a fresh call that the previous one does not await.
        /// </summary>
        private async void BluetoothConnectDevice()
        {
            Connection.BluetoothStartConnection(CommResources.PairedDevice);
            var res = await Connection.BluetoothConnect();
            switch (res)
            {
                case ConnectionState.Connected:
                    // On Connected the device is marked connected, the normal connection closed
                    // and the Bluetooth update started before FirmwareDownload builds its command
                    // on Connection.portHandler.
                    Connection.BluetoothConnected = true;
                    Connection.Close();
                    Connection.StartBtUpdate();
                    Connection.BluetoothConnected = true;
                    UpdateMessageTxt = "Starting Update...";
                    UpdateProgressBarVisibility = Visibility.Hidden;
                    AbortBtnEnable = false;
                    FirmwareDownload();
                    break;
                case ConnectionState.NoCarrier:
                case ConnectionState.Error:
                    // The first failure arms ConnectionRunning. While the counter stays below 5,
                    // the connect is tried again without a message. The sixth failure in a row,
                    // with the counter at 5, is reported and clears the counter.
                    if (ConnectionRetryCount == 0)
                        ConnectionRunning = true;
                    if ((ConnectionRetryCount++ < 5) && ConnectionRunning)
                    {
                        BluetoothConnectDevice();
                        return;
                    }
                    ConnectionRetryCount = 0;
                    // After the sixth failure the pending connect is aborted and a warning shown
                    // whose text depends on the result: NoCarrier and Error share a title but not
                    // a message.
                    Connection.BluetoothAbortConnection();
                    if (res == ConnectionState.NoCarrier)
                    {
                        MessageBox.Show(connectionFailMsg, connectFailMsg, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    if (res == ConnectionState.Error)
                    {
                        MessageBox.Show(connectionErrorMsg, connectFailMsg, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    break;
            }
        }

        /// <summary>
        /// One tick is one retry: RestartBT runs again and the timer is stopped until a later
        /// failed close starts it.
        /// </summary>
        private void BluetoothRetryTimer_Tick(object sender, EventArgs e)
        {
            RestartBT();
            BluetoothRetryTimer.Stop();
        }

        private void FirmwareDownload()
        {
            UpdateBaudrate = CommResources.UserBaudrate;
            // Only IrCom and Rs485 links with the MC7000 running key get the fixed rate of 57600;
            // every other case keeps the user's rate.
            if (CommResources.ConnectionType == CommonResources.ConnType.IrCom || CommResources.ConnectionType == CommonResources.ConnType.Rs485)
            {
                if (Parameters.Instance.RunningKey == Parameters.RunningKeys.MC7000)
                {
                    UpdateBaudrate = 57600; //M2100
                }
            }
            // The rate is set on the port handler before the FirmwareUpdate command is created on
            // it.
            Connection.portHandler.PortBaudrate = UpdateBaudrate;
            FirmwareUpdate firmwareUpdate = new FirmwareUpdate(Connection.portHandler);
            firmwareUpdate.fwImage = FwImage;
            // Subscribed before AutoExec so that this command's Result change reaches the handler.
            CommandDialogParams.PropertyChanged += FirmwareUpdate_PropertyChanged;
            CommandDialogParams.AllowCancelOperation = true;
            CommandDialogParams.OutMsgLevel = CommandDialogParams.outMsgLevels.all;
            CommandDialogParams.ProgressBarVisibility = Visibility.Visible;
            CommandDialogParams.ProgressBarIsIndeterminate = true;
            // Order here is command, then window, then AutoExec: the dialog is shown over the
            // shared parameters before the command runs.
            CommandDialogParams.SetCommand(firmwareUpdate);
            cmdDlg = new CommandDialog(CommandDialog.OnclosingMode.Start);
            cmdDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            cmdDlg.Show();
            CommandDialogParams.AutoExec();
        }

        /// <summary>
        /// Handles only final results; None is ignored. Each branch unsubscribes first, so a
        /// result from the next command does not reach this handler.
        /// </summary>
        private void FirmwareUpdate_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Result matters; other changes on the shared parameters, such as progress, pass
            // through untouched.
            if (e.PropertyName == "Result")
            {
                if (CommandDialogParams.Result != CommandDialogParams.CommandDialogOutcomes.None)
                {
                    if (CommandDialogParams.Result == CommandDialogParams.CommandDialogOutcomes.OK)
                    {
                        CommandDialogParams.PropertyChanged -= FirmwareUpdate_PropertyChanged;
                        cmdDlg.Close();
                        // On OK the same image is sent by a FirmwareDownload command in a fresh
                        // dialog, whose Result goes to FirmwareDownload_PropertyChanged instead.
                        FirmwareDownload firmwareDownload = new FirmwareDownload(Connection.portHandler);
                        firmwareDownload.Image = FwImage;
                        CommandDialogParams.SetCommand(firmwareDownload);
                        CommandDialogParams.PropertyChanged += FirmwareDownload_PropertyChanged;
                        CommandDialogParams.AllowCancelOperation = true;
                        CommandDialogParams.OutMsgLevel = CommandDialogParams.outMsgLevels.all;
                        CommandDialogParams.ProgressBarVisibility = Visibility.Visible;
                        CommandDialogParams.ProgressBarIsIndeterminate = true;
                        cmdDlg = new CommandDialog(CommandDialog.OnclosingMode.Start);
                        cmdDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        cmdDlg.Show();
                        CommandDialogParams.AutoExec();
                    }
                    else if (CommandDialogParams.Result == CommandDialogParams.CommandDialogOutcomes.ChId && Parameters.Instance.RunningKey == Parameters.RunningKeys.MC7000)
                    {
                        CommandDialogParams.PropertyChanged -= FirmwareUpdate_PropertyChanged;
                        // The current dialog is left open; the rerun below uses it, and a later OK
                        // or failure in this handler closes it.
                        FirmwareDownloadChangeId();
                    }
                    else
                    {
                        CommandDialogParams.PropertyChanged -= FirmwareUpdate_PropertyChanged;
                        cmdDlg.Close();
                        MessageBox.Show("Fail", "Firmware Update", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces FwImage with one built from MemImageLoc for the M2200 model and reruns
        /// FirmwareUpdate, subscribing the same update handler again so an OK result moves on to
        /// the download; another ChId result repeats this step.
        /// </summary>
        private void FirmwareDownloadChangeId()
        {
            FirmwareUpdate firmwareUpdate = new FirmwareUpdate(Connection.portHandler);
            FwImage = new FwImage(MemImageLoc, true, Parameters.ConverterModels.M2200, true);
            firmwareUpdate.fwImage = FwImage;
            CommandDialogParams.PropertyChanged += FirmwareUpdate_PropertyChanged;
            CommandDialogParams.AllowCancelOperation = true;
            CommandDialogParams.OutMsgLevel = CommandDialogParams.outMsgLevels.all;
            CommandDialogParams.ProgressBarVisibility = Visibility.Visible;
            CommandDialogParams.ProgressBarIsIndeterminate = true;
            CommandDialogParams.SetCommand(firmwareUpdate);
            CommandDialogParams.AutoExec();
        }

        /// <summary>
        /// With bootloading enabled the update ends by force-closing any Bluetooth link; otherwise
        /// the old and new firmware labels may be written to the update register and the connection
        /// is stopped.
        /// </summary>
        private async void FirmwareDownload_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Stays null unless TryGetValue finds FileCRC in MIDFw, which leaves it null on a
            // miss.
            string inf = null;
            if (e.PropertyName == "Result")
            {
                if (CommandDialogParams.Result != CommandDialogParams.CommandDialogOutcomes.None)
                {
                    if (CommandDialogParams.Result == CommandDialogParams.CommandDialogOutcomes.OK)
                    {
                        CommandDialogParams.PropertyChanged -= FirmwareDownload_PropertyChanged;
                        cmdDlg.Close();
                        if (CommonResources.Instance.BootloadEnable == true)
                        {
                            if (CommResources.ConnectionType == CommonResources.ConnType.Bluetooth)
                            {
                                UpdateMessageTxt = "Closing Bluetooth connection...";
                                // Awaited so the final message appears only after the close
                                // completes.
                                await Connection.CloseBluetoothConnection(ConnectionManager.DisconnectionMode.Forced);
                            }
                            UpdateMessageTxt = "Updated\r\n Please Close This Window";
                            AbortBtnVisibility = Visibility.Collapsed;
                        }
                        else
                        {
                            if (CommResources.ConnectionType == CommonResources.ConnType.Bluetooth)
                            {
                                // On Bluetooth only the MC406 running key records the update,
                                // using the old firmware text held by CommResources; other keys
                                // record nothing.
                                if (Parameters.Instance.RunningKey == Parameters.RunningKeys.MC406)
                                {
                                    OldFW = CommResources.OldFWBt;
                                    CommonResources.Instance.WriteFwUpdateRegister(OldFW, FileFW, FileCRC);
                                }
                            }
                            else
                            {
                                // Old label is device version and revision plus the mode:
                                // DeviceVersion "2", DeviceRevision "5" and AppMode false give
                                // "2.5 MID".
                                OldFW = DeviceVersion.ToString() + "." + DeviceRevision.ToString();
                                if (CommResources.AppMode)
                                    OldFW += " Standard";
                                else
                                    OldFW += " MID";
                                // A CRC found in MIDFw records its table label as the new
                                // firmware; any other CRC records FileFW plus " Standard", e.g.
                                // "2.6 Standard".
                                MIDFw.TryGetValue(FileCRC, out inf);
                                if (inf != null)
                                    CommonResources.Instance.WriteFwUpdateRegister(OldFW, inf, FileCRC);
                                else
                                    CommonResources.Instance.WriteFwUpdateRegister(OldFW, FileFW + " Standard", FileCRC);
                            }
                            UpdateMessageTxt = "Updated\r\n Please Close This Window\r\nRestart Connection after Board reboot";
                            AbortBtnVisibility = Visibility.Collapsed;
                            // The connection is stopped only after the register write and the
                            // final message have been set.
                            Connection.StopConnection();
                        }
                    }
                    else
                    {
                        // Any result other than None or OK is reported as a download failure after
                        // unsubscribing and closing the dialog.
                        CommandDialogParams.PropertyChanged -= FirmwareDownload_PropertyChanged;
                        cmdDlg.Close();
                        MessageBox.Show("Fail", "Firmware Download", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
                // This is set on every Result notification, including None and failed
                // outcomes.
                CommonResources.Instance.FWUpdated = true;
            }
        }

        /// <summary>
        /// Shared connection object used by every step: the Bluetooth calls, the port handler and
        /// the update commands all go through it.
        /// </summary>
        public ConnectionManager Connection => ConnectionManager.Instance;

    }
}
