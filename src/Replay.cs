/*
 * Keeps the recording indicator and the replay button hidden, hiding both on every enable and
 * again in Start.
 */
using System;
using System.Collections;
using CyreVex.SDK;
using UnityEngine;
using UnityEngine.UI;

public class Replay: MonoBehaviour {
    public GameObject objRec;
    public GameObject objReplayButton;
    private String lastError = "";

    private bool	isWaitingReview;

    private void OnEnable()
    {
        objRec.SetActive(false);
        objReplayButton.SetActive(false);
    }

    void checkRecording() {
	}

	IEnumerator Start () 
	{
		objRec.SetActive(false);
        objReplayButton.SetActive(false);
		
		yield return null;
	}

	public void OnRec ()
	{
	}

	void Update () {
		checkRecording();
	}
}
