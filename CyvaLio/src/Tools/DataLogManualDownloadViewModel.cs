/*
 * View model for reading the device's data log page by page and adding the decoded lines to
 * ReadOnlyParameters.DataRecords. The constructor resets shared flags, limits the requested log
 * count to the device's last row, computes the time estimates and start page, and then asks the
 * device for its page range without waiting for the answer. When the range arrives, the first and
 * last pages are stored and the estimates and start page are computed again. DownLoadCmd sends a
 * fast-start command for the chosen pages, and its completion handler reopens the port, receives
 * 256-byte pages until the expected size or the first receive error, and decodes them as binary
 * (DownloadMode 1) or as comma-separated text lines. It finishes by raising flags that tell the
 * connection and datalog manager that new lines are ready.
 */
using CyvaLio.Utility;
using CyvaLio.ViewModels;
using CyvaLio.Modbus;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using PelneTia;
using UniversalConnect;
using System.Drawing.Imaging;

namespace CyvaLio.Tools
{
    public class DataLogManualDownloadViewModel : ObservableObject
    {

        /// <summary>
        /// Number of log lines the user wants to export, never above the device's last row when set
        /// by the constructor.
        /// </summary>
        UInt32 logsToExportUserLoc;
        /// <summary>
        /// Start page sent to the device; overwritten by the calculated start page after page info
        /// arrives.
        /// </summary>
        ushort firstPageNumber;
        /// <summary>
        /// Device's own first page, kept apart from FirstPageNumber so the calculated start page
        /// can never go below it.
        /// </summary>
        ushort deviceFirstPage;
        ushort lastPageNumber;
        /// <summary>
        /// Rows available on the device, eight per page.
        /// </summary>
        ushort numRows;
        ICommand _downLoadCmd;
        ICommand _saveRowToAdd;
        string exportTimePeriod;
        bool dataChanged;
        string downloadTime;

        /// <summary>
        /// Holds the expected byte count while receiving and the expected row count while decoding.
        /// </summary>
        int dataToDownload;
        /// <summary>
        /// Progress counter in the same unit as DataToDownload at each stage.
        /// </summary>
        long dataCount;
        string downloadStatusMsg;
        int pageSize;
        int pagesNumber;
        int pagesDowloaded;
        byte downloadMode;


        /// <summary>
        /// Clears the shared flags so the window starts with the download row and the confirmation
        /// disabled until page info arrives.
        /// </summary>
        public DataLogManualDownloadViewModel()
        {
            CommResources.ManualDownloadOk= false;
            CommResources.DataChanged = false;

            CommResources.DownloadRowEnabled = false;
            CommResources.ConfirmChangeLogNumberEnabled = false;
            // The user's saved count is limited to the device's last row; with a saved 5000 and a
            // last row of 3000, 3000 is used.
            if(CommResources.LogsToExportUser > DeviceMeasures.LogLastRow.Value)
            {
                LogsToExportUserLoc = (uint)DeviceMeasures.LogLastRow.Value;
            }else
            {
               LogsToExportUserLoc = CommResources.LogsToExportUser;
            }
       
            DownloadStatusMsg = "";
            DataToDownload = 0;
            DataCount = 0;
            // Bytes per page, used both as the receive chunk size and as the decode slice.
            PageSize = 256;
            FirstPageNumber = 0;
            LastPageNumber = 0;
            PagesNumber = 0;
            // 1 selects binary decoding of received pages; any other value uses the text path. The
            // same value is sent to the device as DataFormat.
            DownloadMode = 1;


            // At this point LastPageNumber and deviceFirstPage are still 0, so the start page
            // computes to 0; the values are calculated again when page info arrives.
            SaveRowToAddandCalcTime();
            // Runs without being awaited, so the constructor returns before the page range is
            // known.
            InitLogPages();
            
        }

        public uint LogsToExportUserLoc
        {
            get
            {
                return logsToExportUserLoc;
            }
            set
            {
                if (value != logsToExportUserLoc)
                {
                    logsToExportUserLoc = value;
                    OnPropertyChanged("LogsToExportUserLoc");
                }
            }
        }

        /// <summary>
        /// The connection is switched to one-shot command mode before the page info request is
        /// sent; the windows restart normal polling when they close.
        /// </summary>
        private async void InitLogPages()
        {

            await Connection.OneshotMode(ConnectionManager.OneshotDelayTime.Command);
            GetLogPages();
        }

        private void GetLogPages()
        {
            UniversalConnect.StdCommands.GetLogPagesInfo cmd = new UniversalConnect.StdCommands.GetLogPagesInfo(Connection.portHandler);
            cmd.Completed += GetLogPagesInfo_Completed;
            cmd.send();
        }

        /// <summary>
        /// On success, stores the device's page range, derives the row count and recomputes the
        /// estimates; on any error or failed outcome, shows a message and keeps the download row
        /// disabled.
        /// </summary>
        private void GetLogPagesInfo_Completed(object sender, CommandCompletedEventArgs e)
        {
            UniversalConnect.StdCommands.GetLogPagesInfo cmd = sender as UniversalConnect.StdCommands.GetLogPagesInfo;
            if (sender == null)
                return;

            if (e.Error == null && e.Result.Outcome == CommandResultOutcomes.CommandSuccess)
            {
                FirstPageNumber = cmd.LogPages_Info.PagesValues.FirstPage;
                deviceFirstPage = FirstPageNumber;
                LastPageNumber = cmd.LogPages_Info.PagesValues.LastPage;

                // Eight rows per page: pages 100 to 120 are 21 pages and 168 rows. The cast to
                // UInt16 keeps only the low 16 bits of larger results.
                NumRows = (UInt16)((LastPageNumber - FirstPageNumber + 1) * 8);

                // Recomputes with the real last page so the start page is counted back from it.
                SaveRowToAddandCalcTime();

                CommResources.DownloadRowEnabled = true;
            }else
            {
                UIElements.Instance.ShowSystemMSG("Errore Lettura Info Pagine");
                CommResources.DownloadRowEnabled = false;

            }
        }


        public UInt16 FirstPageNumber
        {
            get
            {
                return firstPageNumber;
            }
            set
            {
                if (value != firstPageNumber)
                {
                    firstPageNumber = value;
                    OnPropertyChanged("FirstPageNumber");
                }
            }
        }
        public UInt16 LastPageNumber
        {
            get
            {
                return lastPageNumber;
            }
            set
            {
                if (value != lastPageNumber)
                {
                    lastPageNumber = value;
                    OnPropertyChanged("LastPageNumber");
                }
            }
        }
        public UInt16 NumRows
        {
            get
            {
                return numRows;
            }
            set
            {
                if (value != numRows)
                {
                    numRows = value;
                    OnPropertyChanged("NumRows");
                }
            }
        }

        public ICommand DownLoadCmd
        {
            get
            {
                if (_downLoadCmd == null)
                    _downLoadCmd = new RelayCommand(param => this.Start_Download());
                return _downLoadCmd;
            }
        }

        /// <summary>
        /// LastPageNumber stays 0 unless page info arrived with a nonzero last page; in that case
        /// the export is handed to UserControlDataLogViewModel instead of the page download.
        /// </summary>
        private void Start_Download()
        {
            if(LastPageNumber > 0)
            {
                StartDownload();
            }else
            {
                UserControlDataLogViewModel.Instance.DownloadFromToRecordAndSaveToFile();
            }
        }


        //------------------------ save and confirm logs number to read

        public ICommand SaveRowToAdd
        {
            get
            {
                if (_saveRowToAdd == null)
                    _saveRowToAdd = new RelayCommand(param => this.SaveRowToAddandCalcTime());
                return _saveRowToAdd;
            }
        }
        /// <summary>
        /// Estimates the time span covered by the chosen number of lines and the download time,
        /// saves the count in the shared configuration and computes the start page. Nothing happens
        /// unless the main interface is on.
        /// </summary>
        private void SaveRowToAddandCalcTime()
        {

            if(UserInterface.MainUserInterfaceOn == true)
            {
                Int32 LogTime;
                // Interval per line comes from the device setting while it is running and from
                // PlogTime otherwise; the product is used as minutes. 1000 lines at 15 gives 15000
                // minutes, shown as 10 days, 10 hours, 0 minutes.
                if (DeviceParameters.RunningKey == UniversalConnect.Memory.Parameters.RunningKeys.Running)
                {
                    LogTime = (Int32)LogsToExportUserLoc * (Int32)MC608_Device.LogLineInterval.Value;
                }
                else
                {
                    LogTime = (Int32)LogsToExportUserLoc * UserInterface.PlogTime.Value;
                }
                TimeSpan span = new TimeSpan(0, 0, LogTime, 0, 0);
                ExportTimePeriod = span.Days.ToString() + " days, " + span.Hours.ToString() + " hours, " + span.Minutes.ToString() + " minutes";

                // The limited count is written back and the configuration files are saved, so the
                // value the user confirmed is kept for the next opening.
                CommResources.LogsToExportUser = LogsToExportUserLoc;
                CommResources.SaveCfgFilesCmd();


                //Enable read button
                CommResources.DownloadRowEnabled = true;
                CommResources.ConfirmChangeLogNumberEnabled = false;

                //calc download time and logs interval
                Int32 _pagestodownload;
                // Pages needed is a ceiling division by the lines per page: 8 over Bluetooth, 16
                // otherwise. For 100 lines that is 13 pages over Bluetooth and 7 otherwise.
                if (CommResources.ConnectionType == CommonResources.ConnType.Bluetooth)
                {
                    _pagestodownload = (Int32)LogsToExportUserLoc / 8;
                    if ((LogsToExportUserLoc % 8) != 0)
                    {
                        _pagestodownload = _pagestodownload + 1;
                    }
                }
                else
                {
                    _pagestodownload = (Int32)LogsToExportUserLoc / 16;
                    if ((LogsToExportUserLoc % 16) != 0)
                    {
                        _pagestodownload = _pagestodownload + 1;
                    }

                }

                // One second is allowed per page, so 13 pages are shown as 0 hours, 0 minutes, 13
                // seconds.
                TimeSpan pagespan = new TimeSpan(0, 0, _pagestodownload);
                DownloadTime = pagespan.Hours.ToString() + " hours, " + pagespan.Minutes.ToString() + " minutes, " + pagespan.Seconds.ToString() + " seconds";

                // The start page is counted back from the last page, but not below the device's
                // first page. With LastPageNumber 120 and 13 pages it is 107.
                FirstPageNumber = (UInt16)Math.Max((Int32)deviceFirstPage, LastPageNumber - _pagestodownload);
            }

        }


        /// <summary>
        /// Only asks the device to start sending pages FirstPageNumber to LastPageNumber in the
        /// format given by DownloadMode; receiving and decoding happen in
        /// GetLogFastStart_Completed.
        /// </summary>
        private void StartDownload()
        {
            UniversalConnect.StdCommands.GetLogFastStart cmd = new UniversalConnect.StdCommands.GetLogFastStart(Connection.portHandler) { PageStart = FirstPageNumber, PageStop = LastPageNumber, DataFormat = (Byte)DownloadMode };

            cmd.Completed += GetLogFastStart_Completed;
            cmd.send();
        }


        Collection<byte> AllData
        {
            get;
            set;
        }

        /// <summary>
        /// Runs after the fast-start command completes: reopens the port, receives the pages,
        /// decodes them and adds the lines to the shared records. Any error or failed outcome only
        /// sets the status to Error.
        /// </summary>
        private async void GetLogFastStart_Completed(object sender, CommandCompletedEventArgs e)
        {
            UniversalConnect.StdCommands.GetLogFastStart cmd = sender as UniversalConnect.StdCommands.GetLogFastStart;
            if (sender == null)
                return;

            if (e.Error == null && e.Result.Outcome == CommandResultOutcomes.CommandSuccess)
            {

                DownloadStatusMsg = "Waiting for start Downloading...";



                // The port is closed, left closed for two seconds and reopened before any page is
                // read; receiveData depends on the port being open again.
                if (Connection.portHandler.IsOpen == true) { Connection.portHandler.close(); }
                await Task.Delay(2000);
                Connection.portHandler.open();



                DownloadStatusMsg = "Downloading...";

                List<UniversalConnect.StdCommands.DataLogLine> DownloadedLines = new List<UniversalConnect.StdCommands.DataLogLine>();

                await Task.Delay(500);

                List<byte> AllData = new List<byte>();

                // Expected size is one 256-byte page per requested page: pages 107 to 120 are 14
                // pages and 3584 bytes.
                DataToDownload = PageSize * (cmd.PageStop - cmd.PageStart + 1);
                PagesNumber = cmd.PageStop - cmd.PageStart + 1;
                PagesDowloaded = 0;
                DataCount = 0;
                // DataCount grows by a full page each pass, so the loop ends after PagesNumber
                // successful reads: after 14 reads 3584 is no longer below 3583.
                while (DataCount < (DataToDownload - 1))
                {
                    int err = 0;
                    try
                    {

                        // Each pass asks for exactly one page of bytes; the counters advance by a
                        // full page whatever number of bytes is added.
                        foreach (byte b in Connection.portHandler.receiveData(PageSize)) //downlaod block of x bytes
                        {
                            AllData.Add(b);
                        }

                        DataCount = DataCount + PageSize;

                        PagesDowloaded = PagesDowloaded + 1;
                        DownloadStatusMsg = "Downloading...[" + DataCount + "/" + DataToDownload + " bytes]";



                        // The short delay lets the status text binding update between pages.
                        await Task.Delay(1);
                    }
                    catch (Exception)
                    {
                        err = 1;
                    }

                    // Any exception from receiveData ends reception, and decoding goes on with the
                    // pages already received.
                    if (err == 1)
                    {
                        //error time out, soo break & decode with last received byte
                        await Task.Delay(10);
                        break;
                    }
                }

                DownloadStatusMsg = "Decoding...";
                // From here DataToDownload and DataCount count rows, eight per received page.
                DataToDownload = PagesDowloaded * 8;
                DataCount = 0;

                // Binary path: each page takes the first 256 bytes still in the buffer and removes
                // them, so pages are decoded in arrival order. A trailing part shorter than a page
                // is not decoded.
                if (DownloadMode == 1)//Raw
                {
                    for (int page = 0; page < PagesDowloaded; page++)
                    {
                        PageSize = 256;
                        if (AllData.Count >= PageSize)
                        {
                            List<byte> pageData = new List<byte>(AllData.GetRange(0, PageSize));
                            AllData.RemoveRange(0, PageSize);
                            byte[] array = new byte[PageSize];
                            for (int i = 0; i < PageSize; i++)
                            {
                                array[i] = pageData[i];
                            }
                            // The page number passed for row numbering is the requested start page
                            // plus the index of the page in the buffer.
                            foreach (UniversalConnect.StdCommands.DataLogLine _line in ExtractPageDataRaw(array, (UInt16)(cmd.PageStart + page)))
                            {
                                DownloadedLines.Add(_line);
                            }

                            DataCount = DataCount + 8;
                            DownloadStatusMsg = "Decoding...[" + DataCount + "/" + DataToDownload + " rows]";
                        }

                        await Task.Delay(1);
                    }
                }
                else //ASCII
                {

                    // Text path: each page's bytes are taken by position, turned into characters
                    // one byte each and split into lines on newline characters.
                    for (int page = 0; page < PagesDowloaded; page++)
                    {
                        try
                        {

                            char[] array = new char[PageSize];
                            for (int i = 0; i < PageSize; i++)
                            {
                                array[i] = (char)AllData[page * PageSize + i];
                            }
                            string res = new string(array);

                            string[] splitres = res.Split("\n");

                            // Page 0 is always passed, so row numbers come either from the last
                            // line of the page or, when there is a header line, from page 0.
                            foreach (UniversalConnect.StdCommands.DataLogLine _line in ExtractPageDataAscii(splitres, 0))
                            {
                                DownloadedLines.Add(_line);
                            }
                            DataCount = DataCount + PageSize;

                            await Task.Delay(10);
                        }
                        catch (Exception)
                        {
                            // A page that cannot be read or parsed is skipped, but the counter
                            // still moves on by one page.
                            DataCount = DataCount + PageSize;
                            await Task.Delay(100);
                        }
                    }
                }

                // Lines are added to the shared records only after all pages are decoded, and then
                // both flags are raised.
                foreach (UniversalConnect.StdCommands.DataLogLine _line in DownloadedLines)
                {
                    DeviceMeasures.DataRecords.Add(_line);
                }

                Connection.DatalogsRecveived = true;
                DataManager.NewLinesReady = true;

                // In binary mode, lines with an invalid timestamp are dropped, so the completed
                // count can be lower than the expected row count.
                DownloadStatusMsg = "Completed [" + DownloadedLines.Count + "/" + DataToDownload + "]";

            }
            else
            {
                DownloadStatusMsg = ("Error");
            }



        }

        //Raw format = 30 bytes/lines
        public List<UniversalConnect.StdCommands.DataLogLine> ExtractPageDataRaw(byte[] _pageData, UInt16 _page)
        {

            List<UniversalConnect.StdCommands.DataLogLine> datalogs = new List<UniversalConnect.StdCommands.DataLogLine>();


            // A page whose first two bytes, read as UInt16 in the machine's byte order, are not
            // 0xBCDE gives an empty list.
            if (BitConverter.ToUInt16(_pageData, 0) != 0xBCDE)  // page id
            {
                return datalogs;
            }


            bool dateTimeOk = true;
            bool BatchFlag = false;

            // Lines start after the two id bytes and are 30 bytes long: line i begins at 2 + 30 *
            // i, and the eight lines fill bytes 2 to 241 of the 256-byte page.
            int headerOffset = 2;
            for (int i = 0; i < 8; i++)
            {
                UniversalConnect.StdCommands.DataLogLine tmplog = new UniversalConnect.StdCommands.DataLogLine();
                // dateTimeOk and BatchFlag are reset for each line.
                dateTimeOk = true;
                BatchFlag = false;
                //Row number
                tmplog.RowNumber = ((UInt32)_page * 8 + (UInt32)i);

                //Decode time stamp
                UInt32 dateCompressed = BitConverter.ToUInt32(_pageData, headerOffset + (30 * i) + 0);

                // Minutes, hours, day, month and year are each masked out of the 32-bit word and
                // divided by a constant; 2000 is added to the year.
                UInt32 min = (dateCompressed & 0x1F);
                UInt32 hours = (dateCompressed & 0x7E0) / 0x1F;
                if (hours >= 0x20) { hours = hours - 1; }
                UInt32 days = (dateCompressed & 0xF800) / 0x7FF;
                UInt32 months = (dateCompressed & 0xF0000) / 0xFFFF;
                UInt32 years = ((dateCompressed & 0x7F00000) / 0xFFFFF) + 2000;

                // An hours value of 0x3C marks the line as a batch record.
                if (hours == 0x3C)
                {
                    BatchFlag = true;
                }

                try
                {
                    // For batch records, 0 goes where hours would go and the hours value is added
                    // as minutes instead, followed by the one-minute correction below. Parts out
                    // of range make the DateTime constructor throw.
                    tmplog.Timestamp = new DateTime((Int32)years, (Int32)months, (Int32)days, (Int32)min, BatchFlag ? 0 : (Int32)hours, 0).AddMinutes(BatchFlag ? (Int32)hours : 0);

                    if (BatchFlag == true)
                    {
                        //Solve issue if in batch mode change record close to 0:00
                        tmplog.Timestamp = tmplog.Timestamp - new TimeSpan(0, 0, 1, 0, 0);
                    }

                }
                catch (Exception)
                {
                    // Such a line gets a default timestamp and is left out of the result at the
                    // end of the loop.
                    tmplog.Timestamp = new DateTime();
                    dateTimeOk = false;
                }

                //Log type
                UInt32 tag = 0xF8000000;
                // The top five bits of the date word give the log type.
                tmplog.LogType = (UniversalConnect.StdCommands.DataLogLine.DataLogType)((dateCompressed & tag) / 0x7FFFFFF);

                // Rest of the 30-byte line: floats at 4, 8, 12, 20 and 24, battery voltage byte at
                // 16 in tenths (36 gives 3.6), temperature byte at 17, signed 16-bit pressure at
                // 18, battery energy byte at 28 and error byte at 29.
                tmplog.Flow = BitConverter.ToSingle(_pageData, headerOffset + (30 * i) + 4);
                tmplog.TotalPositive = BitConverter.ToSingle(_pageData, headerOffset + (30 * i) + 8);
                tmplog.TotalNegative = BitConverter.ToSingle(_pageData, headerOffset + (30 * i) + 12);
                tmplog.BatteryVoltage = (float)_pageData[headerOffset + (30 * i) + 16] / 10;
                tmplog.PCBtemperature = (int)_pageData[headerOffset + (30 * i) + 17];
                tmplog.Pressure = (float)BitConverter.ToInt16(_pageData, headerOffset + (30 * i) + 18);
                tmplog.AuxFloat1 = BitConverter.ToSingle(_pageData, headerOffset + (30 * i) + 20);
                tmplog.AuxFloat2 = BitConverter.ToSingle(_pageData, headerOffset + (30 * i) + 24);
                tmplog.BatteryEnergy = (int)_pageData[headerOffset + (30 * i) + 28];
                tmplog.Errors = (UniversalConnect.StdCommands.DataLogLine.DataLogError)(int)_pageData[headerOffset + (30 * i) + 29];
                if (dateTimeOk == true)
                {
                    datalogs.Add(tmplog);
                }

            }
            return datalogs;
        }

        /// <summary>
        /// Parses eight comma-separated text rows of one page into log lines. Rows that fail to
        /// parse are still added with the fields set before the failure.
        /// </summary>
        public List<UniversalConnect.StdCommands.DataLogLine> ExtractPageDataAscii(string[] _rows, int _currentPage)
        {
            UInt32 startLine = 0;
            UInt32 rowNumberOffset = 0;

            List<UniversalConnect.StdCommands.DataLogLine> datalogs = new List<UniversalConnect.StdCommands.DataLogLine>();

            //get row number
            string[] locRow = _rows[0].Split(",");
            // A first row with no comma is treated as a header: parsing starts at row 1 and the
            // row offset is _currentPage. Otherwise the offset is read from characters 2 to 6 of
            // the last row.
            if (locRow.Length == 1)
            {
                startLine = 1;
                rowNumberOffset = (UInt32)_currentPage;
            }
            else
            {
                rowNumberOffset = Convert.ToUInt16(_rows[_rows.Length - 1].Substring(2, 5));
            }



            // Exactly eight rows are read; a page with fewer rows throws outside the try, and the
            // caller then skips the whole page.
            for (UInt32 idx = startLine; idx < (startLine + 8); idx++)
            {

                //split records
                string[] dataRow = _rows[idx].Split(",");
                //parse records
                UniversalConnect.StdCommands.DataLogLine tmplog = new UniversalConnect.StdCommands.DataLogLine();
                try
                {
                    // Row number is offset times eight plus the row index: with a header and
                    // offset 0, rows are numbered 1 to 8.
                    tmplog.RowNumber = rowNumberOffset * 8 + idx;
                    tmplog.Timestamp = DecodeDateTime(dataRow[0]);
                    tmplog.LogType = (UniversalConnect.StdCommands.DataLogLine.DataLogType)Convert.ToInt16(dataRow[1]);//1
                    tmplog.Flow = Convert.ToSingle(dataRow[2]);//2
                    tmplog.TotalPositive = Convert.ToSingle(dataRow[3]);//3
                    tmplog.TotalNegative = Convert.ToSingle(dataRow[4]);//4
                    tmplog.BatteryVoltage = Convert.ToSingle(dataRow[5]);//5
                    tmplog.PCBtemperature = (int)Convert.ToInt16(dataRow[6]);//6
                    tmplog.Pressure = Convert.ToSingle(dataRow[7]);//7
                    // Pressure is shifted by 30000 and divided by 1000: 1500 becomes 31.5.
                    tmplog.Pressure = (tmplog.Pressure + 30000) / 1000;
                    tmplog.AuxFloat1 = Convert.ToSingle(dataRow[8]);//8
                    tmplog.AuxFloat2 = Convert.ToSingle(dataRow[9]);//9
                    tmplog.BatteryEnergy = (int)Convert.ToInt16(dataRow[10]);//10
                    tmplog.Errors = (UniversalConnect.StdCommands.DataLogLine.DataLogError)Convert.ToInt16(dataRow[11]);//11
                }
                catch (Exception)
                {

                }

                //store
                datalogs.Add(tmplog);

            }

            return datalogs;
        }

        /// <summary>
        /// Reads hour, minute, day, month and a two-digit year from fixed positions 0, 3, 6, 9 and
        /// 12, adding 2000 to the year. A string that is too short or not numeric throws before the
        /// try; an impossible date or time gives a default DateTime.
        /// </summary>
        public static DateTime DecodeDateTime(string _datetime)
        {
            Int32 h, min, d, month, y;
            DateTime dt;

            //12:45 18/12/17
            h = Convert.ToInt16(_datetime.Substring(0, 2));
            min = Convert.ToInt16(_datetime.Substring(3, 2));
            d = Convert.ToInt16(_datetime.Substring(6, 2));
            month = Convert.ToInt16(_datetime.Substring(9, 2));
            y = 2000 + Convert.ToInt16(_datetime.Substring(12, 2));

            try
            {
                dt = new DateTime(y, (Int32)month, (Int32)d, (int)h, (int)min, 0);
            }
            catch (Exception)
            {
                dt = new DateTime();
            }



            return dt;
        }





        public string ExportTimePeriod
        {
            get { return exportTimePeriod; }
            set
            {
                if (value != exportTimePeriod)
                {
                    exportTimePeriod = value;
                    OnPropertyChanged("ExportTimePeriod");
                }
            }
        }

        public bool DataChanged
        {
            get { return dataChanged; }
            set
            {
                if (value != dataChanged)
                {
                    dataChanged = value;
                    OnPropertyChanged("DataChanged");
                }
            }
        }

        public string DownloadTime
        {
            get { return downloadTime; }
            set
            {
                if (value != downloadTime)
                {
                    downloadTime = value;
                    OnPropertyChanged("DownloadTime");
                }
            }
        }


        public int DataToDownload
        {
            get
            {
                return dataToDownload;
            }
            set
            {
                if (value != dataToDownload)
                {
                    dataToDownload = value;
                    OnPropertyChanged("DataToDownload");
                }
            }
        }

        public long DataCount
        {
            get
            {
                return dataCount;
            }
            set
            {
                if (value != dataCount)
                {
                    dataCount = value;
                    OnPropertyChanged("DataCount");
                }
            }
        }
        public string DownloadStatusMsg
        {
            get
            {
                return downloadStatusMsg;
            }
            set
            {
                if (value != downloadStatusMsg)
                {
                    downloadStatusMsg = value;
                    OnPropertyChanged("DownloadStatusMsg");
                }
            }
        }

        /// <summary>
        /// Set back to 256 before each binary page is decoded.
        /// </summary>
        public int PageSize
        {
            get
            {
                return pageSize;
            }
            set
            {
                if (value != pageSize)
                {
                    pageSize = value;
                    OnPropertyChanged("PageSize");
                }
            }
        }

        public int PagesNumber
        {
            get
            {
                return pagesNumber;
            }
            set
            {
                if (value != pagesNumber)
                {
                    pagesNumber = value;
                    OnPropertyChanged("PagesNumber");
                }
            }
        }

        public int PagesDowloaded
        {
            get
            {
                return pagesDowloaded;
            }
            set
            {
                if (value != pagesDowloaded)
                {
                    pagesDowloaded = value;
                    OnPropertyChanged("PagesDowloaded");
                }
            }
        }

        /// <summary>
        /// Only the constructor sets this to 1 in the code shown here.
        /// </summary>
        public byte DownloadMode
        {
            get
            {
                return downloadMode;
            }
            set
            {
                if (value != downloadMode)
                {
                    downloadMode = value;
                    OnPropertyChanged("DownloadMode");
                }
            }
        }



        /// <summary>
        /// These accessors return application-wide single instances; the view model keeps no copies
        /// of them.
        /// </summary>
        public SkinData ActiveSkin
        {
            get { return SkinData.Instance; }
        }

        public DatalogManager DataManager
        {
            get { return DatalogManager.Instance; }
        }

        public UIElements UserInterface
        {
            get { return UIElements.Instance; }
        }

        public WaitDialogParams WaitDialogParams
        {
            get { return WaitDialogParams.Instance; }
        }
        public CommonResources CommResources
        {
            get { return CommonResources.Instance; }
        }
        public ReadOnlyParameters DeviceMeasures
        {
            get { return ReadOnlyParameters.Instance; }
        }

        public UniversalConnect.Memory.Parameters DeviceParameters
        {
            get { return UniversalConnect.Memory.Parameters.Instance; }
        }

        public CommandDialogParams CommandDialogParams
        {
            get { return CommandDialogParams.Instance; }
        }

        public ConnectionManager Connection
        {
            get { return ConnectionManager.Instance; }
        }

        public MC608 MC608_Device
        {
            get { return MC608.Instance; }
        }
    }

}
