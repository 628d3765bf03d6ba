/*
 * A component that registers with its IntEvent while enabled and relays each raised value to its
 * Response. Event must be assigned, because OnEnable and OnDisable call it directly.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class UnityIntEvent : UnityEvent<int> { }

public class IntEventListener : MonoBehaviour
{
    [Tooltip("Event to register with.")]
    public IntEvent Event;

    [Tooltip("Response to invoke when Event is raised.")]
    public UnityIntEvent Response;

    private void OnEnable()
    {
        Event.RegisterListener(this);
    }

    private void OnDisable()
    {
        Event.UnregisterListener(this);
    }

    public void OnEventRaised(int value)
    {
        Response.Invoke(value);
    }
}
