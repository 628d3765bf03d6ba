#region Enums
/// <summary>
/// No member is 0, so default(IronSourceBannerPosition) names no position.
/// </summary>
public enum IronSourceBannerPosition
{
    TOP = 1,
    BOTTOM = 2
}
public enum RewardType
{
    COLOR,
    HEARTS,
}
public enum UIFeedbackType
{
    Selection,
    ImpactLight,
    ImpactMedium,
    ImpactHeavy,
    Success,
    Warning,
    Error
}
/// <summary>
/// Declaration order is not size order: MEDIUM_SMALL is 5, after VERY_SMALL at 4.
/// </summary>
public enum FONT_SIZE { VERY_LARGE, LARGE, MEDIUM, SMALL, VERY_SMALL, MEDIUM_SMALL }
public enum LanguageSupport
{
    EN,
    VN
}
public enum LEADERBOARDTYPE
{
    DAILY,                //	Fetch scores from today.
    WEEKLY,               //	Fetch scores from this last week.
    MONTHLY,              //	Fetch scores from the past 30 days.
    TOTAL,
    coin
}
public enum TargetGroup
{
    INVITE_FRIEND,
    FINISH_LEVEL,
    WATCH_STORY,
    SEND_GIFT,
    HAVE_FRIENDS,
    ENTER_DAILY,
    VIP_MEMBER,
    NONE = 1000,
}
#endregion
