/*
 * A component that registers with its FloatEvent while enabled and relays each raised value to its
 * inspector-set Response. Event must be assigned, because OnEnable and OnDisable call it directly.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class UnityFloatEvent : UnityEvent<float> { }

public class FloatEventListener : MonoBehaviour
{
    [Tooltip("Event to register with.")]
    public FloatEvent Event;

    [Tooltip("Response to invoke when Event is raised.")]
    public UnityFloatEvent Response;

    private void OnEnable()
    {
        Event.RegisterListener(this);
    }

    private void OnDisable()
    {
        Event.UnregisterListener(this);
    }

    public void OnEventRaised(float value)
    {
        Response.Invoke(value);
    }
}
