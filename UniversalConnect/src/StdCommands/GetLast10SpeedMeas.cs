/*
 * Asks the device for ten float measurements and stores them in Measures. Besides the 0xAE command
 * and 0xAF answer, it registers an error frame 0xB2 with CommandsInterpreter. processAnswer tests
 * for that error first, then for the answer type, and only then converts the payload.
 */
using System;
using UniversalConnect.CommunicationFrames;

namespace UniversalConnect.StdCommands
{
    public class GetLast10SpeedMeas : StdCommand
    {
        public GetLast10SpeedMeas()
        {
            SetFrameDecoded();
        }

        public GetLast10SpeedMeas(commPortHandler handler) : base(handler)
        {
            SetFrameDecoded();
        }

        public GetLast10SpeedMeas(string portname, int baudrate) : base (portname, baudrate)
        {
            SetFrameDecoded();
        }

        /// <summary>
        /// Unlike the other commands here, it also fills Error1 and Error1Description, so the 0xB2
        /// frame gets the label "0xB2: Get Last 10 Speed Measure Error".
        /// </summary>
        private void SetFrameDecoded()
        {
            CommandsInterpreter.FrameDecoded F = new CommandsInterpreter.FrameDecoded();
            F.ID = CommandsInterpreter.CommandsID.GetLast10SpeedMeas;
            F.Command = commandFrameType;
            F.CommandDescription = "0x" + commandFrameType.ToString("X2") + ": " + ToString() + "\r\n";
            F.Answer = answerFrameType;
            F.AnswerDesrciption = "0x" + answerFrameType.ToString("X2") + ": " + ToString() + " Answer\r\n";
            F.Error1 = errorFrameType;
            F.Error1Description = "0x" + errorFrameType.ToString("X2") + ": " + ToString() + " Error\r\n";
            CommandsInterpreter.AddNewFrame(F);
        }

        public override string ToString()
        {
            return "Get Last 10 Speed Measure";
        }

        #region Properties

        float[] _measures;
        readonly byte commandFrameType = 0xAE;
        readonly byte answerFrameType = 0xAF;
        readonly byte errorFrameType = 0xB2;
        bool completed = false;
        
        /// <summary>
        /// Null until the first successful answer. Each answer assigns a fresh array, so later
        /// answers do not change an array a caller already holds.
        /// </summary>
        public float[] Measures
        {
            get
            {
                return _measures;
            }
            set
            {
                if (_measures != value)
                {
                    _measures = value;
                }
            }
        }
        
        
        #endregion

        #region Command interface implementation
        protected override void reset()
        {
            completed = false;
        }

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
            // An error frame yields a "Command failed" result before the type check, which would
            // otherwise report it as a wrong answer type.
            if (head.FrameType == errorFrameType)
                return new CommandResult(CommandResultOutcomes.CommunicationFails, "Command failed");

            if (head.FrameType != answerFrameType)
                return new CommandResult(CommandResultOutcomes.CommunicationFails, "Wrong Answer Frame Type");


            // Reads ten 4-byte floats in host byte order at offsets 0, 4, ..., 36, so 40 payload
            // bytes are needed. With fewer bytes, BitConverter throws after _measures has already
            // been replaced by the new array.
            byte[] b = payload.ToList().ToArray();
            _measures = new float[10];
            int index = 0;
            for(int i=0; i<10; i++)
            {                
                _measures[i] = BitConverter.ToSingle(b, index);
                index += 4;
            }
            return new CommandResult(CommandResultOutcomes.CommandSuccess);
        }

        #endregion
    }
}
