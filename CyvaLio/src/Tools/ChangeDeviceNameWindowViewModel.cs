/*
 * View model for a window that renames the Bluetooth-connected device: it writes the edited name
 * to the device's EEPROM through a command dialog, then stores it in the paired-device record and
 * SQLite. A Socket485 converter first needs the user's consent in a message window, and after a
 * successful write it gets a reset command; the name is stored only when that reset completes.
 * Other models store the name right after the write and restart the connection. Both dialogs are
 * driven through shared Instance objects whose PropertyChanged handlers are attached just before
 * each dialog opens and detached on the first Result change.
 */
using System;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using PelneTia;
using UniversalConnect.Memory;
using UniversalConnect.StdCommands;
using UniversalConnect;
using CyvaLio.Utility;
using CyvaLio.Modbus;

namespace CyvaLio.Tools
{
    public class ChangeDeviceNameWindowViewModel : ObservableObject
    {
        /// <summary>
        /// Edited name bound to the window; it starts as the last connected device's name and is
        /// what gets written and stored.
        /// </summary>
        private string _actDeviceName;
        private bool _saveNameBtnEnabled;        

        private ICommand _changeNameCmd;

        private MessageToolWindow msgTool;
        private Window cmdDlg;
        /// <summary>
        /// Value of the shared BTDeviceName variable before ChangeName overwrote it, kept so an
        /// Abort or Error can restore it.
        /// </summary>
        private string _oldDeviceName;

        /// <summary>
        /// These localized texts are read once, for the culture current when the view model is
        /// built, so a later culture change does not alter them.
        /// </summary>
        private string UpdateValueMsg = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("updateValueMsg", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture).ToString();
        private string UpdateValueOk = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("updateValueOk", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture).ToString();
        private string UpdateValueFail = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("updateValueFail", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture).ToString();
        private string UpdateValueQuest = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("updateValueQuest", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture).ToString();

        private string ChangeDeviceNameTitle = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("changeDeviceNameLabel", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture).ToString();
        private string ChangeDeviceNameMessage = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("changeDeviceNameMsg", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture).ToString();

        /// <summary>
        /// The connection is put in one-shot mode here; the success paths later call
        /// Connection.Start for non-Socket485 models or Connection.Stop after a Socket485 reset.
        /// </summary>
        public ChangeDeviceNameWindowViewModel()
        {
            Connection.OneshotMode();
            ActDeviceName = this.CommResources.LastDeviceConnectedName;
            SaveNameBtnEnabled = true;
        }

        
        public string ActDeviceName
        {
            get { return _actDeviceName; }
            set
            {
                if (value != _actDeviceName)
                {
                    _actDeviceName = value;
                    OnPropertyChanged("ActDeviceName");
                }
            }
        }

        public bool SaveNameBtnEnabled
        {
            get { return _saveNameBtnEnabled; }
            set
            {
                if (value != _saveNameBtnEnabled)
                {
                    _saveNameBtnEnabled = value;
                    OnPropertyChanged("SaveNameBtnEnabled");
                }
            }
        }


        /// <summary>
        /// Created on first access and reused; the command parameter is ignored.
        /// </summary>
        public ICommand ChangeNameCmd
        {
            get
            {
                if (_changeNameCmd == null)
                    _changeNameCmd = new RelayCommand(param => this.ChangeNameConsent());
                return _changeNameCmd;
            }
        }

        public MessageTool MessageToolParams
        {
            get { return MessageTool.Instance; }
        }

        private void ChangeNameConsent()
        {
            // Only a Socket485 converter gets the confirmation window first; every other model
            // goes straight to the write.
            if (this.DeviceParameters.RunningDevice == UniversalConnect.Memory.Parameters.ConverterModels.Socket485)
            {
                // Result is cleared before the handler is attached, so this assignment does not
                // reach the handler.
                MessageToolParams.Result = MessageTool.MessageBoxResult.None;                
                MessageToolParams.Icon = MaterialDesignThemes.Wpf.PackIconKind.Alert;
                MessageToolParams.Title = ChangeDeviceNameTitle;
                MessageToolParams.Message = ChangeDeviceNameMessage;
                MessageToolParams.PropertyChanged += MessageToolParams_PropertyChanged;
                msgTool = new MessageToolWindow();
                msgTool.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                msgTool.Show();
            }
            else
            {
                ChangeName();
            }
        }

        private void MessageToolParams_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Detaching on the first Result change keeps later uses of the shared MessageTool from
            // calling back into this view model.
            if(e.PropertyName == "Result")
            {
                MessageToolParams.PropertyChanged -= MessageToolParams_PropertyChanged;
                switch (MessageToolParams.Result)
                {
                    case MessageTool.MessageBoxResult.OK:
                        // ChangeName runs before the consent window closes, so the command dialog
                        // opens while it is still shown.
                        ChangeName();
                        msgTool.Close();
                        break;
                    case MessageTool.MessageBoxResult.Cancelled:
                        msgTool.Close();
                        break;
                    default:
                        break;
                }
            }            
        }

        private void ChangeName()
        {
            // The shared variable must hold the new name before the WriteEEPROM command is built,
            // because the command is given the variable itself rather than a string.
            _oldDeviceName = this.UserInterface.BTDeviceName.Value;
            this.UserInterface.BTDeviceName.Value = ActDeviceName;
            // The save button stays disabled until ResetCmd_Completed, the non-Socket485
            // branch, or an aborted or failed write turns it back on. On any other outcome, it stays off.
            SaveNameBtnEnabled = false;
            
            WriteEEPROM cmdBTDeviceName = new WriteEEPROM(Connection.portHandler);
            cmdBTDeviceName.Variable = this.UserInterface.BTDeviceName;

            this.CmdDialogParams.PropertyChanged += CmdDialogParams_PropertyChanged;
            this.CmdDialogParams.Title = UpdateValueMsg;
            this.CmdDialogParams.Message = "Device Name";
            this.CmdDialogParams.SubMessage = ActDeviceName + " - " + UpdateValueQuest;
            this.CmdDialogParams.AllowCancelOperation = true;
            this.CmdDialogParams.OutMsgLevel = CommandDialogParams.outMsgLevels.all;
            this.CmdDialogParams.ProgressBarEnabled = false;
            this.CmdDialogParams.SetCommand(cmdBTDeviceName);

            this.cmdDlg = new CommandDialog(CommandDialog.OnclosingMode.Start);
            this.cmdDlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Show is non-modal, so ChangeName returns at once and the write's outcome arrives
            // only through CmdDialogParams_PropertyChanged.
            this.cmdDlg.Show();
        }

        private async void CmdDialogParams_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Result")
            {
                // Detaching first means later Result changes on the shared CommandDialogParams,
                // such as any made by Reset below, do not re-enter this handler.
                this.CmdDialogParams.PropertyChanged -= CmdDialogParams_PropertyChanged;
                switch (this.CmdDialogParams.Result)
                {
                    // Only OK stores the name locally. An aborted or failed write puts the shared
                    // variable back to the name the device still holds, so UIElements.Update does
                    // not store the unwritten name.
                    case CommandDialogParams.CommandDialogOutcomes.Abort:
                    case CommandDialogParams.CommandDialogOutcomes.Error:
                        this.UserInterface.BTDeviceName.Value = _oldDeviceName;
                        SaveNameBtnEnabled = true;
                        break;
                    case CommandDialogParams.CommandDialogOutcomes.OK:
                        if (this.DeviceParameters.RunningDevice == Parameters.ConverterModels.Socket485)
                        {
                            // For Socket485, the dialog is closed and its shared state reset, then
                            // after a one-second pause the reset command is sent; the name is
                            // stored locally only in ResetCmd_Completed.
                            this.cmdDlg.Close();
                            this.CmdDialogParams.Reset();
                            await Task.Delay(1000);
                            TargetReset();
                        }
                        else
                        {
                            // PairedDevice.Name is set before the SQLite call because
                            // UpdateBluetoothDeviceName is given the paired-device object and
                            // reads its updated name from it.
                            this.CommResources.PairedDevice.Name = ActDeviceName;
                            this.CommResources.LastDeviceConnectedName = ActDeviceName;
                            SqLiteDataAccess.Instance.UpdateBluetoothDeviceName(this.CommResources.PairedDevice);
                            SaveNameBtnEnabled = true;
                            UIElements.Instance.ShowSystemMSG("Device Name Changed");
                            Connection.Start();
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Completed is subscribed before send so the completion handler is attached by the time
        /// the command is sent.
        /// </summary>
        private void TargetReset()
        {
            TargetReset cmdTargetReset = new TargetReset(Connection.portHandler);
            cmdTargetReset.Completed += ResetCmd_Completed;
            cmdTargetReset.send(); 
        }

        /// <summary>
        /// The event arguments are not read: whenever Completed fires, the same store steps as the
        /// non-Socket485 branch run, then the ChangeDevice window is closed and the connection
        /// stopped.
        /// </summary>
        private void ResetCmd_Completed(object sender, CommandCompletedEventArgs e)
        {
            this.CommResources.PairedDevice.Name = ActDeviceName;
            this.CommResources.LastDeviceConnectedName = ActDeviceName;
            SqLiteDataAccess.Instance.UpdateBluetoothDeviceName(this.CommResources.PairedDevice);
            SaveNameBtnEnabled = true;
            CommonResources.Instance.ChangeDevice.Close();
            Connection.Stop();
        }

        /// <summary>
        /// Each accessor below returns its type's static Instance rather than a copy, so state set
        /// through them is seen by any other code using that Instance.
        /// </summary>
        public CommandDialogParams CmdDialogParams
        {
            get { return CommandDialogParams.Instance; }
        }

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
    }
}
