/*
 * Moves to the result menu. OnEndAnimationSequence pushes it and raises SwitchCamera in the push
 * callback, while WaitForResultScreen pushes it after waitTime seconds.
 */
using CyreVex.Utilities;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameHandler : MonoBehaviour
{
    public float waitTime = 1f;
    public BasicEvent SwitchCamera;

    public void OnEndAnimationSequence()
    {
        UIManager.Instance.PushMenu(MenuType.MENU_RESULT, () => {
            SwitchCamera.Raise();
        });
    }

    private IEnumerator WaitForResultScreen()
    {
        yield return new WaitForSeconds(waitTime);
        UIManager.Instance.PushMenu(MenuType.MENU_RESULT);
    }
}
