/*
 * Singleton full-screen fade. TriggerTransitionIn fades the Screen image to opaque and
 * TriggerTransitionOut fades it clear; each then calls the optional callback. Only one fade can
 * run at a time, and a request made while one runs is dropped with a warning.
 */
using System;
using System.Collections;
using CyreVex.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class Transition : SingletonMonoBehavior<Transition> {
	private bool isInTransition = false;
    public float fadeTime = 1f;
    
	public Image Screen;

	public override void Awake()
	{
		base.Awake();
		Screen.canvasRenderer.SetAlpha(0f);
	}

	public bool IsInTransition
	{
		get
		{
			return isInTransition;
		}
	}

	public void TriggerTransitionIn(Action callback = null, float speed = -1)
	{
        if(!isInTransition)
        {
		    StartCoroutine(StartTransitionIn(callback, speed));
        }
        else
        {
            CyreVex.Logger.Warning("You should not call TriggerTransitionIn when transition progress is running, bro!");
        }
	}

	public void TriggerTransitionOut(Action callback = null, float speed = -1)
	{
        if(!isInTransition)
        {
			StartCoroutine(StartTransitionOut(callback, speed));
        }
        else
        {
            CyreVex.Logger.Warning("You should not call TriggerTransitionOut when transition progress is running, bro!");
        }
	}

	IEnumerator StartTransitionIn(Action callback, float speed = -1)
	{
		isInTransition = true;

		// The Screen object may be inactive, so it is switched on before fading in.
		if (!Screen.gameObject.activeSelf)
		{
			Screen.gameObject.SetActive(true);
		}
        
        // -1 means use fadeTime; any other value is the fade duration in seconds.
        if(speed == -1)
        {
            speed = fadeTime;
        }
        
		Screen.CrossFadeAlpha(1f, speed, true);
		yield return new WaitForSeconds(speed);
		// The flag clears before the callback runs so the callback can start the next fade, as
		// chained in-then-out sequences do.
		isInTransition = false;
		if (callback != null)
		{
			callback();
		}
	}

	IEnumerator StartTransitionOut(Action callback, float speed = -1)
	{
		isInTransition = true;
        
        if(speed == -1)
        {
            speed = fadeTime;
        }

		Screen.CrossFadeAlpha(0f, speed, true);
		yield return new WaitForSeconds(speed);

		isInTransition = false;
		if (callback != null)
		{
			callback();
		}
	}
}
