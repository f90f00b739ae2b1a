/*
 * Decodes a 4-byte payload into a first and a last page number and stores them in PagesValues.
 * Each is an unsigned 16-bit value in host byte order, at offsets 0 and 2.
 */
using System;
using System.Collections.Generic;
using UniversalConnect.CommunicationFrames;

namespace UniversalConnect.StdCommands
{
    public class LogPagesInfo
    {
        public LogPagesInfo_Type PagesValues = new LogPagesInfo_Type();

        public void Decode(List<byte> Data)
        {
            int index = 0;
            byte[] b = Data.ToArray();

            PagesValues.FirstPage = BitConverter.ToUInt16(b, index);
            index += 2;
            PagesValues.LastPage = BitConverter.ToUInt16(b, index);

        }

        public class LogPagesInfo_Type
        {
            public UInt16 FirstPage;
            public UInt16 LastPage;
        }

    }
}
