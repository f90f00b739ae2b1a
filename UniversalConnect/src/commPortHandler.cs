/*
 * Wraps one SerialPort and carries two kinds of traffic over it: framed command exchange, where
 * Command.go passes sendData and the blocking receiveData to frames and answers as delegates, and
 * AT-style control of a Bluetooth serial dongle for resetting it, naming it, scanning, decoding
 * the scan list, connecting and hanging up. Outgoing and incoming bytes are copied to PortMonitor,
 * and each Bluetooth method first switches the monitor to its Bluetooth service mode. State kept
 * between calls includes the two receive buffers, the scan call counter, and the connection state,
 * request message, target address and connected flag. A connection needs StartConnection before
 * BT_Connect, and a search runs BT_StartScan, then BT_SearchDevice repeatedly, then DecodeScanList
 * on the collected text split into lines.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using static UniversalConnect.commPortHandler;
using UniversalConnect.Utility;

namespace UniversalConnect
{
    /// <summary>
    /// Provides a wrapper class for handling serial port communication between MicroFlow device and host pc - and implements basic transfer functions.
    /// </summary>
    /// <remarks>
    /// Ini mplementations, the instance of this class is always handed over to a specific command (inside the <see cref="Command"/> implementation), because
    /// you should not use a specific port handler in another command.
    /// <br />You always need a physically connected device. Commands use the CommPortHandler class to provide a serial device interface.
    /// </remarks>
    public class commPortHandler
    {
        /// <summary>
        /// Accumulates every buffer written by sendData, in sending order.
        /// </summary>
        private List<byte> sendedBytes;
        /// <summary>
        /// Attempt count that Command.go reads for each frame; it starts at DefaultRetry, and
        /// Command.go lowers it to 1 at 115200 baud.
        /// </summary>
        private uint _retry;
        /// <summary>
        /// Last value given to FlowContr, kept so the RTS and DTR lines are only touched when it
        /// changes.
        /// </summary>
        private bool _flowContr;
        public bool NoCarrierDetect;
        /// <summary>
        /// Counts BT_SearchDevice calls against its Timeout argument; being a field it survives
        /// between calls, and it is cleared after every read attempt and on timeout.
        /// </summary>
        private Int32 TimeOutScan;
        /// <summary>
        /// 128-byte receive area used by receiveDataAsync; as a field it is shared by every call on
        /// this instance, and its size caps one reply.
        /// </summary>
        private byte[] buff = new byte[128];
        /// <summary>
        /// 2048-byte counterpart of buff, used by receiveAllDataAsync for longer replies.
        /// </summary>
        private byte[] AllBuff = new byte[2048];

        /// <summary>
        /// Frames use 8 data bits, no parity and one stop bit, as set in the constructor.
        /// </summary>
        const int databits = 8;

        /// <summary>
        /// Default read timeout in milliseconds; it applies to SerialPort.Read in receiveData and
        /// also bounds each BT_SearchDevice read.
        /// </summary>
        const int defTimeout_ms = 2000;
        /// <summary>
        /// Extended read timeout of 800 × 10 = 8000 ms, exposed through PortLongTimeout.
        /// </summary>
        const int longTimeout_ms = 800 * 10;

        /// <summary>
        /// Stays null when the constructor gets a null or empty name; IsOpen is the only member
        /// that checks for that.
        /// </summary>
        private SerialPort _port;

        /// <summary>
        /// State of the Bluetooth device search
        /// </summary>
        public enum BTSearchStates
        {
            /// <summary>
            /// Result of one BT_SearchDevice call: Running means more data may follow, End means
            /// the chunk held OK or nothing, and Timeout and Error end the search.
            /// </summary>
            Running, End, Timeout, Error
        }


        /// <summary>
        /// State of the communication port
        /// </summary>
        public enum ConnectionState
        {
            /// <summary>
            /// BT_Connect loops while the state is below Connected, so the order matters:
            /// Connected, NoCarrier and Error must stay after Init, SendingRequest and
            /// WaitForResponse.
            /// </summary>
            Init, SendingRequest, WaitForResponse, Connected, NoCarrier, Error
        }

        /// <summary>
        /// ConnectionState settled by Bluetooth device
        /// </summary>
        private ConnectionState ConnState;

        /// <summary>
        /// Connection request message sent to Dongle
        /// </summary>
        private List<byte> ConnMessage;

        /// <summary>
        /// Address of the device being connected, set by StartConnection; BT_Connect treats a reply
        /// that repeats it as Error.
        /// </summary>
        private string DeviceAddress;

        /// <summary>
        /// BT_Connected flag
        /// </summary>
        private bool _btConnected;

#region Initialization

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="portName">USB COM port number (ex "COM1").</param>
        /// <param name="baudrate">baudrate on port.</param>
        public commPortHandler(string portName, Int32 baudrate)
        {
            // With no port name nothing is created, so _port and sendedBytes stay null.
            if ((portName != null) && (portName != ""))
            {
                _port = new SerialPort(portName, baudrate, Parity.None, databits, StopBits.One);
                // Reads on the port time out after 2000 ms unless a command changes ReadTimeout.
                _port.ReadTimeout = defTimeout_ms;
                _retry = DefaultRetry;
                _btConnected = false;
                sendedBytes = new List<byte>();
            }
        }

#endregion Initialization

#region Port properties

        /// <summary>
        /// Gets the port name.
        /// </summary>
        /// <value>USB COM port in string format ("COM1").</value>

        public string PortName
        {
            // Command.setPortHandler compares this name to decide whether an existing handler can
            // be kept.
            get { return _port.PortName; }
        }

        /// <summary>
        /// Gets or sets the BAUD rate on the port.
        /// </summary>
        /// <value>uint port baud rate.</value>

        public Int32 PortBaudrate
        {
            get
            {
                return _port.BaudRate;
            }
            set
            {
                _port.BaudRate = value;
            }
        }

        /// <summary>
        /// Gets or sets the retry amount for sending a command.
        /// </summary>
        /// <value>amount of retries for failed sends (int).</value>

        public uint Retry
        {
            get
            {
                return _retry;
            }
            set
            {
                if (value != _retry)
                {
                    _retry = value;
                }
            }
        }

        /// <summary>
        /// Gets the default retry amount.
        /// </summary>
        /// <value>default retry from the current port.</value>

        public uint DefaultRetry
        {
            get
            {
                // Ten attempts; this is also the number of empty reads in a row that BT_Connect
                // accepts before giving Error.
                return 10;
            }
        }

        /// <summary>
        /// Gets or sets the handshake mode.
        /// </summary>
        /// <value>Handshake type, as defined in Ports.Handshake</value>

        public Handshake HandShake
        {
            get
            {
                return _port.Handshake;
            }
            set
            {
                // Command.setPortHandler sets RequestToSend at 115200 baud and None otherwise; the
                // port is only updated on a change.
                if (_port.Handshake != value)
                {
                    _port.Handshake = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets whether we've asserted the RTS and DTR pins on the port.
        /// </summary>
        /// <value>true if RTS and DTR are asserted.</value>

        public bool FlowContr
        {
            get
            {
                return _flowContr;
            }
            set
            {
                if (_flowContr != value)
                {
                    _flowContr = value;

                    // RTS and DTR are raised or lowered together.
                    if (_flowContr == true)
                    {
                        _port.RtsEnable = true;
                        _port.DtrEnable = true;
                    }
                    else
                    {
                        _port.RtsEnable = false;
                        _port.DtrEnable = false;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the serial port handler.
        /// </summary>
        /// <value>Serial port object.</value>

        public SerialPort SerialPortHandler
        {
            get
            {
                return _port;
            }
        }

        /// <summary>
        /// Opens the port
        /// </summary>

        public bool open()
        {
            try
            {
                if (_port.IsOpen == false)
                {
                    // An already open port is left as it is, so repeated calls return true.
                    _port.Open();
                }
                return true;
            }
            catch
            {
                // Any failure to open, such as the port being absent or already in use, gives
                // false instead of an exception; Command.go then reports a COM Port error.
                return false;
            }
        }

        /// <summary>
        /// Closes the port.
        /// </summary>

        public bool close()
        {
            try
            {
                if (_port.IsOpen == true)
                {
                    // Command.go calls this in its finally block after every run, so each command
                    // run opens the port again.
                    _port.Close();
                }
                return true;
            }
            catch
            {
                return false;
            }
            
        }

        public bool IsOpen
        {
            get
            {
                // Checks for null first, so it can be used on a handler created without a port
                // name.
                return (_port != null) && _port.IsOpen;
            }
        }

        public int ReadTimeout
        {
            get
            {
                // Command.PortReadTimeoutMs reads and writes this; -1 (PortNoTimeout) is
                // SerialPort's infinite timeout.
                return _port.ReadTimeout;
            }
            set
            {
                _port.ReadTimeout = value;
            }
        }


#endregion Port properties

        public void sendData(List<byte> outBuff)
        {
            // Writes nothing and raises no error when the port is closed.
            if (_port.IsOpen == true)
            {
                // Dropping unread input before writing keeps a stale reply from an earlier
                // exchange from being taken as the answer to this one.
                _port.DiscardInBuffer();
                _port.DiscardOutBuffer();

                sendedBytes.AddRange(outBuff);
                // Copies the outgoing bytes to the monitor before they are written to the port.
                PortMonitor.FillMonitorBuffer(PortMonitor.MonitorOutBuffer, outBuff);
                _port.Write(outBuff.ToArray(), 0, outBuff.Count);
            }
        }

        public void DiscardData()
        {
            // Same clearing as sendData, without writing; does nothing on a closed port.
            if (_port.IsOpen == true)
            {
                _port.DiscardInBuffer();
                _port.DiscardOutBuffer();
            }
        }

        public List<byte> receiveData(int answerSize)
        {
            // A request for zero bytes returns null rather than an empty list.
            if (answerSize == 0) return null;
            byte[] inByte = new byte[answerSize];
            // Blocks until exactly answerSize bytes arrive, reading one byte per call; each Read
            // waits up to ReadTimeout and throws TimeoutException if nothing comes, which
            // Command.go catches to retry the frame.
            int bytesreceived = 0;

            while (bytesreceived < answerSize) bytesreceived += _port.Read(inByte, bytesreceived, 1);

            // Only the complete reply reaches the monitor.
            PortMonitor.FillMonitorBuffer(PortMonitor.MonitorInBuffer, inByte);

            return new List<byte>(inByte); // incoming
        }

        /// <summary>
        /// Reads exactly like receiveData but does not copy the bytes to the monitor.
        /// </summary>
        public List<byte> receiveDataFromByteList(int answerSize)
        {
            if (answerSize == 0) return null;
            byte[] inByte = new byte[answerSize];
            int bytesreceived = 0;

            while (bytesreceived < answerSize) bytesreceived += _port.Read(inByte, bytesreceived, 1);



            return new List<byte>(inByte); // incoming
        }


        /// <summary>
        /// Resetting the Bluetooth dongle
        /// </summary>
        public async Task<bool> BT_Reset()
        {
            try
            {
                // Opening exchange shared with BT_SetProgrammingMode: +++ switches the dongle to
                // command mode and its echo is read and dropped, then AT must be answered with OK.
                PortMonitor.MonitorModeDll = PortMonitor.MonitorModes.BluetoothService;

                string OutMessageStr = "+++\n";
                List<byte> OutMessage = Encoding.ASCII.GetBytes(OutMessageStr).ToList<byte>();
                sendData(OutMessage);
                // Reads as many bytes as were sent, the 4-byte echo of the escape line.
                byte[] InMessageArray = (await receiveDataAsync(OutMessage.Count)).ToArray();
                // GetString is given the requested length, so a shorter reply throws and the catch
                // turns it into false.
                string InMessageStr = Encoding.UTF8.GetString(InMessageArray, 0, OutMessage.Count);

                OutMessageStr = "AT\r\n";
                OutMessage = Encoding.ASCII.GetBytes(OutMessageStr).ToList<byte>();
                sendData(OutMessage);  
                // AT\r\n is 4 bytes, so 9 bytes are requested: the echo plus five more for the
                // reply.
                InMessageArray = (await receiveDataAsync(OutMessage.Count + 5)).ToArray();
                InMessageStr = Encoding.UTF8.GetString(InMessageArray, 0, OutMessage.Count + 5);

                if (InMessageStr.Contains("OK"))
                {
                    // AT+RESET is written without reading any reply; true means only that AT was
                    // answered with OK.
                    OutMessageStr = "AT+RESET\r\n";
                    OutMessage = Encoding.ASCII.GetBytes(OutMessageStr).ToList<byte>();
                    sendData(OutMessage);

                    return true;
                }
                return false;
            }
            catch
            {
                // Any exception, including the short reply above, gives false.
                return false;
            }
        }

        /// <summary>
        /// Sending the Bluetooth dongle in a "Programming mode"
        /// </summary>
        public async Task<bool> BT_SetProgrammingMode()
        {
            // Same +++ then AT exchange as BT_Reset, ending with the OK check and no reset.
            try
            {
                PortMonitor.MonitorModeDll = PortMonitor.MonitorModes.BluetoothService;

                string OutMessageStr = "+++\n";
                List<byte> OutMessage = Encoding.ASCII.GetBytes(OutMessageStr).ToList<byte>();
                sendData(OutMessage);
                byte[] InMessageArray = (await receiveDataAsync(OutMessage.Count)).ToArray();
                string InMessageStr = Encoding.UTF8.GetString(InMessageArray, 0, OutMessage.Count);

                OutMessageStr = "AT\r\n";
                OutMessage = Encoding.ASCII.GetBytes(OutMessageStr).ToList<byte>();
                sendData(OutMessage);  
                InMessageArray = (await receiveDataAsync(OutMessage.Count + 5)).ToArray();
                InMessageStr = Encoding.UTF8.GetString(InMessageArray, 0, OutMessage.Count + 5);

                if (InMessageStr.Contains("OK"))
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

       
        /// <summary>
        /// Setting the Bluetooth dongle’s name
        /// </summary>
        public async Task<bool> BT_SetDongleName()
        {
            // Unlike the other dongle setup methods, this one has no try block, so read and decode
            // failures reach the caller.
            PortMonitor.MonitorModeDll = PortMonitor.MonitorModes.BluetoothService;

            // Read the dongle's name first
            string OutMessageStr = "AT+BNAME?\r\n";
            List<byte> OutMessage = Encoding.ASCII.GetBytes(OutMessageStr).ToList<byte>();
            sendData(OutMessage);

            // Name the dongle must carry; the same literal appears in the set command below and in
            // DecodeScanList, which hides it from scan results.
            string DongleName = "Garvavan_BT";
            // Expects the echo, a line end and the name; if the reply already contains the name nothing is
            // written.
            byte[] InMessageArray = (await receiveDataAsync(OutMessage.Count + 2 + DongleName.Length)).ToArray();
            // Decodes whatever was received, however many bytes came back.
            string InMessageStr = Encoding.UTF8.GetString(InMessageArray);

            // In case it is different then expected, set correct dongle's name
            if (InMessageStr.Contains(DongleName))
            {
                return true;
            }
            else
            {
                OutMessageStr = "AT+BNAME=Garvavan_BT\r\n";
                OutMessage = Encoding.ASCII.GetBytes(OutMessageStr).ToList<byte>();
                sendData(OutMessage);
                // The set command's echo plus five bytes are read and must contain OK.
                InMessageArray = (await receiveDataAsync(OutMessage.Count + 5)).ToArray();
                InMessageStr = Encoding.UTF8.GetString(InMessageArray);

                if (InMessageStr.Contains("OK"))
                {
                    // Store it in a dongle memory
                    OutMessageStr = "AT&W\r\n";
                    OutMessage = Encoding.ASCII.GetBytes(OutMessageStr).ToList<byte>();
                    sendData(OutMessage);
                    // Storing must also answer OK; either failure returns false without retrying.
                    InMessageArray = (await receiveDataAsync(OutMessage.Count + 5)).ToArray();
                    InMessageStr = Encoding.UTF8.GetString(InMessageArray);

                    if (InMessageStr.Contains("OK"))
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
        }

        /// <summary>
        /// Set duration of a scanning
        /// </summary>
        public async Task<bool> BT_SetScan(string duration)
        {
            PortMonitor.MonitorModeDll = PortMonitor.MonitorModes.BluetoothService;

            string OutMessageStr = "AT+LESCANDURATION=" + duration + "\r\n";
            List<byte> OutMessage = Encoding.ASCII.GetBytes(OutMessageStr).ToList<byte>();
            sendData(OutMessage);
            // Success needs OK within the echo length plus five bytes; there is no try block, so
            // failures reach the caller.
            byte[] InMessageArray = (await receiveDataAsync(OutMessage.Count + 5)).ToArray();
            string InMessageStr = Encoding.UTF8.GetString(InMessageArray);

            if (InMessageStr.Contains("OK"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Start searching devices
        /// </summary>
        public async Task<bool> BT_StartScan()
        {
            try
            {
                PortMonitor.MonitorModeDll = PortMonitor.MonitorModes.BluetoothService;

                string OutMessageStr = "AT+LESCAN=uFEFB\r\n";
                List<byte> OutMessage = Encoding.ASCII.GetBytes(OutMessageStr).ToList<byte>();
                sendData(OutMessage);
                // Only the echo length is read, and the command counts as accepted when that text
                // contains LESCAN, which an echo of the command would hold.
                byte[] InMessageArray = (await receiveDataAsync(OutMessage.Count)).ToArray();
                string InMessageStr = Encoding.UTF8.GetString(InMessageArray, 0, InMessageArray.Length);

                if (InMessageStr.Contains("LESCAN"))
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// BT device searching in progress
        /// </summary>
        /// <param name="_scanDataBuffer">Buffer collecting the received scan data.</param>
        /// <param name="Timeout">Number of calls before the search times out.</param>
        public async Task<BTSearchStates> BT_SearchDevice(List<char> _scanDataBuffer, int Timeout)
        {
            BTSearchStates State = BTSearchStates.Running;
            byte[] InMessageArray = new byte[128];
            int InMessageArrayCount;
            // One token per call, so the read below is cancelled after 2000 ms.
            var cts = new CancellationTokenSource(defTimeout_ms);

            // Compares the value from before the increment; because every read attempt below
            // resets the counter to 0, each call starts from 0, and with Timeout 0 the first call
            // already returns Timeout.
            if (TimeOutScan++ >= Timeout)
            {
                State = BTSearchStates.Timeout;
                TimeOutScan = 0;
                return State;
            }

            try
            {
                // Returns whatever the port has, up to 128 bytes; a cancelled or failed read is
                // reported as Error, not as Timeout.
                InMessageArrayCount = await _port.BaseStream.ReadAsync(InMessageArray, cts.Token);
                TimeOutScan = 0;
            }
            catch
            {
                State = BTSearchStates.Error;
                TimeOutScan = 0;
                return State;
            }

            PortMonitor.FillMonitorBuffer(PortMonitor.MonitorInBuffer, InMessageArray);

            // Only the bytes actually read are decoded.
            string InMessageStr = Encoding.UTF8.GetString(InMessageArray, 0, InMessageArrayCount);

            char[] splitter = { '\r', '\n' };
            // The search ends when the chunk holds OK or decodes to nothing after a zero-byte
            // read; in both branches the chunk is kept in the caller's buffer.
            if ((InMessageStr.Contains("OK")) || (InMessageStr.Length == 0))
            {
                _scanDataBuffer.AddRange(InMessageStr.ToList<char>());
                State = BTSearchStates.End;
            }
            else
            {
                _scanDataBuffer.AddRange(InMessageStr.ToList<char>());
            }
            return State;
        }

        /// <summary>
        /// Turns scan text already split into lines into BluetoothDevice entries added to
        /// _deviceList: each line holding NAME: is paired with the line before it, which must carry
        /// the address, a ,t2 or ,t3 marker and the signal reading.
        /// </summary>
        public void DecodeScanList(List<BluetoothDevice> _deviceList, string[] _datalist, bool _filterOn)
        {
            BluetoothDevice Item;

            for (int k = 0; k < _datalist.Count(); k++)
            {
                // k > 0 makes sure a preceding line exists.
                if (_datalist[k].Contains("NAME:") && (k > 0))
                {
                    Item = new BluetoothDevice();
                    // The name is everything from the eighth character on, after the NAME: tag and
                    // two more characters.
                    Item.Name = (_datalist[k].Substring(7));
                    string[] addrElements;

                    // The address line is split at the marker into the address and the rest; a
                    // line with neither marker stops the whole decode, leaving later entries
                    // unread.
                    if (_datalist[k - 1].Contains(",t2 "))
                        addrElements = _datalist[k - 1].Split(",t2 ");
                    else if (_datalist[k - 1].Contains(",t3 "))
                        addrElements = _datalist[k - 1].Split(",t3 ");
                    else
                        break;

                    Item.Address = (addrElements[0]);

                    // Three characters from offset 5 of the part after the marker are read as the
                    // signal level and banded: -55 and up Strong, -70 to -56 Good, -100 to -71
                    // Weak, lower Bad; for example -62 gives Good.
                    Int32 rssi = Convert.ToInt32(addrElements[1].Substring(5, 3));
                    if (rssi >= -55)
                        Item.RSSI = "Strong";
                    else if (rssi >= -70)
                        Item.RSSI = "Good";
                    else if (rssi >= -100)
                        Item.RSSI = "Weak";
                    else
                        Item.RSSI = "Bad";

                    // The address is taken as 12 characters and shown as six colon-separated
                    // pairs, so 0011AABBCCDD becomes 00:11:AA:BB:CC:DD.
                    Item.AddressVis = (Item.Address.Substring(0, 2) + ":" + Item.Address.Substring(2, 2) + ":" + Item.Address.Substring(4, 2) + ":" + Item.Address.Substring(6, 2) + ":" + Item.Address.Substring(8, 2) + ":" + Item.Address.Substring(10, 2));


                    // Filter all others devices then MC-Series
                    bool IsAdd = true;
                    // With the filter on, only names containing the series prefix are kept; the
                    // dongle's own name is dropped either way.
                    if (_filterOn)
                    {
                        if (!Item.Name.Contains("MC_")) IsAdd = false;
                    }

                    // Filter out the dongle itself
                    if (Item.Name.Contains("Garvavan_BT"))
                        IsAdd = false;

                    if (IsAdd)
                    {
                        // The first character marks the type: # and @ each select one of the two
                        // named DeviceTypes and are removed, while any other name loses its first
                        // three characters and becomes Unknown.
                        List<char> tmp = Item.Name.ToList();

                        // Check the device type by its name
                        if (tmp[0] == '#')
                        {
                            Item.Device = BluetoothDevice.DeviceTypes.MUT7000;
                            Item.Name = Item.Name.Substring(1);
                        }
                        else if (tmp[0] == '@')
                        {
                            Item.Device = BluetoothDevice.DeviceTypes.MC406;
                            Item.Name = Item.Name.Substring(1);
                        }
                        else
                        {
                            Item.Name = Item.Name.Substring(3);
                            Item.Device = BluetoothDevice.DeviceTypes.Unknown;
                        }

                        // Check the device is in a device list
                        for (int i = 0; i < _deviceList.Count; i++)
                        {
                            // Devices are matched by raw Address, so a device reported in several
                            // scans is listed once, keeping the entry found first.
                            if (_deviceList[i].Address.Equals(Item.Address))
                            {
                                IsAdd = false;
                            }
                        }

                        // Add device if not in a device list
                        if (IsAdd)
                            _deviceList.Add(Item);
                    }
                }
            }
        }

        /// <summary>
        /// Reads into a fresh buffer of exactly answerSize bytes, so unlike receiveDataAsync it
        /// never returns more than was asked and has no 128-byte cap.
        /// </summary>
        public async Task<List<byte>> receiveDataAsyncMB(int answerSize)
        {
            byte[] buff = new byte[answerSize];

            if (answerSize == 0) return null;
            int bytesreceived = 0;
            bool receivedData = true;
            // One 1000 ms token covers the whole loop, not each read; when it fires, the bytes
            // gathered so far are returned.
            var cts = new CancellationTokenSource(1000);
            while (bytesreceived < answerSize & receivedData)
            {
                try
                {
                    bytesreceived += await _port.BaseStream.ReadAsync(buff, bytesreceived, answerSize - bytesreceived, cts.Token);
                }
                catch
                {
                    receivedData = false;
                }

                // A read that leaves the total at zero stops the loop, so an idle port gives an
                // empty list.
                if (bytesreceived == 0)
                    receivedData = false;
            }

            byte[] outByte = new byte[bytesreceived];

            Array.Copy(buff, outByte, bytesreceived);

            PortMonitor.FillMonitorBuffer(PortMonitor.MonitorInBuffer, buff);

            string InMessageStr = Encoding.UTF8.GetString(outByte, 0, bytesreceived);

            return new List<byte>(outByte); // incoming
        }

        /// <summary>
        /// Collects at least answerSize bytes in the shared buff, or fewer if 1000 ms pass or a
        /// read fails; one read may take more than answerSize, up to 128 bytes, so the result can
        /// be longer than requested.
        /// </summary>
        public async Task<List<byte>> receiveDataAsync(int answerSize)
        {
            if (answerSize == 0) return null;
            int bytesreceived = 0;
            bool receivedData = true;
     
            // The timeout covers the whole call; a cancelled read ends the loop through the catch
            // and the partial data is returned.
            var cts = new CancellationTokenSource(1000);
            while (bytesreceived < answerSize & bytesreceived < buff.Length & receivedData)
            {
                try
                {
                    // Each read appends to the shared 128-byte buff after the bytes already
                    // received; the reply is cut at the buffer's size.
                    bytesreceived += await _port.BaseStream.ReadAsync(buff, bytesreceived, buff.Length - bytesreceived, cts.Token);
                }
                catch
                {            
                    receivedData = false;
                }

                if (bytesreceived == 0)
                    receivedData = false;
            }

            // The reply is copied out of buff, so the returned list stays valid after the next
            // call reuses the buffer.
            byte[] outByte = new byte[bytesreceived];
            Array.Copy(buff, outByte, bytesreceived);

            PortMonitor.FillMonitorBuffer(PortMonitor.MonitorInBuffer, buff);

            string InMessageStr = Encoding.UTF8.GetString(outByte, 0, bytesreceived);

            PortMonitor.FillMonitorBuffer(PortMonitor.MonitorInBuffer, outByte);

            return new List<byte>(outByte); // incoming
        }

        /// <summary>
        /// Same logic as receiveDataAsync with the 2048-byte AllBuff, so a reply can be up to 2048
        /// bytes.
        /// </summary>
        public async Task<List<byte>> receiveAllDataAsync(int answerSize)
        {
            if (answerSize == 0) return null;
            int bytesreceived = 0;
            bool receivedData = true;

            // Also one 1000 ms limit for the whole call, so a long reply must arrive within it.
            var cts = new CancellationTokenSource(1000);
            while (bytesreceived < answerSize & bytesreceived < AllBuff.Length & receivedData)
            {
                try
                {
                    // Uses the 2048-byte AllBuff, so bigger replies fit; each read appends after
                    // the bytes already received.
                    bytesreceived += await _port.BaseStream.ReadAsync(AllBuff, bytesreceived, AllBuff.Length - bytesreceived, cts.Token);
                }
                catch
                {
                    receivedData = false;
                }

                if (bytesreceived == 0)
                    receivedData = false;
            }

            byte[] outByte = new byte[bytesreceived];
            Array.Copy(AllBuff, outByte, bytesreceived);

            PortMonitor.FillMonitorBuffer(PortMonitor.MonitorInBuffer, AllBuff);

            string InMessageStr = Encoding.UTF8.GetString(outByte, 0, bytesreceived);

            PortMonitor.FillMonitorBuffer(PortMonitor.MonitorInBuffer, outByte);

            return new List<byte>(outByte); // incoming
        }

        /// <summary>
        /// Start connecting with a device
        /// </summary>
        /// <param name="Device">Device.</param>
        public void StartConnection(BluetoothDevice Device)
        {
            // Only prepares the request; nothing is sent until BT_Connect runs, which must follow
            // this call or it ends at once with Error from the Init state.
            ConnState = ConnectionState.SendingRequest;

            // Dial request ended by a carriage return only; for address 0011AABBCCDD it reads
            // ATD0011AABBCCDD,TIO\r.
            string OutMessageStr = "ATD" + Device.Address + ",TIO" + "\r";
            DeviceAddress = Device.Address;
            ConnMessage = Encoding.ASCII.GetBytes(OutMessageStr).ToList<byte>();
        }

        /// <summary>
        /// Connect with a device
        /// </summary>
        public async Task<ConnectionState> BT_Connect()
        {
            // Reply text accumulated across WaitForResponse reads.
            string InMessageStr = "";
            uint emptyReads = 0;

            PortMonitor.MonitorModeDll = PortMonitor.MonitorModes.BluetoothService;
            // Loops until Connected, NoCarrier or Error, all ordered after Connected in the enum;
            // DefaultRetry empty reads (about 1 s each) in a row while waiting end it with Error.
            while (ConnState < ConnectionState.Connected)
            {
                switch (ConnState)
                {
                    case ConnectionState.SendingRequest:
                        sendData(ConnMessage);

                        // The echo of the request is read and dropped before waiting for the real
                        // response.
                        byte[] InMessageArray = (await receiveDataAsync(ConnMessage.Count)).ToArray();
                        InMessageStr = Encoding.UTF8.GetString(InMessageArray, 0, InMessageArray.Length);
                        // Clearing the text keeps the echoed request, which contains the address,
                        // from being matched by the address check below; after BT_RECONN this also
                        // restarts the accumulation.
                        InMessageStr = "";
                        ConnState = ConnectionState.WaitForResponse;
                        break;

                    case ConnectionState.WaitForResponse:
                        // Reads one byte at a time and accumulates until a known reply appears; an
                        // empty read adds nothing, and DefaultRetry empty reads in a row give Error.
                        InMessageArray = (await receiveDataAsync(1)).ToArray();
                        // receiveDataAsync(1) can return more than one byte when more has arrived,
                        // and an empty array once its 1000 ms limit passes.
                        InMessageStr += Encoding.UTF8.GetString(InMessageArray, 0, InMessageArray.Length);
                        ConnState = ConnectionState.WaitForResponse;
                        if (InMessageArray.Length > 0)
                            emptyReads = 0;
                        else if (++emptyReads >= DefaultRetry)
                            ConnState = ConnectionState.Error;
                        // Checks run in order and the last match wins, so Error or the repeated
                        // address overrides a success text in the same accumulated reply.
                        if (InMessageStr.Contains("BT_RECONN"))
                        {
                            // Wait for reconnecting
                            ConnState = ConnectionState.SendingRequest;
                        }

                        if (InMessageStr.Contains("BT_CONN_OK"))
                        {
                            // Either success text sets the flag that Command.PortBTConnected
                            // reads.
                            _btConnected = true;
                            ConnState = ConnectionState.Connected;
                        }

                        if (InMessageStr.Contains("CONNECT TIO"))
                        {
                            _btConnected = true;
                            ConnState = ConnectionState.Connected;
                        }

                        if (InMessageStr.Contains("NO CARRIER"))
                        {
                            ConnState = ConnectionState.NoCarrier;
                        }

                        if (InMessageStr.Contains("Error"))
                        {
                            ConnState = ConnectionState.Error;
                        }

                        if (InMessageStr.Contains(DeviceAddress))
                        {
                            ConnState = ConnectionState.Error;
                        }

                        break;

                    // Init, or any state reached without StartConnection, ends in Error.
                    default:
                        ConnState = ConnectionState.Error;
                        break;
                }
            }
            return ConnState;
        }

        public bool BT_Connected
        {
            get
            {
                return _btConnected;
            }
        }


        /// <summary>
        /// default read Timeout
        /// </summary>
        public int PortDefaultTimeout
        {
            get
            {
                return defTimeout_ms;
            }
        }
        /// <summary>
        /// extended read Timeout
        /// </summary>
        public int PortLongTimeout
        {
            get
            {
                return longTimeout_ms;
            }
        }

        /// <summary>
        /// -1 is SerialPort.InfiniteTimeout, so a read with it waits without limit.
        /// </summary>
        public int PortNoTimeout
        {
            get
            {
                return -1;
            }
        }

        /// <summary>
        /// Disconnect with a device
        /// </summary>
        public async Task<bool> BT_Disconnect()
        {
            PortMonitor.MonitorModeDll = PortMonitor.MonitorModes.BluetoothService;

            // Up to 5 rounds of +++ and ATH, stopping at the first reply with OK.
            byte retry = 5;
            while (retry > 0)
            {
                string OutMessageStr = "+++";
                List<byte> OutMessage = Encoding.ASCII.GetBytes(OutMessageStr).ToList<byte>();
                sendData(OutMessage);
                // Only 2 bytes are read after +++, which here carries no line end, unlike in
                // BT_Reset.
                byte[] InMessageArray = (await receiveDataAsync(2)).ToArray();
                string InMessageStr = Encoding.UTF8.GetString(InMessageArray, 0, InMessageArray.Length);

                OutMessageStr = "ATH\r\n";
                OutMessage = Encoding.ASCII.GetBytes(OutMessageStr).ToList<byte>();
                sendData(OutMessage);
                // ATH\r\n is 5 bytes, so 10 are requested: the echo plus five for the reply.
                InMessageArray = (await receiveDataAsync(OutMessage.Count + 5)).ToArray();
                InMessageStr = Encoding.UTF8.GetString(InMessageArray, 0, InMessageArray.Length);

                if (InMessageStr.Contains("OK"))
                {
                    // Only a confirmed hang-up clears the connected flag; after 5 failed rounds it
                    // stays as it was.
                    _btConnected = false;
                    return true;
                }

                retry--;
            }
            return false;
        }

    }
}
