/*
 * A component that registers with its AudioClipEvent while enabled and relays each raised clip to
 * the Response set in the inspector. Event must be assigned, because OnEnable and OnDisable call
 * it directly.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class UnityAudioClipEvent : UnityEvent<AudioClip> { }

public class AudioClipEventListener : MonoBehaviour
{
    [Tooltip("Event to register with.")]
    public AudioClipEvent Event;

    [Tooltip("Response to invoke when Event is raised.")]
    public UnityAudioClipEvent Response;

    private void OnEnable()
    {
        Event.RegisterListener(this);
    }

    private void OnDisable()
    {
        Event.UnregisterListener(this);
    }

    public void OnEventRaised(AudioClip value)
    {
        Response.Invoke(value);
    }
}
