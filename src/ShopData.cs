/*
 * Keeps a catalog of unlockable colors plus a short picker list of color IDs the player can choose
 * from, saved under COLOR_PICKER as a comma-joined string. GetUnlockedNewItem finds a color whose
 * target was just reached, records it in unlockedItem, flags it new and adds its ID to the picker.
 * Once MAX_PICKER_COLORS are held, it pushes the ID to the front and drops the last entry instead.
 * Picker slots hold IDs, so lookups go from slot to ID to colorItems position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CyreVex;
using CyreVex.SDK;
using CyreVex.Utilities;

[CreateAssetMenu(fileName = "ShopData", menuName = "Cyrevex/ScriptableObject/ShopData", order = 0)]
public class ShopData : ScriptableObject
{
    /// <summary>
    /// Picker capacity; AddColorIndexToPicker does not check it, only unlock handling does.
    /// </summary>
    public int MAX_PICKER_COLORS = 4;
    /// <summary>
    /// Shared record of the latest reward, overwritten by each color unlock and by the tutorial
    /// reward.
    /// </summary>
    public UnlockItem unlockedItem = new UnlockItem();
    public int ColorPickerCount
    {
        get { return pickerItems.Count; }
    }

    /// <summary>
    /// List colors
    /// </summary>
    public List<ColorItem> colorItems;
    /// <summary>
    /// List colors id in PickerList
    /// </summary>
    public List<int> pickerItems;
    /// <summary>
    /// Set by any unlock and cleared only by ResetNewItem; it is separate from the per-color isNew
    /// flags counted by NewItemsCount.
    /// </summary>
    private bool hasNewItem;

    public int GetUnlockedNewItem(TargetGroup group, int oldValue, int newValue)
    {
        for (int i = 0, n = colorItems.Count; i < n; i++)
        {
            // Only the first color in list order whose target lies in (old, new] is handled; with
            // old 2, new 5 and targets 3 and 5, only the one listed first is returned.
            if (colorItems[i].targetGroup == group &&
                colorItems[i].targetAmount > oldValue &&
                colorItems[i].targetAmount <= newValue)
            {
                unlockedItem.type = RewardType.COLOR;
                // The value is the color as "#RRGGBB", for example "#FF0000" for pure red.
                unlockedItem.value = string.Format("#{0}", ColorUtility.ToHtmlStringRGB(colorItems[i].color));
                colorItems[i].isNew = true;
                unlockedItem.itemIndex = i;
                hasNewItem = true;
                if (CanPickMoreColor())
                {
                    AddColorIndexToPicker(colorItems[i].ID);
                }
                else
                {
                    ForcePushToPicker(colorItems[i].ID);
                }
                // Returns the list position, not the color ID.
                return i;
            }
        }
        return -1;
    }

    public bool HasNewItems()
    {
        return hasNewItem;
    }

    public int NewItemsCount
    {
        get
        {
            int val = 0;
            for (int i = 0, n = colorItems.Count; i < n; i++)
            {
                if (colorItems[i].isNew) val++;
            }
            return val;
        }
    }

    public void LoadLocal()
    {
        string localPicker = OfflineData.GetString(SaveString.COLOR_PICKER, "");
        if (!string.IsNullOrWhiteSpace(localPicker))
        {
            // Example: "0,3,5" yields IDs 0, 3 and 5, with duplicates skipped; a non-numeric entry
            // makes int.Parse throw.
            string[] colorIds = localPicker.Split(new char[] { ',' });
            int count = colorIds.Length;
            pickerItems.Clear();
            if (count > 0)
            {
                for (int j = 0; j < count; j++)
                {
                    this.AddColorIndexToPicker(int.Parse(colorIds[j]));
                }
            }
            else
            {
                AddColorIndexToPicker(0);
            }
        }
        else
        {
            pickerItems.Clear();
            // With nothing stored, the picker starts with color ID 0 alone.
            AddColorIndexToPicker(0);
        }
    }

    public void SaveLocal()
    {
        OfflineData.SetString(SaveString.COLOR_PICKER, GetPickerItemString());
    }

    private string GetPickerItemString()
    {
        string localPicker = String.Empty;
        for (int i = 0, count = pickerItems.Count; i < count; i++)
        {
            // Example: [0, 3, 5] becomes "0,3,5", and an empty list gives an empty string.
            localPicker += (i == 0) ? pickerItems[i].ToString() : string.Format(",{0}", pickerItems[i]);
        }
        return localPicker;
    }

    public void ResetNewItem()
    {
        hasNewItem = false;
    }
    
    private void ForcePushToPicker(int colorIndex)
    {
        // Shifts every entry one place back, losing the last, then writes the new ID in front, so
        // [1,2,3,4] with 9 becomes [9,1,2,3]. An empty list throws at index 0.
        for (int i = pickerItems.Count-1; i > 0; i--)
        {
            pickerItems[i] = pickerItems[i - 1];
        }
        pickerItems[0] = colorIndex;
    }

    /// <summary>
    /// Check Color item in PickerList
    /// </summary>
    /// <param name="colorIndex">Color index in ColorItemList</param>
    /// <returns>True/False</returns>
    public bool IsInPickerList(int colorIndex)
    {
        return pickerItems.Contains(colorIndex);
    }

    /// <summary>
    /// Check Count, it was so larger MAX_PICKER_COLORS?
    /// </summary>
    /// <returns>true/false</returns>
    public bool CanPickMoreColor()
    {
        return pickerItems.Count < MAX_PICKER_COLORS;
    }

    /// <summary>
    /// Add color to PickerList
    /// </summary>
    /// <param name="index">Color index in ColorItemList</param>
    public void AddColorIndexToPicker(int index)
    {
        if (!pickerItems.Contains(index))
        {
            pickerItems.Add(index);
        }
    }

    /// <summary>
    /// Remove color from PickerList
    /// </summary>
    /// <param name="colorIndex">Color index in ColorItemList</param>
    public void RemoveColorIndexFromPicker(int colorIndex)
    {
        if (pickerItems.Contains(colorIndex))
        {
            pickerItems.Remove(colorIndex);
        }
    }

    public ColorItem GetColorItemFromColorID(int ID)
    {
        for (int i = 0, n = colorItems.Count; i < n; i++)
        {
            if (colorItems[i].ID == ID) return colorItems[i];
        }
        return null;
    }

    public ColorItem GetColorItemFromPickerIndex(int index)
    {
        // Throws if the slot is out of range or its ID is missing from colorItems, because -1 is
        // then used as an index.
        return colorItems[GetColorIndexFromColorID(pickerItems[index])];
    }

    public int GetColorIndexFromColorID(int ID)
    {
        for (int i = 0, n = colorItems.Count; i < n; i++)
        {
            if (colorItems[i].ID == ID) return i;
        }
        return -1;
    }

    public int GetColorIndexFromPicker(int index)
    {
        for (int i = 0, n = colorItems.Count; i < n; i++)
        {
            // Returns the ID held in that slot when a color with that ID exists, otherwise -1.
            if (colorItems[i].ID == pickerItems[index]) return colorItems[i].ID;
        }
        return -1;
    }

    public void TriggerTutorialRewarded()
    {
        unlockedItem.type = RewardType.HEARTS;
        unlockedItem.value = GameSettings.TutorialRewarded.ToString();
        SingletonPersistent<UIManager>.Instance.PushPopUp(MenuType.POPUP_UNLOCKED);
    }
}

public class UnlockItem
{
    /// <summary>
    /// Hex color string for COLOR rewards, or the heart amount as text for HEARTS rewards.
    /// </summary>
    public string value;
    public RewardType type;
    public int itemIndex;
}

[Serializable]
public class ColorItem
{
    public string name;
    /// <summary>
    /// Identifier stored in SaveGameData.ColorIndex and in the picker list, independent of the
    /// color's position in the list.
    /// </summary>
    public int ID;
    public Color color;
    public TargetGroup targetGroup;
    public int targetAmount;
    public bool isNew;
    public Material material;
    public Texture2D texture;
}
