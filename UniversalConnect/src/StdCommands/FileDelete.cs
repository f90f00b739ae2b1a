/*
 * Sends a one-shot request to delete a file on the target, identified by an index, and checks the
 * reply. Constructors register the 0xFF command and 0xFB answer codes with CommandsInterpreter.
 * Callers set FileIndex, reset arms the command, and CommandFrame then yields one frame that
 * carries the index in the header Address field and has no payload.
 */
using System;

using UniversalConnect.CommunicationFrames;

namespace UniversalConnect.StdCommands
{
    public class FileDelete : StdCommand
    {
        const byte commandFrameType = 0xFF;
        const byte answerFrameType = 0xFB;

        private bool completed;

        /// <summary>
        /// File index to delete; it is copied into the header only when CommandFrame runs, so it
        /// must be set before that call.
        /// </summary>
        private UInt32 FIndex;
        public FileDelete():base()
        {
            SetFrameDecoded();
        }

        public FileDelete(commPortHandler handler): base(handler) 
        { 
            SetFrameDecoded(); 
        }

        public FileDelete(string portname, int baudrate) : base(portname, baudrate)
        {
            SetFrameDecoded();
        }

        private void SetFrameDecoded()
        {
            CommandsInterpreter.FrameDecoded decodedF;

            decodedF = new CommandsInterpreter.FrameDecoded();
            decodedF.ID = CommandsInterpreter.CommandsID.FileDelete;
            decodedF.Command = commandFrameType;

            decodedF.CommandDescription = "0x" + commandFrameType.ToString("X2") + ": " + ToString() + "\r\n";

            decodedF.Answer = answerFrameType;

            decodedF.AnswerDesrciption = "0x" + answerFrameType.ToString("X2") + ": " + ToString() + " Answer\r\n";

            CommandsInterpreter.AddNewFrame(decodedF);
        }

        public override string ToString()
        {
            return "Delete File Command";
        }

        protected override void reset()
        {
            completed = false;
        }

        public UInt32 FileIndex
        {
            get { return FIndex; }
            set { FIndex = value; }
        }

        protected override ICommunicationFrame CommandFrame()
        {
            if (completed)
                return null;

            StdHeader head = new StdHeader();
            head.FrameType = commandFrameType;
            // The index travels in the header's Address field because the frame has no payload;
            // for example FileIndex 3 gives Address 3.
            head.Address = FIndex;

            completed = true;

            return new StdCommunicationFrame(head, null);
        }


        protected override CommandResult processAnswer(StdHeader head, StdPayload payload)
        {
            // Only the answer frame type is checked; the payload is ignored.
            if (head.FrameType != answerFrameType)
                return new CommandResult(CommandResultOutcomes.CommunicationFails, "Wrong Answer Frame Type");


            return new CommandResult(CommandResultOutcomes.CommandSuccess);
        }
    }
}
