// Stand-in for the Unity engine: the animator and particle system keep their state and animate nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
    }

    public class Avatar : Object
    {
    }

    public struct AnimatorStateInfo
    {
        public float length { get; internal set; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    // Keeps parameters and the state last played; states exist once the host adds them (AddState).
    public class Animator : Behaviour
    {
        [Serializable]
        private class State
        {
            public string name;
            public float length;
            public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        }

        private static readonly List<Animator> _all = new List<Animator>();
        private List<State> _states = new List<State>();
        private readonly Dictionary<int, object> _parameters = new Dictionary<int, object>();
        private readonly Dictionary<int, string> _names = new Dictionary<int, string>();
        private int? _played;

        public Animator() => _all.Add(this);

        public float speed { get; set; } = 1f;
        public Avatar avatar { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        // Stable across runs (FNV-1a), as the engine's hash is.
        public static int StringToHash(string name)
        {
            var hash = 2166136261u;
            foreach (var c in name)
                hash = (hash ^ c) * 16777619u;
            return (int)hash;
        }

        // Host only: gives the animator a state (the first one is where it starts) and the behaviours on it,
        // which wake (Awake) with their fields set, as the engine's instances of a controller's behaviours do.
        public void AddState(string name, float length = 1f, params StateMachineBehaviour[] behaviours)
        {
            _states.Add(new State { name = name, length = length, behaviours = new List<StateMachineBehaviour>(behaviours) });
            foreach (var b in behaviours)
                b.GetType().GetMethod("Awake", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)?.Invoke(b, null);
        }

        private State Find(int hash) => _states.Find(s => StringToHash(s.name) == hash);
        private int CurrentHash => _played ?? (_states.Count > 0 ? StringToHash(_states[0].name) : 0);

        public bool HasState(int layerIndex, int stateID) => Find(stateID) != null;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { length = Find(CurrentHash)?.length ?? 0f };

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) =>
            Play(StringToHash(stateName), layer, normalizedTime);

        // Records the state; the behaviours of the state entered are told.
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (stateNameHash == CurrentHash && _played != null && float.IsNegativeInfinity(normalizedTime))
                return;
            _played = stateNameHash;
            foreach (var b in Find(stateNameHash)?.behaviours.ToArray() ?? new StateMachineBehaviour[0])
                b.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0);
        }

        // Engine: each frame after Update, the behaviours of the current state of each enabled, live and
        // active animator are updated.
        internal static void UpdateStates()
        {
            _all.RemoveAll(a => !a);
            foreach (var a in _all.ToArray())
            {
                if (a.enabled && EngineHost.IsLive(a.gameObject) && a.gameObject.activeInHierarchy)
                {
                    foreach (var b in a.Find(a.CurrentHash)?.behaviours.ToArray() ?? new StateMachineBehaviour[0])
                        EngineHost.Guard(() => b.OnStateUpdate(a, a.GetCurrentAnimatorStateInfo(0), 0));
                }
            }
        }

        // Host only (show): the state last played, and the parameters the scripts set by name.
        public string PlayedState => _played == null ? null : Find(_played.Value)?.name;
        public IEnumerable<KeyValuePair<string, object>> NamedParameters
        {
            get
            {
                foreach (var p in _names)
                    yield return new KeyValuePair<string, object>(p.Value, _parameters[p.Key]);
            }
        }

        private void Set(string name, object value)
        {
            var id = StringToHash(name);
            _names[id] = name;
            _parameters[id] = value;
        }

        public void SetBool(string name, bool value) => Set(name, value);
        public void SetFloat(int id, float value) => _parameters[id] = value;
        public void SetFloat(string name, float value) => Set(name, value);
        public void SetInteger(string name, int value) => Set(name, value);
        public void SetTrigger(int id) => _parameters[id] = true;
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
    }

    public class ParticleSystem : Component
    {
        public struct ShapeModule
        {
            private readonly ParticleSystem _system;

            internal ShapeModule(ParticleSystem system) => _system = system;

            public float radius { get => _system._radius; set => _system._radius = value; }
        }

        private float _radius = 1f;

        public ShapeModule shape => new ShapeModule(this);

        public void Play()
        {
        }

        public void Stop()
        {
        }
    }
}
