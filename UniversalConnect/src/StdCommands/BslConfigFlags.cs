/*
 * Flag bits for BSL configuration; zero means none set.
 */
using System;


namespace UniversalConnect.StdCommands;

[Flags]
public enum BslConfigFlags
{
    BSL_CONFIG_NONE = 0x00,
    BSL_CONFIG_UPDATE_DISABLED = 0x01
}
