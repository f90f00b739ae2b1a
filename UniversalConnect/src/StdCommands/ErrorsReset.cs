/*
 * Sends a one-shot target errors reset request and checks the reply. Each constructor registers
 * the command and answer frame codes with CommandsInterpreter. reset arms the command,
 * CommandFrame then yields one header-only frame of type 0xCC, and processAnswer accepts only an
 * answer frame of type 0xCD.
 */
using System;

using UniversalConnect.CommunicationFrames;

namespace UniversalConnect.StdCommands
{
    public class ErrorsReset : StdCommand
    {
        const byte commandFrameType = 0xCC;
        const byte answerFrameType = 0xCD;

        /// <summary>
        /// Set once the request frame has been built, so CommandFrame hands it out a single time
        /// and returns null on later calls until reset clears it.
        /// </summary>
        private bool completed;

        public ErrorsReset():base()
        {
            SetFrameDecoded();
        }

        public ErrorsReset(commPortHandler handler): base(handler) 
        { 
            SetFrameDecoded(); 
        }

        public ErrorsReset(string portname, int baudrate) : base(portname, baudrate)
        {
            SetFrameDecoded();
        }

        private void SetFrameDecoded()
        {
            CommandsInterpreter.FrameDecoded decodedF;

            decodedF = new CommandsInterpreter.FrameDecoded();
            decodedF.ID = CommandsInterpreter.CommandsID.ErrorsReset;
            decodedF.Command = commandFrameType;

            // With 0xCC and this class's ToString this gives "0xCC: Target Errors Reset Command"
            // followed by CRLF.
            decodedF.CommandDescription = "0x" + commandFrameType.ToString("X2") + ": " + ToString() + "\r\n";

            decodedF.Answer = answerFrameType;

            decodedF.AnswerDesrciption = "0x" + answerFrameType.ToString("X2") + ": " + ToString() + " Answer\r\n";

            CommandsInterpreter.AddNewFrame(decodedF);
        }

        public override string ToString()
        {
            return "Target Errors Reset Command";
        }

        protected override void reset()
        {
            completed = false;
        }

        protected override ICommunicationFrame CommandFrame()
        {
            if (completed)
                return null;

            StdHeader head = new StdHeader();
            head.FrameType = commandFrameType;

            completed = true;

            return new StdCommunicationFrame(head, null);
        }


        protected override CommandResult processAnswer(StdHeader head, StdPayload payload)
        {
            // The payload is not examined; a header with any other frame type counts as a
            // communication failure.
            if (head.FrameType != answerFrameType)
                return new CommandResult(CommandResultOutcomes.CommunicationFails, "Wrong Answer Frame Type");


            return new CommandResult(CommandResultOutcomes.CommandSuccess);
        }
    }
}
