/*
 * Switches between the main camera and a separate cinematic camera while an Animator plays
 * cinematics requested through shared events. Awake creates listener components that route
 * SOHolder's CinematicEvent, SwitchCamera and SkipCinematic to OnTriggerCinematic, OnSwitchCamera
 * and OnSkipButtonPressed. The main camera is captured in Start, so the cinematic handlers rely on
 * Start having run first.
 */
using CyreVex.SDK;
using CyreVex.Utilities;
using UnityEngine;
using UnityEngine.Events;

public class CinematicController : SingletonMonoBehavior<CinematicController>
{
    public Animator animator;
    public Camera cinematicCamera;

    private Camera saveMainCamera;
    private string triggerValue;
    
    
    public override void Awake()
    {
        base.Awake();
        // The cinematic camera stays hidden until a cinematic is triggered.
        cinematicCamera.gameObject.SetActive(false);
        InitListeners();
    }

    private void InitListeners()
    {
        var stringListener = gameObject.AddComponent<StringEventListener>();
        stringListener.Event = SingletonPersistent<SOHolder>.Instance.CinematicEvent;
        stringListener.Event.RegisterListener(stringListener);
        // A freshly added component may have no UnityEvent yet, so one is created before the
        // handler is added.
        if (stringListener.Response == null)
            stringListener.Response = new UnityStringEvent();
        stringListener.Response.AddListener(OnTriggerCinematic);

        var basicListener = gameObject.AddComponent<BasicEventListener>();
        basicListener.Event = SingletonPersistent<SOHolder>.Instance.SwitchCamera;
        basicListener.Event.RegisterListener(basicListener);
        if (basicListener.Response == null)
            basicListener.Response = new UnityEvent();
        basicListener.Response.AddListener(OnSwitchCamera);

        var skipListener = gameObject.AddComponent<BasicEventListener>();
        skipListener.Event = SingletonPersistent<SOHolder>.Instance.SkipCinematic;
        skipListener.Event.RegisterListener(skipListener);
        if (skipListener.Response == null)
            skipListener.Response = new UnityEvent();
        skipListener.Response.AddListener(OnSkipButtonPressed);
    }

    private void Start()
    {
        saveMainCamera = Camera.main;
    }

    public void OnSkipButtonPressed()
    {
        SingletonPersistentAutoCreate<TrackingManager>.Instance.SendEvent(EventsDef.PRESS_SKIP_CINEMATIC, triggerValue);

        // Disabling the Animator halts the cinematic, and OnTriggerCinematic re-enables it next
        // time. The cameras are not swapped back here.
        animator.enabled = false;
    }
    
    public void OnTriggerCinematic(string triggerValue)
    {
        if (!animator.enabled)
        {
            animator.enabled = true;
        }
        animator.SetTrigger(triggerValue);
        // The trigger name is kept so that a later skip can report which cinematic was skipped.
        this.triggerValue = triggerValue;
        saveMainCamera.gameObject.SetActive(false);
        cinematicCamera.gameObject.SetActive(true);
    }

    public void OnSwitchCamera()
    {
        saveMainCamera.gameObject.SetActive(true);
        cinematicCamera.gameObject.SetActive(false);
    }
}
