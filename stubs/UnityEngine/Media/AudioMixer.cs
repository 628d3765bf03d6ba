// Stand-in for UnityEngine.Audio's AudioMixer: exposed float parameters kept by name.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            if (name == null) return false;
            // Any name is stored, whereas Unity returns false for a parameter that is not exposed.
            m_Values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            if (name != null && m_Values.TryGetValue(name, out value)) return true;
            value = 0f;
            return false;
        }
    }
}
