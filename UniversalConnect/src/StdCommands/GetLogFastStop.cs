/*
 * Sends a stop request (0x4C) with no payload. On a 0x4D answer, it reads the first two payload
 * bytes as an unsigned page number into LastPage. The constructors register the frame pair with
 * CommandsInterpreter, and completed limits CommandFrame to one request until reset().
 */
using System;
using System.IO.Ports;
using UniversalConnect.CommunicationFrames;

namespace UniversalConnect.StdCommands
{
    public class GetLogFastStop : StdCommand
    {
        readonly byte commandFrameType = 0x4C;
        readonly byte answerFrameType = 0x4D;

        public GetLogFastStop()
        {
            SetFrameDecoded();
        }

        public GetLogFastStop(commPortHandler handler) : base(handler)
        {
            SetFrameDecoded();
        }

        public GetLogFastStop(string portname, int baudrate) : base(portname, baudrate)
        {
            SetFrameDecoded();
        }

        private void SetFrameDecoded()
        {
            CommandsInterpreter.FrameDecoded F = new CommandsInterpreter.FrameDecoded();
            F.ID = CommandsInterpreter.CommandsID.GetLogFastStop;
            F.Command = commandFrameType;
            F.CommandDescription = "0x" + commandFrameType.ToString("X2") + ": " + ToString() + "\r\n";
            F.Answer = answerFrameType;
            F.AnswerDesrciption = "0x" + answerFrameType.ToString("X2") + ": " + ToString() + " Answer\r\n";
            CommandsInterpreter.AddNewFrame(F);
        }

        public override string ToString()
        {
            return "Get Log Fast Stop Command";
        }

        #region Properties

        UInt16 _lastPage;

        bool completed = false;

        /// <summary>
        /// Filled from the answer. A value set here is not sent, since the request carries only a
        /// header.
        /// </summary>
        public UInt16 LastPage
        {
            get
            {
                return _lastPage;
            }
            set
            {
                if (_lastPage != value)
                {
                    _lastPage = value;
                }
            }
        }
        #endregion

        #region Command interface implementation
        /// <summary>
        /// Rearms CommandFrame so the same instance can send the request again.
        /// </summary>
        protected override void reset()
        {
            completed = false;
        }

        protected override ICommunicationFrame CommandFrame()
        {
            if (completed)
                return null;

            // No PayloadLength is set, since the frame is built with a null payload.
            StdHeader h = new StdHeader();
            h.FrameType = commandFrameType;
            completed = true;

            return new StdCommunicationFrame(h, null);
        }

        /// <summary>
        /// Any type other than 0x4D gives CommunicationFails and leaves LastPage as it was.
        /// Otherwise bytes 0-1, in host byte order, become LastPage; for example 0x10, 0x00 gives
        /// 16 on a little-endian machine. Fewer than two bytes make BitConverter throw.
        /// </summary>
        protected override CommandResult processAnswer(StdHeader head, StdPayload payload)
        {
            if (head.FrameType != answerFrameType)
                return new CommandResult(CommandResultOutcomes.CommunicationFails, "Wrong Answer Frame Type");

            byte[] b = payload.ToList().ToArray();
            _lastPage = BitConverter.ToUInt16(b, 0);

            return new CommandResult(CommandResultOutcomes.CommandSuccess);
        }
        #endregion
    }
}
