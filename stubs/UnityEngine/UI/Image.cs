// Stand-in for UnityEngine.UI's Image: the sprite it shows; SetNativeSize sizes the RectTransform to the sprite.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

        public virtual void SetNativeSize()
        {
            RectTransform rt = rectTransform;
            if (m_Sprite == null || rt == null) return;
            Rect r = m_Sprite.rect;
            rt.sizeDelta = new Vector2(r.width, r.height);
        }
    }
}
