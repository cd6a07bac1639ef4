/*
 * One manager serves both directions. StartRecording subscribes to the combat's skill and
 * auto-mode events and stamps each input with tickCount, and StopRecording stores the totals in
 * the match result and unsubscribes. StartReplay instead resets the read cursors, and each
 * IncrementTickCount then feeds the inputs that are due back into CombatManager in order.
 * recording and replaying are never both set, and outside either one, ticks are not counted.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Records a combat so that it can be played again. The combat itself is deterministic (seeded
/// randoms, fixed steps), so a replay holds only what the player did by hand: the skills cast and
/// the auto mode switches, each stamped with the tick count (the combat's progress counter, moved
/// on by IncrementTickCount) at which it happened. Replaying re-applies them at the same ticks and
/// reports a verification failure when the combat drifts from the recording.
/// </summary>
public class ReplayManager : MonoBehaviour
{
    [Serializable]
    public class RecordedSkill
    {
        /// <summary>
        /// The value of tickCount when the input happened; an input before the first tick is
        /// stamped 0.
        /// </summary>
        public int tick;
        public string skillId;
        public string executerId;
        public bool executerIsPlayer;
        public string targetId;
        public float x;
        public float y;
        public float z;
    }

    [Serializable]
    public class RecordedAutoMode
    {
        public int tick;
        public bool enabled;
    }

    [Serializable]
    public class ReplayInfo
    {
        public int totalTicks;
        public List<RecordedSkill> skills = new List<RecordedSkill>();
        public List<RecordedAutoMode> autoModes = new List<RecordedAutoMode>();
    }

    public event Action OnReplayVerificationFailed;

    /// <summary>
    /// Records every combat, whatever the match says, and logs the ticks.
    /// </summary>
    public bool debugSaveReplay;

    private CombatManager combatManager;
    private ReplayInfo recording;
    private ReplayInfo replaying;
    /// <summary>
    /// Ticks counted since StartRecording or StartReplay.
    /// </summary>
    private int tickCount;
    /// <summary>
    /// Indices of the next skill and auto-mode entries to replay; all entries before them have
    /// already been applied.
    /// </summary>
    private int nextSkill;
    private int nextAutoMode;
    /// <summary>
    /// Makes OnReplayVerificationFailed fire at most once per replay.
    /// </summary>
    private bool verificationFailed;

    public void StartRecording(CombatManager _combatManager)
    {
        this.combatManager = _combatManager;
        this.recording = new ReplayInfo();
        this.replaying = null;
        this.tickCount = 0;
        this.combatManager.SkillsManager.OnSkillApplied += this.HandleOnSkillApplied;
        this.combatManager.OnAutoModeModified += this.HandleOnAutoModeModified;
    }

    public void StopRecording(MatchResult _result)
    {
        if (this.recording == null)
        {
            return;
        }
        // totalTicks lets the replay check that it has not run longer than the recorded combat.
        this.recording.totalTicks = this.tickCount;
        if (_result != null)
        {
            _result.replayInfo = this.recording;
        }
        this.Unsubscribe();
        this.recording = null;
    }

    public void StartReplay(ReplayInfo _replayInfo)
    {
        this.combatManager = CombatManager.Instance;
        // A null replay becomes an empty one with totalTicks 0, so the first tick already exceeds
        // it and fails verification.
        this.replaying = _replayInfo ?? new ReplayInfo();
        this.recording = null;
        this.tickCount = 0;
        this.nextSkill = 0;
        this.nextAutoMode = 0;
        this.verificationFailed = false;
    }

    public void StopReplay()
    {
        // A mismatch here is only logged, not reported through OnReplayVerificationFailed.
        if (this.replaying != null && this.tickCount != this.replaying.totalTicks)
        {
            Debug.LogWarning("[ReplayManager] replay ended at tick " + this.tickCount + ", recorded " + this.replaying.totalTicks);
        }
        this.replaying = null;
    }

    public void IncrementTickCount()
    {
        this.IncrementTickCount(null);
    }

    public void IncrementTickCount(string _message)
    {
        if (this.recording == null && this.replaying == null)
        {
            return;
        }

        // The count rises before the inputs are replayed: an input stamped 5 runs right after the
        // fifth call, and one stamped 0 runs after the first.
        this.tickCount++;
        if (this.debugSaveReplay && _message != null)
        {
            Debug.Log("[ReplayManager] tick " + this.tickCount + ": " + _message);
        }

        if (this.replaying != null)
        {
            this.PlayRecordedInputs();
        }
    }

    private void PlayRecordedInputs()
    {
        // Auto-mode changes due at a tick are applied before the skills due at that tick, and the
        // <= catches up on any entry whose tick has already passed.
        while (this.nextAutoMode < this.replaying.autoModes.Count && this.replaying.autoModes[this.nextAutoMode].tick <= this.tickCount)
        {
            this.combatManager.ToggleAutoMode(this.replaying.autoModes[this.nextAutoMode].enabled);
            this.nextAutoMode++;
        }

        // replaying is re-checked on each pass, so the loop stops if StopReplay runs during a cast
        // or a failure handler.
        while (this.replaying != null && this.nextSkill < this.replaying.skills.Count && this.replaying.skills[this.nextSkill].tick <= this.tickCount)
        {
            RecordedSkill recorded = this.replaying.skills[this.nextSkill];
            this.nextSkill++;
            if (!this.ApplyRecordedSkill(recorded))
            {
                this.VerificationFailed();
            }
        }

        // For example, with totalTicks 120, the 121st tick reports a failure.
        if (this.replaying != null && this.tickCount > this.replaying.totalTicks)
        {
            this.VerificationFailed();
        }
    }

    private bool ApplyRecordedSkill(RecordedSkill _recorded)
    {
        AbstractFighter executer = this.combatManager.GetFighter(_recorded.executerId);
        // Fails if the recorded fighter is gone, dead or now on the other side.
        if (executer == null || executer.IsDead() || executer.IsPlayer != _recorded.executerIsPlayer)
        {
            return false;
        }
        // A skill id that does not load as an ActiveSkillSO also fails.
        ActiveSkillSO skill = FighterManager.Instance.LoadSkill(_recorded.skillId, false) as ActiveSkillSO;
        if (skill == null)
        {
            return false;
        }
        // No target id means the skill is cast without a target, at the recorded position.
        AbstractFighter target = string.IsNullOrEmpty(_recorded.targetId) ? null : this.combatManager.GetFighter(_recorded.targetId);
        Vector3 position = new Vector3(_recorded.x, _recorded.y, _recorded.z);
        // The result of ApplyActiveSkill becomes the verification result for this input.
        return this.combatManager.SkillsManager.ApplyActiveSkill(skill, executer, target, position, false);
    }

    private void VerificationFailed()
    {
        if (this.verificationFailed)
        {
            return;
        }
        this.verificationFailed = true;
        if (this.OnReplayVerificationFailed != null)
        {
            this.OnReplayVerificationFailed();
        }
    }

    /// <summary>
    /// Only casts by hand are recorded: those of the player's side while its skills AI (auto mode)
    /// is off. The AI's casts come back by themselves in a replay.
    /// </summary>
    private void HandleOnSkillApplied(SkillScriptableObject _skill, ActionController _action, bool _isDuplicated, bool _interrupted, bool _inmediate)
    {
        if (this.recording == null || _action == null || _action.Executer == null)
        {
            return;
        }
        if (!_action.Executer.IsPlayer || this.combatManager.skillsAIDirector.attackerEvaluator.IsEnabled())
        {
            return;
        }

        RecordedSkill recorded = new RecordedSkill();
        recorded.tick = this.tickCount;
        recorded.skillId = _skill.ID();
        recorded.executerId = _action.Executer.GetFighterId();
        recorded.executerIsPlayer = _action.Executer.IsPlayer;
        // The target position is kept even when there is a target, so both are restored on replay.
        recorded.targetId = _action.Target != null ? _action.Target.GetFighterId() : null;
        recorded.x = _action.TargetPosition.x;
        recorded.y = _action.TargetPosition.y;
        recorded.z = _action.TargetPosition.z;
        this.recording.skills.Add(recorded);
    }

    private void HandleOnAutoModeModified(bool _enabled)
    {
        if (this.recording == null)
        {
            return;
        }
        // Every switch reported while recording is stored, unlike skills, which are filtered
        // above.
        RecordedAutoMode recorded = new RecordedAutoMode();
        recorded.tick = this.tickCount;
        recorded.enabled = _enabled;
        this.recording.autoModes.Add(recorded);
    }

    private void Unsubscribe()
    {
        if (this.combatManager != null)
        {
            this.combatManager.SkillsManager.OnSkillApplied -= this.HandleOnSkillApplied;
            this.combatManager.OnAutoModeModified -= this.HandleOnAutoModeModified;
        }
    }

    private void OnDestroy()
    {
        this.Unsubscribe();
    }
}
