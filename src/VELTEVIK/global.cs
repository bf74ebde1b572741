namespace VELTEVIK
{
    /// <summary>
    /// State shared by the tray form, the settings window, the card library wrapper and the
    /// WebSocket session. The settings defaults are those that Utility.Createconfig writes.
    /// </summary>
    static class @global
    {
        public static bool debugFlag = false;

        // SolsaDex.conf
        public static int glport = SoldeTo.Utility.defaultPort;
        public static int glAutoRunApp = 1;
        public static int AutoUpdateLicense_Flag = 1;

        // Card library
        public static bool ZDDll_Exists = false;
        public static byte[] NIDData;
        public static string Global_Readername = null;
        // Lowercase parts of the supported reader names.
        public static string[] WhiteList = { "acs" };

        // WebSocket session
        public static webSocketBehavior.IDCardService gl_serviceIDCard;
        public static bool WebpageOnline = false;
        public static string html_Mode = "N";
        public static bool Z_Mode = false;
        public static bool sendSuccess = false;

        // Auto read
        public static SpringCard.PCSC.SCardReaderList gl_reader_list;
        public static bool Autoread = false;
        public static bool autoReading_flag = false;
        public static bool IDNumberOption = false;
        public static bool TextOption = false;
        public static bool PhotoOption = false;
        public static bool AtextOption = false;
        public static bool StextOption = false;

        public static System.Windows.Forms.Form formSetting;
    }
}
