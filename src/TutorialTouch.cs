/*
 * Destroys the tutorial object on the first touch release; the flag stops further Destroy calls.
 */
using UnityEngine;

public class TutorialTouch: MonoBehaviour
{
    private bool isDestroy;

    private void Update()
    {
        if(!isDestroy && InputWrapper.GetTouchUp(0))
        {
            isDestroy = true;
            Destroy(gameObject);
        }
    }
}
