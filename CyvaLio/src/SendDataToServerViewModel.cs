/*
 * Uploads one sensor's log files over FTP. The constructor fills LogFiles once from the logs
 * folder. GeneratePasswordCmd fills Password from FtpParams. SendFilesCmd runs SendFiles, which
 * reports the count of files sent through SendProgress and the outcome through SendStatus, and
 * shows ConversionVisibility while it runs. SendFiles builds its own credential and does not read
 * Password.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace CyvaLio
{
    /// <summary>
    /// Sends a sensor's log files to the FTP server: the custom one of FtpParams when set, else the
    /// maker's drop box, where the sensor ID is the user and its FTP password the password.
    /// </summary>
    public class SendDataToServerViewModel : ObservableObject
    {
        private string _password;
        private string _sendStatus;
        private int _sendProgress;
        private Visibility _conversionVisibility = Visibility.Collapsed;
        private ICommand _generatePasswordCmd, _sendFilesCmd;

        public SendDataToServerViewModel(string sensorID)
        {
            SensorID = sensorID;
            // Matching is a case-sensitive substring test on the file name, so ID "123" also picks
            // "A1234.log". A missing folder leaves the list empty, and SendFiles then reports
            // "Sent 0 files".
            if (Directory.Exists(CommonResources.Instance.LogsFolder))
                foreach (string file in Directory.GetFiles(CommonResources.Instance.LogsFolder))
                    if (Path.GetFileName(file).Contains(sensorID))
                        LogFiles.Add(file);
        }

        public string SensorID { get; }
        public ObservableCollection<string> LogFiles { get; } = new ObservableCollection<string>();

        public string Password
        {
            get { return _password; }
            set { if (value != _password) { _password = value; OnPropertyChanged(nameof(Password)); } }
        }

        public string SendStatus
        {
            get { return _sendStatus; }
            set { if (value != _sendStatus) { _sendStatus = value; OnPropertyChanged(nameof(SendStatus)); } }
        }

        public int SendProgress
        {
            get { return _sendProgress; }
            set { if (value != _sendProgress) { _sendProgress = value; OnPropertyChanged(nameof(SendProgress)); } }
        }

        public Visibility ConversionVisibility
        {
            get { return _conversionVisibility; }
            set { if (value != _conversionVisibility) { _conversionVisibility = value; OnPropertyChanged(nameof(ConversionVisibility)); } }
        }

        /// <summary>
        /// Each command is created on first access and then reused.
        /// </summary>
        public ICommand GeneratePasswordCmd => _generatePasswordCmd ??= new RelayCommand(param => Password = Ftp.GetFtpPassword(SensorID));
        public ICommand SendFilesCmd => _sendFilesCmd ??= new RelayCommand(async param => await SendFiles());

        /// <summary>Uploads every listed file; the first failure stops the run and is shown in SendStatus.</summary>
        public async Task SendFiles()
        {
            // The two parts are joined as they are, so the directory needs its own leading
            // separator. Each part falls back to its default separately.
            string server = (Ftp.FtpServer ?? Ftp.GarvavanFtpServer) + (Ftp.FtpDirectory ?? Ftp.GarvavanFtpDropboxFolder);
            NetworkCredential credential = new NetworkCredential(Ftp.FtpUserName ?? SensorID, Ftp.FtpPassword ?? Ftp.GetFtpPassword(SensorID));
            SendProgress = 0;
            ConversionVisibility = Visibility.Visible;
            try
            {
                foreach (string file in LogFiles)
                {
#pragma warning disable SYSLIB0014 // FtpWebRequest, as FtpParams uses
                    FtpWebRequest request = (FtpWebRequest)WebRequest.Create(server.TrimEnd('/') + "/" + Path.GetFileName(file));
#pragma warning restore SYSLIB0014
                    request.Method = WebRequestMethods.Ftp.UploadFile;
                    request.Credentials = credential;
                    using (Stream ftp = await request.GetRequestStreamAsync())
                    using (FileStream local = File.OpenRead(file))
                        await local.CopyToAsync(ftp);
                    // Awaiting the response is where the server's reply to the upload arrives, so
                    // a rejected file throws here before it is counted.
                    using (await request.GetResponseAsync()) { }
                    SendProgress++;
                }
                SendStatus = "Sent " + SendProgress + " files";
            }
            catch (Exception ex)
            {
                // Files sent before the failure stay on the server, and SendProgress keeps their
                // count.
                SendStatus = ex.Message;
            }
            // Runs after both success and failure, because the catch swallows every exception.
            ConversionVisibility = Visibility.Collapsed;
        }

        private FtpParams Ftp => FtpParams.Instance;
    }
}
