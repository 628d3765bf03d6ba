/*
 * Fires animation triggers on four character Animators for the steps of one scene; each public
 * method sets a fixed group of triggers.
 */
using UnityEngine;

public class Episode4 : MonoBehaviour
{
    public Animator Guest1;
    public Animator Guest2;
    public Animator Girl;
    public Animator Bully;

    public void TriggerGuestsIdle()
    {
        Guest1.SetTrigger("Idle");
        // Guest2 receives its Stand trigger rather than Idle.
        Guest2.SetTrigger("Stand");
        Girl.SetTrigger("Idle");
        Bully.SetTrigger("Idle");
    }

    public void TriggerGirlSurprise()
    {
        Girl.SetTrigger("Surprise");
        Guest1.SetTrigger("Surprise");
        Guest2.SetTrigger("Surprise");
    }

    public void GirlBirdayCake()
    {
        Girl.SetTrigger("birthday-cake");
    }

    public void StartBirdayCake()
        {
            Girl.SetTrigger("Idle");
            Guest1.SetTrigger("Dance");
            Guest2.SetTrigger("Dance");
        }

        /// <summary>
        /// Sets the same three triggers as StartBirdayCake.
        /// </summary>
        public void StartWineBottle()
        {
            Girl.SetTrigger("Idle");
            Guest1.SetTrigger("Dance");
            Guest2.SetTrigger("Dance");
        }
    }
