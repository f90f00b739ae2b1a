/*
 * Requests the device info block and decodes the answer into a FieldVerificatorInfo. Each
 * constructor registers the 0xE0 command and 0xE1 answer pair with CommandsInterpreter for frame
 * descriptions. CommandFrame then yields one request that has only a header. processAnswer checks
 * the answer type before passing the payload to FV_Info.Decode, where the strings are then read.
 */
using System;
using System.IO.Ports;
using UniversalConnect.CommunicationFrames;

namespace UniversalConnect.StdCommands
{
    public class GetFVInfo : StdCommand
    {
        public GetFVInfo()
        {
            SetFrameDecoded();
        }

        public GetFVInfo(commPortHandler handler) : base(handler)
        {
            SetFrameDecoded();
        }

        public GetFVInfo(string portname, int baudrate) : base (portname, baudrate)
        {
            SetFrameDecoded();
        }

        /// <summary>
        /// Field initializers run before any constructor body, so the frame type bytes are already
        /// set here. The description becomes "0xE0: Get Field Verificator Info" followed by CR LF.
        /// This runs on every construction.
        /// </summary>
        private void SetFrameDecoded()
        {
            CommandsInterpreter.FrameDecoded F = new CommandsInterpreter.FrameDecoded();
            F.ID = CommandsInterpreter.CommandsID.GetFVInfo;
            F.Command = commandFrameType;
            F.CommandDescription = "0x" + commandFrameType.ToString("X2") + ": " + ToString() + "\r\n";
            F.Answer = answerFrameType;
            F.AnswerDesrciption = "0x" + answerFrameType.ToString("X2") + ": " + ToString() + " Answer\r\n";
            CommandsInterpreter.AddNewFrame(F);
        }

        public override string ToString()
        {
            return "Get Field Verificator Info";
        }

        #region Properties
        
        readonly byte commandFrameType = 0xE0;
        readonly byte answerFrameType = 0xE1;
        bool completed = false;
       

        FieldVerificatorInfo _fv_info;
        /// <summary>
        /// Created on first access, so processAnswer never decodes into null. Assigning another
        /// instance sends later decodes to that instance.
        /// </summary>
        public FieldVerificatorInfo FV_Info
        {
            get
            {
                if (_fv_info == null)
                    _fv_info = new FieldVerificatorInfo();
                return _fv_info;
            }
            set 
            {
                if (_fv_info != value)
                {
                    _fv_info = value;
                }
            }
        }
        #endregion

        #region Command interface implementation
        protected override void reset()
        {
            completed = false;
        }

        /// <summary>
        /// Returns the request only on the first call after construction or reset(); later calls
        /// get null until reset clears completed.
        /// </summary>
        protected override ICommunicationFrame CommandFrame()
        {
            if (completed) 
                return null;

            StdHeader h = new StdHeader();
            h.FrameType = commandFrameType;

            completed = true;

            return new StdCommunicationFrame(h, null);
        }

        protected override CommandResult processAnswer(StdHeader head, StdPayload payload)
        {
            if (head.FrameType != answerFrameType)
                return new CommandResult(CommandResultOutcomes.CommunicationFails, "Wrong Answer Frame Type");

            FV_Info.Decode(payload.ToList());

            return new CommandResult(CommandResultOutcomes.CommandSuccess);
        }

        #endregion
    }
}
