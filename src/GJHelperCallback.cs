/*
 * Turns an Apple Pencil tap message into a raise of the ApplePencilTap event and ignores the
 * message's data string.
 */
using UnityEngine;

public class GJHelperCallback : MonoBehaviour
{
    public BasicEvent ApplePencilTap;
    public void OnApplePencil(string dataString)
    {
        ApplePencilTap.Raise();
    }
}
