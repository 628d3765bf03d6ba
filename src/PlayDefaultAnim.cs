/*
 * Fires the configured animator trigger each time the object is enabled; an empty trigger name
 * does nothing.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class PlayDefaultAnim : MonoBehaviour
{
    public string triggerValue;

    private void OnEnable() {
        if(!string.IsNullOrEmpty(triggerValue))
        {
            GetComponent<Animator>().SetTrigger(triggerValue);
        }
    }
}
