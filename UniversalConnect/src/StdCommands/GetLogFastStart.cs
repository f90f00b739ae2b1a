/*
 * Sends a log range request carrying a start page, a stop page and a data format, and reads the
 * page range back from the answer. CommandFrame packs PageStart and PageStop as two bytes each,
 * followed by the DataFormat byte, into a 5-byte payload whose size goes into the header.
 * processAnswer then overwrites PageStart and PageStop with the first four answer bytes. Callers
 * therefore set the properties before sending and read them afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using UniversalConnect.CommunicationFrames;

namespace UniversalConnect.StdCommands
{
    public class GetLogFastStart : StdCommand
    {
        /// <summary>
        /// Assigned by initializers, which run before the constructors call SetFrameDecoded, so the
        /// registration sees 0x4A and 0x4B.
        /// </summary>
        readonly byte commandFrameType = 0x4A;
        readonly byte answerFrameType = 0x4B;

        public GetLogFastStart()
        {
            SetFrameDecoded();
        }

        public GetLogFastStart(commPortHandler handler) : base(handler)
        {
            SetFrameDecoded();
        }

        public GetLogFastStart(string portname, int baudrate) : base(portname, baudrate)
        {
            SetFrameDecoded();
        }

        private void SetFrameDecoded()
        {
            CommandsInterpreter.FrameDecoded F = new CommandsInterpreter.FrameDecoded();
            F.ID = CommandsInterpreter.CommandsID.GetLogFastStart;
            F.Command = commandFrameType;
            F.CommandDescription = "0x" + commandFrameType.ToString("X2") + ": " + ToString() + "\r\n";
            F.Answer = answerFrameType;
            F.AnswerDesrciption = "0x" + answerFrameType.ToString("X2") + ": " + ToString() + " Answer\r\n";
            CommandsInterpreter.AddNewFrame(F);
        }

        public override string ToString()
        {
            return "Get Log Fast Start Command";
        }

        #region Properties

        UInt16 _pageStart;
        UInt16 _pageStop;
        byte _dataFormat;
        bool completed = false;

        /// <summary>
        /// Sent as bytes 0-1 of the request and replaced by the answer's bytes 0-1 on success.
        /// </summary>
        public UInt16 PageStart
        {
            get
            {
                return _pageStart;
            }
            set
            {
                if (_pageStart != value)
                {
                    _pageStart = value;
                }
            }
        }

        /// <summary>
        /// Sent as bytes 2-3 of the request and replaced by answer bytes 2-3 on success.
        /// </summary>
        public UInt16 PageStop
        {
            get
            {
                return _pageStop;
            }
            set
            {
                if (_pageStop != value)
                {
                    _pageStop = value;
                }
            }
        }

        /// <summary>
        /// Sent as byte 4; the answer never changes it.
        /// </summary>
        public byte DataFormat
        {
            get
            {
                return _dataFormat;
            }
            set
            {
                if (_dataFormat != value)
                {
                    _dataFormat = value;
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

            StdPayload p = new StdPayload();

            // GetBytes on a UInt16 yields two bytes in host byte order. On a little-endian
            // machine, PageStart 0x0102 is appended as 0x02, 0x01.
            byte[] b = BitConverter.GetBytes(_pageStart);
            List<byte> lb = new List<byte>();
            for (int i = 0; i < 2; i++)
            {
                lb.Add(b[i]);
            }
            p.Append(lb);

            b = BitConverter.GetBytes(_pageStop);
            lb = new List<byte>();
            for (int i = 0; i < 2; i++)
            {
                lb.Add(b[i]);
            }
            p.Append(lb);

            p.Append(_dataFormat);

            StdHeader h = new StdHeader();
            h.FrameType = commandFrameType;
            // Read after all appends, so the header length covers the full 5-byte payload.
            h.PayloadLength = p.Size;

            completed = true;

            return new StdCommunicationFrame(h, p);
        }

        protected override CommandResult processAnswer(StdHeader head, StdPayload payload)
        {
            if (head.FrameType != answerFrameType)
                return new CommandResult(CommandResultOutcomes.CommunicationFails, "Wrong Answer Frame Type");

            // Needs at least four bytes; any extra bytes are ignored.
            byte[] b = payload.ToList().ToArray();
            _pageStart = BitConverter.ToUInt16(b, 0);
            _pageStop = BitConverter.ToUInt16(b, 2);

            return new CommandResult(CommandResultOutcomes.CommandSuccess);
        }

        #endregion
    }
}
