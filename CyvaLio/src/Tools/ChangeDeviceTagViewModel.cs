/*
 * View model for a window that edits the tag of the device currently selected in the data logs.
 * The constructor loads that device's tag into the bound ActDeviceTag, and the command copies it
 * into CommonResources.DeviceTag, writes it to SQLite by the selected device's converter and
 * sensor IDs, and shows a status message. The device table is refreshed after the write whether or
 * not it succeeded.
 */
using System.Windows.Input;
using System.Windows;
using PelneTia;
using UniversalConnect;
using UniversalConnect.Memory;
using UniversalConnect.StdCommands;
using CyvaLio.Utility;
using CyvaLio.Modbus;

namespace CyvaLio.Tools
{
    public class ChangeDeviceTagViewModel : ObservableObject
    {
        /// <summary>
        /// Set true in the constructor and not changed anywhere in this class.
        /// </summary>
        private bool _saveTagBtnEnabled;
        private string _actDeviceTag;

        private ICommand _changeTagCmd;

        public ChangeDeviceTagViewModel()
        {   
            // DataLogsSelectedDevice must be set before this window is built; a null selection
            // throws here.
            ActDeviceTag = this.CommResources.DataLogsSelectedDevice.Tag;
            SaveTagBtnEnabled = true;
        }

        public bool SaveTagBtnEnabled
        {
            get { return _saveTagBtnEnabled; }
            set
            {
                if (value != _saveTagBtnEnabled)
                {
                    _saveTagBtnEnabled = value;
                    OnPropertyChanged("SaveTagBtnEnabled");
                }
            }
        }
        
        public string ActDeviceTag
        {
            get { return _actDeviceTag; }
            set
            {
                if (value != _actDeviceTag)
                {
                    _actDeviceTag = value;
                    OnPropertyChanged("ActDeviceTag");
                }
            }
        }

        /// <summary>
        /// Created on first access and reused; the command parameter is ignored.
        /// </summary>
        public ICommand ChangeTagCmd
        {
            get
            {
                if (_changeTagCmd == null)
                    _changeTagCmd = new RelayCommand(param => this.ChangeTag());
                return _changeTagCmd;
            }
        }

        private void ChangeTag()
        {
            // DeviceTag is assigned before the SQLite call and keeps the new tag even when the
            // update returns false.
            this.CommResources.DeviceTag = ActDeviceTag;
            // The row is found by the selected device's ConverterID and SensorID; a true result
            // shows "Tag Updated", false shows "Tag Update Error".
            if(this.SqlDataAccess.UpdateTagDevice(this.CommResources.DataLogsSelectedDevice.ConverterID, this.CommResources.DataLogsSelectedDevice.SensorID, this.CommResources.DeviceTag))
            {
                UIElements.Instance.ShowSystemMSG("Tag Updated");
            }
            else
            {
                UIElements.Instance.ShowSystemMSG("Tag Update Error");
            }

            // Runs on both outcomes, so the table is reloaded after a failed update too.
            this.CommResources.UpdateDeviceTable();
        }

        /// <summary>
        /// Like the accessors below, returns the static Instance, so state is shared with any other
        /// code using it.
        /// </summary>
        public SqLiteDataAccess SqlDataAccess
        {
            get { return SqLiteDataAccess.Instance; }
        }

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
