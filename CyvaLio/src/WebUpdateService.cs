/*
 * Fetches version and update-log text from an update server over HTTP, parses it into the shared
 * lists that CommonResources exposes, and compares the server versions against the running program
 * and the connected device. Both handlers store their parsed tokens in ServerData, and the
 * scanners that pick the software or firmware entries read whichever response arrived last, so
 * GetGarvavanServerData must finish before the Check methods can report anything but Unavaiabled.
 * Results reach bindings through property-change notifications. An available software update is
 * fetched by DownloadSoftware, which sets SW_FileName for UnzipFileAndRun. That method extracts
 * the zip, starts the installer through Explorer and shuts the application down.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.IO.Compression;
using System.Diagnostics;
using System.Net;
using System.Windows.Controls;
using System.Windows.Documents;
using WpfControl = System.Windows.Controls;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using NativePrinters = System.Drawing.Printing;
using System.Printing;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Threading.Tasks;
using System.Net.NetworkInformation;
using System.Net.Http;
using System.Net.Http.Headers;

using UniversalConnect.StdCommands;
using UniversalConnect.Memory;

using PelneTia;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Controls.Primitives;


namespace CyvaLio
{
    #region  ---   web update service ------------------------ 
    /// <summary>
    /// Single shared instance, created lazily by Instance. Each property setter raises a change
    /// notification only when the value really changes, so bound views refresh once per new value.
    /// </summary>
    public class WebUpdateService : ObservableObject
    {

        /// <summary>
        /// None of the check methods here return Error; it is only the starting value of
        /// UpdateStatus. Unavaiabled covers both an absent server entry and light mode.
        /// </summary>
        public enum UpdateState
        {
            Updated = 0,
            NewVerisonAvaiable = 1,
            Unavaiabled = 2,
            Error = 3,
            NoVersionAvaiableEmbeddedNewer = 4,
        }

        static private WebUpdateService _instance;

        public static WebUpdateService Instance 
        {
            get 
            {
                // Created on first access; every later call returns the same object.
                if (_instance == null)
                    _instance = new WebUpdateService();
                return _instance;
            }
        }


        #region  --> Server Data 

        /// <summary>
        /// Flat token array from the last parsed response. In the version response a key token is
        /// followed by its version and then its date (e.g. "FIRMWARE_MC406;3.12;&lt;date&gt;"), so
        /// the scanners below read i + 1 and i + 2 after a matching key.
        /// </summary>
        public string[] ServerData;

        /// <summary>
        /// A page of the update server: the address as given, or its path on the server the
        /// UpdateServerUri setting names (e.g. a stand-in on this machine).
        /// </summary>
        public static string ServerUri(string _uri)
        {
            // An empty setting leaves the address unchanged.
            string server = Properties.Settings.Default.UpdateServerUri;
            // Otherwise only the path and query of _uri are kept and resolved against the setting,
            // so the scheme, host and port all come from the configured server.
            return string.IsNullOrEmpty(server) ? _uri : new Uri(new Uri(server), new Uri(_uri).PathAndQuery).ToString();
        }

        #endregion

        #region --> Firmware Avaiable

        /// <summary>
        /// Filled by the GetServerFW* scanners and read back by the Check methods.
        /// </summary>
        bool _updateFWAvaiable = false;
        string _fwServerVersion = "";
        string _hwServerVersion = "";
        string _fwServerDate = "";

        public bool UpdateFWAvaiable
        {
            get { return _updateFWAvaiable; }
            set
            {
                if (value != _updateFWAvaiable)
                {
                    _updateFWAvaiable = value;
                    OnPropertyChanged("UpdateFWAvaiable");
                }
            }
        }

        public string FWServerVersion
        {
            get { return _fwServerVersion; }
            set
            {
                if (value != _fwServerVersion)
                {
                    _fwServerVersion = value;
                    OnPropertyChanged("FWServerVersion");
                }
            }
        }

        public string HWServerVersion
        {
            get { return _hwServerVersion; }
            set
            {
                if (value != _hwServerVersion)
                {
                    _hwServerVersion = value;
                    OnPropertyChanged("HWServerVersion");
                }
            }
        }


        public string FWServerDate
        {
            get { return _fwServerDate; }
            set
            {
                if (value != _fwServerDate)
                {
                    _fwServerDate = value;
                    OnPropertyChanged("FWServerDate");
                }
            }
        }


        /// <summary>
        /// Does nothing when no network interface is up. The handler runs inside the try, so a
        /// parse error in a log row is shown as a download error too.
        /// </summary>
        public async Task GetGarvavanServerUpdateLogDataAsync()
        {
            if (InternetAvailability.IsInternetAvailable())
            {
                try
                {
                    using (var httpClient = new HttpClient())
                    {
                        // A new HttpClient is created and disposed for each request.
                        var result = await httpClient.GetStringAsync(ServerUri("http://params.vendor-updates.example/software_firmware_info/get_fw_update_log.php"));
                        HandleFwUpdatesLogResult(result);
                    }
                }
                catch (Exception ex)
                {
                    UserInterface.ShowSystemMSG("Errore download: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Each log row becomes an UpdateRegisterServer. CRLF pairs are removed completely before
        /// the split on bare '\n', so only LF-separated lines become separate rows. The first two
        /// lines are skipped. A row with more than four ';' fields reads time;device type;converter
        /// id;old fw;new fw, optionally followed by CRC32 and power mode. Shorter rows read
        /// time;converter id;old fw;new fw. For example "t;A;B;C;D" takes the first branch and sets
        /// DeviceType to "A". A row with fewer than four fields throws. The time is parsed with the
        /// current culture.
        /// </summary>
        void HandleFwUpdatesLogResult(string result)

        {

            //aggiungo al controllo visibility per problemi di ritardo su popolamento lista
            CommonResources.Instance.DownloadUpdateDataVisibility = Visibility.Collapsed;

            string sLine, sStr = "";
            char sSeparator = '\n';
            sStr = result.Trim().Replace("\r\n", String.Empty);
            ServerData = sStr.Split(sSeparator);
            // New list instances replace the old ones, so the rows from an earlier call are
            // dropped.
            CommonResources.Instance.ListaDeviceUpdates = new List<CommonResources.UpdateRegisterServer>();
            CommonResources.Instance.ListaDeviceUpdatesSorted = new List<CommonResources.UpdateRegisterServer>();
            for (int i = 2; i < ServerData.Length; i++)
            {
                sLine = ServerData[i];
                string[] sList = sLine.Split(';');
                var RegisterData = new CommonResources.UpdateRegisterServer();
                if (sList.Length > 4)
                {
                    RegisterData.Update_Time = Convert.ToDateTime(sList[0]);
                    RegisterData.DeviceType = sList[1];
                    RegisterData.ConverterID = sList[2];
                    RegisterData.Old_FW = sList[3];
                    RegisterData.New_FW = sList[4];
                    if (sList.Length > 5) RegisterData.New_FW_CRC32 = sList[5];  
                    if (sList.Length > 6) RegisterData.PowerMode = sList[6]; 
                }
                else
                {
                    RegisterData.Update_Time = Convert.ToDateTime(sList[0]);
                    RegisterData.ConverterID = sList[1];
                    RegisterData.Old_FW = sList[2];
                    RegisterData.New_FW = sList[3];
                }
                CommonResources.Instance.ListaDeviceUpdates.Add(RegisterData);

            }
            // Newest update first.
            CommonResources.Instance.ListaDeviceUpdatesSorted = CommonResources.Instance.ListaDeviceUpdates.OrderByDescending(RegisterData => RegisterData.Update_Time).ToList();
            // The view collection is cleared and refilled rather than replaced, so anything bound
            // to that instance sees the new rows.
            CommonResources.Instance.ListaDeviceUpdatesView.Clear();
            foreach (var i in CommonResources.Instance.ListaDeviceUpdatesSorted)
            {
                CommonResources.Instance.ListaDeviceUpdatesView.Add(i);
            }
            // The filter text is cleared and then re-applied to the refilled view.
            CommonResources.Instance.DeviceUpdatesFilter = "";
            CommonResources.Instance.DeviceUpdatesFilterExec();


        }


        /// <summary>
        /// Callers can't await this method, so its results arrive only through the properties and
        /// CommonResources. The flags and InternetAvaiable are reset before the request, so being
        /// offline or a failed request leaves them false and the firmware list hidden.
        /// </summary>
        public async void GetGarvavanServerData()
        {
            UpdateSWAvaiable = false;
            UpdateFWAvaiable = false;
            CommonResources.Instance.InternetAvaiable = false;

            CommonResources.Instance.ListaFwUpdatesVisibility = Visibility.Hidden;
            if (InternetAvailability.IsInternetAvailable())
            {
                try
                {
                    using (var httpClient = new HttpClient())
                    {
                        var result = await httpClient.GetStringAsync(ServerUri("http://params.vendor-updates.example/software_firmware_info/get_sw_fw_ver.php"));
                        HandleGetGarvavanServerDataResult(result);
                    }
                }
                catch (Exception ex)
                {
                    UserInterface.ShowSystemMSG("Errore download: " + ex.Message);
                }
            }


        }

        /// <summary>
        /// InternetAvaiable becomes true only once a response has arrived. Both lists are filled
        /// before the software check, and that check rescans the same ServerData. Beta builds
        /// compare against the BETA_LINK entry instead of the brand entry.
        /// </summary>
        void HandleGetGarvavanServerDataResult(string _data)
        {
            char sSeparator = ';';
            CommonResources.Instance.InternetAvaiable = true;
            _data = _data.Trim();
            // Only the exact "\r\n\n" sequence is removed; other line breaks stay inside the
            // tokens.
            _data = _data.Replace("\r\n\n", String.Empty);
            ServerData = _data.Split(sSeparator);
            FillSwUpdateList(ServerData);
            FillFwUpdateList(ServerData);
            if (!CommonResources.Instance.IsBetaVersion)
                UpdateStatus = CheckSoftwareUpdate();
            else
                UpdateStatus = CheckSoftwareBetaUpdate();
            return;
        }

        /// <summary>
        /// Each token containing "FIRMWARE" starts an entry whose model is the part after the first
        /// '_'. For example "FIRMWARE_MC7000" gives "MC7000", which is shown as "M10/MUT7000".
        /// Models containing "808" are left out of the list.
        /// </summary>
        private void FillFwUpdateList(string[] _list)
        {
            CommonResources.Instance.ListaFwUpdates = new List<CommonResources.UpdateData>();
            for (int i = 0; i < _list.Length; i++)
            {
                if (_list[i].Contains("FIRMWARE"))
                {
                    var UpdateData = new CommonResources.UpdateData();
                    // A FIRMWARE token with no '_' has no second part, and this index then throws.
                    UpdateData.Model = _list[i].Split("_")[1];
                    if (!UpdateData.Model.Contains("808")) // skip MC808 models
                    { 
                        if (UpdateData.Model.Contains("MC7000"))
                        {
                            UpdateData.Model = "M10/MUT7000";
                        }
                        UpdateData.Release = _list[i + 1];
                        UpdateData.ReleaseDate = _list[i + 2];
                        if (UpdateData.Model.Contains("MC608"))
                        {
                            // When several MC608 entries exist, the last one in the response is
                            // the one kept.
                            CommonResources.Instance.LastMC608FwUpdates = UpdateData;
                        }
                        CommonResources.Instance.ListaFwUpdates.Add(UpdateData);
                    }
                }
            }
            CommonResources.Instance.ListaFwUpdatesView.Clear();
            foreach (var i in CommonResources.Instance.ListaFwUpdates)
            {
                CommonResources.Instance.ListaFwUpdatesView.Add(i);

            }
            // The list was hidden when the fetch started and is shown again only after it has been
            // filled.
            CommonResources.Instance.ListaFwUpdatesVisibility = Visibility.Visible;
        }

        /// <summary>
        /// The four tests are independent ifs, so one token can add more than one entry. For
        /// example "SOFTWARE_CYVALIO" would add both a "CYVALIO" entry and a "CyvaLio" entry, each
        /// with the same release and date.
        /// </summary>
        private void FillSwUpdateList(string[] _list)
        {
            CommonResources.Instance.ListaUpdatesFiles = new List<CommonResources.UpdateData>();
            for (int i = 0; i < _list.Length; i++)
            {
                if (_list[i].Contains("SOFTWARE"))
                {
                    var UpdateData = new CommonResources.UpdateData();
                    UpdateData.Model = _list[i].Split("_")[1];
                    UpdateData.Release = _list[i + 1];
                    UpdateData.ReleaseDate = _list[i + 2];
                    CommonResources.Instance.ListaUpdatesFiles.Add(UpdateData);
                }
                if (_list[i].Contains("CYVALIO"))
                {
                    var UpdateData = new CommonResources.UpdateData();
                    UpdateData.Model = "CyvaLio";
                    UpdateData.Release = _list[i + 1];
                    UpdateData.ReleaseDate = _list[i + 2];
                    CommonResources.Instance.ListaUpdatesFiles.Add(UpdateData);
                }
                if (_list[i].Contains("KAMANAGER"))
                {
                    var UpdateData = new CommonResources.UpdateData();
                    UpdateData.Model = "KaManager";
                    UpdateData.Release = _list[i + 1];
                    UpdateData.ReleaseDate = _list[i + 2];
                    CommonResources.Instance.ListaUpdatesFiles.Add(UpdateData);
                }
                if (_list[i].Contains("REPORTMANAGER"))
                {
                    var UpdateData = new CommonResources.UpdateData();
                    UpdateData.Model = "ReportManager";
                    UpdateData.Release = _list[i + 1];
                    UpdateData.ReleaseDate = _list[i + 2];
                    CommonResources.Instance.ListaUpdatesFiles.Add(UpdateData);
                }


            }
            CommonResources.Instance.ListaUpdatesFilesView.Clear();
            foreach (var i in CommonResources.Instance.ListaUpdatesFiles)
            {
                CommonResources.Instance.ListaUpdatesFilesView.Add(i);

            }
        }


        /// <summary>
        /// The match uses Contains on the brand-specific key, so value tokens are tested as well.
        /// Every match overwrites the version and date, so the last match wins. The flag is only
        /// ever set to true here; GetGarvavanServerData clears it.
        /// </summary>
        public void GetServerSWData()
        {
            for (int i = 0; i < ServerData.Length; i++)
            {
                if (ServerData[i].Contains(PelneTia.SkinData.Instance.BrandMainSwInfo))
                {
                    SWServerVersion = ServerData[i + 1];
                    SWServerDate = ServerData[i + 2];
                    UpdateSWAvaiable = true;
                }
            }
        }

        /// <summary>
        /// Same scan as GetServerSWData, keyed on "BETA_LINK".
        /// </summary>
        public void GetServerSWBetaData()
        {
            for (int i = 0; i < ServerData.Length; i++)
            {
                if (ServerData[i].Contains("BETA_LINK"))
                {
                    SWServerVersion = ServerData[i + 1];
                    SWServerDate = ServerData[i + 2];
                    UpdateSWAvaiable = true;
                }
            }
        }
        /// <summary>
        /// The running device key picks which FIRMWARE key is accepted; for any other key nothing
        /// is set. UpdateFWAvaiable is not cleared first, so a true value from an earlier scan
        /// stays. The method also reads ServerData without a null check.
        /// </summary>
        public void GetServerFWData()
        {
            for (int i = 0; i < ServerData.Length; i++)
            {
                // The switch runs again for every token, but its value stays the same for the
                // whole loop.
                switch (DeviceParameters.RunningKey)
                {
                    case Parameters.RunningKeys.Mc406:
                        if (ServerData[i].Contains("FIRMWARE_MC406"))
                        {
                            FWServerVersion = ServerData[i + 1];
                            FWServerDate = ServerData[i + 2];
                            UpdateFWAvaiable = true;
                        }
                        break;

                    case Parameters.RunningKeys.Mc808:
                        if (ServerData[i].Contains("FIRMWARE_MC808"))
                        {
                            FWServerVersion = ServerData[i + 1];
                            FWServerDate = ServerData[i + 2];
                            UpdateFWAvaiable = true;
                        }
                        break;

                    case Parameters.RunningKeys.Mc7000:
                        if (ServerData[i].Contains("FIRMWARE_MC7000"))
                        {
                            FWServerVersion = ServerData[i + 1];
                            FWServerDate = ServerData[i + 2];
                            UpdateFWAvaiable = true;
                        }
                        break;
                }

            }
        }

        /// <summary>
        /// Clears the flag first and tolerates a response that never arrived. The MC608 value token
        /// holds hardware, FW major and FW minor. For example "2.1.05" gives HWServerVersion "2"
        /// and FWServerVersion "1.05".
        /// </summary>
        public void GetServerFWData_MC608()
        {
            UpdateFWAvaiable = false;
            if (ServerData != null)
            {
                for (int i = 0; i < ServerData.Length; i++)
                {
                    if (ServerData[i].Contains("FIRMWARE_MC608"))
                    {
                        var fwhwver = ServerData[i + 1].Split('.');
                        HWServerVersion = fwhwver[0];
                        FWServerVersion = fwhwver[1] + "." + fwhwver[2];
                        FWServerDate = ServerData[i + 2];
                        UpdateFWAvaiable = true;
                    }
                }
            }
        }

        #endregion

        #region --> Devices Parameters / Measures 

        /// <summary>
        /// These three properties pass through to the shared device and interface singletons.
        /// </summary>
        public Parameters DeviceParameters 
        { 
            get { return Parameters.Instance; }
        }

        public ReadOnlyParameters DeviceMeasures
        {
            get { return ReadOnlyParameters.Instance; }
        }

        public UIElements UserInterface{     
            get { return UIElements.Instance; }
        }

        #endregion



        #region --> Firmware Update

        /// <summary>
        /// Versions are compared as major*100 + minor. For example a server version "3.12" gives
        /// 312, and a device at 3 and 9 gives 309, so the result is NewVerisonAvaiable. Each part
        /// must parse as a byte (0–255), or Convert.ToByte throws.
        /// </summary>
        public UpdateState CheckFirmwareUpdate()
        {
            GetServerFWData();

            if (UpdateFWAvaiable)
            {
                var FWversion = FWServerVersion.Split('.');
                byte ServerMajor = Convert.ToByte(FWversion[0]);
                byte ServerMinor = Convert.ToByte(FWversion[1]);
                int ServerVer = (ServerMajor * 100) + ServerMinor;
                // The device values are read through a cast to TargetVariable<byte>, so FwVersion
                // and FwRevision must hold byte variables.
                int DeviceVer = (((TargetVariable<byte>)DeviceMeasures.FwVersion).Value * 100) + ((TargetVariable<byte>)DeviceMeasures.FwRevision).Value;
                if (ServerVer > DeviceVer)
                    return UpdateState.NewVerisonAvaiable;
                else if (ServerVer < DeviceVer)
                    return UpdateState.NoVersionAvaiableEmbeddedNewer;
                else
                    return UpdateState.Updated;
            }
            else
                return UpdateState.Unavaiabled;

        }

        /// <summary>
        /// Same weighting applied to the FW part only. For example "1.05" gives 105. Unlike
        /// CheckFirmwareUpdate, a device newer than the server reports Updated, because there is no
        /// embedded-newer result.
        /// </summary>
        public UpdateState CheckFirmwareUpdate_MC608()
        {
            GetServerFWData_MC608();

            if (UpdateFWAvaiable)
            {
                var FWversion = FWServerVersion.Split('.');
                byte ServerMajor = Convert.ToByte(FWversion[0]);
                byte ServerMinor = Convert.ToByte(FWversion[1]);
                int ServerVer = (ServerMajor * 100) + ServerMinor;
                int DeviceVer = (Modbus.MC608.Instance.FwVersion.Value * 100) + Modbus.MC608.Instance.FwRevision.Value;
                if (ServerVer > DeviceVer)
                    return UpdateState.NewVerisonAvaiable;
                else
                    return UpdateState.Updated;
            }
            else
                return UpdateState.Unavaiabled;

        }
        #endregion

        #region ---> SW Variables
        /// <summary>
        /// The backing fields for the software properties below.
        /// </summary>
        bool _updateSWAvaiable = false;
        string _swServerVersion = "";
        string _swServerDate = "";
        string _swDownloadMessage = "";
        /// <summary>
        /// Stays Error until a version response has been handled.
        /// </summary>
        UpdateState _updateStatus = UpdateState.Error;
        double _swDownloadPerc = 0;
        /// <summary>
        /// Set by DownloadSoftware and read by UnzipFileAndRun to find the zip, so the two must run
        /// in that order.
        /// </summary>
        string SW_FileName = "";
        #endregion
        #region  --> Software Avaiable

        public bool UpdateSWAvaiable
        {
            get { return _updateSWAvaiable; }
            set
            {
                if (value != _updateSWAvaiable)
                {
                    _updateSWAvaiable = value;
                    OnPropertyChanged("UpdateSWAvaiable");
                }
            }
        }

        public string SWServerVersion
        {
            get { return _swServerVersion; }
            set
            {
                if (value != _swServerVersion)
                {
                    _swServerVersion = value;
                    OnPropertyChanged("SWServerVersion");
                }
            }
        }

        public string SWServerDate
        {
            get { return _swServerDate; }
            set
            {
                if (value != _swServerDate)
                {
                    _swServerDate = value;
                    OnPropertyChanged("SWServerDate");
                }
            }
        }

        public string SWDownloadMessage
        {
            get { return _swDownloadMessage; }
            set
            {
                if (value != _swDownloadMessage)
                {
                    _swDownloadMessage = value;
                    OnPropertyChanged("SWDownloadMessage");
                }
            }
        }

        public UpdateState UpdateStatus
        {
            get { return _updateStatus; }
            set
            {
                if (value != _updateStatus)
                {
                    _updateStatus = value;
                    OnPropertyChanged("UpdateStatus");
                }
            }
        }

        public double SWDownloadPerc
        {
            get { return _swDownloadPerc; }
            set
            {
                if (value != _swDownloadPerc)
                {
                    _swDownloadPerc = value;
                    OnPropertyChanged("SWDownloadPerc");
                }
            }
        }


        /// <summary>
        /// The scan runs before the light-mode test, so SWServerVersion and UpdateSWAvaiable are
        /// still updated in light mode even though the result is Unavaiabled.
        /// </summary>
        public UpdateState CheckSoftwareUpdate()
        {           
            GetServerSWData();

            if (CommonResources.Instance.LightMode)
                return UpdateState.Unavaiabled;

            if (UpdateSWAvaiable)
            {
                var SWversion = SWServerVersion.Split('.');
                var LocalVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString().Substring(0, 5).Split('.');
                byte ServerMajor = Convert.ToByte(SWversion[0]);
                byte ServerMinor = Convert.ToByte(SWversion[1]);
                byte ServerRev = Convert.ToByte(SWversion[2]);
                byte LocalMajor = Convert.ToByte(LocalVersion[0]);
                byte LocalMinor = Convert.ToByte(LocalVersion[1]);
                byte LocalRev = Convert.ToByte(LocalVersion[2]);

                // Versions are weighted as major*100 + minor*10 + rev. For example "1.2.3" gives
                // 123, and a local "1.2.2" gives 122, so the result is NewVerisonAvaiable.
                int ServerVer = (ServerMajor * 100) + (ServerMinor * 10) + ServerRev;
                int LocalVer = (LocalMajor * 100) + (LocalMinor * 10) + LocalRev;

                
                if (ServerVer > LocalVer)
                    return UpdateState.NewVerisonAvaiable;
                else
                    return UpdateState.Updated;
            }
            else
                return UpdateState.Unavaiabled;

        }

        /// <summary>
        /// The server version token here has a fourth part, the beta revision, and SWversion[3]
        /// throws without it.
        /// </summary>
        public UpdateState CheckSoftwareBetaUpdate()
        {
            GetServerSWBetaData();

            if (CommonResources.Instance.LightMode)
                return UpdateState.Unavaiabled;
            if (UpdateSWAvaiable)
            {
                var SWversion = SWServerVersion.Split('.');
                var LocalVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString().Substring(0, 5).Split('.');
                byte ServerMajor = Convert.ToByte(SWversion[0]);
                byte ServerMinor = Convert.ToByte(SWversion[1]);
                byte ServerRev = Convert.ToByte(SWversion[2]);
                byte ServerBetaRev = Convert.ToByte(SWversion[3]);
                byte LocalMajor = Convert.ToByte(LocalVersion[0]);
                byte LocalMinor = Convert.ToByte(LocalVersion[1]);
                byte LocalRev = Convert.ToByte(LocalVersion[2]);
                byte LocalBetaRev = CommonResources.Instance.BetaVersion;
                int ServerVer = (ServerMajor * 100) + (ServerMinor * 10) + ServerRev;
                int LocalVer = (LocalMajor * 100) + (LocalMinor * 10) + LocalRev;

                if (ServerVer > LocalVer)
                    return UpdateState.NewVerisonAvaiable;
                if (ServerBetaRev > LocalBetaRev)
                    return UpdateState.NewVerisonAvaiable;
                else
                    return UpdateState.Updated;
            }
            else
                return UpdateState.Unavaiabled;

        }
        public async Task<bool> DownloadSoftware()
        {
            var SWversion = SWServerVersion.Split('.');
            byte ServerMajor = Convert.ToByte(SWversion[0]);
            byte ServerMinor = Convert.ToByte(SWversion[1]);
            byte ServerRev = Convert.ToByte(SWversion[2]);
            Uri myUri;
            if (CommonResources.Instance.IsBetaVersion)
            {
                var ServerBetaRev = Convert.ToByte(SWversion[3]);
                SW_FileName = "CyvaLio_Setup_" + ServerMajor.ToString() + ServerMinor.ToString() + ServerRev.ToString() + "b" + ServerBetaRev.ToString() + ".zip";
                myUri = new Uri(CommonResources.Instance.BrandMainSwBetaUri);


            }

            else
            {
                SW_FileName = "CyvaLio_Setup_" + ServerMajor.ToString() + ServerMinor.ToString() + ServerRev.ToString() + ".zip";
                myUri = new Uri(SkinData.Instance.BrandMainSwUri);
            }

            SWDownloadMessage = "Downloading... ";
            #region Web client

            // Progress<double> posts each report to the context it was created on, so when it is
            // built on the UI thread SWDownloadPerc changes there.
            var progress = new Progress<double>(p =>
            {
                SWDownloadPerc = p;
            });
            // Download the file
            bool success = await DownloadFileWithProgressAsync(ServerUri(myUri.ToString()), CommonResources.Instance.DownloadFolder + "\\" + SW_FileName, progress);

            // Extraction and installer launch happen only after the whole file has been written.
            if (success)
            {
                UnzipFileAndRun();
            }
            else
            {
                return true;
            }

            #endregion

            return false;
        }


        /// <summary>
        /// Streams the body to destinationPath in 8192-byte chunks. ResponseHeadersRead keeps the
        /// whole body from being buffered in memory first. EnsureSuccessStatusCode runs before the
        /// try, so a non-success status throws to the caller instead of being shown as a message.
        /// </summary>
        public async Task<bool> DownloadFileWithProgressAsync(string fileUrl, string destinationPath, IProgress<double> progress = null)
        {
            using (var httpClient = new HttpClient())
            using (var response = await httpClient.GetAsync(fileUrl, HttpCompletionOption.ResponseHeadersRead))
            {
                response.EnsureSuccessStatusCode();

                // Without a Content-Length header the total stays -1 and no progress is reported.
                var totalBytes = response.Content.Headers.ContentLength ?? -1L;
                bool canReportProgress = totalBytes != -1 && progress != null;

                try
                {
                    using (var contentStream = await response.Content.ReadAsStreamAsync())
                    using (var fileStream = new FileStream(destinationPath, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true))
                    {
                        var buffer = new byte[8192];
                        long totalRead = 0;
                        int read;

                        while ((read = await contentStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                        {
                            await fileStream.WriteAsync(buffer, 0, read);
                            totalRead += read;

                            if (canReportProgress)
                            {
                                // Worked example: with a length of 40960 bytes, the first
                                // 8192-byte chunk reports 20.
                                var percentage = ((double)totalRead / totalBytes) * 100;
                                progress.Report(percentage);
                            }
                        }
                    }

                    return true; // Download completato con successo
                }
                catch (HttpRequestException httpEx)
                {
                    UserInterface.ShowSystemMSG($"Errore di richiesta HTTP: {httpEx.Message}");
                }
                catch (IOException ioEx)
                {
                    UserInterface.ShowSystemMSG($"Errore di I/O: {ioEx.Message}");
                }
                catch (Exception ex)
                {
                    UserInterface.ShowSystemMSG($"Errore generico: {ex.Message}");
                }

                // Reached only when one of the catches above handled an exception during the copy.
                return false; // Fallito
            }
        }


        /// <summary>
        /// Completion handler for an event-based download. It shows the error and any inner message
        /// and stops there; otherwise it extracts and runs the installer.
        /// </summary>
        void SoftwareDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message + "\n" + e.Error.InnerException?.Message);
                return;
            }
            UnzipFileAndRun();

        }

        void SoftwareDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // ProgressPercentage is an integer, so this message moves in whole-percent steps.
            SWDownloadPerc = (double)e.ProgressPercentage;
            SWDownloadMessage = "Downloading... " + e.ProgressPercentage.ToString() + "%";

        }

        /// <summary>
        /// Depends on SWServerVersion and on the SW_FileName that DownloadSoftware set. The extract
        /// folder name joins the version digits and the current tick count. For example "1.2.3"
        /// gives DownloadFolder\123 followed by the ticks, so each run extracts into a new folder
        /// and ExtractToDirectory finds no files already there.
        /// </summary>
        void UnzipFileAndRun()
        {
            var SWversion = SWServerVersion.Split('.');
            byte ServerMajor = Convert.ToByte(SWversion[0]);
            byte ServerMinor = Convert.ToByte(SWversion[1]);
            byte ServerRev = Convert.ToByte(SWversion[2]);
            string Extract_Folder_Path;
            string Update_Folder_Path;
            byte ServerBetaRev = 0;
            #region setup normalizzazione patch firmware
            if (CommonResources.Instance.IsBetaVersion)
            {
                ServerBetaRev = Convert.ToByte(SWversion[3]);

                Extract_Folder_Path = CommonResources.Instance.DownloadFolder + "\\" + ServerMajor.ToString() + ServerMinor.ToString() + ServerRev.ToString()
                                    + ServerBetaRev.ToString() + DateTime.Now.Ticks.ToString();
            }
            else
            {
                Extract_Folder_Path = CommonResources.Instance.DownloadFolder + "\\" + ServerMajor.ToString() + ServerMinor.ToString() + ServerRev.ToString()
                                    + DateTime.Now.Ticks.ToString();
            }
            Update_Folder_Path = CommonResources.Instance.DownloadFolder + "\\" + SW_FileName;
            #endregion

            if (!Directory.Exists(Extract_Folder_Path))
            {
                Directory.CreateDirectory(Extract_Folder_Path);
            }

            try
            {
                // The installer name below is built from the same digits as the zip name, so the
                // archive must contain an entry with exactly that name.
                ZipFile.ExtractToDirectory(Update_Folder_Path, Extract_Folder_Path);

                string exefile;
                if (CommonResources.Instance.IsBetaVersion)
                {
                    exefile = "\\CyvaLio_Setup_" + ServerMajor.ToString() + ServerMinor.ToString() + ServerRev.ToString() + "b" + ServerBetaRev.ToString() + ".Exe";
                }
                else
                {
                    exefile = "\\CyvaLio_Setup_" + ServerMajor.ToString() + ServerMinor.ToString() + ServerRev.ToString() + ".Exe";
                }
                string path = Environment.GetEnvironmentVariable("WINDIR") + "\\explorer.exe";

                // The installer path is passed as an argument to explorer.exe, which opens it as
                // if it had been double-clicked.
                ProcessStartInfo startInfo = new ProcessStartInfo(path, Extract_Folder_Path + exefile);
                Process launch = new Process();
                launch.StartInfo = startInfo;
                launch.Start();

                // The application shuts down right after the launch.
                Application.Current.Shutdown();
                return;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.ToString());
                // On failure, shows the full exception text and then opens the download folder,
                // where the zip is still stored.
                Process.Start(Environment.GetEnvironmentVariable("WINDIR") + "\\explorer.exe", CommonResources.Instance.DownloadFolder);
                return;
            }



        }

        #endregion

    }
    #endregion

    /// <summary>
    /// Tells whether the machine has a network connection that is up.
    /// </summary>
    public static class InternetAvailability
    {
        public static bool IsInternetAvailable()
        {
            // No request is made here, so true means only that an interface is up, not that the
            // update server can be reached. The fetch methods still catch request failures.
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
