/*
 * Writes a span of values from a caller-supplied two-dimensional array to consecutive Modbus
 * registers with one function-16 request, run on a background worker that Send starts. Values come
 * from the row named by the first span's function code, from its start address through the last
 * span's end address. The worker sends the frame and expects an 8-byte echo reply, retrying only
 * thrown errors; an exception reply or CRC mismatch fails at once. On success, spans whose
 * function code is not 4 are mirrored into Instance.Backup. CommandResult reports through
 * CommandCompleted, and the shared Info.error_mdb flag follows the outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

using static UniversalConnect.Modbus.Protocol;
using UniversalConnect.Utility;
using System.Runtime.CompilerServices;

namespace UniversalConnect.Modbus
{
    /// <summary>
    /// One instance per write; a Send while the worker is busy is swallowed by Send and does
    /// nothing.
    /// </summary>
    public class WriteModbusRegisters //UC implementation  ModbusCOMMAND_16
    {
        #region constructor&destructor

        /// <summary>
        /// Registers is kept as the same array and read only when the worker runs, so it is sent as
        /// it stands then. First gives the row and start address, Last only the end address.
        /// </summary>
        public WriteModbusRegisters(
            commPortHandler portHandler,
            UInt16[,] Registers,
            byte Address, 
            ModbusRegister First,
            ModbusRegister Last,
            uint Tries
            )
        {
            this._portHandler = portHandler;
            this._registers = Registers;
            this._address = Address;
            this._first = First;
            this._last = Last;
            this._tries = Tries;

            ModbusCOMMAND_16_worker = new BackgroundWorker();
            ModbusCOMMAND_16_worker.WorkerSupportsCancellation = true;
            ModbusCOMMAND_16_worker.WorkerReportsProgress = true;
            ModbusCOMMAND_16_worker.DoWork += new DoWorkEventHandler(ModbusCOMMAND_16_worker_DoWork);
        }

        #endregion

        #region framework code

        private BackgroundWorker ModbusCOMMAND_16_worker;

        private void ModbusCOMMAND_16_worker_DoWork(object sender, DoWorkEventArgs e)
        {
            ModbusCOMMAND_16_go(ModbusCOMMAND_16_worker, e);
        }

        public void Send()
        {
            try
            {
                ModbusCOMMAND_16_worker.RunWorkerAsync();
            }
            catch
            {

            }
        }
        #endregion

        private void ModbusCOMMAND_16_go(BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                CommandRunning = true;
                // Success, CRC mismatch, exception reply and the last failed try each clear
                // CommandRunning, ending the outer loop.
                while (CommandRunning)
                {
                    // Inclusive count: address 100 through address_end 104 gives 5 registers.
                    UInt16 reg_length = (UInt16)(((_last.address_end - _first.address)+1));

                    // 9 + 2n bytes: 7-byte header, two bytes per register and two CRC bytes; 5
                    // registers give 19 bytes.
                    Byte[] message = new byte[9 + 2 * reg_length];  //WRITE MESSAGE
                    Byte[] Buffer = new byte[8];    //READ ANSWER(8)!

                    for (int i = 0; i < reg_length; i++)  //this cycle is to be done only for WRITE MULTIPLE compatible protocol
                    {
                        // Register values go high byte first from row first.cmd. The function code
                        // only picks the row; the request is always function 16.
                        message[7 + 2 * i] = (Byte)(_registers[_first.cmd, _first.address+ i] >> 8);
                        message[8 + 2 * i] = (Byte)(_registers[_first.cmd, _first.address + i]);
                    }
                    
                    
                    // Byte count is two per register, e.g. 10 for 5 registers; it must be in place
                    // before BuildMessage computes the CRC.
                    message[6] = (Byte)(reg_length * 2);

                    // Sent as CMD16 with the inclusive count in bytes 4 and 5.
                    this.BuildMessage(_address, Info.CMD16, _first.address, reg_length, ref message);
                    this.CommandResult = new ModbusCommandResult() { Result = ModbusTransferResult.running, Message = "Command Running" };

                    uint tries = _tries;
                    while (tries != 0)
                    {
                        // Outside the inner try, so a send failure skips retries and ends in the
                        // outer catch.
                        _portHandler.sendData(message.ToList());

                        try
                        {
                           
                            // The write reply is read as 8 bytes regardless of how many registers
                            // were written.
                            List<byte> data = _portHandler.receiveData(Buffer.Length);

                            PortMonitor.FillMonitorBuffer(PortMonitor.MonitorInBuffer, data);

                            Buffer = data.ToArray();
                            if (GetResponse(ref Buffer)) //if cyclic buffer do not hold an error
                            {
                                // Only the CRC is checked, not whether the echo matches the
                                // request.
                                if (CheckResponse(Buffer)) //if checksum is equal
                                {
                                    
                                    // The result is published before the backup copy below, so
                                    // listeners are told of success before the backup is updated.
                                    this.CommandResult = new ModbusCommandResult() { Result = ModbusTransferResult.success, Message = "Write Success" };
                                    CommandRunning = false;
                                    global::UniversalConnect.Modbus.Info.error_mdb = false;
                                    
                                    // Spans from function code 4 are not mirrored; others copy
                                    // each written value into the backup at the same address.
                                    if (_first.cmd != (Byte)4)
                                    {
                                        for (int x = _first.address; x <= _last.address_end; x++)
                                        {
                                            Instance.Backup.Registers[x] = _registers[_first.cmd, x];
                                        }

                                        // A zero bound counts as unset and is seeded from this
                                        // write; then the range is widened, so backup 50..60 plus
                                        // a write of 55..70 gives 50..70. LastReg is seeded from
                                        // the first span's end and raised to the last span's end.
                                        if (Instance.Backup.FirstReg == 0)
                                        {
                                            Instance.Backup.FirstReg = _first.address;
                                        }

                                        if (Instance.Backup.LastReg == 0)
                                        {
                                            Instance.Backup.LastReg = _first.address_end;
                                        }

                                        if (Instance.Backup.FirstReg > _first.address)
                                        {
                                            Instance.Backup.FirstReg = _first.address;
                                        }

                                        if (Instance.Backup.LastReg < _last.address_end)
                                        {
                                            Instance.Backup.LastReg = _last.address_end;
                                        }
                                    }
                                    break;
                                }
                                else //if checksum fails
                                {
                                    this.CommandResult = new ModbusCommandResult() { Result = ModbusTransferResult.failed, Message = "CRC error" };
                                    CommandRunning = false;
                                    global::UniversalConnect.Modbus.Info.error_mdb = true;
                                    break;
                                }
                            }
                            else //if device answered with an exception reply
                            {
                                // An exception reply fails the write at once, without a retry.
                                this.CommandResult = new ModbusCommandResult() { Result = ModbusTransferResult.failed, Message = "Modbus Exception" };
                                CommandRunning = false;
                                global::UniversalConnect.Modbus.Info.error_mdb = true;
                                break;
                            }
                        }
                        catch
                        {
                            // Only thrown errors spend a try; with Tries 3, the third in a row
                            // gives Write COM Error.
                            if (--tries == 0)
                            {
                                CommandRunning = false;
                                this.CommandResult = new ModbusCommandResult() { Result = ModbusTransferResult.failed, Message = "Write COM Error" };
                                global::UniversalConnect.Modbus.Info.error_mdb = true;
                            }
                        }
                    }
                }

            }
            catch
            {
                // Failures outside the inner handler end the command with no retry.
                CommandRunning = false;
                global::UniversalConnect.Modbus.Info.error_mdb = true;
                this.CommandResult = new ModbusCommandResult() { Result = ModbusTransferResult.failed, Message = "Write COM Error" };
            }
        }

        private commPortHandler _portHandler { get; set; }
        private UInt16[,] _registers { get; set; }
        private byte _address { get; set; }
        private ModbusRegister _first { get; set; }
        private ModbusRegister _last { get; set; }
        private uint _tries { get; set; }

        /// <summary>
        /// Zeroes every element of the shared array, all rows and addresses.
        /// </summary>
        public void Clear()
        {
            Array.Clear(_registers, 0, _registers.Length);
        }

        /// <summary>
        /// THIS METHOD CALCULATE THE CHECKSUM OF THE PACKAGE SENT TO THE SERVER
        /// </summary>
        /// <param name="message"></param>
        /// <param name="CRC"></param>
        private void GetCRC(Byte[] message, ref Byte[] CRC)
        {
            // Modbus CRC-16 (start 0xFFFF, reflected polynomial 0xA001) over all bytes but the
            // last two; CRC[0] is the low byte, sent first.
            UInt16 CRCFull = 0xFFFF;
            Byte CRCHigh = 0xFF, CRCLow = 0xFF;
            int i;
            for (i = 0; i < (message.Length) - 2; i++)
            {
                CRCFull = (UInt16)(CRCFull ^ message[i]);

                for (int j = 0; j < 8; j++)
                {
                    UInt16 CRCLSB = (UInt16)(CRCFull & 0x0001);
                    CRCFull = (UInt16)((CRCFull >> 1) & 0x7FFF);

                    if (CRCLSB == 1)
                        CRCFull = (UInt16)(CRCFull ^ 0xA001);
                }
            }
            CRC[1] = CRCHigh = (byte)((CRCFull >> 8) & 0xFF);
            CRC[0] = CRCLow = (byte)(CRCFull & 0xFF);
        }

        /// <summary>
        /// Sets bytes 0 to 5 and the CRC in place, leaving byte 6 and the payload written earlier;
        /// the frame is then copied to the output monitor.
        /// </summary>
        private void BuildMessage(Byte address, Byte cmd, UInt16 start, UInt16 Registers, ref Byte[] message)
        {
            Byte[] CRC = new byte[2];
            message[0] = address;
            message[1] = cmd;
            message[2] = (Byte)(start >> 8);
            message[3] = (Byte)start;
            message[4] = (Byte)(Registers >> 8);
            message[5] = (Byte)Registers;
            //////////////////////////////////////////
            GetCRC(message, ref CRC);
            message[message.Length - 2] = CRC[0];
            message[message.Length - 1] = CRC[1];
            /////////////////////////////////////////

                PortMonitor.FillMonitorBuffer(PortMonitor.MonitorOutBuffer, message);

        }

        /// <summary>
        /// True when the computed CRC matches the frame's last two bytes, low then high; a frame
        /// shorter than two bytes throws.
        /// </summary>
        public bool CheckResponse(Byte[] response)
        {
            Byte[] CRC = new byte[2];

            GetCRC(response, ref CRC);

            if (CRC[0] == response[(response.Length - 2)] &&
                CRC[1] == response[(response.Length - 1)])
                return true;
            else
                return false;
        }
        /// <summary>
        /// Exception replies (function byte 0x80 or more) are cut to 5 bytes and give false. The
        /// test starts at index 4, so frames of at most 4 bytes give true.
        /// </summary>
        private bool GetResponse(ref Byte[] response)
        {
            for (int i = 0; i < response.Length; i++)
            {
                if (i >= 4)
                {
                    if (response[1] >= 0x80)  //preserved code ie.. MODBUS_ERROR or MODBUS_EXEPTION
                    {
                        Array.Resize(ref response, 5);
                        return false;
                    }
                }
            }
            return true;
        }

        #region UC implementation

        private ModbusCommandResult _commandResult;
        private bool _commandRunning;

        /// <summary>
        /// Changes raise CommandCompleted from the worker thread, for the running state as well as
        /// the outcome.
        /// </summary>
        public ModbusCommandResult CommandResult
        {
            get
            { return this._commandResult; }
            set
            {
                if (value != this._commandResult)
                {
                    this._commandResult = value;
                    this.OnPropertyChanged("CommandResult");
                }
            }
        }

        public event PropertyChangedEventHandler CommandCompleted;

        public bool CommandRunning
        {
            get
            {
                return this._commandRunning;
            }

            set
            {
                if (value != this._commandRunning)
                {
                    this._commandRunning = value;
                }
            }
        }

        private void OnPropertyChanged([CallerMemberName] string name = null)
        {
            if (CommandCompleted != null)
                CommandCompleted(this, new PropertyChangedEventArgs(name));
        }
        #endregion

    }
}
