/*
 * Backs a view for choosing which logged quantity and which time window to import from a graph log
 * file, and scans that file to find the range it holds. The constructor resets the import state in
 * CommonResources, selects flow rate, and starts an async scan of
 * CommonResources.Instance.ImportGraphFileName while a progress bar is shown. When the scan ends,
 * the bar is swapped for the selection panel. The scan picks one of three layouts from the first
 * line, reads units and an optional row count, and records the first and last timestamps. The data
 * type, the negative-totalizer flag and the start and stop times are all written straight into
 * CommonResources as they change.
 */
using PelneTia;
using System;
using System.Globalization;
using System.IO;
using System.Printing;
using System.Security.Policy;
using System.Windows;
using UniversalConnect;

namespace CyvaLio.Utility
{
    /// <summary>
    /// Every setter below compares first and calls OnPropertyChanged with the property name as a
    /// string only on a real change, so a renamed property needs its string renamed too or its
    /// binding stops updating.
    /// </summary>
    public class GraphDataSelectViewModel : ObservableObject
    {


        /// <summary>
        /// Row count of the log: preset to the count declared in a delimiter-layout header,
        /// otherwise counted up by one for each row whose timestamp parses.
        /// </summary>
        private long _logRowNumber;
        public long LogRowNumber{
            get { return _logRowNumber; }
            set{ if (value != _logRowNumber){
                    _logRowNumber = value;
                    OnPropertyChanged("LogRowNumber");
            }}
        }

        /// <summary>
        /// Bracketed unit label such as "[ m³/h ]", taken from header field 3 when the
        /// delimiter-layout header has it and defaulted otherwise; TotalizerUnit and TempUnit use
        /// fields 5 and 7 the same way.
        /// </summary>
        private string _flowUnit;
        public string FlowUnit
        {
            get { return _flowUnit; }
            set
            {
                if (value != _flowUnit)
                {
                    _flowUnit = value;
                    OnPropertyChanged("FlowUnit");
                }
            }
        }

        /// <summary>
        /// Name part only of the file being scanned, without its folder; set once in the
        /// constructor.
        /// </summary>
        private string _importFileName;
        public string ImportFileName
        {
            get { return _importFileName; }
            set
            {
                if (value != _importFileName)
                {
                    _importFileName = value;
                    OnPropertyChanged("ImportFileName");
                }
            }
        }

        /// <summary>
        /// The data-type flags act like a radio group. Setting one to true clears some of the
        /// others and stores the matching GraphImportType in CommonResources, while setting one to
        /// false touches nothing else. A clearing set only cascades when that flag was true, and a
        /// false value never cascades further, so the setters cannot recurse endlessly.
        /// </summary>
        private bool _flowrateDataImport;
        public bool FlowrateDataImport
        {
            get { return _flowrateDataImport; }
            set
            {
                if (value != _flowrateDataImport)
                {
                    _flowrateDataImport = value;
                    // Flow rate clears the totalizer and board-temperature flags, but not T1, T2
                    // or pressure, and disables the negative-totalizer option.
                    if (value) {
                        TotalizersDataImport = false;
                        BoardtempDataImport = false;
                        ImportTotNegEn = false;
                        CommonResources.Instance.ImportGraphDataType = CommonResources.GraphImportType.FlowrateData;
                    }
                    OnPropertyChanged("FlowrateDataImport");
                }
            }
        }

        private bool _totalizersDataImport;
        public bool TotalizersDataImport
        {
            get { return _totalizersDataImport; }
            set
            {
                if (value != _totalizersDataImport)
                {
                    _totalizersDataImport = value;
                    if (value)
                    {
                        FlowrateDataImport = false;
                        BoardtempDataImport = false;
                        // Only the totalizer choice turns ImportTotNegEn on, and every other
                        // data-type setter turns it off again, so the negative-totalizer option is
                        // enabled only while totalizers are selected.
                        ImportTotNegEn = true;
                        CommonResources.Instance.ImportGraphDataType = CommonResources.GraphImportType.TotalizerData;
                    }
                    OnPropertyChanged("TotalizersDataImport");
                }
            }
        }

        /// <summary>
        /// Mirrors each change into CommonResources.ImportTotNeg; setting the value it already
        /// holds writes nothing, which is why the constructor also clears the shared flag directly.
        /// </summary>
        private bool _importTotalizerNeg;
        public bool ImportTotalizerNeg
        {
            get { return _importTotalizerNeg; }
            set
            {
                if (value != _importTotalizerNeg)
                {
                    _importTotalizerNeg = value;
                    CommonResources.Instance.ImportTotNeg = value;
                    OnPropertyChanged("ImportTotalizerNeg");
                }
            }
        }

        /// <summary>
        /// Enable flag for the negative-totalizer option, written only by the data-type setters.
        /// </summary>
        private bool _importTotNegEn;
        public bool ImportTotNegEn
        {
            get { return _importTotNegEn; }
            set
            {
                if (value != _importTotNegEn)
                {
                    _importTotNegEn = value;
                    OnPropertyChanged("ImportTotNegEn");
                }
            }
        }

        private bool _boardtempDataImport;
        public bool BoardtempDataImport
        {
            get { return _boardtempDataImport; }
            set
            {
                if (value != _boardtempDataImport)
                {
                    _boardtempDataImport = value;
                    // Board temperature clears flow rate and totalizers but leaves the T1, T2 and
                    // pressure flags as they are.
                    if (value)
                    {
                        FlowrateDataImport = false;
                        TotalizersDataImport = false;
                        ImportTotNegEn = false;
                        CommonResources.Instance.ImportGraphDataType = CommonResources.GraphImportType.BoardTempData;
                    }
                    OnPropertyChanged("BoardtempDataImport");
                }
            }
        }

        private bool _temperatureT1DataImport;
        public bool TemperatureT1DataImport
        {
            get { return _temperatureT1DataImport; }
            set
            {
                if (value != _temperatureT1DataImport)
                {
                    _temperatureT1DataImport = value;
                    // T1, T2 and pressure select Aux1Data, Aux2Data and PressureData; like board
                    // temperature, they clear only the flow-rate and totalizer flags.
                    if (value)
                    {
                        FlowrateDataImport = false;
                        TotalizersDataImport = false;
                        ImportTotNegEn = false;
                        CommonResources.Instance.ImportGraphDataType = CommonResources.GraphImportType.Aux1Data;
                    }
                    OnPropertyChanged("TemperatureT1DataImport");
                }
            }
        }
        /// <summary>
        /// For delimiter-layout files, CheckGraphFile collapses this when the header version is
        /// below 22 or unreadable; T2SelectVis and PressureVis follow the same rule.
        /// </summary>
        private Visibility _t1SelectVis;
        public Visibility T1SelectVis
        {
            get { return _t1SelectVis; }
            set
            {
                if (value != _t1SelectVis)
                {
                    _t1SelectVis = value;
                    OnPropertyChanged("T1SelectVis");
                }
            }
        }


        private bool _temperatureT2DataImport;
        public bool TemperatureT2DataImport
        {
            get { return _temperatureT2DataImport; }
            set
            {
                if (value != _temperatureT2DataImport)
                {
                    _temperatureT2DataImport = value;
                    if (value)
                    {
                        FlowrateDataImport = false;
                        TotalizersDataImport = false;
                        ImportTotNegEn = false;
                        CommonResources.Instance.ImportGraphDataType = CommonResources.GraphImportType.Aux2Data;
                    }
                    OnPropertyChanged("TemperatureT2DataImport");
                }
            }
        }
        private Visibility _t2SelectVis;
        public Visibility T2SelectVis
        {
            get { return _t2SelectVis; }
            set
            {
                if (value != _t2SelectVis)
                {
                    _t2SelectVis = value;
                    OnPropertyChanged("T2SelectVis");
                }
            }
        }
        
        private bool _pressureDataImport;
        public bool PressureDataImport
        {
            get { return _pressureDataImport; }
            set
            {
                if (value != _pressureDataImport)
                {
                    _pressureDataImport = value;
                    if (value)
                    {
                        FlowrateDataImport = false;
                        TotalizersDataImport = false;
                        ImportTotNegEn = false;
                        CommonResources.Instance.ImportGraphDataType = CommonResources.GraphImportType.PressureData;
                    }
                    OnPropertyChanged("PressureDataImport");
                }
            }
        }

        private Visibility _pressureVis;
        public Visibility PressureVis
        {
            get { return _pressureVis; }
            set
            {
                if (value != _pressureVis)
                {
                    _pressureVis = value;
                    OnPropertyChanged("PressureVis");
                }
            }
        }


        //START date and time
        private DateTime _startDate;
        /// <summary>
        /// StartDate supplies the calendar day and StartTime the clock time of StartDateTime;
        /// either setter rebuilds it and drops sub-second ticks. Example: a StartDate on some day
        /// combined with a StartTime of 14:07:09.5 gives that day at 14:07:09.
        /// </summary>
        public DateTime StartDate
        {
            get { return _startDate; }
            set
            {
                if (value != _startDate)
                {
                    _startDate = value;
                    // Uses the current StartTime, so when both are set in turn the first rebuild
                    // pairs the new date with the old time; the value settles once the second
                    // setter has run.
                    StartDateTime = new(StartDate.Year, StartDate.Month, StartDate.Day, StartTime.Hour, StartTime.Minute, StartTime.Second);
                    OnPropertyChanged("StartDate");
                }
            }
        }

        private DateTime _startTime;
        public DateTime StartTime
        {
            get { return _startTime; }
            set
            {
                if (value != _startTime)
                {
                    _startTime = value;
                    StartDateTime = new(StartDate.Year, StartDate.Month, StartDate.Day, StartTime.Hour, StartTime.Minute, StartTime.Second);
                    OnPropertyChanged("StartTime");
                }
            }
        }

        private DateTime _startDateTime;
        /// <summary>
        /// Each change is pushed to CommonResources.StartGraphTime, so editing StartDate or
        /// StartTime moves the shared start of the graph window at once.
        /// </summary>
        public DateTime StartDateTime
        {
            get { return _startDateTime; }
            set
            {
                if (value != _startDateTime)
                {
                    _startDateTime = value;
                    CommonResources.Instance.StartGraphTime = value;
                    OnPropertyChanged("StartDateTime");
                }
            }
        }

        //STOP date and time
        private DateTime _stopDate;
        /// <summary>
        /// Same composition as the start: the date comes from StopDate and the clock time from
        /// StopTime, to whole seconds.
        /// </summary>
        public DateTime StopDate
        {
            get { return _stopDate; }
            set
            {
                if (value != _stopDate)
                {
                    _stopDate = value;
                    StopDateTime = new(StopDate.Year, StopDate.Month, StopDate.Day, StopTime.Hour, StopTime.Minute, StopTime.Second);
                    OnPropertyChanged("StopDate");
                }
            }
        }

        private DateTime _stopTime;
        public DateTime StopTime
        {
            get { return _stopTime; }
            set
            {
                if (value != _stopTime)
                {
                    _stopTime = value;
                    StopDateTime = new(StopDate.Year, StopDate.Month, StopDate.Day, StopTime.Hour, StopTime.Minute, StopTime.Second);
                    OnPropertyChanged("StopTime");
                }
            }
        }

        private DateTime _stopDateTime;
        /// <summary>
        /// Each change updates CommonResources.StopGraphTime.
        /// </summary>
        public DateTime StopDateTime
        {
            get { return _stopDateTime; }
            set
            {
                if (value != _stopDateTime)
                {
                    _stopDateTime = value;
                    CommonResources.Instance.StopGraphTime = value;
                    OnPropertyChanged("StopDateTime");
                }
            }
        }

        /// <summary>
        /// MinDateTime and MaxDateTime are the earliest and latest timestamps the scan found; both
        /// start at the current time and keep it until a parsed row replaces them.
        /// </summary>
        private DateTime _minDateTime;
        public DateTime MinDateTime
        {
            get { return _minDateTime; }
            set
            {
                if (value != _minDateTime)
                {
                    _minDateTime = value;
                    OnPropertyChanged("MinDateTime");
                }
            }
        }

        private DateTime _maxDateTime;
        public DateTime MaxDateTime
        {
            get { return _maxDateTime; }
            set
            {
                if (value != _maxDateTime)
                {
                    _maxDateTime = value;
                    OnPropertyChanged("MaxDateTime");
                }
            }
        }

        /// <summary>
        /// Progress scale: the declared row count when the header gives one, otherwise the file
        /// length in bytes. GraphData is the matching position, advanced by one per row or by each
        /// row's length in characters.
        /// </summary>
        private long _graphDataMax;
        public long GraphDataMax
        {
            get { return _graphDataMax; }
            set
            {
                if (value != _graphDataMax)
                {
                    _graphDataMax = value;
                    OnPropertyChanged("GraphDataMax");
                }
            }
        }

        private long _graphData;
        public long GraphData
        {
            get { return _graphData; }
            set
            {
                if (value != _graphData)
                {
                    _graphData = value;
                    OnPropertyChanged("GraphData");
                }
            }
        }

        /// <summary>
        /// Set to false once the scan has fixed GraphDataMax.
        /// </summary>
        private bool _graphBarIndeterminated;
        public bool GraphBarIndeterminated
        {
            get { return _graphBarIndeterminated; }
            set
            {
                if (value != _graphBarIndeterminated)
                {
                    _graphBarIndeterminated = value;
                    OnPropertyChanged("GraphBarIndeterminated");
                }
            }
        }

        /// <summary>
        /// Temperature label, from header field 7 or defaulted to "[ °C ]".
        /// </summary>
        private string _tempUnit;
        public string TempUnit
        {
            get { return _tempUnit; }
            set
            {
                if (value != _tempUnit)
                {
                    _tempUnit = value;
                    OnPropertyChanged("TempUnit");
                }
            }
        }

        private string _totalizerUnit;
        public string TotalizerUnit
        {
            get { return _totalizerUnit; }
            set
            {
                if (value != _totalizerUnit)
                {
                    _totalizerUnit = value;
                    OnPropertyChanged("TotalizerUnit");
                }
            }
        }

        /// <summary>
        /// The constructor shows this bar and hides SelectDataVisibility; every branch of
        /// CheckGraphFile, including its catch blocks, reverses the two when it ends.
        /// </summary>
        private Visibility _graphBarVis;
        public Visibility GraphBarVis
        {
            get { return _graphBarVis; }
            set
            {
                if (value != _graphBarVis)
                {
                    _graphBarVis = value;
                    OnPropertyChanged("GraphBarVis");
                }
            }
        }

        private Visibility _selectDataVisibility;
        public Visibility SelectDataVisibility
        {
            get { return _selectDataVisibility; }
            set
            {
                if (value != _selectDataVisibility)
                {
                    _selectDataVisibility = value;
                    OnPropertyChanged("SelectDataVisibility");
                }
            }
        }


        // CONSTRUCTOR:
        public GraphDataSelectViewModel()
        {
            // Seeds every date field with the current time so the view has values before the scan
            // fills them. StartDate's setter runs while StartTime is still default, so
            // StartDateTime is briefly midnight of today until the next line corrects it.
            StartDate = DateTime.Now;
            StartTime = DateTime.Now;
            StartDateTime = DateTime.Now;
            StopDate = DateTime.Now;
            StopTime = DateTime.Now;
            StopDateTime = DateTime.Now;
            MinDateTime = DateTime.Now;
            MaxDateTime = DateTime.Now;
            Date = DateTime.Now;
            Time = DateTime.Now;

            // Path.GetFileName keeps only the name; a null path gives null here, and the scan then
            // fails inside its own try.
            ImportFileName = Path.GetFileName(CommonResources.Instance.ImportGraphFileName);
            // Clears the shared import-ok flag for this new selection.
            CommonResources.Instance.ImportGraphDataOk = false;
            // The field starts false, so this set takes effect: it stores FlowrateData in
            // CommonResources and disables the negative-totalizer option.
            FlowrateDataImport = true;
            GraphBarVis = Visibility.Visible;
            SelectDataVisibility = Visibility.Collapsed;
            ImportTotalizerNeg = false;
            // The line above is a no-op while the field is already false, so the shared flag is
            // cleared here directly.
            CommonResources.Instance.ImportTotNeg = false;
            // async void: the constructor returns at the first await that does not complete at
            // once, and the remaining properties fill in while reading continues; failures inside
            // its try end in a message box.
            CheckGraphFile(CommonResources.Instance.ImportGraphFileName);
        }

        /// <summary>
        /// Reads the file once from top to bottom and picks a layout from the first line. A line of
        /// exactly one character holds the field delimiter of the newer layout; an empty line or
        /// any longer line means a semicolon layout. It sets units, the progress scale, the start
        /// and stop times and the Min/Max range, then hides the bar and shows the selection panel.
        /// </summary>
        private async void CheckGraphFile(string file)
        {

            // Fallback stop time: it stays at the current time when no row's timestamp parses, and
            // StopDate and StopTime are set from it on every path.
            DateTime Loc_StopDateTime = DateTime.Now;

            MinDateTime = DateTime.Now;
            MaxDateTime = DateTime.Now;

            try
            {
                // A null or missing file throws here; the outer catch shows the message and still
                // sets the stop time and the panels.
                using (StreamReader reader = new(file))
                {
                    //EXPORTED BY CYVALIO 2
                    string checkline = await reader.ReadLineAsync();
                    // Exactly one character means that character is the delimiter. An empty file
                    // gives a null line, whose Length throws into the outer catch.
                    if (checkline.Length > 0 && checkline.Length < 2)
                    {
                        // check if new or old 1.7 like file
                        var Delimiter = new char[checkline.Length];

                        using (StringReader sr = new StringReader(checkline))
                        {
                            // Copies the single character into Delimiter[0], the only element,
                            // which every later split in this branch uses.
                            sr.Read(Delimiter, 0, 1);
                        }
                        // data header, holds the software version
                        checkline = await reader.ReadLineAsync();
                        // The version is read only when the header line contains a "[" after its
                        // first character and a second "[" after that one. Otherwise the T1, T2
                        // and pressure choices stay hidden.
                        int bracket_1 = checkline.IndexOf("[");
                        if (bracket_1 > 0 && checkline.IndexOf("[", bracket_1 + 1) >= 0)
                        {
                            int bracket_2 = checkline.IndexOf("[", bracket_1 + 1);
                            int bracket_3 = checkline.IndexOf("]", bracket_2);
                            // The start index bracket_2 + (bracket_3 - bracket_2 - 2) reduces to
                            // bracket_3 - 2, so the two characters just before the closing bracket
                            // are taken. Example: a second group "[ab 23]" gives "23", which is at
                            // least 22 and shows all three choices. With no "]" after it, the
                            // index is negative and Substring throws into the outer catch.
                            string software_version = checkline.Substring(bracket_2 + (bracket_3 - bracket_2 - 2), 2);
                            // Collapsed first, so a version that Convert.ToInt16 rejects
                            // (swallowed below) or one under 22 leaves the three choices hidden.
                            T1SelectVis = Visibility.Collapsed;
                            T2SelectVis = Visibility.Collapsed;
                            PressureVis = Visibility.Collapsed;
                            try
                            {
                                if (Convert.ToInt16(software_version) >= 22)
                                {
                                    T1SelectVis = Visibility.Visible;
                                    T2SelectVis = Visibility.Visible;
                                    PressureVis = Visibility.Visible;
                                }
                            }
                            catch { }
                        }
                        else
                        {
                            T1SelectVis = Visibility.Collapsed;
                            T2SelectVis = Visibility.Collapsed;
                            PressureVis = Visibility.Collapsed;
                        }
                                               
                        checkline = await reader.ReadLineAsync();  // empty line after header
                        // One more line is discarded before the log header.
                        checkline = await reader.ReadLineAsync();

                        //Log header
                        checkline = await reader.ReadLineAsync();
                        string[] words = checkline.Split(Delimiter[0]);  //Delimiter
                        double LogNumbers = Convert.ToDouble(words[1]);
                        if (words.Length > 3)
                        {
                            FlowUnit = "[ " + words[3] + " ]";
                        }
                        else
                        {
                            FlowUnit = "[ m³/h ]";
                        }

                        if (words.Length > 5)
                        {
                            TotalizerUnit = "[ " + words[5] + " ]";
                        }
                        else
                        {
                            TotalizerUnit = "[ m³ ]";
                        }

                        if (words.Length > 7)
                        {
                            TempUnit = "[ " + words[7] + " ]";
                        }
                        else
                        {
                            TempUnit = "[ °C ]";
                        }

                        GraphBarIndeterminated = false;
                        
                        // GraphData starts at 1, which also tells the loop below that no row has
                        // parsed yet.
                        GraphData = 1;
                        // With a declared count of 0, progress is measured against the file size
                        // and rows are counted while reading; otherwise the count becomes both the
                        // scale and LogRowNumber.
                        if (LogNumbers == 0) { GraphDataMax = new FileInfo(file).Length; }
                        else 
                        { 
                            GraphDataMax = (long)LogNumbers;
                            LogRowNumber = GraphDataMax;
                        }

                        // Discards one more line; the data rows start after it.
                        checkline = await reader.ReadLineAsync();  //data
                        
                        while ((checkline = await reader.ReadLineAsync()) != null) 
                        {
                            string[] log_data = checkline.Split(Delimiter[0]);
                            try
                            {
                                // Field 0 of each row is the timestamp, parsed with the invariant
                                // culture. Rows that fail to parse are skipped by the empty catch
                                // and advance neither GraphData nor LogRowNumber.
                                DateTime tmp = DateTime.Parse(log_data[0], CultureInfo.InvariantCulture);
                                // The first parsed row sets the start through StartDate and
                                // StartTime, so StartDateTime and CommonResources.StartGraphTime
                                // follow. Each later row overwrites the stop, so the last parsed
                                // row becomes the stop; times are not compared, and the new
                                // DateTime drops sub-second ticks.
                                if (GraphData == 1)
                                {
                                    StartDate = new DateTime(tmp.Year, tmp.Month, tmp.Day, tmp.Hour, tmp.Minute, tmp.Second);
                                    StartTime = new DateTime(tmp.Year, tmp.Month, tmp.Day, tmp.Hour, tmp.Minute, tmp.Second);
                                    MinDateTime = tmp;
                                }
                                else { 
                                    Loc_StopDateTime = tmp;
                                    MaxDateTime = tmp; 
                                }

                                if (LogNumbers != 0)
                                {
                                    GraphData += 1;
                                }
                                else
                                {
                                    // Adds the row's length in characters, not counting its line
                                    // break.
                                    GraphData += checkline.Length;
                                    LogRowNumber += 1;
                                }
                            }
                            catch { }
                        }
                        

                        // StopDate's setter first composes StopDateTime with the old StopTime,
                        // then StopTime's setter completes it. Both receive the same value, so the
                        // final StopDateTime equals Loc_StopDateTime to the second.
                        StopDate = new DateTime(Loc_StopDateTime.Year, Loc_StopDateTime.Month, Loc_StopDateTime.Day, Loc_StopDateTime.Hour, Loc_StopDateTime.Minute, Loc_StopDateTime.Second);
                        StopTime = new DateTime(Loc_StopDateTime.Year, Loc_StopDateTime.Month, Loc_StopDateTime.Day, Loc_StopDateTime.Hour, Loc_StopDateTime.Minute, Loc_StopDateTime.Second);

                        // Swaps the progress bar for the selection panel now that the range is
                        // known.
                        GraphBarVis = Visibility.Collapsed;
                        SelectDataVisibility = Visibility.Visible;
                    }
                    else
                    {
                        // These layouts carry no unit header, so the default labels are used.
                        FlowUnit = "[ m³/h ]";
                        TotalizerUnit = "[ m³ ]";
                        TempUnit = "[ °C ]";
                        char[] Delimiter;
                        string[] words;
                        int DataIndex;
                        // Empty first line: the next line is split on ';' as the header, and if
                        // there is no next line the null result throws into the outer catch.
                        // Otherwise the first line itself is split as the header.
                        if (checkline.Length == 0)
                        {
                            //GARVAVAN_GROUP is the headerline of 1.7 version firmware files.
                            //This line indicates clrly this file file was exported by 1.7 fw version
                            words = (await reader.ReadLineAsync()).Split(';'); //GARVAVAN_GROUP
                            // Split(char[]) breaks on any listed character, so quotes, semicolons
                            // and backslashes all separate fields, and the repeated quote changes
                            // nothing. With this splitting the timestamp sits at field 19.
                            Delimiter = new char[4];
                            Delimiter[0] = '"'; Delimiter[1] = ';'; Delimiter[2] = '\\'; Delimiter[3] = '"';
                            DataIndex = 19;
                        }
                        else//1.4 - 1.5 version
                        {
                            words = checkline.Split(';');
                            Delimiter = new char[1];
                            Delimiter[0] = ';';
                            // Here the timestamp spans two fields, 4 and 3, which are joined
                            // before parsing.
                            DataIndex = 4;
                        }

                        try
                        {
                            if (words.Length != 0)
                            {
                                GraphBarIndeterminated = false;
                                GraphData = 1;
                                // Progress is scaled by file size here, since these layouts
                                // declare no row count.
                                GraphDataMax = new FileInfo(file).Length;
                                while ((checkline = await reader.ReadLineAsync()) != null)
                                {
                                    string[] log_data_2 = checkline.Split(Delimiter);
                                    try
                                    {
                                        DateTime tmp;

                                        if (Delimiter.Length == 1)
                                        {
                                            // Joins field 4, a space and field 3 into one string;
                                            // a row with fewer than five fields throws and is
                                            // skipped by the catch below.
                                            tmp = DateTime.Parse(log_data_2[DataIndex] + " " + log_data_2[DataIndex - 1], CultureInfo.InvariantCulture);
                                        }
                                        else
                                        {
                                            // Field 19 holds the whole timestamp; shorter rows are
                                            // skipped the same way.
                                            tmp = DateTime.Parse(log_data_2[DataIndex], CultureInfo.InvariantCulture);
                                        }

                                        // Rows are not assumed to be in order: the first parsed
                                        // row seeds both ends, and later rows only widen the
                                        // range. Example: rows at 10:00, 09:30 and 11:00 give
                                        // start 09:30 and stop 11:00. With just one parsed row,
                                        // MaxDateTime keeps its initial current time.
                                        if (GraphData == 1)
                                        {
                                            // StartDateTime is set directly and keeps sub-second
                                            // ticks; each change still reaches
                                            // CommonResources.StartGraphTime.
                                            StartDateTime = tmp;
                                            MinDateTime = tmp;
                                            Loc_StopDateTime = tmp;
                                        }
                                        else { 
                                            if (tmp > Loc_StopDateTime) { 
                                                Loc_StopDateTime = tmp;
                                                MaxDateTime = tmp; 
                                            }
                                            if (tmp < StartDateTime)
                                            { 
                                                StartDateTime = tmp;
                                                MinDateTime = tmp; 
                                            }
                                        }

                                        GraphData += checkline.Length;
                                        LogRowNumber += 1;

                                    }
                                    catch { }
                                }

                                // Writes the backing fields, not the setters, because the
                                // StartDate setter would rebuild StartDateTime from the new date
                                // and the old StartTime and overwrite the minimum just found. The
                                // notifications are raised by hand so the view still refreshes.
                                _startDate = StartDateTime;
                                _startTime = StartDateTime;
                                OnPropertyChanged("StartDate");
                                OnPropertyChanged("StartTime");

                                // Stop goes through the setters, so StopDateTime and
                                // CommonResources.StopGraphTime end at Loc_StopDateTime cut to
                                // whole seconds.
                                StopDate = new DateTime(Loc_StopDateTime.Year, Loc_StopDateTime.Month, Loc_StopDateTime.Day, Loc_StopDateTime.Hour, Loc_StopDateTime.Minute, Loc_StopDateTime.Second);
                                StopTime = new DateTime(Loc_StopDateTime.Year, Loc_StopDateTime.Month, Loc_StopDateTime.Day, Loc_StopDateTime.Hour, Loc_StopDateTime.Minute, Loc_StopDateTime.Second);

                                GraphBarVis = Visibility.Collapsed;
                                SelectDataVisibility = Visibility.Visible;
                            }
                            else
                            {
                                StopDate = new DateTime(Loc_StopDateTime.Year, Loc_StopDateTime.Month, Loc_StopDateTime.Day, Loc_StopDateTime.Hour, Loc_StopDateTime.Minute, Loc_StopDateTime.Second);
                                StopTime = new DateTime(Loc_StopDateTime.Year, Loc_StopDateTime.Month, Loc_StopDateTime.Day, Loc_StopDateTime.Hour, Loc_StopDateTime.Minute, Loc_StopDateTime.Second);

                                GraphBarVis = Visibility.Collapsed;
                                SelectDataVisibility = Visibility.Visible;
                            }
                        }
                        catch {
                            // Anything that throws past the per-row catch lands here; the stop
                            // falls back to the latest time reached so far and the selection panel
                            // is shown anyway.
                            StopDate = new DateTime(Loc_StopDateTime.Year, Loc_StopDateTime.Month, Loc_StopDateTime.Day, Loc_StopDateTime.Hour, Loc_StopDateTime.Minute, Loc_StopDateTime.Second);
                            StopTime = new DateTime(Loc_StopDateTime.Year, Loc_StopDateTime.Month, Loc_StopDateTime.Day, Loc_StopDateTime.Hour, Loc_StopDateTime.Minute, Loc_StopDateTime.Second);

                            GraphBarVis = Visibility.Collapsed;
                            SelectDataVisibility = Visibility.Visible;
                        }
                    }

                }

            }

            catch (Exception ex)
            {
                GraphBarVis = Visibility.Collapsed;
                SelectDataVisibility = Visibility.Visible;
                // Shows the exception text, then still sets the stop from whatever
                // Loc_StopDateTime holds and reveals the selection panel.
                MessageBox.Show(ex.Message);

                StopDate = new DateTime(Loc_StopDateTime.Year, Loc_StopDateTime.Month, Loc_StopDateTime.Day, Loc_StopDateTime.Hour, Loc_StopDateTime.Minute, Loc_StopDateTime.Second);
                StopTime = new DateTime(Loc_StopDateTime.Year, Loc_StopDateTime.Month, Loc_StopDateTime.Day, Loc_StopDateTime.Hour, Loc_StopDateTime.Minute, Loc_StopDateTime.Second);

                GraphBarVis = Visibility.Collapsed;
                SelectDataVisibility = Visibility.Visible;
            }
            
        }

        #region UserControl

        /// <summary>
        /// Each getter in this region returns a shared Instance, so the view binds to the same
        /// objects the rest of the program uses rather than to copies owned by this view model.
        /// </summary>
        public PelneTia.SkinData ActiveSkin
        {
            get { return PelneTia.SkinData.Instance; }
        }

        public UniversalConnect.Memory.Parameters DeviceParameters
        {
            get { return UniversalConnect.Memory.Parameters.Instance; }
        }

        public CommonResources CommResources
        {
            get { return CommonResources.Instance; }
        }

        public PelneTia.ReadOnlyParameters DeviceMeasures
        {
            get { return PelneTia.ReadOnlyParameters.Instance; }
        }

        public ConnectionManager Connection
        {
            get { return ConnectionManager.Instance; }
        }

        public UIElements UserInterface
        {
            get { return UIElements.Instance; }
        }

        #endregion


        #region MOD_RTC
        /// <summary>
        /// Plain change-notifying properties; within this class only the constructor writes Date
        /// and Time, both with the current time.
        /// </summary>
        private DateTime _date;
        public DateTime Date
        {
            get { return _date; }
            set
            {
                if (value != _date)
                {
                    _date = value;
                    OnPropertyChanged("Date");
                }
            }
        }

        private DateTime _time;
        public DateTime Time
        {
            get { return _time; }
            set
            {
                if (value != _time)
                {
                    _time = value;
                    OnPropertyChanged("Time");
                }
            }
        }

        private string _validatingTime;
        public string ValidatingTime
        {
            get { return _validatingTime; }
            set
            {
                if (value != _validatingTime)
                {
                    _validatingTime = value;
                    OnPropertyChanged("ValidatingTime");
                }
            }
        }

        /// <summary>
        /// Nullable: != on DateTime? treats null as different from any date, so changing between
        /// null and a value also raises the notification.
        /// </summary>
        private DateTime? _futureValidatingDate;
        public DateTime? FutureValidatingDate
        {
            get { return _futureValidatingDate; }
            set
            {
                if (value != _futureValidatingDate)
                {
                    _futureValidatingDate = value;
                    OnPropertyChanged("FutureValidatingDate");
                }
            }
        }
        #endregion MOD_RTC
    }
}
