/*
 * Invokes an assignable callback, if one is set, when OnEndAnimationCall runs.
 */
using System;
using UnityEngine;

public class AnimationEventDelegate : MonoBehaviour
{
    public Action callback;
    public void OnEndAnimationCall()
    {
        if(callback != null)
            callback();
    }
}
