/*
 * Shows the converter's current model name and lets it be edited. On the command, it writes the
 * new name to EEPROM through the shared command dialog. The connection is switched to one-shot
 * mode when the view model is built.
 */
using System.Windows;
using System.Windows.Input;
using CyvaLio.Utility;
using UniversalConnect.StdCommands;
using WPFLocalizeExtension.Engine;

namespace CyvaLio.Tools
{
    /// <summary>
    /// The model name is written through the shared DeviceName variable with a WriteEEPROM command
    /// run by the command dialog, which restarts the connection when it closes.
    /// </summary>
    public class ChangeDeviceModelViewModel : ObservableObject
    {
        private string _actDeviceModel;
        private bool _saveModelBtnEnabled;
        private ICommand _changeModelCmd;
        private Window cmdDlg;

        /// <summary>
        /// Both dialog texts are looked up once, in the culture that is active when the view model
        /// is created.
        /// </summary>
        private string UpdateValueMsg = LocalizeDictionary.Instance.GetLocalizedObject("updateValueMsg", null, LocalizeDictionary.Instance.Culture).ToString();
        private string UpdateValueQuest = LocalizeDictionary.Instance.GetLocalizedObject("updateValueQuest", null, LocalizeDictionary.Instance.Culture).ToString();

        public ChangeDeviceModelViewModel()
        {
            Connection.OneshotMode();
            // If the device has no DeviceName variable, the field stays empty and the save button
            // stays disabled. This keeps ChangeModel from dereferencing a null variable.
            ActDeviceModel = UserInterface.DeviceName?.Value;
            SaveModelBtnEnabled = UserInterface.DeviceName != null;
        }

        public string ActDeviceModel
        {
            get { return _actDeviceModel; }
            set { if (value != _actDeviceModel) { _actDeviceModel = value; OnPropertyChanged(nameof(ActDeviceModel)); } }
        }

        public bool SaveModelBtnEnabled
        {
            get { return _saveModelBtnEnabled; }
            set { if (value != _saveModelBtnEnabled) { _saveModelBtnEnabled = value; OnPropertyChanged(nameof(SaveModelBtnEnabled)); } }
        }

        public ICommand ChangeModelCmd => _changeModelCmd ??= new RelayCommand(param => ChangeModel());

        private void ChangeModel()
        {
            // The typed name goes into the shared variable first. The WriteEEPROM command is then
            // given that variable, not the text.
            UserInterface.DeviceName.Value = ActDeviceModel;
            WriteEEPROM cmd = new WriteEEPROM(Connection.portHandler);
            cmd.Variable = UserInterface.DeviceName;

            // CommandDialogParams is a shared singleton, so every setting and the command itself
            // must be in place before the dialog is created. The submessage reads, for example,
            // "MODEL-X - " followed by the localized question.
            CmdDialogParams.Title = UpdateValueMsg;
            CmdDialogParams.Message = UserInterface.DeviceName.Description;
            CmdDialogParams.SubMessage = ActDeviceModel + " - " + UpdateValueQuest;
            CmdDialogParams.AllowCancelOperation = true;
            CmdDialogParams.OutMsgLevel = CommandDialogParams.outMsgLevels.all;
            CmdDialogParams.ProgressBarEnabled = false;
            CmdDialogParams.SetCommand(cmd);

            cmdDlg = new CommandDialog(CommandDialog.OnclosingMode.Start);
            cmdDlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Show is non-modal, so ChangeModel returns at once while the dialog handles the
            // command.
            cmdDlg.Show();
        }

        public CommandDialogParams CmdDialogParams => CommandDialogParams.Instance;
        public UIElements UserInterface => UIElements.Instance;
        public ConnectionManager Connection => ConnectionManager.Instance;
    }
}
