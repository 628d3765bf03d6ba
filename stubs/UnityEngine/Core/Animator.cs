// Stand-in for UnityEngine's Animator: triggers and the current state; clips the host adds send their messages as time passes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        readonly string m_Name;

        internal AnimatorStateInfo(string name) { m_Name = name; }

        // "Show" or "Base Layer.Show".
        public bool IsName(string name)
        {
            if (string.IsNullOrEmpty(m_Name) || name == null) return false;
            return name == m_Name || name.EndsWith("." + m_Name);
        }
    }

    public class Animator : Behaviour
    {
        [Serializable]
        public class ClipMessage
        {
            public float time;
            public string message;
        }

        [Serializable]
        public class Clip
        {
            public string trigger;   // null or empty: the default state, played whenever the animator is enabled
            public string state;
            public float length;
            public List<ClipMessage> messages = new List<ClipMessage>();
        }

        [SerializeField] List<Clip> m_Clips = new List<Clip>();

        Clip m_Current;
        string m_State = "";
        float m_StateStart;
        int m_NextMessage;
        readonly HashSet<string> m_SetTriggers = new HashSet<string>();

        // Host: every trigger set, in order (for checks).
        public List<string> firedTriggers { get; } = new List<string>();

        // Host: SetTrigger(trigger) or Play(state) makes state current and sends each message at its time, like SendMessage.
        public void AddClip(string trigger, string state, float length, params (float time, string message)[] messages)
        {
            Clip clip = new Clip { trigger = trigger, state = state, length = length };
            foreach ((float time, string message) m in messages)
                clip.messages.Add(new ClipMessage { time = m.time, message = m.message });
            clip.messages.Sort((a, b) => a.time.CompareTo(b.time));
            m_Clips.Add(clip);
        }

        public void SetTrigger(string name)
        {
            firedTriggers.Add(name);
            Clip clip = m_Clips.Find(c => c.trigger == name && !string.IsNullOrEmpty(name));
            if (clip == null)
            {
                m_SetTriggers.Add(name);   // no transition uses it: it stays set
                return;
            }
            m_SetTriggers.Remove(name);
            Enter(clip, clip.state);
        }

        public void ResetTrigger(string name)
        {
            m_SetTriggers.Remove(name);
        }

        public void Play(string stateName)
        {
            Enter(m_Clips.Find(c => c.state == stateName), stateName);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(m_State);
        }

        void Enter(Clip clip, string state)
        {
            m_Current = clip;
            m_State = state ?? "";
            m_StateStart = Time.time;
            m_NextMessage = 0;
        }

        void OnEnable()
        {
            Clip initial = m_Clips.Find(c => string.IsNullOrEmpty(c.trigger));
            if (initial != null) Enter(initial, initial.state);
        }

        // Deactivation returns the animator to its entry state, as the engine does.
        void OnDisable()
        {
            m_Current = null;
            m_State = "";
            m_NextMessage = 0;
        }

        // Called by Engine.Step after LateUpdate: the current clip's messages that are due.
        internal void Tick()
        {
            Clip clip = m_Current;
            while (clip != null && clip == m_Current && m_NextMessage < clip.messages.Count)
            {
                ClipMessage m = clip.messages[m_NextMessage];
                if (Time.time - m_StateStart < m.time) break;
                m_NextMessage++;
                gameObject.SendMessage(m.message);
                if (!isActiveAndEnabled) break;
            }
        }
    }
}
