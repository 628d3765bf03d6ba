// Stand-in for UnityEngine's Material and Shader: a named shader and a colour.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        Shader() { }

        // Any name resolves; the same name gives the same shader.
        public static Shader Find(string name)
        {
            if (name == null) return null;
            lock (s_Shaders)
            {
                Shader s;
                if (!s_Shaders.TryGetValue(name, out s) || s == null)
                {
                    // Unity's Shader.Find gives null for a name it does not know; this stub makes
                    // a new shader instead.
                    s = new Shader();
                    s.name = name;
                    s_Shaders[name] = s;
                }
                return s;
            }
        }
    }

    public class Material : Object
    {
        Shader m_Shader;
        Color m_Color = Color.white;

        public Material(Shader shader)
        {
            m_Shader = shader;
            if ((object)shader != null) name = shader.name;
        }

        public Material(Material source)
        {
            if ((object)source != null)
            {
                m_Shader = source.m_Shader;
                m_Color = source.m_Color;
                name = source.name;
            }
        }

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }
}
