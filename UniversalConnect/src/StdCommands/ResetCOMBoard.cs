/*
 * Defines a reset command for the COM board that sends a bare 0xCE frame with no payload and
 * accepts only a 0xCF answer. Each constructor registers the command and answer codes with
 * CommandsInterpreter through SetFrameDecoded, so decoded traffic can be labelled. The completed
 * flag makes CommandFrame produce its frame once, and reset clears the flag so the frame can be
 * built again.
 */
using UniversalConnect;
using UniversalConnect.CommunicationFrames;
using static UniversalConnect.StdCommands.CommandsInterpreter;
using System;

namespace UniversalConnect.StdCommands
{
    public class ResetCOMBoard : StdCommand
    {
        //Instance Constructors ****************************************************************************
        public ResetCOMBoard() : base() 
        { 
            SetFrameDecoded();
        }
        public ResetCOMBoard(commPortHandler handler) : base(handler)
        {
            SetFrameDecoded();
        }
        public ResetCOMBoard(string portname, int baudrate) : base(portname, baudrate)
        {
            SetFrameDecoded();
        }

        /// <summary>
        /// Builds the description entry for this command; with 0xCE the command text becomes "0xCE:
        /// COM Board Reset Command" followed by CR LF, and the answer text adds " Answer" before
        /// the line break.
        /// </summary>
        void SetFrameDecoded()
        {
            CommandsInterpreter.FrameDecoded frame = new CommandsInterpreter.FrameDecoded();

            frame.ID = CommandsID.ResetCOMBoard;

            frame.Command = commandFrameType;
            frame.CommandDescription = "0x" + commandFrameType.ToString("X2") + ": " + ToString() + "\r\n";

            frame.Answer = answerFrameType;
            frame.AnswerDesrciption = "0x" + answerFrameType.ToString("X2") + ": " + ToString() + " Answer\r\n";

            CommandsInterpreter.AddNewFrame(frame);
        }

        //Properties  **************************************************************************************
        public override string ToString()
        {
            return "COM Board Reset Command";
        }


        //Command implementation *****************************************************************************
        private const byte commandFrameType = 0xCE;
        private const byte answerFrameType = 0xCF;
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

            // Setting the flag after the frame is ready is what stops a second call from producing
            // another frame before reset runs.
            completed = true;

            return new StdCommunicationFrame(head, null);
        }

        /// <summary>
        /// Success depends only on the answer frame type; the payload is never read.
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
