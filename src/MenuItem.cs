/*
 * Base for every menu and popup. PlayShowAnimation and PlayHideAnimation set the Animator triggers
 * and mark the menu as in transition. The OnStart hooks raise the push or pop event with the
 * menu's type, and the OnEnd hooks clear the transition flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuItem : MonoBehaviour
{
    /// <summary>
    /// Set by the Play methods and cleared only by the OnEnd hooks. If those hooks never run, the
    /// flag stays set and handlers such as MainMenu.OnPlayButton keep ignoring input.
    /// </summary>
    protected bool isInMenuTransision = false;
    protected Animator animator;

    protected MenuTypeEvent pushMenuEvent;
    protected MenuTypeEvent popMenuEvent;

    private bool isStart = false;
    public bool IsStart => isStart;

    public virtual void Awake()
    {
        animator = GetComponent<Animator>();
    }

    public virtual void Start()
    {
        isStart = true;
    }

    public virtual bool IsInAnimation()
    {
        return isInMenuTransision;
    }

    public virtual MenuType GetMenuType()
    {
        return MenuType.MENU_DEFAULT;
    }

    public virtual void SetPushMenuEvent(MenuTypeEvent pushEvent)
    {
        this.pushMenuEvent = pushEvent;
    }

    public virtual void SetPopMenuEvent(MenuTypeEvent popEvent)
    {
        this.popMenuEvent = popEvent;
    }

    public virtual void PlayShowAnimation()
    {
        if (animator != null)
            animator.SetTrigger("Show");

        // The flag is set even when there is no Animator, so the matching OnEnd hook still has to
        // run.
        isInMenuTransision = true;
    }

    public virtual void OnStartPlayingAnimShow()
    {
        if (pushMenuEvent != null)
            pushMenuEvent.Raise(GetMenuType());
    }

    public virtual void OnEndPlayingAnimShow()
    {
        isInMenuTransision = false;
    }

    public virtual void PlayHideAnimation()
    {
        if (animator != null)
            animator.SetTrigger("Hide");

        isInMenuTransision = true;
    }

    public virtual void OnStartPlayingAnimHide()
    {
        if (popMenuEvent != null)
            popMenuEvent.Raise(GetMenuType());
    }

    public virtual void OnEndPlayingAnimHide()
    {
        isInMenuTransision = false;
    }

    public virtual void OnMenuFocus()
    {

    }

    public virtual void OnMenuDefocus()
    {
        
    }
}
