/*
 * One entry in a level-select grid. SetLevel gives it an index, a label and a drawing texture, and
 * SetGameData gives it the save data. On each enable it locks or unlocks itself against the
 * unlocked level count, and pressing it passes the index to ButtonPressedAction.
 */
using System;
using CyreVex.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelItem: MonoBehaviour
{
    public GameObject LockMask;
    public TextMeshProUGUI Level;
    public Action<int> ButtonPressedAction;
    
    /// <summary>
    /// -1 marks that no level is assigned yet; texture loading is skipped until SetLevel sets a
    /// real index.
    /// </summary>
    private int levelIndex = -1;
    private Button button;
    private SaveGameData gameData;

    public RawImage imgDraw;
    public Color activeColor;
    public Color inactiveColor;
    public Image topImg;


    private void Awake()
    {
        button = GetComponent<Button>();
    }
    public void SetLevel(int levelIndex)
    {
        this.levelIndex = levelIndex;
        Level.text = (levelIndex + 1).ToString();

        UpdateTexture();
    }

    public void SetUnlock(bool unlocked)
    {
        LockMask.SetActive(!unlocked);
        button.interactable = unlocked;

        if(unlocked)
        {
            topImg.color = activeColor;
        }
        else
        {
            topImg.color = inactiveColor;
        }
    }

    private void UpdateTexture()
    {
        if (levelIndex != -1)
        {
            imgDraw.texture = SingletonMonoBehavior<DrawingData>.Instance.GetTexture
        (GameSettings.Levels[levelIndex].ItemName);
        }
    }

    public void SetGameData(SaveGameData gameData)
    {
        this.gameData = gameData;
    }

    private void OnEnable()
    {
        if (gameData != null)
        {
            // Any index up to and including LevelsUnlock is open, so LevelsUnlock 2 opens levels
            // 0, 1 and 2. Without save data the lock state stays as it was.
            SetUnlock(gameData.LevelsUnlock >= levelIndex);
        }
        UpdateTexture();
    }

    public void OnButtonPressed()
    {
        if(ButtonPressedAction != null)
        {
            ButtonPressedAction(levelIndex);
        }
        CyreVex.Logger.Info($"Pressed level {Level.text} buttoned");
    }
}
