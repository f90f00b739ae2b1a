/*
 * Result outcomes for a command and the handler for command completion.
 */
using UniversalConnect.StdCommands;


namespace UniversalConnect;

public enum CommandResultOutcomes
{
    CommunicationFails = 0,
    CommandFailed = 1,
    CommandSuccess = 2,
}

public delegate void CommandCompletedEventHandler(object sender, CommandCompletedEventArgs e);
