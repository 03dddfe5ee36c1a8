using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The fingers on the screen. The mouse stands in for the first finger, as Unity's touch-to-mouse
/// simulation reports it on devices, so one finger is all this knows.
/// </summary>
public static class InputHelper
{
    public struct TouchPoint
    {
        public Vector2 position;
    }

    public static TouchPoint[] touches
    {
        get
        {
            if (Input.GetMouseButton(0))
            {
                return new TouchPoint[] { new TouchPoint { position = Input.mousePosition } };
            }
            return new TouchPoint[0];
        }
    }

    // True while the finger is on a UI element, so a tap on a button doesn't also reach the house.
    public static bool IsPointerOverUIObject()
    {
        return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
    }
}
