/*
 * After OnIntroFinish shows the touch prompt, the first touch-down leaves the intro. It shows the
 * banner, pushes the in-game menu, preloads the level scene and destroys the intro's parent
 * object.
 */
using TMPro;
using UnityEngine;

public class IntroScreen: MonoBehaviour
{
    public TextMeshProUGUI touchToContinue;
    private bool isIntroFinish;

    public void OnIntroFinish()
    {
        isIntroFinish = true;
        touchToContinue.gameObject.SetActive(true);
    }

    public void OnFadingOut()
    {
        CyreVex.Utilities.SingletonPersistent<ISMediation>.Instance.ShowBanner();
        CyreVex.Utilities.SingletonPersistent<UIManager>.Instance.PushMenu(MenuType.MENU_INGAME);
        
		CyreVex.Utilities.SingletonMonoBehavior<LevelSpawner>.Instance.PreloadScene();
        Destroy(transform.parent.gameObject);
    }

    private void Update()
    {
        // Touches before the intro finishes are ignored.
        if(isIntroFinish && InputWrapper.GetTouchDown(0))
        {
            OnFadingOut();
        }
    }
}
