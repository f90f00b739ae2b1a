/*
 * Requests the board serial number with frame type 0xBF and no payload, then decodes it from a
 * 0xC0 reply. As with the other standard commands, each constructor registers the frame pair with
 * CommandsInterpreter. CommandFrame gives out the request once until reset runs. processAnswer
 * checks the reply type, then turns the first four payload bytes into SerialNumber.
 */
using System;
using System.Linq;
using UniversalConnect.CommunicationFrames;

namespace UniversalConnect.StdCommands
{
    public class GetBTboardSN : StdCommand
    {
        /// <summary>
        /// Set once the request frame is returned; CommandFrame then yields null until reset clears
        /// it.
        /// </summary>
        private bool completed = false;
        private UInt32 _serialNumber;
        /// <summary>
        /// Unlike the consts in the sibling commands, these frame types are instance fields and are
        /// read when the interpreter entry is built.
        /// </summary>
        private byte commandFrameType = 0xBF;
        private byte answerFrameType = 0xC0;
        public GetBTboardSN() : base()
        {
            SetFrameDecoded();
        }
        public GetBTboardSN(commPortHandler handler) : base(handler)
        {
           SetFrameDecoded();
        }
        public GetBTboardSN(String portname, int baudrate) : base(portname, baudrate)
        {
            SetFrameDecoded();
        }

        private void SetFrameDecoded()
        {
            CommandsInterpreter.FrameDecoded item = new CommandsInterpreter.FrameDecoded();

            item.ID = CommandsInterpreter.CommandsID.GetBTboardSN;
            item.Command = commandFrameType;
            item.CommandDescription = "0x" + commandFrameType.ToString("X2") + ": " + this.ToString() + "\r\n";
            item.Answer = answerFrameType;
            item.AnswerDesrciption = "0x" + answerFrameType.ToString("X2") + ": " + this.ToString() + " Answer\r\n";
            CommandsInterpreter.AddNewFrame(item);
        }
        public override string ToString()
        {
            return "Get BT Board Serial Number";
        }

        /// <summary>
        /// Holds the value decoded by processAnswer. It stays zero until a matching answer arrives.
        /// </summary>
        public uint SerialNumber
        {
            get
            {
                return _serialNumber;
            }
            set
            {
                if (_serialNumber != value)
                {
                    _serialNumber = value;
                }
            }
        }
        protected override void reset()
        {
            completed = false;
        }

        protected override ICommunicationFrame CommandFrame()
        {
            if (completed) return null;

            StdHeader head = new StdHeader();

            head.FrameType = commandFrameType;

            completed = true;
            return new StdCommunicationFrame(head, null);
        }

        protected override CommandResult processAnswer(StdHeader head, StdPayload payload)
        {
            // On a wrong answer type the method returns before decoding, so SerialNumber keeps its
            // earlier value.
            if (head.FrameType != answerFrameType)
            {
                return new CommandResult(CommandResultOutcomes.CommunicationFails, "Wrong Answer Frame Type");
            }
            // BitConverter reads the bytes in machine byte order, so on a little-endian host 01 00
            // 00 00 gives 1. ToUInt32 throws if fewer than four bytes are present, and it ignores
            // any extra bytes.
            byte[] buf = payload.ToList().ToArray();
            _serialNumber = BitConverter.ToUInt32(buf, 0);
            return new CommandResult(CommandResultOutcomes.CommandSuccess);
        }       
    }

}
