/*
 * Acts as a Modbus RTU master over a serial port handler, running each transaction on a
 * BackgroundWorker thread. It reads register blocks, writes register blocks or raw values, and
 * reads pages of a device data log with function code 20. Each command takes two calls: a setup
 * method stores its arguments in shared instance and static fields and creates a fresh worker,
 * then the matching _Send method starts that worker. The worker's _go method builds the frame with
 * BuildMessage, sends it and validates the reply with GetResponse and CheckResponse. Outcomes are
 * published through CommandResult, which raises CommandCompleted, together with CommandRunning and
 * Info.error_mdb; block reads and writes also mirror values into Backup, and data-log pages become
 * MBDataLogLine rows in Rows.
 */
using System.Collections.Generic;
using System.Linq;
using UniversalConnect;
using UniversalConnect.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using System.ComponentModel;





namespace UniversalConnect.Modbus
{
    public class Protocol
    {
        public DispatcherTimer TimeoutTimer { get; set; }
        public String modbusStatus;
        protected static Protocol _instance = null;

        /// <summary>
        /// Command parameters written by the setup methods and read later on the worker thread by
        /// the _go methods; they always hold the values of the most recent setup call, whichever
        /// command it was for.
        /// </summary>
        private commPortHandler _portHandler { get; set; }
        private UInt16[,] _registers { get; set; }
        private byte _address { get; set; }
        private UInt16 _cmd { get; set; }
        private UInt16[] _data { get; set; }
        private int _framesPause { get; set; } = 0;
        private ModbusRegister _first { get; set; }
        private ModbusRegister _last { get; set; }
        private UInt16 _reg { get; set; }
        private UInt16 _nregs { get; set; }
        private uint _tries { get; set; }
        /// <summary>
        /// Page index sent in the function 20 request: the requested start row divided by 10 with
        /// integer division, e.g. row 123 gives page 12.
        /// </summary>
        private uint _startRow_x10 { get; set; }
        /// <summary>
        /// Static like the fields below it, so DecodeDataLogBuffer works from the values of the
        /// last ModbusCOMMAND_ReadDataLog call.
        /// </summary>
        private static uint _startRow { get; set; }
        /// <summary>
        /// Rows per data-log page and bytes per row, set from the firmware version by
        /// DatalogBufferDim and used both to size the expected reply and to locate each row inside
        /// it.
        /// </summary>
        private static Byte Row_pack { get; set; }
        private static Byte byteXrow_pack { get; set; }
        private static byte _rowNumbers { get; set; }

        private static int _versioneFW { get; set; }

     



        /// <summary>
        /// Zeroes every cell, in every function-code row, of the register table passed to the last
        /// register setup call; the array is the caller's own, so the caller sees it cleared.
        /// Before any such setup the field is null and Array.Clear throws.
        /// </summary>
        public void Clear()
        {
            System.Array.Clear(_registers, 0, _registers.Length);
        }


        /// <summary>
        /// Stored in CommandResult.Result: running is published before the first send, then success
        /// or failed when the transaction ends.
        /// </summary>
        public enum ModbusTransferResult
        {
            running,
            success,
            failed,
        }



        /// <summary>
        /// Values of the exception code byte a slave returns at index 2 of an exception reply,
        /// whose function byte has bit 0x80 set.
        /// </summary>
        public enum ModBus_Exception_Codes
        {
            ILLEGAL_FUNCTION = 0x01,
            ILLEGAL_DATA_ADDRESS = 0x02,
            ILLEGAL_DATA_VALUE = 0x03,
            SLAVE_DEVICE_FAILURE = 0x04,
            ACKNOWLEDGE = 0x05,
            SLAVE_DEVICE_BUSY = 0x06,
            MEMORY_PARITY_ERROR = 0x08,
            GATEWAY_PATH_UNAVAILABLE = 0x0A,
            GATEWAY_TARGET_DEVICE = 0x0B

        }




        /// <summary>
        /// Creates the object on first access and returns that same object on every later access.
        /// </summary>
        public static Protocol Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Protocol();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Serializable copy of the registers last read or written, with the converter and sensor
        /// IDs it belongs to; Registers is indexed directly by register address, so only addresses
        /// 0 to 1791 fit.
        /// </summary>
        [Serializable]
        public class ModbusBackup
        {
            public string ConverterID;
            public string SensorID;

            /// <summary>
            /// Lowest and highest register addresses copied so far; zero counts as not yet set, so
            /// the first copy takes the new range and later copies only widen it.
            /// </summary>
            public UInt16 FirstReg;
            public UInt16 LastReg;

            public ModbusBackup()
            {
                Registers = new UInt16[1792];
            }

            public UInt16[] Registers { get; set; }
        }

        private ModbusBackup _backup;
        /// <summary>
        /// Created empty on first read; the private setter raises CommandCompleted with the name
        /// Backup only when a different object is assigned.
        /// </summary>
        public ModbusBackup Backup
        {
            get
            {
                if (_backup == null)
                {
                    _backup = new ModbusBackup();
                }
                return _backup;
            }
            private set
            {
                if (_backup != value)
                {
                    _backup = value;
                    OnPropertyChanged("Backup");
                }
            }
        }

        /// <summary>
        /// Computes the Modbus RTU CRC-16 (start value 0xFFFF, reflected polynomial 0xA001) over
        /// every byte except the last two, which are the CRC slots themselves, so the same routine
        /// serves both for building requests and for checking replies.
        /// </summary>
        private void GetCRC(byte[] message, ref byte[] CRC)
        {
            UInt16 CRCFull = 0xFFFF;
            byte CRCHigh = 0xFF, CRCLow = 0xFF;
            for (int i = 0; i < (message.Length) - 2; i++)
            {
                // Each byte is XORed into the low end, then shifted out bit by bit, XORing 0xA001
                // whenever a 1 falls off. For a first byte 0x01: 0xFFFF ^ 0x01 = 0xFFFE; bit 0 is
                // 0, so it becomes 0x7FFF; bit 0 is then 1, so 0x3FFF ^ 0xA001 = 0x9FFE.
                CRCFull = (UInt16)(CRCFull ^ message[i]);
                for (int j = 0; j < 8; j++)
                {
                    UInt16 carrayFlag = (UInt16)(CRCFull & 0x0001);
                    CRCFull = (UInt16)(CRCFull >> 1);
                    if (carrayFlag == 1)
                        CRCFull = (UInt16)(CRCFull ^ 0xa001);
                }
            }

            // The low byte goes to CRC[0] and the high byte to CRC[1], matching the RTU rule that
            // the CRC is sent low byte first; BuildMessage and CheckResponse both rely on this
            // order.
            CRCHigh = (byte)((CRCFull >> 8) & 0xFF);
            CRCLow = (byte)(CRCFull & 0xFF);
            CRC[1] = CRCHigh;
            CRC[0] = CRCLow;
        }

        /// <summary>
        /// Writes the six-byte header shared by the requests used here and puts the CRC in the last
        /// two slots of the array the caller sized. For function 16 frames the caller must fill the
        /// byte count and data from index 6 before calling, because the CRC covers them and
        /// anything written afterwards would not be included.
        /// </summary>
        private void BuildMessage(byte address, byte cmd, ushort start, ushort n_registers, ref byte[] message)
        {
            byte[] CRC = new byte[2];

            message[0] = address;
            message[1] = cmd;
            // Start address and count are sent big-endian, high byte first; e.g. start 300
            // (0x012C) becomes 0x01, 0x2C.
            message[2] = (byte)(start >> 8);
            message[3] = (byte)start;
            message[4] = (byte)(n_registers >> 8);
            message[5] = (byte)n_registers;
            GetCRC(message, ref CRC);
            message[message.Length - 2] = (CRC[0]);
            message[message.Length - 1] = (CRC[1]);

            // The finished frame, CRC included, is also handed to PortMonitor's outgoing buffer.
            PortMonitor.FillMonitorBuffer(PortMonitor.MonitorOutBuffer, message);
        }

        /// <summary>
        /// Recomputes the CRC over all but the last two bytes and compares it with them in wire
        /// order, low then high; the array must have exactly the received frame length, since the
        /// CRC is taken from its end.
        /// </summary>
        public bool CheckResponse(byte[] response)
        {
            //perform a basic CRC check:
            byte[] CRC = new byte[2];
            GetCRC(response, ref CRC);
            if (CRC[0] == response[response.Length - 2] && CRC[1] == response[response.Length - 1])
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns false for an exception response: the function byte has bit 0x80 set and the
        /// frame is at least 5 bytes long. The array is then cut to address, function, exception
        /// code and CRC. The callers then end the command as failed.
        /// </summary>
        private bool GetResponse(ref byte[] response)
        {
            for (int index = 0; index < response.Length; index++)
            {
                if (index >= 4 && response[1] >= 0x80)
                {
                    Array.Resize(ref response, 5);
                    return false;
                }
            }
            return true;
        }

        

        #region MODBUS COMMAND 16

        /// <summary>
        /// Stores the write parameters and creates a new worker; call it before
        /// ModbusCOMMAND_16_Send. The values written come from table row First.cmd, addresses
        /// First.address through Last.address_end. Tries is the number of sends allowed when no
        /// reply can be read.
        /// </summary>
        public void ModbusCOMMAND_16(commPortHandler portHandler, UInt16[,] Registers, byte Address, ModbusRegister First, ModbusRegister Last, uint Tries)
        {
            _portHandler = portHandler;
            _registers = Registers;
            _address = Address;
            _first = First;
            _last = Last;
            _tries = Tries;

            ModbusCOMMAND_16_worker = new BackgroundWorker();
            ModbusCOMMAND_16_worker.WorkerSupportsCancellation = true;
            ModbusCOMMAND_16_worker.WorkerReportsProgress = true;
            ModbusCOMMAND_16_worker.DoWork += ModbusCOMMAND_16_worker_DoWork;
        }

        private BackgroundWorker ModbusCOMMAND_16_worker;
        private void ModbusCOMMAND_16_worker_DoWork(object sender, DoWorkEventArgs e)
        {
            ModbusCOMMAND_16_go((BackgroundWorker)sender, e);
        }

        /// <summary>
        /// Starts the worker from the last ModbusCOMMAND_16 call. If that worker is still busy,
        /// RunWorkerAsync throws InvalidOperationException and the catch drops the request, as it
        /// also does when no setup call was made.
        /// </summary>
        public void ModbusCOMMAND_16_Send()
        {
            try
            {
                ModbusCOMMAND_16_worker.RunWorkerAsync();
            }
            catch { }
        }

        /// <summary>
        /// Runs on the worker thread. Builds one function 16 frame, then sends it and reads the
        /// reply up to _tries times; with _tries above zero every exit from the retry loop clears
        /// CommandRunning, so the outer while loop makes a single pass.
        /// </summary>
        public void ModbusCOMMAND_16_go(BackgroundWorker worker, DoWorkEventArgs e)
        {
            try
            {
                CommandRunning = true;
                while (CommandRunning)
                {
                    // The register count includes both ends: First.address 10 and Last.address_end
                    // 12 give 12 - 10 + 1 = 3.
                    UInt16 nregs = _last.address_end;
                    nregs -= (UInt16)_first.address;
                    nregs++;
                    // Frame layout is 6 header bytes, 1 byte count, 2 bytes per register and 2 CRC
                    // bytes, so 3 registers make 9 + 6 = 15 bytes. A normal reply echoes address,
                    // function, start and count plus CRC, which is 8 bytes.
                    byte[] message = new byte[9 + 2 * nregs];
                    byte[] response = new byte[8];

                    for (int index = 0; index < nregs; index++)
                    {
                        // Each value from table row First.cmd is written big-endian, high byte
                        // first, starting at index 7.
                        message[7 + 2 * index] = (byte)((_registers[_first.cmd, _first.address + index] >> 8) & 0xFF);
                        message[8 + 2 * index] = (byte)(_registers[_first.cmd, _first.address + index] & 0xFF);
                    }

                    // Byte count field: 3 registers give 6. It and the data must be in place
                    // before BuildMessage so that the CRC includes them.
                    message[6] = (byte)(nregs * 2);
                    BuildMessage(_address, Info.CMD16, (ushort)(_first.address), (ushort)(nregs), ref message);


                    // Assigning a new result object raises CommandCompleted even for the running
                    // state, so listeners see the start of the command as well as its end.
                    CommandResult = new ModbusCommandResult { Result = ModbusTransferResult.running, Message = "Command Running" };
                    // i counts down only in the catch below. A reply that arrives but fails the
                    // exception check or the CRC ends the command at once with no further try,
                    // while an exception from receiving or handling the reply sends the same frame
                    // again.
                    for (uint i = _tries; i > 0; )
                    {
                        // sendData sits outside the inner try, so an exception while sending skips
                        // the retries and goes straight to the outer catch.
                        _portHandler.sendData(message.ToList());
                        try
                        {
                            // Asks for the 8 bytes of a normal reply; the received list replaces
                            // response, so the checks below use the length actually read.
                            List<byte> list = _portHandler.receiveData(response.Length);

                            PortMonitor.FillMonitorBuffer(PortMonitor.MonitorInBuffer, list);
                            response = list.ToArray();

                            // Exception replies are rejected before the CRC is looked at, so a
                            // function byte with 0x80 set reports Exception response whatever its
                            // CRC.
                            if (GetResponse(ref response))
                            {
                                if (CheckResponse(response))
                                {

                                    CommandResult = new ModbusCommandResult { Result = ModbusTransferResult.success, Message = "Write Success" };
                                    CommandRunning = false;
                                    Info.error_mdb = false;

                                    // Table row 4 is never mirrored into Backup; for other rows
                                    // the written range is copied at the same addresses.
                                    if (_first.cmd != 4)
                                    {
                                        for (int index = _first.address; index <= _last.address_end; index++)
                                        {
                                            Backup.Registers[index] = _registers[_first.cmd, index];
                                        }

                                        // Range bookkeeping with 0 as unset: starting from 0 and
                                        // 0, a write of 10..12 sets FirstReg to 10 and LastReg to
                                        // First.address_end, then raises LastReg to 12 if it is
                                        // lower; a later write of 5..6 lowers FirstReg to 5 and
                                        // leaves LastReg at 12.
                                        if (Backup.FirstReg == 0)
                                        {
                                            Backup.FirstReg = _first.address;
                                        }
                                        if (Backup.LastReg == 0)
                                        {
                                            Backup.LastReg = _first.address_end;
                                        }
                                        if (Backup.FirstReg > _first.address)
                                        {
                                            Backup.FirstReg = _first.address;
                                        }
                                        if (Backup.LastReg < _last.address_end)
                                        {
                                            Backup.LastReg = _last.address_end;
                                        }
                                    }
                                    break;
                                }
                                else
                                {
                                    CommandResult = new ModbusCommandResult { Result = ModbusTransferResult.failed, Message = "CRC error" };
                                    CommandRunning = false;
                                    Info.error_mdb = true;
                                    break;
                                }
                            }
                            else
                            {
                                CommandResult = new ModbusCommandResult { Result = ModbusTransferResult.failed, Message = "Exception response" };
                                CommandRunning = false;
                                Info.error_mdb = true;
                                break;
                            }
                        }
                        catch
                        {
                            // Only here is a try used up: with _tries 3, the third failed receive
                            // records the final failure, and both loops end.
                            if (--i == 0)
                            {

                                CommandRunning = false;
                                CommandResult = new ModbusCommandResult { Result = ModbusTransferResult.failed, Message = "Write COM Error" };
                                Info.error_mdb = true;
                            }
                        }
                    }//for
                }//while 

            }
            catch
            {
                // Reached for errors outside the retry handling, such as an exception from
                // sendData or from building the frame.
                CommandRunning = false;
                Info.error_mdb = true;
                CommandResult = new ModbusCommandResult { Result = ModbusTransferResult.failed, Message = "Write COM Error" };
            }
        }
        #endregion



        #region MODBUS COMMAND 3 | 4 | 1 | 2

        /// <summary>
        /// Setup for a block read. First.cmd is both the function code put in the request and the
        /// table row that receives the values, and the block runs from First.address to
        /// Last.address_end inclusive. Call ModbusCOMMAND_3_4_Send afterwards.
        /// </summary>
        public void ModbusCOMMAND_3_4(commPortHandler portHandler, UInt16[,] Registers, byte Address, ModbusRegister First, ModbusRegister Last, uint Tries)
        {
            _portHandler = portHandler;
            _registers = Registers;
            _address = Address;
            _first = First;
            _last = Last;
            _tries = Tries;

            ModbusCOMMAND_3_4_worker = new BackgroundWorker();
            ModbusCOMMAND_3_4_worker.WorkerSupportsCancellation = true;
            ModbusCOMMAND_3_4_worker.WorkerReportsProgress = true;
            ModbusCOMMAND_3_4_worker.DoWork += ModbusCOMMAND_3_4_worker_DoWork;
        }

        private BackgroundWorker ModbusCOMMAND_3_4_worker;
        private void ModbusCOMMAND_3_4_worker_DoWork(object sender, DoWorkEventArgs e)
        {
            ModbusCOMMAND_3_4_go((BackgroundWorker)sender, e);
        }

        /// <summary>
        /// Starts the worker from the last ModbusCOMMAND_3_4 call; a request made while it is busy
        /// is dropped by the catch.
        /// </summary>
        public void ModbusCOMMAND_3_4_Send()
        {
            try
            {
                ModbusCOMMAND_3_4_worker.RunWorkerAsync();
            }
            catch { }
        }

        /// <summary>
        /// Runs on the worker thread with the same retry and result rules as the function 16
        /// worker; on a valid reply it stores the received values in the register table before
        /// publishing success.
        /// </summary>
        public void ModbusCOMMAND_3_4_go(BackgroundWorker worker, DoWorkEventArgs e)
        {
            try
            {
                CommandRunning = true;
                while (CommandRunning)
                {
                    UInt16 nregs = _last.address_end;
                    nregs -= (UInt16)_first.address;
                    nregs++;
                    // A read request is only header and CRC, 8 bytes, with the count field holding
                    // the number of registers.
                    byte[] message = new byte[8];
                    // Expected reply: address, function, byte count, 2 bytes per register and CRC,
                    // so 4 registers give 5 + 8 = 13 bytes.
                    byte[] response = new byte[5 + nregs * 2];
                    BuildMessage(_address, (byte)(_first.cmd), (ushort)(_first.address), (ushort)(nregs), ref message);


                    CommandResult = new ModbusCommandResult { Result = ModbusTransferResult.running, Message = "Command Running" };
                    for (uint i = _tries; i > 0; )
                    {
                        _portHandler.sendData(message.ToList());
                        try
                        {
                            List<byte> list = _portHandler.receiveData(response.Length);
                            PortMonitor.FillMonitorBuffer(PortMonitor.MonitorInBuffer, list);

                            response = list.ToArray();
                            if (GetResponse(ref response))
                            {
                                if (CheckResponse(response))
                                {
                                    // The count comes from the reply length actually received: a
                                    // 13-byte reply gives (13 - 5) / 2 = 4. Register k is built
                                    // big-endian from bytes 3 + 2k and 4 + 2k; e.g. 0x01 and 0x2C
                                    // give 256 + 44 = 300.
                                    for (int index = 0; index < (response.Length - 5) / 2; index++)
                                    {
                                        _registers[_first.cmd, _first.address + index] = response[(2 * index) + 3];
                                        _registers[_first.cmd, _first.address + index] <<= 8;
                                        _registers[_first.cmd, _first.address + index] += response[(2 * index) + 4];
                                    }

                                    // Rows other than 4 are copied into Backup with the same range
                                    // bookkeeping as after a write. If this copy throws, the catch
                                    // skips the success result, but the command still ends with
                                    // CommandRunning cleared and Info.error_mdb false.
                                    try
                                    {


                                        if (_first.cmd != 4)
                                        {
                                            for (int index = _first.address; index <= _last.address_end; index++)
                                            {
                                                Backup.Registers[index] = _registers[_first.cmd, index];
                                            }

                                            if (Backup.FirstReg == 0)
                                            {
                                                Backup.FirstReg = _first.address;
                                            }
                                            if (Backup.LastReg == 0)
                                            {
                                                Backup.LastReg = _first.address_end;
                                            }
                                            if (Backup.FirstReg > _first.address)
                                            {
                                                Backup.FirstReg = _first.address;
                                            }
                                            if (Backup.LastReg < _last.address_end)
                                            {
                                                Backup.LastReg = _last.address_end;
                                            }
                                        }
                                        CommandResult = new ModbusCommandResult { Result = ModbusTransferResult.success, Message = "Read Success" };
                                    }
                                    catch (Exception exc)
                                    {
                                        string s = exc.Message;
                                    }

                                    CommandRunning = false;
                                    Info.error_mdb = false;

                                    break;
                                }
                                else
                                {
                                    CommandResult = new ModbusCommandResult { Result = ModbusTransferResult.failed, Message = "CRC error" };
                                    CommandRunning = false;
                                    Info.error_mdb = true;
                                    break;
                                }
                            }
                            else
                            {
                                CommandResult = new ModbusCommandResult { Result = ModbusTransferResult.failed, Message = "Exception response" };
                                CommandRunning = false;
                                Info.error_mdb = true;
                                break;
                            }
                        }
                        catch
                        {
                            if (--i == 0)
                            {
                                CommandRunning = false;
                                CommandResult = new ModbusCommandResult { Result = ModbusTransferResult.failed, Message = "Read COM Error" };
                                Info.error_mdb = true;
                            }

                        }
                    }//for
                }//while               
            }
            catch
            {
                CommandRunning = false;
                Info.error_mdb = true;
                CommandResult = new ModbusCommandResult { Result = ModbusTransferResult.failed, Message = "Read COM error" };
            }
        }
        #endregion


        /// <summary>
        /// Pairs the transfer state with a short text such as Read Success, CRC error or Exception
        /// response.
        /// </summary>
        public class ModbusCommandResult
        {
            public ModbusTransferResult Result;
            public string Message;
        }

        /// <summary>
        /// Raised through OnPropertyChanged for changes of CommandResult and Backup, and the
        /// property name in the arguments tells which. Because the _go methods assign
        /// CommandResult, handlers run on the worker thread, not on the dispatcher thread.
        /// </summary>
        public event PropertyChangedEventHandler CommandCompleted;

        /// <summary>
        /// Every assignment in this file creates a new object, so the reference comparison differs
        /// and each assignment raises CommandCompleted.
        /// </summary>
        public ModbusCommandResult CommandResult
        {
            get
            {
                return _commandResult;
            }
            set
            {
                if (value != _commandResult)
                {
                    _commandResult = value;
                    OnPropertyChanged("CommandResult");
                }
            }
        }
        private ModbusCommandResult _commandResult;

        /// <summary>
        /// Set true when a _go method starts and false when it ends. Unlike CommandResult, changing
        /// it raises no event, so code waiting on it must poll.
        /// </summary>
        public bool CommandRunning
        {
            get
            {
                return _commandRunning;
            }
            set
            {
                if (value != _commandRunning)
                {
                    _commandRunning = value;
                }
            }
        }
        private bool _commandRunning;

        /// <summary>
        /// CallerMemberName would supply the caller's name, but both callers here pass the property
        /// name explicitly.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string name = null)
        {
            CommandCompleted?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        //*MODBUS COMMAND 20*-------------------------------------------------------------------
        public void ModbusCOMMAND_ReadDataLog(commPortHandler portHandler, int VersioneFW, uint Start, byte RowNumbers, uint Tries)
        {
            // Setup for a function 20 data-log read: stores start row, row count and firmware
            // version in static fields, derives the page index and sizes the expected reply. The
            // slave address is not set here, so the request uses the _address left by an earlier
            // setup call.
            _portHandler = portHandler;
            _startRow = Start;
            _rowNumbers = RowNumbers;
            _startRow_x10 = Start / 10;
            _tries = Tries;
            _versioneFW = VersioneFW;

            // Must run before the worker starts, since both the reply length and the row offsets
            // used in DecodeDataLogBuffer depend on the sizes it sets.
            DatalogBufferDim(VersioneFW);

            ModbusCOMMAND_ReadDataLog_worker = new BackgroundWorker();
            ModbusCOMMAND_ReadDataLog_worker.WorkerSupportsCancellation = true;
            ModbusCOMMAND_ReadDataLog_worker.WorkerReportsProgress = true;
            ModbusCOMMAND_ReadDataLog_worker.DoWork += ModbusCOMMAND_ReadDataLog_worker_DoWork;
        }
        private BackgroundWorker ModbusCOMMAND_ReadDataLog_worker;
        private void ModbusCOMMAND_ReadDataLog_worker_DoWork(object sender, DoWorkEventArgs e)
        {
            ModbusCOMMAND_ReadDataLog_go((BackgroundWorker)sender, e);
        }

        /// <summary>
        /// Starts the data-log worker; a request made while it is busy is dropped by the catch.
        /// </summary>
        public void ModbusCOMMAND_ReadDataLog_Send()
        {
            try
            {
                ModbusCOMMAND_ReadDataLog_worker.RunWorkerAsync();
            }
            catch { }
        }
        /// <summary>
        /// Uses the same send, retry and result handling as the register workers; on a valid page
        /// it decodes the rows into Rows before publishing success.
        /// </summary>
        public void ModbusCOMMAND_ReadDataLog_go(BackgroundWorker worker, DoWorkEventArgs e)
        {
            try
            {
                CommandRunning = true;
                while (CommandRunning)
                {
                    byte[] message = new byte[8];
                    // Reply length comes from DatalogBufferDim, e.g. 3205 bytes for firmware 308
                    // or later.
                    byte[] response = new byte[DatalogBufferLenght];
                    // Function 20 request in the usual 8-byte layout: the start field holds the
                    // page index and the count field holds page index + 10, e.g. 12 and 22 for
                    // start row 123.
                    BuildMessage(_address, 20, (ushort)(_startRow_x10), (ushort)(_startRow_x10 + 10), ref message);

                    CommandResult = new ModbusCommandResult { Result = ModbusTransferResult.running, Message = "Command Running" };

                    for (uint i = _tries; i > 0; )
                    {
                        _portHandler.sendData(message.ToList());
                        try
                        {
                            List<byte> list = _portHandler.receiveData(response.Length);
                            PortMonitor.FillMonitorBuffer(PortMonitor.MonitorInBuffer, list);

                            response = list.ToArray();
                            if (GetResponse(ref response))
                            {
                                if (CheckResponse(response))
                                {
                                    // Rows is replaced before CommandResult is set, so a
                                    // CommandCompleted handler for success already sees the new
                                    // rows.
                                    Rows = DecodeDataLogBuffer(response);

                                    try
                                    {
                                        CommandResult = new ModbusCommandResult { Result = ModbusTransferResult.success, Message = "Read Success" };
                                    }
                                    catch (Exception exc)
                                    {
                                        string s = exc.Message;
                                    }

                                    CommandRunning = false;
                                    Info.error_mdb = false;

                                    break;
                                }
                                else
                                {
                                    CommandResult = new ModbusCommandResult { Result = ModbusTransferResult.failed, Message = "CRC error" };
                                    CommandRunning = false;
                                    Info.error_mdb = true;
                                    break;
                                }
                            }
                            else
                            {
                                CommandResult = new ModbusCommandResult { Result = ModbusTransferResult.failed, Message = "Exception response" };
                                CommandRunning = false;
                                Info.error_mdb = true;
                                break;
                            }
                        }
                        catch
                        {
                            if (--i == 0)
                            {
                                CommandRunning = false;
                                CommandResult = new ModbusCommandResult { Result = ModbusTransferResult.failed, Message = "Read COM Error" };
                                Info.error_mdb = true;
                            }

                        }
                    }//for
                }//while               
            }
            catch
            {
                CommandRunning = false;
                Info.error_mdb = true;
                CommandResult = new ModbusCommandResult { Result = ModbusTransferResult.failed, Message = "Read COM error" };
            }
        }
        /// <summary>
        /// Chooses page geometry by firmware version: below 300, 27 rows of 19 bytes; 300 to 307,
        /// 100 rows of 20 bytes; 308 and above, 100 rows of 32 bytes.
        /// </summary>
        private void DatalogBufferDim(int _versione)
        {

            if (_versione < 300)
            {
                byteXrow_pack = 19;
                Row_pack = 27;
            }
            else if (_versione < 308)
            {
                byteXrow_pack = 20;
                Row_pack = 100;
            }
            else
            {
                byteXrow_pack = 32;//from 308
                Row_pack = 100;
            }
            // Payload plus 3 header bytes and 2 CRC bytes: 27 × 19 + 5 = 518, 100 × 20 + 5 = 2005,
            // 100 × 32 + 5 = 3205.
            DatalogBufferLenght = Row_pack * byteXrow_pack + 5;
        }
        /// <summary>
        /// Static, so it holds the size from the most recent DatalogBufferDim call.
        /// </summary>
        public static int DatalogBufferLenght { get; set; }
        public byte[] DatalogBuffer { get; set; }
        /// <summary>
        /// Decodes _rowNumbers rows from a page that still has its header and CRC. The page starts at
        /// row Start/10 × 10, so row Start sits Start % 10 rows into the payload.
        /// </summary>
        public List<MBDataLogLine> DecodeDataLogBuffer(byte[] rowsBuffer)
        {
            // Drops the address, function and byte-count bytes at the front and the 2 CRC bytes at
            // the end, leaving only row data.
            byte[] buffer = new byte[rowsBuffer.Length - 5];
            Array.Copy(rowsBuffer, 3, buffer, 0, buffer.Length);
            List<MBDataLogLine> rows = new List<MBDataLogLine>();

            // Takes _rowNumbers consecutive rows starting Start % 10 rows into the page; each one
            // is numbered Start + i.
            for (uint i = 0; i < _rowNumbers; i++)
            {
                uint RowNumber = i + _startRow;

                MBDataLogLine dataLogLine = new MBDataLogLine();

                // Byte offset of the row: start row 123, 32-byte rows and i = 1 give (1 + 3) × 32
                // = 128.
                uint start = (i + _startRow % 10) * byteXrow_pack;
                dataLogLine.RowNumber = RowNumber;
                // BitConverter reads in the machine's byte order, little-endian on usual Windows
                // hardware, so these floats are taken low byte first, unlike the big-endian
                // register values.
                dataLogLine.Flow = (BitConverter.ToSingle(buffer, (int)start));

                dataLogLine.TotalPositive = BitConverter.ToSingle(buffer, (int)(start + 4));
                dataLogLine.TotalNegative = BitConverter.ToSingle(buffer, (int)(start + 8));


                Byte Errors;
                try

                {
                    // Timestamp bytes: hour at 12, minute at 13, day at 14, month at 15, years
                    // since 2000 at 16, with seconds fixed at zero. An impossible date makes the
                    // constructor throw, and the catch leaves Timestamp at its default DateTime
                    // value.
                    DateTime DT = new DateTime(buffer[(start) + 16] + 2000, buffer[(start) + 15], buffer[(start) + 14], buffer[(start) + 12], buffer[(start) + 13], 00);
                    dataLogLine.Timestamp = DT;

                }
                catch (Exception exc)
                {
                    string s = exc.Message;
                }


                // Temperature is stored offset by 50: a byte of 75 gives 25.
                dataLogLine.PCBtemperature = buffer[(start) + 17];
                dataLogLine.PCBtemperature -= 50;

                // Battery voltage is stored in tenths: a byte of 36 gives 3.6.
                dataLogLine.BatteryVoltage = buffer[(start) + 18];
                dataLogLine.BatteryVoltage /= (float)10.0;

                // Error bitmask: each set bit appends its label and a comma, so 0x06 yields EMPTY
                // PIPE,FLOW MAX once the trailing comma is cut; zero is shown as --.
                Errors = buffer[(start) + 19];
                dataLogLine.Errors = string.Empty;


                if (Errors != 0)
                {
                    if ((Errors & 0x1) > 0) { dataLogLine.Errors += "EXC Failure,"; }
                    if ((Errors & 0x2) > 0) { dataLogLine.Errors += "EMPTY PIPE,"; }
                    if ((Errors & 0x4) > 0) { dataLogLine.Errors += "FLOW MAX,"; }
                    if ((Errors & 0x8) > 0) { dataLogLine.Errors += "FLOW MIN,"; }
                    if ((Errors & 0x10) > 0) { dataLogLine.Errors += "PULSES OVERLAP,"; }
                    if ((Errors & 0x20) > 0) { dataLogLine.Errors += "READ ERROR,"; }
                    if ((Errors & 0x40) > 0) { dataLogLine.Errors += "bit 7,"; }
                    if ((Errors & 0x80) > 0) { dataLogLine.Errors += "bit 8,"; }

                    dataLogLine.Errors = dataLogLine.Errors.Remove(dataLogLine.Errors.Length - 1);//elimino l'ultima virgola
                }
                else
                {
                    dataLogLine.Errors = "--";
                }

                // Only the 32-byte rows of firmware 308 and later carry these fields (AuxInt at
                // 20, floats at 22 and 26, energy at 30, LogType at 31); for older versions they
                // keep their default values.
                if (_versioneFW >= 308)
                {
                    dataLogLine.AuxInt = BitConverter.ToInt16(buffer, (int)(start + 20));
                    dataLogLine.AuxFloat1 = BitConverter.ToSingle(buffer, (int)(start + 22));
                    // A value equal to float.MaxValue or positive infinity, or NaN, is replaced by
                    // 0.
                    if (dataLogLine.AuxFloat1 >= float.MaxValue || float.IsNaN(dataLogLine.AuxFloat1))
                    {
                        dataLogLine.AuxFloat1 = (float)0;
                    }

                    dataLogLine.AuxFloat2 = BitConverter.ToSingle(buffer, (int)(start + 26));
                    if (dataLogLine.AuxFloat2 >= float.MaxValue || float.IsNaN(dataLogLine.AuxFloat2))
                    {
                        dataLogLine.AuxFloat2 = (float)0;
                    }

                    // Byte 30 is shown as a percent string, e.g. 80 becomes 80 %.
                    dataLogLine.BatteryEnergy = buffer[(start) + 30].ToString() + " %";

                    dataLogLine.LogType = buffer[(start) + 31];
                }
                rows.Add(dataLogLine);
            }

            return rows;
        }
        /// <summary>
        /// One decoded data-log row; the Aux fields, BatteryEnergy and LogType are filled only for
        /// firmware 308 and later.
        /// </summary>
        public class MBDataLogLine
        {
            public UInt32 RowNumber { get; set; }
            public DateTime Timestamp { get; set; }
            public string Errors { get; set; }
            public float PCBtemperature { get; set; }
            public float BatteryVoltage { get; set; }
            public float Flow { get; set; }
            public float TotalPositive { get; set; }
            public float TotalNegative { get; set; }
            public string BatteryEnergy { get; set; }

            public float AuxFloat1 { get; set; }
            public float AuxFloat2 { get; set; }

            public short AuxInt { get; set; }
            public Byte LogType { get; set; }
        }
        /// <summary>
        /// Result of the last successful data-log read; each read replaces it rather than adding to
        /// it.
        /// </summary>
        public List<MBDataLogLine> Rows { get; set;  }

  

        public bool SendFc20(byte address, UInt16 start_row_x10)
        {
            return false;
        }
        public bool SendFc20(byte address, UInt16 start, UInt16 n_page)
        {
            return false;
        }
        //--------------------------------------------------------------------------------------

        #region MODBUS COMMAND - Send function
        public void ModbusCOMMAND_SendFunction(commPortHandler portHandler, byte Address, ushort Reg, ushort[] Data, uint Tries, int FramePause)
        {
            // Setup for writing one value: only Data[0] is sent, to register Reg, in the function
            // 16 frame layout. Call ModbusCOMMAND_SendFunction_Send afterwards.
            _portHandler = portHandler;

            _address = Address;
            _reg = Reg;
            _tries = Tries;
            _data = Data;
            _framesPause = FramePause;

            ModbusCOMMAND_SendFunction_worker = new BackgroundWorker();
            ModbusCOMMAND_SendFunction_worker.WorkerSupportsCancellation = true;
            ModbusCOMMAND_SendFunction_worker.WorkerReportsProgress = true;
            ModbusCOMMAND_SendFunction_worker.DoWork += ModbusCOMMAND_SendFunction_worker_DoWork;
        }
        private BackgroundWorker ModbusCOMMAND_SendFunction_worker;
        private void ModbusCOMMAND_SendFunction_worker_DoWork(object sender, DoWorkEventArgs e)
        {
            ModbusCOMMAND_SendFunction_go((BackgroundWorker)sender, e);
        }
        /// <summary>
        /// Starts the single-value worker; a request made while it is busy is dropped by the catch.
        /// </summary>
        public void ModbusCOMMAND_SendFunction_Send()
        {
            try
            {
                ModbusCOMMAND_SendFunction_worker.RunWorkerAsync();
            }
            catch { }
        }
        /// <summary>
        /// Uses the same send, retry and result rules as the block write, but copies nothing into
        /// Backup.
        /// </summary>
        private void ModbusCOMMAND_SendFunction_go(BackgroundWorker worker, DoWorkEventArgs e)
        {
            try
            {
                CommandRunning = true;
                while (CommandRunning)
                {
                    UInt16 nregs = 1;
                    // One register gives 9 + 2 = 11 bytes, with byte count 2, the value big-endian
                    // at indexes 7 and 8, and an 8-byte echo expected in reply.
                    byte[] message = new byte[9 + nregs * 2];
                    byte[] response = new byte[8];

                    message[6] = (byte)((1) * 2);

                    for (int index = 0; index < 1; index++)
                    {
                        message[7 + 2 * index] = (byte)((_data[index] >> 8) & 0xFF);
                        message[8 + 2 * index] = (byte)(_data[index] & 0xFF);
                    }

                    BuildMessage(_address, Info.CMD16, (ushort)(_reg), (ushort)(nregs), ref message);

                    CommandResult = new ModbusCommandResult { Result = ModbusTransferResult.running, Message = "Command Running" };
                    for (uint i = _tries; i > 0; )
                    {
                        _portHandler.sendData(message.ToList());
                        try
                        {
                            List<byte> list = _portHandler.receiveData(response.Length);
                            PortMonitor.FillMonitorBuffer(PortMonitor.MonitorInBuffer, list);


                            response = list.ToArray();
                            if (GetResponse(ref response))
                            {
                                if (CheckResponse(response))
                                {
                                    CommandResult = new ModbusCommandResult { Result = ModbusTransferResult.success, Message = "Write Success" };
                                    CommandRunning = false;
                                    Info.error_mdb = false;

                                    break;
                                }
                                else
                                {
                                    CommandResult = new ModbusCommandResult { Result = ModbusTransferResult.failed, Message = "CRC error" };
                                    CommandRunning = false;
                                    Info.error_mdb = true;
                                    break;
                                }
                            }
                            else
                            {
                                CommandResult = new ModbusCommandResult { Result = ModbusTransferResult.failed, Message = "Exception response" };
                                CommandRunning = false;
                                Info.error_mdb = true;
                                break;
                            }
                        }
                        catch
                        {
                            if (--i == 0)
                            {
                                CommandRunning = false;
                                CommandResult = new ModbusCommandResult { Result = ModbusTransferResult.failed, Message = "Write COM Error" };
                                Info.error_mdb = true;
                            }
                        }
                    }//for
                }//while 
            }
            catch
            {
                CommandRunning = false;
                Info.error_mdb = true;
                CommandResult = new ModbusCommandResult { Result = ModbusTransferResult.failed, Message = "Write COM error" };
            }
        }

        #endregion

        #region MODBUS COMMAND - Send command
        /// <summary>
        /// Setup for writing Lenght consecutive registers from Values starting at Reg; Values must
        /// hold at least Lenght elements, since the worker reads indexes 0 to Lenght - 1. Call
        /// ModbusCOMMAND_SendCommand_Send afterwards.
        /// </summary>
        public void ModbusCOMMAND_SendCommand(commPortHandler portHandler, byte Address, ushort Reg, ushort Lenght, ushort[] Values, uint Tries, int FramePause)
        {
            _portHandler = portHandler;

            _address = Address;
            _reg = Reg;
            _nregs = Lenght;//# of registers
            _tries = Tries;
            _data = Values;
            _framesPause = FramePause;

            ModbusCOMMAND_SendCommand_worker = new BackgroundWorker();
            ModbusCOMMAND_SendCommand_worker.WorkerSupportsCancellation = true;
            ModbusCOMMAND_SendCommand_worker.WorkerReportsProgress = true;
            ModbusCOMMAND_SendCommand_worker.DoWork += ModbusCOMMAND_SendCommand_worker_DoWork;
        }
        private BackgroundWorker ModbusCOMMAND_SendCommand_worker;
        private void ModbusCOMMAND_SendCommand_worker_DoWork(object sender, DoWorkEventArgs e)
        {
            ModbusCOMMAND_SendCommand_go((BackgroundWorker)sender, e);
        }

        /// <summary>
        /// Starts the multi-value worker; a request made while it is busy is dropped by the catch.
        /// </summary>
        public void ModbusCOMMAND_SendCommand_Send()
        {
            try
            {
                ModbusCOMMAND_SendCommand_worker.RunWorkerAsync();
            }
            catch { }
        }
        /// <summary>
        /// Multi-register write with the same retry and result handling as the other writes; like
        /// the single-value write, it does not update Backup.
        /// </summary>
        public void ModbusCOMMAND_SendCommand_go(BackgroundWorker worker, DoWorkEventArgs e)
        {
            try
            {
                CommandRunning = true;
                while (CommandRunning)
                {


                    // Frame size is 9 + 2 × _nregs, e.g. 17 bytes for 4 registers.
                    byte[] message = new byte[9 + _nregs * 2];
                    byte[] response = new byte[8];

                    // The byte count keeps only the low 8 bits of _nregs × 2, e.g. 8 for 4
                    // registers.
                    message[6] = (byte)((_nregs) * 2);

                    // Values go big-endian from index 7 and must be written before BuildMessage so
                    // that the CRC covers them.
                    for (int index = 0; index < _nregs; index++)
                    {
                        message[7 + 2 * index] = (byte)((_data[index] >> 8) & 0xFF);
                        message[8 + 2 * index] = (byte)(_data[index] & 0xFF);
                    }

                    BuildMessage(_address, Info.CMD16, (ushort)(_reg), (ushort)(_nregs), ref message);

                    CommandResult = new ModbusCommandResult { Result = ModbusTransferResult.running, Message = "Command Running" };
                    for (uint i = _tries; i > 0; )
                    {
                        _portHandler.sendData(message.ToList());
                        try
                        {
                            List<byte> list = _portHandler.receiveData(response.Length);
                            PortMonitor.FillMonitorBuffer(PortMonitor.MonitorInBuffer, list);

                            response = list.ToArray();
                            if (GetResponse(ref response))
                            {
                                if (CheckResponse(response))
                                {
                                    CommandResult = new ModbusCommandResult { Result = ModbusTransferResult.success, Message = "Write Success" };
                                    CommandRunning = false;
                                    Info.error_mdb = false;

                                    break;
                                }
                                else
                                {
                                    CommandResult = new ModbusCommandResult { Result = ModbusTransferResult.failed, Message = "CRC error" };
                                    CommandRunning = false;
                                    Info.error_mdb = true;
                                    break;
                                }
                            }
                            else
                            {
                                CommandResult = new ModbusCommandResult { Result = ModbusTransferResult.failed, Message = "Exception response" };
                                CommandRunning = false;
                                Info.error_mdb = true;
                                break;
                            }
                        }
                        catch
                        {
                            if (--i == 0)
                            {

                                CommandRunning = false;
                                CommandResult = new ModbusCommandResult { Result = ModbusTransferResult.failed, Message = "Write COM Error" };
                                Info.error_mdb = true;
                            }
                        }
                    }//for
                }//while 

            }
            catch
            {
                CommandRunning = false;
                Info.error_mdb = true;
                CommandResult = new ModbusCommandResult { Result = ModbusTransferResult.failed, Message = "Write COM error" };
            }
        }
        #endregion
    }
}
