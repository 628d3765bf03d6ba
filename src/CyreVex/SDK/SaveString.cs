/*
 * Holds string constants that calling code shares instead of repeating literals. Most of the
 * values are the upper-case constant name itself. Strings compare exactly, so changing a value's
 * casing changes which entry it names.
 */
namespace CyreVex.SDK
{
    public static class SaveString
    {
        public const string CFGID = "CFGID";
        /// <summary>
        /// TURN_OFF_ADS and CONFIG_URL hold mixed-case values that differ from their names, so text
        /// copied from either name will not equal its value.
        /// </summary>
        public const string TURN_OFF_ADS = "TurnOffAds";
        public const string GJUID = "GJUID";
        public const string CONFIG_URL = "ConfigURL";
        public const string FBUID = "FBUID";
        public const string SAVE_GAME_DATA = "SAVE_GAME_DATA";
        public const string AUDIO_SETTING = "AUDIO_SETTING";
        public const string FIRST_INIT_FIREBASE = "FIRST_INIT_FIREBASE";
        public const string FIRST_LOGIN = "FIRST_LOGIN";
        public const string BUILD_NUMBER = "BUILD_NUMBER";
        public const string LANGUAGE = "LANGUAGE";
        public const string CURRENCY = "CURRENCY";
        public const string PLAYER_NAME = "PLAYER_NAME";
        public const string UNLOCKED_LEVEL = "UNLOCKED_LEVEL";
        public const string FIRST_PLAY = "FIRST_PLAY";
        public const string BASIC_TUTORIAL = "BASIC_TUTORIAL";
        public const string RIDDLE_TUTORIAL = "RIDDLE_TUTORIAL";
        public const string GIFT_SENT_IDS = "GIFT_SENT_IDS";
        public const string GIFT_TODAY = "GIFT_TODAY";
        public const string VIP_AUTO_OFFER_TODAY = "VIP_AUTO_OFFER_TODAY";

        public const string COLOR_PICKER = "COLOR_PICKER";
        public const string RETENTION_DAY = "RETENTION_DAY";
        
        public const string VIP_MEMBER = "VIP_MEMBER";
    }
}
