namespace UniversalConnect.StdCommands
{
    public enum GsmTechnologies
    {
        /// <summary>
        /// Values are not consecutive, so they have to match the codes the device sends exactly.
        /// </summary>
        RADIO_UNKNOWN = 0, //!< Undefined radio technology 
        RADIO_GDS_GERAN = 12, //!< GSM/EDGE radio technology 
        RADIO_UTRAN = 22, //!< 3G UMTS radio technology 
        RADIO_EUTRAN = 28, //!< LTE-4G radio technology per se 
        RADIO_4G_2G = 30, // !< LTE-4G & GSM/EDGE radio technologies
    }
}
