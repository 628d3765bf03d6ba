/*
 * Forwards a value to the assigned FloatEvent; with none assigned, the call does nothing.
 */
using UnityEngine;

public class FloatEventDispatcher : MonoBehaviour
{
    public FloatEvent RaiseEvent;
    
    public void OnTriggerEvent(float value)
    {
        if (RaiseEvent != null)
        {
            RaiseEvent.Raise(value);
        }
    }
}
