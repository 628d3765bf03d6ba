// Stand-in for UnityEngine's YieldInstruction family: AsyncOperation, WaitForSeconds, WaitForEndOfFrame and the Coroutine handle's base.
namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>
    /// Unlike Unity's AsyncOperation, this stub has no completed event and no allowSceneActivation;
    /// isDone turns true only through Finish.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        bool m_Done;
        float m_Progress;

        public virtual bool isDone { get { return m_Done; } }

        public virtual float progress { get { return m_Done ? 1f : m_Progress; } }

        // For the stand-in's own operations (scene loads, unloads).
        internal void SetProgress(float value) { m_Progress = value; }

        internal void Finish()
        {
            if (m_Done) return;
            m_Done = true;
            m_Progress = 1f;
        }

        internal static AsyncOperation Done()
        {
            AsyncOperation op = new AsyncOperation();
            op.Finish();
            return op;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
