/*
 * Asset holding the current zero-based level index into GameSettings.Levels plus catalog and share
 * data, and deriving the level's item name, cinematic, episode scene and sprite from that index.
 * The index is a private field that Unity does not serialize, so it starts at 0 and changes only
 * through SetLevel or ResetAll.
 */
using System.Collections.Generic;
using UnityEngine;
using Logger = CyreVex.Logger;

[CreateAssetMenu(fileName = "RoundInfo", menuName = "Cyrevex/ScriptableObject/RoundInfo", order = 0)]
public class RoundInfo : ScriptableObject
{
    int currentLevel = 0;
    public string ShareItemName = string.Empty;

    List<string> catalogs;
 
    public Texture2D ShareImage = null;
    public int CurrentLevel
    {
        get
        {
            return currentLevel;
        }
    }
 
    public void SetupCatalogs(List<string> catalogs)
    {
        this.catalogs = catalogs;
    }

    public void Initialize()
    {        
        ResetAll();
    }

    public void ResetAll()
    {
        currentLevel = 0;
    }

    public List<string> GetCatalogs()
    {
        return this.catalogs;
    }

    public void SetLevel(int level)
    {
        currentLevel = level;
        // Changing level discards any share image from the previous level.
        ShareImage = null;
    }

    public string GetCurrentItemName()
    {
		if (GameSettings.Levels == null)
            throw new System.Exception("You should init the Level first, bro! Recheck your level prefab");
        
        return GameSettings.Levels[currentLevel].ItemName;
    }

    public string GetCurrentItemNameWithPrefix()
    {
        if (GameSettings.Levels == null)
            throw new System.Exception("You should init the Level first, bro! Recheck your level prefab");
       // The key is ITEM_ plus the upper-cased name with spaces turned into underscores: "Red Car"
       // becomes ITEM_RED_CAR, and an untranslated key is returned as is.
       string itemName = Localization.GetTextWithID("ITEM_" + GameSettings.Levels[currentLevel].ItemName.ToUpper().Replace(" ", "_"));
       // The level's prefix is only prepended in English.
       if (CyreVex.Utilities.SingletonPersistent<Localization>.Instance.CurrentLanguage.Equals("EN")) {
            if (!string.IsNullOrWhiteSpace(GameSettings.Levels[currentLevel].Prefix))
            {
                return string.Format("{0} {1}", GameSettings.Levels[currentLevel].Prefix, itemName);
            }
            else
            {
                return itemName;
            }
        }
        else
        {
            return itemName;
        }
    }

	public string GetCurrentCinematicScene()
	{
        // The scene name is episode followed by the episode number derived from the level index.
        return string.Format("episode{0}", (currentLevel / Episode.MAX_LEVEL) + 1);
	
	}

	public bool HasEntranceAnimation()
	{
		// True at the first level of every episode after the first, when the index is a nonzero
		// multiple of MAX_LEVEL.
		return currentLevel > 0 && currentLevel % Episode.MAX_LEVEL == 0;
	}

	public string GetCurrentCinematicValue()
	{
		if (GameSettings.Levels == null)
			throw new System.Exception("You should init the Level first, bro! Recheck your level prefab");
		
		return GameSettings.Levels[currentLevel].Cinematic;
	}

    public Sprite GetCurrentItemSprite()
    {
        if (GameSettings.Levels == null)
            throw new System.Exception("You should init the Level first, bro! Recheck your level prefab");

        try
        {
            // The sprite is looked up by the level's Cinematic value, and any lookup failure is
            // logged and returns null.
            return CyreVex.Utilities.SingletonPersistent<AssetBundleMgr>.Instance.GetSprite(GameSettings.Levels[currentLevel].Cinematic);
        }
        catch (System.Exception exc)
        {
            Logger.Error(exc.Message, "[GetCurrentItemSprite]");
            return null;
        }
    }
}
