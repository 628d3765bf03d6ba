// Stand-in for UnityEngine's Coroutine: an IEnumerator stepped by the frame loop, owned by its MonoBehaviour.
using System;
using System.Collections;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal bool m_Finished;

        // What the routine waits for since its last step.
        int m_WaitFrame;
        float m_WaitUntilTime = float.NegativeInfinity;
        bool m_WaitEndOfFrame;
        Coroutine m_WaitChild;
        AsyncOperation m_WaitOperation;

        Coroutine() { }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine();
            c.m_Owner = owner;
            c.m_Routine = routine;
            owner.m_Coroutines.Add(c);
            Engine.s_Coroutines.Add(c);
            c.Advance();
            return c;
        }

        internal bool WaitsForEndOfFrame { get { return !m_Finished && m_WaitEndOfFrame; } }

        // Ready in the coroutine pass that follows Update.
        internal bool ReadyAfterUpdate
        {
            get
            {
                if (m_Finished || m_WaitEndOfFrame || Time.frameCount <= m_WaitFrame) return false;
                if (m_WaitChild != null) return m_WaitChild.m_Finished;
                if (m_WaitOperation != null) return m_WaitOperation.isDone;
                return Time.time >= m_WaitUntilTime;
            }
        }

        internal void Advance()
        {
            if (m_Finished) return;
            if (!m_Owner.IsAlive) { Stop(); return; }
            object current;
            try
            {
                if (!m_Routine.MoveNext()) { Stop(); return; }
                current = m_Routine.Current;
            }
            catch (Exception e)
            {
                Debug.LogException(e, m_Owner);
                Stop();
                return;
            }
            if (m_Finished) return;  // stopped from inside its own step
            Wait(current);
        }

        void Wait(object instruction)
        {
            m_WaitFrame = Time.frameCount;
            m_WaitUntilTime = float.NegativeInfinity;
            m_WaitEndOfFrame = false;
            m_WaitChild = null;
            m_WaitOperation = null;

            // Any other value, such as null, only waits for the coroutine pass after the next
            // Update; Unity resumes a routine that yields WaitForFixedUpdate after the physics
            // step instead.
            if (instruction is WaitForSeconds seconds) m_WaitUntilTime = Time.time + seconds.m_Seconds;
            else if (instruction is WaitForEndOfFrame) m_WaitEndOfFrame = true;
            else if (instruction is Coroutine child) m_WaitChild = child;
            else if (instruction is AsyncOperation operation) m_WaitOperation = operation;
            else if (instruction is IEnumerator nested) m_WaitChild = Start(m_Owner, nested);
        }

        internal void Stop()
        {
            if (m_Finished) return;
            m_Finished = true;
            m_Owner.m_Coroutines.Remove(this);
            Engine.s_Coroutines.Remove(this);
        }
    }
}
