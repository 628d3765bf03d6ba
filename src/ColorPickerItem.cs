/*
 * A single swatch cell in a color picker. The Set methods switch its locked and unlocked groups,
 * its new-item badge, its selection highlight, and its tint or texture. It stores an index given
 * by its owner and reports button presses back to the owner through ClickCallback.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System;

public class ColorPickerItem : MonoBehaviour
{
    /// <summary>
    /// Stays -1 until SetID assigns a position, so Index reads -1 on an item that was never set up.
    /// </summary>
    private int itemIndex = -1;

    public GameObject UnlockedGroup;
    public GameObject LockedGroup;
    public GameObject SelectedBG;
    public GameObject NewItem;
    public RawImage ColorItem;

    public int Index { get { return itemIndex; } }
    public Action<ColorPickerItem> ClickCallback;

    public void SetLocked(bool locked)
    {
        UnlockedGroup.SetActive(!locked);
        LockedGroup.SetActive(locked);
    }
    public void SetNewItem(bool isNew)
    {
        NewItem.SetActive(isNew);
    }
    public void SetColor(Color color)
    {
        ColorItem.color = color;
    }
    public void SetTexture(Texture2D texture)
    {
        ColorItem.texture = texture;
    }
    public void SetSelected(bool selected)
    {
        SelectedBG.SetActive(selected);
    }
    public void SetID(int ID)
    {
        itemIndex = ID;
    }
    /// <summary>
    /// Reads the locked group's own active flag, so the result matches the last SetLocked call.
    /// </summary>
    public bool IsLocked()
    {
        return LockedGroup.activeSelf;
    }
    public void OnButtonPressed()
    {
        if (ClickCallback != null)
        {
            ClickCallback(this);
        }
    }
}
