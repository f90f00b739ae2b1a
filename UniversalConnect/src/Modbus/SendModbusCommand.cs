/*
 * Writes a list of values to consecutive Modbus registers with one function-16 request, run on a
 * background worker that Send starts. The worker packs the values big-endian behind a 7-byte
 * header, and BuildMessage adds the header fields and CRC. The frame is then sent, and an 8-byte
 * echo reply is expected. Only thrown errors are retried; an exception reply or a CRC mismatch
 * ends the command at once. CommandResult reports running, then success or failure, through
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
    public class SendModbusCommand
    {
        #region DataLog Variables

        public static int DatalogBufferLenght { get; set; }

        #endregion

        #region constructor&destructor

        /// <summary>
        /// Lenght is the register count, and Values must hold at least that many entries. Both are
        /// read only when the worker runs, so Values is taken as it stands then.
        /// </summary>
        public SendModbusCommand(
            commPortHandler portHandler,
            byte Address,
            UInt16 Reg,
            UInt16 Lenght,
            UInt16[] Values,
            uint Tries)
        {
           this._portHandler =portHandler;
           this._address = Address;
           this._reg = Reg;
           this._nregs = Lenght;
           this._tries = Tries;
           this._data = Values;

            ModbusCOMMAND_SendCommand_worker = new BackgroundWorker();
            ModbusCOMMAND_SendCommand_worker.WorkerSupportsCancellation = true;
            ModbusCOMMAND_SendCommand_worker.WorkerReportsProgress = true;
            ModbusCOMMAND_SendCommand_worker.DoWork += new DoWorkEventHandler(ModbusCOMMAND_SendCommand_worker_DoWork);
        }

        #endregion

        #region framework code

        private BackgroundWorker ModbusCOMMAND_SendCommand_worker;

        private void ModbusCOMMAND_SendCommand_worker_DoWork(object sender, DoWorkEventArgs e)
        {
            ModbusCOMMAND_SendCommand_go(ModbusCOMMAND_SendCommand_worker , e);
        }

        /// <summary>
        /// Returns at once; a Send while a write is still running is swallowed and does nothing.
        /// </summary>
        public void Send()
        {
            try
            {
                ModbusCOMMAND_SendCommand_worker.RunWorkerAsync();

            }
            catch
            {
            }
        }
        #endregion

        private void ModbusCOMMAND_SendCommand_go(BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                CommandRunning = true;
                // Success, CRC mismatch, exception reply and the last failed try each clear
                // CommandRunning, so the outer loop makes one pass.
                while (CommandRunning)
                {
                    // Request size: 7-byte header (address, function, start, count, byte count),
                    // two bytes per value and two CRC bytes, 9 + 2n; 3 registers give 15 bytes.
                    Byte[] message = new byte[9 + 2 * _nregs];  //WRITE MESSAGE
                    // A normal write reply echoes address, function, start and count, plus CRC.
                    Byte[] Buffer = new byte[8];    //READ ANSWER(8)!

                    message[6] = (Byte)(_nregs * 2);  //DIRECT WRITE SHOULD BE: 2BYTES*N_REGS - modbus protocol 2 bytes per register (BE)


                    // Value i goes high byte first at 7 + 2i: 0x1234 becomes 0x12 then 0x34.
                    for (int i = 0; i < _nregs; i++)  //this cycle is to be done only for WRITE MULTIPLE compatible protocol
                    {
                        message[7 + 2 * i] = (Byte)(_data[i] >> 8);
                        message[8 + 2 * i] = (Byte)_data[i];
                    }
                    // Must come after the payload, because the CRC covers every byte before the
                    // last two.
                    BuildMessage(_address, Info.CMD16, _reg, _nregs, ref message);

                    this.CommandResult = new ModbusCommandResult() { Result = ModbusTransferResult.running, Message = "Command Running" };

                    uint tries = _tries;
                    while (tries != 0)
                    {
                        // The send is outside the inner try, so a send failure skips the retries
                        // and ends in the outer catch.
                        _portHandler.sendData(message.ToList());

                        try
                        {
                            // A write reply is always read as 8 bytes, whatever the register
                            // count.
                            List<byte> data = _portHandler.receiveData(Buffer.Length); //allow host to input information

                            PortMonitor.FillMonitorBuffer(PortMonitor.MonitorInBuffer, data);

                            Buffer = data.ToArray();

                            // An exception reply fails immediately, without retrying.
                            if (GetResponse(ref Buffer)) //if no error has ocurred
                            {
                                // Only the CRC is checked; the echoed address, start and count are
                                // not compared with the request.
                                if ( CheckResponse(Buffer)) //checksum ok
                                {
                                    this.CommandResult = new ModbusCommandResult() { Result = ModbusTransferResult.success, Message = "Write Success" };
                                    CommandRunning = false;
                                    global::UniversalConnect.Modbus.Info.error_mdb = false;
                                    break;
                                }
                                else
                                {
                                    this.CommandResult = new ModbusCommandResult() { Result = ModbusTransferResult.failed, Message = "CRC error" };
                                    CommandRunning = false;
                                    global::UniversalConnect.Modbus.Info.error_mdb = true;
                                    break;
                                }
                            }
                            else
                            {
                                this.CommandResult = new ModbusCommandResult() { Result = ModbusTransferResult.failed, Message = "Modbus exception" };
                                CommandRunning = false;
                                global::UniversalConnect.Modbus.Info.error_mdb = true;
                                break;
                            }
                        }
                        catch
                        {
                            // Only thrown errors spend a try: with Tries 3, the third consecutive
                            // failure fails the command with Write COM Error.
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
                // Failures outside the inner handler end the command without retries.
                CommandRunning = false;
                global::UniversalConnect.Modbus.Info.error_mdb = true;
                this.CommandResult = new ModbusCommandResult() { Result = ModbusTransferResult.failed, Message = "Write COM error" };
            }
        }

        private commPortHandler _portHandler { get; set; }
        private byte _address { get; set; }
        private UInt16[] _data { get; set; }
        private UInt16 _reg { get; set; }
        private UInt16 _nregs { get; set; }
        private uint _tries { get; set; }

        /// <summary>
        /// THIS METHOD CALCULATE THE CHECKSUM OF THE PACKAGE SENT TO THE SERVER
        /// </summary>
        /// <param name="message"></param>
        /// <param name="CRC"></param>
        private void GetCRC(Byte[] message, ref Byte[] CRC)
        {
            // Modbus CRC-16 over all but the last two bytes, start 0xFFFF, polynomial 0xA001, with
            // the low byte in CRC[0].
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
        /// Writes only bytes 0 to 5 and the last two, so byte 6 and the payload set earlier
        /// survive. It also copies the frame to the output monitor.
        /// </summary>
        private void BuildMessage(Byte address, Byte cmd, UInt16 start, UInt16 n_registers, ref Byte[] message)
        {
            Byte[] CRC = new byte[2];
            message[0] = (Byte)address;
            message[1] = (Byte)cmd;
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
        /// Compares the computed CRC with the frame's last two bytes, low then high; a frame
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
        /// Cuts an exception reply (function byte 0x80 or more) to 5 bytes and returns false;
        /// frames up to 4 bytes always return true.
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
        /// Each change raises CommandCompleted, on the worker thread during a run.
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
