using System;
using System.Collections.Generic;

/// <summary>
/// The remote config. It arrives as JSON (JsonUtility) and is cached, and shipped as the offline
/// default, with BinaryFormatter, so it holds only public fields of serializable types.
/// </summary>
[Serializable]
public class GameConfig
{
    /// <summary>
    /// Id of this config, sent with every tracking event.
    /// </summary>
    public string cfgId;
    public AdsFrequency adsFrequency;
    /// <summary>
    /// Class names of the drawing model, in the order of its output.
    /// </summary>
    public List<string> catalogs;
    /// <summary>
    /// Interstitials are shown once the unlocked levels pass this number.
    /// </summary>
    public int AdsLevel;
    public int ExtraDrawSeconds;
    public List<LevelInfoParams> LevelsInfo;
    public int InvitedReward;
    public int MaxHearts;
    /// <summary>
    /// Seconds until the next heart is given back.
    /// </summary>
    public int BonusHeartTime;
    public int TutorialReward;
    public AssetBundleConfig bundleConfig;
}
