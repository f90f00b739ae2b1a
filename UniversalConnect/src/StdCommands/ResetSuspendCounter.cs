/*
 * Defines a command that resets the suspend counter: it sends a 0xBB frame without payload and
 * treats the exchange as successful only when the answer frame type is 0xBC. Constructors register
 * both codes and their text with CommandsInterpreter. The completed flag limits CommandFrame to
 * one frame between calls to reset.
 */
using UniversalConnect;
using UniversalConnect.CommunicationFrames;
using static UniversalConnect.StdCommands.CommandsInterpreter;


namespace UniversalConnect.StdCommands
{
    public class ResetSuspendCounter : StdCommand
    {
        //Instance Constructors ****************************************************************************
        public ResetSuspendCounter() : base() 
        { 
            SetFrameDecoded();
        }
        public ResetSuspendCounter(commPortHandler handler) : base(handler)
        {
            SetFrameDecoded();
        }
        public ResetSuspendCounter(string portname, int baudrate) : base(portname, baudrate)
        {
            SetFrameDecoded();
        }

        /// <summary>
        /// Registers the lookup entry, for example command text "0xBB: Reset Suspend Counter" and
        /// answer text "0xBC: Reset Suspend Counter Answer", each ending with CR LF; X2 formats the
        /// byte as two uppercase hex digits.
        /// </summary>
        void SetFrameDecoded()
        {
            CommandsInterpreter.FrameDecoded frame = new CommandsInterpreter.FrameDecoded();

            frame.ID = CommandsID.ResetSuspendCounter;

            frame.Command = commandFrameType;
            frame.CommandDescription = "0x" + commandFrameType.ToString("X2") + ": " + ToString() + "\r\n";

            frame.Answer = answerFrameType;
            frame.AnswerDesrciption = "0x" + answerFrameType.ToString("X2") + ": " + ToString() + " Answer\r\n";

            CommandsInterpreter.AddNewFrame(frame);
        }

        //Properties  **************************************************************************************
        public override string ToString()
        {
            return "Reset Suspend Counter";
        }


        //Command implementation *****************************************************************************
        private const byte commandFrameType = 0xBB;
        private const byte answerFrameType = 0xBC;
        private bool completed;


        protected override void reset()
        {
            completed = false;
        }

        protected override ICommunicationFrame CommandFrame()
        {
            // A second call before reset yields null instead of repeating the frame.
            if (completed == true) return null;

            StdHeader head = new StdHeader();
            
            /*  Build command frame  */
            head.FrameType = commandFrameType;     // Frame type

            completed = true;

            return new StdCommunicationFrame(head, null);
        }

        /// <summary>
        /// Any payload in the answer is ignored; a mismatched frame type is reported as a
        /// communication failure with a fixed message.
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
