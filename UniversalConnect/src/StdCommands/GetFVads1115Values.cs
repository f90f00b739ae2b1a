/*
 * Fetches the four-channel ADS1115 readings. The request 0xEA has no payload, and FV_ADS1115
 * decodes a 0xEB answer, after which its RecievedFVads1115Values holds raw counts, voltages and
 * currents. The constructors register the frame pair with CommandsInterpreter, and reset() rearms
 * the one-shot request.
 */
using System;
using System.IO.Ports;
using UniversalConnect.CommunicationFrames;

namespace UniversalConnect.StdCommands
{
    public class GetFVads1115Values : StdCommand
    {
        public GetFVads1115Values()
        {
            SetFrameDecoded();
        }

        public GetFVads1115Values(commPortHandler handler) : base(handler)
        {
            SetFrameDecoded();
        }

        public GetFVads1115Values(string portname, int baudrate) : base (portname, baudrate)
        {
            SetFrameDecoded();
        }

        /// <summary>
        /// Called from every constructor, so each new instance adds one more entry through
        /// AddNewFrame. The answer text is "0xEB: Get Field Verificator ADS1115 Values Answer".
        /// </summary>
        private void SetFrameDecoded()
        {
            CommandsInterpreter.FrameDecoded F = new CommandsInterpreter.FrameDecoded();
            F.ID = CommandsInterpreter.CommandsID.GetFVads1115Values;
            F.Command = commandFrameType;
            F.CommandDescription = "0x" + commandFrameType.ToString("X2") + ": " + ToString() + "\r\n";
            F.Answer = answerFrameType;
            F.AnswerDesrciption = "0x" + answerFrameType.ToString("X2") + ": " + ToString() + " Answer\r\n";
            CommandsInterpreter.AddNewFrame(F);
        }

        public override string ToString()
        {
            return "Get Field Verificator ADS1115 Values";
        }

        #region Properties
        
        readonly byte commandFrameType = 0xEA;
        readonly byte answerFrameType = 0xEB;
        bool completed = false;
        
        FieldVerificatorADS1115 _fv_ADS1115;
        /// <summary>
        /// Never returns null, because a decoder is made on first read. If a caller replaces it,
        /// processAnswer writes into the caller's object.
        /// </summary>
        public FieldVerificatorADS1115 FV_ADS1115
        {
            get
            {
                if (_fv_ADS1115 == null)
                    _fv_ADS1115 = new FieldVerificatorADS1115();
                return _fv_ADS1115;
            }
            set 
            {
                if (_fv_ADS1115 != value)
                {
                    _fv_ADS1115 = value;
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
        /// Request with only a header; completed blocks a resend until reset().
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

        /// <summary>
        /// The type check comes first, so an answer of another type never reaches Decode. A 0xEB
        /// payload under 40 bytes makes Decode throw instead of returning a result.
        /// </summary>
        protected override CommandResult processAnswer(StdHeader head, StdPayload payload)
        {
            if (head.FrameType != answerFrameType)
                return new CommandResult(CommandResultOutcomes.CommunicationFails, "Wrong Answer Frame Type");

            FV_ADS1115.Decode(payload.ToList());

            return new CommandResult(CommandResultOutcomes.CommandSuccess);
        }

        #endregion
    }
}
