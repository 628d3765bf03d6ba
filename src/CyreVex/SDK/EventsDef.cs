/*
 * Holds string constants for event names, grouped by blank lines into ads, rewards, app loading,
 * levels, purchases, social login, predictions, button presses, sharing, replays, rating and
 * save-data prompts. Because they are const, each value is copied into calling code when that code
 * is compiled, so a changed value reaches only code rebuilt after the change.
 */
namespace CyreVex.SDK
{
    public static class EventsDef
    {
        /// <summary>
        /// Every value is lower-case snake_case and no two constants share a value, so each value
        /// maps back to one name; keep both rules when adding entries.
        /// </summary>
        public const string IMPRESSION_INTERSTITIAL = "impression_interstitial";
        public const string IMPRESSION_BANNER = "impression_banner";
        /// <summary>
        /// The value carries a _video suffix that the name lacks, so a search for the name's
        /// wording will not find the value.
        /// </summary>
        public const string IMPRESSION_REWARDED = "impression_rewarded_video";
        public const string CLICKED_BANNER = "clicked_banner";
        /// <summary>
        /// CLICKED_INTERSTITAL and LOADED_INTERSTITAL are spelled differently from the values they
        /// hold, so a text search on one spelling misses the other.
        /// </summary>
        public const string CLICKED_INTERSTITAL = "clicked_interstitial";
        public const string LOADED_INTERSTITAL = "loaded_interstitial";
        public const string LOADED_REWARDED_VIDEO = "loaded_rewarded_video";
        public const string LOADED_BANNER = "loaded_banner";
        public const string CLOSED_INTERSTITIAL = "closed_interstitial";
        public const string CLOSED_REWARDED_VIDEO = "closed_rewarded_video";
        public const string CLICKED_REWARDED_VIDEO = "clicked_rewarded_video";
        public const string REFRESHING_BANNER = "refreshing_banner";


        /// <summary>
        /// Both values start with video_, while the names start with REWARD, so the word order in a
        /// name does not match the word order in its value.
        /// </summary>
        public const string REWARD_RECEIVED = "video_reward_received";
        public const string REWARDED_AVAILABILITY = "video_reward_availability";

        public const string OPEN = "open";
        public const string LOADING_START = "loading_start";
        public const string LOADING_END = "loading_end";

        public const string LEVEL_ATTEMPTS = "level_attempts";
        public const string COMPLETED_LEVEL = "completed_level";

        public const string IAP_INITIALIZATION_SUCCESS = "iap_initialization_success";
        public const string IAP_INITIALIZATION_FAILED = "iap_initialization_failed";
        public const string IAP_RESTORE_PURCHASE = "iap_restore_purchase";
        public const string IAP_BUY_PACK = "iap_buy_pack";
        public const string IAP_SUCCESS_PAYMENT = "iap_success_payment";
        public const string IAP_FAILED_PAYMENT = "iap_failed_payment";

        /// <summary>
        /// Only the login and logout values keep the fb_ prefix; the invite value has no prefix at
        /// all.
        /// </summary>
        public const string FACEBOOK_INVITE_FRIENDS = "invite_friends";
        public const string FACEBOOK_LOGIN = "fb_login";
        public const string FACEBOOK_LOGOUT = "fb_logout";

        public const string PREDICTION_CORRECT = "prediction_correct";
        public const string PREDICTION_FAILED = "prediction_failed";

        public const string REACH_RESULT_SCREEN = "reach_result_screen";
        public const string REACH_MENU_SELECT_SCREEN = "reach_menu_select_screen";
        public const string PRESS_PLAY_BUTTON = "press_play_button";
        public const string PRESS_NEXT_BUTTON = "press_next_button";
        public const string PRESS_HOME_BUTTON = "press_home_button";
        public const string PRESS_SKIP_CINEMATIC = "press_skip_cinematic";

        public const string PRESS_HINT_BUTTON = "press_hint_button";

        public const string NATIVE_SHARE = "native_share";
        public const string PRESS_SHARE_BUTTON = "press_share_button";
        /// <summary>
        /// This value is PRESS_SHARE_BUTTON's value plus _at_replay, so a prefix test for
        /// press_share_button matches both.
        /// </summary>
        public const string PRESS_SHARE_BUTTON_AT_REPLAY = "press_share_button_at_replay";

        public const string HEART_REWARDED = "heart_rewarded";
        public const string SKIP_REWARDED = "skip_rewarded";

        public const string REPLAY_RECORD = "replay_record";
        public const string REPLAY_REVIEW = "replay_review";

        public const string RATE_SHOWING = "rate_showing";

        public const string SAVE_DATA_OFFER = "save_data_offer";
        public const string SAVE_DATA_CLICK = "save_data_click";
        public const string SAVE_DATA_LOGIN_DONE = "save_data_login_done";
        public const string PRESS_VIP_BUTTON = "press_vip_button";
        /// <summary>
        /// The names say UPDATEGAME but both values drop the word game.
        /// </summary>
        public const string PRESS_UPDATEGAME_SHOWUP = "press_update_showup";
        public const string PRESS_UPDATEGAME_BUTTON = "press_update_button";
        public const string SHOW_REPLAY_POPUP = "show_replay_popup";
        public const string PRESS_REDRAW_BUTTON = "press_redraw_button";
        public const string PRESS_OTHER_DRAWING = "press_other_drawing";
        public const string PRESS_CONNECT_DISCORD = "press_connect_discord";
    }
}
