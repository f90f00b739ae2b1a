/*
 * Unpacks an answer payload holding four ADC channel readings into a value object that callers
 * reuse. Decode moves a byte offset through the list. For each channel it reads a 2-byte unsigned
 * raw count and then two 4-byte floats, and it writes them into RecievedFVads1115Values, where
 * callers read them afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniversalConnect.CommunicationFrames;
using static UniversalConnect.StdCommands.FieldVerificatorADS1115;

namespace UniversalConnect.StdCommands
{
    public class FieldVerificatorADS1115
    {
        /// <summary>
        /// Created once and overwritten field by field on each Decode, so a caller holding this
        /// reference sees the newest values.
        /// </summary>
        public FieldVerificatorADS1115_Type RecievedFVads1115Values = new FieldVerificatorADS1115_Type();

        /// <summary>
        /// Expects at least 40 bytes in host byte order (BitConverter), with channel n starting at
        /// 10*n; for example CH2 raw is at 20, voltage at 22 and current at 26. With fewer bytes,
        /// BitConverter throws partway and the earlier channels stay updated.
        /// </summary>
        public void Decode(List<byte> Data)
        {
            int index = 0;
            byte[] b = Data.ToArray();

            RecievedFVads1115Values.CH0_RawValue = BitConverter.ToUInt16(b, index);
            index += 2;
            RecievedFVads1115Values.CH0_VoltageValue = BitConverter.ToSingle(b, index);
            index += 4;
            RecievedFVads1115Values.CH0_CurrentValue = BitConverter.ToSingle(b, index);
            index += 4;

            RecievedFVads1115Values.CH1_RawValue = BitConverter.ToUInt16(b, index);
            index += 2;
            RecievedFVads1115Values.CH1_VoltageValue = BitConverter.ToSingle(b, index);
            index += 4;
            RecievedFVads1115Values.CH1_CurrentValue = BitConverter.ToSingle(b, index);
            index += 4;

            RecievedFVads1115Values.CH2_RawValue = BitConverter.ToUInt16(b, index);
            index += 2;
            RecievedFVads1115Values.CH2_VoltageValue = BitConverter.ToSingle(b, index);
            index += 4;
            RecievedFVads1115Values.CH2_CurrentValue = BitConverter.ToSingle(b, index);
            index += 4;

            RecievedFVads1115Values.CH3_RawValue = BitConverter.ToUInt16(b, index);
            index += 2;
            RecievedFVads1115Values.CH3_VoltageValue = BitConverter.ToSingle(b, index);
            index += 4;
            RecievedFVads1115Values.CH3_CurrentValue = BitConverter.ToSingle(b, index);
        }

        public class FieldVerificatorADS1115_Type
        {
            public UInt16 CH0_RawValue;
            public float CH0_VoltageValue;
            public float CH0_CurrentValue;

            public UInt16 CH1_RawValue;
            public float CH1_VoltageValue;
            public float CH1_CurrentValue;

            public UInt16 CH2_RawValue;
            public float CH2_VoltageValue;
            public float CH2_CurrentValue;

            public UInt16 CH3_RawValue;
            public float CH3_VoltageValue;
            public float CH3_CurrentValue;
        }
        
    }
}
