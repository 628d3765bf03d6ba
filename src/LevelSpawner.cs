/*
 * Scene-wide singleton that shows one level prefab at a time and manages an additively loaded
 * cinematic scene for the current episode. LoadLevel instantiates the prefab for a one-based level
 * number under this object, caching each prefab fetched from AssetBundleMgr by name until
 * ClearSavePrefab is called. PreloadScene asks RoundInfo whether an episode scene is needed and
 * swaps it when the episode changes, and TriggerEntranceAnimation waits for that scene before
 * raising the entrance event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CyreVex.SDK;
using CyreVex.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;
using Logger = CyreVex.Logger;

public class LevelSpawner : SingletonMonoBehavior<LevelSpawner>
{
    private string currentScene = string.Empty;
    private int activeLevelIndex = -1;
    public StringEvent CinematicEvent;

    public RoundInfo roundInfo;
    private GameObject currentLevel;
    /// <summary>
    /// Prefabs by name; entries survive UnloadLevel, so re-entering a level skips the bundle
    /// lookup.
    /// </summary>
    private Dictionary<string,GameObject> savePrefab;
    public override void Awake()
    {
        base.Awake();

        savePrefab = new Dictionary<string, GameObject>();
    }

    public void LoadLevel(int level)
	{ 
		LoadLevelContent(level);
	}
    
    public void ClearSavePrefab()
    {
        savePrefab.Clear();
    }

	private void LoadLevelContent(int level)
	{

		// Asking for the level already shown does nothing, so it is neither rebuilt nor reset.
		if (activeLevelIndex != level)
		{
			UnloadLevel();
			// Levels is zero-based while level is one-based: LoadLevel(3) instantiates the prefab
			// of Levels[2].
			currentLevel = Instantiate(GetLevelPrefab(GameSettings.Levels[level - 1].Prefab));
			// Recorded once the level exists, so a failed load is tried again.
			activeLevelIndex = level;
			currentLevel.transform.SetParent(transform, false);
		}
	}

    public void PreloadScene()
    {
        TrackingManager.Instance.SendEvent("level_attempts_" + activeLevelIndex);
        // A scene is wanted when the level has a cinematic or starts a new episode; otherwise any
        // loaded scene is unloaded.
        if (!string.IsNullOrWhiteSpace(roundInfo.GetCurrentCinematicValue()) ||
            roundInfo.HasEntranceAnimation())
        {
            string scene = roundInfo.GetCurrentCinematicScene();
            if (!currentScene.Equals(scene))
            {
                if (!string.IsNullOrWhiteSpace(currentScene))
                {
                    try
                    {
                        SceneManager.UnloadSceneAsync(currentScene);
                    }
                    catch (Exception exc)
                    {
                        Logger.Error(exc.Message, "[UnloadScene: "+ currentScene+"]");
                    }
                }
                // currentScene is updated even if the unload threw, so the old name is not
                // retried.
                currentScene = scene;
                if (!string.IsNullOrEmpty(currentScene))
                {
                    SceneManager.LoadScene(currentScene, LoadSceneMode.Additive);
                }
            }
        }
        else if (!string.IsNullOrWhiteSpace(currentScene))
        {
            try
            {
                SceneManager.UnloadSceneAsync(currentScene);
            }
            catch (Exception exc)
            {
                Logger.Error(exc.Message, "[UnloadScene: " + currentScene + "]");
            }
            currentScene = string.Empty;
        }
    }

	public void TriggerEntranceAnimation(Action callbackDone)
	{
		if (!string.IsNullOrWhiteSpace(currentScene))
		{
            // When no scene is loaded the callback is never invoked.
            StartCoroutine(WaitForSceneLoaded(() => 
                {
                    CinematicEvent.Raise("entrance");
                    callbackDone();
                }));
		}
	}

    IEnumerator WaitForSceneLoaded(Action callbackDone)
    {
        // Polled once per frame until the additive load reports the scene as loaded.
        while (!SceneManager.GetSceneByName(currentScene).isLoaded)
        {
            yield return null;
        }
        callbackDone();
    }

	public void UnloadLevel()
	{
		if (currentLevel != null)
		{
			Destroy(currentLevel);
			currentLevel = null;
		}
	}

	private GameObject GetLevelPrefab(string prefabName)
	{
        if (savePrefab.ContainsKey(prefabName))
        {
            return savePrefab[prefabName];
        }
        GameObject prefab = AssetBundleMgr.Instance.GetBundleLevel(prefabName);
        if (prefab == null)
        {
            throw new Exception(string.Format("Level {0} doesn't exist. Please check again", prefabName));
        }
        savePrefab.Add(prefabName, prefab);
		return prefab;
	}
}
