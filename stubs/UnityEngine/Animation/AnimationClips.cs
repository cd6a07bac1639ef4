// Stand-in for Unity's animation assets (AnimationClip, AnimationEvent, RuntimeAnimatorController,
// AnimatorOverrideController, Avatar, StateMachineBehaviour) and the legacy Animation component: data holders.
// A RuntimeAnimatorController here is a small state machine described by its fields (states with clip and tag,
// transitions with conditions on the parameters), so a controller is written as data; Animator plays it. As Resources
// .asset files:
//   {"$type": "UnityEngine.AnimationClip", "m_Length": 0.8, "m_Loop": false, "averageSpeed": {"x":0,"y":0,"z":1.2},
//    "m_Events": [{"functionName": "OnHit", "time": 0.35, "floatParameter": 0, "intParameter": 0, "stringParameter": ""}],
//    "parameterCurves": [{"parameter": "speedCurve", "curve": {"m_Curve": [{"time": 0, "value": 1}]}}]}
//   (a clip's curve on an Animator float parameter drives that parameter while the clip plays, by the clip's time)
//   {"$type": "UnityEngine.RuntimeAnimatorController", "clips": ["Anims/Idle", "Anims/Attack"],
//    "states": [{"name": "Idle", "tag": "IdleAnimationStateTag", "clip": "Idle"}, {"name": "Attack", "clip": "Attack",
//               "speed": 1, "behaviours": ["Anims/AttackNotification"]}],
//    "transitions": [{"name": "ToAttack", "from": "", "to": "Attack", "duration": 0.1,
//                     "conditions": [{"parameter": "attack", "mode": "If"}]},
//                    {"from": "Attack", "to": "Idle", "hasExitTime": true, "exitTime": 1, "duration": 0.1}]}
// (the first state is the default one; "from" empty = any state; condition modes If, IfNot, Greater, Less, Equals,
// NotEqual against "threshold"; a state's clip is named as in "clips"; durations in seconds).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }
    public enum AvatarTarget { Root, Body, LeftFoot, RightFoot, LeftHand, RightHand }
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    [Serializable]
    public class AnimationEvent
    {
        public string functionName = string.Empty;
        public float time;
        public float floatParameter;
        public int intParameter;
        public string stringParameter = string.Empty;
        public Object objectReferenceParameter;
        public SendMessageOptions messageOptions = SendMessageOptions.DontRequireReceiver;
    }

    public class AnimationClip : Object
    {
        [SerializeField] private float m_Length = 1f;
        [SerializeField] private List<AnimationEvent> m_Events = new List<AnimationEvent>();
        public float frameRate = 30f;
        public WrapMode wrapMode;
        public bool legacy;
        /// <summary>Root-motion speed of the clip (local space, units a second); the Animator reports it as velocity.</summary>
        public Vector3 averageSpeed;
        [SerializeField] private bool m_Loop;
        /// <summary>Curves of the clip on Animator float parameters (Unity's animated parameters).</summary>
        public List<ParameterCurve> parameterCurves = new List<ParameterCurve>();

        [Serializable]
        public class ParameterCurve
        {
            public string parameter;
            public AnimationCurve curve;
        }

        public float length { get { return this.m_Length; } set { this.m_Length = value; } }
        public bool isLooping { get { return this.m_Loop || this.wrapMode == WrapMode.Loop; } set { this.m_Loop = value; } }
        public AnimationEvent[] events { get { return this.m_Events.ToArray(); } set { this.m_Events = new List<AnimationEvent>(value ?? new AnimationEvent[0]); } }
        public void AddEvent(AnimationEvent _event) { this.m_Events.Add(_event); }
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
        public float weight { get; internal set; }
    }

    public class Avatar : Object
    {
        public bool isHuman = true;
        public bool isValid = true;
    }

    public class RuntimeAnimatorController : Object
    {
        /// <summary>A state: its clip (by name, in clips), tag, speed and the behaviours attached to it.</summary>
        [Serializable]
        public class State
        {
            public string name;
            public string tag = string.Empty;
            public string clip;
            public float speed = 1f;
            public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        }

        [Serializable]
        public class Condition
        {
            public enum Mode { If = 1, IfNot = 2, Greater = 3, Less = 4, Equals = 6, NotEqual = 7 }
            public string parameter;
            public Mode mode = Mode.If;
            public float threshold;
        }

        /// <summary>A transition: from a state (empty = any state) to a state, when all conditions hold and, with an exit
        /// time, once the source state's normalized time reaches it. Duration in seconds.</summary>
        [Serializable]
        public class Transition
        {
            public string name = string.Empty;
            public string from = string.Empty;
            public string to;
            public List<Condition> conditions = new List<Condition>();
            public bool hasExitTime;
            public float exitTime = 1f;
            public float duration;
        }

        /// <summary>States of the base layer; the first is the default state.</summary>
        public List<State> states = new List<State>();
        public List<Transition> transitions = new List<Transition>();
        public List<AnimationClip> clips = new List<AnimationClip>();

        public virtual AnimationClip[] animationClips { get { return this.clips.ToArray(); } }

        /// <summary>The clip a state plays (an override controller swaps clips by name).</summary>
        public virtual AnimationClip ResolveClip(string _clipName)
        {
            return string.IsNullOrEmpty(_clipName) ? null : this.clips.Find(c => c != null && c.name == _clipName);
        }

        public virtual RuntimeAnimatorController Definition { get { return this; } }
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        [SerializeField] private RuntimeAnimatorController controller;
        private readonly Dictionary<string, AnimationClip> overrides = new Dictionary<string, AnimationClip>();

        public AnimatorOverrideController() { }
        public AnimatorOverrideController(RuntimeAnimatorController _controller) { this.controller = _controller; }

        public RuntimeAnimatorController runtimeAnimatorController { get { return this.controller; } set { this.controller = value; } }
        public int overridesCount { get { return this.controller != null ? this.controller.animationClips.Length : 0; } }

        /// <summary>The clip replacing the original clip of that name (null: none).</summary>
        public AnimationClip this[string _name]
        {
            get { AnimationClip c; return this.overrides.TryGetValue(_name, out c) ? c : null; }
            set { if (value == null) this.overrides.Remove(_name); else this.overrides[_name] = value; }
        }

        public AnimationClip this[AnimationClip _clip]
        {
            get { return this[_clip.name]; }
            set { this[_clip.name] = value; }
        }

        /// <summary>Each original clip with its override (null when not overridden).</summary>
        public void GetOverrides(List<KeyValuePair<AnimationClip, AnimationClip>> _overrides)
        {
            _overrides.Clear();
            if (this.controller == null) return;
            foreach (AnimationClip original in this.controller.animationClips)
            {
                _overrides.Add(new KeyValuePair<AnimationClip, AnimationClip>(original, this[original.name]));
            }
        }

        public void ApplyOverrides(IList<KeyValuePair<AnimationClip, AnimationClip>> _overrides)
        {
            foreach (KeyValuePair<AnimationClip, AnimationClip> pair in _overrides) this[pair.Key.name] = pair.Value;
        }

        public override AnimationClip[] animationClips
        {
            get
            {
                if (this.controller == null) return new AnimationClip[0];
                AnimationClip[] result = this.controller.animationClips;
                for (int i = 0; i < result.Length; i++) result[i] = this[result[i].name] ?? result[i];
                return result;
            }
        }

        public override AnimationClip ResolveClip(string _clipName)
        {
            AnimationClip replaced = string.IsNullOrEmpty(_clipName) ? null : this[_clipName];
            return replaced != null ? replaced : (this.controller != null ? this.controller.ResolveClip(_clipName) : null);
        }

        public override RuntimeAnimatorController Definition { get { return this.controller != null ? this.controller.Definition : this; } }
    }

    /// <summary>Script attached to an animator state; the Animator calls it as the state is entered, played and left.</summary>
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
    }

    public class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public float speed = 1f;
        public float time;
        public float weight;
        public bool enabled;
        public WrapMode wrapMode;
        public float length { get { return this.clip != null ? this.clip.length : 0f; } }
        public float normalizedTime { get { return this.length > 0f ? this.time / this.length : 0f; } set { this.time = value * this.length; } }
    }

    /// <summary>Legacy Animation component: holds its clips and records what is played; nothing is animated.</summary>
    public class Animation : Behaviour
    {
        [SerializeField] private AnimationClip m_Animation;
        [SerializeField] private AnimationClip[] m_Animations = new AnimationClip[0];
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        [NonSerialized] private AnimationState playing;

        public AnimationClip clip { get { return this.m_Animation; } set { this.m_Animation = value; if (value != null) this.AddClip(value, value.name); } }
        public bool isPlaying { get { return this.playing != null; } }

        public AnimationState this[string _name] { get { return this.GetState(_name); } }

        private AnimationState GetState(string _name)
        {
            if (_name == null) return null;
            AnimationState state;
            if (!this.states.TryGetValue(_name, out state))
            {
                AnimationClip found = this.GetClip(_name);
                if (found == null) return null;
                state = new AnimationState { name = _name, clip = found };
                this.states[_name] = state;
            }
            return state;
        }

        public AnimationClip GetClip(string _name)
        {
            AnimationState state;
            if (_name != null && this.states.TryGetValue(_name, out state)) return state.clip;
            if (this.m_Animation != null && this.m_Animation.name == _name) return this.m_Animation;
            return Array.Find(this.m_Animations ?? new AnimationClip[0], c => c != null && c.name == _name);
        }

        public void AddClip(AnimationClip _clip, string _newName) { this.states[_newName] = new AnimationState { name = _newName, clip = _clip }; }
        public bool Play() { return this.m_Animation != null && this.Play(this.m_Animation.name); }

        public bool Play(string _animation)
        {
            AnimationState state = this.GetState(_animation);
            if (state == null) return false;
            if (this.playing != null) this.playing.enabled = false;
            state.time = 0f;
            state.enabled = true;
            state.weight = 1f;
            this.playing = state;
            return true;
        }

        public bool IsPlaying(string _name) { return this.playing != null && this.playing.name == _name; }
        public void Stop() { if (this.playing != null) this.playing.enabled = false; this.playing = null; }
        public void Rewind() { if (this.playing != null) this.playing.time = 0f; }
    }
}
