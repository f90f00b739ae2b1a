/*
 * Draws a live ZedGraph chart of flow, temperature and pressure readings, records those readings
 * to a delimited text file, and loads or imports such files back into the same curves. Readings
 * arrive through PropertyChanged events: UpdateGraphData handles the parameter singletons and
 * UpdateGraphDataFromModbus handles the connection manager. Both append flow points, extend the
 * running max and min lines and, while CommResources.GraphRecording is true, append one row to
 * saveFilePath. The pane, the curves and most mode flags are static fields, so every handler and
 * button works on one shared set of series. graphRec_Click writes the file header and starts
 * RecordTimer, whose one-second tick notices when recording has ended and restores the buttons.
 * LoadGraphFromFile and ImportGraphFromFile clear the series and rebuild them from a file,
 * GraphStart returns to live plotting, and three DispatcherTimers on the UI thread drive the
 * recording display, the min and max labels and pending imports.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;

using Microsoft.Win32;

using WPFLocalizeExtension.Engine;
using ZedGraph;
using UniversalConnect.StdCommands;

using CyvaLio.Modbus;
using CyvaLio.Utility; 
using CyvaLio.ViewModels;
using PelneTia;

namespace CyvaLio
{
    /// <summary>
    /// Logica di interazione per UserControlGraph.xaml
    /// </summary>
    public partial class UserControlGraph : UserControl
    {
        // Time Variable
        public TimeSpan RecTimer;  // Serve solo per la visualizzazione (UI)

        // Private Variable
        private bool RefreshOn = true;
        /// <summary>
        /// Full path of the file last opened through graphLoad_Click. It is empty in live mode and
        /// is set back to empty by an import. The three unit selectors use that emptiness to choose
        /// between redrawing the live curves at once and asking whether to reload this file.
        /// </summary>
        public String OpenedGraph = string.Empty;
        public double kUT, kTB;
        /// <summary>
        /// Ticks once a second only while a recording runs: it blinks the record dot, advances the
        /// progress bar, updates the elapsed time, and does the end-of-recording cleanup once
        /// GraphRecording turns false.
        /// </summary>
        public DispatcherTimer RecordTimer = new DispatcherTimer();
        /// <summary>
        /// Started in InitGraph and refreshing the max, min and delta labels each second. Both file
        /// loaders stop it so their own label text is not overwritten, and GraphStart starts it
        /// again.
        /// </summary>
        public DispatcherTimer RefreshTimer = new DispatcherTimer();
        /// <summary>
        /// Polls once a second for CommResources.ImportGraphDataOk, the flag that tells this
        /// control an import is ready to run.
        /// </summary>
        public DispatcherTimer ImportFileTimer = new DispatcherTimer();
        public CultureInfo graphCulture = new CultureInfo("en-US");
        /// <summary>
        /// Dates are written to recordings and parsed back from files with this culture, so a file
        /// reads the same whatever the machine's regional settings are.
        /// </summary>
        public CultureInfo graphInvariantCulture = CultureInfo.InvariantCulture;
        // costanti
        public const int FlowMaxDigit = 5; // Numero massimo di cifre visualizzabili includendo '.'
        public const double PGRECO = Math.PI;

        // Flow Unit
        public String FlowUnit;

        //Public Variable
        public static bool GraphInizialized = false;
        /// <summary>
        /// Gate for both reading handlers: while false no point is plotted and no recording row is
        /// written. Pause, zoom-out with a time window set, and both file loaders clear it;
        /// GraphStart and graphRec set it.
        /// </summary>
        public static bool AcquireEnabled = false;
        /// <summary>
        /// Set when pause is pressed during a recording, so that the next graphRec click resumes
        /// that recording instead of ending it.
        /// </summary>
        public static bool RecordingPaused = false;
        public static bool RecordingOn = false;
        /// <summary>
        /// True while the chart holds data from a file; GraphStart clears every series only in that
        /// case, so live data is kept when GraphStart runs from live mode.
        /// </summary>
        public static bool GraphLoaded = false;
        /// <summary>
        /// Makes the next live reading anchor the X axis and set GraphStartTime. Restart and
        /// GraphStart after a load set it again so the new series starts its own time base.
        /// </summary>
        public static bool GraphFirstPoint = false;
        /// <summary>
        /// Set once live plotting or recording has begun; the unit selectors only redraw the curves
        /// when it is true.
        /// </summary>
        public static bool GraphStarted = false;
        /// <summary>
        /// Visibility choices kept apart from the curves themselves, so GraphStart and
        /// LoadGraphFromFile can reapply them after clearing and rebuilding the series.
        /// </summary>
        public static bool flowMSCurveVisible = false;
        public static bool flowTUCurveVisible = false;
        public static bool flowPERCCurveVisible = false;
        public static bool tempT1CurveVisible = false;
        public static bool tempT2CurveVisible = false;
        public static bool pressureCurveVisible = false;
        /// <summary>
        /// Set from the column-title row of a loaded graph file: a series counts as present only
        /// when its title cell is not empty.
        /// </summary>
        public static bool FileTempT1Presence = false;
        public static bool FileTempT2Presence = false;
        public static bool FilePressurePresence = false;
        /// <summary>
        /// Running flow extremes shared by the live handlers, the loaders and the reset button;
        /// each pass recomputes the delta as max minus min right after updating them.
        /// </summary>
        public static float MaxFlowValue = 0;
        public static float MinFlowValue = 0;
        public static float DeltaFlowValue = 0;
        public static float FullScaleValue = 0;

        // Graphic Zoom variable
        private static GraphPane readingsPane;
        /// <summary>
        /// Static, so the handlers and any instance of this control share one set of series. The
        /// first six are the data series; MaxFlow, MinFlow and FullScale are reference lines drawn
        /// dashed or solid over them.
        /// </summary>
        private static LineItem flowMSCurve, flowTUCurve, flowPERCCurve, TempT1Curve, TempT2Curve, PressureCurve,
            MaxFlow, MinFlow, FullScale, ADCReadFirstStep, ADCReadSecondStep, ADCReadThirdStep, ADCReadFourthStep, AveragedFlowTU,
            BatteryVoltage, SensorResistance, WindingsCurrent;
        /// <summary>
        /// Width of the visible time window in minutes, taken from the GraphTimeInterval slider.
        /// Zero means the axis always starts at GraphStartTime and shows everything since the first
        /// reading.
        /// </summary>
        public static double GInterval = 0; // Time Interval Grapf Shown in minutes at Start
        /// <summary>
        /// Tick count of the first plotted reading, kept as a double. At present tick magnitudes a
        /// double holds ticks in steps of 128, about 13 microseconds, far below anything the chart
        /// can show.
        /// </summary>
        public static double GraphStartTime;

        // Recording variable
        public double RecordTimeSec;
        /// <summary>
        /// Target file of the current recording. graphRec_Click writes the header with a new
        /// StreamWriter; each later row reopens the file for appending.
        /// </summary>
        public string saveFilePath;
        /// <summary>
        /// Percentage of readings kept when recording, used in steps of 25. InitGraph sets 100,
        /// which keeps every reading; see the cycle check in the recording blocks.
        /// </summary>
        public int samplingPercentSet;
        /// <summary>
        /// Position in a four-reading cycle that, together with samplingPercentSet, decides which
        /// readings become file rows. It is static and never reset between recordings.
        /// </summary>
        public static int samplingCount;
        /// <summary>
        /// False after RecordTimer stopped the connection at the end of a timed recording;
        /// ConnDisabled exposes the inverse and restartConn_Click checks it before restarting.
        /// </summary>
        private bool ConnEnabled;
        /// <summary>
        /// Current phase of the blinking record dot, flipped on every RecordTimer tick so the dot
        /// is shown one second and hidden the next.
        /// </summary>
        private bool RecordCircleShow;
        /// <summary>
        /// Start and planned end of the current recording. StopTime is compared with the clock on
        /// each recorded reading unless GraphNonStop is set.
        /// </summary>
        public DateTime StartTime, StopTime;

        // GraphTime Note: The slider controls time in Hours or Minutes but this data are stored in Minutes. GraphTimeUnit handle the Unit shown
        public double GraphTimeSetHours = 0;
        /// <summary>
        /// Together with GraphTimeSetHours, the duration chosen in the two recording-time combo
        /// boxes; graphRec_Click adds both to StartTime to get StopTime and refuses to start while
        /// both are zero.
        /// </summary>
        public double GraphTimeSetMin = 0;
        public double graphTimeSet = 0; // recording time selected expressed in Minute
        public double graphTimeSetMin=0; // recording time selected expressed in Minute

        /// <summary>
        /// When true the recording ignores StopTime and runs until stopped by hand, and the end of
        /// it does not close the connection. A non-zero time must still be chosen to start.
        /// </summary>
        public bool GraphNonStop = false; // No recording time limits

        // Constructer
        public UserControlGraph()
        {
            // InitializeComponent must run first because both init methods reach the named XAML
            // elements, and InitGraph ends by calling GraphStart, so the control is plotting live
            // as soon as it is built.
            InitializeComponent();
            InitComboBoxes();
            InitGraph();

            // DataContext
            this.DataContext = new UserControlGraphViewModel();
        }
        /// <summary>
        /// Builds the six data series and three reference lines on the static pane, puts every
        /// control in its live-mode default, subscribes to the singletons' PropertyChanged events
        /// and starts two timers before calling GraphStart. The curves are created before the check
        /// boxes are set further down because setting IsChecked can raise handlers such as
        /// FillCurves_Checked that touch every curve.
        /// </summary>
        private void InitGraph()
        {
            // Every curve and axis setting below lives on this pane, which the static field then
            // shares with all handlers.
            readingsPane = graphControl.GraphPane;

            // Setup the colored curves
            flowMSCurve = readingsPane.AddCurve("Flow rate [m/s]", new PointPairList(), System.Drawing.Color.Red, SymbolType.None);
            flowTUCurve = readingsPane.AddCurve("Flow rate tu", new PointPairList(), System.Drawing.Color.Blue, SymbolType.None);
            flowPERCCurve = readingsPane.AddCurve("Flow rate [ % ]", new PointPairList(), System.Drawing.Color.Yellow, SymbolType.None);
            TempT1Curve = readingsPane.AddCurve("Temperature T1 [°C]", new PointPairList(), System.Drawing.Color.BlueViolet, SymbolType.None);
            TempT2Curve = readingsPane.AddCurve("Temperature T2 [°C]", new PointPairList(), System.Drawing.Color.LawnGreen, SymbolType.None);
            PressureCurve = readingsPane.AddCurve("Pressure [bar]", new PointPairList(), System.Drawing.Color.DarkSlateGray, SymbolType.None);

            // Grafico ottimizzato per logging di 3ore, acquisendo ogni secondo, 4 campioni al secondo
            samplingPercentSet = 100; // Percent of samples captured (Ogni 25%, acquisito sample)
            GraphNonStop = false;
            GraphFirstPoint = true;

            // The X axis starts at construction time until the first reading moves it.
            XDate StartTimeXDate = new XDate(DateTime.Now);

            readingsPane.XAxis.Title.Text = "Time";
            // With a date axis, X values are XDate numbers, so every AddPoint in this class passes
            // an XDate or its double value as X.
            readingsPane.XAxis.Type = AxisType.Date;
            readingsPane.XAxis.Scale.Format = "MMM dd HH:mm:ss";
            readingsPane.XAxis.MajorGrid.IsVisible = true;
            readingsPane.XAxis.Scale.Min = StartTimeXDate;

            readingsPane.YAxis.Title.Text = "Values";
            readingsPane.YAxis.Scale.MajorStepAuto = true;
            readingsPane.YAxis.Scale.MinorStepAuto = true;
            readingsPane.YAxis.MajorGrid.IsVisible = true;
            readingsPane.YAxis.Scale.MaxAuto = true;
            readingsPane.YAxis.Scale.MinAuto = true;
            readingsPane.YAxis.Scale.MagAuto = true;
            readingsPane.YAxis.Scale.FormatAuto = true;
            readingsPane.YAxis.CrossAuto = true;
            readingsPane.YAxis.Type = AxisType.Linear;
            readingsPane.Title.Text = "Realtime Graph";
            // Each data series starts hidden and filled with a 75-alpha tint of its colour; the
            // matching swatch next to its selector is painted in the same colour so the legend can
            // stay hidden.
            flowMSCurve.IsVisible = false; flowMSCurve.Line.Fill = new Fill(System.Drawing.Color.FromArgb(75, 210, 35, 43)); 
            msCurveColor.Fill = System.Windows.Media.Brushes.Red;
            flowTUCurve.IsVisible = false; flowTUCurve.Line.Fill = new Fill(System.Drawing.Color.FromArgb(75, 0, 105, 180));
            tuCurveColor.Fill = System.Windows.Media.Brushes.Blue;
            flowPERCCurve.IsVisible = false; flowPERCCurve.Line.Fill = new Fill(System.Drawing.Color.FromArgb(75, 255, 203, 6));
            perCurveColor.Fill = System.Windows.Media.Brushes.Yellow;
            TempT1Curve.IsVisible = false; TempT1Curve.Line.Fill = new Fill(System.Drawing.Color.FromArgb(75, 138, 43, 226));
            TempT1curveColor.Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(75, 138, 43, 226));
            TempT2Curve.IsVisible = false; TempT2Curve.Line.Fill = new Fill(System.Drawing.Color.FromArgb(75, 124, 252, 0));
            TempT2curveColor.Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(75, 124, 252, 0));
            PressureCurve.IsVisible = false; PressureCurve.Line.Fill = new Fill(System.Drawing.Color.FromArgb(75, 47, 79, 79));
            PressureCurveColor.Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(75, 47, 79, 79));

            // Flow Min/max and FullScale(Default enabled OFF)
            MaxFlow = readingsPane.AddCurve("Max Flow", new PointPairList(), System.Drawing.Color.DarkGreen, SymbolType.None);
            // The reference lines are added after the data series and stay hidden, with no legend
            // entry, until their check boxes are ticked; they still receive points while hidden.
            MinFlow = readingsPane.AddCurve("Min Flow", new PointPairList(), System.Drawing.Color.DarkRed, SymbolType.None);
            FullScale = readingsPane.AddCurve("Full Scale", new PointPairList(), System.Drawing.Color.Red, SymbolType.None);
            MaxFlow.IsVisible = false; MaxFlow.Label.IsVisible = false; ShowMaxValue.IsChecked = false;
            MaxFlow.Line.Style = System.Drawing.Drawing2D.DashStyle.Dash;
            MaxFlowValue = 0; MinFlow.IsVisible = false; MinFlow.Label.IsVisible = false; ShowMinValue.IsChecked = false;
            MinFlow.Line.Style = System.Drawing.Drawing2D.DashStyle.Dash;
            MinFlowValue = 0;
            DeltaFlowValue = 0;
            FullScale.IsVisible = false; FullScale.Label.IsVisible = false; ShowFullScale.IsChecked = false;
            FullScale.Line.Style = System.Drawing.Drawing2D.DashStyle.Solid; FullScale.Line.Width = 1.7F; ;
            FullScaleValue = 0;
            // Setting these can raise FillCurves_Checked and ShowPoints_Unchecked, which touch all
            // six data series, so this step must come after those series exist.
            FillCurves.IsChecked = true; ShowPoints.IsChecked = false;

            // flow measures don't have a descriptive label 
            flowMSCurve.Label.IsVisible = false;
            flowTUCurve.Label.IsVisible = false;
            flowPERCCurve.Label.IsVisible = false;
            TempT1Curve.Label.IsVisible = false;
            TempT2Curve.Label.IsVisible = false;
            PressureCurve.Label.IsVisible = false;

            // Zoom & Grafic Setting
            RealTimeTU.Visibility = System.Windows.Visibility.Visible;
            // In live mode RealTimeTU shows the unit; GraphTU, which a loaded file fills from its
            // column titles, is hidden.
            GraphTU.Visibility = System.Windows.Visibility.Hidden;
            FlowMSLabel.Visibility = System.Windows.Visibility.Visible;
            FlowTULabel.Visibility = System.Windows.Visibility.Visible;
            FlowPERLabel.Visibility = System.Windows.Visibility.Visible;
            FlowBox.Visibility = System.Windows.Visibility.Visible;
            FlowMSbox.Visibility = System.Windows.Visibility.Hidden;
            FlowTUbox.Visibility = System.Windows.Visibility.Visible;
            FlowPERbox.Visibility = System.Windows.Visibility.Hidden;
            ResetMaxMin.Visibility = System.Windows.Visibility.Visible;
            ShowFullScale.Visibility = System.Windows.Visibility.Visible;
            SelectUnit.Visibility = System.Windows.Visibility.Visible;
            Settings.Visibility = System.Windows.Visibility.Visible;
            GraphInterval.Visibility = System.Windows.Visibility.Visible;

            // Setting Property Change function (from singleton classes)
            DeviceMeasures.FlowRateTU.PropertyChanged += UpdateGraphData;
            // UpdateGraphData does not look at the sender, so a Value change on any of these four
            // objects adds a point to every enabled series and, while recording, writes one file
            // row.
            DeviceMeasures.TemperatureT1.PropertyChanged += UpdateGraphData;
            DeviceMeasures.TemperatureT2.PropertyChanged += UpdateGraphData;
            DeviceMeasures.PressureProbe.PropertyChanged += UpdateGraphData;
            // Connection changes go to the Modbus handler, which does work only for the
            // ModbusDataUpdated property.
            Connection.PropertyChanged += UpdateGraphDataFromModbus;
            // Lets the record button follow MainUserInterfaceOn.
            UserInterface.PropertyChanged += UserInterface_PropertyChanged;
            graphControl.Refresh();
            graphControl.AxisChange();
            graphControl.IsShowHScrollBar = false;
            graphControl.IsShowVScrollBar = false;
            graphControl.IsAutoScrollRange = true;
            // A user zoom triggers GraphControl_ZoomEvent, which freezes re-scaling in
            // UpdateGraphData until zoom-out.
            graphControl.ZoomEvent += GraphControl_ZoomEvent;

            // variabili di controllo
            AcquireEnabled = true;
            GraphStarted = false;
            GraphLoaded = false;
            // Start in plain live mode: acquiring, not recording, nothing loaded.
            CommResources.GraphRecording = false;
            RecordingPaused = false;
            RecordingOn = false;
            ConnEnabled = true;
            RecordCircle.Visibility = System.Windows.Visibility.Hidden;
            RecordCircleShow = false;

            // Stato bottoni
            graphStart.IsEnabled = false;
            // Start, stop and record begin disabled; graphRec is enabled later by
            // UserInterface_PropertyChanged or by a unit selector.
            graphStop.IsEnabled = false;
            graphRec.IsEnabled = false;
            graphLoad.IsEnabled = true;
            graphRestart.IsEnabled = true;

            // With closeConnStop ticked, the end of a timed recording stops the connection and
            // shows restartConn so it can be started again.
            closeConnStop.IsChecked = true;  // Set Default value
            restartConn.Visibility = Visibility.Collapsed;

            graphTimeSet = 0;
            RecordDataCard.IsEnabled = false;
            StartLoadRecTime.Text = "";
            StopLoadRecTime.Text = "";

            // Inizializzazione Timer
            RecordTimer.Tick += RecordTimer_Tick;
            // The one-second period matters: the progress bar adds 1 per tick against a maximum
            // given in seconds, so bar and StopTime finish together.
            RecordTimer.Interval = new TimeSpan(0, 0, 1); // Timer settato in secondi
            RecordTimer.Stop();

            RefreshTimer.Tick += RefreshTimer_Tick;
            RefreshTimer.Interval = new TimeSpan(0, 0, 1); // Timer settato in secondi
            RefreshTimer.Start();

            ImportFileTimer.Tick += ImportFileTimer_Tick;
            ImportFileTimer.Interval = new TimeSpan(0, 0, 1); // 1 Sec
            ImportFileTimer.Start();

            // Status management
            graphStateBox.Text = "STOP";

            // UI setting
            GraphToolBar.Visibility = Visibility.Visible;
            RecordDataCard.Visibility = Visibility.Hidden;

            // Graph time interval setting
            GraphTimeInterval.Value = 0;
            // The label shows the slider value followed by the localized unit text for the time
            // window.
            GrapTimeIntervalValue.Content = GraphTimeInterval.Value.ToString() + " " + (WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("graphTimWinUnit", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture)).ToString();
            GInterval = 0; // Time Interval Grapf Shown in minutes at Start

            // Grapf show at startup
            tuSelect.IsChecked = true;

            // Grapf visualisation - - - -
            FlowSelect.IsChecked = true;// Show Flow box ON
            TempT1Selected.IsChecked = false;
            TempT2Selected.IsChecked = false;
            PressureSelected.IsChecked = false;

            // Start the Graph
            GraphStart();
        }
        /// <summary>
        /// Enables the record button when MainUserInterfaceOn becomes true and disables it when it
        /// becomes false; other property names are ignored.
        /// </summary>
        private void UserInterface_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "MainUserInterfaceOn")
            {
                if (UserInterface.MainUserInterfaceOn) graphRec.IsEnabled = true;
                else graphRec.IsEnabled = false;
            }
        }

        /// <summary>
        /// Stops UpdateGraphData from re-scaling the axes, which would undo the user's zoom, until
        /// graphZoomOut_Click sets RefreshOn back. UpdateGraphDataFromModbus does not check
        /// RefreshOn and keeps re-scaling.
        /// </summary>
        private void GraphControl_ZoomEvent(ZedGraphControl sender, ZoomState oldState, ZoomState newState)
        {
            // Disable the RefreshTimer function to preserve the zoom & grafic selected by the user
            RefreshOn = false;
        }
        /// <summary>
        /// Plots one reading from MC608.Instance: it moves the X window, adds m/s, tu and % points,
        /// extends the max and min lines and the full-scale line, re-scales, and while recording
        /// appends a four-field row. It runs for every Connection property change, but only
        /// ModbusDataUpdated with AcquireEnabled set does any of this.
        /// </summary>
        private void UpdateGraphDataFromModbus(object sender, PropertyChangedEventArgs e)
        {
            // If MC-608 connection not active, exit
            if (!UserInterface.UserInterfaceMC608On) return;

            // Flow rate for calculations
            float flowrate_value = MC608.Instance.FlowScaled.Value;

            // The scaled flow is read once above so the tu point, the max and min tests and the
            // delta all use the same value even if the device updates meanwhile.
            if (e.PropertyName == "ModbusDataUpdated" && AcquireEnabled)
            {
                // Getting time of acquisition
                XDate TimeXDate = new XDate(DateTime.Now);
                // The tu legend text is rebuilt from the device's unit and time-base strings on
                // each reading, so a unit change on the device shows at once.
                flowTUCurve.Label.Text = "Flow rate [ " + CommResources.ParDescripionToUnitConverter(MC608.Instance.FlowUnit.ValAsString)
                                          + "/" + CommResources.ParDescripionToUnitConverter(MC608.Instance.FlowTimebase.ValAsString) + " ]";
                // First reading after a start or restart: the axis begins here and GraphStartTime
                // remembers this moment for the no-window case below.
                if (GraphFirstPoint)
                {
                    readingsPane.XAxis.Scale.Min = TimeXDate;
                    GraphFirstPoint = false;
                    GraphStartTime = TimeXDate.DateTime.Ticks;
                }
                else if (GInterval != 0)
                {
                    // Sliding window: once more than GInterval minutes have passed since the
                    // start, the axis shows only the last GInterval minutes. With GInterval 10 and
                    // 15 minutes elapsed, the axis starts 10 minutes before now. The TimeSpan
                    // takes (int)GInterval, so a slider value of 2.5 gives a 2-minute window,
                    // applied once 2.5 minutes have passed.
                    DateTime iniziale = new DateTime((long)GraphStartTime);
                    if (DateTime.Now.CompareTo(iniziale.AddMinutes(GInterval)) > 0)
                    {
                        TimeSpan tSpan = new TimeSpan(0, (int)GInterval, 0);
                        readingsPane.XAxis.Scale.Min = new XDate(DateTime.Now.Subtract(tSpan));
                    }
                }
                else
                {
                    // No window: the axis goes back to the first reading, which also restores the
                    // full view after the slider returns to zero.
                    DateTime iniziale = new DateTime((long)GraphStartTime);
                    XDate X = new XDate(iniziale);
                    readingsPane.XAxis.Scale.Min = X;
                }


                //Adding point
                flowMSCurve.AddPoint(TimeXDate, MC608.Instance.FlowMs.Value);
                flowTUCurve.AddPoint(TimeXDate, flowrate_value); 
                flowPERCCurve.AddPoint(TimeXDate, MC608.Instance.FlowPerc.Value); 

                //Get min & max
                if (MaxFlow.NPts == 0) { MaxFlowValue = flowrate_value; CommResources.FlowMaxStr = MaxFlowValue.ToString("F3", CultureInfo.InvariantCulture); }
                // An empty MaxFlow or MinFlow curve means no extreme yet, so the reading seeds it;
                // ResetMaxMin_Click relies on this by clearing the curves. Readings 3.0, 5.0, 2.0
                // give max 3, 5, 5 and min 3, 3, 2, and the shared strings hold invariant
                // three-decimal text such as 5.000.
                if (MaxFlowValue < flowrate_value) { MaxFlowValue = flowrate_value; CommResources.FlowMaxStr = MaxFlowValue.ToString("F3", CultureInfo.InvariantCulture); }
                MaxFlow.AddPoint(TimeXDate, MaxFlowValue);
                if (MinFlow.NPts == 0) { MinFlowValue = flowrate_value; CommResources.FlowMinStr = MinFlowValue.ToString("F3", CultureInfo.InvariantCulture); }
                if (MinFlowValue > flowrate_value) { MinFlowValue = flowrate_value; CommResources.FlowMinStr = MinFlowValue.ToString("F3", CultureInfo.InvariantCulture); }
                MinFlow.AddPoint(TimeXDate, MinFlowValue);

                // FLow Delta
                DeltaFlowValue = MaxFlowValue - MinFlowValue;
                // The delta is written here with three decimals, while UpdateGraphData formats it
                // with the device's decimal count through FlowUnitConverter.
                CommResources.FlowDeltaStr = DeltaFlowValue.ToString("F3", CultureInfo.InvariantCulture);

                // Full Scale value
                FullScale.AddPoint(TimeXDate, MC608.Instance.FlowrateFullScale.Value);

                // Adding point (2)
                readingsPane.XAxis.Scale.Max = TimeXDate;
                // Max was just moved to the newest reading; AxisChange recomputes the scales
                // before Invalidate asks for the redraw.
                graphControl.AxisChange();
                graphControl.Invalidate();

                // ======= Graph recording =============
                if (CommResources.GraphRecording)
                {
                    // Scrittura su File
                    try
                    {
                        // The file is opened and closed for each row, so every row written is
                        // already on disk if the program stops mid-recording.
                        using (StreamWriter stWriter = File.AppendText(saveFilePath))
                        {
                            //value sampling variation
                            Int32 Count = (samplingPercentSet / 25); // Samples to be acquired 

                            // Count is samplingPercentSet / 25, so 100 gives 4, 50 gives 2 and 25
                            // gives 1. samplingCount runs 0, 1, 2, 3, 4 and then cycles 1 to 4, so
                            // Count 4 writes every reading and Count 2 writes positions 1 and 2 of
                            // each cycle and skips 3 and 4. A row is the invariant date, then m/s,
                            // tu and %, with commas turned into points so LoadGraphFromFile can
                            // parse them with the invariant culture.
                            if (samplingCount <= Count)
                            {
                                // Adding samples
                                var TempString = string.Join(Convert.ToString(CommResources.GraphSeparator),
                                DateTime.Now.ToString(graphInvariantCulture),
                                MC608.Instance.FlowMs.ValAsString.Replace(",", "."),
                                MC608.Instance.FlowScaled.ValAsString.Replace(",", "."),
                                MC608.Instance.FlowPerc.ValAsString.Replace(",", "."));


                                //Write on files
                                stWriter.WriteLine(TempString);
                            }

                            // Samples acquisition update
                            samplingCount = samplingCount + 1;
                            // After 4 the counter returns to 1, not 0, so position 0 occurs only
                            // for the first reading ever recorded.
                            if (samplingCount >= 5) samplingCount = 1;
                        }
                    }
                    catch (Exception Ex)
                    {
                        // Any write error ends the recording; the next RecordTimer tick then sees
                        // the flag off and restores the buttons.
                        CommResources.GraphRecording = false;
                        MessageBox.Show(Ex.Message);
                    }
                    // Stop recording
                    if (GraphNonStop == false)
                    {
                        // The stop time is checked only when a reading arrives, so a timed
                        // recording ends at the first reading at or after StopTime; while paused
                        // no reading gets here and the stop waits.
                        if (DateTime.Now.CompareTo(StopTime) >= 0)
                        {
                            // Stop Recording
                            CommResources.GraphRecording = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the labels only while the main interface is up; the loaders stop this timer so
        /// their own values stay shown.
        /// </summary>
        private void RefreshTimer_Tick(object sender, EventArgs e)
        {
            if (UserInterface.MainUserInterfaceOn) WriteMinMaxLabels();
        }

        /// <summary>
        /// Copies the shared max, min and delta strings into the labels followed by the current
        /// unit text. When Modbus is not running and FlowrateTechUnit is null, the labels keep
        /// their previous text.
        /// </summary>
        public void WriteMinMaxLabels()
        {
            if (Connection.ModbusRunning)
            {
                MaxValueLabel.Text = CommResources.FlowMaxStr + " " + UserInterface.FlowRateUnit_UI;
                MinValueLabel.Text = CommResources.FlowMinStr + " " + UserInterface.FlowRateUnit_UI;
                DeltaValueLabel.Text = CommResources.FlowDeltaStr + " " + UserInterface.FlowRateUnit_UI;
            }

            else if (UserInterface.FlowrateTechUnit != null)

            {
                MaxValueLabel.Text = CommResources.FlowMaxStr + " " + UserInterface.FlowRateUnit_UI;
                MinValueLabel.Text = CommResources.FlowMinStr + " " + UserInterface.FlowRateUnit_UI;
                DeltaValueLabel.Text = CommResources.FlowDeltaStr + " " + UserInterface.FlowRateUnit_UI;
            }
        }

        // Each second update the recording state
        private void RecordTimer_Tick(object sender, EventArgs e)
        {
            // Blinking circle during REC mode 
            if (RecordCircleShow)
            {
                // The two branches alternate on each tick, giving a dot that is visible for one
                // second and hidden the next.
                RecordCircle.Visibility = Visibility.Hidden;
                RecordCircleShow = false;
            }
            else
            {
                RecordCircle.Visibility = Visibility.Visible;
                RecordCircleShow = true;
            }

            //Checking if the REC timer is stopped and insted the Graph is stopped
            if (CommResources.GraphRecording == false)
            {
                // GraphRecording is cleared by the reading handlers at StopTime, by a write error
                // or by graphRec_Click ending the recording; this branch is where those cases
                // restore the buttons and stop the timer, then return without touching the bar.
                graphStateBox.Text = (WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("graphStateRecEnd", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture)).ToString();
                RecordTimer.Stop();
                RecordCircle.Visibility = Visibility.Hidden;
                RecordCircleShow = false;
                // The connection is stopped only after a timed recording with closeConnStop
                // ticked; ConnEnabled false then lets restartConn_Click start it again.
                if (closeConnStop.IsChecked == true && !GraphNonStop)
                {
                    ConnEnabled = false;
                    Connection.Stop();
                    restartConn.Visibility = Visibility.Visible;
                }

                graphTime.IsEnabled = true;
                graphTimeMin.IsEnabled = true; 
                graphStart.IsEnabled = false;
                graphStop.IsEnabled = false;
                graphRec.IsEnabled = true;
                graphLoad.IsEnabled = true;
                graphRestart.IsEnabled = true;
                loadingBar.Visibility = Visibility.Collapsed;
                
                return;
            }
            // Progess bar value update
            if (GraphNonStop) loadingBar.IsIndeterminate = true;
            else loadingBar.Value += 1;

            // Update Record timer
            RecTimer = DateTime.Now - StartTime;

            // Shows the localized recording text plus the elapsed time since StartTime.
            graphStateBox.Text = (WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("graphStateRecord", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture)).ToString();
            // The pattern hh\:mm\.ss turns 1 h 5 min 7 s into 01:05.07; hh is the Hours component,
            // so after a full day the display starts again from 00.
            graphStateBox.Text += " " + RecTimer.ToString(@"hh\:mm\.ss");
        }

        // Graph update when new valid point acquired
        private void UpdateGraphData(object sender, PropertyChangedEventArgs e)
        {
            // If connection down, exit
            if (!UserInterface.UserInterfaceOn)
                return;

            //Flow value
            float TestFlowRate = DeviceMeasures.FlowRateTU.Value; //Value to be shown in the Grapf
            //if value change then refresh
            if (e.PropertyName == "Value" && AcquireEnabled)
            {
                // Same sequence as UpdateGraphDataFromModbus, fed from DeviceMeasures, with
                // optional T1, T2 and pressure series and a re-scale skipped while RefreshOn is
                // false. TestFlowRate is read before the Value test so every use in one pass
                // shares one reading.
                XDate TimeXDate = new XDate(DateTime.Now);

                // Update flow unit label
                flowTUCurve.Label.Text = "Flow rate [ " + UserInterface.FlowRateUnit_UI + " ]";

                // The X-axis window is handled exactly as in UpdateGraphDataFromModbus: anchor on
                // the first point, slide with GInterval, or show all from GraphStartTime.
                if (GraphFirstPoint)
                {
                    readingsPane.XAxis.Scale.Min = TimeXDate;
                    GraphFirstPoint = false;
                    GraphStartTime = TimeXDate.DateTime.Ticks;
                }
                else if (GInterval != 0)
                {
                    DateTime iniziale = new DateTime((long)GraphStartTime);
                    if (DateTime.Now.CompareTo(iniziale.AddMinutes(GInterval)) > 0)
                    {
                        TimeSpan tSpan = new TimeSpan(0, (int)GInterval, 0);
                        readingsPane.XAxis.Scale.Min = new XDate(DateTime.Now.Subtract(tSpan));
                    }
                }
                else
                {
                    DateTime iniziale = new DateTime((long)GraphStartTime);
                    XDate X = new XDate(iniziale);
                    readingsPane.XAxis.Scale.Min = X;
                }

                //Adding point
                flowMSCurve.AddPoint((double)TimeXDate, (double)DeviceMeasures.FlowRateMS.Value);
                flowTUCurve.AddPoint((double)TimeXDate, (double)TestFlowRate);
                flowPERCCurve.AddPoint((double)TimeXDate, (double)DeviceMeasures.FlowRatePERC.Value);

                // Optional series get a point only while their probe or option is enabled, so a
                // probe switched on later starts its series at that moment.
                if (UserInterface.ProbeT1_Enabled) TempT1Curve.AddPoint(TimeXDate, DeviceMeasures.TemperatureT1.Value);
                if (UserInterface.ProbeT2_Enabled) TempT2Curve.AddPoint(TimeXDate, DeviceMeasures.TemperatureT2.Value);
                // The same PressureOption test guards the pressure point here, the pressure field
                // in the recorded row and the pressure title in WriteGraphHeader, which keeps rows
                // and header aligned.
                if (UserInterface.PressureOption.Value == 1) PressureCurve.AddPoint(TimeXDate, DeviceMeasures.PressureProbe.Value);

                
                //Get min & max
                if (MaxFlow.NPts == 0) { MaxFlowValue = (float)TestFlowRate; CommResources.FlowMaxStr = MaxFlowValue.ToString("F3", CultureInfo.InvariantCulture); }
                // Same seeding rule as the Modbus path: an empty max or min curve makes the
                // current reading the first extreme.
                if (MaxFlowValue < TestFlowRate) { MaxFlowValue = (float)TestFlowRate; CommResources.FlowMaxStr = MaxFlowValue.ToString("F3", CultureInfo.InvariantCulture); }
                MaxFlow.AddPoint(TimeXDate, MaxFlowValue);
                if (MinFlow.NPts == 0) { MinFlowValue = (float)TestFlowRate; CommResources.FlowMinStr = MinFlowValue.ToString("F3", CultureInfo.InvariantCulture); }
                if (MinFlowValue > TestFlowRate) { MinFlowValue = (float)TestFlowRate; CommResources.FlowMinStr = MinFlowValue.ToString("F3", CultureInfo.InvariantCulture); }
                MinFlow.AddPoint(TimeXDate, MinFlowValue);
                DeltaFlowValue = MaxFlowValue - MinFlowValue;
                // The delta text follows the device's decimal count through FlowUnitConverter,
                // while the max and min strings keep three decimals.
                CommResources.FlowDeltaStr = FlowUnitConverter(DeltaFlowValue);

                // Full Scale value
                FullScale.AddPoint(TimeXDate, UserInterface.LocFlowFullScale_Value);

                // Adding point (2)
                readingsPane.XAxis.Scale.Max = TimeXDate;

                // Refresh only when requested by 'RefreshOn'
                if (RefreshOn)
                {
                    // Skipped after a user zoom so the chosen view stays put; the points are still
                    // added and show up once RefreshOn is set again and the axes are recomputed.
                    graphControl.AxisChange();
                    graphControl.Invalidate();
                }

                // ======= Graph recording =============
                if (CommResources.GraphRecording == true)
                {
                    // Scrittura su File
                    try
                    {
                        // As in the Modbus path, the file is reopened for each row and the same
                        // four-reading cycle decides which readings are written.
                        using (StreamWriter stWriter = File.AppendText(saveFilePath))
                        {
                            //value sampling variation
                            Int32 Count = (samplingPercentSet / 25); // Samples to be acquired

                            // samplingCount cycles 1 to 4 after the first reading, so with
                            // samplingPercentSet 100 every reading passes this test.
                            if (samplingCount <= Count)
                            {
                                // Adding samples
                                var TempString = string.Join(Convert.ToString(CommResources.GraphSeparator),
                                DateTime.Now.ToString(graphInvariantCulture),
                                DeviceMeasures.FlowRateMS.ValAsString.Replace(",", "."),
                                DeviceMeasures.FlowRateTU.ValAsString.Replace(",", "."),
                                DeviceMeasures.FlowRatePERC.ValAsString.Replace(",", "."));
                                
                                // Each optional column is either joined with its value or replaced
                                // by a lone separator, so every row has seven fields whose
                                // positions match the titles from WriteGraphHeader. With T1 on and
                                // T2 and pressure off a row reads date, ms, tu, %, t1 and two
                                // empty fields.
                                if (UserInterface.ProbeT1_Enabled)
                                    TempString = string.Join(Convert.ToString(CommResources.GraphSeparator), TempString, DeviceMeasures.TemperatureT1.ValAsString.Replace(",", "."));
                                else
                                    TempString += Convert.ToString(CommResources.GraphSeparator);
                                if (UserInterface.ProbeT2_Enabled)
                                    TempString = string.Join(Convert.ToString(CommResources.GraphSeparator), TempString, DeviceMeasures.TemperatureT2.ValAsString.Replace(",", "."));
                                else
                                    TempString += Convert.ToString(CommResources.GraphSeparator);
                                if (UserInterface.PressureOption.Value == 1)
                                    TempString = string.Join(Convert.ToString(CommResources.GraphSeparator), TempString, DeviceMeasures.PressureProbe.ValAsString.Replace(",", "."));
                                else
                                    TempString += Convert.ToString(CommResources.GraphSeparator);
                                //Write on files
                                stWriter.WriteLine(TempString);
                            }

                            // Samples acquisition update
                            samplingCount = samplingCount + 1;
                            // Wraps to 1 after 4, keeping the cycle length at four readings for
                            // the sampling test above.
                            if (samplingCount >= 5) samplingCount = 1;
                        }
                    }
                    catch (Exception Ex)
                    {
                        CommResources.GraphRecording = false;
                        MessageBox.Show(Ex.Message);
                    }

                    // Stop recording
                    if (GraphNonStop == false)
                    {
                        // A timed recording ends at the first reading at or after StopTime;
                        // RecordTimer_Tick then finishes the cleanup.
                        if (DateTime.Now.CompareTo(StopTime) >= 0)
                        {
                            // Stop Recording
                            CommResources.GraphRecording = false;
                        }
                    }
                } // end recording graph
            } // end acquisita nuova misura 
        }
        /// <summary>
        /// Formats a value with the number of decimals in FlowrateNdigit: 2 turns 1.23456 into
        /// 1.23. Counts outside 0 to 3 keep the F1 default, and the invariant culture keeps a point
        /// as the decimal separator.
        /// </summary>
        private String FlowUnitConverter(float value)
        {
            String format = "F1";
            double number = value;

            switch (UserInterface.FlowrateNdigit.Value) // No. of decimals
            {
                case 0: format = "F0"; break;
                case 1: format = "F1"; break;
                case 2: format = "F2"; break;
                case 3: format = "F3"; break;
            }

            return number.ToString(format, CultureInfo.InvariantCulture);
        }

        // Initialize comboboxes (grapf) rendering
        private void InitComboBoxes()
        {
            // Grafh secondary unit
            Dictionary<String, Byte> selectUnitGraph = new Dictionary<String, Byte>();
            // Codes 0, 1 and 2 stand for the technical unit, m/s and percent; the spaces in the
            // keys are part of the displayed text.
            selectUnitGraph.Add("User Defined", 0);        // technical unit
            selectUnitGraph.Add("         m/s", 1);
            selectUnitGraph.Add("           %", 2);        // percentage
            this.GraphUnitSelect = new CollectionView(selectUnitGraph);


            // Hours offered for a recording. Choosing 12 zeroes and hides the minutes, so the
            // longest timed recording is 12 h; below that the longest is 6 h 45 min.
            Dictionary<String, double> RecordTimeH = new Dictionary<String, double>(); // Dictionary Hours, containing RecordTimeH
            RecordTimeH.Add("  0  h", 0);
            RecordTimeH.Add("  1  h", 1);
            RecordTimeH.Add("  2  h", 2);
            RecordTimeH.Add("  3  h", 3);
            RecordTimeH.Add("  6  h", 6);
            RecordTimeH.Add(" 12  h", 12);
            this.RecordTimesH = new CollectionView(RecordTimeH);
            graphTime.ItemsSource = this.RecordTimesH;

            // Minutes added to the chosen hours in graphRec_Click; both at 0 together blocks a
            // start.
            Dictionary<String, double> RecordTimeM = new Dictionary<String, double>(); // Dictionary Minutes, containing RecordTimeM
            RecordTimeM.Add("  0  m", 0);
            RecordTimeM.Add("  5  m", 5);
            RecordTimeM.Add(" 10  m", 10);
            RecordTimeM.Add(" 15  m", 15);
            RecordTimeM.Add(" 30  m", 30);
            RecordTimeM.Add(" 45  m", 45);
            this.RecordTimesM = new CollectionView(RecordTimeM);
            graphTimeMin.ItemsSource = this.RecordTimesM;
        }

        // Buttons Events
        private void ResetMaxMin_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the curves makes the next reading seed both max and min.
            MaxFlowValue = 0;
            // Only the max and min lines are cleared; the data series keep their points, and
            // FlowMaxStr and FlowMinStr keep their text until the next reading reseeds them.
            MaxFlow.Clear();
            MinFlowValue = 0;
            MinFlow.Clear();
            DeltaFlowValue = 0;
        }

        /// <summary>
        /// Restarts only a connection that RecordTimer stopped at the end of a recording, then
        /// hides the button again.
        /// </summary>
        private void restartConn_Click(object sender, RoutedEventArgs e)
        {
            if (ConnDisabled)
            {
                ConnEnabled = true;
                Connection.Start();
                restartConn.Visibility = Visibility.Collapsed;
            }
        }
        private void graphZoomOut_Click(object sender, RoutedEventArgs e)
        {
            // Resets both axes to automatic scaling and turns re-scaling in UpdateGraphData back
            // on.
            AutoZoom();
            RefreshOn = true; // Solution with an inverse boolean
            // With a time window set and no recording running, zooming out also pauses acquisition
            // and leaves the buttons as graphPause_Click does outside a recording.
            if (GInterval != 0 && CommResources.GraphRecording == false) // Graph austostart with a fixed timer interval
            {
                // Stop Grapf Timer
                AcquireEnabled = false;
                SelectUnit.IsEnabled = true;
                graphRec.IsEnabled = false;
                graphStart.IsEnabled = true;
                graphLoad.IsEnabled = true;
                graphRestart.IsEnabled = false;
                graphStateBox.Text = (WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("graphStatePause", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture)).ToString();
            }
        }

        private void graphRestart_Click(object sender, RoutedEventArgs e)
        {
            // After confirmation, empties the three flow series and the max and min lines and sets
            // GraphFirstPoint, so the next reading restarts the X axis and GraphStartTime.
            // Temperature, pressure and full-scale points and the shared max and min strings are
            // kept.
            String caption = (WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("gphRestartQuestion", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture)).ToString();
            if (MessageBox.Show((WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("gphRestart", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture)).ToString(),
               caption, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                MinFlowValue = 0;
                MaxFlowValue = 0;
                DeltaFlowValue = 0;
                flowMSCurve.Clear();
                flowPERCCurve.Clear();
                flowTUCurve.Clear();
                MaxFlow.Clear();
                MinFlow.Clear();

                GraphFirstPoint = true;
            }
        }
        /// <summary>
        /// Opens a recorded graph file and hands it to LoadGraphFromFile; the path stays in
        /// OpenedGraph so a unit selector can reload it. LoadGraphFromFile is async void and
        /// returns at its first await, so the titles below are set while the file is still being
        /// read.
        /// </summary>
        private void graphLoad_Click(object sender, RoutedEventArgs e)
        {
            // The dialog starts in the graph folder and offers csv and txt files first, matching
            // where graphRec_Click suggests saving.
            OpenFileDialog openFileDialog = new OpenFileDialog()
            {
                InitialDirectory = CommResources.GraphFolder,               //Directory
                DefaultExt = "." + CommResources.GraphFileType,           //file Extension         
                Filter = "Graph Files(*.csv;*.txt)|*.csv;*.txt|All files(*.*)|*.*", //File Type Filter
            };
            if (openFileDialog.ShowDialog() == true)
            {
                OpenedGraph = openFileDialog.FileName;
                LoadGraphFromFile(OpenedGraph);
                OpenedFileName.Text = Path.GetFileName(OpenedGraph);
                readingsPane.Title.Text = Path.GetFileName(OpenedGraph);
            }
            else graphStateBox.Text = "";
        }
        /// <summary>
        /// Stores the chosen log file name in CommResources and opens GraphDataSelect without
        /// waiting; the import itself starts later from ImportFileTimer_Tick.
        /// </summary>
        private void graphImport_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog()
            {
                InitialDirectory = CommResources.LogsFolder,               //Directory
                DefaultExt = "." + CommResources.LogsFileType,           //file Extension         
                Filter = "Log Files(*.csv;*.txt)|*.csv;*.txt|All files(*.*)|*.*" //File Type Filter
            };
            if (openFileDialog.ShowDialog() == true)
            {
                CommResources.ImportGraphFileName = openFileDialog.FileName;
                new GraphDataSelect { WindowStartupLocation = WindowStartupLocation.CenterScreen }.Show();
            }
            else graphStateBox.Text = "";
        }
        private void ImportFileTimer_Tick(object sender, EventArgs e)
        {
            // ImportGraphFromFile returns at its first await, so the flag is cleared while the
            // file is still being read; clearing it keeps the next tick from starting the same
            // import again.
            if (CommResources.ImportGraphDataOk == true)
            {
                ImportGraphFromFile(CommResources.ImportGraphFileName);
                CommResources.ImportGraphDataOk = false;
            }
        }
        /// <summary>
        /// Imports one column of a log file into flowTUCurve, and for totalizers optionally the
        /// negative total into flowMSCurve, keeping only rows between CommResources.StartGraphTime
        /// and StopGraphTime. The first line tells two layouts apart: a single character means a
        /// separator-led file with a short preamble, anything else means ';'-based columns. As an
        /// async void method its awaits hand control back to the UI thread between lines, so the
        /// bar moves during the import.
        /// </summary>
        private async void ImportGraphFromFile (string file)
        {
            loadingBar.Visibility = Visibility.Visible;
            OpenedFileName.Text = Path.GetFileName(file);
            readingsPane.Title.Text = Path.GetFileName(file);
            // Acquisition stops so live readings cannot mix into the imported series, and
            // GraphLoaded makes GraphStart clear them later. RefreshTimer is stopped below for the
            // same reason, keeping live labels from replacing the import's values.
            AcquireEnabled = false;
            GraphLoaded = true;
            CommResources.GraphRecording = false;

            GraphToolBar.Visibility = Visibility.Visible;
            RecordDataCard.Visibility = Visibility.Collapsed;
            // Grafico
            FlowBox.Visibility = Visibility.Hidden;
            ResetMaxMin.Visibility = Visibility.Hidden;
            ShowFullScale.Visibility = Visibility.Hidden;
            SelectUnit.Visibility = Visibility.Hidden;
            Settings.Visibility = Visibility.Hidden;
            GraphInterval.Visibility = Visibility.Hidden;
            // An empty OpenedGraph keeps the unit selectors from offering to reload a file into
            // this imported view.
            OpenedGraph = String.Empty;
            SelectUnit.IsEnabled = false;

            RecordDataCard.IsEnabled = true;
            StartLoadRecTime.Text = "";
            StopLoadRecTime.Text = "";
            graphStateBox.Text = (WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("loadingMsg", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture)).ToString();
            flowMSCurve.Clear();
            flowPERCCurve.Clear();
            flowTUCurve.Clear();
            MaxFlow.Clear();
            MinFlow.Clear();
            MaxFlowValue = 0;
            MinFlowValue = 0;

            RealTimeTU.Visibility = Visibility.Visible;
            GraphTU.Visibility = Visibility.Hidden;
            FlowMSLabel.Visibility = Visibility.Collapsed;
            FlowTULabel.Visibility = Visibility.Collapsed;
            FlowPERLabel.Visibility = Visibility.Collapsed;
            graphStart.IsEnabled = true;
            graphRec.IsEnabled = false;
            graphStop.IsEnabled = false;
            graphLoad.IsEnabled = true;
            graphRestart.IsEnabled = false;
            flowPERCCurve.IsVisible = false; flowPERCCurve.Label.IsVisible = false;

            // Stop refreshing while importing data
            RefreshTimer.Stop();

            try
            {
                using (StreamReader reader = new StreamReader(file)) // reading the log file
                {
                    StartLoadRecTime.Text = "";
                    // Reading header
                    string line;
                    // An empty file gives null here and Length throws; the outer catch shows the
                    // message and the tail of the method still runs.
                    string header = await reader.ReadLineAsync();
                    char[] Delimiter;
                    bool ImportRun;

                    // A one-character first line is taken as the separator itself, the form the
                    // header writers in this class start their files with.
                    if (header.Length > 0 && header.Length < 2)
                    {
                        // Log file starting with the separator character
                        flowMSCurve.IsVisible = false; flowMSCurve.Label.IsVisible = false;
                        flowTUCurve.IsVisible = true; flowTUCurve.Label.IsVisible = true;
                        Delimiter = new char[header.Length];

                        // Il 1° carattere della stringa è separatore
                        using (StringReader testoSeparatore = new StringReader(header)) { testoSeparatore.Read(Delimiter, 0, 1); }

                        // 3 righe successive non significative
                        await reader.ReadLineAsync();
                        await reader.ReadLineAsync();
                        await reader.ReadLineAsync();
                        // Lines two to four are skipped and the fifth is split into LogFileInfo;
                        // its element 1 is read as a record count in the current culture. Text
                        // that does not convert throws to the outer catch, which shows the message
                        // and skips all data rows.
                        String[] LogFileInfo = (await reader.ReadLineAsync()).Split(Delimiter[0]);
                        double LogNumbers = Convert.ToDouble(LogFileInfo[1]);

                        // Loading bar by number of records or, when unknown, by file size
                        if (LogNumbers == 0)
                        {
                            // Count zero: progress is measured in characters read against the file
                            // size instead of rows.
                            loadingBar.IsIndeterminate = false;
                            loadingBar.Value = 1;
                            loadingBar.Maximum = new FileInfo(file).Length;
                        }
                        else
                        {
                            loadingBar.IsIndeterminate = false;
                            loadingBar.Value = 1;
                            loadingBar.Maximum = LogNumbers;
                        }

                        // Elements 3, 5 and 7 of the info line are used as the unit for flow rate,
                        // totalizers and temperatures; shorter info lines fall back to the fixed
                        // units.
                        switch (CommResources.ImportGraphDataType)
                        {
                            case CommonResources.GraphImportType.FlowrateData:
                                if (LogFileInfo.Length > 3) FlowUnit = LogFileInfo[3];
                                else FlowUnit = "m³/h";
                                flowTUCurve.Label.Text = "Flow rate [ " + FlowUnit + " ]";
                                readingsPane.YAxis.Title.Text = "Flow rate";
                                break;
                            case CommonResources.GraphImportType.TotalizerData:
                                if (LogFileInfo.Length > 5) FlowUnit = LogFileInfo[5];
                                else FlowUnit = "m³";
                                flowTUCurve.Label.Text = "Totalizer Positive [ " + FlowUnit + " ]";
                                readingsPane.YAxis.Title.Text = "Totalizers";
                                // The negative totalizer shares the flow unit and is drawn on
                                // flowMSCurve, which is otherwise hidden for imports.
                                if (CommResources.ImportTotNeg)
                                {
                                    flowMSCurve.IsVisible = true; flowMSCurve.Label.IsVisible = true;
                                    flowMSCurve.Label.Text = "Totalizer Negative [ " + FlowUnit + " ]";
                                }
                                break;
                            case CommonResources.GraphImportType.BoardTempData:
                                flowTUCurve.Label.Text = "Board Temperature";
                                readingsPane.YAxis.Title.Text = "Board Temperature";
                                if (LogFileInfo.Length > 7) FlowUnit = "[ " + LogFileInfo[7] + " ]";
                                else FlowUnit = "[ °C ]";
                                break;
                            case CommonResources.GraphImportType.Aux1Data:
                                flowTUCurve.Label.Text = "Temperature T1";
                                readingsPane.YAxis.Title.Text = "Temperature T1";
                                if (LogFileInfo.Length > 7) FlowUnit = "[ " + LogFileInfo[7] + " ]";
                                else FlowUnit = "[ °C ]";
                                break;
                            case CommonResources.GraphImportType.Aux2Data:
                                flowTUCurve.Label.Text = "Temperature T2";
                                readingsPane.YAxis.Title.Text = "Temperature T2";
                                if (LogFileInfo.Length > 7) FlowUnit = "[ " + LogFileInfo[7] + " ]";
                                else FlowUnit = "[ °C ]";
                                break;
                            case CommonResources.GraphImportType.PressureData:
                                flowTUCurve.Label.Text = "Pressure [bar]";
                                readingsPane.YAxis.Title.Text = "Pressure";
                                FlowUnit = "bar";
                                break;
                        }

                        // Titolo colonne
                        await reader.ReadLineAsync();

                        // Reading each point inside the selected time window
                        ImportRun = true;
                        // The line read just before the loop, the column titles, is skipped. The
                        // loop uses a non-short-circuit &, so after a row past StopGraphTime
                        // clears ImportRun one more line is read before the loop ends.
                        while ((line = await reader.ReadLineAsync()) != null & ImportRun)
                        {
                            String[] items = line.Split(Delimiter[0]);
                            try
                            {
                                // Rows before the window are skipped and reading goes on; the
                                // first row after it ends the import. A row whose date or value
                                // does not parse throws into the empty catch below and is dropped
                                // without a message.
                                DateTime MyDateTime = DateTime.Parse(items[0], graphInvariantCulture);
                                if (MyDateTime < CommResources.StartGraphTime) { ImportRun = true; continue; }
                                if (MyDateTime > CommResources.StopGraphTime) { ImportRun = false; continue; }
                                XDate MyXDate = new XDate(MyDateTime);

                                // Storing start time
                                if (StartLoadRecTime.Text.Equals("")) StartLoadRecTime.Text = MyDateTime.ToShortDateString() + " " + MyDateTime.ToShortTimeString();

                                // Storing stop time
                                StopLoadRecTime.Text = MyDateTime.ToShortDateString() + " " + MyDateTime.ToShortTimeString();

                                double FlowValue = 0;
                                double NegFlowValue = 0;
                                String[] BoardTemp;
                                // The board temperature is in field 9 when the row has more than
                                // 11 fields and in field 8 otherwise, and only the text before the
                                // first space is used. Rows with 8 or fewer fields throw here and
                                // are dropped whatever data type was chosen.
                                if (items.Length > 11) BoardTemp = items[9].Split(' ');
                                else BoardTemp = items[8].Split(' ');

                                // Field indexes per type: 2 flow rate, 3 and 4 positive and
                                // negative totals, 6 and 7 T1 and T2 where an empty cell leaves 0,
                                // and 8 pressure.
                                switch (CommResources.ImportGraphDataType)
                                {
                                    case CommonResources.GraphImportType.FlowrateData:
                                        FlowValue = Convert.ToDouble(items[2], graphInvariantCulture);
                                        break;
                                    case CommonResources.GraphImportType.TotalizerData:
                                        FlowValue = Convert.ToDouble(items[3], graphInvariantCulture);
                                        if (CommResources.ImportTotNeg) NegFlowValue = Convert.ToDouble(items[4], graphInvariantCulture);
                                        break;
                                    case CommonResources.GraphImportType.BoardTempData:
                                        FlowValue = Convert.ToDouble(BoardTemp[0], graphInvariantCulture);
                                        flowTUCurve.Label.Text = "Board Temperature [ " + FlowUnit + " ]";
                                        break;
                                    case CommonResources.GraphImportType.Aux1Data:
                                        if (items[6] != "") FlowValue = Convert.ToDouble(items[6], graphInvariantCulture);
                                        flowTUCurve.Label.Text = "Temperature T1 [ " + FlowUnit + " ]";
                                        break;
                                    case CommonResources.GraphImportType.Aux2Data:
                                        if (items[7] != "") FlowValue = Convert.ToDouble(items[7], graphInvariantCulture);
                                        flowTUCurve.Label.Text = "Temperature T2 [ " + FlowUnit + " ]";
                                        break;
                                    case CommonResources.GraphImportType.PressureData:
                                        FlowValue = Convert.ToDouble(items[8], graphInvariantCulture);
                                        flowTUCurve.Label.Text = "Pressure [ bar ]";
                                        break;
                                }

                                //Get min & max
                                string FlowValueStr = FlowValue.ToString(CultureInfo.InvariantCulture);
                                // Same seeding rule as the live path: an empty max or min curve means
                                // not set. Max and min are kept as float while the curve keeps the
                                // double.
                                if (MaxFlow.NPts == 0) { MaxFlowValue = (float)FlowValue; CommResources.FlowMaxStr = FlowValueStr; }
                                if (MaxFlowValue < (float)FlowValue) { MaxFlowValue = (float)FlowValue; CommResources.FlowMaxStr = FlowValueStr; }
                                MaxFlow.AddPoint((double)MyXDate, MaxFlowValue);
                                if (MinFlow.NPts == 0) { MinFlowValue = (float)FlowValue; CommResources.FlowMinStr = FlowValueStr; }
                                if (MinFlowValue > (float)FlowValue) { MinFlowValue = (float)FlowValue; CommResources.FlowMinStr = FlowValueStr; }
                                MinFlow.AddPoint((double)MyXDate, MinFlowValue);
                                DeltaFlowValue = MaxFlowValue - MinFlowValue;

                                // Adding point
                                flowTUCurve.AddPoint((double)MyXDate, FlowValue);
                                // Negative totals are plotted whenever ImportTotNeg is set, with 0
                                // for data types that never read them.
                                if (CommResources.ImportTotNeg) flowMSCurve.AddPoint((double)MyXDate, NegFlowValue);
                                readingsPane.XAxis.Scale.Max = MyXDate;

                                // Progress bar stepping update
                                if (LogNumbers != 0) loadingBar.Value = loadingBar.Value + 1;
                                else loadingBar.Value = loadingBar.Value + line.Length;
                            }
                            catch { }
                        }
                    }
                    else
                    {
                        // Log file with ';' separated columns
                        flowMSCurve.IsVisible = false; flowMSCurve.Label.IsVisible = false;
                        // Same seeding rule for max and min as the first layout; the extremes are
                        // zeroed here and the curves were cleared above, so the first in-window
                        // row seeds them.
                        flowTUCurve.IsVisible = true; flowTUCurve.Label.IsVisible = true;
                        MaxFlowValue = 0;
                        MinFlowValue = 0;

                        int DataIndex;
                        int FlowIndex;
                        int TotPosIndex;
                        int TotNegIndex;
                        int TempIndex;
                        String[] Columns;
                        // An empty first line selects the quoted layout. Splitting on quote, ';'
                        // and backslash turns two quoted fields a and b into empty, a, empty,
                        // empty, b, empty, so column k lands at index 3k+1: 10, 13, 16, 19 and 22
                        // are columns 3, 4, 5, 6 and 7.
                        if (header.Length == 0)
                        {
                            // Quoted columns after an empty first line
                            Columns = (await reader.ReadLineAsync()).Split(';');
                            Delimiter = new char[] { '"', ';', '\\', '"' };
                            DataIndex = 19;
                            FlowIndex = 10;
                            TotPosIndex = 13;
                            TotNegIndex = 16;
                            TempIndex = 22;
                        }
                        else
                        {
                            // Plain layout: the first line is the column-title row and fields are
                            // split on ';' only, so the indexes are column numbers.
                            Columns = header.Split(';');
                            Delimiter = new char[] { ';' };
                            DataIndex = 4;
                            FlowIndex = 0;
                            TotPosIndex = 1;
                            TotNegIndex = 2;
                            TempIndex = 5;
                        }

                        // Only flow rate, totalizers and board temperature have columns in this
                        // layout; for any other chosen type every row is plotted as 0 and the
                        // legend keeps its earlier text.
                        switch (CommResources.ImportGraphDataType)
                        {
                            case CommonResources.GraphImportType.FlowrateData:
                                flowTUCurve.Label.Text = "Flow rate [ m³/h ]";
                                FlowUnit = "m³/h";
                                readingsPane.YAxis.Title.Text = "Flow rate";
                                break;
                            case CommonResources.GraphImportType.TotalizerData:
                                flowTUCurve.Label.Text = "Totalizer Positive [ m³ ]";
                                FlowUnit = "m³";
                                readingsPane.YAxis.Title.Text = "Totalizers";
                                if (CommResources.ImportTotNeg)
                                {
                                    flowMSCurve.IsVisible = true; flowMSCurve.Label.IsVisible = true;
                                    flowMSCurve.Label.Text = "Totalizer Negative [ m³ ]";
                                }
                                break;
                            case CommonResources.GraphImportType.BoardTempData:
                                flowTUCurve.Label.Text = "Board Temperature [ °C ]";
                                FlowUnit = "°C";
                                readingsPane.YAxis.Title.Text = "Board temperature";
                                break;
                        }

                        try
                        {
                            if (Columns.Length != 0)
                            {
                                // Loading bar by file size
                                loadingBar.IsIndeterminate = false;
                                loadingBar.Value = 1;
                                // In this layout progress is always measured in characters against
                                // the file size.
                                loadingBar.Maximum = new FileInfo(file).Length;

                                // Reading each point inside the selected time window
                                ImportRun = true;
                                while ((line = await reader.ReadLineAsync()) != null & ImportRun)
                                {
                                    String[] items = line.Split(Delimiter);
                                    try
                                    {
                                        DateTime MyDateTime;
                                        // The delimiter length tells the layouts apart: in the
                                        // plain one the date text is built from field 4, a space
                                        // and field 3; in the quoted one field 19 holds the whole
                                        // date.
                                        if (Delimiter.Length == 1) MyDateTime = DateTime.Parse(items[DataIndex] + " " + items[DataIndex - 1], graphInvariantCulture);
                                        else MyDateTime = DateTime.Parse(items[DataIndex], graphInvariantCulture);
                                        if (MyDateTime < CommResources.StartGraphTime) { ImportRun = true; continue; }
                                        if (MyDateTime > CommResources.StopGraphTime) { ImportRun = false; continue; }
                                        XDate MyXDate = new XDate(MyDateTime);

                                        // Storing start time
                                        if (StartLoadRecTime.Text.Equals("")) StartLoadRecTime.Text = MyDateTime.ToShortDateString() + " " + MyDateTime.ToShortTimeString();

                                        // Storing stop time
                                        StopLoadRecTime.Text = MyDateTime.ToShortDateString() + " " + MyDateTime.ToShortTimeString();

                                        double FlowValue = 0;
                                        double NegFlowValue = 0;
                                        switch (CommResources.ImportGraphDataType)
                                        {
                                            case CommonResources.GraphImportType.FlowrateData:
                                                // Decimal commas are turned into points before
                                                // parsing with the invariant culture.
                                                FlowValue = Convert.ToDouble(items[FlowIndex].Replace(',', '.'), graphInvariantCulture);
                                                break;
                                            case CommonResources.GraphImportType.TotalizerData:
                                                FlowValue = Convert.ToDouble(items[TotPosIndex].Replace(',', '.'), graphInvariantCulture);
                                                if (CommResources.ImportTotNeg) NegFlowValue = Convert.ToDouble(items[TotNegIndex].Replace(',', '.'), graphInvariantCulture);
                                                break;
                                            case CommonResources.GraphImportType.BoardTempData:
                                                FlowValue = Convert.ToDouble(items[TempIndex].Replace(',', '.'), graphInvariantCulture);
                                                break;
                                        }

                                        //Get min & max
                                        string FlowValueStr = FlowValue.ToString(CultureInfo.InvariantCulture);
                                        if (MaxFlow.NPts == 0) { MaxFlowValue = (float)FlowValue; CommResources.FlowMaxStr = FlowValueStr; }
                                        if (MaxFlowValue < (float)FlowValue) { MaxFlowValue = (float)FlowValue; CommResources.FlowMaxStr = FlowValueStr; }
                                        MaxFlow.AddPoint((double)MyXDate, MaxFlowValue);
                                        if (MinFlow.NPts == 0) { MinFlowValue = (float)FlowValue; CommResources.FlowMinStr = FlowValueStr; }
                                        if (MinFlowValue > (float)FlowValue) { MinFlowValue = (float)FlowValue; CommResources.FlowMinStr = FlowValueStr; }
                                        MinFlow.AddPoint((double)MyXDate, MinFlowValue);
                                        DeltaFlowValue = MaxFlowValue - MinFlowValue;

                                        // Adding point
                                        flowTUCurve.AddPoint((double)MyXDate, FlowValue);
                                        if (CommResources.ImportTotNeg) flowMSCurve.AddPoint((double)MyXDate, NegFlowValue);
                                        readingsPane.XAxis.Scale.Max = MyXDate;

                                        // Progress bar stepping update
                                        loadingBar.Value = loadingBar.Value + line.Length;
                                    }
                                    catch { }
                                }
                            }
                        }
                        catch { }
                    }
                }
            }
            catch (Exception Ex) { MessageBox.Show(Ex.Message); }

            // Redraws once after all rows; the auto-zoom is skipped if the user zoomed while the
            // import ran.
            graphControl.Invalidate();
            if (RefreshOn) AutoZoom();

            // Finding Log File name
            Int32 CutIndex;
            // The state box shows the path from the first occurrence of Log onward, which can
            // begin inside a folder name, or just Log File when the text is absent.
            CutIndex = file.IndexOf("Log");
            if (CutIndex == -1) graphStateBox.Text = "Log File";
            else graphStateBox.Text = file.Substring(CutIndex);

            // Writing values Max, Min and DeltaFlow
            MaxValueLabel.Text = MaxFlowValue.ToString("F3") + " " + FlowUnit;
            // The labels use the final extremes with three decimals in the current culture and the
            // unit chosen above.
            MinValueLabel.Text = MinFlowValue.ToString("F3") + " " + FlowUnit;
            DeltaValueLabel.Text = DeltaFlowValue.ToString("F3") + " " + FlowUnit;

            // Stop animation when import data complete 
            loadingBar.Visibility = Visibility.Collapsed;
            RecordDataCard.Visibility = Visibility.Visible; // Enable Option Record Data after the grapf imported in all other cases (not imported do not expose)
        }

        /// <summary>
        /// Returns to live plotting from a paused, loaded or imported view; see GraphStart.
        /// </summary>
        private void graphStart_Click(object sender, RoutedEventArgs e) { GraphStart(); }

        /// <summary>
        /// Stops plotting. During a recording GraphRecording stays true and RecordingPaused is set,
        /// so graphRec resumes it; rows are only written for plotted readings, so none are written
        /// while paused and the StopTime test waits too, while RecordTimer keeps moving the bar.
        /// </summary>
        private void graphPause_Click(object sender, RoutedEventArgs e)
        {
            AcquireEnabled = false;
            if (CommResources.GraphRecording) // Recording to be aborted, don't go on the Graph acquisition
            {
                RecordingPaused = true;
                graphRec.IsEnabled = true;
                graphStart.IsEnabled = false;
                graphStateBox.Text = (WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("graphStateRecPause", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture)).ToString();
            }
            else
            {
                SelectUnit.IsEnabled = true;
                graphRec.IsEnabled = false;
                graphStart.IsEnabled = true;
                graphLoad.IsEnabled = true;
                graphRestart.IsEnabled = false;
                graphStateBox.Text = (WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("graphStatePause", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture)).ToString();
            }
        }
        /// <summary>
        /// Asks for confirmation only while recording. It ends the recording and stops RecordTimer
        /// itself, so the end branch of RecordTimer_Tick does not run and the connection is never
        /// closed from here.
        /// </summary>
        private void graphStop_Click(object sender, RoutedEventArgs e)
        {
            if (CommResources.GraphRecording)
            {
                if (MessageBox.Show("Are you sure?", "Stop Recording", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No) return;
            }

            CommResources.GraphRecording = false;
            RecordCircle.Visibility = Visibility.Hidden;
            RecordCircleShow = false;
            RecordTimer.Stop();

            graphStart.IsEnabled = false;
            graphLoad.IsEnabled = true;
            graphStop.IsEnabled = false;
            graphRec.IsEnabled = true;
            graphLoad.IsEnabled = true;
            graphRestart.IsEnabled = true;
            loadingBar.Visibility = Visibility.Collapsed;
            graphTime.IsEnabled = true;
            graphTimeMin.IsEnabled = true;

            RecordDataCard.IsEnabled = false;
            StartLoadRecTime.Text = "";
            StopLoadRecTime.Text = "";
            graphStateBox.Text = (WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("graphStateRun", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture)).ToString();
        }
        /// <summary>
        /// One button with three outcomes: resume a paused recording, end a running one early, or
        /// start a new one after a save dialog.
        /// </summary>
        private void graphRec_Click(object sender, RoutedEventArgs e)
        {
            // Il recording sta andando -> l'utente vuole fermarlo.
            if (CommResources.GraphRecording)
            {
                // Resuming only needs AcquireEnabled back on; the file, StartTime and StopTime are
                // unchanged.
                if (RecordingPaused)
                {
                    SelectUnit.IsEnabled = false;
                    graphRec.IsEnabled = false;
                    RecordingPaused = false;
                    AcquireEnabled = true;
                    graphStateBox.Text = (WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("graphStateRecord", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture)).ToString();
                }
                else // Record and Pause mode aborted
                {
                    // Ending early records the stop time; the next RecordTimer tick sees
                    // GraphRecording false and restores the buttons.
                    StopRecTime.Content = DateTime.Now.ToString("MM/dd/yyyy HH:mm.ss");
                    CommResources.GraphRecording = false;
                    SelectUnit.IsEnabled = true;
                    graphTime.IsEnabled = true;
                    graphTimeMin.IsEnabled = true;
                }

                graphStart.IsEnabled = false;
            }

            // Il recording non sta andando -> l'utente vuole avviarlo.
            else
            {
                //1) vedere se il valore di durata di registrazione è diverso da 0
                if (GraphTimeSetHours == 0 && GraphTimeSetMin == 0) // Se nessuno dei due e diverso da 0, record non va avviato
                {
                    // Both combo boxes at zero block the start, even with nonstop mode ticked.
                    UserInterface.ShowSystemMSG("Please Select Recording Time");
                    return;
                }
                //2) continuare "normalmente" (mettendo graphStart su and spostamento layout)
                AcquireEnabled = true;
                GraphStarted = true; // Set Boolean per show corret From mode 'GRAPF' or Rec mode 'Flow'
                RealTimeTU.Visibility = Visibility.Visible;
                GraphTU.Visibility = Visibility.Hidden;
                FlowMSLabel.Visibility = Visibility.Visible;
                FlowTULabel.Visibility = Visibility.Visible;
                FlowPERLabel.Visibility = Visibility.Visible;

                // Mantieni la visibilità dei grafici
                if (flowMSCurveVisible == true) flowMSCurve.IsVisible = true;
                if (flowTUCurveVisible == true) flowTUCurve.IsVisible = true;
                if (flowPERCCurveVisible == true) flowPERCCurve.IsVisible = true;

                SaveFileDialog Dialog = new SaveFileDialog();
                Dialog.OverwritePrompt = true;
                Dialog.InitialDirectory = CommResources.GraphFolder;
                Dialog.DefaultExt = "." + CommResources.GraphFileType;
                // The suggested file name takes the converter id from whichever side is connected
                // plus the current time; hh in the pattern is the 12-hour hour.
                if (Connection.ModbusRunning) // Modbus connection
                    Dialog.FileName = String.Format("Graph_{0}_{1}", MC608.Instance.ConverterID.ValAsString, DateTime.Now.ToString("yyyyMMddhhmmss"));
                else // USB connection
                    Dialog.FileName = String.Format("Graph_{0}_{1}", UserInterface.ConverterId.ValAsString, DateTime.Now.ToString("yyyyMMddhhmmss"));
                Dialog.Filter = CommResources.GraphFileType + " file (*." + CommResources.GraphFileType + ")| *." + CommResources.GraphFileType + "| All files (*.*)|*.*";
                // Cancelling the dialog leaves live acquisition running but starts no recording.
                if (Dialog.ShowDialog() == true)
                {
                    saveFilePath = Dialog.FileName;

                    //Set start time and timer stop time
                    StartTime = DateTime.Now;
                    // StopTime is start plus the chosen hours and minutes: 2 h and 15 min end 8100
                    // s later, and RecordTimeSec holds those 8100 s as the bar maximum, so with
                    // one tick per second the bar fills as StopTime arrives. In nonstop mode the
                    // bar is switched to indeterminate on the first tick.
                    StopTime = StartTime.AddHours(GraphTimeSetHours);
                    StopTime = StopTime.AddMinutes(GraphTimeSetMin);
                    RecordTimeSec = GraphTimeSetHours * 3600 + GraphTimeSetMin * 60; // Variabile per progess bar: informazione nella progress bar intera graphTime ma secondi
                    loadingBar.Visibility = Visibility.Visible;
                    loadingBar.IsIndeterminate = false;
                    loadingBar.Value = 1;
                    loadingBar.Maximum = RecordTimeSec;
                    StartRecTime.Content = StartTime.ToString("MM/dd/yyyy HH:mm.ss");
                    if (GraphNonStop)
                    {
                        StopRecTime.Content = "?";
                    }
                    else
                    {
                        StopRecTime.Content = StopTime.ToString("MM/dd/yyyy HH:mm.ss");
                    }

                    //Writing csv header in the new file
                    try
                    {
                        // A new StreamWriter overwrites the chosen file with the five preamble
                        // lines; the reading handlers append the data rows later.
                        using (StreamWriter Writer = new StreamWriter(saveFilePath))
                        {
                            if (Connection.ModbusRunning) // Connessione MODBUS attiva
                            {
                                WriteGraphHeaderModbus(Writer);
                            }
                            else // Connessione USB attiva
                            {
                                WriteGraphHeader(Writer);
                            }
                        }
                    }
                    catch (Exception Ex)
                    {
                        MessageBox.Show(Ex.Message);
                    }
                    SelectUnit.IsEnabled = false;
                    graphStart.IsEnabled = false;
                    graphStop.IsEnabled = true;
                    graphRec.IsEnabled = false;
                    graphLoad.IsEnabled = false;
                    graphRestart.IsEnabled = false;
                    graphTime.IsEnabled = false;
                    graphTimeMin.IsEnabled = false;
                    // Rows are only appended once this is true, which happens after the header
                    // above has been written.
                    CommResources.GraphRecording = true;
                    RecordTimer.Start();
                    graphStateBox.Text = (WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("graphStateRecord", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture)).ToString();
                }
            }
        }
        private void WriteGraphHeader(StreamWriter writer)
        {
            UIElements CVUserInterface = UserInterface;
            PelneTia.ReadOnlyParameters CVROPars = DeviceMeasures;

            writer.WriteLine(CommResources.GraphSeparator);
            writer.WriteLine("Converter " + CVUserInterface.DeviceName.ValAsString + " " + "[s/n:" + CVUserInterface.ConverterId.ValAsString + "]" + " " +
                              "[fw v." + CVROPars.FwVersion.Value.ToString("D2") + "." + CVROPars.FwRevision.Value.ToString("D2") + "].");
            writer.WriteLine("Sensor " + CVUserInterface.SensorModel.ValAsString + " " + "[s/n:" + CVUserInterface.SensorId.ValAsString + "]" + ".");
            writer.WriteLine("File created on " + DateTime.Now + " by " + Assembly.GetExecutingAssembly().GetName().Name + " v." + Assembly.GetExecutingAssembly().GetName().Version.ToString().Substring(0, 5) + ".");
            var header = "Date" + CommResources.GraphSeparator +
                         "m/s" + CommResources.GraphSeparator +
                         CommResources.ParDescripionToUnitConverter(CVUserInterface.FlowrateTechUnit.ValAsString) + "/" + CommResources.ParDescripionToUnitConverter(CVUserInterface.FlowrateTimeBase.ValAsString) + CommResources.GraphSeparator +
                         "%";
            if (UserInterface.ProbeT1_Enabled) header += CommResources.GraphSeparator + "T1 [°C]";
            else header += CommResources.GraphSeparator;
            if (UserInterface.ProbeT2_Enabled) header += CommResources.GraphSeparator + "T2 [°C]";
            else header += CommResources.GraphSeparator;
            if (UserInterface.PressureOption.Value == 1) header += CommResources.GraphSeparator + "Pressure [bar]";
            else header += CommResources.GraphSeparator;

            writer.WriteLine(header);
        }
        /// <summary>
        /// Variant of the preamble for the Modbus path. The T1, T2 and pressure titles are always
        /// empty, matching its four-field rows, so a loaded file from this path shows no
        /// temperature or pressure series.
        /// </summary>
        private void WriteGraphHeaderModbus(StreamWriter writer)
        {
            CyvaLio.Modbus.MC608 MC608I = MC608.Instance;

            writer.WriteLine(CommResources.GraphSeparator);
            writer.WriteLine("Converter " + MC608I.ConverterModel.ValAsString + " " + "[s/n:" + MC608I.ConverterID.ValAsString + "]" + " " +
                              "[fw v." + MC608I.FwVersion.ValAsString + "." + MC608I.FwRevision.ValAsString + "].");
            writer.WriteLine("Sensor " + MC608I.SensorModel.ValAsString + " " + "[s/n:" + MC608I.SensorId.ValAsString + "]" + ".");
            writer.WriteLine("File created on " + DateTime.Now + " by " + Assembly.GetExecutingAssembly().GetName().Name + " v." + Assembly.GetExecutingAssembly().GetName().Version.ToString().Substring(0, 5) + ".");
            var header = "Date" + CommResources.GraphSeparator +
                         "m/s" + CommResources.GraphSeparator +
                         UserInterface.FlowRateUnit_UI + CommResources.GraphSeparator +
                         "%" + CommResources.GraphSeparator +
                         CommResources.GraphSeparator + // no temperature probe
                         CommResources.GraphSeparator;  // no pressure probe
            writer.WriteLine(header);
        }
        /// <summary>
        /// Switches the control to live plotting: shows the live tools, clears all series only when
        /// a file was loaded, reapplies the stored series visibility, clears the recording flag and
        /// restarts RefreshTimer, which the loaders stop.
        /// </summary>
        private void GraphStart()
        {
            //Layout Card
            GraphControlCard.Visibility = Visibility.Visible;
            RecordDataCard.Visibility = Visibility.Hidden;
            // Grafico
            FlowBox.Visibility = Visibility.Visible;
            ResetMaxMin.Visibility = Visibility.Visible;
            ShowFullScale.Visibility = Visibility.Visible;
            SelectUnit.Visibility = Visibility.Visible;
            Settings.Visibility = Visibility.Visible;
            GraphInterval.Visibility = Visibility.Visible;

            readingsPane.Title.Text = "Realtime Graph";
            readingsPane.YAxis.Title.Text = "Values";
            flowMSCurve.Label.Text = "Flow rate [m/s]";

            AcquireEnabled = true;
            GraphStarted = true; // The graph has started, on Flow per rec change, of mode

            //Clear curve if it's imported
            if (GraphLoaded)
            {
                MinFlowValue = 0;
                MaxFlowValue = 0;
                DeltaFlowValue = 0;
                flowMSCurve.Clear();
                flowPERCCurve.Clear();
                flowTUCurve.Clear();
                MaxFlow.Clear();
                MinFlow.Clear();
                TempT1Curve.Clear();
                TempT2Curve.Clear();
                PressureCurve.Clear();

                // Start a new Graph
                GraphFirstPoint = true; // First point on new graph...
                GraphLoaded = false; // No graph loaded on startup
                SelectUnit.IsEnabled = true;
            }

            // Starting live mode always leaves the recording flag off.
            CommResources.GraphRecording = false;

            //Zoom & Graphic Setting
            RealTimeTU.Visibility = System.Windows.Visibility.Visible;
            GraphTU.Visibility = System.Windows.Visibility.Hidden;
            FlowMSLabel.Visibility = System.Windows.Visibility.Visible;
            FlowTULabel.Visibility = System.Windows.Visibility.Visible;
            FlowPERLabel.Visibility = System.Windows.Visibility.Visible;

            ShowSelectedCurve(flowMSCurveVisible, flowTUCurveVisible, flowPERCCurveVisible, tempT1CurveVisible, tempT2CurveVisible, pressureCurveVisible);

            // Autozoom
            AutoZoom();

            graphStart.IsEnabled = false;
            graphStop.IsEnabled = false;
            graphRec.IsEnabled = false;
            graphLoad.IsEnabled = true;
            graphRestart.IsEnabled = true;

            graphStateBox.Text = (WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("graphStateRun", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture)).ToString();

            // records new graph
            RecordDataCard.IsEnabled = false; // Blocca grafico vecchio, partito il nuovo
            StartLoadRecTime.Text = ""; // reset Data nuovo grafico
            StopLoadRecTime.Text = "";

            // Reset label Record date/time
            StartRecTime.Content = "";
            StopRecTime.Content = "";

            // Clear Y Axis and grapf Legend
            graphControl.AxisChange();
            graphControl.Invalidate();

            // Start refresh
            RefreshTimer.Start();
        }
        /// <summary>
        /// Returns every scale setting on both axes to automatic and recomputes. This undoes a user
        /// zoom and the fixed X minimum and maximum set by the reading handlers, until the next
        /// reading sets them again.
        /// </summary>
        public void AutoZoom()
        {
            readingsPane.XAxis.Scale.MinAuto = true;
            readingsPane.XAxis.Scale.MaxAuto = true;
            readingsPane.XAxis.Scale.MajorStepAuto = true;
            readingsPane.XAxis.Scale.MinorStepAuto = true;
            readingsPane.XAxis.Scale.MagAuto = true;
            readingsPane.XAxis.CrossAuto = true;

            readingsPane.YAxis.Scale.MinAuto = true;
            readingsPane.YAxis.Scale.MaxAuto = true;
            readingsPane.YAxis.Scale.MajorStepAuto = true;
            readingsPane.YAxis.Scale.MinorStepAuto = true;
            readingsPane.YAxis.Scale.MagAuto = true;
            readingsPane.YAxis.Scale.FormatAuto = true;
            readingsPane.YAxis.CrossAuto = true;

            graphControl.AxisChange();
            graphControl.Refresh();
        }
        /// <summary>
        /// Reads a file in the recording format back into the flow, temperature and pressure
        /// series. Rows are gathered into lists and added to the curves after the last line, and
        /// the max and min lines are rebuilt from the tu column. Like the importer it is async
        /// void, so callers continue at its first await.
        /// </summary>
        private async void LoadGraphFromFile(string file)
        {
            // Acquisition stops so live readings do not mix into the loaded series; GraphLoaded
            // makes GraphStart clear them later.
            AcquireEnabled = false;
            GraphLoaded = true;
            CommResources.GraphRecording = false;

            SelectUnit.IsEnabled = true;
            GraphControlCard.Visibility = Visibility.Visible;
            RecordDataCard.Visibility = Visibility.Collapsed;
            ResetMaxMin.Visibility = Visibility.Hidden;
            GraphInterval.Visibility = Visibility.Hidden;
            SelectUnit.Visibility = Visibility.Visible;
            ShowFullScale.Visibility = Visibility.Visible;
            Settings.Visibility = Visibility.Hidden;
            graphStart.IsEnabled = true;
            graphRec.IsEnabled = false;
            graphStop.IsEnabled = false;
            graphLoad.IsEnabled = true;
            graphRestart.IsEnabled = false;

            flowMSCurve.Clear();
            flowPERCCurve.Clear();
            flowTUCurve.Clear();

            TempT1Curve.Clear();
            TempT2Curve.Clear();
            PressureCurve.Clear();
            MaxFlow.Clear();
            MinFlow.Clear();
            MaxFlowValue = 0;
            MinFlowValue = 0;
            DeltaFlowValue = 0;

            RecordDataCard.IsEnabled = true; // Abilita forze importante da tabella
            StartLoadRecTime.Text = "";
            StopLoadRecTime.Text = "";
            graphStateBox.Text = (WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("loadingMsg", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture)).ToString(); // "Loading. Please wait...";

            // Stop refreshing while loading data
            RefreshTimer.Stop();
            try
            {
                using (StreamReader reader = new StreamReader(file)) // reading the graph file
                {
                    StartLoadRecTime.Text = "";

                    // Reading header
                    string line;
                    // The first line is the separator line and only its first character is kept as
                    // the delimiter. A file with no lines makes Length throw into the outer catch.
                    string header = await reader.ReadLineAsync();
                    char[] Delimiter = new char[header.Length];

                    // Il 1° carattere della stringa è separatore
                    using (StringReader testoSeparatore = new StringReader(header)) { testoSeparatore.Read(Delimiter, 0, 1); }

                    // 3 righe successive non significative
                    await reader.ReadLineAsync();
                    await reader.ReadLineAsync();
                    await reader.ReadLineAsync();
                    // The fifth line holds the column titles.
                    string TempLine = await reader.ReadLineAsync();// Titolo colonne
                    String[] LogFileInfo = TempLine.Split(Delimiter[0]);

                    try
                    {
                        // For files in the recording format, element 1 of the title line is m/s,
                        // which does not convert, so the catch switches the bar to indeterminate;
                        // a numeric element 1 is used as the expected row count.
                        var LogNumbers = Convert.ToDouble(LogFileInfo[1]);

                        // Setting stato barra avanzamento importazione
                        loadingBar.Visibility = Visibility.Visible;
                        loadingBar.IsIndeterminate = false;
                        loadingBar.Maximum = LogNumbers; loadingBar.Value = 0;
                    }
                    catch // no records on LogFileInfo[1]
                    {
                        loadingBar.Visibility = Visibility.Visible;
                        loadingBar.IsIndeterminate = true;
                    }

                    // Graph Setting
                    RealTimeTU.Visibility = System.Windows.Visibility.Hidden;
                    // GraphTU replaces RealTimeTU to show the file's unit; all series are hidden
                    // next and shown again once the titles tell which columns exist.
                    GraphTU.Visibility = System.Windows.Visibility.Visible;

                    //Graph Flow show on First Visibility
                    ShowSelectedCurve(false, false, false, false, false, false);

                    //Init variable for min/max text block
                    MaxFlowValue = 0; MinFlowValue = 0; DeltaFlowValue = 0;
                    GraphTU.Content = "-/-";

                    String[] TabLabel;
                    // An empty title line means no titles: the unit stays -/- and the presence
                    // flags keep their previous values.
                    if (TempLine.Equals(String.Empty)) TabLabel = null; // Tabella non presente, csv importato (No tabella != tabella vuota)
                    else
                    {
                        TabLabel = TempLine.Split(Delimiter[0]);
                        GraphTU.Content = TabLabel[2];
                        flowTUCurve.Label.Text = "Flow rate [ " + GraphTU.Content.ToString() + " ]";

                        // Temperature & Pressure present or not on the Grapf
                        FileTempT1Presence = false;
                        FileTempT2Presence = false;
                        FilePressurePresence = false;
                        // A title cell is empty when that probe or option was off during the
                        // recording, so an empty cell means the column holds no data. A title line
                        // with fewer than seven cells throws to the outer catch.
                        if (TabLabel[4] != "") FileTempT1Presence = true;
                        if (TabLabel[5] != "") FileTempT2Presence = true;
                        if (TabLabel[6] != "") FilePressurePresence = true;
                    }

                    //Graph Flow show on First Visibility
                    ShowSelectedCurve(flowMSCurveVisible, flowTUCurveVisible, flowPERCCurveVisible, FileTempT1Presence, FileTempT2Presence, FilePressurePresence);

                    List<GraphPoint> MSCurveDataPoints = new List<GraphPoint>(); // List to store graph points (Flow MS) before plotting all the points at once with AddPoint
                    List<GraphPoint> TUCurveDataPoints = new List<GraphPoint>(); // List to store graph points (Flow TU) before plotting all the points at once with AddPoint
                    List<GraphPoint> PERCurveDataPoints = new List<GraphPoint>(); // List to store graph points (Flow PER) before plotting all the points at once with AddPoint
                    List<GraphPoint> T1CurveDataPoints = new List<GraphPoint>(); // List to store graph points (Temperature) before plotting all the points at once with AddPoint
                    List<GraphPoint> T2CurveDataPoints = new List<GraphPoint>(); // List to store graph points (Temperature) before plotting all the points at once with AddPoint
                    List<GraphPoint> PRSCurveDataPoints = new List<GraphPoint>(); // List to store graph points (Pressure) before plotting all the points at once with AddPoint
                    List<GraphPoint> MinFlowPoints = new List<GraphPoint>(); // List to store each max/min value as per the data has added
                    List<GraphPoint> MaxFlowPoints = new List<GraphPoint>();

                    // Reading each point until is not null
                    while ((line = await reader.ReadLineAsync()) != null)
                    {
                        //Progress bar stepping update
                        loadingBar.Value = loadingBar.Value + 1;
                        // Create SeriesPoint while reading each line: one for date value, one for flow rate value
                        String[] items = line.Split(Delimiter[0]);
                        // Lines with an empty first field, such as blank lines, are skipped, and
                        // any row whose fields do not parse is dropped by the empty catch; the
                        // progress bar still counts every line.
                        if (items[0] != null && items[0] != String.Empty && items[0] != "")// Serve solo parche qualche record non e completo
                        {
                            try
                            {
                                // Dates are parsed with the invariant culture, the same one the
                                // recording handlers wrote them with.
                                DateTime MyDateTime = DateTime.Parse(items[0], graphInvariantCulture);
                                XDate MyXDate = new XDate(MyDateTime);
                                // Storing start time                               
                                if (StartLoadRecTime.Text.Equals("")) StartLoadRecTime.Text = MyDateTime.ToShortDateString() + " " + MyDateTime.ToShortTimeString();

                                //Storing stop time
                                StopLoadRecTime.Text = MyDateTime.ToShortDateString() + " " + MyDateTime.ToShortTimeString();

                                //Storing values
                                double MSFlow = Convert.ToDouble(items[1], graphInvariantCulture);
                                double FlowValue = Convert.ToDouble(items[2], graphInvariantCulture);
                                double PERFlow = Convert.ToDouble(items[3], graphInvariantCulture);
                                MSCurveDataPoints.Add(new GraphPoint { Date = MyXDate, Point = MSFlow });
                                TUCurveDataPoints.Add(new GraphPoint { Date = MyXDate, Point = FlowValue });
                                PERCurveDataPoints.Add(new GraphPoint { Date = MyXDate, Point = PERFlow });
                                if (FileTempT1Presence == true)
                                {
                                    double T1Value = Convert.ToDouble(items[4], graphInvariantCulture);
                                    T1CurveDataPoints.Add(new GraphPoint { Date = MyXDate, Point = T1Value });
                                }
                                if (FileTempT2Presence == true)
                                {
                                    double T2Value = Convert.ToDouble(items[5], graphInvariantCulture);
                                    T2CurveDataPoints.Add(new GraphPoint { Date = MyXDate, Point = T2Value });
                                }
                                if (FilePressurePresence == true)
                                {
                                    double PResValue = Convert.ToDouble(items[6], graphInvariantCulture);
                                    PRSCurveDataPoints.Add(new GraphPoint { Date = MyXDate, Point = PResValue });
                                }

                                //Get min & max
                                if (MaxFlowPoints.Count == 0) { MaxFlowValue = (float)FlowValue; }
                                // Max and min are seeded from the list counts because the curves
                                // stay empty until after the loop. Values 4, 6, 1 give max points
                                // 4, 6, 6 and min points 4, 4, 1.
                                if (MaxFlowValue < (float)FlowValue) { MaxFlowValue = (float)FlowValue; }
                                MaxFlowPoints.Add(new GraphPoint { Date = MyXDate, Point = MaxFlowValue });
                                if (MinFlowPoints.Count == 0) { MinFlowValue = (float)FlowValue; }
                                if (MinFlowValue > (float)FlowValue) { MinFlowValue = (float)FlowValue; }
                                MinFlowPoints.Add(new GraphPoint { Date = MyXDate, Point = MinFlowValue });
                                DeltaFlowValue = MaxFlowValue - MinFlowValue;
                            }
                            catch { }
                        }
                    }

                    //Adding all points stored in the list
                    foreach (GraphPoint T in MSCurveDataPoints)
                    {
                        flowMSCurve.AddPoint((double)T.Date, T.Point);
                    }
                    foreach (GraphPoint T in TUCurveDataPoints)
                    {
                        flowTUCurve.AddPoint((double)T.Date, T.Point);
                    }
                    foreach (GraphPoint T in PERCurveDataPoints)
                    {
                        flowPERCCurve.AddPoint((double)T.Date, T.Point);
                    }
                    if (FileTempT1Presence == true)
                    {
                        foreach (GraphPoint T in T1CurveDataPoints)
                        {
                            TempT1Curve.AddPoint((double)T.Date, T.Point);
                        }
                    }
                    if (FileTempT2Presence == true)
                    {
                        foreach (GraphPoint T in T2CurveDataPoints)
                        {
                            TempT2Curve.AddPoint((double)T.Date, T.Point);
                        }
                    }
                    if (FilePressurePresence == true)
                    {
                        foreach (GraphPoint T in PRSCurveDataPoints)
                        {
                            PressureCurve.AddPoint((double)T.Date, T.Point);
                        }
                    }
                    foreach (GraphPoint T in MaxFlowPoints)
                    {
                        MaxFlow.AddPoint((double)T.Date, T.Point);
                    }
                    foreach (GraphPoint T in MinFlowPoints)
                    {
                        MinFlow.AddPoint((double)T.Date, T.Point);
                    }
                }
            }
            catch (Exception Ex) { MessageBox.Show(Ex.Message); }

            // AutoZoom runs here regardless of RefreshOn, unlike the importer.
            graphControl.Invalidate();
            AutoZoom();

            //Finding Log File name
            Int32 cutIndex;
            // Same naming rule as the importer, looking for Graph, the prefix graphRec_Click
            // suggests for new recordings.
            cutIndex = file.IndexOf("Graph");
            if (cutIndex == -1) graphStateBox.Text = "Graph File";
            else graphStateBox.Text = file.Substring(cutIndex);

            // Writing values Max, Min and DeltaFlow
            MaxValueLabel.Text = MaxFlowValue.ToString("F3") + " " + GraphTU.Content.ToString();
            // The labels use the unit from the title row, or -/- when the file had none.
            MinValueLabel.Text = MinFlowValue.ToString("F3") + " " + GraphTU.Content.ToString();
            DeltaValueLabel.Text = DeltaFlowValue.ToString("F3") + " " + GraphTU.Content.ToString();

            loadingBar.Visibility = Visibility.Collapsed;
            // The live control card is hidden while a loaded file is shown; GraphStart brings it
            // back.
            GraphControlCard.Visibility = Visibility.Hidden;
            RecordDataCard.Visibility = Visibility.Visible; // Enable Option Record Data after imported the grap (not importade do not expose)
        }

        //Graphic event
        private void ShowSelectedCurve(bool MS, bool TU, bool PER, bool T1, bool T2, bool PRS)
        {
            // One flag drives both the curve and its legend entry, so a hidden series also leaves
            // the legend.
            flowMSCurve.Label.IsVisible = MS; flowMSCurve.IsVisible = MS;
            flowTUCurve.Label.IsVisible = TU; flowTUCurve.IsVisible = TU;
            flowPERCCurve.Label.IsVisible = PER; flowPERCCurve.IsVisible = PER;
            TempT1Curve.Label.IsVisible = T1; TempT1Curve.IsVisible = T1;
            TempT2Curve.Label.IsVisible = T2; TempT2Curve.IsVisible = T2;
            PressureCurve.Label.IsVisible = PRS; PressureCurve.IsVisible = PRS;
        }
        /// <summary>
        /// Restores the same 75-alpha fills InitGraph sets, so turning fill off and on returns the
        /// original tints.
        /// </summary>
        private void FillCurves_Checked(object sender, RoutedEventArgs e)
        {
            flowMSCurve.Line.Fill = new Fill(System.Drawing.Color.FromArgb(75, 210, 35, 43));
            flowTUCurve.Line.Fill = new Fill(System.Drawing.Color.FromArgb(75, 0, 105, 180));
            flowPERCCurve.Line.Fill = new Fill(System.Drawing.Color.FromArgb(75, 255, 203, 6));
            TempT1Curve.Line.Fill = new Fill(System.Drawing.Color.FromArgb(75, 138, 43, 226));
            TempT2Curve.Line.Fill = new Fill(System.Drawing.Color.FromArgb(75, 124, 252, 0));
            PressureCurve.Line.Fill = new Fill(System.Drawing.Color.FromArgb(75, 47, 79, 79));
        }
        /// <summary>
        /// An empty Fill removes the area under each curve and keeps the line.
        /// </summary>
        private void FillCurves_Unchecked(object sender, RoutedEventArgs e)
        {
            flowMSCurve.Line.Fill = new Fill();
            flowTUCurve.Line.Fill = new Fill();
            flowPERCCurve.Line.Fill = new Fill();
            TempT1Curve.Line.Fill = new Fill();
            TempT2Curve.Line.Fill = new Fill();
            PressureCurve.Line.Fill = new Fill();
        }
        private void ShowPoints_Unchecked(object sender, RoutedEventArgs e)
        {
            flowMSCurve.Symbol.Type = SymbolType.None;
            flowTUCurve.Symbol.Type = SymbolType.None;
            flowPERCCurve.Symbol.Type = SymbolType.None;
            TempT1Curve.Symbol.Type = SymbolType.None;
            TempT2Curve.Symbol.Type = SymbolType.None;
            PressureCurve.Symbol.Type = SymbolType.None;
        }
        /// <summary>
        /// Flow series get circles and temperature and pressure get other shapes, all at size 4.
        /// </summary>
        private void ShowPoints_Checked(object sender, RoutedEventArgs e)
        {
            flowMSCurve.Symbol.Type = SymbolType.Circle; flowMSCurve.Symbol.Size = 4F;
            flowTUCurve.Symbol.Type = SymbolType.Circle; flowTUCurve.Symbol.Size = 4F;
            flowPERCCurve.Symbol.Type = SymbolType.Circle; flowPERCCurve.Symbol.Size = 4F;
            TempT1Curve.Symbol.Type = SymbolType.Star; TempT1Curve.Symbol.Size = 4F;
            TempT2Curve.Symbol.Type = SymbolType.Plus; TempT2Curve.Symbol.Size = 4F;
            PressureCurve.Symbol.Type = SymbolType.Triangle; PressureCurve.Symbol.Size = 4F;
        }
        private void ShowMaxValue_Unchecked(object sender, RoutedEventArgs e)
        {
            MaxFlow.IsVisible = false;
            MaxFlow.Label.IsVisible = false;
        }
        private void ShowMinValue_Unchecked(object sender, RoutedEventArgs e)
        {
            MinFlow.IsVisible = false;
            MinFlow.Label.IsVisible = false;
        }
        private void ShowFullScale_Unchecked(object sender, RoutedEventArgs e)
        {
            FullScale.IsVisible = false;
            FullScale.Label.IsVisible = false;
        }
        /// <summary>
        /// The max, min and full-scale lines keep receiving points while hidden, so showing one
        /// later reveals its whole history.
        /// </summary>
        private void ShowMaxValue_Checked(object sender, RoutedEventArgs e)
        {
            MaxFlow.IsVisible = true;
            MaxFlow.Label.IsVisible = true;
        }
        private void ShowMinValue_Checked(object sender, RoutedEventArgs e)
        {
            MinFlow.IsVisible = true;
            MinFlow.Label.IsVisible = true;
        }
        private void ShowFullScale_Checked(object sender, RoutedEventArgs e)
        {
            FullScale.IsVisible = true;
            FullScale.Label.IsVisible = true;
        }
        /// <summary>
        /// Turns on the flow series whose unit selector is checked. It only sets flags to true and
        /// relies on the selectors keeping at most one flow flag set.
        /// </summary>
        private void FlowSelect_Checked(object sender, RoutedEventArgs e)
        {
            if (msSelect.IsChecked == true) flowMSCurveVisible = true;
            if (tuSelect.IsChecked == true) flowTUCurveVisible = true;
            if (percSelect.IsChecked == true) flowPERCCurveVisible = true;
            ShowSelectedCurve(flowMSCurveVisible, flowTUCurveVisible, flowPERCCurveVisible, tempT1CurveVisible, tempT2CurveVisible, pressureCurveVisible);
        }
        /// <summary>
        /// Hides all three flow series but leaves the unit selectors as they are, so checking
        /// FlowSelect again restores the same series.
        /// </summary>
        private void FlowSelect_Unchecked(object sender, RoutedEventArgs e)
        {
            flowMSCurveVisible = false;
            flowTUCurveVisible = false;
            flowPERCCurveVisible = false;
            ShowSelectedCurve(flowMSCurveVisible, flowTUCurveVisible, flowPERCCurveVisible, tempT1CurveVisible, tempT2CurveVisible, pressureCurveVisible);
        }
        /// <summary>
        /// Makes m/s the only flow series. In live or imported mode it redraws at once if plotting
        /// has started; with a loaded file it asks to reload it, since LoadGraphFromFile reapplies
        /// visibility from these flags. The null check covers the event firing before InitGraph has
        /// created the curves, as a checked state set in XAML would during InitializeComponent.
        /// </summary>
        private void msSelect_Checked(object sender, RoutedEventArgs e)
        {
            if (flowMSCurve != null)
            {
                if (FlowSelect.IsChecked == true)
                {
                    flowMSCurveVisible = true; flowTUCurveVisible = false; flowPERCCurveVisible = false;
                    FlowMSbox.Visibility = Visibility.Visible; FlowTUbox.Visibility = Visibility.Hidden; FlowPERbox.Visibility = Visibility.Hidden;
                    // The full-scale line is offered with the tu and % views and hidden with m/s.
                    ShowFullScale.Visibility = Visibility.Hidden;
                    if (OpenedGraph.Equals(string.Empty))
                    {
                        if (GraphStarted) ShowSelectedCurve(flowMSCurveVisible, flowTUCurveVisible, flowPERCCurveVisible, tempT1CurveVisible, tempT2CurveVisible, pressureCurveVisible);
                        graphRec.IsEnabled = true;
                    }
                    else
                    {
                        string caption = (WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("graphReloadQuestion", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture)).ToString();
                        string message = (WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("graphReloadMessage", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture)).ToString();
                        if (MessageBox.Show(caption, message, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes) LoadGraphFromFile(OpenedGraph);
                    }
                    graphStart.IsEnabled = true;
                    graphLoad.IsEnabled = true;
                }
            }
        }
        /// <summary>
        /// Only the flag and value box change here; the curve itself is hidden by the Checked
        /// handler of the newly selected unit.
        /// </summary>
        private void msSelect_Unchecked(object sender, RoutedEventArgs e)
        {
            if (flowMSCurve != null)
            {
                flowMSCurveVisible = false;
                FlowMSbox.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Same steps as msSelect_Checked, making tu the only visible flow series and offering the
        /// full-scale line.
        /// </summary>
        private void tuSelect_Checked(object sender, RoutedEventArgs e)
        {
            if (flowTUCurve != null)
            {
                if (FlowSelect.IsChecked == true)
                {
                    flowMSCurveVisible = false; flowTUCurveVisible = true; flowPERCCurveVisible = false;
                    FlowMSbox.Visibility = Visibility.Hidden; FlowTUbox.Visibility = Visibility.Visible; FlowPERbox.Visibility = Visibility.Hidden;
                    ShowFullScale.Visibility = Visibility.Visible;
                    if (OpenedGraph.Equals(string.Empty))
                    {
                        if (GraphStarted) ShowSelectedCurve(flowMSCurveVisible, flowTUCurveVisible, flowPERCCurveVisible, tempT1CurveVisible, tempT2CurveVisible, pressureCurveVisible);
                        graphRec.IsEnabled = true;
                    }
                    else
                    {
                        string caption = (WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("graphReloadQuestion", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture)).ToString();
                        string message = (WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("graphReloadMessage", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture)).ToString();
                        if (MessageBox.Show(caption, message, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes) LoadGraphFromFile(OpenedGraph);
                    }
                    graphStart.IsEnabled = true;
                    graphLoad.IsEnabled = true;
                }
            }
        }
        private void tuSelect_Unchecked(object sender, RoutedEventArgs e)
        {
            if (flowTUCurve != null)
            {
                flowTUCurveVisible = false;
                FlowTUbox.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Same steps as msSelect_Checked, making % the only visible flow series and offering the
        /// full-scale line.
        /// </summary>
        private void percSelect_Checked(object sender, RoutedEventArgs e)
        {
            if (flowPERCCurve != null)
            {
                if (FlowSelect.IsChecked == true)
                {
                    flowMSCurveVisible = false; flowTUCurveVisible = false; flowPERCCurveVisible = true;
                    FlowMSbox.Visibility = Visibility.Hidden; FlowTUbox.Visibility = Visibility.Hidden; FlowPERbox.Visibility = Visibility.Visible;
                    ShowFullScale.Visibility = Visibility.Visible;
                    if (OpenedGraph.Equals(string.Empty))
                    {
                        if (GraphStarted) ShowSelectedCurve(flowMSCurveVisible, flowTUCurveVisible, flowPERCCurveVisible, tempT1CurveVisible, tempT2CurveVisible, pressureCurveVisible);
                        graphRec.IsEnabled = true;
                    }
                    else
                    {
                        string caption = (WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("graphReloadQuestion", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture)).ToString();
                        string message = (WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("graphReloadMessage", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture)).ToString();
                        if (MessageBox.Show(caption, message, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes) LoadGraphFromFile(OpenedGraph);
                    }
                    graphStart.IsEnabled = true;
                    graphLoad.IsEnabled = true;
                }
            }
        }
        private void percSelect_Unchecked(object sender, RoutedEventArgs e)
        {
            if (flowPERCCurve != null)
            {
                flowPERCCurveVisible = false;
                FlowPERbox.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Temperature and pressure flags are independent of the flow selection and redraw
        /// immediately, even before plotting starts.
        /// </summary>
        private void PressureSelected_Checked(object sender, RoutedEventArgs e)
        {
            pressureCurveVisible = true;
            ShowSelectedCurve(flowMSCurveVisible, flowTUCurveVisible, flowPERCCurveVisible, tempT1CurveVisible, tempT2CurveVisible, pressureCurveVisible);
        }
        private void PressureSelected_Unchecked(object sender, RoutedEventArgs e)
        {
            pressureCurveVisible = false;
            ShowSelectedCurve(flowMSCurveVisible, flowTUCurveVisible, flowPERCCurveVisible, tempT1CurveVisible, tempT2CurveVisible, pressureCurveVisible);
        }
        private void TempT1Selected_Checked(object sender, RoutedEventArgs e)
        {
            tempT1CurveVisible = true;
            ShowSelectedCurve(flowMSCurveVisible, flowTUCurveVisible, flowPERCCurveVisible, tempT1CurveVisible, tempT2CurveVisible, pressureCurveVisible);
        }
        private void TempT1Selected_Unchecked(object sender, RoutedEventArgs e)
        {
            tempT1CurveVisible = false;
            ShowSelectedCurve(flowMSCurveVisible, flowTUCurveVisible, flowPERCCurveVisible, tempT1CurveVisible, tempT2CurveVisible, pressureCurveVisible);
        }
        private void TempT2Selected_Checked(object sender, RoutedEventArgs e)
        {
            tempT2CurveVisible = true;
            ShowSelectedCurve(flowMSCurveVisible, flowTUCurveVisible, flowPERCCurveVisible, tempT1CurveVisible, tempT2CurveVisible, pressureCurveVisible);
        }
        private void TempT2Selected_Unchecked(object sender, RoutedEventArgs e)
        {
            tempT2CurveVisible = false;
            ShowSelectedCurve(flowMSCurveVisible, flowTUCurveVisible, flowPERCCurveVisible, tempT1CurveVisible, tempT2CurveVisible, pressureCurveVisible);
        }


        //recording Slider e combo
        private void GraphTimeInterval_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider value is in minutes and takes effect on the next reading, which moves the
            // X minimum.
            GInterval = GraphTimeInterval.Value;// GInterval in minutes
            GrapTimeIntervalValue.Content = GraphTimeInterval.Value.ToString() + " " + (WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("graphTimWinUnit", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture)).ToString();
        }
        private void graphTime_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The cast needs SelectedValue to be a boxed double. Choosing 12 zeroes and hides the
            // minutes, so 12 h is the longest timed recording.
            GraphTimeSetHours = (double)graphTime.SelectedValue;

            if (GraphTimeSetHours == 12)
            {
                GraphTimeSetMin = 0;
                graphTimeMin.Visibility = Visibility.Hidden;
            }
            else
            {
                graphTimeMin.Visibility = Visibility.Visible;
            }
        }
        private void graphTimeMin_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            GraphTimeSetMin = (double)graphTimeMin.SelectedValue;
        }
        private void graphNoLimts_Checked(object sender, RoutedEventArgs e)
        {
            // Takes effect on the next recorded reading, which then skips the StopTime test.
            GraphNonStop = true;
        }

        private void graphNoLimts_Unchecked(object sender, RoutedEventArgs e)
        {
            GraphNonStop = false;
        }

        //public properties to bind
        public bool ConnDisabled { get { return !ConnEnabled; } }

        /// <summary>
        /// Sources for the two recording-time combo boxes, filled by InitComboBoxes.
        /// </summary>
        public CollectionView RecordTimesH { get; set; } // Per comboboxes su record timer

        public CollectionView RecordTimesM { get; set; } // Per comboboxes su record timer

        // Data binding to graph secondary unit combobox
        public CollectionView GraphUnitSelect { get; set; }

        //Variabili di reference
        public ConnectionManager Connection { get { return ConnectionManager.Instance; } }

        public UserControlGraphViewModel GraphView { get { return UserControlGraphViewModel.Instance; } }

        /// <summary>
        /// Each of these properties reads its class's Instance on every access, so the handlers
        /// always work on the current singleton.
        /// </summary>
        public UIElements UserInterface { get { return UIElements.Instance; } }

        public PelneTia.WritableParameters WrParameters { get { return PelneTia.WritableParameters.Instance; } }

        public PelneTia.ReadOnlyParameters DeviceMeasures { get { return PelneTia.ReadOnlyParameters.Instance; } }

        public CommonResources CommResources { get { return CommonResources.Instance; } }

        /// <summary>
        /// Holds one parsed value with its XDate while LoadGraphFromFile collects a column before
        /// adding it to its curve.
        /// </summary>
        public class GraphPoint
        {
            public XDate Date { get; set; }
            public double Point { get; set; }
        }
    }
}
