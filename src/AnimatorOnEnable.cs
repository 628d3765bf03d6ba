/*
 * Plays the Animator state named by triggerValue, by state name rather than as a trigger, every
 * time the object is enabled.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AnimatorOnEnable : MonoBehaviour
{
    public string triggerValue;
    private Animator animator;

    private void OnEnable()
    {
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }
        animator.Play(triggerValue);
    }
}
