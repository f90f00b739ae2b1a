/*
 * Runs a one-shot standard command that sends an empty request frame of type 'N' (0x4E) and
 * decodes an answer of type 'O' (0x4F) into a LogPagesInfo object. Each constructor registers the
 * request/answer pair and their text labels with CommandsInterpreter. CommandFrame returns the
 * request once and then null until reset clears the completed flag. processAnswer rejects any
 * other answer type and otherwise decodes the payload bytes into LogPages_Info.
 */
namespace UniversalConnect.StdCommands
{
    using CommunicationFrames;
    using System;

    public class GetLogPagesInfo : StdCommand
    {
        private const byte commandFrameType = (byte)'N';
        private const byte answerFrameType = (byte)'O';
        /// <summary>
        /// Set once the request frame has been handed out, and cleared only by reset, so one run
        /// sends exactly one request.
        /// </summary>
        private bool completed = false;
        private LogPagesInfo _logPages_Info;

        public GetLogPagesInfo() : base()
        {
            // Every constructed instance calls AddNewFrame again, whichever constructor is used.
            this.SetFrameDecoded();
        }

        public GetLogPagesInfo(commPortHandler handler) : base(handler)
        {
            this.SetFrameDecoded();
        }

        public GetLogPagesInfo(string portname, int baudrate) : base(portname, baudrate)
        {
            this.SetFrameDecoded();
        }

        private void SetFrameDecoded()
        {
            // The labels come from ToString, so the request reads "0x4E: " followed by that text
            // and a CRLF, and the answer label adds " Answer".
            CommandsInterpreter.FrameDecoded decoded = new CommandsInterpreter.FrameDecoded {
                ID = CommandsInterpreter.CommandsID.GetLogPagesInfo,
                Command = 0x4e,
                CommandDescription = $"0x{((byte) 'N').ToString("X2")}: {this.ToString()}\r\n"
            };
            decoded.Answer = 0x4f;
            decoded.AnswerDesrciption = $"0x{((byte) 'O').ToString("X2")}: {this.ToString()} Answer\r\n";
            CommandsInterpreter.AddNewFrame(decoded);
        }

        public override string ToString() => 
            "Get Field Verificator ADC Values";

        public LogPagesInfo LogPages_Info
        {
            get
            {
                // Created on first read, so processAnswer can always decode into a non-null
                // object.
                if (this._logPages_Info == null)
                {
                    this._logPages_Info = new LogPagesInfo();
                }
                return this._logPages_Info;
            }
            set
            {
                // Assigning null is accepted, and the next read then creates a fresh empty
                // LogPagesInfo.
                if (!ReferenceEquals(this._logPages_Info, value))
                {
                    this._logPages_Info = value;
                }
            }
        }

        protected override void reset()
        {
            this.completed = false;
        }

        protected override UniversalConnect.CommunicationFrames.ICommunicationFrame? CommandFrame()
        {
            // Once the request has been produced, later calls return null until reset runs.
            if (this.completed)
            {
                return null;
            }
            UniversalConnect.CommunicationFrames.StdHeader head = new UniversalConnect.CommunicationFrames.StdHeader {
                FrameType = 0x4e
            };
            this.completed = true;
            return new UniversalConnect.CommunicationFrames.StdCommunicationFrame(head, null);
        }

        protected override CommandResult processAnswer(UniversalConnect.CommunicationFrames.StdHeader head, UniversalConnect.CommunicationFrames.StdPayload payload)
        {
            // A mismatched type is reported as a communication failure and leaves LogPages_Info
            // untouched.
            if (head.FrameType != 0x4f)
            {
                return new CommandResult(CommandResultOutcomes.CommunicationFails, "Wrong Answer Frame Type");
            }
            // The payload is copied to a list before decoding.
            this.LogPages_Info.Decode(payload.ToList());
            return new CommandResult(CommandResultOutcomes.CommandSuccess);
        }
    }
}
