/*
 * Schedules local notifications when the app is paused and cancels them when it resumes, but only
 * after Boot has finished loading. The daily reward reminder uses a saved date string, and the
 * full-hearts reminder is computed from the heart count and the saved countdown time.
 */
using System;
using CyreVex;
using CyreVex.SDK;
using CyreVex.Utilities;

public class LocalPNMgr : SingletonMonoBehavior<LocalPNMgr>
{
	public SaveGameData gameData;

	public LocalNotificationGJ DailyRewardPN;
	public LocalNotificationGJ FullHeartsPN;

	const int FULL_EXTRA_MINUTES = 30;
    void OnApplicationPause(bool pauseStatus)
    {
		if (!SingletonPersistent<Boot>.Instance.IsBootLoaded)
        {
            return;
        }
		if (pauseStatus)
		{
			ScheduleNotifications();
		}
		else
		{
			ClearNotifications();
		}
    }

    void ScheduleNotifications()
	{
        ScheduleFullHearts();

		ScheduleDaily();
        
	}

    void ScheduleDaily()
    {
        string nextDay = OfflineData.GetString(SaveString.RETENTION_DAY, "");

        // Only scheduled while RetentionDay is below 8 and a next date has been saved.
        if (gameData.RetentionDay < 8 && !string.IsNullOrEmpty(nextDay))
        {
            Logger.Important("Schedule for DailyReward at: " + nextDay, "[LocalNotification]");
            DailyRewardPN.ScheduleNotification(DateTime.Parse(nextDay));
        }
    }

    void ScheduleFullHearts()
    {
        int lackHearts = GameSettings.MaxHearts + (SingletonMonoBehavior<SubscriptionMgr>.Instance.IsVipMember ? GameSettings.MaxVIPHearts : 0) - gameData.Hearts;
        if (lackHearts > 0 && !string.IsNullOrEmpty(gameData.CountDownTime))
        {
            // plusTime adds one BonusHeartTime per missing heart beyond the first: 3 missing with
            // a BonusHeartTime of 600 gives 1200 seconds after CountDownTime, and the notification
            // fires 30 minutes after that.
            int plusTime = (lackHearts - 1) * GameSettings.BonusHeartTime;

            DateTime timeFull = DateTime.Parse(gameData.CountDownTime).AddSeconds(plusTime);
            DateTime timeFullExtra = timeFull.AddMinutes(FULL_EXTRA_MINUTES);

            Logger.Important("Schedule for Full Hearts at: " + timeFullExtra.ToString(), "[LocalNotification]");

            FullHeartsPN.ScheduleNotification(timeFullExtra);
        }
    }

    void ClearNotifications()
    {
        DailyRewardPN.CancelNotification();
        FullHeartsPN.CancelNotification();
    }
}
