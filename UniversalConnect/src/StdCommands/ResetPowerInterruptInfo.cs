/*
 * Defines a command that resets power interrupt information, with frame codes chosen by device
 * key: MC406_Key uses command 0xC8 and answer 0xC9, and MC7000_Key uses 0xB7 and 0xB8. Each
 * constructor picks the codes first and only then calls SetFrameDecoded, so the entry registered
 * with CommandsInterpreter carries the codes actually sent. As in the other reset commands, the
 * frame has no payload, is built once per reset, and the answer is judged only by its frame type.
 */
using UniversalConnect;
using UniversalConnect.CommunicationFrames;
using UniversalConnect.Memory;
using static UniversalConnect.StdCommands.CommandsInterpreter;




namespace UniversalConnect.StdCommands
{
    public class ResetPowerInterruptInfo : StdCommand
    {
        //Instance Constructors ****************************************************************************
        public ResetPowerInterruptInfo(Parameters.RunningKeys _key) : base()
        {
            // The switch has no default branch, so any other key leaves the field initializer
            // values 0xB7 and 0xB8 in place.
            switch (_key)
            {
                case Parameters.RunningKeys.MC406_Key:
                    commandFrameType = 0xC8;
                    answerFrameType = 0xC9;
                    break;
                case Parameters.RunningKeys.MC7000_Key:
                    commandFrameType = 0xB7;
                    answerFrameType = 0xB8;
                    break;
            }
            // Must follow the switch; calling it earlier would register the initializer codes
            // instead of the MC406 codes.
            SetFrameDecoded();
        }
        public ResetPowerInterruptInfo(commPortHandler handler, Parameters.RunningKeys _key) : base(handler)
        {
            switch (_key)
            {
                case Parameters.RunningKeys.MC406_Key:
                    commandFrameType = 0xC8;
                    answerFrameType = 0xC9;
                    break;
                case Parameters.RunningKeys.MC7000_Key:
                    commandFrameType = 0xB7;
                    answerFrameType = 0xB8;
                    break;
            }
            SetFrameDecoded();
        }
        public ResetPowerInterruptInfo(string portname, int baudrate, Parameters.RunningKeys _key) : base(portname, baudrate)
        {
            switch (_key)
            {
                case Parameters.RunningKeys.MC406_Key:
                    commandFrameType = 0xC8;
                    answerFrameType = 0xC9;
                    break;
                case Parameters.RunningKeys.MC7000_Key:
                    commandFrameType = 0xB7;
                    answerFrameType = 0xB8;
                    break;
            }
            SetFrameDecoded();
        }

        void SetFrameDecoded()
        {
            FrameDecoded frame = new FrameDecoded();

            frame.ID = CommandsID.ResetPowerInterruptInfo;

            frame.Command = commandFrameType;
            frame.CommandDescription = "0x" + commandFrameType.ToString("X2") + ": " + ToString() + "\r\n";

            frame.Answer = answerFrameType;
            frame.AnswerDesrciption = "0x" + answerFrameType.ToString("X2") + ": " + ToString() + " Answer\r\n";

            AddNewFrame(frame);
        }

        //Properties  **************************************************************************************
        public override string ToString()
        {
            return "Reset Power Interrupt Info";
        }

        /// <summary>
        /// Not const, unlike the fixed-code commands, because the constructors overwrite them per
        /// key; these initial values apply to any key the switch does not handle.
        /// </summary>
        byte commandFrameType = 0xB7;
        byte answerFrameType = 0xB8;

        //Command implementation *****************************************************************************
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
            head.FrameType = commandFrameType;     // Frame type

            // Marks the frame as issued, so the next call returns null until reset runs.
            completed = true;

            return new StdCommunicationFrame(head, null);
        }

        /// <summary>
        /// Compares against the per-instance answer code, so an MC406 instance rejects a 0xB8
        /// answer and an MC7000 instance rejects 0xC9.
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
