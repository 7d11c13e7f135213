// Stand-in for the Unity engine: coroutines and the yield instructions they wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Coroutines run as a stack of iterators: Start steps one at once, and Step advances the top
    /// iterator, pushing nested iterators and popping finished ones, until a yield says what to
    /// wait for. Resume, which EngineHost calls after Update and again at end of frame, steps each
    /// coroutine whose wait is met and drops those that are finished or whose owner is destroyed.
    /// </summary>
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal string _scene;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> _all = new List<Coroutine>();
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private MonoBehaviour _owner;
        private int _kind, _frame;
        private double _due;
        private object _waitOn;
        internal bool Done;

        private Coroutine() { }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { _owner = owner };
            c._stack.Push(routine);
            owner._coroutines.Add(c);
            _all.Add(c);
            c.Step();
            return c;
        }

        internal void Stop()
        {
            Done = true;
            _owner._coroutines.Remove(this);
        }

        private void Step()
        {
            while (!Done)
            {
                var top = _stack.Peek();
                bool more = false;
                EngineHost.Guard(() => more = top.MoveNext());
                if (Done)
                {
                    return;
                }
                if (!more)
                {
                    _stack.Pop();
                    if (_stack.Count == 0)
                    {
                        Stop();
                    }
                    continue;
                }
                _frame = EngineHost._frame;
                switch (top.Current)
                {
                    case WaitForSeconds w:
                        _kind = 1;
                        _due = EngineHost._time + w._seconds;
                        return;
                    case WaitForEndOfFrame _:
                        _kind = 2;
                        return;
                    case Coroutine c:
                        if (c.Done)
                        {
                            continue;
                        }
                        _kind = 3;
                        _waitOn = c;
                        return;
                    case AsyncOperation op:
                        _kind = 4;
                        _waitOn = op;
                        return;
                    case IEnumerator nested:
                        _stack.Push(nested);
                        continue;
                    default:
                        _kind = 0;
                        return;
                }
            }
        }

        internal static void Resume(bool endOfFrame)
        {
            foreach (var c in _all.ToArray())
            {
                if (c.Done || !c._owner)
                {
                    continue;
                }
                bool ready = endOfFrame ? c._kind == 2 : c._kind switch
                {
                    0 => EngineHost._frame > c._frame,
                    1 => EngineHost._frame > c._frame && EngineHost._time + 1e-5 >= c._due,
                    3 => ((Coroutine)c._waitOn).Done,
                    4 => ((AsyncOperation)c._waitOn).isDone,
                    _ => false,
                };
                if (ready)
                {
                    c.Step();
                }
            }
            _all.RemoveAll(c => c.Done || !c._owner);
        }
    }
}
