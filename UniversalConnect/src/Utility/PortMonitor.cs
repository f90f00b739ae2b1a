using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using System.Windows;

namespace UniversalConnect.Utility
{
    public class PortMonitor
    {
        /// <summary>
        /// Monitor mode selection
        /// </summary>
        public enum MonitorModes
        {
            All = 0, // protocol and bluetooth service
            Protocol = 1,
            BluetoothService = 2
        }

        /// <summary>
        /// Monitor On(true) or Off (false)
        /// </summary>
        public static bool MonitorOn { get; set; }

        /// <summary>
        /// Monitor mode for communication library to add to buffer (each library has different mode granularity, so this is in the library)
        /// </summary>
        public static MonitorModes MonitorModeDll { get; set; }

        /// <summary>
        /// Monitor mode for UI to know what to display on Monitor panel.
        /// </summary>
        public static MonitorModes MonitorMode { get; set; }

        /// <summary>
        /// Monitor output buffer that events are written to
        /// </summary>
        public static List<byte> MonitorOutBuffer;

        /// <summary>
        /// Monitor input buffer that events are written to
        /// </summary>
        public static List<byte> MonitorInBuffer;

        /// <summary>
        /// Constructor
        /// </summary>
        public PortMonitor() { }

        /// <summary>
        /// Initialize property
        /// </summary>
        public static void Init()
        {
            // Init must run before the buffers are used, since they stay null until here. It does
            // not reset MonitorModeDll, which keeps its last value, or All (0) if never set.
            MonitorOn = false;
            MonitorMode = MonitorModes.All;
            MonitorOutBuffer = new();
            MonitorInBuffer = new();
        }

        /// <summary>
        /// Appends only while MonitorOn is true. UI mode All records everything. Protocol or
        /// BluetoothService record only when MonitorModeDll names the same mode, so MonitorModeDll
        /// set to All records nothing under those modes.
        /// </summary>
        public static void FillMonitorBuffer(List<byte> _monitorBuff, IEnumerable<byte> _buff)
        {
           if (MonitorOn)
            {
                switch (MonitorMode)
                {
                    case MonitorModes.All:
                        _monitorBuff.AddRange(_buff);
                        break;

                    case MonitorModes.Protocol:
                        if (MonitorModeDll == MonitorModes.Protocol)
                        {
                            _monitorBuff.AddRange(_buff);
                        }
                        break;

                    case MonitorModes.BluetoothService:
                        if (MonitorModeDll == MonitorModes.BluetoothService)
                        {
                            _monitorBuff.AddRange(_buff);
                        }
                        break;

                    // Any MonitorMode value outside the enum records everything, the same as All.
                    default:
                        _monitorBuff.AddRange(_buff);
                        break;
                }
            }
        }
    }
}
