/*
 * A ScriptableObject event that passes an int to every registered listener. Each listener is added
 * only once, and Raise walks the list from the end, so a listener that removes itself while
 * responding does not cause another listener to be skipped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(fileName = "IntEvent", menuName = "Cyrevex/Events/IntEvent")]
public class IntEvent : ScriptableObject
{
    private readonly List<IntEventListener> eventListeners = 
        new List<IntEventListener>();

    public void Raise(int value)
    {
        for (int i = eventListeners.Count - 1; i >= 0; i--)
            eventListeners[i].OnEventRaised(value);
    }

    public void RegisterListener(IntEventListener listener)
    { 
        if (!eventListeners.Contains(listener))
            eventListeners.Add(listener);
    }

    public void UnregisterListener(IntEventListener listener)
    { 
        if (eventListeners.Contains(listener))
            eventListeners.Remove(listener);
    }
}
