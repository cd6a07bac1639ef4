// Stand-in for Unity's Animator (+ AnimatorStateInfo, AnimatorTransitionInfo, MatchTargetWeightMask, HumanBodyBones):
// plays the state machine of its RuntimeAnimatorController (see AnimationClips.cs) as the player loop advances:
// parameters and triggers drive the transitions, the current state reports its name/tag/normalized time, the clip of a
// playing state raises its animation events through SendMessage on the GameObject and sets the float parameters it
// animates, and state behaviours are called.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public enum HumanBodyBones
    {
        Hips = 0, LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, LeftFoot, RightFoot, Spine, Chest, Neck, Head,
        LeftShoulder, RightShoulder, LeftUpperArm, RightUpperArm, LeftLowerArm, RightLowerArm, LeftHand, RightHand
    }

    public struct MatchTargetWeightMask
    {
        public Vector3 positionXYZWeight;
        public float rotationWeight;
        public MatchTargetWeightMask(Vector3 _positionXYZWeight, float _rotationWeight)
        {
            this.positionXYZWeight = _positionXYZWeight;
            this.rotationWeight = _rotationWeight;
        }
    }

    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; internal set; }
        public int shortNameHash { get; internal set; }
        public int nameHash { get { return this.fullPathHash; } }
        public int tagHash { get; internal set; }
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public float speed { get; internal set; }
        public float speedMultiplier { get; internal set; }
        public bool loop { get; internal set; }

        public bool IsName(string _name)
        {
            int hash = Animator.StringToHash(_name);
            return hash != 0 && (hash == this.fullPathHash || hash == this.shortNameHash);
        }

        public bool IsTag(string _tag) { return Animator.StringToHash(_tag) == this.tagHash; }
    }

    public struct AnimatorTransitionInfo
    {
        public int fullPathHash { get; internal set; }
        public int nameHash { get; internal set; }
        public int userNameHash { get; internal set; }
        public float normalizedTime { get; internal set; }
        public float duration { get; internal set; }
        public bool anyState { get; internal set; }
        public bool IsName(string _name) { return Animator.StringToHash(_name) == this.nameHash; }
        public bool IsUserName(string _name) { return Animator.StringToHash(_name) == this.userNameHash; }
    }

    public class Animator : Behaviour, IFrameUpdated
    {
        public Animator() { FrameUpdates.Ensure(); }

        private const string LAYER = "Base Layer.";

        /// <summary>A state being played: which state, its clip, and its time in seconds.</summary>
        private class Playing
        {
            public RuntimeAnimatorController.State state;
            public AnimationClip clip;
            public float time;
            public float Length { get { return this.clip != null && this.clip.length > 0f ? this.clip.length : 1f; } }
            public bool Loop { get { return this.clip != null && this.clip.isLooping; } }
            public float Normalized { get { return this.time / this.Length; } }
        }

        [SerializeField] private RuntimeAnimatorController m_Controller;
        [SerializeField] private Avatar m_Avatar;
        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public float speed { get; set; } = 1f;
        public bool fireEvents { get; set; } = true;

        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        private readonly Dictionary<int, int> ints = new Dictionary<int, int>();
        private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        private readonly HashSet<int> triggers = new HashSet<int>();
        // Play state: not copied by Instantiate (a clone starts afresh, as in Unity).
        [NonSerialized] private Playing current;
        [NonSerialized] private Playing next;
        [NonSerialized] private RuntimeAnimatorController.Transition transition;
        [NonSerialized] private float transitionTime;
        [NonSerialized] private float transitionDuration;
        [NonSerialized] private int lastUpdatedFrame = -1;
        [NonSerialized] private int playedFrame = -1;
        [NonSerialized] private bool matching;
        [NonSerialized] private Vector3 matchPosition;
        [NonSerialized] private Quaternion matchRotation;
        [NonSerialized] private MatchTargetWeightMask matchMask;
        [NonSerialized] private float matchStart;
        [NonSerialized] private float matchEnd;
        [NonSerialized] private Vector3 matchFromPosition;
        [NonSerialized] private Quaternion matchFromRotation;
        [NonSerialized] private Playing matchState;

        public Vector3 lookAtPosition { get; private set; }
        public float lookAtWeight { get; private set; }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return this.m_Controller; }
            set
            {
                // A new controller keeps the state being played when the same state machine is behind it (override
                // copies), else restarts in the default state.
                RuntimeAnimatorController previous = this.m_Controller;
                this.m_Controller = value;
                if (previous != null && value != null && previous.Definition == value.Definition && this.current != null)
                {
                    this.current.clip = value.ResolveClip(this.current.state.clip);
                    if (this.next != null) this.next.clip = value.ResolveClip(this.next.state.clip);
                }
                else
                {
                    this.current = null;
                    this.next = null;
                    this.transition = null;
                }
            }
        }

        public Avatar avatar { get { return this.m_Avatar; } set { this.m_Avatar = value; } }
        public bool isHuman { get { return this.m_Avatar != null && this.m_Avatar.isHuman; } }
        public bool hasBoundPlayables { get { return this.m_Controller != null; } }
        public bool isInitialized { get { return this.m_Controller != null; } }
        public bool isMatchingTarget { get { return this.matching; } }
        /// <summary>
        /// Always 1 in this stub, since only the base layer is modelled; in Unity this is the
        /// number of layers in the controller.
        /// </summary>
        public int layerCount { get { return 1; } }

        /// <summary>Root-motion velocity: the playing clip's average speed, turned into world space.</summary>
        public Vector3 velocity
        {
            get
            {
                this.EnsureStarted();
                if (this.current == null || this.current.clip == null) return Vector3.zero;
                return this.transform.rotation * (this.current.clip.averageSpeed * (this.speed * this.current.state.speed));
            }
        }

        /// <summary>Unity's name hash (CRC-32 of the UTF-8 name).</summary>
        public static int StringToHash(string _name)
        {
            if (string.IsNullOrEmpty(_name)) return 0;
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(_name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return unchecked((int)~crc);
        }

        #region Parameters
        public void SetFloat(string _name, float _value) { this.floats[StringToHash(_name)] = _value; }
        public void SetFloat(int _id, float _value) { this.floats[_id] = _value; }

        /// <summary>Damped set: moves toward the value, reaching about two thirds of the way in dampTime.</summary>
        public void SetFloat(string _name, float _value, float _dampTime, float _deltaTime)
        {
            this.SetFloat(StringToHash(_name), _value, _dampTime, _deltaTime);
        }

        public void SetFloat(int _id, float _value, float _dampTime, float _deltaTime)
        {
            float now = this.GetFloat(_id);
            float k = _dampTime <= 0f ? 1f : 1f - Mathf.Exp(-_deltaTime / _dampTime);
            this.floats[_id] = now + (_value - now) * k;
        }

        public float GetFloat(string _name) { return this.GetFloat(StringToHash(_name)); }
        public float GetFloat(int _id) { float v; return this.floats.TryGetValue(_id, out v) ? v : 0f; }
        public void SetInteger(string _name, int _value) { this.ints[StringToHash(_name)] = _value; }
        public void SetInteger(int _id, int _value) { this.ints[_id] = _value; }
        public int GetInteger(string _name) { return this.GetInteger(StringToHash(_name)); }
        public int GetInteger(int _id) { int v; return this.ints.TryGetValue(_id, out v) ? v : 0; }
        public void SetBool(string _name, bool _value) { this.bools[StringToHash(_name)] = _value; }
        public void SetBool(int _id, bool _value) { this.bools[_id] = _value; }
        public bool GetBool(string _name) { return this.GetBool(StringToHash(_name)); }
        public bool GetBool(int _id) { bool v; return this.bools.TryGetValue(_id, out v) && v; }
        public void SetTrigger(string _name) { this.triggers.Add(StringToHash(_name)); }
        public void SetTrigger(int _id) { this.triggers.Add(_id); }
        public void ResetTrigger(string _name) { this.triggers.Remove(StringToHash(_name)); }
        public void ResetTrigger(int _id) { this.triggers.Remove(_id); }
        #endregion

        #region State queries
        /// <summary>
        /// The layer index is ignored here and in the other layer-taking queries, Play and
        /// CrossFade, so every call acts on the single modelled layer; Unity reads or drives the
        /// layer given.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int _layerIndex)
        {
            this.EnsureStarted();
            return this.Info(this.current);
        }

        public AnimatorStateInfo GetNextAnimatorStateInfo(int _layerIndex)
        {
            this.EnsureStarted();
            return this.Info(this.next);
        }

        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int _layerIndex)
        {
            if (this.next == null) return new AnimatorTransitionInfo();
            string from = this.transition != null && !string.IsNullOrEmpty(this.transition.from) ? this.transition.from : this.current.state.name;
            return new AnimatorTransitionInfo
            {
                nameHash = StringToHash(LAYER + from + " -> " + LAYER + this.next.state.name),
                fullPathHash = StringToHash(LAYER + from + " -> " + LAYER + this.next.state.name),
                userNameHash = this.transition != null ? StringToHash(this.transition.name) : 0,
                anyState = this.transition != null && string.IsNullOrEmpty(this.transition.from),
                duration = this.transitionDuration,
                normalizedTime = this.transitionDuration > 0f ? this.transitionTime / this.transitionDuration : 1f
            };
        }

        public bool IsInTransition(int _layerIndex) { return this.next != null; }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int _layerIndex)
        {
            this.EnsureStarted();
            return this.current != null && this.current.clip != null ? new[] { new AnimatorClipInfo { clip = this.current.clip, weight = 1f } } : new AnimatorClipInfo[0];
        }

        public AnimatorClipInfo[] GetNextAnimatorClipInfo(int _layerIndex)
        {
            return this.next != null && this.next.clip != null ? new[] { new AnimatorClipInfo { clip = this.next.clip, weight = 1f } } : new AnimatorClipInfo[0];
        }

        public bool HasState(int _layerIndex, int _stateId) { return this.FindState(_stateId) != null; }

        private AnimatorStateInfo Info(Playing _playing)
        {
            if (_playing == null) return new AnimatorStateInfo();
            // speedMultiplier is fixed at 1 in this stub, whereas Unity reports the value of the
            // state's speed-multiplier parameter.
            return new AnimatorStateInfo
            {
                fullPathHash = StringToHash(LAYER + _playing.state.name),
                shortNameHash = StringToHash(_playing.state.name),
                tagHash = StringToHash(_playing.state.tag),
                normalizedTime = _playing.Normalized,
                length = _playing.Length,
                speed = _playing.state.speed,
                speedMultiplier = 1f,
                loop = _playing.Loop
            };
        }
        #endregion

        #region Play
        public void Play(string _stateName) { this.Play(StringToHash(_stateName), -1, float.NegativeInfinity); }
        public void Play(string _stateName, int _layer) { this.Play(StringToHash(_stateName), _layer, float.NegativeInfinity); }
        public void Play(string _stateName, int _layer, float _normalizedTime) { this.Play(StringToHash(_stateName), _layer, _normalizedTime); }
        public void Play(int _stateNameHash) { this.Play(_stateNameHash, -1, float.NegativeInfinity); }
        public void Play(int _stateNameHash, int _layer) { this.Play(_stateNameHash, _layer, float.NegativeInfinity); }

        /// <summary>Jumps to the state at once (from its start unless a normalized time is given).</summary>
        public void Play(int _stateNameHash, int _layer, float _normalizedTime)
        {
            RuntimeAnimatorController.State state = this.FindState(_stateNameHash);
            if (state == null) return;
            this.EnsureStarted();
            // Without a time, playing the state already playing goes on as it is.
            if (float.IsNegativeInfinity(_normalizedTime) && this.next == null && this.current != null && this.current.state == state) return;
            this.FinishTransition(false);
            this.playedFrame = Time.frameCount;
            Playing playing = this.Make(state);
            playing.time = float.IsNegativeInfinity(_normalizedTime) ? 0f : _normalizedTime * playing.Length;
            this.Enter(playing, null, 0f, true);
        }

        public void CrossFade(string _stateName, float _normalizedTransitionDuration) { this.CrossFade(StringToHash(_stateName), _normalizedTransitionDuration, -1, 0f); }
        public void CrossFade(string _stateName, float _normalizedTransitionDuration, int _layer) { this.CrossFade(StringToHash(_stateName), _normalizedTransitionDuration, _layer, 0f); }
        public void CrossFade(string _stateName, float _normalizedTransitionDuration, int _layer, float _normalizedTimeOffset) { this.CrossFade(StringToHash(_stateName), _normalizedTransitionDuration, _layer, _normalizedTimeOffset); }
        public void CrossFade(int _stateHashName, float _normalizedTransitionDuration) { this.CrossFade(_stateHashName, _normalizedTransitionDuration, -1, 0f); }

        /// <summary>Blends into the state over a duration given as a fraction of the current state's length.</summary>
        public void CrossFade(int _stateHashName, float _normalizedTransitionDuration, int _layer, float _normalizedTimeOffset)
        {
            RuntimeAnimatorController.State state = this.FindState(_stateHashName);
            if (state == null) return;
            this.EnsureStarted();
            float duration = _normalizedTransitionDuration * (this.current != null ? this.current.Length : 0f);
            this.CrossFadeInFixedTime(state, duration, _normalizedTimeOffset);
        }

        public void CrossFadeInFixedTime(string _stateName, float _fixedTransitionDuration)
        {
            RuntimeAnimatorController.State state = this.FindState(StringToHash(_stateName));
            if (state == null) return;
            this.EnsureStarted();
            this.CrossFadeInFixedTime(state, _fixedTransitionDuration, 0f);
        }

        private void CrossFadeInFixedTime(RuntimeAnimatorController.State _state, float _duration, float _offset)
        {
            this.FinishTransition(false);
            this.playedFrame = Time.frameCount;
            Playing playing = this.Make(_state);
            playing.time = _offset * playing.Length;
            this.Enter(playing, null, _duration, true);
        }

        public void Rebind() { this.current = null; this.next = null; this.transition = null; this.floats.Clear(); this.ints.Clear(); this.bools.Clear(); this.triggers.Clear(); }
        #endregion

        #region IK, bones and target matching
        public void SetLookAtPosition(Vector3 _lookAtPosition) { this.lookAtPosition = _lookAtPosition; }
        public void SetLookAtWeight(float _weight) { this.lookAtWeight = _weight; }
        /// <summary>
        /// Body, head, eyes and clamp weights are dropped in this stub, and only the overall weight
        /// is kept; Unity applies each of them to the look-at IK.
        /// </summary>
        public void SetLookAtWeight(float _weight, float _bodyWeight) { this.lookAtWeight = _weight; }
        public void SetLookAtWeight(float _weight, float _bodyWeight, float _headWeight) { this.lookAtWeight = _weight; }
        public void SetLookAtWeight(float _weight, float _bodyWeight, float _headWeight, float _eyesWeight) { this.lookAtWeight = _weight; }
        public void SetLookAtWeight(float _weight, float _bodyWeight, float _headWeight, float _eyesWeight, float _clampWeight) { this.lookAtWeight = _weight; }

        /// <summary>The bone of a humanoid: the descendant named after it (e.g. "Hips", "mixamorig:Hips"), else null.</summary>
        public Transform GetBoneTransform(HumanBodyBones _humanBoneId)
        {
            // Bones are found by a name match on descendants in this stub, unlike Unity, which
            // maps each human bone through the Avatar's human description whatever the transform
            // is called.
            if (!this.isHuman) return null;
            return FindBone(this.transform, _humanBoneId.ToString());
        }

        private static Transform FindBone(Transform _parent, string _bone)
        {
            for (int i = 0; i < _parent.childCount; i++)
            {
                Transform child = _parent.GetChild(i);
                if (child.name == _bone || child.name.EndsWith(":" + _bone) || child.name.EndsWith("_" + _bone) || child.name.EndsWith(" " + _bone)) return child;
                Transform found = FindBone(child, _bone);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>Moves the object so that it reaches the target between the start and end normalized times of the
        /// current state (weights per axis and for the rotation).</summary>
        public void MatchTarget(Vector3 _matchPosition, Quaternion _matchRotation, AvatarTarget _targetBodyPart, MatchTargetWeightMask _weightMask, float _startNormalizedTime, float _targetNormalizedTime = 1f)
        {
            // The target body part is ignored in this stub: the GameObject's own transform is
            // moved toward the target, whereas Unity matches the chosen body part.
            this.EnsureStarted();
            if (this.current == null) return;
            this.matching = true;
            this.matchPosition = _matchPosition;
            this.matchRotation = _matchRotation;
            this.matchMask = _weightMask;
            this.matchStart = _startNormalizedTime;
            this.matchEnd = _targetNormalizedTime;
            this.matchState = this.current;
            this.matchFromPosition = this.transform.position;
            this.matchFromRotation = this.transform.rotation;
        }

        public void InterruptMatchTarget(bool _completeMatch = true)
        {
            if (this.matching && _completeMatch) this.ApplyMatch(1f);
            this.matching = false;
        }

        private void UpdateMatch()
        {
            if (!this.matching) return;
            if (this.current != this.matchState) { this.matching = false; return; }
            float t = this.current.Normalized;
            if (t < this.matchStart) { this.matchFromPosition = this.transform.position; this.matchFromRotation = this.transform.rotation; return; }
            float span = this.matchEnd - this.matchStart;
            float k = span <= 0f ? 1f : Mathf.Clamp01((t - this.matchStart) / span);
            this.ApplyMatch(k);
            if (k >= 1f) this.matching = false;
        }

        private void ApplyMatch(float _k)
        {
            Vector3 w = this.matchMask.positionXYZWeight;
            Vector3 p = Vector3.Lerp(this.matchFromPosition, this.matchPosition, _k);
            Vector3 from = this.matchFromPosition;
            this.transform.position = new Vector3(Mathf.Lerp(from.x, p.x, w.x), Mathf.Lerp(from.y, p.y, w.y), Mathf.Lerp(from.z, p.z, w.z));
            if (this.matchMask.rotationWeight > 0f)
            {
                this.transform.rotation = Quaternion.Lerp(this.matchFromRotation, this.matchRotation, _k * this.matchMask.rotationWeight);
            }
        }
        #endregion

        #region State machine
        void IFrameUpdated.FrameUpdate()
        {
            if (Time.frameCount == this.lastUpdatedFrame) return;
            // Frames missed mean the animator was disabled or its object inactive: as in Unity it starts again from the
            // default state (unless a state was played since it came back).
            if (this.lastUpdatedFrame >= 0 && this.lastUpdatedFrame < Time.frameCount - 1 && this.playedFrame != Time.frameCount)
            {
                this.current = null;
                this.next = null;
                this.transition = null;
                this.matching = false;
            }
            this.lastUpdatedFrame = Time.frameCount;
            float dt = this.updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            this.Advance(dt);
        }

        private RuntimeAnimatorController.State FindState(int _hash)
        {
            if (this.m_Controller == null) return null;
            return this.m_Controller.Definition.states.Find(s => s != null && (StringToHash(s.name) == _hash || StringToHash(LAYER + s.name) == _hash));
        }

        private RuntimeAnimatorController.State FindState(string _name)
        {
            return this.m_Controller == null ? null : this.m_Controller.Definition.states.Find(s => s != null && s.name == _name);
        }

        private Playing Make(RuntimeAnimatorController.State _state)
        {
            return new Playing { state = _state, clip = this.m_Controller.ResolveClip(_state.clip) };
        }

        /// <summary>Starts in the default state the first time the animator is used.</summary>
        private void EnsureStarted()
        {
            if (this.current != null || this.m_Controller == null) return;
            List<RuntimeAnimatorController.State> states = this.m_Controller.Definition.states;
            if (states.Count == 0 || states[0] == null) return;
            Playing first = this.Make(states[0]);
            this.current = first;
            this.FireEvents(first, -1f, 0f);
            this.CallBehaviours(first, 0);
        }

        /// <summary>Starts a state: at once (duration 0) or as the target of a transition.</summary>
        private void Enter(Playing _target, RuntimeAnimatorController.Transition _transition, float _duration, bool _fireStartEvents)
        {
            if (this.current == null || _duration <= 0f)
            {
                Playing old = this.current;
                this.current = _target;
                this.next = null;
                this.transition = null;
                if (old != null) this.CallBehaviours(old, 2);
                this.CallBehaviours(_target, 0);
            }
            else
            {
                this.next = _target;
                this.transition = _transition;
                this.transitionTime = 0f;
                this.transitionDuration = _duration;
                this.CallBehaviours(_target, 0);
            }
            if (_fireStartEvents) this.FireEvents(_target, _target.time - 0.0001f, _target.time);
        }

        /// <summary>Ends the running transition: the target becomes the current state.</summary>
        private void FinishTransition(bool _complete)
        {
            if (this.next == null) return;
            Playing old = this.current;
            this.current = this.next;
            this.next = null;
            this.transition = null;
            this.CallBehaviours(old, 2);
        }

        private void Advance(float _deltaTime)
        {
            if (!this.isActiveAndEnabled || this.m_Controller == null) return;
            this.EnsureStarted();
            if (this.current == null) return;
            float dt = _deltaTime * this.speed;

            this.Step(this.current, dt);
            if (this.next != null)
            {
                this.Step(this.next, dt);
                this.transitionTime += dt;
                if (this.transitionTime >= this.transitionDuration) this.FinishTransition(true);
            }
            if (this.current == null) return;
            this.UpdateMatch();
            this.CallBehaviours(this.current, 1);
            if (this.next == null) this.TakeTransition();
        }

        /// <summary>Moves a state's time on and raises the events of its clip passed over.</summary>
        private void Step(Playing _playing, float _dt)
        {
            float before = _playing.time;
            // As in Unity, the normalized time goes on past 1 when a non-looping clip has ended (its pose holds).
            float after = before + _dt * _playing.state.speed;
            _playing.time = after;
            if (_playing.clip != null)
            {
                foreach (AnimationClip.ParameterCurve c in _playing.clip.parameterCurves) { this.floats[StringToHash(c.parameter)] = c.curve.Evaluate(after); }
            }
            if (after > before) this.FireEvents(_playing, before, after);
        }

        /// <summary>Events whose time lies in (from, to], across loop cycles of a looping clip.</summary>
        private void FireEvents(Playing _playing, float _from, float _to)
        {
            if (!this.fireEvents || _playing.clip == null) return;
            AnimationEvent[] events = _playing.clip.events;
            if (events.Length == 0) return;
            float length = _playing.Length;
            int firstCycle = _playing.Loop ? Mathf.FloorToInt(Math.Max(0f, _from) / length) : 0;
            int lastCycle = _playing.Loop ? Mathf.FloorToInt(_to / length) : 0;
            for (int cycle = firstCycle; cycle <= lastCycle; cycle++)
            {
                foreach (AnimationEvent e in events)
                {
                    float at = cycle * length + e.time;
                    if (at > _from && at <= _to)
                    {
                        this.SendEvent(e);
                    }
                }
            }
        }

        /// <summary>Calls the method named by the event on each script of the GameObject, passing the parameter its
        /// signature asks for (none, float, int, string, object, or the AnimationEvent).</summary>
        private void SendEvent(AnimationEvent _event)
        {
            if (string.IsNullOrEmpty(_event.functionName) || this.gameObject == null) return;
            foreach (MonoBehaviour script in this.GetComponents<MonoBehaviour>())
            {
                if (script == null) continue;
                for (Type type = script.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    MethodInfo method = null;
                    foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == _event.functionName && m.GetParameters().Length <= 1) { method = m; break; }
                    }
                    if (method == null) continue;
                    ParameterInfo[] ps = method.GetParameters();
                    object arg = null;
                    if (ps.Length == 1)
                    {
                        Type p = ps[0].ParameterType;
                        if (p == typeof(float)) arg = _event.floatParameter;
                        else if (p == typeof(int)) arg = _event.intParameter;
                        else if (p == typeof(string)) arg = _event.stringParameter;
                        else if (p == typeof(AnimationEvent)) arg = _event;
                        else if (p.IsEnum) arg = Enum.ToObject(p, _event.intParameter);
                        else if (p.IsInstanceOfType(_event.objectReferenceParameter)) arg = _event.objectReferenceParameter;
                    }
                    try
                    {
                        method.Invoke(script, ps.Length == 1 ? new[] { arg } : null);
                    }
                    catch (TargetInvocationException e)
                    {
                        EngineLoop.ReportException(e.InnerException ?? e);
                    }
                    break;
                }
            }
        }

        /// <summary>0 enter, 1 update, 2 exit.</summary>
        private void CallBehaviours(Playing _playing, int _what)
        {
            if (_playing == null || _playing.state.behaviours == null) return;
            AnimatorStateInfo info = this.Info(_playing);
            foreach (StateMachineBehaviour b in _playing.state.behaviours.ToArray())
            {
                if (b == null) continue;
                if (_what == 0) b.OnStateEnter(this, info, 0);
                else if (_what == 1) b.OnStateUpdate(this, info, 0);
                else b.OnStateExit(this, info, 0);
            }
        }

        /// <summary>Takes the first transition (any-state ones first) whose conditions and exit time hold, using up the
        /// triggers it tests.</summary>
        private void TakeTransition()
        {
            List<RuntimeAnimatorController.Transition> all = this.m_Controller.Definition.transitions;
            foreach (bool anyState in new[] { true, false })
            {
                foreach (RuntimeAnimatorController.Transition t in all)
                {
                    if (t == null || string.IsNullOrEmpty(t.from) != anyState) continue;
                    if (!anyState && t.from != this.current.state.name) continue;
                    if (t.conditions.Count == 0 && !t.hasExitTime) continue;
                    if (t.hasExitTime && this.current.Normalized < t.exitTime) continue;
                    if (!t.conditions.TrueForAll(this.Holds)) continue;
                    RuntimeAnimatorController.State target = this.FindState(t.to);
                    if (target == null) continue;
                    if (anyState && target == this.current.state && t.conditions.Count == 0) continue;
                    foreach (RuntimeAnimatorController.Condition c in t.conditions) this.triggers.Remove(StringToHash(c.parameter));
                    this.Enter(this.Make(target), t, t.duration, true);
                    return;
                }
            }
        }

        private bool Holds(RuntimeAnimatorController.Condition _condition)
        {
            int id = StringToHash(_condition.parameter);
            float value;
            if (this.triggers.Contains(id)) value = 1f;
            else if (this.bools.ContainsKey(id)) value = this.bools[id] ? 1f : 0f;
            else if (this.ints.ContainsKey(id)) value = this.ints[id];
            else value = this.GetFloat(id);
            switch (_condition.mode)
            {
                case RuntimeAnimatorController.Condition.Mode.If: return value != 0f;
                case RuntimeAnimatorController.Condition.Mode.IfNot: return value == 0f;
                case RuntimeAnimatorController.Condition.Mode.Greater: return value > _condition.threshold;
                case RuntimeAnimatorController.Condition.Mode.Less: return value < _condition.threshold;
                case RuntimeAnimatorController.Condition.Mode.Equals: return value == _condition.threshold;
                default: return value != _condition.threshold;
            }
        }
        #endregion
    }
}
