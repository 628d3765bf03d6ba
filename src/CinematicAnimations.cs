/*
 * Forwards two end-of-animation calls to the matching events on the persistent SOHolder, so
 * listeners elsewhere can react.
 */
using CyreVex.Utilities;

public class CinematicAnimations : UnityEngine.MonoBehaviour
{
    public void OnEndAnimationSequence()
    {
        SingletonPersistent<SOHolder>.Instance.EndAnimationSequencesEvent.Raise();
    }

    public void OnEndEntranceAnimation()
    {
        SingletonPersistent<SOHolder>.Instance.EndEntranceAnimationEvent.Raise();
    }
}
