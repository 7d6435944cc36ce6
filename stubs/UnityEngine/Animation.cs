// Stand-in for Unity's animation system: clips, a controller that lists its states and the
// triggers leading to them (standing in for the controller asset), state machine behaviours and
// the Animator that steps through states in simulated time. Nothing is animated or drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length = 1f;
    }

    public class RuntimeAnimatorController : Object
    {
        public class State
        {
            public string name;
            public float length = 1f;
            public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        }

        public AnimationClip[] animationClips = new AnimationClip[0];
        public List<State> states = new List<State>();
        /// <summary>Trigger name to the name of the state it leads to.</summary>
        public Dictionary<string, string> triggers = new Dictionary<string, string>();

        /// <summary>
        /// A name with no listed state gives a fresh one-second state with no behaviours, so Play
        /// enters it, whereas Unity's Play warns and keeps the current state.
        /// </summary>
        internal State Find(string name) => states.FirstOrDefault(s => s.name == name) ?? new State { name = name };
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
        readonly string stateName;
        public float normalizedTime { get; }
        internal AnimatorStateInfo(string name, float time) { stateName = name; normalizedTime = time; }
        /// <summary>
        /// Matches only the bare state name, while Unity also accepts the layer-qualified path.
        /// </summary>
        public bool IsName(string name) => stateName == name;
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        RuntimeAnimatorController.State state;
        float time;
        readonly HashSet<string> setTriggers = new HashSet<string>();

        AnimatorStateInfo Info => new AnimatorStateInfo(state?.name, time);

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (!running) return;
            if (state != null && state.name == stateName)
            {
                if (!float.IsNegativeInfinity(normalizedTime)) time = normalizedTime;
                return;
            }
            Enter(stateName, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
        }

        void Enter(string stateName, float normalizedTime)
        {
            var old = state;
            if (old != null)
                foreach (var b in old.behaviours.ToList()) b.OnStateExit(this, Info, 0);
            if (!running) return;
            state = runtimeAnimatorController != null ? runtimeAnimatorController.Find(stateName) : new RuntimeAnimatorController.State { name = stateName };
            time = normalizedTime;
        }

        public void SetTrigger(string name) { if (running) setTriggers.Add(name); }
        public void ResetTrigger(string name) => setTriggers.Remove(name);
        /// <summary>
        /// Clears the current state instead of returning to the default state as Unity does, so no
        /// state runs until Play or a trigger enters one.
        /// </summary>
        public void Rebind() { state = null; setTriggers.Clear(); }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => Info;

        public void Update(float deltaTime)
        {
            if (!running) return;
            var map = runtimeAnimatorController?.triggers;
            var trigger = map == null ? null : setTriggers.FirstOrDefault(map.ContainsKey);
            if (trigger != null)
            {
                setTriggers.Remove(trigger);
                Enter(map[trigger], 0f);
            }
            if (state == null || !running) return;
            time += deltaTime / Mathf.Max(state.length, 0.0001f);
            foreach (var b in state.behaviours.ToList()) b.OnStateUpdate(this, Info, 0);
        }

        internal override void Disabled() => Rebind();
    }
}
