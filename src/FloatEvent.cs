/*
 * A ScriptableObject event that passes a float to every registered listener. Each listener is
 * added only once, and Raise walks the list from the end, so a listener that removes itself during
 * its response does not cause another listener to be skipped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(fileName = "FloatEvent", menuName = "Cyrevex/Events/FloatEvent")]
public class FloatEvent : ScriptableObject
{
    private readonly List<FloatEventListener> eventListeners = 
        new List<FloatEventListener>();

    public void Raise(float value)
    {
        for (int i = eventListeners.Count - 1; i >= 0; i--)
            eventListeners[i].OnEventRaised(value);
    }

    public void RegisterListener(FloatEventListener listener)
    { 
        if (!eventListeners.Contains(listener))
            eventListeners.Add(listener);
    }

    public void UnregisterListener(FloatEventListener listener)
    { 
        if (eventListeners.Contains(listener))
            eventListeners.Remove(listener);
    }
}
