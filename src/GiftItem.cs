/*
 * One row that is shared by the gift-sending list and the gift inbox. Its owner fills the texts
 * and ItemID, and button presses are passed to ButtonCallback.
 */
using UnityEngine.UI;
using System;
using TMPro;
using UnityEngine;

public class GiftItem : MonoBehaviour
{
    public RawImage Avatar;
    public TextMeshProUGUI MainText;
    public TextMeshProUGUI SubText;
    public TextMeshProUGUI ButtonText;
    public Image Background;
    public Button button;
    /// <summary>
    /// Needs two entries: index 0 for even rows and index 1 for odd rows.
    /// </summary>
    public Color[] HierachyColors;
    [HideInInspector]
    public string ItemID;

    public Action<GiftItem> ButtonCallback;

    public void SetEven(bool isEven)
    {
        Background.color = HierachyColors[isEven ? 0 : 1];
    }
    public void OnButtonPressed()
    {
        if (ButtonCallback != null)
        {
            ButtonCallback(this);
        }
    }
}
