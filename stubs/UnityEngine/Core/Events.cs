// Stand-in for the Unity engine: UnityEngine.Events (UnityEvent with persistent calls, as a scene file holds them).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<(Object target, string method, object argument)> _persistent = new List<(Object, string, object)>();

        /// <summary>
        /// Unity's UnityEventBase has no public method like this; here it is the only way to add a
        /// persistent call, and it stores the target, method name and optional fixed argument
        /// without checking that the method exists.
        /// </summary>
        public void AddPersistentListener(Object target, string methodName, object argument = null) =>
            _persistent.Add((target, methodName, argument));

        public void RemoveAllListeners() => ClearRuntime();

        internal abstract void ClearRuntime();

        internal void InvokePersistent(object dynamicArgument, bool hasDynamic)
        {
            foreach (var (target, methodName, argument) in _persistent.ToArray())
            {
                if (!target)
                {
                    continue;
                }
                object arg = argument ?? (hasDynamic ? dynamicArgument : null);
                bool withArg = argument != null || hasDynamic;
                MethodInfo method = null;
                foreach (var m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    int n = m.GetParameters().Length;
                    if (m.Name == methodName && (n == 0 || (n == 1 && withArg)) && (method == null || n > method.GetParameters().Length))
                    {
                        method = m;
                    }
                }
                if (method == null)
                {
                    Debug.LogError($"UnityEvent: no method {methodName} on {target}");
                    continue;
                }
                var ps = method.GetParameters();
                if (ps.Length == 1 && arg != null && !ps[0].ParameterType.IsInstanceOfType(arg))
                {
                    arg = ps[0].ParameterType.IsEnum ? Enum.ToObject(ps[0].ParameterType, arg) : Convert.ChangeType(arg, ps[0].ParameterType);
                }
                EngineHost.Guard(() => method.Invoke(target, ps.Length == 0 ? null : new[] { arg }));
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void RemoveListener(UnityAction call) => _listeners.Remove(call);
        internal override void ClearRuntime() => _listeners.Clear();

        public void Invoke()
        {
            InvokePersistent(null, false);
            foreach (var l in _listeners.ToArray())
            {
                l();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => _listeners.Add(call);
        /// <summary>
        /// Unlike Unity's UnityEvent&lt;T0&gt;, this stub offers no RemoveListener, so a runtime
        /// listener can only be dropped through RemoveAllListeners.
        /// </summary>
        internal override void ClearRuntime() => _listeners.Clear();

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0, true);
            foreach (var l in _listeners.ToArray())
            {
                l(arg0);
            }
        }
    }
}
