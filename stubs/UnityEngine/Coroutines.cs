// Stand-in for the Unity engine's coroutine and yield types (Coroutine, WaitForEndOfFrame, WaitForSecondsRealtime, AsyncOperation).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int waitFrame;
        internal bool done;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    // Unscaled clock; the deadline is set at the first check and cleared when reached, so an instance can be yielded again.
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double _until = -1;

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (_until < 0) _until = Time.realClock + waitTime;
                if (Time.realClock + 1e-5 < _until) return true;
                _until = -1;
                return false;
            }
        }

        public override void Reset() { _until = -1; }
    }

    // Set by the scene loader (internal setters); a coroutine yielding it resumes once isDone.
    public class AsyncOperation : YieldInstruction
    {
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}
