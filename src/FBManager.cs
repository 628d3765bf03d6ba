/*
 * Wraps the Facebook Unity SDK as a persistent singleton. It initializes and activates the SDK,
 * logs users in and out, loads the current user's profile and friend list from the Graph API, and
 * sends app invites. Results reach the rest of the game through the public event fields and
 * through callbacks. Profiles and their downloaded avatar textures stay in memory, so later calls
 * can answer without a network request. An interactive login leads to RequestCurrentUser and then
 * SynchronizeDataEvent, while logout first forces a cloud save through SyncDataManager.
 * UserProfile holds one person's id, name, picture URL and avatar, and queues avatar callbacks
 * until the texture arrives.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using Facebook.MiniJSON;
using CyreVex;
using CyreVex.SDK;
using CyreVex.Utilities;
using Logger = CyreVex.Logger;

public class FBManager : SingletonPersistent<FBManager> {

    public BasicEvent LoginSuccessEvent;
    public BasicEvent LogoutSuccessEvent;
    public BasicEvent SynchronizeDataEvent;
    public StringEvent FriendsInvitedResponseEvent;

    private UserProfile currentUser;
    /// <summary>
    /// Friends keyed by Facebook id. RequestFriendList rebuilds it and logout empties it, so
    /// FriendsCount is 0 until a friends request has completed.
    /// </summary>
    private Dictionary<string, UserProfile> friendsList = new Dictionary<string, UserProfile>();
    /// <summary>
    /// Avatar textures keyed by user id, shared by the current user and friends. Logout does not
    /// clear it, so an avatar fetched once is reused while this object lives.
    /// </summary>
    private Dictionary<string, Texture2D> cachedTexture = new Dictionary<string, Texture2D>();
    private List<string> permissions = new List<string>() { "public_profile", "user_friends" };
    /// <summary>
    /// True while a friends request is in flight, so concurrent RequestFriendList calls do not
    /// start a second Graph request.
    /// </summary>
    private bool isRequestingFriendsList;
    /// <summary>
    /// Passed as the app-request filter so the invite dialog offers only friends who do not use the
    /// app yet.
    /// </summary>
    private List<object> inviteFriendsFilter = new List<object>() { "app_non_users" };

    public int FriendsCount {
        get {
            return friendsList.Count;
        }
    }

    public override void Awake() {
        base.Awake();
    }

    /// <summary>
    /// Initializes the SDK on first use and logs an app activation every time. On the first run the
    /// callback fires inside the Init completion, followed by CheckStatus, which restores a session
    /// left from an earlier launch. Once initialized, the callback runs synchronously and no status
    /// check is made.
    /// </summary>
    public void FBAppActive(Action callback = null) {
        if (FB.IsInitialized) {
            FB.ActivateApp();
            if (callback != null) {
                callback();
            }
        }
        else {
            FB.Init(delegate () {
                FB.ActivateApp();
                if (callback != null) {
                    callback();
                }
                CheckStatus();
            });
        }
    }

    /// <summary>
    /// Treats a still-valid saved token as a login: it raises LoginSuccessEvent and loads the
    /// profile, but unlike an interactive login it never raises SynchronizeDataEvent.
    /// </summary>
    private void CheckStatus() {
        if (FB.IsInitialized && HasAccessToken()) {
            LoginSuccessEvent.Raise();
            RequestCurrentUser();
        }
    }

    public bool HasAccessToken() {
        // The token counts only when the SDK is initialized and logged in, a token exists, and its
        // expiry is not earlier than the local clock. GetUserID and SyncDataManager both depend on
        // this check.
        return FB.IsInitialized && FB.IsLoggedIn && AccessToken.CurrentAccessToken != null && !IsExpired(AccessToken.CurrentAccessToken.ExpirationTime);
    }

    private bool IsExpired(DateTime time) {
        return time < DateTime.Now;
    }

    /// <summary>
    /// Does nothing when already logged in. A cancelled or failed dialog leaves IsLoggedIn false
    /// and is only logged. Success raises LoginSuccessEvent at once and SynchronizeDataEvent later,
    /// once the profile callback runs.
    /// </summary>
    public void onFacebookLoginRequest() {
        if (!FB.IsLoggedIn) {
            FB.LogInWithReadPermissions(permissions, delegate (ILoginResult result) {
                if (FB.IsLoggedIn) {
                    //Sending event
                    TrackingManager.Instance.SendEvent(EventsDef.FACEBOOK_LOGIN);

                    LoginSuccessEvent.Raise();
                    // SynchronizeDataEvent waits for the profile so the user id is available. If
                    // the profile response fails to parse, neither the callback nor the event
                    // comes.
                    RequestCurrentUser(delegate (UserProfile user) {
                        Logger.Info("Raise Synchronize Data Event");
                        SynchronizeDataEvent.Raise();
                    });
                }
                else {
                    CyreVex.Logger.Info("User Cancel");
                }
            });
        }
    }

    /// <summary>
    /// Returns null for an id not in the loaded friend list, which includes every id before
    /// RequestFriendList has finished.
    /// </summary>
    public UserProfile GetFriend(string fbid) {
        if (friendsList.ContainsKey(fbid)) {
            return friendsList[fbid];
        }

        return null;
    }

    /// <summary>
    /// Only acts while logged in. Besides dropping the cached profile and friends, it blanks the
    /// stored Facebook id, so SyncDataManager.OnFacebookLogin stores the next account's id and
    /// starts its GJUID request again.
    /// </summary>
    public void onFacebookLogoutRequest() {
        if (FB.IsLoggedIn) {
            //Sending event
            TrackingManager.Instance.SendEvent(EventsDef.FACEBOOK_LOGOUT);

            //sync data
            SyncDataManager.Instance.ForceSynchronizeData(true);

            // Must come after ForceSynchronizeData. That call needs HasAccessToken, and
            // StartCoroutine runs the upload up to its first yield at once, so its request is
            // built with this user's id before the session ends.
            FB.LogOut();
            // The next login may be another account.
            currentUser = null;
            friendsList.Clear();
            LogoutSuccessEvent.Raise();

            //delete FBUID
            OfflineData.SetString(SaveString.FBUID, "");
        }
    }

    /// <summary>
    /// Resuming from the background re-runs FBAppActive, which logs another activation; pausing
    /// does nothing.
    /// </summary>
    void OnApplicationPause(bool pauseStatus) {
        if (!pauseStatus) {
            FBAppActive();
        }
    }

    /// <summary>
    /// Recreates the dictionary if the field was nulled, so callers can index the result without a
    /// null check.
    /// </summary>
    private Dictionary<string, Texture2D> GetCachedTexture() {
        if (cachedTexture == null) {
            cachedTexture = new Dictionary<string, Texture2D>();
        }
        return cachedTexture;
    }

    /// <summary>
    /// Fetches the profile only when none is cached or forceRefresh is set. Otherwise the callback
    /// receives the cached profile synchronously.
    /// </summary>
    public void RequestCurrentUser(Action<UserProfile> callback = null, bool forceRefresh = false) {

        if (currentUser == null || forceRefresh) {
            Logger.Info("Request User Info");
            // The picture field nests as picture.data.url, which the parsing below walks. A
            // missing key or non-object value throws into the catch, leaving currentUser unchanged
            // and the callback uncalled.
            FB.API("me?fields=id,name,picture{url}", HttpMethod.GET, delegate (IGraphResult result) {
                Logger.Info("Request User Info Response");
                try {
                    Dictionary<string, object> responseInfo = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
                    Dictionary<string, object> photoData = responseInfo["picture"] as Dictionary<string, object>;
                    photoData = photoData["data"] as Dictionary<string, object>;
                    currentUser = new UserProfile(responseInfo["id"].ToString(), responseInfo["name"].ToString(), photoData["url"].ToString());
                    // The callback runs before the avatar exists. Callers that want the image use
                    // UserProfile.RequestAvatar, which waits for SetAvatar.
                    if (callback != null) {
                        callback(currentUser);
                    }

                    if (GetCachedTexture().ContainsKey(currentUser.Id)) {
                        currentUser.SetAvatar(GetCachedTexture()[currentUser.Id]);
                    }
                    else {
                        // On a cache miss, a download coroutine starts; its texture is stored in
                        // the cache and applied to this profile.
                        StartCoroutine(Utils.GetTextureFromURL(currentUser.PhotoURL, delegate (Texture2D avatar) {
                            OnRequestAvatarCallback(currentUser, avatar);
                        }));
                    }
                }
                catch (Exception ex) {
                    Logger.Error(ex.Message, "[FB-RequestCurrentUser]");
                }
            });
        }
        else {
            if (callback != null) {
                callback(currentUser);
            }
        }
    }

    #region
    /// <summary>
    /// Removes any earlier texture for the id first, because Dictionary.Add throws on a duplicate
    /// key. Then it hands the texture to the profile, which runs its waiting callbacks.
    /// </summary>
    void OnRequestAvatarCallback(UserProfile user, Texture2D avatar) {
        if (GetCachedTexture().ContainsKey(user.Id)) {
            GetCachedTexture().Remove(user.Id);
        }

        GetCachedTexture().Add(user.Id, avatar);
        user.SetAvatar(avatar);
    }

    /// <summary>
    /// Returns empty without a valid token. Before the profile has loaded, the id comes from the
    /// access token, so sync requests made right after login still carry a user id.
    /// </summary>
    public string GetUserID() {
        if (!HasAccessToken()) {
            return string.Empty;
        }
        if (currentUser == null) {
            return AccessToken.CurrentAccessToken.UserId;
        }

        return currentUser.Id;
    }

    public string GetUserName() {
        if (currentUser == null) {
            return string.Empty;
        }

        return currentUser.Name;
    }

    /// <summary>
    /// Throws when not logged in. A new Graph request starts only if the list is empty or
    /// forceRefresh is set, and none is in flight. Otherwise the callback gets the current
    /// dictionary at once, which may still be empty while another request is pending. The
    /// dictionary passed is the live field, not a copy.
    /// </summary>
    public void RequestFriendList(Action<Dictionary<string, UserProfile>> callback = null, bool forceRefresh = false) {
        if (FB.IsLoggedIn) {
            if ((friendsList.Count == 0 || forceRefresh) && isRequestingFriendsList == false) {
                isRequestingFriendsList = true;
                FB.API("/me/friends?fields=picture{url},name", HttpMethod.GET, delegate (IGraphResult result) {
                    try {
                        Dictionary<string, object> responseInfo = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
                        List<object> data = responseInfo["data"] as List<object>;

                        // Cleared only after the response arrives, so the previous list stays
                        // readable during the request.
                        friendsList.Clear();

                        for (int i = 0, li = data.Count; i < li; i++) {
                            Dictionary<string, object> friendInfo = data[i] as Dictionary<string, object>;
                            Dictionary<string, object> photoData = friendInfo["picture"] as Dictionary<string, object>;
                            photoData = photoData["data"] as Dictionary<string, object>;

                            UserProfile friend = new UserProfile(friendInfo["id"].ToString(), friendInfo["name"].ToString(), photoData["url"].ToString());
                            // A repeated id makes Add throw. The catch logs it, and the list keeps
                            // the friends parsed before that entry.
                            friendsList.Add(friend.Id, friend);

                            if (GetCachedTexture().ContainsKey(friend.Id)) {
                                friend.SetAvatar(GetCachedTexture()[friend.Id]);
                            }
                            else {
                                // friend is declared inside the loop, so each download callback
                                // captures its own profile.
                                StartCoroutine(Utils.GetTextureFromURL(friend.PhotoURL, delegate (Texture2D avatar) {
                                    OnRequestAvatarCallback(friend, avatar);
                                }));
                            }
                        }
                    }
                    catch (Exception ex) {
                        Logger.Warning(ex.Message, "[FriendsList Request]");
                    }


                    // Runs after success or failure alike. The in-flight flag is cleared only
                    // after the callback returns.
                    if (callback != null) {
                        callback(friendsList);
                    }
                    isRequestingFriendsList = false;
                });
            }
            else {
                if (callback != null) {
                    callback(friendsList);
                }
            }
        }
        else {
            throw new Exception("You should login first before calling this function, bro!");
        }
    }

    /// <summary>
    /// Without a login it opens the login dialog instead; the invite is not sent after that login
    /// completes.
    /// </summary>
    public void OnInviteFriends() {
        if (FB.IsLoggedIn) {
            FB.AppRequest(
                "Come and Join me on the best Draw Story!",
                null,
                inviteFriendsFilter,
                null,
                null,
                null,
                null,
                delegate (IAppRequestResult result) {
                    Logger.Info(string.Format("Raw Invite result: {0}", result.RawResult), "[CyreVex]");
                    Dictionary<string, object> response = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
                    try {
                        // A reply with a "to" list names the chosen recipients. For example,
                        // ["11","22"] becomes "11,22" for FriendsInvitedResponseEvent, and the
                        // count 2 is tracked.
                        if (response.ContainsKey("to")) {
                            List<object> to = response["to"] as List<object>;
                            if (to != null) {
                                string receivers = string.Empty;
                                for (int i = 0; i < to.Count; i++) {
                                    receivers += i == 0 ? to[i].ToString() : "," + to[i].ToString();
                                }

                                if (!string.IsNullOrEmpty(receivers)) {
                                    FriendsInvitedResponseEvent.Raise(receivers);
                                }

                                //Sending Event
                                TrackingManager.Instance.SendEvent(EventsDef.FACEBOOK_INVITE_FRIENDS, to.Count.ToString());
                            }
                        }
                    }
                    catch (Exception ex) {
                        Logger.Warning(ex.Message, "[InviteFriend]");
                    }
                });
        }
        else {
            // Login first
            onFacebookLoginRequest();
        }
    }
    #endregion
}

/// <summary>
/// Holds one Facebook user's id, name and picture URL, plus the avatar once loaded. Callbacks that
/// ask for the avatar before it exists are queued and run when SetAvatar delivers the texture.
/// </summary>
public class UserProfile {
    public string Id { get; private set; }
    public string Name { get; private set; }
    public string PhotoURL { get; private set; }

    private Texture2D _avatar;
    public List<Action<Texture2D>> requestTextureCallbacked;

    public UserProfile(string id, string name, string photoURL) {
        Id = id;
        Name = name;
        PhotoURL = photoURL;

        requestTextureCallbacked = new List<Action<Texture2D>>();
    }

    /// <summary>
    /// Runs each queued callback and then drops it, so a later SetAvatar does not call it again.
    /// </summary>
    private void TriggerTextureCallback(Texture2D texture) {
        for (int i = 0, li = requestTextureCallbacked.Count; i < li; i++) {
            requestTextureCallbacked[i](texture);
        }

        requestTextureCallbacked.Clear();
    }

    /// <summary>
    /// Answers at once when the avatar is known. Otherwise the callback waits in the queue until
    /// SetAvatar; a null texture counts as unknown.
    /// </summary>
    public void RequestAvatar(Action<Texture2D> callback) {
        if (_avatar == null) {
            requestTextureCallbacked.Add(callback);
        }
        else {
            callback(_avatar);
        }
    }

    public void SetAvatar(Texture2D texture) {
        _avatar = texture;
        TriggerTextureCallback(texture);
    }
}
