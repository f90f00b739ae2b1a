/*
 * Reads a contiguous block of Modbus registers on a background worker into a caller-supplied array
 * indexed by function code and register address. Send starts the worker, which builds one read
 * request from the first and last spans and sends it through the port handler. It retries on
 * exception replies and checks the CRC before unpacking the big-endian words. Progress and outcome
 * go out through CommandResult, whose changes raise CommandCompleted. Successful reads of any
 * function code but 4 are also copied into Instance.Backup, and the shared Info.error_mdb flag is
 * set to match each outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;


using static UniversalConnect.Modbus.Protocol;
using UniversalConnect.Utility;

namespace UniversalConnect.Modbus
{
    /// <summary>
    /// One instance drives one request; BackgroundWorker throws if started while busy, and Send
    /// swallows that, so a Send during a running read does nothing.
    /// </summary>
    public class ReadModbusRegisters
    {
        #region UC fields
        private ModbusCommandResult _commandResult;
        private bool _commandRunning;
        #endregion

        #region constructor&destructor
        /// <summary>
        /// Registers is kept as the same array object, so results land in the caller's array and
        /// Clear empties it. First gives the function code and start address, Last only the end
        /// address.
        /// </summary>
        public ReadModbusRegisters(
            commPortHandler portHandler,
            ushort[,] Registers,
            byte Address,
            ModbusRegister First,
            ModbusRegister Last,
            uint Tries
            )
        {
            this._portHandler = portHandler;
            this._address = Address;
            this._first = First;
            this._last = Last;
            this._tries = Tries;
            this._register = Registers;

            ModbusCOMMAND_3_4_worker = new BackgroundWorker();

            ModbusCOMMAND_3_4_worker.WorkerSupportsCancellation = true;
            ModbusCOMMAND_3_4_worker.WorkerReportsProgress = true;
            ModbusCOMMAND_3_4_worker.DoWork += new DoWorkEventHandler(ModbusCOMMAND_3_4_worker_DoWork);
        }

        #endregion

        #region framework code

        private BackgroundWorker ModbusCOMMAND_3_4_worker;

        private void ModbusCOMMAND_3_4_worker_DoWork(object sender, DoWorkEventArgs e)
        {
            ModbusCOMMAND_3_4_go(ModbusCOMMAND_3_4_worker, e);
        }

        /// <summary>
        /// Returns at once; the read runs on a thread-pool thread, and CommandCompleted handlers
        /// are called from that thread.
        /// </summary>
        public void Send()
        {
            try
            {
                ModbusCOMMAND_3_4_worker.RunWorkerAsync();
            }
            catch
            {

            }
        }
        #endregion
      

        /// <summary>
        /// Success, a CRC mismatch and a used-up retry count each clear CommandRunning, which ends
        /// the outer loop after its pass.
        /// </summary>
        private void ModbusCOMMAND_3_4_go(BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                CommandRunning = true;
                while (CommandRunning)
                {
                    // Inclusive count: first address 10 and last address_end 13 give 13 - 10 + 1 =
                    // 4 registers.
                    UInt16 n_reg = (UInt16)(((_last.address_end-_first.address)+1));

                    // A read request is 8 bytes: slave address, function code, start high and low,
                    // count high and low, CRC low and high.
                    Byte[] message = new byte[8];

                    // Expected reply: address, function code, byte count, two bytes per register
                    // and two CRC bytes, so 5 + 2n; 4 registers give 13 bytes.
                    Byte[] Buffer = new byte[(5 + (n_reg*2))];

                    // Built once before the retry loop, so every attempt resends identical bytes.
                    this.BuildMessage(_address, _first.cmd, _first.address, n_reg, ref message);

                    this.CommandResult = new ModbusCommandResult() { Result = ModbusTransferResult.running, Message = "Command Running" };

                    // The send is outside the inner try, so a failing send leaves through the
                    // outer catch without a retry. Receive and parse exceptions, and exception replies, use up a try.
                    uint i = _tries;
                    while (i != 0)
                    {                        
                        _portHandler.sendData(message.ToList());

                        try
                        {
                            List<byte> data = _portHandler.receiveData(Buffer.Length);

                            PortMonitor.FillMonitorBuffer(PortMonitor.MonitorInBuffer, data);

                            // From here on Buffer is the received frame, so its own length, not n,
                            // decides how many registers are unpacked.
                            Buffer = data.ToArray();

                            // False means an exception reply, and GetResponse has then cut the
                            // array to 5 bytes.
                            if (GetResponse(ref Buffer)) //if buffer is ok, convert it!
                            {
                                

                                if (this.CheckResponse(Buffer)) //checksum = ok
                                {
                                    // Walks registers from last to first after the 3-byte header:
                                    // register k sits at bytes 2k+1 and 2k+2. A 13-byte reply
                                    // gives (13 - 5) / 2 = 4 registers, the fourth from bytes 9
                                    // and 10, stored at first.address + 3.
                                    for (int ptr = (Buffer.Length - 5)/2; ptr != 0; ptr--) //move it into register array
                                    {
                                        // Row is the function code and column the address, so the
                                        // array needs at least cmd + 1 rows and address_end + 1
                                        // columns. An out-of-range index throws, and the inner
                                        // catch counts it as a failed try.
                                        _register[_first.cmd, _first.address + ptr - 1] = Buffer[ptr * 2 + 1];
                                        // Shift then add forms the big-endian word: bytes 0x12 and
                                        // 0x34 become 0x1234.
                                        _register[_first.cmd, _first.address + ptr - 1] <<= 8;
                                        _register[_first.cmd, _first.address + ptr - 1] += Buffer[ptr * 2 + 2];
                                    }

                                    try
                                    {
                                        
                                        // Input register reads (function code 4) skip the backup;
                                        // any other code copies the whole span value by value.
                                        if(_first.cmd!=(byte)4)
                                        {
                                            for(int x=_first.address;x<=_last.address_end;x++)
                                            {
                                                Instance.Backup.Registers[x] = _register[_first.cmd, x];
                                            }

                                            // A zero bound counts as unset and is seeded from this
                                            // request; the next checks widen the range to cover
                                            // every span copied so far, so backup 20..30 plus a
                                            // read of 10..15 gives 10..30. LastReg is seeded from
                                            // the first span's end, then raised to the last span's
                                            // end if higher.
                                            if(Instance.Backup.FirstReg==0)
                                            {
                                                Instance.Backup.FirstReg=_first.address;
                                            }

                                            if(Instance.Backup.LastReg==0)
                                            {
                                                Instance.Backup.LastReg = _first.address_end;
                                            }

                                            if(Instance.Backup.FirstReg>_first.address)
                                            {
                                                Instance.Backup.FirstReg = _first.address;
                                            }

                                            if(Instance.Backup.LastReg<_last.address_end)
                                            {
                                                Instance.Backup.LastReg = _last.address_end;
                                            }
                                        }

                                        this.CommandResult = new ModbusCommandResult() { Result = ModbusTransferResult.success, Message = "Read Success" };
                                    }
                                    catch (Exception ex)
                                    {
                                        string s1 = ex.Message;
                                    }

                                    CommandRunning = false;
                                    global::UniversalConnect.Modbus.Info.error_mdb = false;
                                    break;
                                }
                                else //checksum != ok
                                {
                                    // A CRC mismatch ends the command at once, without a retry.
                                    this.CommandResult = new ModbusCommandResult() { Result = ModbusTransferResult.failed, Message = "CRC error" };
                                    CommandRunning = false;
                                    global::UniversalConnect.Modbus.Info.error_mdb = true;
                                    break;
                                }
                            }
                            else
                            {
                                // A fresh full-size buffer replaces the 5-byte exception frame
                                // before the next attempt.
                                Buffer = new byte[(5 + (n_reg*2))];
                                // With Tries 3, the third exception reply in a row fails the
                                // command as Modbus exception.
                                if (--i == 0)
                                {
                                    CommandRunning = false;
                                    this.CommandResult = new ModbusCommandResult() { Result = ModbusTransferResult.failed, Message = "Modbus exception" };
                                    global::UniversalConnect.Modbus.Info.error_mdb = true;
                                }
                            }

                        }
                        catch
                        {
                            // A thrown receive, parse or unpack error on the last try ends the
                            // command as Read COM Error.
                            if (--i == 0)
                            {
                                CommandRunning = false;
                                this.CommandResult = new ModbusCommandResult() { Result = ModbusTransferResult.failed, Message = "Read COM Error" };
                                global::UniversalConnect.Modbus.Info.error_mdb = true;
                            }
                        }
                    }
                }
            }
            catch
            {
                // The message here differs from the inner catch's only in letter case.
                CommandRunning = false;
                global::UniversalConnect.Modbus.Info.error_mdb = true;
                this.CommandResult = new ModbusCommandResult() { Result = ModbusTransferResult.failed, Message = "Read COM error" };
            }
        }

        private commPortHandler _portHandler { get; set; }
        private byte _address { get; set; }
        private ModbusRegister _first { get; set; }
        private ModbusRegister _last { get; set; }
        private uint _tries { get; set; }
        private UInt16[,] _register { get; set; }

        /// <summary>
        /// Zeroes the whole shared array, every function code row and address, not only this
        /// request's span.
        /// </summary>
        public void Clear()
        {
            Array.Clear(_register, 0, _register.Length);
        }
        /// <summary>
        /// THIS METHOD CALCULATE THE CHECKSUM OF THE PACKAGE SENT TO THE SERVER
        /// </summary>
        /// <param name="message"></param>
        /// <param name="CRC"></param>
        private void GetCRC(Byte[] message, ref Byte[] CRC)
        {
            // Modbus CRC-16 with start value 0xFFFF and reflected polynomial 0xA001; CRC[0] gets
            // the low byte, which is sent first.
            UInt16 CRCFull = 0xFFFF;
            Byte CRCHigh = 0xFF, CRCLow = 0xFF;
            int i;
            // The last two bytes are skipped because they are the CRC slot, so the same routine
            // serves a frame being built and a received frame being checked.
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
        /// Fills the six header bytes and the CRC in place. The CRC position comes from the array
        /// length, so any bytes after index 5 must be set before this call; the finished frame is
        /// also copied to the output monitor.
        /// </summary>
        private void BuildMessage(Byte address, Byte cmd, UInt16 start, UInt16 n_registers, ref Byte[] message)
        {
            Byte[] CRC = new byte[2];
            message[0] = address;
            message[1] = cmd;
            message[2] = (Byte)(start >> 8);
            message[3] = (Byte)start;
            message[4] = (Byte)(n_registers >> 8);
            message[5] = (Byte)n_registers;
            //////////////////////////////////////////
            GetCRC(message, ref CRC);
            message[message.Length - 2] = CRC[0];
            message[message.Length - 1] = CRC[1];
            /////////////////////////////////////////
            PortMonitor.FillMonitorBuffer(PortMonitor.MonitorOutBuffer, message);
        }

        /// <summary>
        /// True when the CRC over all but the last two bytes equals those bytes, low then high. A
        /// frame shorter than two bytes gives a negative index and throws.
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
        /// A function code byte of 0x80 or more marks a Modbus exception reply; the array is then
        /// cut to 5 bytes and false is returned. The check is first reached at index 4, so frames
        /// of 4 bytes or fewer return true.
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

        /// <summary>
        /// Each change raises CommandCompleted named CommandResult, so listeners hear the running
        /// state as well as the final one.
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
