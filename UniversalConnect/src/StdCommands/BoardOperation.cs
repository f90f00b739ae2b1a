/*
 * Numbers the operations a board can be asked to carry out, from operationNone at 0 to
 * operationExitGSMConfigurationMode at 12. The second group gives those same numbers a second name
 * and adds no new values.
 */
namespace UniversalConnect.StdCommands
{
    public enum BoardOperation
    {
        /// <summary>
        /// Later values are implicit and sequential, so inserting or reordering members changes the
        /// number of every later operation.
        /// </summary>
        operationNone = 0,
        operationZeroFinder,
        operationResetPositiveAccumulator,
        operationResetNegativeAccumulator,
        operationSaveUserParameters,
        operationLoadUserParameters,
        operationLoadFactParameters,
        operationSaveFactParameters,
        operationInitParametersToDefault,
        operationResetPositiveTotalizer,
        operationResetNegativeTotalizer,
        operationEnterGSMConfigurationMode,
        operationExitGSMConfigurationMode,

        // The names the program uses.
        ZEROFIND = operationZeroFinder,
        /// <summary>
        /// Each alias takes its value from an operation member, so reordering the first group moves
        /// the alias with it. Because two names share one value, ToString on such a value may
        /// return either name.
        /// </summary>
        ResetPartialPositive = operationResetPositiveAccumulator,
        ResetPartialNegative = operationResetNegativeAccumulator,
        SaveUserConfig = operationSaveUserParameters,
        LoadUserConfig = operationLoadUserParameters,
        RestoreFactoryConfig = operationLoadFactParameters,
        SaveFactoryConfig = operationSaveFactParameters,
        FactoryReset = operationInitParametersToDefault,
        ResetTotalPositive = operationResetPositiveTotalizer,
        ResetTotalNegative = operationResetNegativeTotalizer,
        GSMConnect = operationEnterGSMConfigurationMode,
        GSMDisconnect = operationExitGSMConfigurationMode,
    }
}
