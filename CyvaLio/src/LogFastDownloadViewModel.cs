/*
 * Downloads a device's data log in bulk through the connection's port handler and shows the
 * progress in bound properties. It first asks the device for its first and last log page. The user
 * can edit and confirm that range, and editing a page disables Start until it is confirmed.
 * StartDownload sends the fast-start command, and its Completed handler does the whole transfer:
 * it reopens the port, reads fixed-size blocks up to the expected byte count, then branches on
 * DownloadMode. Raw mode decodes 256-byte pages into DataLogLine records. Any other mode saves the
 * text lines to a CSV file. One instance is shared through a static field that the constructor
 * also sets.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using UniversalConnect;
using UniversalConnect.StdCommands;
using UniversalConnect.Memory;
using CyvaLio.Utility;
using System.Diagnostics;
using System.IO;
using UniversalConnect.Modbus;
using CyvaLio.Modbus;
using static UniversalConnect.StdCommands.DataLogLine;

namespace CyvaLio
{
    public class LogFastDownloadViewModel : ObservableObject
    {
        /// <summary>
        /// Both the constructor and Instance write this field, so a later `new` replaces what
        /// Instance returns.
        /// </summary>
        private static LogFastDownloadViewModel? _instance = null;
        private string? _downloadStatusMsg;
        private Visibility _standbyVisibility;
        private bool _commandsEnable;
        private ICommand? _startDownloadCmd;
        private UInt16 _firstPageNumber;
        private Visibility _OpenLogsFolderVisibility;
        private ICommand? _openLogsFolder;
        private bool _firstPageNumberConfirmEnabled;
        private UInt16 _lastPageNumber;
        private bool _lastPageNumberConfirmEnabled;
        private UInt16 _numRows;
        private bool _startBtnEnabled;
        private bool _stopBtnEnabled;
        /// <summary>
        /// The value 1 selects raw page decoding in GetLogFastStart_Completed, and any other value
        /// takes the ASCII-to-CSV path; DownLoadModes maps Ascii to 0 and Raw to 1.
        /// </summary>
        private byte _downloadMode;
        private String? _saveFileName;
        /// <summary>
        /// This holds the byte count expected during the transfer, and later the row or line count
        /// while decoding or saving.
        /// </summary>
        private int _dataToDownload;
        private long _dataCount;
        /// <summary>
        /// This is the number of bytes asked for in each receive block; raw decoding sets it back
        /// to 256.
        /// </summary>
        private int _pageSize;
        private int _pagesNumber;
        private int _pagesDowloaded;
        private ICommand? _stopDownloadCmd;
        private ICommand? _firstPageNumberConfirmCmd;
        private ICommand? _lastPageNumberConfirmCmd;
        private ICommand? _getLogPagesCmd;
        /// <summary>
        /// The field is static, so the header names are built once and shared by every instance.
        /// </summary>
        private static List<string>? _fieldNames;

        public LogFastDownloadViewModel()
        {
            // The window's handlers reach this view model through Instance.
            _instance = this;
            // Zero equals the field default, so neither setter sees a change: Start stays enabled
            // and no confirm button is enabled. CommandsEnable false and StandbyVisibility Visible
            // are also defaults and raise no notification.
            this.FirstPageNumber = 0;
            this.LastPageNumber = 0;
            this.StartBtnEnabled = true;
            this.StopBtnEnabled = false;
            // Raw mode (1) is the starting choice; the dictionary below maps display names to
            // these byte values.
            this.DownloadMode = 1;
            this.PageSize = 256;
            this.CommandsEnable = false;
            this.StandbyVisibility = Visibility.Visible;

            Dictionary<String, byte> dict = new Dictionary<String, byte>();
            dict.Add("Ascii", 0);
            dict.Add("Raw", 1);
            // Each item of the view is a KeyValuePair of a display name and its mode byte.
            this.DownLoadModes = new CollectionView(dict);
            this.SaveFileName = "AsciiLogs";
            this.OpenLogsFolderVisibility = Visibility.Collapsed;
            // This call is not awaited, so the constructor returns before the page info arrives.
            this.InitLogPages();
        }

        /// <summary>
        /// Creates a view model on first use if none exists; otherwise returns the last one
        /// constructed.
        /// </summary>
        public static LogFastDownloadViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LogFastDownloadViewModel();
                }
                return _instance;
            }
        }

        public CollectionView DownLoadModes { get; set; }

        /// <summary>
        /// Like the other bound properties below, the setter raises a change notification only when
        /// the value differs.
        /// </summary>
        public String? DownloadStatusMsg
        {
            get
            {
                return this._downloadStatusMsg;
            }
            set
            {
                if (value != this._downloadStatusMsg)
                {
                    this._downloadStatusMsg = value;
                    OnPropertyChanged("DownloadStatusMsg");
                }
            }
        }

        public Visibility StandbyVisibility
        {
            get
            {
                return this._standbyVisibility;
            }
            set
            {
                if (value != this._standbyVisibility)
                {
                    this._standbyVisibility = value;
                    this.OnPropertyChanged("StandbyVisibility");
                }
            }
        }

        public bool CommandsEnable
        {
            get
            {
                return this._commandsEnable;
            }
            set
            {
                if (value != this._commandsEnable)
                {
                    this._commandsEnable = value;
                    this.OnPropertyChanged("CommandsEnable");
                }
            }
        }

        public ICommand StartDownloadCmd
        {
            get
            {
                if (_startDownloadCmd == null)
                {
                    _startDownloadCmd = new RelayCommand(param => this.StartDownload());
                }
                return _startDownloadCmd;
            }
        }

        /// <summary>
        /// A change disables Start and enables this page's confirm button, so a download cannot
        /// start from an unconfirmed range; FirstPageNumberConfirm reverses both. Assigning the
        /// same value does nothing.
        /// </summary>
        public UInt16 FirstPageNumber
        {
            get
            {
                return this._firstPageNumber;
            }
            set
            {
                if (value != this._firstPageNumber)
                {
                    this._firstPageNumber = value;
                    this.StartBtnEnabled = false;
                    this.FirstPageNumberConfirmEnabled = true;
                    this.OnPropertyChanged("FirstPageNumber");
                }
            }
        }

        public Visibility OpenLogsFolderVisibility
        {
            get
            {
                return this._OpenLogsFolderVisibility;
            }
            set
            {
                if (value != this._OpenLogsFolderVisibility)
                {
                    this._OpenLogsFolderVisibility = value;
                    this.OnPropertyChanged("OpenLogsFolderVisibility");
                }
            }
        }

        public ICommand OpenLogsFolder
        {
            get
            {
                if (_openLogsFolder == null)
                {
                    _openLogsFolder = new RelayCommand(param => this.LogsFolderOpen());
                }
                return _openLogsFolder;
            }
        }

        /// <summary>
        /// Starts explorer.exe from the WINDIR folder with the logs folder as its argument. Any
        /// exception from Process.Start is shown in a message box with its full text rather than
        /// propagated.
        /// </summary>
        public void LogsFolderOpen()
        {
            try
            {
                Process.Start(System.Environment.GetEnvironmentVariable("WINDIR") + @"\explorer.exe", CommonResources.Instance.LogsFolder);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        public bool FirstPageNumberConfirmEnabled
        {
            get
            {
                return this._firstPageNumberConfirmEnabled;
            }
            set
            {
                if (value != this._firstPageNumberConfirmEnabled)
                {
                    this._firstPageNumberConfirmEnabled = value;
                    this.OnPropertyChanged("FirstPageNumberConfirmEnabled");
                }
            }
        }

        /// <summary>
        /// Works like FirstPageNumber: a change disables Start until LastPageNumberConfirm runs.
        /// </summary>
        public UInt16 LastPageNumber
        {
            get
            {
                return this._lastPageNumber;
            }
            set
            {
                if (value != this._lastPageNumber)
                {
                    this._lastPageNumber = value;
                    this.StartBtnEnabled = false;
                    this.LastPageNumberConfirmEnabled = true;
                    this.OnPropertyChanged("LastPageNumber");
                }
            }
        }

        public bool LastPageNumberConfirmEnabled
        {
            get
            {
                return this._lastPageNumberConfirmEnabled;
            }
            set
            {
                if (value != this._lastPageNumberConfirmEnabled)
                {
                    this._lastPageNumberConfirmEnabled = value;
                    this.OnPropertyChanged("LastPageNumberConfirmEnabled");
                }
            }
        }

        /// <summary>
        /// Only the confirm methods and the page-info handler set this. The download loop takes its
        /// sizes from the command's page range instead.
        /// </summary>
        public UInt16 NumRows
        {
            get
            {
                return this._numRows;
            }
            set
            {
                if (value != this._numRows)
                {
                    this._numRows = value;
                    this.OnPropertyChanged("NumRows");
                }
            }
        }

        public bool StartBtnEnabled
        {
            get
            {
                return this._startBtnEnabled;
            }
            set
            {
                if (value != this._startBtnEnabled)
                {
                    this._startBtnEnabled = value;
                    this.OnPropertyChanged("StartBtnEnabled");
                }
            }
        }

        public bool StopBtnEnabled
        {
            get
            {
                return this._stopBtnEnabled;
            }
            set
            {
                if (value != this._stopBtnEnabled)
                {
                    this._stopBtnEnabled = value;
                    this.OnPropertyChanged("StopBtnEnabled");
                }
            }
        }

        public byte DownloadMode
        {
            get
            {
                return this._downloadMode;
            }
            set
            {
                if (value != this._downloadMode)
                {
                    this._downloadMode = value;
                    this.OnPropertyChanged("DownloadMode");
                }
            }
        }

        public String? SaveFileName
        {
            get
            {
                return this._saveFileName;
            }
            set
            {
                if (value != this._saveFileName)
                {
                    this._saveFileName = value;
                    this.OnPropertyChanged("SaveFileName");
                }
            }
        }

        public int DataToDownload
        {
            get
            {
                return this._dataToDownload;
            }
            set
            {
                if (value != this._dataToDownload)
                {
                    this._dataToDownload = value;
                    this.OnPropertyChanged("DataToDownload");
                }
            }
        }

        public long DataCount
        {
            get
            {
                return this._dataCount;
            }

            set
            {
                if (value != this._dataCount)
                {
                    this._dataCount = value;
                    this.OnPropertyChanged("DataCount");
                }
            }
        }

        public int PageSize
        {
            get
            {
                return this._pageSize;
            }
            set
            {
                if (value != this._pageSize)
                {
                    this._pageSize = value;
                    this.OnPropertyChanged("PageSize");
                }
            }
        }

        public int PagesNumber
        {
            get
            {
                return this._pagesNumber;
            }
            set
            {
                if (value != this._pagesNumber)
                {
                    this._pagesNumber = value;
                    this.OnPropertyChanged("PagesNumber");
                }
            }
        }

        /// <summary>
        /// This counts received blocks, and raw decoding iterates exactly this many pages.
        /// </summary>
        public int PagesDowloaded
        {
            get
            {
                return this._pagesDowloaded;
            }
            set
            {
                if (value != this._pagesDowloaded)
                {
                    this._pagesDowloaded = value;
                    this.OnPropertyChanged("PagesDowloaded");
                }
            }
        }

        /// <summary>
        /// The "Manual Stop" text is appended to the message shown when the stop command completes.
        /// </summary>
        public ICommand StopDownloadCmd
        {
            get
            {
                if (_stopDownloadCmd == null)
                {
                    _stopDownloadCmd = new RelayCommand(param => this.StopDownload("Manual Stop"));
                }
                return _stopDownloadCmd;
            }
        }

        /// <summary>
        /// Waits for the connection's one-shot mode, with the command delay, before asking for page
        /// info. Because it is async void, callers cannot await it or observe its exceptions.
        /// </summary>
        private async void InitLogPages()
        {
            await Connection.OneshotMode(ConnectionManager.OneshotDelayTime.Command);
            this.GetLogPages();
        }

        public ICommand FirstPageNumberConfirmCmd
        {
            get
            {
                if (this._firstPageNumberConfirmCmd == null)
                {
                    this._firstPageNumberConfirmCmd = new RelayCommand(param => this.FirstPageNumberConfirm());
                }
                return this._firstPageNumberConfirmCmd;
            }
        }

        /// <summary>
        /// Sets rows to eight per page, excluding the last page: First 10 and Last 14 give (14 −
        /// 10) × 8 = 32. If Last is below First, the negative product wraps in the UInt16 cast:
        /// First 5 and Last 3 give −16, which becomes 65520.
        /// </summary>
        private void FirstPageNumberConfirm()
        {
            this.StartBtnEnabled = true;
            this.FirstPageNumberConfirmEnabled = false;
            this.NumRows = (UInt16)((this.LastPageNumber - this.FirstPageNumber) * 8);
        }

        public ICommand LastPageNumberConfirmCmd
        {
            get
            {
                if (this._lastPageNumberConfirmCmd == null)
                {
                    this._lastPageNumberConfirmCmd = new RelayCommand(param => this.LastPageNumberConfirm());
                }
                return this._lastPageNumberConfirmCmd;
            }
        }

        /// <summary>
        /// Uses the same computation as FirstPageNumberConfirm, so confirming either page leaves
        /// NumRows matching both page numbers.
        /// </summary>
        private void LastPageNumberConfirm()
        {
            this.StartBtnEnabled = true;
            this.LastPageNumberConfirmEnabled = false;
            this.NumRows = (UInt16)((this.LastPageNumber - this.FirstPageNumber) * 8);
        }

        public ICommand GetLogPagesCmd
        {
            get
            {
                if (this._getLogPagesCmd == null)
                {
                    this._getLogPagesCmd = new RelayCommand(param => this.GetLogPages());
                }
                return this._getLogPagesCmd;
            }
        }

        /// <summary>
        /// Each call creates a new command and subscribes a new handler; the reply arrives in
        /// GetLogPagesInfo_Completed.
        /// </summary>
        private void GetLogPages()
        {
            var cmd = new GetLogPagesInfo(Connection.portHandler);
            cmd.Completed += GetLogPagesInfo_Completed;
            cmd.send();
        }

        /// <summary>
        /// On success the two page setters disable Start and enable both confirm buttons, and the
        /// two confirm calls then undo that. The final NumRows is therefore (Last − First) × 8,
        /// which overwrites the inclusive count computed just before. For pages 10 to 14 that count
        /// is 40, the confirms set 32, and the message shows 32.
        /// </summary>
        private void GetLogPagesInfo_Completed(object sender, CommandCompletedEventArgs e)
        {
            var cmd = sender as GetLogPagesInfo;
            if (sender == null)
            {
                return;
            }
            if (e.Error == null && e.Result.Outcome == CommandResultOutcomes.CommandSuccess)
            {
                this.FirstPageNumber = cmd.LogPages_Info.PagesValues.FirstPage;
                this.LastPageNumber = cmd.LogPages_Info.PagesValues.LastPage;
                this.NumRows = (UInt16)((this.LastPageNumber - this.FirstPageNumber + 1) * 8);
                this.FirstPageNumberConfirm();
                this.LastPageNumberConfirm();
                this.DownloadStatusMsg = "Rows to download: " + this.NumRows.ToString();
                // Commands become enabled only after page info succeeds; a failure leaves them at
                // their initial false.
                this.CommandsEnable = true;
            }
            else
            {
                // On an error or a failed outcome a system message is shown, and the page fields
                // keep their current values.
                this.UserInterface.ShowSystemMSG("Errore Lettura Info Pagine");
            }
        }
        /// <summary>
        /// The device's reply is handled in GetLogFastStart_Completed, which performs the whole
        /// transfer; DataFormat carries the DownloadMode byte.
        /// </summary>
        private void StartDownload()
        {
            this.OpenLogsFolderVisibility = Visibility.Collapsed;
            // ---------------  Start download pagine --------------------------
            var cmd = new GetLogFastStart(Connection.portHandler)
            {
                PageStart = this.FirstPageNumber,
                PageStop = this.LastPageNumber,
                DataFormat = this.DownloadMode,
            };
            cmd.Completed += GetLogFastStart_Completed;
            cmd.send();


        }

        Collection<byte>? AllData { get; set; }

        private async void GetLogFastStart_Completed(object sender, CommandCompletedEventArgs e)
        {
            var cmd = sender as GetLogFastStart;
            if (sender == null)
            {
                return;
            }
            if (e.Error == null && e.Result.Outcome == CommandResultOutcomes.CommandSuccess)
            {
                this.DownloadStatusMsg = "Waiting for start Downloading...";
                this.StopBtnEnabled = true;
                this.StartBtnEnabled = false;

                // The port is closed, left closed for 2 s and reopened before receiving. The loop
                // below then reads straight from portHandler rather than through commands.
                if (Connection.portHandler.IsOpen == true)
                {
                    Connection.portHandler.close();
                }
                await Task.Delay(2000);
                Connection.portHandler.open();

                this.DownloadStatusMsg = "Downloading...";

                List<DataLogLine>? DownloadedLines = new List<DataLogLine>();

                await Task.Delay(500);
                // This local list shadows the AllData property, and every received byte
                // accumulates here.
                List<byte>? AllData = new List<byte>();
                // The stop page is excluded from the count: pages 10 to 14 with 256-byte blocks
                // expect 1024 bytes in 4 pages.
                DataToDownload = PageSize * (cmd.PageStop - cmd.PageStart);
                PagesNumber = cmd.PageStop - cmd.PageStart;
                PagesDowloaded = 0;
                DataCount = 0;

                // With 1024 bytes expected, blocks are read at counts 0, 256, 512 and 768, and the
                // loop stops at 1024. When start equals stop, 0 < −1 is false and nothing is read.
                while (DataCount < (DataToDownload - 1))
                {
                    int err = 0;
                    try
                    {
                        // Whatever receiveData yields is appended, and DataCount then grows by
                        // PageSize however many bytes actually came.
                        foreach (byte b in Connection.portHandler.receiveData(PageSize))
                        {
                            AllData.Add(b);
                        }
                        DataCount += PageSize;
                        PagesDowloaded++;
                        this.DownloadStatusMsg = "Downloading...[" + this.DataCount + "/" + DataToDownload + " bytes]";
                        await Task.Delay(1);
                    }
                    catch
                    {
                        // Any exception from a read ends the loop after 10 ms. Bytes already
                        // gathered are still decoded or saved below.
                        err = 1;
                    }
                    if (err == 1)
                    {
                        await Task.Delay(10);
                        break;
                    }
                }

                if (DownloadMode == 1)
                {
                    DownloadStatusMsg = "Decoding...";
                    // The expected row count is eight per received block.
                    DataToDownload = PagesDowloaded * 8;
                    DataCount = 0;
                    for (int i = 0; i < PagesDowloaded; i++)
                    {
                        // Pages are cut at 256 bytes, whatever PageSize was used while receiving.
                        PageSize = 256; 
                        // A trailing partial page shorter than 256 bytes is skipped.
                        if (AllData.Count >= PageSize)
                        {
                            var page = new List<byte>(AllData.GetRange(0, PageSize));
                            AllData.RemoveRange(0, PageSize);
                            byte[]? bytepage = new byte[PageSize];
                            for (int k = 0; k < PageSize; k++)
                            {
                                bytepage[k] = page[k];
                            }
                            // The page number is passed as PageStart + i, so each decoded
                            // RowNumber is (PageStart + i) × 8 plus the record index.
                            var DecodedLines = ExtractPageDataRaw(bytepage, (ushort)(cmd.PageStart + i));
                            DownloadedLines.AddRange(DecodedLines);
                            // This adds 8 per page even when ExtractPageDataRaw dropped invalid
                            // rows or returned none.
                            DataCount += 8;
                            DownloadStatusMsg = "Decoding...[" + this.DataCount + "/" + DataToDownload + " rows]";
                        }
                        await Task.Delay(1);
                    }
                    // The device measure records are replaced wholesale, in download order.
                    DeviceMeasures.DataRecords.Clear();
                    foreach (DataLogLine? l in DownloadedLines)
                    {
                        DeviceMeasures.DataRecords.Add(l);
                    }

                    // The first count can be smaller than the second when rows with invalid
                    // timestamps, or whole pages without the 0xBCDE value, were dropped.
                    DownloadStatusMsg = "Completed [" + DownloadedLines.Count + "/" + DataToDownload + "]";
                    // Both flags are set only after DataRecords holds the new lines.
                    DataManager.NewLinesReady = true;
                    Connection.DatalogsRecveived = true;
                }
                else
                {
                    // Every DownloadMode other than 1 takes this ASCII path.
                    DataCount = 0;
                    String[]? CompleteData;
                    String? AllAsciiData;
                    int err = 0;
                    try
                    {
                        char[]? chars = new char[AllData.Count];
                        for (int i = 0; i < AllData.Count; i++)
                        {
                            // Each byte becomes the char with the same code, so bytes above 127
                            // turn into the matching Latin-1 characters instead of being decoded
                            // as UTF-8.
                            chars[i] = (char)AllData[i];
                        }
                        AllAsciiData = new string(chars);


                        // Lines are split on LF, and the empty piece after a final LF is dropped.
                        // The Remove below drops each line's last character, which for
                        // CRLF-terminated text is the CR.
                        CompleteData = AllAsciiData.Split("\n", StringSplitOptions.RemoveEmptyEntries);
                        DataToDownload = CompleteData.Length;
                        // With SaveFileName AsciiLogs this gives AsciiLogs_ddMMyyyy_HHmm.csv in
                        // the logs folder. Two downloads in the same minute get the same name, and
                        // StreamWriter(path) overwrites the earlier file.
                        String? LogName = CommResources.LogsFolder + "\\" + this.SaveFileName + "_" + DateTime.Now.ToString("ddMMyyyy_HHmm") + ".csv";
                        String? Logfile = Path.GetFileName(LogName);
                        using (StreamWriter writer = new(LogName))
                        {
                            // The header's log count is the number of split lines, written before
                            // any line.
                            WriteDataLogHeader(writer, UserInterface.ConverterId.Value, UserInterface.SensorId.Value, CompleteData.Length);
                            foreach (string l in CompleteData)
                            {
                                // Commas become the configured separator, then the last character
                                // is cut using the original length. One char replaces one char, so
                                // the lengths match. With a semicolon separator, "a,b,c\r" becomes
                                // "a;b;c".
                                String? line = l.Replace(',', CommonResources.Instance.LogsSeparator).Remove(l.Length - 1);
                                writer.WriteLine(line);
                                DataCount++;
                                this.DownloadStatusMsg = "Saving...[" + this.DataCount + "/" + DataToDownload + "]";
                                // Each line waits 10 ms, so 1000 lines take at least 10 s to save.
                                await Task.Delay(10);
                            }
                            writer.Close();
                        }
                        this.DownloadStatusMsg = "Saved To: " + Logfile;
                        this.OpenLogsFolderVisibility = Visibility.Visible;
                    }
                    catch
                    {
                        // A failure in conversion, file creation or writing shows "Error". The
                        // using block still disposes the writer, so lines written so far remain in
                        // the file.
                        err = 1;
                        this.DownloadStatusMsg = "Error";
                    }
                    if (err == 1)
                    {
                        DataCount += PageSize;
                        await Task.Delay(100);
                    }
                }

                // After decoding or saving, both paths re-enable Start and disable Stop.
                this.StopBtnEnabled = false;
                this.StartBtnEnabled = true;
            }
            else
            {
                // This branch handles a start command that failed; the port is not touched and
                // nothing is received.
                this.DownloadStatusMsg = "Error";
                this.StopBtnEnabled = false;
                this.StartBtnEnabled = true;
            }
        }


        /// <summary>
        /// The page starts with a 2-byte value at offset 0, followed by 8 records of 30 bytes from
        /// offset 2. Record i starts at 2 + 30i, and the last record ends at byte 241. If the first
        /// UInt16, read by BitConverter in machine byte order, is not 0xBCDE, the result is an
        /// empty list, not null.
        /// </summary>
        public List<DataLogLine>? ExtractPageDataRaw(byte[]? _pageData, UInt16 _page)
        {
            List<DataLogLine>? Lines = new List<DataLogLine>();
            if (BitConverter.ToUInt16(_pageData, 0) != 0xBCDE)
            {
                return Lines;
            }
            bool valid = true;
            bool EvenMinute = false;

            int timeOffset = 2;
            for (int i = 0; i < 8; i++)
            {
                DataLogLine line = new DataLogLine();
                valid = true;
                EvenMinute = false;
                line.RowNumber = _page * 8u + (uint)i;
                // The packed time word holds the hour in bits 0–4, minute in 5–10, day in 11–15,
                // month in 16–19, years after 2000 in 20–26 and log type in 27–31.
                uint time = BitConverter.ToUInt32(_pageData, timeOffset + 30 * i) ;
                uint timePart = time ;

                uint hour = timePart & 0b11111;
                timePart = time;
                // Dividing the masked field by 31 instead of 32 gives m + m/31. That is m for m
                // below 31 and m + 1 from 31 to 61, and the decrement below undoes the extra 1.
                // For example, a stored 45 gives 1440 / 31 = 46, which is at least 32, so the
                // result is 45. A stored 31 gives 32, which becomes 31.
                uint min = (timePart & 0b11111100000) / 31;
                if (min >= 32)
                {
                    min--;
                }
                timePart = time;
                // The same method uses 2047 = 2^11 − 1: a day d gives d × 2048 / 2047, which
                // truncates to d for d up to 31. The month divisor 65535 and year divisor 1048575
                // likewise return the field value for their widths.
                uint day = (timePart & 0b1111100000000000) / 2047;
                timePart = time;
                uint month = (timePart & 0b11110000000000000000) / 65535;
                timePart = time;
                uint year = ((timePart & 0b111111100000000000000000000) / 1048575)+2000;
                // A minute of 60 is accepted. The time is built at hh:00, one hour is added, then
                // one minute is subtracted, so hour 10 with minute 60 becomes 10:59.
                if (min == 60)
                {
                    EvenMinute = true;
                }
                try
                {
                    line.Timestamp = new DateTime((int)year, (int)month, (int)day, (int)hour, EvenMinute ? 0 : (int)min, 0).AddMinutes(EvenMinute ? 60 : 0);
                    if (EvenMinute)
                    {
                        line.Timestamp = line.Timestamp - new TimeSpan(0,0,1, 0);
                    }
                }
                catch
                {
                    // Any value DateTime rejects marks the row invalid, such as month 0, day 0, an
                    // hour of 24 or more, minute 61 or more, or a day past the month's end. Such a
                    // row is left out of the result even though its other fields are still read.
                    line.Timestamp = new DateTime();
                    valid = false;
                }
                timePart = time;
                // Dividing the top five bits by 134217727 (2^27 − 1) gives the log-type field.
                line.LogType = (DataLogLine.DataLogType)((timePart & 0b11111000000000000000000000000000)/134217727);
                line.Flow = BitConverter.ToSingle(_pageData, timeOffset + (30 * i + 4));

                line.TotalPositive = BitConverter.ToSingle(_pageData, timeOffset + (30 * i + 8));

                line.TotalNegative = BitConverter.ToSingle(_pageData, timeOffset + (30 * i + 12));

                // The byte holds tenths of a volt, so 36 becomes 3.6 V.
                line.BatteryVoltage = Convert.ToSingle(_pageData[timeOffset + (30 * i + 16)]) / (float)10;

                line.PCBtemperature = (int)_pageData[timeOffset + (30 * i + 17)];

                // This is the signed 16-bit value as read; the offset and scaling in
                // ExtractPageDataAscii are not applied here.
                line.Pressure = (float)BitConverter.ToInt16(_pageData, timeOffset + (30 * i + 18));

                line.AuxFloat1 = BitConverter.ToSingle(_pageData, timeOffset + (30 * i + 20));

                line.AuxFloat2 = BitConverter.ToSingle(_pageData, timeOffset + (30 * i + 24));

                line.BatteryEnergy = (int)_pageData[timeOffset + (30 * i + 28)];

                line.Errors = (DataLogLine.DataLogError)_pageData[timeOffset + (30 * i + 29)];
                if (valid)
                {
                    Lines.Add(line);
                }
            }
            return Lines;
        }
        private void WriteDataLogHeader(StreamWriter writer, String ConverterID, String SensorID, long size)
        {
            writer.WriteLine(CommonResources.Instance.LogsSeparator);
            writer.WriteLine("Converter ID: {0}", ConverterID);
            writer.WriteLine("Sensor ID: {0} ", SensorID);
            writer.WriteLine("File created on {0} by {1} v.{2}.", DateTime.Now.ToString("dd/MM/yyyy HH:mm.ss"), System.Reflection.Assembly.GetExecutingAssembly().GetName().Name,
                System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString().Substring(0, 5));
            writer.WriteLine("Logs number:" + CommonResources.Instance.LogsSeparator + size);

            DataLogLine line = new DataLogLine();
            writer.WriteLine(String.Join(Convert.ToString(CommonResources.Instance.LogsSeparator), fieldNames.ToArray()));
        }

        // Column indexes of a data log row, in the order of fieldNames.
        public enum WinLogColumns { Timestamp, LogType, Flow, TotalPositive, TotalNegative, BatteryVoltage, PCBtemperature, Pressure, AuxFloat1, AuxFloat2, BatteryEnergy, Errors }

        /// <summary>
        /// The list is built on first read and cached in the static field; its order matches
        /// WinLogColumns entry for entry.
        /// </summary>
        public List<string> fieldNames
        {
            get
            {
                if (_fieldNames == null)
                {
                    _fieldNames = new List<string>();
                    _fieldNames.Add("Timestamp");
                    _fieldNames.Add("Log type");
                    _fieldNames.Add("Flow");
                    _fieldNames.Add("Total positive");
                    _fieldNames.Add("Total negative");
                    _fieldNames.Add("Battery voltage [V]");
                    _fieldNames.Add("Board Temperature");
                    _fieldNames.Add("Pressure");
                    _fieldNames.Add("Aux meas 1");
                    _fieldNames.Add("Aux meas 2");
                    _fieldNames.Add("Battery Energy [%]");
                    _fieldNames.Add("Errors");
                }

                return _fieldNames;
            }
        }

        /// <summary>
        /// If the first row has no comma, it is skipped: parsing starts at row 1 and the page
        /// number comes from _currentPage. Otherwise the page number is the five characters at
        /// index 2 of the last row. Eight rows are read, so _rows needs at least parseOffset + 8
        /// entries.
        /// </summary>
        public List<DataLogLine>? ExtractPageDataAscii(string[] _rows, int _currentPage)
        {
            uint parseOffset = 0;
            uint pageNumber = 0;
            List<DataLogLine>? Lines = new List<DataLogLine>();

            String[]? thisRow = _rows[0].Split(",");
            if (thisRow.Length == 1)
            {
                parseOffset = 1;
                pageNumber = (uint)_currentPage;
            }
            else
            {
                // This conversion is outside the try, so characters that are not a number in
                // UInt16 range throw to the caller.
                pageNumber = Convert.ToUInt16(_rows[_rows.Length - 1].Substring(2, 5));
            }
            for (uint i = parseOffset; i < parseOffset + 8; i++)
            {
                thisRow = _rows[i].Split(",");
                DataLogLine line = new DataLogLine();
                try
                {
                    // i includes parseOffset, so with an offset of 1 and page 3 the rows are
                    // numbered 25 to 32; without the offset they are 24 to 31.
                    line.RowNumber = ((pageNumber * 8) + i);
                    line.Timestamp = DecodeDateTime(thisRow[(int)WinLogColumns.Timestamp]);
                    line.LogType = (DataLogLine.DataLogType)Convert.ToInt16(thisRow[(int)WinLogColumns.LogType]);
                    line.Flow = Convert.ToSingle(thisRow[(int)WinLogColumns.Flow]);
                    line.TotalPositive = Convert.ToSingle(thisRow[(int)WinLogColumns.TotalPositive]);
                    line.TotalNegative = Convert.ToSingle(thisRow[(int)WinLogColumns.TotalNegative]);
                    line.BatteryVoltage = Convert.ToSingle(thisRow[(int)WinLogColumns.BatteryVoltage]);
                    line.PCBtemperature = (int)Convert.ToInt16(thisRow[(int)WinLogColumns.PCBtemperature]);
                    line.Pressure = Convert.ToSingle(thisRow[(int)WinLogColumns.Pressure]);
                    // The stored value is shifted by 30000 and divided by 1000, so 1500 becomes
                    // 31.5.
                    line.Pressure = (line.Pressure + 30000) / 1000F;
                    line.AuxFloat1 = Convert.ToSingle(thisRow[(int)WinLogColumns.AuxFloat1]);
                    line.AuxFloat2 = Convert.ToSingle(thisRow[(int)WinLogColumns.AuxFloat2]);
                    line.BatteryEnergy = (int)Convert.ToInt16(thisRow[(int)WinLogColumns.BatteryEnergy]);
                    line.Errors = (DataLogLine.DataLogError)Convert.ToInt16(thisRow[(int)WinLogColumns.Errors]);
                }
                catch
                {

                }
                // The line is added even when parsing stopped at a bad field. Fields before that
                // field are set and the rest keep their defaults. Convert parses numbers with the
                // current culture.
                Lines.Add(line);
            }
            return Lines;
        }

        /// <summary>
        /// Expects two-digit fields at fixed positions, with any single character between them:
        /// hour at 0–1, minute at 3–4, day at 6–7, month at 9–10, and year at 12–13, added to 2000.
        /// Short or non-numeric input throws from Substring or Convert before the try. Only an
        /// impossible date, such as month 13, returns default(DateTime).
        /// </summary>
        public static DateTime DecodeDateTime(string _datetime)
        {
            int hour = Convert.ToInt16(_datetime.Substring(0, 2));
            int min = Convert.ToInt16(_datetime.Substring(3, 2));
            int day = Convert.ToInt16(_datetime.Substring(6, 2));
            int month = Convert.ToInt16(_datetime.Substring(9, 2));
            int year = 2000 + Convert.ToInt16(_datetime.Substring(12, 2));
            DateTime dt;
            try
            {
                dt = new DateTime(year, month, day, hour, min, 0);
            }
            catch
            {
                dt = new DateTime();
            }
            return dt;
        }

        /// <summary>
        /// StopDownload stores its text here, and GetLogFastStop_Completed shows it when the stop
        /// command completes.
        /// </summary>
        private String? StopMessage { get; set; }
        /// <summary>
        /// Sends the device's stop command. The receive loop in GetLogFastStart_Completed reads no
        /// state set here; it ends only on its byte count or a read exception.
        /// </summary>
        private void StopDownload(string _stopMsg)
        {
            this.StopMessage = _stopMsg;
            GetLogFastStop cmd = new GetLogFastStop(this.Connection.portHandler);
            cmd.Completed += GetLogFastStop_Completed;
            cmd.send();
        }

        /// <summary>
        /// A successful stop shows "Error Fast Download: " followed by StopMessage, for example
        /// "Manual Stop". A failed stop shows a separate message.
        /// </summary>
        private void GetLogFastStop_Completed(object sender, CommandCompletedEventArgs e)
        {
            if (sender == null)
            {
                return;
            }
            if (e.Error == null && e.Result.Outcome == CommandResultOutcomes.CommandSuccess)
            {
                this.UserInterface.ShowSystemMSG("Error Fast Download: " + this.StopMessage);
            }
            else
            {
                this.UserInterface.ShowSystemMSG("Error Stop Fast Download");
            }
        }

        /// <summary>
        /// Each property returns another class's shared instance on every access.
        /// </summary>
        public PelneTia.SkinData ActiveSkin => PelneTia.SkinData.Instance;
        public CommonResources CommResources => CommonResources.Instance;
        public ConnectionManager Connection => ConnectionManager.Instance;
        public UIElements UserInterface => UIElements.Instance;
        public UniversalConnect.Memory.Parameters DeviceParameters => UniversalConnect.Memory.Parameters.Instance;
        public MC608 MC608_Device => MC608.Instance;
        public FileCfgManager Files => FileCfgManager.Instance;
        public CommandDialogParams CmdDialogParams => CommandDialogParams.Instance;
        public Commands MBCommands => Commands.Instance;
        public PelneTia.ReadOnlyParameters DeviceMeasures => PelneTia.ReadOnlyParameters.Instance;

        public DatalogManager DataManager => DatalogManager.Instance;
        public SqLiteDataAccess SqlDataAccess => SqLiteDataAccess.Instance;
    }
}
