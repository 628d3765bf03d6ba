/*
 * Downloads, loads and caches Unity asset bundles per episode, plus a shared model bundle and a
 * set of drawing bundles, and serves sprites and level prefabs from them. Initialize must run
 * first, because it fills the per-episode URL table and the model and drawing info that the
 * download coroutines read. StartDownloadEpisode frees the previous episode's bundles when the
 * episode changes. It then either loads from streaming assets or downloads the level, scene and
 * model bundles in turn, updating the shared progression value and reporting a success flag plus a
 * failure tag. GetBundleLevel and GetSprite read whatever the last load left in levelBundle and
 * cachedSprites.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CyreVex;
using CyreVex.Utilities;
using UnityEngine;
using UnityEngine.Networking;
using Logger = CyreVex.Logger;

public class AssetBundleMgr : SingletonPersistent<AssetBundleMgr>
{
    /// <summary>
    /// The level and scene bundle caches are keyed by episode name, such as "episode3".
    /// UnloadCurrentBundle removes the current episode's entry from both.
    /// </summary>
    private Dictionary<string, AssetBundle> cachedLevelBundles = new Dictionary<string, AssetBundle>();
    private Dictionary<string, AssetBundle> cachedSceneBundles = new Dictionary<string, AssetBundle>();
    /// <summary>
    /// Holds one BundleInfo per episode name, filled by Initialize; an episode missing here is
    /// never downloaded online.
    /// </summary>
    private Dictionary<string, BundleInfo> cachedBundleConfigs = new Dictionary<string, BundleInfo>();
    /// <summary>
    /// Holds sprites from online level bundles, keyed by each sprite's own name. It is filled only
    /// during a level download and emptied whenever an episode is unloaded.
    /// </summary>
    private Dictionary<string, Sprite> cachedSprites = new Dictionary<string, Sprite>();
    /// <summary>
    /// Guards StartLoadingLocalAssetBundle; while it is set, a second call returns without loading
    /// anything or invoking its callback.
    /// </summary>
    private bool isLoadingBundle = false;
    private AssetBundle modelBundle;
    /// <summary>
    /// Once UnloadModelBundle sets this, later episode downloads skip the model bundle and split
    /// progress into two parts instead of three.
    /// </summary>
    private bool forceUnloadModel;

    public AssetBundle ModelBundle { get => modelBundle; }

    /// <summary>
    /// GetBundleLevel reads from this bundle; both the local and the online loader point it at the
    /// current episode's level bundle.
    /// </summary>
    private AssetBundle levelBundle;

    const string ASSETBUNDLE_FOLDER = "";
    /// <summary>
    /// Episodes at or below this number load from streaming assets instead of being downloaded.
    /// </summary>
    const int MAX_LOCAL_EPISODES = 0;
    /// <summary>
    /// The episode whose bundles are loaded; UnloadCurrentBundle frees only this one.
    /// </summary>
    private int currentEpisodePack = 0;

    public void UnloadModelBundle()
    {
        // The flag is set before the null check, so it takes effect even when no model bundle has
        // been loaded yet.
        forceUnloadModel = true;
        if (modelBundle != null)
            modelBundle.Unload(true);
        GC.Collect();
    }

    /// <summary>
    /// Pairs assetsNames[i] with bundleInfos[i]. When the lists differ in length, the extra entries
    /// of the longer one are ignored, and a repeated name makes Dictionary.Add throw. Clearing
    /// first lets this run again with a new config.
    /// </summary>
    public void Initialize(AssetBundleConfig config)
    {
        cachedBundleConfigs.Clear();
        var configNum = Mathf.Min(config.assetsNames.Count, config.bundleInfos.Count);
        for (int i = 0; i < configNum; i++)
        {
            cachedBundleConfigs.Add(config.assetsNames[i], config.bundleInfos[i]);
        }
        // The model download, StartDownloadingAllOtherAssets and GetDrawingData read these values,
        // so all of them need Initialize to have run.
        modelInfo = config.modelInfo;
        fakeDrawingsInfo = config.fakeDrawings;
    }

    /// <summary>
    /// Download specific asset episode pack from any media sources.
    /// </summary>
    /// <param name="episode">Episode index.</param>
    /// <param name="callbackDone">Callback when ready.</param>
    public IEnumerator StartDownloadEpisode(int episode, Action<bool, string> callbackDone)
    {
        // Switching to another episode frees the old pack first; asking again for the same episode
        // keeps its cached bundles.
        if (currentEpisodePack != episode)
        {
            UnloadCurrentBundle();
        }
        currentEpisodePack = episode;

        var episodeName = GetEpisodeName(episode);
        if (episode <= MAX_LOCAL_EPISODES)
        {
            yield return StartLoadingLocalAssetBundle(episodeName, callbackDone);
        }
        else
        {
            // Check if already loaded
            if (!cachedLevelBundles.ContainsKey(episodeName) || !cachedSceneBundles.ContainsKey(episodeName))
            {
                // A download starts when either the level or the scene bundle is missing, and the
                // downloader skips whichever of the two is already cached.
                yield return StartDownloadingOnlineAssetBundle(episodeName, callbackDone);
            }
            else
            {
                Logger.Warning(episodeName + " has already loaded or not available. Please check again.", "[Downloading]");
                // When both bundles are cached, the callback reports success without any download.
                callbackDone(true, string.Empty);
            }
        }
    }

    public bool IsAssetBundleReady(int episode)
    {
        // Only the level bundle is checked, so this returns true even when the scene bundle is not
        // cached.
        return cachedLevelBundles.ContainsKey(GetEpisodeName(episode));
    }

    private string GetEpisodeName(int episode)
    {
        // Episode 3 gives "episode3". These names key every cache, so the config's assetsNames
        // entries must use the same form.
        return string.Format("episode{0}", episode);
    }

    private void UnloadCurrentBundle()
    {
        // Pack numbers of zero or below are never unloaded here.
        if (currentEpisodePack > 0)
        {
            var episodeName = string.Format("episode{0}", currentEpisodePack);
            if (cachedLevelBundles.ContainsKey(episodeName))
            {
                // Unload(true) also destroys the assets already loaded from the bundle, so level
                // prefabs returned by GetBundleLevel stop being usable after an episode switch.
                cachedLevelBundles[episodeName].Unload(true);
                cachedLevelBundles.Remove(episodeName);
            }
            if (cachedSceneBundles.ContainsKey(episodeName))
            {
                cachedSceneBundles[episodeName].Unload(true);
                cachedSceneBundles.Remove(episodeName);
            }
            // The cached sprites came from the level bundle that was just unloaded, so the whole
            // sprite cache is emptied with it.
            cachedSprites.Clear();
            GC.Collect();
        }
    }

    /// <summary>
    /// Loads the pack's ".level" and ".scene" files from streaming assets. Each file is loaded only
    /// when its cache has no entry, and levelBundle points at the level bundle either way before
    /// the callback reports success.
    /// </summary>
    private IEnumerator StartLoadingLocalAssetBundle(string packName, Action<bool, string> callbackDone)
    {
        if (!isLoadingBundle)
        {
            isLoadingBundle = true;
            if (cachedLevelBundles.ContainsKey(packName))
            {
                levelBundle = cachedLevelBundles[packName];
            }
            else
            {
                // The callback receives the loaded bundle, caches it and makes it the current
                // level bundle.
                yield return Utils.GetStreamingAssetBundle(System.IO.Path.Combine(ASSETBUNDLE_FOLDER, string.Format("{0}.level", packName)),
                    (bundle) => {
                        cachedLevelBundles.Add(packName, bundle);
                        levelBundle = bundle;
                    });
            }

            if (!cachedSceneBundles.ContainsKey(packName))
            {
                yield return Utils.GetStreamingAssetBundle(System.IO.Path.Combine(ASSETBUNDLE_FOLDER, string.Format("{0}.scene", packName)),
                    (bundle) =>
                    {
                        cachedSceneBundles.Add(packName, bundle);
                    });
            }

            // The guard is cleared before the callback runs, so the callback may start another
            // local load.
            isLoadingBundle = false;

            if (callbackDone != null)
                callbackDone(true, string.Empty);
        }
    }

    /// <summary>
    /// A fraction from 0 to 1 written by the download coroutines; each download run resets it to 0.
    /// </summary>
    public float Progression => progression;
    private float progression = 0;

    private OtherBundleInfo modelInfo;
    private List<OtherBundleInfo> fakeDrawingsInfo;


    public IEnumerator StartDownloadingAllOtherAssets(Action<bool, string> callbackDone)
    {
        progression = 0;
        // With no drawings configured, the loop is skipped and the callback reports success at
        // once.
        int countObjects = fakeDrawingsInfo.Count;

        for (int i = 0; i < countObjects; i++)
        {
            // Passing a version stores the download in Unity's asset bundle cache, and a crc of 0
            // skips the checksum test. Because each bundle is unloaded straight after, this loop
            // mainly leaves cached copies behind for StartLoadingFakeDrawing.
            UnityWebRequest req = UnityWebRequestAssetBundle.GetAssetBundle(fakeDrawingsInfo[i].URL, (uint)fakeDrawingsInfo[i].bundleVersion, 0);
            UnityWebRequestAsyncOperation operation = req.SendWebRequest();
            while (!operation.isDone && !req.isNetworkError && !req.isHttpError)
            {
                // Each bundle fills an equal share of the progress. With 4 drawings and the second
                // at 50%, progression is (1 + 0.5) / 4 = 0.375.
                progression = (i + operation.progress) / countObjects;
                yield return null;
            }
            // The first failure ends the whole loop, so later drawings are not fetched.
            // "networking" tags a failed transfer and "storage" a failure to open the downloaded
            // bundle.
            if (req.isNetworkError || req.isHttpError)
            {
                if (callbackDone != null) callbackDone(false, "networking");
                yield break;
            }

            try
            {
                DownloadHandlerAssetBundle.GetContent(req).Unload(true);
                progression = (i + 1f) / countObjects;
            }
            catch (System.Exception e)
            {
                Logger.Error(e.Message, "[AssetBundle]");
                if (callbackDone != null) callbackDone(false, "storage");
                yield break;
            }
        }

        if (callbackDone != null) callbackDone(true, string.Empty);
    }

    public void GetDrawingData(string itemName, Action<string> callbackDone)
    {
        // Each call picks one drawing bundle at random, so the same itemName may be read from
        // different bundles.
        var rand = UnityEngine.Random.Range(0, fakeDrawingsInfo.Count);
        // The method returns at once; the text arrives later through the callback, once the
        // coroutine's download ends.
        StartCoroutine(StartLoadingFakeDrawing(itemName, fakeDrawingsInfo[rand], callbackDone));
    }

    private IEnumerator StartLoadingFakeDrawing(string itemName, OtherBundleInfo info, Action<string> callbackDone)
    {
        // The URL and version match the warm-up loop, so a bundle fetched there can be served from
        // Unity's cache.
        UnityWebRequest req = UnityWebRequestAssetBundle.GetAssetBundle(info.URL, (uint)info.bundleVersion, 0);
        yield return req.SendWebRequest();
        if (req.isNetworkError || req.isHttpError)
        {
            Logger.Error(req.error, "[FakeDrawing]");
            if (callbackDone != null) callbackDone(string.Empty);
            yield break;
        }

        try
        {
            var bundle = DownloadHandlerAssetBundle.GetContent(req);
            if (bundle != null)
            {
                var crData = bundle.LoadAsset<TextAsset>(itemName);
                Logger.Info("Done loading", "[FakeDrawing]");
                // A missing asset answers empty, as the other failures do.
                if (callbackDone != null)
                    callbackDone(crData != null ? crData.text : string.Empty);
                // The bundle is unloaded only after the callback has received the text, so each
                // call frees the bundle it opened.
                bundle.Unload(true);
            }
            else if (callbackDone != null)
            {
                callbackDone(string.Empty);
            }
        }
        catch (System.Exception e)
        {
            Logger.Error(e.Message, "[StartLoadingFakeDrawing]");
            if (callbackDone != null) callbackDone(string.Empty);
        }
    }

    /// <summary>
    /// Fetches up to three bundles for the episode in order (level, then scene, then model),
    /// skipping any already present. The callback is invoked once, either at the end or at the
    /// first failure.
    /// </summary>
    private IEnumerator StartDownloadingOnlineAssetBundle(string bundleName, Action<bool, string> callbackDone = null)
    {
        if (cachedBundleConfigs.ContainsKey(bundleName))
        {
            BundleInfo info = cachedBundleConfigs[bundleName];
            // Progress is split into equal parts, one per bundle. With the model included, the
            // scene at 50% gives (1 + 0.5) / 3 = 0.5; after UnloadModelBundle there are two parts,
            // and a finished scene gives 2 / 2 = 1.
            var countObjects = forceUnloadModel ? 2 : 3;


            // Level bundle
            progression = 0;
            if (!cachedLevelBundles.ContainsKey(bundleName))
            {
                Logger.Info("-----------Downloading Episode " + bundleName + " levels with URL : " + info.levelURL);
                UnityWebRequest req = UnityWebRequestAssetBundle.GetAssetBundle(info.levelURL, (uint)info.bundleVersion, 0);
                UnityWebRequestAsyncOperation operation = req.SendWebRequest();
                while (!operation.isDone && !req.isNetworkError && !req.isHttpError)
                {
                    Logger.Info("Progression: " + operation.progress, string.Format("[{0}.{1}]", bundleName, "level"));
                    progression = operation.progress / countObjects;
                    yield return null;
                }
                if (req.isNetworkError || req.isHttpError)
                {
                    Logger.Error(req.error, string.Format("[{0}.{1}]", bundleName, "level"));
                    if (callbackDone != null) callbackDone(false, "networking");
                    yield break;
                }

                AssetBundle assetBundle = null;
                try
                {
                    assetBundle = DownloadHandlerAssetBundle.GetContent(req);
                }
                catch (System.Exception e)
                {
                    Logger.Error(e.Message, string.Format("[{0}.{1}]", bundleName, "level"));
                    if (callbackDone != null) callbackDone(false, "storage");
                    yield break;
                }

                if (assetBundle != null)
                {
                    progression = 1f / countObjects;
                    Logger.Info("Loading done: " + operation.progress, string.Format("[{0}.{1}]", bundleName, "level"));
                    cachedLevelBundles.Add(bundleName, assetBundle);
                    levelBundle = assetBundle;
                    // Every Sprite in the bundle is loaded up front.
                    levelBundle.LoadAllAssets(typeof(Sprite));

                    // Fill textures into dictionary
                    var allAssetNames = assetBundle.GetAllAssetNames();
                    int tCount = allAssetNames.Length;
                    for (int i = 0; i < tCount; i++)
                    {
                        // Only paths containing "textures/episode" are scanned. For a made-up path
                        // "assets/textures/episode1/bg.png" the name becomes "bg", and a name with
                        // several dots keeps only the part before the first dot.
                        if (allAssetNames[i].Contains("textures/episode"))
                        {
                            var tmps = allAssetNames[i].Split('/');
                            var textureName = tmps[tmps.Length - 1].Split('.')[0];
                            // The skip test uses the texture file name, while entries are added
                            // under each sprite's own name.
                            if (!cachedSprites.ContainsKey(textureName))
                            {
                                var texs = assetBundle.LoadAssetWithSubAssets<Sprite>(textureName);
                                foreach (var tex in texs)
                                {
                                    // Only sprites named in GameSettings.animationItems are
                                    // cached, so GetSprite returns null for all others.
                                    if (GameSettings.animationItems.Contains(tex.name))
                                    {
                                        cachedSprites.Add(tex.name, tex);
                                        Logger.Warning(tex.name);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // An already cached level bundle is only made current here; its sprites are not
                // scanned again.
                levelBundle = cachedLevelBundles[bundleName];
            }


            // Scene bundle
            if (!cachedSceneBundles.ContainsKey(bundleName))
            {
                Logger.Info("-----------Downloading Episode " + bundleName + " scene with URL : " + info.sceneURL);
                UnityWebRequest req = UnityWebRequestAssetBundle.GetAssetBundle(info.sceneURL, (uint)info.bundleVersion, 0);
                UnityWebRequestAsyncOperation operation = req.SendWebRequest();
                while (!operation.isDone)
                {
                    Logger.Info("Progression: " + operation.progress, string.Format("[{0}.{1}]", bundleName, "scene"));
                    progression =  (1 + operation.progress) / countObjects;
                    yield return null;
                }
                if (req.isNetworkError || req.isHttpError)
                {
                    Logger.Error(req.error, string.Format("[{0}.{1}]", bundleName, "scene"));
                    if (callbackDone != null) callbackDone(false, "networking");
                    yield break;
                }

                AssetBundle assetBundle = null;
                try
                {
                    assetBundle = DownloadHandlerAssetBundle.GetContent(req);
                }
                catch (System.Exception e)
                {
                    Logger.Error(e.Message, string.Format("[{0}.{1}]", bundleName, "scene"));
                    if (callbackDone != null) callbackDone(false, "storage");
                    yield break;
                }

                if (assetBundle != null)
                {
                    progression = 2f / countObjects;
                    Logger.Info("Loading done: " + operation.progress, string.Format("[{0}.{1}]", bundleName, "scene"));
                    cachedSceneBundles.Add(bundleName, assetBundle);
                }
            }

            // Model bundle
            if (modelBundle == null && !forceUnloadModel && modelInfo != null)
            {
                Logger.Info("-----------Downloading Model with URL : " + modelInfo.URL);
                UnityWebRequest req = UnityWebRequestAssetBundle.GetAssetBundle(modelInfo.URL, (uint)modelInfo.bundleVersion, 0);
                UnityWebRequestAsyncOperation operation = req.SendWebRequest();
                while (!operation.isDone)
                {
                    Logger.Info("Progression: " + operation.progress, string.Format("[{0}.{1}]", bundleName, "model"));
                    progression = (2 + operation.progress) / countObjects;
                    yield return null;
                }
                if (req.isNetworkError || req.isHttpError)
                {
                    Logger.Error(req.error, string.Format("[{0}.{1}]", bundleName, "model"));
                    if (callbackDone != null) callbackDone(false, "networking");
                    yield break;
                }

                AssetBundle assetModel = null;
                try
                {
                    assetModel = DownloadHandlerAssetBundle.GetContent(req);
                }
                catch (System.Exception e)
                {
                    Logger.Error(e.Message, string.Format("[{0}.{1}]", bundleName, "model"));
                    if (callbackDone != null) callbackDone(false, "storage");
                    yield break;
                }

                if (assetModel != null)
                {
                    progression = 3f / countObjects;
                    Logger.Info("Loading done: " + operation.progress, string.Format("[{0}.{1}]", bundleName, "model"));
                    modelBundle = assetModel;
                }
            }

            // Success is reported once all three steps have passed, whether each bundle was
            // downloaded or already cached.
            if (callbackDone != null) callbackDone(true, string.Empty);
        }
        else
        {
            Logger.Error("Config didn't contain bundle Name : " + bundleName, "[OnlineAssetBundle]");
            if (callbackDone != null) callbackDone(true, string.Empty);
        }
    }

    /// <summary>
    /// Get a cached sprite by name.
    /// </summary>
    public Sprite GetSprite(string spriteName)
    {
        // Names that are not in the cache return null.
        if (cachedSprites.ContainsKey(spriteName))
        {
            return cachedSprites[spriteName];
        }

        return null;
    }

    /// <summary>
    /// Get level from the current level bundle.
    /// </summary>
    public GameObject GetBundleLevel(string levelName)
    {
        // Returns null when no level bundle is current. LoadAsset itself gives null for a missing
        // name, and an exception is logged and also becomes null.
        if (levelBundle != null)
        {
            try
            {
                return levelBundle.LoadAsset<GameObject>(levelName);
            }
            catch (Exception e)
            {
                Logger.Error(e.Message, "[AssetBundle-GetLevel]");
            }
        }
        return null;
    }
}

/// <summary>
/// These serializable classes carry the config read by Initialize. Each bundleVersion is cast to
/// uint and passed as the cache version of its download request, so changing it makes Unity fetch a
/// fresh copy.
/// </summary>
[Serializable]
public class AssetBundleConfig
{
    public List<string> assetsNames;
    /// <summary>
    /// Matched with assetsNames by index.
    /// </summary>
    public List<BundleInfo> bundleInfos;
    public OtherBundleInfo modelInfo;
    public List<OtherBundleInfo> fakeDrawings;
}

[Serializable]
public class OtherBundleInfo
{
    public string URL;
    public int bundleVersion;
}

[Serializable]
public class BundleInfo
{
    public string levelURL;
    public string sceneURL;
    public string textureURL;
    public int bundleVersion;
}
