/*
 * Sends one header-only command frame of type 0xBD and accepts the reply only if its frame type is
 * 0xBE. Each constructor registers this command/answer pair with CommandsInterpreter, together
 * with text descriptions. CommandFrame builds the frame once, and later calls return null until
 * reset clears the flag. processAnswer looks only at the header, never at the payload.
 */
using System;
using UniversalConnect.CommunicationFrames;

namespace UniversalConnect.StdCommands
{
    public class BtBootloaderMode : StdCommand
    {
        /// <summary>
        /// Set by CommandFrame after it builds the frame and cleared by reset; while it is true,
        /// CommandFrame returns null.
        /// </summary>
        private bool completed;
        private const byte commandFrameType = 0xBD;
        private const byte answerFrameType = 0xBE;

        public BtBootloaderMode()
        {
            SetFrameDecoded();
        }

        public BtBootloaderMode(commPortHandler handler)
            : base(handler)
        {
            SetFrameDecoded();
        }


        public BtBootloaderMode(string portname, int baudrate)
            : base(portname, baudrate)
        {
            SetFrameDecoded();
        }

        private void SetFrameDecoded()
        {
            CommandsInterpreter.FrameDecoded newFrame = new CommandsInterpreter.FrameDecoded();
            newFrame.ID = CommandsInterpreter.CommandsID.BtBootloaderMode;
            newFrame.Command = commandFrameType;
            // Gives text such as "0xBD: Bluetooth Set Bootloader Mode Command" ending in CRLF,
            // taken from ToString.
            newFrame.CommandDescription = "0x" + commandFrameType.ToString("X2") + ": " + this.ToString() + "\r\n";
            newFrame.Answer = answerFrameType;
            newFrame.AnswerDesrciption = "0x" + answerFrameType.ToString("X2") + ": " + this.ToString() + " Answer\r\n";
            CommandsInterpreter.AddNewFrame(newFrame);
        }


        public override string ToString()
        {
            return "Bluetooth Set Bootloader Mode Command";
        }

        protected override void reset()
        {
            completed = false;
        }

        protected override ICommunicationFrame CommandFrame()
        {
            if (completed == true)
                return null;
            StdHeader header = new StdHeader();
            header.FrameType = commandFrameType;
            ICommunicationFrame cFrame = new StdCommunicationFrame(header);
            completed = true;
            return cFrame;
        }

        protected override CommandResult processAnswer(StdHeader head, StdPayload payload)
        {
            // A reply of any other frame type gives CommunicationFails with a message; no payload
            // content is needed for success.
            if (head.FrameType != answerFrameType)
                return new CommandResult(CommandResultOutcomes.CommunicationFails, "Wrong Answer Frame Type");
            return new CommandResult(CommandResultOutcomes.CommandSuccess);
        }
    }
}
