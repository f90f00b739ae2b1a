/*
 * Asks the device for its certification mode and stores the reply in Certification. Each
 * constructor picks a command/answer frame type pair from the RunningKeys value and then registers
 * that pair with CommandsInterpreter. CommandFrame sends a single header-only frame until reset
 * clears the flag. processAnswer checks the reply's frame type first and only then reads the first
 * payload byte, so Certification changes only on a matching answer.
 */
using System;
using UniversalConnect.CommunicationFrames;
using static UniversalConnect.Memory.Parameters;

namespace UniversalConnect.StdCommands
{
    public class CheckCertificationMode : StdCommand
    {
        private bool completed;
        private Certifications _certification;
        /// <summary>
        /// Defaults, kept for any key not matched by a constructor's switch.
        /// </summary>
        private byte commandFrameType = 0xB9, answerFrameType = 0xBA;

        public CheckCertificationMode(RunningKeys _key):base()
        {
            // In this constructor, MC406 selects 0xC4/0xC5 and MC7000 selects 0xC2/0xC3; any other
            // key keeps 0xB9/0xBA.
            switch (_key)
            {
                case RunningKeys.MC406_Key:
                    commandFrameType = 0xC4;
                    answerFrameType = 0xC5;
                    break;
                case RunningKeys.MC7000_Key:
                    commandFrameType = 0xC2;
                    answerFrameType = 0xC3;
                    break;
            }
            // Runs after the switch so that the pair registered with CommandsInterpreter is the
            // one chosen by the key.
            SetFrameDecoded();
        }
        public CheckCertificationMode(commPortHandler handler, RunningKeys _key)
            : base(handler)
        {
            // Here MC406 selects 0xC4/0xC5, and MC7000 selects 0xB9/0xBA, which equals the field
            // defaults; other keys keep the defaults too.
            switch (_key)
            {
                case RunningKeys.MC406_Key:
                    commandFrameType = 0xC4;
                    answerFrameType = 0xC5;
                    break;
                case RunningKeys.MC7000_Key:
                    commandFrameType = 0xB9;
                    answerFrameType = 0xBA;
                    break;
            }
            SetFrameDecoded();
        }


        public CheckCertificationMode(string portname, int baudrate, RunningKeys _key)
            : base(portname, baudrate)
        {
            // Same selection as the handler constructor: 0xC4/0xC5 for MC406, otherwise 0xB9/0xBA.
            switch (_key)
            {
                case RunningKeys.MC406_Key:
                    commandFrameType = 0xC4;
                    answerFrameType = 0xC5;
                    break;
                case RunningKeys.MC7000_Key:
                    commandFrameType = 0xB9;
                    answerFrameType = 0xBA;
                    break;
            }
            SetFrameDecoded();
        }
        private void SetFrameDecoded()
        {
            CommandsInterpreter.FrameDecoded newFrame = new CommandsInterpreter.FrameDecoded();
            newFrame.ID = CommandsInterpreter.CommandsID.CheckCertificationMode;
            newFrame.Command = commandFrameType;
            newFrame.CommandDescription = "0x" + commandFrameType.ToString("X2") + ": " + this.ToString()+ "\r\n";
            newFrame.Answer = answerFrameType;
            newFrame.AnswerDesrciption = "0x" + answerFrameType.ToString("X2") + ": " + this.ToString() + " Answer\r\n";
            CommandsInterpreter.AddNewFrame(newFrame);
        }
        public override string ToString()
        {
            return "Check Certification Mode";
        }


        public enum Certifications
        {
            Standard,
            Mid
        }

        /// <summary>
        /// Starts as Standard, the enum's first member, and holds the result of the last matching
        /// answer.
        /// </summary>
        public Certifications Certification
        {
            get { return _certification; }
            set
            {
                if (_certification != value)
                {
                    _certification = value;
                }
            }
        }

        /// <summary>
        /// Clears only the one-shot flag; Certification keeps its previous value.
        /// </summary>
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
            // This returns before Certification is touched, so a wrong reply leaves the stored
            // mode unchanged.
            if (head.FrameType != answerFrameType)
                return new CommandResult(CommandResultOutcomes.CommunicationFails,"Wrong Answer Frame Type");
            //check certification mode
            if (payload.ToList().ToArray()[0] == 0x01)
            {
                // Only a first payload byte of exactly 0x01 gives Mid; 0x00, 0x02 or any other
                // value falls through to Standard.
                Certification = Certifications.Mid;
            }
            else//payload == standard
            {
                Certification = Certifications.Standard;
            }
            return new CommandResult(CommandResultOutcomes.CommandSuccess);
        }
    }
}
