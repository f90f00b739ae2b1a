namespace PelneTia
{
    /// <summary>
    /// Sets this program's branding into SkinData.Instance.
    /// </summary>
    public class Skin
    {
        static Skin _instance = null;

        public static Skin Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new Skin();

                return _instance;
            }
        }

        /// <summary>
        /// BrandMainSwInfo is the key of this program's line in the update server's list;
        /// BrandMainSwUri is the zip that the software update downloads.
        /// </summary>
        public void InitSkin()
        {
            SkinData skin = SkinData.Instance;
            skin.BrandMainColorAlfa = 0xFF;
            skin.BrandMainColorRed = 0x00;
            skin.BrandMainColorGreen = 0x69;
            skin.BrandMainColorBlue = 0xB4;
            skin.BrandMainColor = "#FF0069B4";
            skin.BrandMainSwInfo = "CYVALIO";
            skin.BrandMainSwUri = "http://updates.example/software_firmware_info/cyvalio_upgrade.zip";
        }
    }
}
