/*
 * A ScriptableObject event that passes an AudioClip to every registered listener. Each listener is
 * added only once, and Raise walks the list from the end, so a listener that removes itself during
 * its response does not cause another listener to be skipped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(fileName = "AudioClipEvent", menuName = "Cyrevex/Events/AudioClipEvent")]
public class AudioClipEvent : ScriptableObject
{
    private readonly List<AudioClipEventListener> eventListeners = 
        new List<AudioClipEventListener>();

    public void Raise(AudioClip value)
    {
        for (int i = eventListeners.Count - 1; i >= 0; i--)
            eventListeners[i].OnEventRaised(value);
    }

    public void RegisterListener(AudioClipEventListener listener)
    { 
        if (!eventListeners.Contains(listener))
            eventListeners.Add(listener);
    }

    public void UnregisterListener(AudioClipEventListener listener)
    { 
        if (eventListeners.Contains(listener))
            eventListeners.Remove(listener);
    }
}
