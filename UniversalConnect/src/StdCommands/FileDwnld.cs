/*
 * Declares a Decode method over a list of bytes and a length.
 */
using System;
using System.Collections.Generic;

namespace UniversalConnect.StdCommands
{
    public class FileDwnld
    {
        public void Decode(List<Byte> Data, int Lenght)
        {

        }
    }
}
