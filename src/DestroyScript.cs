/*
 * Exposes a public method that destroys the GameObject carrying this component.
 */
using UnityEngine;

public class DestroyScript : MonoBehaviour
{
    public void DestroySelf()
    {
        Destroy(gameObject);
    }
}
