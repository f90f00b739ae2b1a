/*
 * Sends firmware-update records held by CommonResources to a web service one at a time and shows
 * progress in its window. The constructor sizes the progress bar from ListaUpdates and starts the
 * chain. Each UploadFwUpdateRegister call posts one record asynchronously, and the completion
 * handler calls UpdateFwUpdateRegister, fetches the next record and calls back in. The chain ends,
 * and Close becomes enabled, when GetFwUpdateRegister returns null or a post reports an error.
 * Progress comes from how many entries remain in ListaUpdates, not from a counter.
 */
using CyvaLio.Modbus;
using CyvaLio.Utility;
using PelneTia;
using System;
using System.Collections.Specialized;
using System.Net;
using UniversalConnect.Memory;

namespace CyvaLio.Tools
{
    /// <summary>
    /// View Model for the FW Update Data upload window
    /// </summary>
    public class UploadFwUpdateDataViewModel : ObservableObject
    {
        #region Fields

        /// <summary>
        /// Starts false and is set true only at the points where the upload chain stops.
        /// </summary>
        bool _closeButtonEnabled;
        int _uploadProgressValue;
        Int32 _uploadProgressMaximum;
        string? _uploadFWUpdateListCount;

        #endregion

        #region Constructor
        /// <summary>
        /// Opens an upload chain that runs from the constructor, so the window shows progress from
        /// the moment it is created. Close stays disabled until no further register is found.
        /// </summary>
        public UploadFwUpdateDataViewModel()
        {
            CloseButtonEnabled = false;
            UploadProgressValue = 0;
            // The list size at start is the fixed denominator for the whole run; for example,
            // three queued records give "Uploading 0/3".
            UploadProgressMaximum = CommonResources.Instance.ListaUpdates.Count;

            if (UploadProgressMaximum == 0)
            {
                UploadFWUpdateListCount = "No FW Update";
            }
            else
            {
                UploadFWUpdateListCount = "Uploading " + UploadProgressValue.ToString() + "/" + UploadProgressMaximum.ToString();
            }

            // Passing null makes the method fetch the first record itself.
            UploadFwUpdateRegister(null);
        }

        #endregion

        #region Properties

        public Parameters DeviceParameters { get { return Parameters.Instance; } }
        public ReadOnlyParameters DeviceMeasures { get { return ReadOnlyParameters.Instance; } }
        public SkinData ActiveSkin { get { return SkinData.Instance; } }
        public CommonResources CommResources { get { return CommonResources.Instance; } }
        public ConnectionManager Connection { get { return ConnectionManager.Instance; } }
        public UIElements UserInterface { get { return UIElements.Instance; } }
        public FileCfgManager Files { get { return FileCfgManager.Instance; } }
        public bool CloseButtonEnabled
        {
            get { return _closeButtonEnabled; }
            set
            {
                if (value != _closeButtonEnabled)
                {
                    _closeButtonEnabled = value;
                    OnPropertyChanged("CloseButtonEnabled");
                }
            }
        }
        public int UploadProgressValue
        {
            get { return _uploadProgressValue; }
            set
            {
                if (value != _uploadProgressValue)
                {
                    _uploadProgressValue = value;
                    OnPropertyChanged("UploadProgressValue");
                }
            }
        }
        public Int32 UploadProgressMaximum
        {
            get { return _uploadProgressMaximum; }
            set
            {
                if (value != _uploadProgressMaximum)
                {
                    _uploadProgressMaximum = value;
                    OnPropertyChanged("UploadProgressMaximum");
                }
            }
        }
        public string? UploadFWUpdateListCount
        {
            get { return _uploadFWUpdateListCount; }
            set
            {
                if (value != _uploadFWUpdateListCount)
                {
                    _uploadFWUpdateListCount = value;
                    OnPropertyChanged("UploadFWUpdateListCount");
                }
            }
        }



        #endregion

        #region Methods
        /// <summary>
        /// Builds one POST form containing the access-code field. When a record is available, it
        /// adds a notification field made from six record values and sends the form asynchronously.
        /// The next step happens in Client_UploadValuesCompleted.
        /// </summary>
        void UploadFwUpdateRegister(CommonResources.UpdateRegister? _updateReg)
        {
            WebClient client = new WebClient();

            try
            {
                string paramAccessCode = "<FW_UPGRADE_ACCESS_CODE>";
                NameValueCollection otherParams = new NameValueCollection();
                otherParams.Add("FW_upgrade_access_code", paramAccessCode);


                CommonResources.UpdateRegister? register;

                // A register passed in has already been fetched by the completion handler.
                if (_updateReg == null)
                {
                    register = CommonResources.Instance.GetFwUpdateRegister();
                }
                else
                {
                    register = _updateReg;
                }
 
                // Update Progress of Update List uploaded
                UploadProgressValue = UploadProgressMaximum - CommonResources.Instance.ListaUpdates.Count;
                UploadFWUpdateListCount = "Uploading " + UploadProgressValue.ToString() + "/" + UploadProgressMaximum.ToString();


                if (register != null)
                {
                    // The values are joined in this fixed order with ';' between them and no
                    // trailing separator.
                    string notificationSrt = register.DeviceType + ";" +
                                             register.ConverterID + ";" +
                                             register.Old_FW + ";" +
                                             register.New_FW + ";" +
                                             register.New_FW_CRC32 + ";" +
                                             register.PowerMode;

                    otherParams.Add("FW_upgrade_notification", notificationSrt);

                    // The address comes from WebUpdateService.ServerUri, given the default
                    // endpoint string.
                    Uri uri = new Uri(WebUpdateService.ServerUri("https://params.vendor.example/software_firmware_info/fw_upgrade_notification.php"));

                    // Returns at once; the server's response is handled by
                    // Client_UploadValuesCompleted.
                    client.UploadValuesAsync(uri, "POST", otherParams);

                    client.UploadValuesCompleted += new UploadValuesCompletedEventHandler(Client_UploadValuesCompleted);
                    
                }
                else
                {
                    // There is no record to send, so the chain ends here and the window can be
                    // closed.
                    CloseButtonEnabled = true;
                }
            }
            catch 
            {
                
            }
        }

        /// <summary>
        /// On error the chain stops and Close is enabled; the remaining registers stay in the list.
        /// </summary>
        private void Client_UploadValuesCompleted(object sender, UploadValuesCompletedEventArgs e)
        {
            // On success, UpdateFwUpdateRegister is called before GetFwUpdateRegister, so the
            // shared list is updated for the sent record before the next one is taken. The fetched
            // record is passed on so UploadFwUpdateRegister does not fetch again.
            if (e.Error == null)
            {
                CommonResources.Instance.UpdateFwUpdateRegister();
                CommonResources.UpdateRegister? register = CommonResources.Instance.GetFwUpdateRegister();

                if (register != null)
                {
                    UploadFwUpdateRegister(register);
                }
                else
                {
                    // No further record was returned, so the chain ends with Close enabled.
                    CloseButtonEnabled = true;
                }
            }
            else
            {
                CloseButtonEnabled = true;
            }
        }

        #endregion
    }
}
