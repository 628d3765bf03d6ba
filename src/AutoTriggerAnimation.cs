/*
 * While enabled, waits DelayTime seconds and then fires triggerValue on the Animator every
 * nextTriggerTime seconds; disabling stops the loop and fires "Idle".
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AutoTriggerAnimation : MonoBehaviour
{
    public float DelayTime = 5f;
    public float nextTriggerTime = 1f;
    public string triggerValue;

    private Animator animator;
    private Coroutine mainCoroutine;

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    public void OnEnable()
    {
        // Each enable starts a fresh loop, so the first trigger waits the full DelayTime again.
        mainCoroutine = StartCoroutine(AutoTriggerEvent());
    }

    public void OnDisable()
    {
        StopCoroutine(mainCoroutine);
        animator.SetTrigger("Idle");
    }

    IEnumerator AutoTriggerEvent()
    {
        yield return new WaitForSeconds(DelayTime);

        // One WaitForSeconds instance is reused for every repeat.
        WaitForSeconds waitNextTime = new WaitForSeconds(nextTriggerTime);
        while (true)
        {
            animator.SetTrigger(triggerValue);
            yield return waitNextTime;
        }
    }
}
