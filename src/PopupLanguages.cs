/*
 * Language picker. Awake creates one button per entry in languageData.infos, in the same order, so
 * a button's list index is also its language's index. Button states are synced to the current
 * language in Start and on later enables. Picking another language loads it, then, under a screen
 * transition, closes the popup and resets all UI.
 */
using CyreVex;
using CyreVex.Utilities;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupLanguages : PopupItem
{
    [Space]
    public LanguageData languageData;
    public GameObject LanguagePref;
    public Transform Content;

    /// <summary>
    /// Parallel to languageData.infos; UpdateButtons and OnButtonClick rely on the indexes
    /// matching.
    /// </summary>
    private List<CustomizeButton> buttons = new List<CustomizeButton>();
    private bool isStarted = false;
    private int activeIndex = -1;


    public override MenuType GetMenuType()
    {
        return MenuType.POPUP_LANGUAGE;
    }

    public override void Start()
    {
        base.Start();

        isStarted = true;
        UpdateButtons();
    }

    public override void Awake()
    {
        base.Awake();
        InitLanguages();
    }

    private void OnEnable()
    {
        // On first activation Unity calls OnEnable before Start, and Start does that first sync,
        // so this call is skipped until then.
        if (!isStarted)
        {
            return;
        }

        UpdateButtons();
    }

    private void InitLanguages()
    {
        // Keeps the buttons from being built a second time.
        if (buttons.Count > 0)
        {
            return;
        }

        CustomizeButton language = null;
        for (int i = 0, size = languageData.infos.Count; i < size; i++)
        {
            language = Instantiate(LanguagePref).GetComponent<CustomizeButton>();
            language.transform.SetParent(Content, false);
            // Both status slots get the same language sprite.
            language.statusIcon = new Sprite[2];
            language.statusIcon[0] = languageData.infos[i].sprite;
            language.statusIcon[1] = languageData.infos[i].sprite;
            language.pressedAction = OnButtonClick;
            buttons.Add(language);
        }
    }

    private void UpdateButtons()
    {
        for (int i = 0, size = buttons.Count; i < size; i++)
        {
            // Enables only the button whose language name equals the current language; activeIndex
            // keeps the last match.
            buttons[i].SetEnable(SingletonPersistent<Localization>.Instance.CurrentLanguage.Equals(languageData.infos[i].Name));
            if (buttons[i].Enabled)
            {
                activeIndex = i;
            }
        }
    }

    private void OnButtonClick(CustomizeButton button)
    {
        int index = buttons.IndexOf(button);
        // Ignores buttons that are not in the list and the language that is already active.
        if (index != -1 && activeIndex != index)
        {
            activeIndex = index;
            SingletonPersistent<Localization>.Instance.LoadLanguage(languageData.infos[index].Name);

            // The order matters: the screen is covered first, then the popup closes, the UI
            // resets, and only then is the transition revealed.
            SingletonMonoBehavior<Transition>.Instance.TriggerTransitionIn(() =>
              {
                  SingletonPersistent<UIManager>.Instance.PopPopup(false, () =>
                  {
                      SingletonPersistent<UIManager>.Instance.ResetAllUI(() =>
                      {
                          SingletonMonoBehavior<Transition>.Instance.TriggerTransitionOut();
                      });
                  });
              });
        }
    }
}
