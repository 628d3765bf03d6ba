/*
 * Labels the level one-based on enable, so CurrentLevel 4 shows "Level 5".
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelHUD : MonoBehaviour {
    public Text Level;
    public RoundInfo roundInfo;
    private void OnEnable()
    {
        Level.text = "Level " + (roundInfo.CurrentLevel + 1);
    }
}
