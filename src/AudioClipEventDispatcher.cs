/*
 * Forwards a clip to the assigned AudioClipEvent; with none assigned, the call does nothing.
 */
using UnityEngine;

public class AudioClipEventDispatcher : MonoBehaviour
{
    public AudioClipEvent RaiseEvent;

    public void OnTriggerEvent(AudioClip clip)
    {
        if (RaiseEvent != null)
        {
            RaiseEvent.Raise(clip);
        }
    }
}
