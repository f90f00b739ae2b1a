/*
 * Starts a factory parameter write in Recovery mode on the shared connection and turns its outcome
 * into a status text for the window. The command runs Recovery, which sets the status to
 * "Uploading..." and then sets the connection's upload request and save mode. The handler the
 * constructor attaches to the connection's PropertyChanged later maps UpdateParamsRequest reaching
 * Success or Fail to the final status.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using CyvaLio.Modbus;

namespace CyvaLio.Tools
{
    /// <summary>
    /// Rewrites the identity and calibration of an MC608 (the fields a recovery .ecls carries),
    /// edited in the window, through the connection's factory write in Recovery mode.
    /// </summary>
    public class MC608RecoveryViewModel : ObservableObject
    {
        private string _recoveryStatus;
        private ICommand _recoveryCmd;

        public MC608RecoveryViewModel()
        {
            Connection.PropertyChanged += Connection_PropertyChanged;
        }

        public MC608 MC608_Device => MC608.Instance;
        public ConnectionManager Connection => ConnectionManager.Instance;
        public Array PowerSourceModes => Enum.GetValues(typeof(MC608.Funzionamento));
        public Array CoilCurrents => Enum.GetValues(typeof(MC608.ICoil));

        public string RecoveryStatus
        {
            get { return _recoveryStatus; }
            set { if (value != _recoveryStatus) { _recoveryStatus = value; OnPropertyChanged(nameof(RecoveryStatus)); } }
        }

        public ICommand RecoveryCmd => _recoveryCmd ??= new RelayCommand(param => Recovery());

        private void Recovery()
        {
            // Set first because the handler reacts only while the status reads exactly
            // "Uploading...".
            RecoveryStatus = "Uploading...";
            Connection.UpdateParamsRequest = ConnectionManager.UploadStatus.FactoryRequest;
            Connection.FactorySaveMode = ConnectionManager.FactorySaveModes.Recovery;
        }

        private void Connection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "UpdateParamsRequest" && RecoveryStatus == "Uploading...")
            {
                // Any other request state leaves the status at "Uploading...", so a later change
                // of the request can still settle it.
                if (Connection.UpdateParamsRequest == ConnectionManager.UploadStatus.Success)
                    RecoveryStatus = "Success";
                else if (Connection.UpdateParamsRequest == ConnectionManager.UploadStatus.Fail)
                    RecoveryStatus = "Fail";
            }
        }
    }
}
