/*
 * View for one shop entry. Its selected, locked, chosen, new and VIP states are only the
 * visibility of matching child objects, which the shop sets and later reads back for chosen and
 * locked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShopItem: MonoBehaviour
{
    public GameObject SelectedBG, LockedIcon, ChosenIcon, NewItem, VIP;
    public RawImage ColorItem;

    private int id;
    public int ID
    {
        get
        {
            return id;
        }
    }
    /// <summary>
    /// The click handler receives this item so a listener can read its ID, which SetIndex must set
    /// beforehand.
    /// </summary>
    public Action<ShopItem> ButtonClicked;

    public void SetSelected(bool selected)
    {
        SelectedBG.SetActive(selected);
    }

    /// <summary>
    /// The icon's activeSelf is the only record of this state.
    /// </summary>
    public bool IsChosen()
    {
        return ChosenIcon.activeSelf;
    }

    public void SetNewItem(bool isNew)
    {
        NewItem.SetActive(isNew);
    }

    public void SetIndex(int index)
    {
        id = index;
    }
    
    public void SetColor(Color color)
    {
        ColorItem.color = color;
    }

    public void SetTexture(Texture2D texture)
    {
        this.ColorItem.texture = texture;
    }

    public void SetChosen(bool chosen)
    {
        ChosenIcon.SetActive(chosen);
    }

    public void SetLocked(bool locked)
    {
        LockedIcon.SetActive(locked);
    }


    public void SetVIP(bool isVIP)
    {
        VIP.SetActive(isVIP);
    }

    public bool IsLocked()
    {
        return LockedIcon.activeSelf;
    }

    public void OnButtonClicked()
    {
        if(ButtonClicked != null)
        {
            ButtonClicked(this);
        }
    }
}
