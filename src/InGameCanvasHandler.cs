/*
 * Plays the end-of-round overlay and routes what follows it. A result sends a tracking event and
 * triggers either the "Correct" animation or, when the round has a cinematic, the item reveal
 * "Show". The animator's end callback then either raises EndProgressEvent or fades to the
 * cinematic menu. The entrance path fades in, switches camera and fades out before pushing the
 * in-game menu, and these nested fades work because Transition clears its busy flag before running
 * a callback.
 */
using CyreVex.SDK;
using CyreVex.Utilities;
using UnityEngine;
using UnityEngine.UI;
public class InGameCanvasHandler : MonoBehaviour
{
    public GameObject CanvasIG;
    public Animator IGAnimator;
    public StringEvent CinematicEvent;
    public BasicEvent SwitchCamera;
    public BasicEvent EndProgressEvent;
    public Image finalItem;

    public RoundInfo roundInfo;

    private void Awake()
    {
        // Hooks OnEndAnimation into the animator's event delegate so the animation reports when it
        // ends.
        IGAnimator.GetComponent<AnimationEventDelegate>().callback = OnEndAnimation; //Set CallBack: OnEndAnimation
        CanvasIG.SetActive(false);
    }

    public void OnResultRaise(bool result)
    {
        // Level numbers are one-based in tracking, so CurrentLevel 0 sends "completed_level_1".
        var levelName = "completed_level_" + (roundInfo.CurrentLevel + 1);
        TrackingManager.Instance.SendEvent(levelName);
        if (string.IsNullOrWhiteSpace(roundInfo.GetCurrentCinematicValue()))
        {
            ShowAnimation("Correct");
            //Add haptic feedback
            HapticFeedback.Generate(UIFeedbackType.Success);
        }
        else
        {
            // SetNativeSize resizes the image to the round's item sprite.
            finalItem.sprite = roundInfo.GetCurrentItemSprite();
            finalItem.SetNativeSize();
            ShowAnimation("Show");
            //Add haptic feedback
            HapticFeedback.Generate(UIFeedbackType.Success);
        }
    }

    public void ShowAnimation(string trigger)
    {
        CanvasIG.gameObject.SetActive(true);
        IGAnimator.SetTrigger(trigger);
    }

    public void OnEndEntranceAnimation()
    {
        Transition.Instance.TriggerTransitionIn(() =>
        {
            //Switch Camera
            SwitchCamera.Raise();
            Transition.Instance.TriggerTransitionOut(() =>
            {
                //UI
                UIManager.Instance.PushMenu(MenuType.MENU_INGAME);
            });
        });
    }

    public void OnEndAnimation()
    {

        // The branch depends on the animator's current state on layer 0; any state other than
        // "Correct" takes the cinematic route.
        if(IGAnimator.GetCurrentAnimatorStateInfo(0).IsName("Correct"))
        {
            IGAnimator.ResetTrigger("Correct");

            CanvasIG.gameObject.SetActive(false);

            EndProgressEvent.Raise();
        }
        else
        {
            Transition.Instance.TriggerTransitionIn(() =>
            {
                CanvasIG.SetActive(false);
                // The cinematic is raised only after the menu push completes, and then the screen
                // fades out over 0.2 seconds.
                UIManager.Instance.PushMenu(MenuType.MENU_CINEMATIC, () =>
                {
                    CinematicEvent.Raise(roundInfo.GetCurrentCinematicValue());
                    Transition.Instance.TriggerTransitionOut(null, 0.2f);
                });
            });
        }
    }
}
