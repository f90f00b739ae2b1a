/*
 * Sends command frame type 0xB3 with no payload, and counts only a 0xB4 reply as success. Each
 * constructor registers that command/answer pair with CommandsInterpreter, together with readable
 * descriptions. CommandFrame gives out the request once, then returns null until reset clears the
 * completed flag. processAnswer judges the reply by its header alone.
 */
using System;
using UniversalConnect.CommunicationFrames;


namespace UniversalConnect.StdCommands
{
    public class ForceCloseBTConn : StdCommand
    {
        const byte commandFrameType = 0xB3;
        const byte answerFrameType = 0xB4;

        /// <summary>
        /// Set when the request frame is handed out, so any later CommandFrame call returns null
        /// until reset runs.
        /// </summary>
        private bool completed = false;

        public ForceCloseBTConn() : base()
        {
            SetFrameDecoded();
        }
        public ForceCloseBTConn(commPortHandler handler) : base(handler)
        {
            SetFrameDecoded();
        }
        public ForceCloseBTConn(String portname, int baudrate) : base(portname, baudrate)
        {
            SetFrameDecoded();
        }

        /// <summary>
        /// Description strings take the form "0xB3: Force Close BT Connection". Every constructor
        /// calls this, so each new instance adds another entry.
        /// </summary>
        private void SetFrameDecoded()
        {
            CommandsInterpreter.FrameDecoded item = new CommandsInterpreter.FrameDecoded();

            item.ID = CommandsInterpreter.CommandsID.ForceCloseBTConn;
            item.Command = commandFrameType;
            item.CommandDescription = "0x" + commandFrameType.ToString("X2") + ": " + this.ToString() + "\r\n";
            item.Answer = answerFrameType;
            item.AnswerDesrciption = "0x" + answerFrameType.ToString("X2") + ": " + this.ToString() + " Answer\r\n";
            CommandsInterpreter.AddNewFrame(item);
        }
        public override string ToString()
        {
            return "Force Close BT Connection";
        }

        protected override void reset()
        {
            completed = false;
        }

        protected override ICommunicationFrame CommandFrame()
        {
            // A second call without a reset in between returns null, so at most one request frame
            // goes out per run.
            if (completed) return null;

            StdHeader head = new StdHeader();

            head.FrameType = commandFrameType;

            completed = true;
            return new StdCommunicationFrame(head, null);
        }

        protected override CommandResult processAnswer(StdHeader head, StdPayload payload)
        {
            // The payload is not read; only the answer frame type decides between failure and
            // success.
            if (head.FrameType != answerFrameType)
            {
                return new CommandResult(CommandResultOutcomes.CommunicationFails, "Wrong Answer Frame Type");
            }
            return new CommandResult(CommandResultOutcomes.CommandSuccess);
        }
    }
}
