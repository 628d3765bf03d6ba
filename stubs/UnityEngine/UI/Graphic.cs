// Stand-in for UnityEngine.UI's UIBehaviour, Graphic and MaskableGraphic, and UnityEngine's CanvasRenderer: a UI element's colour and its renderer's alpha (no drawing).
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class CanvasRenderer : Component
    {
        [SerializeField] float m_Alpha = 1f;

        public void SetAlpha(float alpha) { m_Alpha = alpha; }

        public float GetAlpha() { return m_Alpha; }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        // The CanvasRenderer on the same object (added when missing, as the engine requires one).
        public CanvasRenderer canvasRenderer
        {
            get
            {
                CanvasRenderer cr = GetComponent<CanvasRenderer>();
                if (cr == null) cr = gameObject.AddComponent<CanvasRenderer>();
                return cr;
            }
        }

        // No tween: the renderer's alpha becomes the target at once.
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            canvasRenderer.SetAlpha(alpha);
        }
    }

    public class MaskableGraphic : Graphic
    {
    }
}
