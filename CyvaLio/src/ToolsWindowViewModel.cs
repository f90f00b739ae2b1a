/*
 * Runs the board's zero-find operation from a tools window through the shared operation dialog.
 * ZeroFindOpCmd calls ZeroFindOperation, which switches the connection to oneshot mode and then
 * asks for confirmation. On Yes it configures the singleton OperationDialogParams, subscribes to
 * its PropertyChanged, opens a non-modal OperationDialog and calls Exec. When Result changes, the
 * handler unsubscribes and restarts the connection for OK, Abort or Error. On No the connection is
 * restarted at once.
 */
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Input;
using UniversalConnect.Memory;
using UniversalConnect.Utility;
using UniversalConnect;
using System.Windows;
using System;
using WPFLocalizeExtension.Engine;

using System.ComponentModel;

using UniversalConnect.StdCommands;
using CyvaLio.Utility;

using CyvaLio.Modbus.Map;
using PelneTia;
using System.Management;
using static CyvaLio.Utility.OperationDialogParams;
using System.Threading;

namespace CyvaLio
{
    public class ToolsWindowViewModel : ObservableObject
    {
        /// <summary>
        /// These localized strings are read once, when the view model is constructed, with the
        /// culture current at that moment. A later culture change does not update them.
        /// </summary>
        private string ZeroFindTitle = LocalizeDictionary.Instance.GetLocalizedObject("zeroCalibrationTitle", null, LocalizeDictionary.Instance.Culture).ToString();
        private string SuspendModeTitle = LocalizeDictionary.Instance.GetLocalizedObject("enterSuspendMode", null, LocalizeDictionary.Instance.Culture).ToString();
        private string UpdateValueOk = LocalizeDictionary.Instance.GetLocalizedObject("updateValueOk", null, LocalizeDictionary.Instance.Culture).ToString();
        private string UpdateValueFail = LocalizeDictionary.Instance.GetLocalizedObject("updateValueFail", null, LocalizeDictionary.Instance.Culture).ToString();
        private string ZeroFindMessage = LocalizeDictionary.Instance.GetLocalizedObject("zeroCalibrationMsg", null, LocalizeDictionary.Instance.Culture).ToString();

        /// <summary>
        /// Refers to the dialog most recently opened by ZeroFindOperation; each confirmed run
        /// replaces it.
        /// </summary>
        private Window opDlg;





        /// <summary>
        /// Each accessor returns a shared Instance, so every view model that exposes one sees the
        /// same object.
        /// </summary>
        public UniversalConnect.Memory.Parameters DeviceParameters {
			get{return UniversalConnect.Memory.Parameters.Instance; }
        }

        public SkinData ActiveSkin
        {
            get { return SkinData.Instance; }
        }

        public CommonResources CommResources
        {
            get { return CommonResources.Instance; }
        }

        public ConnectionManager Connection
        {
            get { return ConnectionManager.Instance; }
        }

        public UIElements UserInterface
        {
            get { return UIElements.Instance; }
        }

        public OperationDialogParams OperationDialogParams
        {
            get { return OperationDialogParams.Instance; }
        }

        public CommandDialogParams CommandDialogParams
        {
            get { return CommandDialogParams.Instance; }
        }



        private ICommand _zeroFindOpCmd;
        /// <summary>
        /// Built on first read and cached, so bindings always get the same command object; the
        /// command parameter is ignored.
        /// </summary>
        public ICommand ZeroFindOpCmd
        {
            get
            {
                if (_zeroFindOpCmd == null)
                {
                    _zeroFindOpCmd = new RelayCommand(param => this.ZeroFindOperation());
                }
                return _zeroFindOpCmd;
            }
        }

        /// <summary>
        /// async void lets the command start it without awaiting, so the caller does not know when
        /// the oneshot switch or the dialog setup finishes.
        /// </summary>
        private async void ZeroFindOperation()
        {
            //Chiamo OneshotMode prima di aprire il dialog per fare partire il nuovo timer
            await Connection.OneshotMode(ConnectionManager.OneshotDelayTime.Command);

            // The confirmation box is modal. No restarts the connection immediately, while Yes
            // defers that to the Result handler.
            if (MessageBox.Show(ZeroFindMessage, ZeroFindTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                // Subscribing before Exec means the Result change is seen. The handler removes
                // itself on the first Result change, so repeated runs do not stack subscriptions.
                OperationDialogParams.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.OperationDialogParams_PropertyChanged);
                OperationDialogParams.AllowCancelOperation = true;
                OperationDialogParams.OutMsgLevel = OperationDialogParams.outMsgLevels.retry;
                OperationDialogParams.ProgressBarVisibility = System.Windows.Visibility.Visible;
                OperationDialogParams.ProgressBarMode = OperationDialogParams.ProgressBarModes.Timeout;
                OperationDialogParams.Timeout = -1;
                OperationDialogParams.Title = ZeroFindTitle;
                OperationDialogParams.SetOperation(UniversalConnect.StdCommands.BoardOperation.ZEROFIND);

                // Show is non-modal, so Exec runs as soon as the dialog appears and this method
                // returns while the operation continues.
                opDlg = new OperationDialog(OperationDialog.OnclosingMode.Start);

                opDlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                opDlg.Show();

                OperationDialogParams.Exec();
            }
            else
            {
                //Riavvio la connessione se premo No
                Connection.Start();
            }
        }

        /// <summary>
        /// Only a change of Result is handled; any other property change is ignored and leaves the
        /// subscription in place.
        /// </summary>
        void OperationDialogParams_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Result")
            {
                // A newly built delegate compares equal to the one added in ZeroFindOperation
                // because it has the same target and method, so this detaches that handler.
                OperationDialogParams.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.OperationDialogParams_PropertyChanged);
                switch (OperationDialogParams.Result)
                {
                    case OperationDialogParams.OperationDialogOutcomes.OK:
                        Connection.Start();
                        break; 

                    case OperationDialogParams.OperationDialogOutcomes.Abort:
                        Connection.Start();
                        break;

                    case OperationDialogParams.OperationDialogOutcomes.Error:
                        Connection.Start();
                        break;

                    // Any other outcome leaves the connection as it is. The handler is already
                    // detached, so nothing here restarts it later.
                    default:
                        break;
                }
            }
        }

        public ToolsWindowViewModel() { }





    }
}
