// Stand-in for UnityEngine's Sprite: a texture and the rect of it the sprite shows.
namespace UnityEngine
{
    public class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect;

        Sprite() { }

        public Texture2D texture { get { return m_Texture; } }
        public Rect rect { get { return m_Rect; } }

        // The pivot is not kept (nothing reads it).
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            var s = new Sprite();
            s.m_Texture = texture;
            s.m_Rect = rect;
            if ((object)texture != null) s.name = texture.name;
            return s;
        }
    }
}
