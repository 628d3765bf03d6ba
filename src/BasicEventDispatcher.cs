/*
 * Raises the assigned BasicEvent when OnTriggerEvent is called, and does nothing if none is
 * assigned.
 */
using UnityEngine;

public class BasicEventDispatcher : MonoBehaviour
{
    public BasicEvent RaiseEvent;

    public void OnTriggerEvent()
    {
        if (RaiseEvent != null)
        {
            RaiseEvent.Raise();
        }
    }
}
