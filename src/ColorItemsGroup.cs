/*
 * Shows the non-VIP color items of the shop as a grid of pooled ShopItem views and lets the player
 * add or remove unlocked colors from the color picker. Awake creates one view per non-VIP item
 * once, and each OnEnable clears the new-item flags and calls Refresh. Refresh lays out the items
 * with unlocked ones first and locked ones after, and fills colorItems in the same order so that
 * each index in it matches the same index in items. Clicking a locked item shows its unlock
 * progress in the side panel. Disabling the group writes the first picker color into the save
 * data.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class ColorItemsGroup : MonoBehaviour
{
    public ShopData shopData;
    public SaveGameData gameData;

    public GameObject shopItemPrefab;
    public Transform Content;

    [Space]
    public GameObject LockedGroup;
    public GameObject UnlockedGroup;

    [Space]
    public TextMeshProUGUI progressDescription;
    public ProgressBar progressBar;
    public TextMeshProUGUI progressText;

    /// <summary>
    /// Filled by Refresh in display order, so colorItems[i] is the data behind items[i];
    /// SetLockedInfo depends on this pairing.
    /// </summary>
    ColorItem[] colorItems;
    List<ShopItem> items = new List<ShopItem>();
    /// <summary>
    /// Set by UpdateItemInfo to the view whose ID matches the saved color, then moved by clicks; if
    /// no ID matches during a refresh, it keeps its earlier value.
    /// </summary>
    ShopItem selectedItem;

    public GameObject objInvite;
    public GameObject objSend;
    public GameObject objVip;
    public RectTransform rectTransform;

    void Awake()
    {
        InitPools();
    }

    void InitPools()
    {
        // The views persist across enables, so the pool is built only once; later calls return
        // without creating duplicates.
        if (items.Count > 0)
        {
            return;
        }
        // Sized to the number of non-VIP items, which equals the number of views created below, so
        // Refresh can fill every slot.
        colorItems = new ColorItem[shopData.colorItems.FindAll(c => c.targetGroup != TargetGroup.VIP_MEMBER).Count];

        for (int i = 0, cnt = shopData.colorItems.Count; i < cnt; i++)
        {
            if (shopData.colorItems[i].targetGroup != TargetGroup.VIP_MEMBER)
            {
                ShopItem item = Instantiate(shopItemPrefab).GetComponent<ShopItem>();
                // Passing false keeps the prefab's local layout values instead of preserving its
                // world position under the new parent.
                item.transform.SetParent(Content, false);
                items.Add(item);
            }
        }
    }

    /// <summary>
    /// Pushes one ColorItem's data into the view at the given display index and marks it selected
    /// when its ID equals the saved ColorIndex.
    /// </summary>
    void UpdateItemInfo(int index, ColorItem colorItem, bool isLocked)
    {
        ShopItem item = items[index];
        bool isSelected = false;

        item.SetColor(colorItem.color);
        item.SetTexture(colorItem.texture);
        item.SetIndex(colorItem.ID);
        item.SetChosen(shopData.IsInPickerList(colorItem.ID));
        item.SetVIP(colorItem.targetGroup == TargetGroup.VIP_MEMBER);

        isSelected = (colorItem.ID == gameData.ColorIndex);
        item.SetSelected(isSelected);

        item.SetLocked(isLocked);
        item.SetNewItem(colorItem.isNew);

        // Assigned, not added, so repeated refreshes keep one click handler per view.
        item.ButtonClicked = OnShopItemClicked;

        // The new badge has already been set from the old value above, so clearing the flag on the
        // data shows the badge for this display only.
        colorItem.isNew = false;

        if (isSelected)
        {
            selectedItem = item;
        }
    }

    void OnShopItemClicked(ShopItem item)
    {
        // Clicking the current selection skips the highlight swap and panel toggling, but still
        // runs the picker logic below.
        if (selectedItem != item)
        {
            if (selectedItem != null)
            {
                selectedItem.SetSelected(false);
            }

            item.SetSelected(true);
            UnlockedGroup.SetActive(!item.IsLocked());
            LockedGroup.SetActive(item.IsLocked());

            selectedItem = item;
        }

        if (!item.IsLocked())
        {
            // A color is removed only while the picker holds more than one; otherwise it is added
            // only if the picker still has room.
            if (item.IsChosen() && shopData.ColorPickerCount > 1)
            {
                item.SetChosen(false);
                shopData.RemoveColorIndexFromPicker(item.ID);
            }
            else if (shopData.CanPickMoreColor())
            {
                shopData.AddColorIndexToPicker(item.ID);
                item.SetChosen(true);
            }
            item.SetNewItem(false);
        }
        else
        {
            // items and colorItems share indices after Refresh, so the view's position finds its
            // data.
            SetLockedInfo(items.IndexOf(item));
        }
    }

    void OnDisable()
    {
        // Whatever sits first in the picker when the shop closes becomes the saved active color.
        gameData.SetColor(shopData.GetColorIndexFromPicker(0));
    }

    /// <summary>
    /// Fills the locked panel for the item at a display index: it hides all three target icons,
    /// then shows the one that matches the item's target group.
    /// </summary>
    void SetLockedInfo(int index)
    {
        objInvite.SetActive(false);
        objSend.SetActive(false);
        objVip.SetActive(false);
        ColorItem colorItem = colorItems[index];
        rectTransform.gameObject.SetActive(true);

        // These groups show an icon beside the bar, so the bar is narrowed to 420 instead of 715;
        // for VIP the bar is hidden and only the VIP icon shows.
        if (colorItem.targetGroup == TargetGroup.INVITE_FRIEND || colorItem.targetGroup == TargetGroup.SEND_GIFT || colorItem.targetGroup == TargetGroup.VIP_MEMBER)
        {
            rectTransform.sizeDelta = new Vector2(420, 55);
            progressBar.MaxWidth = 420;
            switch (colorItem.targetGroup)
            {
                case TargetGroup.INVITE_FRIEND:
                    objInvite.SetActive(true);
                    break;
                case TargetGroup.SEND_GIFT:
                    objSend.SetActive(true);
                    break;
                case TargetGroup.VIP_MEMBER:
                    rectTransform.gameObject.SetActive(false);
                    objVip.SetActive(true);
                    break;
            }
        }
        else
        {
            rectTransform.sizeDelta = new Vector2(715, 55);
            progressBar.MaxWidth = 715;
        }

        int progress = gameData.GetTargetProgress(colorItem.targetGroup);

        // The localization key is "TARGET_" plus the enum name, and its text receives the target
        // amount as argument {0}.
        progressDescription.text = string.Format(Localization.GetTextWithID("TARGET_" + colorItem.targetGroup.ToString()), colorItem.targetAmount);
        // Multiplying by 1f forces float division: with progress 3 and a target of 5 the bar gets
        // 0.6 and the label reads "3/5".
        progressBar.SetProgress(progress * 1f / colorItem.targetAmount);
        progressText.text = string.Format("{0}/{1}", progress, colorItem.targetAmount);
    }

    void OnEnable()
    {
        // Runs before Refresh, so the new-item flags are reset before the views are filled.
        shopData.ResetNewItem();
        Refresh();
    }

    public void Refresh()
    {
        // Shared write index for both passes, so unlocked items take the first slots and locked
        // items follow in their shop order.
        int start = 0;
        for (int i = 0, cnt = shopData.colorItems.Count; i < cnt; i++)
        {
            if (shopData.colorItems[i].targetGroup != TargetGroup.VIP_MEMBER)
            {
                ColorItem colorItem = shopData.colorItems[i];
                // An item counts as unlocked once its target group's progress reaches
                // targetAmount; the second pass takes exactly the items this test rejects.
                if (gameData.GetTargetProgress(colorItem.targetGroup) >= colorItem.targetAmount)
                {
                    colorItems[start] = colorItem;
                    UpdateItemInfo(start++, colorItem, false);
                }
            }
        }

        for (int i = 0, cnt = shopData.colorItems.Count; i < cnt; i++)
        {
            if (shopData.colorItems[i].targetGroup != TargetGroup.VIP_MEMBER)
            {
                ColorItem colorItem = shopData.colorItems[i];
                if (gameData.GetTargetProgress(colorItem.targetGroup) < colorItem.targetAmount)
                {
                    colorItems[start] = colorItem;
                    UpdateItemInfo(start++, colorItem, true);
                }
            }
        }
        // Every refresh reopens the unlocked panel, so a locked panel from an earlier click does
        // not carry over.
        UnlockedGroup.SetActive(true);
        LockedGroup.SetActive(false);
    }
}
