/*
 * Event handlers that grant rewards and restore level progress. Invited friends earn hearts, the
 * first login earns a one-time heart bonus, and synchronizing reloads the unlocked level behind a
 * screen transition.
 */
using CyreVex;
using CyreVex.SDK;
using UnityEngine;
using Logger = CyreVex.Logger;

public class RewardListener : MonoBehaviour
{
    public SaveGameData saveGameData;
    public ShopData shopData;

    public RoundInfo roundInfo;

    public void OnInviteFriendRewarded(int friends)
    {
        saveGameData.AddHearts(friends * GameSettings.InvitedReward);
        saveGameData.AddFriendsInvite(friends);
    }

    public void OnHeartAddedEvent(int hearts)
    {

    }
    public void OnFriendsInvitedResponse(string friendsIds)
    {

        // Only ids not yet recorded count: with "a,,b" and a already invited, the empty entry is
        // dropped, b is recorded and one friend is rewarded.
        string[] friends = friendsIds.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);

        int newFriends = 0;
        for (int i = 0, count = friends.Length; i < count; i++)
        {
            if (!saveGameData.IsFriendInvited(friends[i]))
            {
                newFriends++;
                saveGameData.AddInvitedFriend(friends[i]);
            }
        }
        if (newFriends > 0)
        {
            OnInviteFriendRewarded(newFriends);
        }
    }

    public void OnLoginSuccess()
    {
        // Only the key's presence is checked, so the stored false still marks the bonus as given.
        if (!OfflineData.ContainsKey(SaveString.FIRST_LOGIN))
        {
            saveGameData.AddHearts(GameSettings.LoginReward);
            OfflineData.SetBool(SaveString.FIRST_LOGIN, false);
        }
    }

    public void OnUnlockedItem(int itemID)
    {
        CyreVex.Utilities.SingletonPersistent<UIManager>.Instance.PushPopUp(MenuType.POPUP_UNLOCKED);
    }
    public void OnSynchronizeLevel()
    {
        roundInfo.SetLevel(saveGameData.LevelsUnlock);

        // Episode numbers start at 1 and are derived from the zero-based level.
        int episode = Mathf.FloorToInt(roundInfo.CurrentLevel / Episode.MAX_LEVEL) + 1;
        CyreVex.Utilities.SingletonPersistent<UIManager>.Instance.StartCheckingEpisode(episode, () =>
        {
            CyreVex.Utilities.SingletonMonoBehavior<Transition>.Instance.TriggerTransitionIn(()=> {
                // LoadLevel is one-based, so the zero-based CurrentLevel is incremented.
                CyreVex.Utilities.SingletonMonoBehavior<LevelSpawner>.Instance.LoadLevel(roundInfo.CurrentLevel + 1);
                // If the loading menu is on top it is popped first, and the transition out runs
                // after it closes.
                if (CyreVex.Utilities.SingletonPersistent<UIManager>.Instance.HasMenuOnScreen() && CyreVex.Utilities.SingletonPersistent<UIManager>.Instance.GetCurrentMenu().GetMenuType() == MenuType.MENU_LOADING)
                {
                    CyreVex.Utilities.SingletonPersistent<UIManager>.Instance.PopMenu(false, ()=> {
                        CyreVex.Utilities.SingletonMonoBehavior<Transition>.Instance.TriggerTransitionOut();
                    });

                }
                else
                {
                    CyreVex.Utilities.SingletonMonoBehavior<Transition>.Instance.TriggerTransitionOut();
                }
            });
        });
    }
}
