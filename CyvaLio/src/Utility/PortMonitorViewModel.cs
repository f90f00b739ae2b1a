/*
 * Drives a serial-port monitor view: it shows the current port, baud rate and device, and copies
 * captured bytes from PortMonitor's shared in and out buffers into two growing text properties. A
 * 100 ms RefreshComPort timer, started in the constructor, tracks the connection and sets the
 * status brush: red for no port, yellow for idle and green for capturing. Two more 100 ms timers,
 * started by StartMonitor, move bytes into local lists and print them as UTF-8, hex or decoded
 * frames. Start, Pause and Stop commands toggle each other's enabled flags, and Instance returns a
 * lazily created shared object.
 */
using PelneTia;
using UniversalConnect.Utility;
using UniversalConnect.Memory;
using UniversalConnect.StdCommands;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Data;
using System.Windows.Threading;

namespace CyvaLio.Utility;

public class PortMonitorViewModel : ObservableObject
{
    //Singleton
    static PortMonitorViewModel _instance;

    //Command
    ICommand _startMonitorCmd;
    /// <summary>
    /// False only after StartMonitor; RefreshComPort_Tick reads it to know capture should be on and
    /// to turn PortMonitor.MonitorOn back on.
    /// </summary>
    bool _startMonitorEnabled;
    /// <summary>
    /// Set false only by the constructor when no port exists; RefreshComPort_Tick sets it true once
    /// a port appears.
    /// </summary>
    bool _monitorEnabled;
    /// <summary>
    /// Set by StartMonitor and cleared only by StopMonitorManual, so it stays true while paused;
    /// RefreshComPort_Tick uses it to keep the port details shown when the port disappears.
    /// </summary>
    bool _monitorRunning;
    Brush _comstatusBrush;
    ICommand _pauseMonitorCmd;
    bool _pauseMonitorEnabled;
    ICommand _stopMonitorCmd;
    bool _stopMonitorEnabled;
    ICommand _clearBufferCmd;
    bool _stringMode;
    bool _printInputAll;
    bool _printOutputAll;

    //Timers
    public DispatcherTimer RefreshOutputTimer;
    public DispatcherTimer RefreshInputTimer; 
    public DispatcherTimer RefreshComPort;

    //Datas
    string _outData;
    string _outDataDecoded;
    string _inputData;
    string _inputDataDecoded;
    string _comPortName;
    int _comPortBaud;
    string _runningDevice;
    /// <summary>
    /// Each list holds one batch of captured bytes. A tick takes a new batch only when its list is
    /// empty, so a print still awaiting its Task.Delay steps is not overlapped by the next tick.
    /// </summary>
    List<byte> _monitorOutBufferLoc;
    List<byte> _monitorInBufferLoc;
    private PortMonitor.MonitorModes _monitorFilter;

    public PortMonitorViewModel()
    {
        MonitorInBufferLoc = new List<byte>();
        MonitorOutBufferLoc = new List<byte>();

        RefreshOutputTimer = new DispatcherTimer();
        RefreshOutputTimer.Tick += RefreshOutputTimer_Tick;
        // Each tick takes at most one batch, so bytes arriving faster wait in PortMonitor's buffer
        // and are taken together on a later tick.
        RefreshOutputTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
        // The capture timers stay stopped until StartMonitor; only RefreshComPort runs from
        // construction.
        RefreshOutputTimer.Stop();

        RefreshInputTimer = new DispatcherTimer();
        RefreshInputTimer.Tick += new EventHandler(RefreshInputTimer_Tick);
        RefreshInputTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
        RefreshInputTimer.Stop();

        RefreshComPort = new DispatcherTimer();
        RefreshComPort.Tick += new EventHandler(RefreshComPort_Tick);
        RefreshComPort.Interval = new TimeSpan(0, 0, 0, 0, 100);
        RefreshComPort.Start();

        // PortFilters enumerates these display-name and mode pairs for binding; the selected mode
        // ends up in MonitorFilter.
        Dictionary<String, PortMonitor.MonitorModes> dict = new Dictionary<String, PortMonitor.MonitorModes>(); 
        dict.Add("All", PortMonitor.MonitorModes.All);
        dict.Add("Protocol", PortMonitor.MonitorModes.Protocol);
        dict.Add("Bluetooth", PortMonitor.MonitorModes.BluetoothService);
        PortFilters = new CollectionView(dict);
       
        StartMonitorEnabled = true;
        PauseMonitorEnabled = false;
        StopMonitorEnabled = false;
        MonitorRunning=false;  
        PrintInputAll=false;        
        PrintOutputAll=false;        
        
        // With no port every field shows a placeholder with a red brush. With a port, the port's
        // current filter is adopted and the brush is yellow, because capture has not started yet.
        if (Connection.portHandler == null)
        {
            MonitorEnabled=false; 
            ComPortName="--";
            ComPortBaud = 0;
            RunningDevice="--";
            ComStatusBrush = Brushes.Red;
        }

        else
        {
            // Read from PortMonitor so that the view starts with the mode already in effect; from
            // then on RefreshComPort_Tick writes MonitorFilter back on every tick.
            MonitorFilter = PortMonitor.MonitorMode;
            MonitorEnabled = true;
            ComPortName = Connection.portHandler.PortName;
            ComPortBaud = Connection.portHandler.PortBaudrate;
            RunningDevice = CheckRunningDevice();
            ComStatusBrush = Brushes.Yellow;                
        }
        StringMode = false;
    }

    //Refresh Com Port
    private void RefreshComPort_Tick(object sender, EventArgs e)
    {
        // Runs every 100 ms for the object's lifetime. With a port, it pushes the chosen filter to
        // PortMonitor, refreshes the port name, baud and device, then picks the brush.
        if(Connection.portHandler != null)
        {
            PortMonitor.MonitorMode = MonitorFilter;
            // Contains rather than equality: a shown name that already includes the port name is
            // left alone, while the "--" placeholder never contains a real name and so is
            // replaced.
            if (!ComPortName.Contains(Connection.portHandler.PortName))
            {
                ComPortName = Connection.portHandler.PortName;                    
            }
            if (ComPortBaud != Connection.portHandler.PortBaudrate)
            {
                ComPortBaud = Connection.portHandler.PortBaudrate;
            }
            RunningDevice = CheckRunningDevice();

            // Reached on the first tick with a port after a portless construction, provided
            // capture is not running.
            if(!MonitorEnabled && !MonitorRunning)
            {
                MonitorEnabled = true;
                ComPortName = Connection.portHandler.PortName;
                ComPortBaud = Connection.portHandler.PortBaudrate;
                RunningDevice = CheckRunningDevice();
                ComStatusBrush = Brushes.Yellow;
            }

            else if(!StartMonitorEnabled)
            {
                if(!PortMonitor.MonitorOn)
                {
                    PortMonitor.MonitorOn = true;
                    ComStatusBrush = Brushes.Green;
                }
            }

            else
            {
                // Idle or paused with a port present.
                ComStatusBrush = Brushes.Yellow;
            }
        }

        else
        {
            // Port gone and not running: StopMonitor runs on every such tick and the fields show
            // placeholders in red. While running, and also while paused, the last details stay
            // shown in yellow.
            if (!MonitorRunning)
            {
                StopMonitor();
                ComPortName = "--";
                ComPortBaud = 0;
                RunningDevice = "--";
                ComStatusBrush = Brushes.Red;
            }

            else
            {
                ComStatusBrush = Brushes.Yellow;
            }
        }
    }

    public static PortMonitorViewModel Instance
    {            
        get
        {
            if (_instance == null)
            {
                _instance = new PortMonitorViewModel();
            }
            return _instance;
        }
    }


    //Common
    private string CheckRunningDevice()
    {
        // Modbus connections report a fixed name before RunningKey is consulted; any key other
        // than the three listed yields "????".
        if (CommResources.ConnectionType == CommonResources.ConnType.Modbus)
        {
            return "MC608";
        }
        switch (DeviceParameters.RunningKey)
        {
            case Parameters.RunningKeys.MC406:
                {
                    return "MC406";
                }
            case Parameters.RunningKeys.MC808:
                {
                    return "MC808";
                }
            case Parameters.RunningKeys.MC7000:
                {
                    return "MC7000";
                }
            default:
                {
                    return "????";
                }
        }
    }
    
    //Timer 
    async void RefreshInputTimer_Tick(object sender, EventArgs e)
    {
        if (Connection.portHandler != null)
        { 
            // The shared buffer is copied and then cleared before printing, so bytes added during
            // a long print wait for a later tick rather than being lost or shown twice.
            if (PortMonitor.MonitorInBuffer.Count > 0 && MonitorInBufferLoc.Count == 0)
            {
                ComStatusBrush = Brushes.Green;
                // Only received traffic turns the brush green here; the output tick leaves the
                // brush alone.
                MonitorInBufferLoc.AddRange(PortMonitor.MonitorInBuffer);
                PortMonitor.MonitorInBuffer.Clear();
                await PrintInputBuffer();                    
            }
        }
    }

    private async Task PrintInputBuffer()
    {
        try
        {
            // Modes in priority order: StringMode, then PrintInputAll, then decoded frames. For
            // example, bytes 0x41 0x0D print "A" and a carriage return in StringMode, and "0x41
            // 0x0D " plus a line break with PrintInputAll.
            if (StringMode)
            {
                byte[] data = MonitorInBufferLoc.ToArray();

                InputData += System.Text.Encoding.UTF8.GetString(data, 0, data.Length);
            }

            else if (PrintInputAll)
            {
                foreach (byte x in MonitorInBufferLoc)
                {
                    InputData += "0x" + x.ToString("X2") + " ";
                    // Yields to the dispatcher after each byte so that the UI keeps updating
                    // during a long batch; each += builds a new string and raises a change for
                    // InputData.
                    await Task.Delay(1);
                }
                InputData += "\r\n";
            }

            else
            {                        
                byte[] frame = MonitorInBufferLoc.ToArray();
                // The whole batch is decoded as one frame under an HH:mm.ss stamp, so 2:05:09 PM
                // shows as [14:05.09]; this code appends no line break after the decoded text.
                InputData += "[" + DateTime.Now.ToString("HH:mm.ss") + "] " + CommandsInterpreter.GetFrameDecoded(frame);
                await Task.Delay(1);
            }

            // Emptying the local list lets RefreshInputTimer_Tick take the next batch.
            MonitorInBufferLoc.Clear();
        }
        
        catch
        {
            // A batch that fails to print is dropped, so that capture goes on.
            MonitorInBufferLoc?.Clear();
        }            
    }

    /// <summary>
    /// Mirrors RefreshInputTimer_Tick for transmitted bytes, without touching the brush.
    /// </summary>
    async void RefreshOutputTimer_Tick(object sender, EventArgs e)
    {
        if (Connection.portHandler != null)
        {
            if (PortMonitor.MonitorOutBuffer.Count > 0 && MonitorOutBufferLoc.Count==0)
            {
                MonitorOutBufferLoc.AddRange(PortMonitor.MonitorOutBuffer);
                PortMonitor.MonitorOutBuffer.Clear();
                await PrintOutBuffer();
            }                
        }
    }

    private async Task PrintOutBuffer()
    {
        try
        {
            // Same mode order and formats as PrintInputBuffer, but it writes to OutData and reads
            // PrintOutputAll.
            if (StringMode)
            {
                byte[] data = MonitorOutBufferLoc.ToArray();

                OutData += System.Text.Encoding.UTF8.GetString(data, 0, data.Length);
            }

            else if (PrintOutputAll)
            {
                foreach (byte x in MonitorOutBufferLoc)
                {
                    OutData += "0x" + x.ToString("X2") + " ";
                    await Task.Delay(1);
                }
                OutData += "\r\n";
            }

            else
            {
                byte[] frame = MonitorOutBufferLoc.ToArray();
                OutData += "[" + DateTime.Now.ToString("HH:mm.ss") + "] " + CommandsInterpreter.GetFrameDecoded(frame);
                await Task.Delay(1);
            }

            MonitorOutBufferLoc.Clear();              
        }

        catch
        { 
            // A failed batch is discarded so that the next tick can take new bytes; the
            // null-conditional covers a list released by Reset.
            MonitorOutBufferLoc?.Clear();
        }             
    }


    //Commands
    public ICommand StartMonitorCmd
    {
        get
        {
            if (_startMonitorCmd == null)
            {
                _startMonitorCmd = new RelayCommand(param => StartMonitor());
            }
            return _startMonitorCmd;
        }
    }

    /// <summary>
    /// The three button flags: Start disables itself and enables Pause; Pause re-enables Start and
    /// Stop; Stop returns everything to the start state.
    /// </summary>
    public bool StartMonitorEnabled
    {
        get
        {
            return _startMonitorEnabled;
        }
        set
        {
            // Change notification is raised only on a real change, as in every other setter below
            // that has a backing field.
            if (value != _startMonitorEnabled)
            {
                _startMonitorEnabled = value;
                OnPropertyChanged("StartMonitorEnabled");
            }
        }
    }

    public bool MonitorEnabled
    {
        get
        {
            return _monitorEnabled;
        }
        set
        {
            if (value != _monitorEnabled)
            {
                _monitorEnabled = value;
                OnPropertyChanged("MonitorEnabled");
            }
        }
    }

    public bool MonitorRunning
    {
        get
        {
            return _monitorRunning;
        }
        set
        {
            if (value != _monitorRunning)
            {
                _monitorRunning = value;
                OnPropertyChanged("MonitorRunning");
            }
        }
    }

    /// <summary>
    /// Red means no port; yellow means a port with no capture, or a port lost while running; green
    /// means capture is on.
    /// </summary>
    public Brush ComStatusBrush
    {
        get
        {
            return _comstatusBrush;
        }
        set
        {
            if (value != _comstatusBrush)
            {
                _comstatusBrush = value;
                OnPropertyChanged("ComStatusBrush");
            }
        }
    }

    private void StartMonitor()
    {
        // Both local and shared buffers are emptied first, so bytes captured while paused or
        // stopped are not shown.
        MonitorOutBufferLoc.Clear();
        MonitorInBufferLoc.Clear();

        if (Connection.portHandler != null)
        {
            PortMonitor.MonitorOutBuffer.Clear();
            PortMonitor.MonitorInBuffer.Clear();
            // Without a port, MonitorOn stays as it is; RefreshComPort_Tick turns it on once a
            // port appears, because StartMonitorEnabled is then false.
            PortMonitor.MonitorOn = true;
            ComStatusBrush = Brushes.Green;
        }

        StartMonitorEnabled=false;
        PauseMonitorEnabled=true;
        // Stop stays disabled while capturing, so the user must pause before stopping.
        StopMonitorEnabled = false;

        // Subscribes the tick handlers and starts both capture timers; PauseMonitor and
        // StopMonitor undo both steps.
        RefreshOutputTimer.Tick += new EventHandler(RefreshOutputTimer_Tick);
        RefreshOutputTimer.Start();
        RefreshInputTimer.Tick += new EventHandler(RefreshInputTimer_Tick);
        RefreshInputTimer.Start();
        MonitorRunning = true;
    }

    public ICommand PauseMonitorCmd
    {
        get
        {
            if (_pauseMonitorCmd == null)
            {
                _pauseMonitorCmd = new RelayCommand(param => PauseMonitor());
            }
            return _pauseMonitorCmd;
        }
    }

    public bool PauseMonitorEnabled
    {
        get
        {
            return _pauseMonitorEnabled;
        }
        set
        {
            if (value != _pauseMonitorEnabled)
            {
                _pauseMonitorEnabled = value;
                OnPropertyChanged("PauseMonitorEnabled");
            }
        }
    }

    /// <summary>
    /// Turns capture off and discards shared bytes not yet taken by a tick, whereas StopMonitor may
    /// print them first. The local lists are left untouched and MonitorRunning stays true.
    /// </summary>
    private void PauseMonitor()
    {
        if (Connection.portHandler != null)
        {
            PortMonitor.MonitorOn = false;
            PortMonitor.MonitorOutBuffer.Clear();
            PortMonitor.MonitorInBuffer.Clear();

        }

        StartMonitorEnabled = true;
        PauseMonitorEnabled = false;
        StopMonitorEnabled = true;

        RefreshOutputTimer.Tick -= new EventHandler(RefreshOutputTimer_Tick);
        RefreshOutputTimer.Stop();
        RefreshInputTimer.Tick -= new EventHandler(RefreshInputTimer_Tick);
        RefreshInputTimer.Stop();
    }

    public ICommand StopMonitorCmd
    {
        get
        {
            if (_stopMonitorCmd == null)
            {
                _stopMonitorCmd = new RelayCommand(param => StopMonitorManual());
            }
            return _stopMonitorCmd;
        }
    }

    public bool StopMonitorEnabled
    {
        get
        {
            return _stopMonitorEnabled;
        }
        set
        {
            if (value != _stopMonitorEnabled)
            {
                _stopMonitorEnabled = value;
                OnPropertyChanged("StopMonitorEnabled");
            }
        }
    }

    /// <summary>
    /// The button state is reset and MonitorRunning cleared before StopMonitor runs, so
    /// RefreshComPort_Tick will show placeholders if the port is gone.
    /// </summary>
    private void StopMonitorManual()
    {
        StartMonitorEnabled = true;
        PauseMonitorEnabled = false;
        StopMonitorEnabled = false;
        MonitorRunning = false;
        StopMonitor();
    }

    /// <summary>
    /// Runs from the Stop button and from RefreshComPort_Tick on every portless tick while not
    /// running. With a port, the shared buffers are cleared before BuffersFlush, which then has
    /// nothing to print. Without a port, BuffersFlush prints and clears whatever they still hold.
    /// </summary>
    private void StopMonitor()
    {
        if (Connection.portHandler != null)
        {
            PortMonitor.MonitorOn = false;
            PortMonitor.MonitorOutBuffer.Clear();
            PortMonitor.MonitorInBuffer.Clear();
        }

        BuffersFlush();

        // Reset releases both timers together, so testing the output timer is enough to guard
        // both.
        if (RefreshOutputTimer != null)
        {
            RefreshOutputTimer.Tick -= new EventHandler(RefreshOutputTimer_Tick);
            RefreshOutputTimer.Stop();
            RefreshInputTimer.Tick -= new EventHandler(RefreshInputTimer_Tick);
            RefreshInputTimer.Stop();
        }

        //Flush the monitorbuffer local
        if (MonitorOutBufferLoc != null)
            MonitorOutBufferLoc.Clear();
        if (MonitorInBufferLoc != null)
            MonitorInBufferLoc.Clear();       
    }

    /// <summary>
    /// Prints straight from the shared buffers, with no Task.Delay steps or timestamps; there is no
    /// decoded mode, so anything other than StringMode prints hex. An error stops the remaining
    /// steps, leaving the affected buffers uncleared, and a message box appears only when
    /// CommResources.CommExcEnable is set.
    /// </summary>
    private void BuffersFlush()
    {
        try
        {
            if (PortMonitor.MonitorOutBuffer.Count > 0)
            {
                if (StringMode)
                {
                    byte[] data = PortMonitor.MonitorOutBuffer.ToArray();

                    OutData += System.Text.Encoding.UTF8.GetString(data, 0, data.Length);
                }

                else
                {
                    foreach (byte x in PortMonitor.MonitorOutBuffer)
                    {
                        OutData += "0x" + x.ToString("X2") + " ";
                    }
                    OutData += "\r\n";
                }
                PortMonitor.MonitorOutBuffer.Clear();
            }

            if (PortMonitor.MonitorInBuffer.Count > 0)
            {
                if (StringMode)
                {
                    byte[] data = PortMonitor.MonitorInBuffer.ToArray();

                    InputData += System.Text.Encoding.UTF8.GetString(data, 0, data.Length);
                }
                else
                {
                    foreach (byte x in PortMonitor.MonitorInBuffer)
                    {
                        InputData += "0x" + x.ToString("X2") + " ";
                    }

                    InputData += "\r\n";
                }
                PortMonitor.MonitorInBuffer.Clear();
            }
        }

        catch (Exception monitorException)
        {
            if (CommResources.CommExcEnable)
                MessageBox.Show(monitorException.Message, "Port Monitor Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    public ICommand ClearBufferCmd
    {
        get
        {
            if (_clearBufferCmd == null)
            {
                _clearBufferCmd = new RelayCommand(param => ClearBuffer());
            }
            return _clearBufferCmd;
        }
    }

    /// <summary>
    /// Only the displayed text and the shared error text are emptied; bytes still in the local or
    /// shared buffers print on later ticks.
    /// </summary>
    private void ClearBuffer()
    {
        OutData = string.Empty;
        OutDataDecoded = string.Empty;
        InputData = string.Empty;
        InputDataDecoded = string.Empty;

        CommResources.PortMonitorErrorData = string.Empty;
    }

    /// <summary>
    /// Stops and releases both capture timers, empties the text and drops the local lists;
    /// RefreshComPort keeps running. After this, the null checks in StopMonitor skip the released
    /// members.
    /// </summary>
    public void Reset()
    {
        //Stopping the timers
        if (RefreshOutputTimer != null)
        {
            RefreshOutputTimer.Stop();
            RefreshOutputTimer.Tick -= new EventHandler(RefreshOutputTimer_Tick);
            RefreshOutputTimer = null;
        }
        if (RefreshInputTimer != null)
        {
            RefreshInputTimer.Stop();
            RefreshInputTimer.Tick -= new EventHandler(RefreshInputTimer_Tick);
            RefreshInputTimer = null;
        }
        OutData = string.Empty;
        InputData = string.Empty;

        MonitorOutBufferLoc = null;
        MonitorInBufferLoc = null;


    }

    /// <summary>
    /// When set, all three printing paths decode bytes as UTF-8 and ignore PrintInputAll and
    /// PrintOutputAll.
    /// </summary>
    public bool StringMode
    {
        get
        {
            return _stringMode;
        }
        set
        {
            if (value != _stringMode)
            {
                _stringMode = value;
                OnPropertyChanged("StringMode");
            }
        }
    }

    /// <summary>
    /// Selects a hex dump over decoded frames for received bytes, but only while StringMode is off.
    /// </summary>
    public bool PrintInputAll
    {
        get
        {
            return _printInputAll;
        }
        set
        {
            if (value != _printInputAll)
            {
                _printInputAll = value;
                OnPropertyChanged("PrintInputAll");
            }
        }
    }

    public bool PrintOutputAll
    {
        get
        {
            return _printOutputAll;
        }
        set
        {
            if (value != _printOutputAll)
            {
                _printOutputAll = value;
                OnPropertyChanged("PrintOutputAll");
            }
        }
    }

    /// <summary>
    /// Grows until ClearBuffer or Reset; every append replaces the whole string and raises a
    /// change.
    /// </summary>
    public string OutData
    {
        get
        {
            return _outData;
        }
        set
        {
            if (value != _outData)
            {
                _outData = value;
                OnPropertyChanged("OutData");
            }
        }
    }

    /// <summary>
    /// In this class only ClearBuffer writes this property and InputDataDecoded, always with an
    /// empty string.
    /// </summary>
    public string OutDataDecoded
    {
        get
        {
            return _outDataDecoded;
        }
        set
        {
            if (value != _outDataDecoded)
            {
                _outDataDecoded = value;
                OnPropertyChanged("OutDataDecoded");
            }
        }
    }

    public string InputData
    {
        get
        {
            return _inputData;
        }
        set
        {
            if (value != _inputData)
            {
                _inputData = value;
                OnPropertyChanged("InputData");
            }
        }
    }

    public string InputDataDecoded
    {
        get
        {
            return _inputDataDecoded;
        }
        set
        {
            if (value != _inputDataDecoded)
            {
                _inputDataDecoded = value;
                OnPropertyChanged("InputDataDecoded");
            }
        }
    }

    public string ComPortName
    {
        get
        {
            return _comPortName;
        }
        set
        {
            if (value != _comPortName)
            {
                _comPortName = value;
                OnPropertyChanged("ComPortName");
            }
        }
    }

     public int ComPortBaud
    {
        get
        {
            return _comPortBaud;
        }
        set
        {
            if (value != _comPortBaud)
            {
                _comPortBaud = value;
                OnPropertyChanged("ComPortBaud");
            }
        }
    }

    public string RunningDevice
    {
        get
        {
            return _runningDevice;
        }
        set
        {
            if (value != _runningDevice)
            {
                _runningDevice = value;
                OnPropertyChanged("RunningDevice");
            }
        }
    }

    /// <summary>
    /// Null after Reset.
    /// </summary>
    public List<byte> MonitorOutBufferLoc
    {
        get
        {
            return _monitorOutBufferLoc;
        }
        set
        {
            if (value != _monitorOutBufferLoc)
            {
                _monitorOutBufferLoc = value;
                OnPropertyChanged("MonitorOutBufferLoc");
            }
        }
    }

    public List<byte> MonitorInBufferLoc
    {
        get
        {
            return _monitorInBufferLoc;
        }
        set
        {
            if (value != _monitorInBufferLoc)
            {
                _monitorInBufferLoc = value;
                OnPropertyChanged("MonitorInBufferLoc");
            }
        }
    }

    /// <summary>
    /// Copied to PortMonitor.MonitorMode on every tick that has a port, so a new selection takes
    /// effect within about 100 ms.
    /// </summary>
    public PortMonitor.MonitorModes MonitorFilter
    {
        get
        {
            return _monitorFilter;
        }
        set
        {
            if (value != _monitorFilter)
            {
                _monitorFilter = value;
                OnPropertyChanged("MonitorFilter");
            }
        }   
    }

    public CollectionView PortFilters
    {
        get; 
        set; 
    }

    /// <summary>
    /// These properties each return the shared Instance of their type for binding; nothing is
    /// cached in this class.
    /// </summary>
    public SkinData ActiveSkin
    {
        get
        {
            return SkinData.Instance;
        }
    }

    public UIElements UserInterface
    {
        get
        {
            return UIElements.Instance;
        }
    }

    public Parameters DeviceParameters
    {
        get
        {
            return Parameters.Instance;
        }
    }

    public CommonResources CommResources
    {
        get
        {
            return CommonResources.Instance;
        }
    }

    public ReadOnlyParameters DeviceMeasures
    {
        get
        {
            return ReadOnlyParameters.Instance;
        }
    }

    public ConnectionManager Connection
    {
        get
        {
            return ConnectionManager.Instance;
        }
    }

    public OperationDialogParams OperationDialogParams
    {
        get
        {
            return OperationDialogParams.Instance;
        }
    }

    public WebUpdateService UpdateService
    {
        get
        {
            return WebUpdateService.Instance;
        }
    }

}
