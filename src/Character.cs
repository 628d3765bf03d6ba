/*
 * Drives a scene character: it plays its default animation whenever enabled. When
 * autoTriggerDialog is set, it also opens a localized dialog about the round's current item each
 * time the in-game menu gains focus. Awake attaches a listener to the shared MenuFocus event,
 * OnMenuFocus reacts only to MENU_INGAME, and closing the dialog pushes the drawing menu.
 */
using CyreVex;
using CyreVex.Utilities;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class Character : MonoBehaviour
{
    public string defaultTrigger = "idle";
    private RoundInfo roundInfo;

    public bool autoTriggerDialog;

    void Awake()
    {
        roundInfo = SingletonPersistent<SOHolder>.Instance.roundInfo;
        if (autoTriggerDialog)
        {
            // The listener is created at runtime, so its Response may be null and is filled in
            // before OnMenuFocus is added.
            var listener = gameObject.AddComponent<MenuTypeEventListener>();
            listener.Event = SingletonPersistent<SOHolder>.Instance.MenuFocus;
            listener.Event.RegisterListener(listener);
            if (listener.Response == null)
            {
                listener.Response = new UnityMenuTypeEvent();
            }
            listener.Response.AddListener(OnMenuFocus);
        }
    }

    void OnEnable()
    {
        GetComponent<Animator>().SetTrigger(defaultTrigger);
    }

    string ProcessContent(string content)
    {
        // For item "hot dog" the key is ITEM_HOT_DOG; its text, wrapped in a colour tag, fills the
        // {0} slot, and literal backslash-n pairs become line breaks.
        var item = "<color=#FF7A7A>" + Localization.GetTextWithID("ITEM_" + roundInfo.GetCurrentItemName().ToUpper().Replace(" ", "_")) + "</color>";
        return string.Format(content, item).Replace("\\n", "\n");
    }

    void TriggerDialog()
    {
        if (autoTriggerDialog)
        {
            Tutorial.Instance.StartAt(-1);
            var dialogContent = Localization.GetTextWithID("DIALOG_" + roundInfo.GetCurrentItemName().Trim().ToUpper().Replace(" ", "_"));
            Dialog.Instance.SetContent(ProcessContent(dialogContent), OnDialogDone);
            Dialog.Instance.Show(transform.position, false);
        }
    }

    void OnDialogDone()
    {
        UIManager.Instance.PushMenu(MenuType.MENU_DRAW, () => { UIManager.Instance.GetCurrentMenu().gameObject.GetComponent<MenuDraw>().UpdateContent(); });
    }

    public void OnMenuFocus(MenuType type)
    {
        if (type == MenuType.MENU_INGAME)
        {
            TriggerDialog();
        }
    }
}
