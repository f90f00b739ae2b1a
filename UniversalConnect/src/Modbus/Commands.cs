/*
 * Turns five kinds of Modbus request (register read, register write, data-log read, function send
 * and command send) into a configure-then-send pair of calls on one shared singleton, and reports
 * each one's outcome through its own result property and change event. Each configure method only
 * copies its arguments into shared private properties, and the matching Send method reads them
 * back. It then either drives the shared Protocol singleton or builds a fresh per-request object,
 * depending on the stored SendMode. A completion handler copies the finished request's result into
 * the public property, whose setter raises the event. Because all operations share the stored
 * parameters, every configure call must be followed by its own Send before another configure call
 * overwrites them.
 */
using System.ComponentModel;

namespace UniversalConnect.Modbus
{
    public class Commands
    {      
        /// <summary>
        /// Each backing field is written only through its public property, so any new result that
        /// differs from the stored one raises the matching completion event.
        /// </summary>
        private Protocol.ModbusCommandResult _readRegisters_CommandResult;
        private Protocol.ModbusCommandResult _writeRegisters_CommandResult;
        private Protocol.ModbusCommandResult _readDataLog_CommandResult;
        private Protocol.ModbusCommandResult _sendFunction_CommandResult;
        private Protocol.ModbusCommandResult _sendCommand_CommandResult;

        private static Commands _instance;
        /// <summary>
        /// Created on the first read and reused afterwards, so every caller shares one set of
        /// stored parameters and one set of result properties.
        /// </summary>
        public static Commands Instance
        {
            get
            {
                if(_instance == null)
                {
                    _instance = new Commands();
                }
                return _instance;
            }
        }
        /// <summary>
        /// Only records the arguments and sends nothing. ReadRegistersSend must follow before any
        /// other configure method of this class replaces the shared values.
        /// </summary>
        public void ReadRegisters(commPortHandler portHandler, ushort[,] Registers, byte Address, ModbusRegister First, ModbusRegister Last, uint Tries , SendMode Mode) 
        {
            _portHandler = portHandler;
            _registers = Registers;
            _address = Address;
            _first = First;
            _last = Last;
            _tries = Tries;
            _sendMode = Mode;
        }
        /// <summary>
        /// The branch is chosen from the mode stored by the most recent configure call, which is
        /// not necessarily ReadRegisters.
        /// </summary>
        public void ReadRegistersSend()
        {
           switch(_sendMode)
            {
                case SendMode.Normal:
                    {
                        Protocol.Instance.ModbusCOMMAND_3_4(_portHandler, _registers, _address, _first, _last, _tries);
                        // Removing the handler before adding it keeps exactly one copy attached to
                        // the singleton's event, so repeated sends do not run this handler several
                        // times per completion.
                        Protocol.Instance.CommandCompleted -= ReadRegisters_CommandCompleted;
                        Protocol.Instance.CommandCompleted += ReadRegisters_CommandCompleted;
                        // The handler is attached before sending, so a completion raised during
                        // the send itself is still received.
                        Protocol.Instance.ModbusCOMMAND_3_4_Send();
                    }
                    break;
                case SendMode.Istance:
                    {
                        // A new object is built for every send, and the completion handler tells
                        // it apart from Protocol by its type.
                        ReadModbusRegisters _ReadModbusRegisters = new ReadModbusRegisters(_portHandler, _registers, _address, _first, _last, _tries);
                        _ReadModbusRegisters.CommandCompleted += ReadRegisters_CommandCompleted;
                        _ReadModbusRegisters.Send();
                    }
                    break;
            }
        }
        /// <summary>
        /// The branch follows the sender, so the result is read from the object that completed,
        /// whatever a later configure call left in _sendMode.
        /// </summary>
        private void ReadRegisters_CommandCompleted(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch(sender is Protocol ? SendMode.Normal : SendMode.Istance)
            {
                case SendMode.Normal:
                    {
                        ReadRegisters_CommandResult = Protocol.Instance.CommandResult;
                    }
                    break;
                case SendMode.Istance:
                    {
                        // Any other sender is the object built in ReadRegistersSend, so the cast
                        // yields it.
                        var o = sender as ReadModbusRegisters;
                        // Going through the property rather than the field is what raises
                        // ReadRegistersCompleted.
                        ReadRegisters_CommandResult = o.CommandResult;
                    }
                    break;
            }                    
        }        
        public Protocol.ModbusCommandResult ReadRegisters_CommandResult
        {
            get
            {
                return _readRegisters_CommandResult;
            }
            set
            {
                // A result that compares equal to the stored one raises no event. For example, if
                // two reads in a row finish with the same result, only the first raises
                // ReadRegistersCompleted.
                if (value != _readRegisters_CommandResult)
                {
                    _readRegisters_CommandResult = value;
                    OnReadCommandCompleted("ReadRegisters_CommandResult");
                }
            }
        }
        /// <summary>
        /// Raised with this singleton as sender and the property name as argument, so subscribers
        /// read ReadRegisters_CommandResult for the outcome.
        /// </summary>
        public event PropertyChangedEventHandler ReadRegistersCompleted;      
        void OnReadCommandCompleted(string name)
        {
            ReadRegistersCompleted?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        /// <summary>
        /// Fills the same shared properties as ReadRegisters, so the two overwrite each other. Only
        /// the last call before WriteRegistersSend determines what is written.
        /// </summary>
        public void WriteRegisters(commPortHandler portHandler, ushort[,] Registers, byte Address, ModbusRegister First, ModbusRegister Last, uint Tries, SendMode _mode)
        {
            _portHandler = portHandler;
            _registers = Registers;
            _address = Address;
            _first = First;
            _last = Last;
            _tries = Tries;
            _sendMode = _mode;
        }
        public void WriteRegistersSend()
        {
            switch (_sendMode)
            {
                case SendMode.Normal:
                    {
                        Protocol.Instance.ModbusCOMMAND_16(_portHandler, _registers, _address, _first, _last, _tries);
                        // As in the read path, the unsubscribe-then-subscribe pair leaves a single
                        // attachment on the singleton's event.
                        Protocol.Instance.CommandCompleted -= WriteRegisters_CommandCompleted;
                        Protocol.Instance.CommandCompleted += WriteRegisters_CommandCompleted;
                        Protocol.Instance.ModbusCOMMAND_16_Send();
                    }
                    break;
                case SendMode.Istance:
                    {
                        // This object gets the same arguments as the Protocol path and reports
                        // back through its own CommandCompleted and CommandResult.
                        WriteModbusRegisters _WriteModbusRegisters = new WriteModbusRegisters(_portHandler, _registers, _address, _first, _last, _tries);
                        _WriteModbusRegisters.CommandCompleted += WriteRegisters_CommandCompleted;
                        _WriteModbusRegisters.Send();
                    }
                    break;
            }
        }
        private void WriteRegisters_CommandCompleted(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A Protocol sender means the result sits on the singleton; any other sender is
            // treated as the WriteModbusRegisters object built in WriteRegistersSend.
            switch (sender is Protocol ? SendMode.Normal : SendMode.Istance)
            {
                case SendMode.Normal:
                    {
                        WriteRegisters_CommandResult = Protocol.Instance.CommandResult;
                    }
                    break;
                case SendMode.Istance:
                    {
                        var o = sender as WriteModbusRegisters;
                        // The assignment goes through the property, which raises
                        // WriteRegistersCompleted only when the value changes.
                        WriteRegisters_CommandResult = o.CommandResult;
                    }
                    break;
            }
        }
        public Protocol.ModbusCommandResult WriteRegisters_CommandResult
        {
            get
            {
                return _writeRegisters_CommandResult;
            }
            set
            {
                // Same equality rule as the read result: an unchanged value raises no event.
                if (value != _writeRegisters_CommandResult)
                {
                    _writeRegisters_CommandResult = value;
                    OnWriteCommandCompleted("WriteRegisters_CommandResult");
                }
            }
        }
        public event PropertyChangedEventHandler WriteRegistersCompleted;        
        void OnWriteCommandCompleted(string name)
        {
            WriteRegistersCompleted?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        /// <summary>
        /// Neither the address nor the send mode is stored here. Whatever earlier calls left in
        /// them stays, and ReadDataLogSend uses neither.
        /// </summary>
        public void ReadDataLog(commPortHandler portHandler, int VersioneFW, uint Start, byte RowN, uint Tries)
        {
            _portHandler = portHandler;
            _versioneFW = VersioneFW;
            _startRow = Start;
            _rowNumbers = RowN;
            _tries = Tries;
        }
        public void ReadDataLogSend()
        {
            // Only the Protocol path exists for the data log, so the mode left by earlier calls
            // has no effect here.
            Protocol.Instance.ModbusCOMMAND_ReadDataLog(_portHandler, _versioneFW, _startRow, _rowNumbers ,_tries);
            Protocol.Instance.CommandCompleted -= ReadDataLog_CommandCompleted;
            Protocol.Instance.CommandCompleted += ReadDataLog_CommandCompleted;
            Protocol.Instance.ModbusCOMMAND_ReadDataLog_Send();
        }
        private void ReadDataLog_CommandCompleted(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // With no per-request path for the data log, the result is always taken from the
            // Protocol singleton.
            ReadDataLog_CommandResult = Protocol.Instance.CommandResult;
        }
        public Protocol.ModbusCommandResult ReadDataLog_CommandResult
        {
            get
            {
                return _readDataLog_CommandResult;
            }
            set
            {
                if (value != _readDataLog_CommandResult)
                {
                    _readDataLog_CommandResult = value;
                    OnReadDataLogCompleted("ReadDataLog_CommandResult");
                }
            }
        }
        public event PropertyChangedEventHandler ReadDataLogCompleted;        
        void OnReadDataLogCompleted(string name)
        {
            ReadDataLogCompleted?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        /// <summary>
        /// Stores the function register and its data in properties separate from the command ones,
        /// but the address, tries and mode are shared with every other operation.
        /// </summary>
        public void SendFunction(commPortHandler portHandler, byte Address, ushort FncReg, ushort[] Data, uint Tries, SendMode Mode)
        {
            _portHandler = portHandler;                      
            _address = Address;
            _fcnReg = FncReg;            
            _tries = Tries;
            _fcndata = Data;
            _sendMode = Mode;
        }
        public void SendFunctionSend()
        {
            switch (_sendMode)
            {
                case SendMode.Normal:
                    {
                        // The frame pause is passed only on the Protocol path; the per-request
                        // constructor takes no such argument.
                        Protocol.Instance.ModbusCOMMAND_SendFunction(_portHandler, _address, _fcnReg, _fcndata, _tries, _framePause);
                        Protocol.Instance.CommandCompleted -= SendFunction_CommandCompleted;
                        Protocol.Instance.CommandCompleted += SendFunction_CommandCompleted;
                        Protocol.Instance.ModbusCOMMAND_SendFunction_Send();
                    }
                    break;
                case SendMode.Istance:
                    {
                        SendModbusFunction _SendModbusFunction = new SendModbusFunction(_portHandler, _address, _fcnReg, _fcndata, _tries);
                        _SendModbusFunction.CommandCompleted += SendFunction_CommandCompleted;
                        _SendModbusFunction.Send();
                    }
                    break;
            }
        }
        private void SendFunction_CommandCompleted(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch(sender is Protocol ? SendMode.Normal : SendMode.Istance)
            {
                case SendMode.Normal:
                    {
                        SendFunction_CommandResult = Protocol.Instance.CommandResult;
                    }
                    break;
                case SendMode.Istance:
                    {
                        var o = sender as SendModbusFunction;
                        // Any non-Protocol sender is the SendModbusFunction built in
                        // SendFunctionSend.
                        SendFunction_CommandResult = o.CommandResult;
                    }
                    break;
            }            
        }
        public Protocol.ModbusCommandResult SendFunction_CommandResult
        {
            get
            {
                return _sendFunction_CommandResult;
            }
            set
            {
                // As with the other results, a repeated identical value raises no
                // SendFunctionCompleted.
                if (value != _sendFunction_CommandResult)
                {
                    _sendFunction_CommandResult = value;
                    OnSendFunctionCompleted("SendFunction_CommandResult");
                }
            }
        }
        public event PropertyChangedEventHandler SendFunctionCompleted;        
        void OnSendFunctionCompleted(string name)
        {
            SendFunctionCompleted?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        /// <summary>
        /// Modifies the caller's Command object: Valore is set first, and reg_value is read only
        /// afterwards. The byte Tries is widened into the shared uint property.
        /// </summary>
        public void SendCommand(commPortHandler portHandler, byte Address, Command_mdb Command, byte valore, byte Tries,  SendMode Mode)
        {
            Command.Valore = valore;
            // The single register value goes into a one-element array, so the count passed at send
            // time from its Length is 1.
            var d = new ushort[1];
            d[0] = Command.reg_value;
            _portHandler = portHandler;
            _address = Address;
            _tries = Tries;
            _sendMode = Mode;
            // The target register comes from the Command's address, not from an argument, and is
            // kept apart from the function register used by SendFunction.
            _cmdReg = Command.address;
            _cmddata = d;
        }
        public void SendCommandSend()
        {
            switch (_sendMode)
            {
                case SendMode.Normal:
                    {

                        // The count argument is the data array's length, which SendCommand always
                        // sets to 1.
                        Protocol.Instance.ModbusCOMMAND_SendCommand(_portHandler, _address, _cmdReg, (ushort)_cmddata.Length, _cmddata, _tries, _framePause);
                        Protocol.Instance.CommandCompleted -= SendCommand_CommandCompleted;
                        Protocol.Instance.CommandCompleted += SendCommand_CommandCompleted;
                        Protocol.Instance.ModbusCOMMAND_SendCommand_Send();
                    }
                    break;
                case SendMode.Istance:
                    {
                        SendModbusCommand _SendModbusCommand = new SendModbusCommand(_portHandler, _address, _cmdReg, (ushort)_cmddata.Length, _cmddata, _tries);
                        _SendModbusCommand.CommandCompleted += SendCommand_CommandCompleted;
                        _SendModbusCommand.Send();
                        // This break sits inside the block braces and ends the case the same way
                        // as the breaks placed after the blocks in the other switches.
                        break;
                    }
            }
        }
        private void SendCommand_CommandCompleted(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (sender is Protocol ? SendMode.Normal : SendMode.Istance)
            {
                case SendMode.Normal:
                    {
                        SendCommand_CommandResult = Protocol.Instance.CommandResult;
                    }
                    break;
                case SendMode.Istance:
                    {
                        // Any sender other than Protocol is treated as the SendModbusCommand built
                        // in SendCommandSend.
                        var o = sender as SendModbusCommand;
                        SendCommand_CommandResult = o.CommandResult;
                    }
                    break;
            }
        }
        public Protocol.ModbusCommandResult SendCommand_CommandResult
        {
            get
            {
                return _sendCommand_CommandResult;
            }
            set
            {
                // Equality rule shared by all five results: only a value different from the stored
                // one updates the field and raises SendCommandCompleted.
                if (value != _sendCommand_CommandResult)
                {
                    _sendCommand_CommandResult = value;
                    OnSendCommandCompleted("SendCommand_CommandResult");
                }
            }
        }
        public event PropertyChangedEventHandler SendCommandCompleted;        
        void OnSendCommandCompleted(string name)
        {
            SendCommandCompleted?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        /// <summary>
        /// Shared parameter store filled by the configure methods and read by the Send methods. One
        /// set serves all five operations, so its values belong to whichever configure call ran
        /// last.
        /// </summary>
        commPortHandler _portHandler { get; set; }
        ushort[,] _registers { get; set; }
        byte _address { get; set; }
        int _versioneFW { get; set; }
        uint _startRow { get; set; }
        byte _rowNumbers { get; set; }
        ModbusRegister _first { get; set; }
        ModbusRegister _last { get; set; }
        ushort _fcnReg { get; set; }
        ushort _cmdReg { get; set; }        
        short _cmd { get; set; }
        ushort[] _fcndata { get; set; }
        ushort[] _cmddata { get; set; }
        uint _tries { get; set; }
        SendMode _sendMode { get; set; }
        int _framePause { get; set; }
        /// <summary>
        /// Normal routes a request through the shared Protocol singleton; Istance builds a new
        /// request object for every send.
        /// </summary>
        public enum SendMode
        {
            Normal,
            Istance
        }
    }
}
