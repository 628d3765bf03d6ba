// Stand-in for UnityEngine.EventSystems' EventSystem: answers whether a pointer is over UI (no, unless the host says so).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        // Host API: finger ids the host declares to be over a UI object.
        public HashSet<int> pointersOverUI { get; } = new HashSet<int>();

        // The live EventSystem, or a new one on an object named "EventSystem" when the layout has none.
        public static EventSystem current
        {
            get
            {
                EventSystem es = FindObjectOfType<EventSystem>();
                if (es == null) es = new GameObject("EventSystem").AddComponent<EventSystem>();
                return es;
            }
        }

        public bool IsPointerOverGameObject(int pointerId) { return pointersOverUI.Contains(pointerId); }
    }
}
