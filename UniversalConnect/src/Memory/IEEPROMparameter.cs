/*
 * An EEPROM parameter with an identifier and an address.
 */
using System;
using UniversalConnect.StdCommands;

namespace UniversalConnect.Memory;
public interface IEEPROMparameter : ITargetWritable, ITargetVariable
{
    UInt32 ID { get; }
    UInt32 Address { get; }
}
