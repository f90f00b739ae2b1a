/*
 * Asks the device whether an EEPROM jumper is fitted and stores the answer in Status. The
 * constructors choose the command/answer frame types from the RunningKeys value and then register
 * them with CommandsInterpreter. CommandFrame emits a single header-only frame, then null until
 * reset. processAnswer accepts only the selected answer type and turns the first payload byte into
 * a boolean.
 */
using System;
using UniversalConnect.CommunicationFrames;
using static UniversalConnect.Memory.Parameters;

namespace UniversalConnect.StdCommands
{
    public class CheckEepromJumper : StdCommand
    {
        private bool completed;
        private bool _status;

        /// <summary>
        /// Defaults used for MC7000 and for any key not listed in a switch; the trailing comments
        /// give the decimal values.
        /// </summary>
        byte commandFrameType = 0xB5; //181
        byte answerFrameType = 0xB6; //182


        public CheckEepromJumper(RunningKeys _key) : base()
        {
            // MC406 switches to 0xC6/0xC7; the MC7000 branch repeats the defaults. The other two
            // constructors make the same choice.
            switch (_key)
            {
                case RunningKeys.MC406_Key:
                    commandFrameType = 0xC6; //198 
                    answerFrameType = 0xC7; //199
                    break;
                case RunningKeys.MC7000_Key:
                    commandFrameType = 0xB5; //181
                    answerFrameType = 0xB6; //182
                    break;
            }
            // Called after the switch so that the registered pair matches the chosen key.
            SetFrameDecoded();
        }
        public CheckEepromJumper(commPortHandler handler, RunningKeys _key)
            : base(handler)
        {
            switch (_key)
            {
                case RunningKeys.MC406_Key:
                    commandFrameType = 0xC6; //198 
                    answerFrameType = 0xC7; //199 
                    break;
                case RunningKeys.MC7000_Key:
                    commandFrameType = 0xB5; //181
                    answerFrameType = 0xB6; //182
                    break;
            }
            SetFrameDecoded();
        }


        public CheckEepromJumper(string portname, int baudrate, RunningKeys _key)
            : base(portname, baudrate)
        {
            switch (_key)
            {
                case RunningKeys.MC406_Key:
                    commandFrameType = 0xC6; //198 
                    answerFrameType = 0xC7; //199 
                    break;
                case RunningKeys.MC7000_Key:
                    commandFrameType = 0xB5; //181
                    answerFrameType = 0xB6; //182
                    break;
            }
            SetFrameDecoded();
        }
        private void SetFrameDecoded()
        {
            CommandsInterpreter.FrameDecoded newFrame = new CommandsInterpreter.FrameDecoded();
            newFrame.ID = CommandsInterpreter.CommandsID.CheckEepromJumper;
            newFrame.Command = commandFrameType;
            newFrame.CommandDescription = "0x" + commandFrameType.ToString("X2") + ": " + this.ToString() + "\r\n";
            newFrame.Answer = answerFrameType;
            newFrame.AnswerDesrciption = "0x" + answerFrameType.ToString("X2") + ": " + this.ToString() + " Answer\r\n";
            CommandsInterpreter.AddNewFrame(newFrame);
        }
        public override string ToString()
        {
            return "Check Presence/Absence of EEprom Jumper";
        }
        

        /// <summary>
        /// True only when the last matching answer's first payload byte was 0x01, and false by
        /// default.
        /// </summary>
        public bool Status
        {
            get { return _status; }
            set
            {
                if (_status != value)
                {
                    _status = value;
                }
            }
        }

        /// <summary>
        /// Resets only the send flag; Status keeps the last answer's value.
        /// </summary>
        protected override void reset()
        {
            completed = false;
        }

        /// <summary>
        /// The frame has a header only; this request carries no payload.
        /// </summary>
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
            // A mismatched reply returns here, leaving Status as it was.
            if (head.FrameType != answerFrameType)
                return new CommandResult(CommandResultOutcomes.CommunicationFails, "Wrong Answer Frame Type");
            //check jumper presence
            if (payload.ToList().ToArray()[0] == 0x01)
            {
                // Exactly 0x01 means present; for example, a reply byte of 0x00 or 0xFF sets
                // Status to false.
                Status = true;
            }
            else//jumper absent
            {
                Status = false;
            }
            return new CommandResult(CommandResultOutcomes.CommandSuccess);
        }
    }
}
