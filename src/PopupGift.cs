/*
 * Picks one tab of the gift popup on each enable. With gifts pending, the inbox tab and content
 * show under the get-hearts title; otherwise the gift tab and content show under the send-hearts
 * title.
 */
using CyreVex;
using CyreVex.Utilities;
using TMPro;
using UnityEngine;

public class PopupGift : PopupItem
{
    [Space]
    public TabButton GiftTabButton;
    public TabButton InboxTabButton;

    public GameObject GiftContent;
    public GameObject InboxContent;

    public TextMeshProUGUI lbTitle;

    public override MenuType GetMenuType()
    {
        return MenuType.POPUP_GIFT;
    }

    public void OnEnable()
    {
        bool hasGift = SingletonPersistent<Messenger>.Instance.GiftCount > 0;
        GiftTabButton.SetActive(!hasGift);
        GiftContent.SetActive(!hasGift);

        InboxTabButton.SetActive(hasGift);
        InboxContent.SetActive(hasGift);

        // GiftContent was just set to !hasGift, so this branch depends only on whether gifts are
        // pending.
        if (GiftContent.activeSelf)
        {
            OnSendHeart();
        }
        else
        {
            OnGetHeart();
        }
    }

    public void OnGetHeart()
    {
        lbTitle.text = Localization.GetTextWithID("UI_GET_HEARTS");
    }

    public void OnSendHeart()
    {
        lbTitle.text = Localization.GetTextWithID("UI_SEND_HEARTS");
    }
}
