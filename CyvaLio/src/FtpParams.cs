/*
 * Holds FTP settings as a single shared instance and offers two helpers: one builds a password
 * string from a sensor identifier, and one probes a remote directory with an FTP PWD request. The
 * fixed server and folder properties return constants, while the four Ftp* properties store
 * whatever callers assign.
 */
using CyvaLio.Utility;
using System.IO;
using System.Net;
using System.Windows;

namespace CyvaLio
{
    internal class FtpParams : ObservableObject
    {
        private static FtpParams _instance;

        private string _ftpServer;
        private string _ftpUserName;
        private string _ftpPassword;
        private string _ftpDirectory;

        public static FtpParams Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new FtpParams();
                }
                return _instance;
            }
        }
        /// <summary>
        /// Pads the identifier with '0' to at least eight characters, parses everything after the
        /// third character as an unsigned number (0 if parsing fails), and appends (1 + n)². For
        /// example, "AB12" becomes "AB120000", n is 20000 and the result is "AB120000400040001".
        /// Sensor_ID must not be null.
        /// </summary>
        public string GetFtpPassword(string Sensor_ID)
        {
            while (Sensor_ID.Length < 8) Sensor_ID += "0";
            ulong number = 0;
            ulong.TryParse(Sensor_ID.Substring(3), out number);
            return Sensor_ID + ((1 + number) * (1 + number)).ToString();
        }

        /// <summary>
        /// Sends PWD to the given ftp URI and returns true only when the server answers
        /// PathnameCreated (257), the usual reply to PWD. Any WebException, such as a login failure
        /// or an unreachable host, returns false; other exceptions propagate to the caller.
        /// </summary>
        public bool FtpDirectoryExists(string directory, string username, string password)
        {
            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(directory);
                request.Credentials = new NetworkCredential(username, password);
                request.Method = "PWD";
                using (FtpWebResponse res = (FtpWebResponse)request.GetResponse())
                {
                    return (res.StatusCode == FtpStatusCode.PathnameCreated);
                }
            }
            catch (WebException)
            {
                return false;
            }
        }

        /// <summary>
        /// Ftp server selection for reading parameter or firmware files.
        /// </summary>
        public enum FtpMode
        {
            Garvavan,
            Custom
        }

        public string GarvavanFtpServer
        {
            get { return "ftp://ftp.meterdata.example"; }
        }

        public string GarvavanFtpDropboxFolder
        {
            get { return "/dropbox/"; }
        }

        public string GarvavanFtpParametersFolder
        {
            get { return "/parameters/"; }
        }

        public string GarvavanFtpFirmwareFolder
        {
            get { return "/firmware/"; }
        }
        /// <summary>
        /// These setters only store the value and raise no PropertyChanged, so bindings to these
        /// properties are not refreshed when they change.
        /// </summary>
        public string FtpServer
        {
            get { return _ftpServer; }
            set
            {
                if (value != _ftpServer)
                { _ftpServer = value; }
            }
        }

        public string FtpUserName
        {
            get { return _ftpUserName; }
            set
            {
                if (value != _ftpUserName)
                { _ftpUserName = value; }
            }
        }

        public string FtpPassword
        {
            get { return _ftpPassword; }
            set
            {
                if (value != _ftpPassword)
                { _ftpPassword = value; }
            }
        }

        public string FtpDirectory
        {
            get { return _ftpDirectory; }
            set
            {
                if (value != _ftpDirectory)
                { _ftpDirectory = value; }
            }
        }
    }
}
