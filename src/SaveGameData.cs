/*
 * Holds the player's progress in a SyncGameData record and persists it as JSON through
 * OfflineData, together with ShopData's picker list. Progress setters and counters pass the old
 * and new values to CheckUnlockedItem, which asks ShopData for a color whose target falls in
 * between and raises UnlockedItemEvent. Hearts refill over time: CountDownTime stores the next
 * refill deadline as a DateTime string, and RefreshHeart credits hearts for deadlines that have
 * passed. LoadLocal or SyncWithData must run before any member reads gameData.
 */
using System;
using UnityEngine;
using CyreVex;
using CyreVex.SDK;
using CyreVex.Utilities;
using UnityEngine.Events;

[Serializable]
[CreateAssetMenu(fileName = "SaveGameData", menuName = "Cyrevex/Create SaveGameData")]
public class SaveGameData : ScriptableObject
{
    /// <summary>
    /// The whole progress record, replaced as a unit by LoadLocal and SyncWithData.
    /// </summary>
    private SyncGameData gameData;
    public ShopData shopData;
    
    [Space]
    public BasicEvent HeartChangedEvent;
    public BasicEvent SynchronizeLevelEvent;
    public IntEvent HeartAddedAnimEvent;
    public IntEvent UnlockedItemEvent;

    public int Hearts
    {
        get { return gameData.Hearts; }
    }

    public int RetentionDay
    {
        get { return gameData.RetentionDay; }
    }

    public string CountDownTime
    {
        get { return gameData.CountDownTime; }
    }

    public int ColorIndex
    {
        get { return gameData.ColorIndex; }
    }

    public SyncGameData LocalData
    {
        get { return gameData; }
    }

    public int LevelsUnlock
    {
        get { return gameData.LevelsUnlocked; }
        // Only increases take effect; a lower or equal value is ignored and nothing is saved.
        set
        {
            if (value > gameData.LevelsUnlocked)
            {
                // This runs before the new value is stored, so the range is (old, new]; going from
                // 3 to 5 unlocks colors whose targetAmount is 4 or 5.
                CheckUnlockedItem(TargetGroup.FINISH_LEVEL, gameData.LevelsUnlocked, value);
                gameData.LevelsUnlocked = value;

                // Fires only when the new value equals FinishTutorialLevel exactly, so a jump past
                // it gives no reward.
                if (value == GameSettings.FinishTutorialLevel)
                {
                    shopData.TriggerTutorialRewarded();
                }

                SaveLocal();
            }
        }
    }

    public string FriendsInvited
    {
        get { return gameData.FriendsInvited; }
    }

    /// <summary>
    /// IDs are joined with "-"; only a whole stored ID counts as present.
    /// </summary>
    public bool IsFriendInvited(string ID)
    {
        return ("-" + gameData.FriendsInvited + "-").Contains("-" + ID + "-");
    }

    public void AddInvitedFriend(string ID)
    {
        // Example: "" becomes "a", then adding "b" gives "a-b", and adding "a" again changes
        // nothing. The list changes in memory only, and SaveLocal persists it.
        if (string.IsNullOrEmpty(gameData.FriendsInvited))
        {
            gameData.FriendsInvited = ID;
            return;
        }
        if(!IsFriendInvited(ID))
            gameData.FriendsInvited += "-"+ ID;
    }
    #region Save/Load
    public void LoadLocal()
    {
        if(!OfflineData.ContainsKey(SaveString.SAVE_GAME_DATA))
        {
            // With nothing saved yet, play starts from the SyncGameData defaults, which include a
            // full heart count.
            gameData = new SyncGameData();
        }
        else
        {
            gameData = JsonUtility.FromJson<SyncGameData>(OfflineData.GetString(SaveString.SAVE_GAME_DATA, ""));
        }
        // Credits hearts for refill deadlines that have passed since the data was saved.
        RefreshHeart();
        shopData.LoadLocal();
    }

    public void SaveLocal()
    {
        OfflineData.SetString(SaveString.SAVE_GAME_DATA, GetJSON());
        shopData.SaveLocal();
    }

    #endregion

    public void AddHearts(int additional = 1)
    {
        // Negative amounts subtract; only positive amounts raise HeartAddedAnimEvent.
        gameData.Hearts += additional;

        // The cap is MaxHearts, plus MaxVIPHearts for VIP members; at or above it no refill is
        // pending.
        if (gameData.Hearts >= GameSettings.MaxHearts +
            (SingletonMonoBehavior<SubscriptionMgr>.Instance.IsVipMember?GameSettings.MaxVIPHearts:0))
        {
            gameData.CountDownTime = string.Empty;
        }
        else
        {
            if (string.IsNullOrEmpty(gameData.CountDownTime))
            {
                // Below the cap with no pending deadline, a new deadline starts BonusHeartTime
                // seconds from now.
                gameData.CountDownTime = System.DateTime.Now.AddSeconds(GameSettings.BonusHeartTime).ToString();
            }
            else
            {
                System.DateTime deadline = System.DateTime.Parse(gameData.CountDownTime);
                double seconds = (deadline - System.DateTime.Now).TotalSeconds;
                if (seconds <= 0)
                {
                    gameData.CountDownTime = deadline.AddSeconds(GameSettings.BonusHeartTime + seconds).ToString();
                }
            }
        }

        
        HeartChangedEvent.Raise();
        if (additional > 0)
        {
            HeartAddedAnimEvent.Raise(additional);
        }
    }

    /// <summary>
    /// Check new item unlocked and update the color (if have) at the same time.
    /// </summary>
    private void CheckUnlockedItem(TargetGroup group, int oldValue, int newValue)
    {
        // ShopData returns the unlocked color's position in colorItems, or -1 if no target was
        // reached.
        int index = shopData.GetUnlockedNewItem(group, oldValue, newValue);
        if (index > 0)
        {
            UnlockedItemEvent.Raise(index);
            // The newly unlocked color also becomes the player's current color.
            gameData.ColorIndex = shopData.colorItems[index].ID;
        }
    }

    public void NextDay()
    {
        // Arguments are evaluated left to right, so with RetentionDay 3 the call receives (3, 4)
        // and the day is then 4.
        CheckUnlockedItem(TargetGroup.ENTER_DAILY, gameData.RetentionDay, ++gameData.RetentionDay);
        // Save game
        SaveLocal();
    }

    public void AddFriendsInvite(int additionalFriends)
    {
        // The check uses the count from before the update, so it must stay ahead of the addition
        // below.
        CheckUnlockedItem(TargetGroup.INVITE_FRIEND, gameData.FriendsInvitedCount,
            gameData.FriendsInvitedCount + additionalFriends);
        gameData.FriendsInvitedCount += additionalFriends;
        SaveLocal();
    }

    public void AddGiftsSent(int giftsSent)
    {
        CheckUnlockedItem(TargetGroup.SEND_GIFT, gameData.GiftsSent, gameData.GiftsSent + giftsSent);
        gameData.GiftsSent += giftsSent;
        SaveLocal();
    }

    public void FinishWatchStory()
    {
        CheckUnlockedItem(TargetGroup.WATCH_STORY, gameData.WatchStoryCount, ++gameData.WatchStoryCount);
        SaveLocal();
    }

    public void RefreshHeart()
    {
        // An empty CountDownTime means no refill is pending, and nothing is credited.
        if (!string.IsNullOrEmpty(gameData.CountDownTime))
        {
            if (gameData.Hearts >= GameSettings.MaxHearts + (SingletonMonoBehavior<SubscriptionMgr>.Instance.IsVipMember ? GameSettings.MaxVIPHearts : 0))
            {
                gameData.CountDownTime = string.Empty;
                return;
            }

            System.DateTime deadline = System.DateTime.Parse(gameData.CountDownTime);
            double seconds = (deadline - System.DateTime.Now).TotalSeconds;
            if (seconds <= 0)
            {
                //! have overtime
                seconds *= -1;
                // Worked example with BonusHeartTime 600: a deadline 1500 s in the past gives 1 +
                // 1500/600 = 1 + 2 = 3 hearts, and the next deadline moves 1800 s past the old
                // one, which is 300 s from now.
                int bonusHearts = 1 + Mathf.Max(Mathf.FloorToInt((int)seconds / GameSettings.BonusHeartTime), 0);
                // The credited total is clipped at the cap, and reaching the cap clears the
                // countdown.
                gameData.Hearts = Mathf.Min(gameData.Hearts + bonusHearts, GameSettings.MaxHearts + (SingletonMonoBehavior<SubscriptionMgr>.Instance.IsVipMember ? GameSettings.MaxVIPHearts : 0));
                if (gameData.Hearts < GameSettings.MaxHearts + (SingletonMonoBehavior<SubscriptionMgr>.Instance.IsVipMember ? GameSettings.MaxVIPHearts : 0))
                {
                    gameData.CountDownTime = deadline.AddSeconds(bonusHearts * GameSettings.BonusHeartTime).ToString();
                }
                else
                {
                    gameData.CountDownTime = string.Empty;
                }
                HeartChangedEvent.Raise();
            }
        }
    }

    public void SetColor(int index)
    {
        gameData.ColorIndex = index;
    }

    /// <summary>
    /// Maps each target group to the counter its unlock targets are measured against; friend count
    /// and VIP status come from other singletons, and unknown groups give 0.
    /// </summary>
    public int GetTargetProgress(TargetGroup group)
    {
        switch (group)
        {
            case TargetGroup.FINISH_LEVEL:
                return gameData.LevelsUnlocked;
            case TargetGroup.INVITE_FRIEND:
                return gameData.FriendsInvitedCount;
            case TargetGroup.SEND_GIFT:
                return gameData.GiftsSent;
            case TargetGroup.WATCH_STORY:
                return gameData.WatchStoryCount;
            case TargetGroup.HAVE_FRIENDS:
                return SingletonPersistent<FBManager>.Instance.FriendsCount;
            case TargetGroup.ENTER_DAILY:
                return gameData.RetentionDay;
            case TargetGroup.VIP_MEMBER:
                return SingletonMonoBehavior<SubscriptionMgr>.Instance.IsVipMember ? 1 : 0;
            default:
                return 0;
        }
    }

    public bool IsConflictWith(SyncGameData newData)
    {
        // A default remote record never conflicts; otherwise only a difference in hearts or
        // unlocked levels counts.
        return (!newData.IsDefault()) &&
               (Hearts != newData.Hearts || gameData.LevelsUnlocked != newData.LevelsUnlocked);
    }

    public void SyncWithData(SyncGameData newData)
    {
        // The incoming object is stored by reference, then listeners refresh and the result is
        // saved.
        this.gameData = newData;
        HeartChangedEvent.Raise();
        SynchronizeLevelEvent.Raise();
        SaveLocal();
    }
    

    #region GameData
    
    public string GetJSON()
    {
        return JsonUtility.ToJson(gameData);
    }
    #endregion
}

/// <summary>
/// Serializable progress record; JsonUtility writes its public fields, and that JSON is what gets
/// stored under SAVE_GAME_DATA.
/// </summary>
[Serializable]
public class SyncGameData
{
    public int Hearts;
    public int LevelsUnlocked;
    public string CountDownTime = string.Empty;
    public string FriendsInvited = string.Empty;
    public int FriendsInvitedCount;
    public int ColorIndex;
    public int GiftsSent;
    public int WatchStoryCount;
    public int RetentionDay;
    
    public SyncGameData()
    {
        // Set default value
        Hearts = GameSettings.MaxHearts;
        LevelsUnlocked = 0;
        CountDownTime = string.Empty;
        ColorIndex = 0;
        FriendsInvitedCount = 0;
        GiftsSent = 0;
        WatchStoryCount = 0;
        RetentionDay = 0;
        FriendsInvited = string.Empty;
    }

    public bool IsDefault()
    {
        // True when the compared fields still hold the constructor defaults, as they do in a
        // freshly created record.
        return (Hearts == GameSettings.MaxHearts && LevelsUnlocked == 0 && ColorIndex == 0 &&
                FriendsInvitedCount == 0 && GiftsSent == 0 && WatchStoryCount == 0 &&
                string.IsNullOrEmpty(CountDownTime) && string.IsNullOrEmpty(FriendsInvited));
    }
}
