/*
 * A two-state button. SetEnable picks a color and an icon for the active or inactive state, and a
 * press is forwarded to pressedAction.
 */
using UnityEngine.UI;
using System;
using UnityEngine;

[RequireComponent(typeof(Button))]
public class CustomizeButton : MonoBehaviour
{
    /// <summary>
    /// The values are used as indexes into statusIcon and statusColor: ACTIVE is 0 and INACTIVE is
    /// 1.
    /// </summary>
    public enum BUTTON_STATUS
    {
        ACTIVE, INACTIVE
    }

    public Image CustomButton;
    public Image ButtonIcon;
    public bool forceNativeSize;

    /// <summary>
    /// Each array needs at least two entries, one for each BUTTON_STATUS, because SetEnable indexes
    /// them by status.
    /// </summary>
    public Sprite[] statusIcon;
    public Color[] statusColor;

    private bool enable;

    public Action<CustomizeButton> pressedAction;

    public bool Enabled { get { return enable; } }

    public void SetEnable(bool enable)
    {
        this.enable = enable;

        // For example, SetEnable(false) gives status 1, so the second color and the second icon
        // are applied.
        int status = enable ? (int)BUTTON_STATUS.ACTIVE : (int)BUTTON_STATUS.INACTIVE;

        // Either image may be left unassigned. The null checks skip whichever visual is missing.
        if (CustomButton != null)
        {
            CustomButton.color = statusColor[status];
        }
        if (ButtonIcon != null)
        {
            ButtonIcon.sprite = statusIcon[status];
            if (forceNativeSize) { ButtonIcon.SetNativeSize(); }
        }
    }

    public void OnButtonPressed()
    {
        if (pressedAction != null)
        {
            pressedAction(this);
        }
    }
}
