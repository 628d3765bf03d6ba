/*
 * Wraps Unity touch input by index. Most methods return false when there are no touches rather
 * than calling GetTouch.
 */
using UnityEngine.EventSystems;
using UnityEngine;

public static class InputWrapper
{
    public static bool IsTouchOnScreen(int index)
    {
        // True whenever at least one touch exists, whatever the index.
        return Input.touchCount > 0;
    }

    public static bool GetTouchDown(int index) {
        if (Input.touchCount > 0) { 
            return Input.GetTouch(index).phase == TouchPhase.Began;
        }
        return false;
    }

    public static bool GetTouchUp(int index)
    {
        if (Input.touchCount > 0) {
            // A cancelled touch counts as released, so interrupted strokes still end.
            return Input.GetTouch(index).phase == TouchPhase.Canceled || Input.GetTouch(index).phase == TouchPhase.Ended;
        }
        return false;
    }

    public static Vector3 GetTouchPosition(int index) {
        // Needs at least one touch; Update calls it only after a touch check.
        return Input.GetTouch(index).position;
    }

    public static bool IsPointerOverGameObject(int index)
    {
        if (Input.touchCount > 0) { 
           // Passes the touch's fingerId so the UI hit test applies to that finger.
           return EventSystem.current.IsPointerOverGameObject(Input.GetTouch(index).fingerId);
        }
        return false;
    }
}
