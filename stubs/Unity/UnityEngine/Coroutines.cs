// Stand-in for Unity's yield instructions, coroutines and async operations.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waiting;
        internal int frame;
        internal float since;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        bool _done;

        public bool isDone
        {
            get { return _done; }
            internal set { _done = value; }
        }

        /// <summary>
        /// Progress jumps from 0 to 1 here, unlike Unity, which reports fractional progress while
        /// loading.
        /// </summary>
        public float progress { get { return _done ? 1f : 0f; } }
    }
}
