/*
 * Decodes a byte payload into three unsigned 32-bit ADC readings, writing them into the single
 * RecievedFVAdcValues instance that every Decode call overwrites.
 */
using System;
using System.Collections.Generic;

namespace UniversalConnect
{
    namespace StdCommands
    {
        public class FieldVerificatorADC
        {
            public class FieldVerificatorADC_Type
            {
                public UInt32 ADC1_Value = 0;
                public UInt32 ADC2_Value = 0;
                public UInt32 ADC3_Value = 0;
            }


            public FieldVerificatorADC_Type RecievedFVAdcValues = new FieldVerificatorADC_Type();


            /// <summary>
            /// Needs at least 12 bytes or BitConverter throws; bytes 0–3, 4–7 and 8–11 become
            /// ADC1–ADC3, and later bytes are ignored.
            /// </summary>
            public void Decode(List<byte> Data)
            {
                int idx = 0;

                byte[] data = Data.ToArray();

                // BitConverter reads in the machine's byte order.
                RecievedFVAdcValues.ADC1_Value = BitConverter.ToUInt32(data, idx);
                idx += 4;
                RecievedFVAdcValues.ADC2_Value = BitConverter.ToUInt32(data, idx);
                idx += 4;
                RecievedFVAdcValues.ADC3_Value = BitConverter.ToUInt32(data, idx);
            }
        }
    }
}
