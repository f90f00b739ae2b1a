/*
 * Defines a command that writes a serial number to the BT board: the SerialNumber set by the
 * caller is packed into a four-byte payload of a 0xC1 frame, and success requires a 0xC2 answer.
 * Constructors register both codes with CommandsInterpreter. The value is read when CommandFrame
 * builds the frame, so it must be set before then, and the completed flag lets only one frame be
 * built until reset.
 */
using UniversalConnect;
using UniversalConnect.CommunicationFrames;
using static UniversalConnect.StdCommands.CommandsInterpreter;
using System;
using System.Collections.Generic;





namespace UniversalConnect.StdCommands
{
    public class SetBTboardSN : StdCommand
    {
        //Instance Constructors ****************************************************************************
        public SetBTboardSN() : base() 
        { 
            SetFrameDecoded();
        }
        public SetBTboardSN(commPortHandler handler) : base(handler)
        {
            SetFrameDecoded();
        }
        public SetBTboardSN(string portname, int baudrate) : base(portname, baudrate)
        {
            SetFrameDecoded();
        }

        void SetFrameDecoded()
        {
            CommandsInterpreter.FrameDecoded frame = new CommandsInterpreter.FrameDecoded();

            frame.ID = CommandsID.SetBTboardSN;

            frame.Command = commandFrameType;
            frame.CommandDescription = "0x" + commandFrameType.ToString("X2") + ": " + ToString() + "\r\n";

            frame.Answer = answerFrameType;
            frame.AnswerDesrciption = "0x" + answerFrameType.ToString("X2") + ": " + ToString() + " Answer\r\n";

            CommandsInterpreter.AddNewFrame(frame);
        }

        //Properties  **************************************************************************************
        public override string ToString()
        {
            return "Set BT Board Serial Number";
        }

        uint _serialNumber;
        public uint SerialNumber
        {
            get { return _serialNumber; }
            // Stores the value only when it differs; either way the field ends up equal to value.
            set 
            { 
                if (_serialNumber != value)
                {
                    _serialNumber = value;
                }
            }
        }


        //Command implementation *****************************************************************************
        private bool completed;
        byte commandFrameType = 0xC1;
        byte answerFrameType = 0xC2;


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
            // GetBytes on a uint always yields four bytes in the machine's byte order; on a
            // little-endian machine 0x12345678 becomes 78 56 34 12.
            byte[] bArray = BitConverter.GetBytes(_serialNumber);
            List<byte> lPayload = new List<byte>();        //  Pre-step - create List<byte>
            // Copies all four bytes, so the payload holds the whole serial number.
            for (int i = 0; i < 4; i++)
            {
                lPayload.Add(bArray[i]);
            }
            payload.Append(lPayload);
            
            head.FrameType = commandFrameType;     // Frame type
            head.PayloadLength = payload.Size;     // Size of the Payload

            // Marks the frame as built; the next call returns null until reset.
            completed = true;

            return new StdCommunicationFrame(head, payload);
        }

        /// <summary>
        /// Only the answer frame type is checked; the answer payload is not read, so no echoed
        /// serial number is compared here.
        /// </summary>
        protected override CommandResult processAnswer(StdHeader head, StdPayload payload)
        {
            /* Check answer integrity */
            if (head.FrameType != answerFrameType)
            {
                return new CommandResult(CommandResultOutcomes.CommunicationFails, "Wrong Answer Frame Type");
            }
                       
            return new CommandResult(CommandResultOutcomes.CommandSuccess);         
        }
    }
}
