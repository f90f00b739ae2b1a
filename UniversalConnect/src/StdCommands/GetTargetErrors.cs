/*
 * Runs a one-shot standard command that sends an empty frame of type 202 (0xCA) and parses an
 * answer of type 203 (0xCB) into a TargetErrors object that also carries the RunningKeys value
 * given to the constructor. Each constructor stores that key in Params, then registers the
 * request/answer pair with CommandsInterpreter. CommandFrame yields the request once and then null
 * until reset clears the completed flag. processAnswer checks the answer type before it parses the
 * payload into the same Params object.
 */
namespace UniversalConnect.StdCommands
{
    using CommunicationFrames;
    using static UniversalConnect.Memory.Parameters;
    using System;

    public class GetTargetErrors : StdCommand
    {
        private const byte commandFrameType = 202;
        private const byte answerFrameType = 203;
        private bool completed = false;
        private TargetErrors? _errors;

        public GetTargetErrors(RunningKeys _key) : base()
        {
            // Reading Params here creates the TargetErrors instance, so the key is stored on it.
            // If a caller later assigns a different object to Params, that object does not receive
            // this key.
            this.Params.Key = _key;
            this.SetFrameDecoded();
        }

        public GetTargetErrors(commPortHandler handler, RunningKeys _key) : base(handler)
        {
            this.Params.Key = _key;
            this.SetFrameDecoded();
        }

        public GetTargetErrors(string portname, int baudrate, RunningKeys _key) : base(portname, baudrate)
        {
            this.Params.Key = _key;
            this.SetFrameDecoded();
        }

        private void SetFrameDecoded()
        {
            CommandsInterpreter.FrameDecoded decoded = new CommandsInterpreter.FrameDecoded {
                ID = CommandsInterpreter.CommandsID.GetTargetErrors,
                Command = commandFrameType,
                CommandDescription = $"0x{commandFrameType.ToString("X2")}: {this.ToString()}\r\n"
            };
            decoded.Answer = answerFrameType;
            decoded.AnswerDesrciption = $"0x{answerFrameType.ToString("X2")}: {this.ToString()} Answer\r\n";
            CommandsInterpreter.AddNewFrame(decoded);
        }

        public override string ToString() => 
            "Get Target's Errors Command";

        public TargetErrors Params
        {
            get
            {
                // Lazy creation means processAnswer always has an object to parse into, even after
                // null is assigned.
                if (this._errors == null)
                {
                    this._errors = new TargetErrors();
                }
                return this._errors;
            }
            set
            {
                if (!ReferenceEquals(this._errors, value))
                {
                    this._errors = value;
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
                FrameType = commandFrameType
            };
            // The flag is set before the frame is returned, so a second call never repeats the
            // request.
            this.completed = true;
            return new UniversalConnect.CommunicationFrames.StdCommunicationFrame(head, null);
        }

        protected override CommandResult processAnswer(UniversalConnect.CommunicationFrames.StdHeader head, UniversalConnect.CommunicationFrames.StdPayload payload)
        {
            if (head.FrameType != answerFrameType)
            {
                // Any other answer type is reported as a communication failure and leaves the
                // previously parsed errors unchanged.
                return new CommandResult(CommandResultOutcomes.CommunicationFails, "Wrong Answer Frame Type");
            }
            this.Params.Parse(payload);
            return new CommandResult(CommandResultOutcomes.CommandSuccess);
        }
    }
}
