// Stand-in for UnityEngine's AudioSource and AudioClip: no sound; a source plays its clip for the clip's length of simulated time (forever when looping).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        float m_Length;

        public AudioClip() { }

        // Host API: a clip of this name and length in seconds.
        public AudioClip(string name, float length)
        {
            this.name = name;
            m_Length = length;
        }

        public float length { get { return m_Length; } }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] bool m_Loop;
        float m_StartTime;
        bool m_Playing;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }

        public void Play()
        {
            if (!isActiveAndEnabled) return;
            m_Playing = true;
            m_StartTime = Time.time;
        }

        public void Stop() { m_Playing = false; }

        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Clip == null || !isActiveAndEnabled) return false;
                if (m_Loop) return true;
                if (Time.time - m_StartTime >= m_Clip.length) m_Playing = false;
                return m_Playing;
            }
        }
    }
}
