/*
 * Reward popup that fills in, as its show animation starts, either a new color or a heart bonus,
 * based on shopData.unlockedItem. For colors, the value is read as an HTML color string and tints
 * the item's texture. For hearts, the value is shown as "+N". Collecting credits only hearts, and
 * then closes the popup.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PopupUnlocked : PopupItem {
    public ShopData shopData;
    public SaveGameData gameData;

    [Space]
    public TextMeshProUGUI Title;
    [Space]
    public GameObject HeartGroup;
    public TextMeshProUGUI plusHearts;

    [Space]
    public GameObject ColorGroup;
    public RawImage ColorItem;

    public override MenuType GetMenuType()
    {
        return MenuType.POPUP_UNLOCKED;
    }

    public override void OnStartPlayingAnimShow()
    {
        base.OnStartPlayingAnimShow();
        InitUnlockedItem();
    }

    void InitUnlockedItem()
    {
        switch (shopData.unlockedItem.type)
        {
            case RewardType.COLOR:
                Title.text = Localization.GetTextWithID("NEW_COLOR_UNLOCKED");
                HeartGroup.SetActive(false);
                ColorGroup.SetActive(true);

                Color color;
                // The color is applied only if the value parses as an HTML color; otherwise the
                // image keeps its previous tint.
                if (ColorUtility.TryParseHtmlString(shopData.unlockedItem.value, out color))
                {
                    ColorItem.color = color;
                }
                // itemIndex indexes the full colorItems list, VIP items included, to get the
                // texture.
                ColorItem.texture = shopData.colorItems[shopData.unlockedItem.itemIndex].texture;
                break;
            case RewardType.HEARTS:
                Title.text = Localization.GetTextWithID("TUTORIAL_REWARDED");
                HeartGroup.SetActive(true);
                ColorGroup.SetActive(false);

                plusHearts.text = string.Format("+{0}", shopData.unlockedItem.value);
                break;
        }
    }

    public void OnCollectButtonPressed()
    {
        if(shopData.unlockedItem.type == RewardType.HEARTS)
        {
            // int.Parse throws if the heart value is not an integer; color rewards grant nothing
            // here.
            gameData.AddHearts(int.Parse(shopData.unlockedItem.value));
        }

        OnCloseButton();
    }
}
