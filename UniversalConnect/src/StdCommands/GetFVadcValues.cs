/*
 * Requests ADC readings with command 0xE4 and expects answer 0xE5, whose payload goes to
 * FV_Adc.Decode. Every constructor adds this pair and its text to CommandsInterpreter. The request
 * frame carries only a header and is built once per reset. Any other answer type yields a
 * CommunicationFails result and leaves FV_Adc untouched.
 */
using System;
using System.IO.Ports;
using UniversalConnect.CommunicationFrames;

namespace UniversalConnect.StdCommands
{
    public class GetFVadcValues : StdCommand
    {
        public GetFVadcValues()
        {
            SetFrameDecoded();
        }

        public GetFVadcValues(commPortHandler handler) : base(handler)
        {
            SetFrameDecoded();
        }

        public GetFVadcValues(string portname, int baudrate) : base (portname, baudrate)
        {
            SetFrameDecoded();
        }

        /// <summary>
        /// Relies on the readonly type bytes, which their initializers assign before this call from
        /// the constructor. ToString supplies the label, so the answer text is "0xE5: Get Field
        /// Verificator ADC Values Answer".
        /// </summary>
        private void SetFrameDecoded()
        {
            CommandsInterpreter.FrameDecoded F = new CommandsInterpreter.FrameDecoded();
            F.ID = CommandsInterpreter.CommandsID.GetFVadcValues;
            F.Command = commandFrameType;
            F.CommandDescription = "0x" + commandFrameType.ToString("X2") + ": " + ToString() + "\r\n";
            F.Answer = answerFrameType;
            F.AnswerDesrciption = "0x" + answerFrameType.ToString("X2") + ": " + ToString() + " Answer\r\n";
            CommandsInterpreter.AddNewFrame(F);
        }

        public override string ToString()
        {
            return "Get Field Verificator ADC Values";
        }

        #region Properties

        readonly byte commandFrameType = 0xE4;
        readonly byte answerFrameType = 0xE5;
        bool completed = false;
        
        FieldVerificatorADC _fv_Adc;
        /// <summary>
        /// Builds the decoder on first read, so the property is never null when processAnswer reads
        /// it. The setter lets a caller share one decoder instance.
        /// </summary>
        public FieldVerificatorADC FV_Adc
        {
            get
            {
                if (_fv_Adc == null)
                    _fv_Adc = new FieldVerificatorADC();
                return _fv_Adc;
            }
            set 
            {
                if (_fv_Adc != value)
                {
                    _fv_Adc = value;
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
        /// completed makes the request one-shot: the first call sets it and returns the frame, and
        /// later calls return null until reset().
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

            FV_Adc.Decode(payload.ToList());

            return new CommandResult(CommandResultOutcomes.CommandSuccess);
        }

        #endregion
    }
}
