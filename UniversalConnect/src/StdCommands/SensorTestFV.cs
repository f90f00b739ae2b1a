/*
 * Defines a sensor test command (0xE6, answer 0xE7) whose one-byte payload is the CommandType
 * chosen by the caller, such as DryTest or GetResults. In processAnswer, a one-byte payload
 * becomes the CommandAnswer status, while a longer payload is decoded as eight floats into the
 * resistance properties and marks the test completed. Callers set CommandType before the frame is
 * built and read CommandAnswer and the float properties after the answer is processed.
 * Constructors register the codes with CommandsInterpreter, and the completed flag limits
 * CommandFrame to one frame per reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UniversalConnect.CommunicationFrames;
using UniversalConnect;
using static UniversalConnect.StdCommands.CommandsInterpreter;

namespace UniversalConnect.StdCommands
{
    public class SensorTestFV : StdCommand
    {
        //Instance Constructors ****************************************************************************
        public SensorTestFV() : base()
        {
            SetFrameDecoded();
        }
        public SensorTestFV(commPortHandler handler) : base(handler)
        {
            SetFrameDecoded();
        }
        public SensorTestFV(string portname, int baudrate) : base(portname, baudrate)
        {
            SetFrameDecoded();
        }

        void SetFrameDecoded()
        {
            CommandsInterpreter.FrameDecoded frame = new CommandsInterpreter.FrameDecoded();

            frame.ID = CommandsID.SensorTestFV;

            frame.Command = commandFrameType;
            frame.CommandDescription = "0x" + commandFrameType.ToString("X2") + ": " + ToString() + "\r\n";

            frame.Answer = answerFrameType;
            frame.AnswerDesrciption = "0x" + answerFrameType.ToString("X2") + ": " + ToString() + " Answer\r\n";

            CommandsInterpreter.AddNewFrame(frame);
        }

        //Properties **************************************************************************************
        public enum SensorTestCmd
        {
            None = 0,
            Ping = 0x01,
            DryTest = 0x02,
            WetTest = 0x03,
            GetResults = 0x04,
        }
        public enum SensorTestAnswer
        {
            Standby = 0,
            TestInProgress = 0x01,
            TestError = 0x02,
            TestCompleted = 0x03,
            GettingResults = 0x04,
            Offline = 0x05,
            TimeOut = 0x06,
        }
        SensorTestCmd _commandType;
        SensorTestAnswer _commandAnswer;
        public SensorTestCmd CommandType
        {
            get { return _commandType; }
            set { _commandType = value; }
        }
        public SensorTestAnswer CommandAnswer
        {
            get { return _commandAnswer; }
            set { _commandAnswer = value; } 
        }

        /// <summary>
        /// Filled only by a long answer; after a one-byte status answer they keep their previous
        /// values, which start at zero.
        /// </summary>
        float _r_Coil, _rH_AC, _rL_DC, _rH_DC, _rL_TC, _rH_TC, _rL_EC, _rH_EC;
        public float R_Coil
        {
            get { return _r_Coil; }
            private set { _r_Coil = value; }
        }
        public float RH_AC
        {
            get { return _rH_AC; }
            private set { _rH_AC = value; }
        }
        public float RL_DC
        {
            get { return _rL_DC; }
            private set { _rL_DC = value; }
        }
        public float RH_DC
        {
            get { return _rH_DC; }
            private set { _rH_DC = value; }
        }
        public float RL_TC
        {
            get { return _rL_TC; }
            private set { _rL_TC = value; }
        }
        public float RH_TC
        {
            get { return _rH_TC; }
            private set { _rH_TC = value; }
        }
        public float RL_EC
        {
            get { return _rL_EC; }
            private set { _rL_EC = value; }
        }
        public float RH_EC
        {
            get { return _rH_EC; }
            private set { _rH_EC = value; }
        }
        public override string ToString()
        {
            // This text is what appears in the registered command and answer descriptions.
            return "Field";
        }

        //Command implementation *****************************************************************************
        private const byte commandFrameType = 0xE6;
        private const byte answerFrameType = 0xE7;
        private bool completed;

        protected override void reset()
        {
            completed = false;
        }

        protected override ICommunicationFrame CommandFrame()
        {
            if (completed == true) return null;

            StdHeader head = new StdHeader();
            
            /*  Build command frame  */
            StdPayload payload = new StdPayload();         // Prepare payload
            List<byte> lPayload = new List<byte>();        //  Pre-step - create List<byte>
            // Casting the enum gives the wire byte, so WetTest sends 0x03.
            lPayload.Add((byte)_commandType);
            payload.Append(lPayload);
            
            head.FrameType = commandFrameType;     // Frame type
            head.PayloadLength = payload.Size;     // Size of the Payload

            completed = true;

            return new StdCommunicationFrame(head, payload);
        }

        protected override CommandResult processAnswer(StdHeader head, StdPayload payload)
        {
            /* Check answer integrity */
            if (head.FrameType != answerFrameType)
            {
                return new CommandResult(CommandResultOutcomes.CommunicationFails, "Wrong Answer Frame Type");
            }
            
            // Copies the payload into an array so BitConverter can read it at byte offsets.
            byte[] answerBA = payload.ToList().ToArray();

            if (answerBA.Length == 1)
            {
                _commandAnswer = (SensorTestAnswer)answerBA[0];
            }
            else
            {
                // The payload order differs from the property order: coil first, then the low DC,
                // EC and TC values, then the high AC, DC, EC and TC values, each 4 bytes, so 32
                // bytes are read. A payload of 0 bytes, or of 2 to 31 bytes, makes
                // BitConverter.ToSingle throw. Floats are read in the machine's byte order.
                _r_Coil = BitConverter.ToSingle(answerBA, 0);
                _rL_DC = BitConverter.ToSingle(answerBA, 4);
                _rL_EC = BitConverter.ToSingle(answerBA, 8);
                _rL_TC = BitConverter.ToSingle(answerBA, 12);
                _rH_AC = BitConverter.ToSingle(answerBA, 16);
                _rH_DC = BitConverter.ToSingle(answerBA, 20);
                _rH_EC = BitConverter.ToSingle(answerBA, 24);
                _rH_TC = BitConverter.ToSingle(answerBA, 28);
                // A results answer carries no status byte, so completion is set here directly.
                _commandAnswer = SensorTestAnswer.TestCompleted;
            }

            return new CommandResult(CommandResultOutcomes.CommandSuccess);         
        }
    }
}
