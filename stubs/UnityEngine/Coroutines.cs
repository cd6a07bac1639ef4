// Stand-in for Unity's coroutine machinery and yield instructions: a Coroutine runs its IEnumerator at once up to the
// first yield, then EngineLoop resumes it each frame after Update when what it waits for is over: null (next frame),
// WaitForSeconds (game time), WaitForSecondsRealtime (unscaled time), WaitForEndOfFrame (this frame's end), WaitUntil/
// WaitWhile/CustomYieldInstruction and nested IEnumerators (run inside), another Coroutine (until it ends),
// AsyncOperation (until done). An exception ends the coroutine and is logged.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_root;
        internal readonly string m_methodName;
        private readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal bool m_done;
        private object m_wait;
        private int m_waitFrame;
        private float m_waitUntil;
        private bool m_endOfFrame;

        internal Coroutine(MonoBehaviour _owner, IEnumerator _routine, string _methodName)
        {
            this.m_owner = _owner;
            this.m_root = _routine;
            this.m_methodName = _methodName;
            this.m_stack.Push(_routine);
        }

        internal void Stop() { this.m_done = true; this.m_stack.Clear(); }

        internal bool WaitsForEndOfFrame { get { return this.m_endOfFrame && !this.m_done; } }

        /// <summary>True when the coroutine may run again in this frame's coroutine phase.</summary>
        internal bool IsReady()
        {
            if (this.m_done || this.m_endOfFrame) { return false; }
            if (Time.frameCount < this.m_waitFrame) { return false; }
            object w = this.m_wait;
            if (w is WaitForSeconds) { return Time.time >= this.m_waitUntil; }
            if (w is WaitForSecondsRealtime) { return Time.realtimeSinceStartup >= this.m_waitUntil; }
            if (w is Coroutine) { return ((Coroutine)w).m_done; }
            if (w is AsyncOperation) { return ((AsyncOperation)w).isDone; }
            return true;
        }

        internal void ResumeAtEndOfFrame()
        {
            this.m_endOfFrame = false;
            this.Advance();
        }

        internal void Advance()
        {
            while (!this.m_done)
            {
                if (this.m_stack.Count == 0) { this.m_done = true; return; }
                IEnumerator top = this.m_stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    this.Stop();
                    EngineLoop.ReportException(e);
                    return;
                }
                if (this.m_done) { return; }
                if (!moved) { this.m_stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator) { this.m_stack.Push((IEnumerator)y); continue; }
                this.SetWait(y);
                return;
            }
        }

        private void SetWait(object _y)
        {
            this.m_wait = _y;
            this.m_endOfFrame = false;
            this.m_waitFrame = Time.frameCount + 1;
            if (_y is WaitForSeconds) { this.m_waitUntil = Time.time + ((WaitForSeconds)_y).m_Seconds; }
            else if (_y is WaitForSecondsRealtime) { this.m_waitUntil = Time.realtimeSinceStartup + ((WaitForSecondsRealtime)_y).waitTime; }
            else if (_y is WaitForEndOfFrame)
            {
                this.m_endOfFrame = true;
                EngineLoop.AddEndOfFrame(this);
            }
            else if (_y is Coroutine || _y is AsyncOperation) { this.m_waitFrame = Time.frameCount; }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float _seconds) { this.m_Seconds = _seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// SetWait gives this no case of its own, so this stub resumes the coroutine on the next frame
    /// as for null, whereas Unity resumes it after the next FixedUpdate.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return this.keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float m_until = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float _time) { this.waitTime = _time; }
        public override bool keepWaiting
        {
            get
            {
                if (this.m_until < 0f) { this.m_until = Time.realtimeSinceStartup + this.waitTime; }
                if (Time.realtimeSinceStartup < this.m_until) { return true; }
                this.m_until = -1f;
                return false;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_predicate;
        public WaitUntil(Func<bool> _predicate) { this.m_predicate = _predicate; }
        public override bool keepWaiting { get { return !this.m_predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_predicate;
        public WaitWhile(Func<bool> _predicate) { this.m_predicate = _predicate; }
        public override bool keepWaiting { get { return this.m_predicate(); } }
    }

    /// <summary>An operation finished by the engine loop (scene loads, resource requests); yield it to wait for it.</summary>
    public class AsyncOperation : YieldInstruction
    {
        private bool m_isDone;
        private Action<AsyncOperation> m_completed;
        public bool isDone { get { return this.m_isDone; } }
        public float progress { get; internal set; }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed
        {
            add { if (this.m_isDone) { value(this); } else { this.m_completed += value; } }
            remove { this.m_completed -= value; }
        }
        internal void SetDone()
        {
            if (this.m_isDone) { return; }
            this.m_isDone = true;
            this.progress = 1f;
            Action<AsyncOperation> c = this.m_completed;
            this.m_completed = null;
            if (c != null) { c(this); }
        }
    }
}
