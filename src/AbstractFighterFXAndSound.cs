/*
 * Plays combat feedback for one fighter. Notifier, life and attack events reach private handlers.
 * These pick clips and particle prefabs from fxContainer and pass them to SoundManager,
 * ParticleSystemManager, the main camera's shake component or the combat time controller. The
 * public On... methods and TogglePushed can also be called directly. Update shares state with two
 * paths: it sets the pushed loop's volume from how far the fighter moved since the last frame, and
 * it fades the skin tint set by HandleOnLifeChange back to black.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Turns the fighter's animation, life and attack events into sounds, particles, camera shake and
/// skin tints. Handlers are attached in Start, which OnEnable runs again after a disable, and
/// detached in OnDisable.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class AbstractFighterFXAndSound : MonoBehaviour {

    /// <summary>
    /// Holds every clip and particle prefab used here except the skill FX clip. The handlers read
    /// it without a null check, so it must be assigned before any event fires.
    /// </summary>
    public FXHitContainerCombat fxContainer;
    /// <summary>
    /// Used as the pitch for most 3D sounds. Attack-start sounds multiply it by a random 0.8–1.2.
    /// Heavy-hit-floor, block, hit and fall sounds ignore it.
    /// </summary>
    [Tooltip("Most of the sounds will be modified by this pitch.Must in in sync qith the city one")]
    public float  defaultPitchMultiplier = 1;

    /// <summary>
    /// Created by TogglePushed(true) and stopped, then destroyed, by TogglePushed(false), which
    /// reads the instance stored by the earlier true call.
    /// </summary>
    GameObject pushedParticles;

    AbstractFighter fighter;
    Weapon myWeapon;

    /// <summary>
    /// Reset when pushing starts, so the first volume delta in Update is not measured from a stale
    /// or zero position.
    /// </summary>
    Vector3 lastPosition = Vector3.zero;

    Renderer myRenderer;
    /// <summary>
    /// Both tints have zero blue and zero alpha. Update lerps whichever one is applied toward
    /// black.
    /// </summary>
    Color damgeColorTint = new Color(0.7f, 0f, 0f, 0);
    Color recoverHealthColorTint = new Color(0f, 0.7f, 0f, 0);
    /// <summary>
    /// True while Update fades the skin tint. It is cleared once red and green both drop below
    /// 0.02.
    /// </summary>
    bool doColorAnim;
    /// <summary>
    /// Anchor for blocked-hit particles. OnHitBlocked needs it non-null, so the Animator needs a
    /// humanoid avatar with a hips bone.
    /// </summary>
    Transform hipsTransform;
    // Use this for initialization
    void Start() {
        // OnEnable reruns Start after a disable, so every subscription below needs a matching
        // removal in OnDisable; otherwise the handlers would be attached twice.
        fighter = GetComponent<AbstractFighter>();
        FighterEquipment fht = GetComponent<FighterEquipment>();
        // The weapon is optional. With no equipment, or nothing in the right-hand slot, myWeapon
        // stays null and heavy floor hits spawn at the fighter's position.
        if (fht != null) {
            EquipableItem w = fht.GetItem(SlotType.RightWeapon);
            if (w != null) {
                myWeapon = w.GetComponent<Weapon>();
            }
        }

        // stablish inital events
        AnimationNotifier noti = fighter.GetComponent<AnimationNotifier>();
        noti.OnHitGround += HandleOnHitGround;
        noti.OnDummyBlock += HandleOnDummyBlock;
        noti.OnAttackStart += HandleOnAttackStart;
        noti.OnHeavyHitFloor += HandleOnHeavyHitFloor;
        noti.OnShout += HandleOnShout;
        noti.OnDodge += HandleOnDodge;
        noti.OnTaunt += HandleOnTaunt;
        noti.OnJump += HandleOnJump;
        noti.OnSkillScream += HandleOnSkillScream;
        noti.OnSkillFx += HandleOnSkillFx;

        // life change event
        LifeModule life = fighter.GetComponent<LifeModule>();
        life.OnLifeChange += HandleOnLifeChange;

        // OnAttack handlers return the AttackResult. HandleOnAttack passes it back unchanged after
        // shaking the camera.
        fighter.OnAttack += HandleOnAttack;

        // killed
        life.OnKill += HandleOnKill;

        fighter.OnConditionMiss += HandleOnConditionMiss;

        // Looked up once here. HandleOnLifeChange retries the lookup while it is null.
        myRenderer = GetFighterSkinSkinnedMeshRenderer();

        hipsTransform = fighter.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Hips);

    }

    #region ANIMATION_NOTIFICATION_CONTROLLERS

    void HandleOnTaunt() {
        AudioClip clip = fxContainer.GetSoundClip(fxContainer.taunt);
        SoundManager.Instance.Play3DSound(clip, transform.position, defaultPitchMultiplier);
    }

    void HandleOnJump() {
        ParticleSystemManager.Instance.Emit(fxContainer.particleFallOrJump, transform.position, true);
        AudioClip clip = fxContainer.GetSoundClip(fxContainer.soundFxJump);
        SoundManager.Instance.Play3DSound(clip, transform.position, defaultPitchMultiplier);
    }

    void HandleOnDodge() {
        AudioClip clip = fxContainer.GetSoundClip(fxContainer.soundFxJump);
        // Dodge reuses the jump clip. The dust appears 0.2 s later, one unit above the fighter,
        // pointing backward.
        StartCoroutine(DelayedParticlePlay(fxContainer.particlesDodge,transform, 0.2f));
        SoundManager.Instance.Play3DSound(clip, transform.position, defaultPitchMultiplier);
    }

    /// <summary>
    /// Position and facing are read after the wait, so the particles appear where the fighter is
    /// when the delay ends.
    /// </summary>
    IEnumerator DelayedParticlePlay(GameObject _particles, Transform _target, float _delay) {
        yield return new WaitForSeconds(_delay);
        ParticleSystemManager.Instance.Emit(_particles, _target.position + Vector3.up, -_target.forward, true);
    }

    /// <summary>
    /// A clip sent with the event is used. A null or any non-clip object falls back to the
    /// container's shout clip.
    /// </summary>
    void HandleOnShout(Object _audioClip) {
        AudioClip clip = _audioClip as AudioClip;
        if(clip == null) {
            //take a default sound from the sample
            clip = fxContainer.GetSoundClip(fxContainer.shout);
        }
        
        SoundManager.Instance.Play3DSound(clip, transform.position, defaultPitchMultiplier);
    }

    void HandleOnSkillScream() {
        AudioClip clip = fxContainer.GetSoundClip(fxContainer.skillScream);
        SoundManager.Instance.Play3DSound(clip, transform.position, defaultPitchMultiplier);
    }

    /// <summary>
    /// Unlike HandleOnShout there is no fallback, so a non-clip argument passes a null clip to
    /// SoundManager.
    /// </summary>
    void HandleOnSkillFx(Object _audioClip) {
        AudioClip clip = _audioClip as AudioClip;
        SoundManager.Instance.Play3DSound(clip, transform.position, defaultPitchMultiplier);
    }

    void OnEnable() {
        // fighter is null before Start runs; Start attaches the handlers the first time, and
        // again here after a disable.
        if (fighter != null) {
            Start();
        }
    }

    /// <summary>
    /// Removes exactly the handlers Start added. fighter is null only if Start never ran, and in
    /// that case nothing was attached.
    /// </summary>
    void OnDisable() {
        if (fighter != null) {
            AnimationNotifier noti = fighter.GetComponent<AnimationNotifier>();
            noti.OnHitGround -= HandleOnHitGround;
            noti.OnDummyBlock -= HandleOnDummyBlock;
            noti.OnAttackStart -= HandleOnAttackStart;
            noti.OnHeavyHitFloor -= HandleOnHeavyHitFloor;
            noti.OnShout -= HandleOnShout;
            noti.OnDodge -= HandleOnDodge;
            noti.OnTaunt -= HandleOnTaunt;
            noti.OnJump -= HandleOnJump;
            noti.OnSkillScream -= HandleOnSkillScream;
            noti.OnSkillFx -= HandleOnSkillFx;

            LifeModule life = fighter.GetComponent<LifeModule>();
            life.OnLifeChange -= HandleOnLifeChange;
            life.OnKill -= HandleOnKill;
            fighter.OnConditionMiss -= HandleOnConditionMiss;

            fighter.OnAttack -= HandleOnAttack;
        }
    }
    #endregion

    void Update() {
        if (pushLoopSound != null) {
            // This is the squared distance moved in one frame. A move of 0.4 units gives 0.16, so
            // t = 0.16 / 0.32 = 0.5 and the loop plays at half volume. About 0.57 units or more
            // gives full volume.
            float sqrVelocity = (fighter.transform.position - lastPosition).sqrMagnitude;

            float t = Mathf.Clamp01(sqrVelocity / 0.32f);

            pushLoopSound.volume = t;
            lastPosition = fighter.transform.position;
        }

        if (doColorAnim) {
            // Lerping by deltaTime * 3 each frame only approaches black and never reaches it
            // exactly, so the threshold check below snaps the color to black and ends the fade.
            myRenderer.material.color = Color.Lerp(myRenderer.material.color, Color.black, Time.deltaTime * 3);
            // stop animation if is in black
            Color c = myRenderer.material.color;
            // Only red and green are tested because both tints start with zero blue.
            if (c.r < 0.02f) {
                if (myRenderer.material.color.g < 0.02f) {
                    myRenderer.material.color = Color.black;
                    doColorAnim = false;
                }
            }
        }

    }


    #region GENERAL_SOUNDS
    void HandleOnHitGround() {
        // A landing reuses the fall branch of OnFallOrJump.
        OnFallOrJump(false);
    }

    void HandleOnDummyBlock() {
        // Dummy blocks skip the slow motion and camera shake of a real block.
        OnHitBlocked(true);
    }

    void HandleOnAttackStart(float _value) {
        AudioClip clip = fxContainer.GetSoundClip(fxContainer.soundFxAttackStart);
        SoundManager.Instance.Play3DSound(clip, transform.position, Random.Range(0.8f, 1.2f)*defaultPitchMultiplier);
    }

    void HandleOnHeavyHitFloor(float _option) {
        AudioClip clip = fxContainer.GetSoundClip(fxContainer.soundHeavyHitFloor);
        SoundManager.Instance.Play3DSound(clip, transform.position, Random.Range(0.8f, 1.2f));

        Vector3 position = Vector3.zero;
        // An _option of 0 with a weapon places the effect at the weapon's hit point projected onto
        // the floor, lifted 0.01 units. Any other value, or no weapon, uses the fighter's
        // position.
        if (myWeapon != null && _option == 0) { // hit weapon
            position = myWeapon.GetHitPointFloorProjection() + Vector3.up * 0.01f;
        } else {
            position = transform.position; // heavy hit floor
        }

        ParticleSystemManager.Instance.Emit(fxContainer.particleHeavyHitFloor, position, true);

        // Camera.main must exist. The shake component is optional and is skipped when absent.
        CameraNoiseAndShake shake = Camera.main.GetComponent<CameraNoiseAndShake>();
        if (shake != null) {
            shake.Shake(0.5f, 30, new Vector3(0.2f, 0.2f, 0.2f));
        }
    }

    void HandleOnLifeChange(LifeModule _who, float _currentLife, float _previous, float _percentage) {
        // If no skin renderer is found even now, the tint and the healing feedback are both
        // skipped.
        if (myRenderer == null) {
            myRenderer = GetFighterSkinSkinnedMeshRenderer();
        }

        if (myRenderer != null) {
            // Only a rise counts as healing. An equal value takes the damage branch and shows the
            // red tint.
            if (_currentLife > _previous) {
                myRenderer.material.color = recoverHealthColorTint;
                doColorAnim = true;

                OnHealing(_currentLife - _previous);
            } else {
                myRenderer.material.color = damgeColorTint;
                doColorAnim = true;
            }


            // Heatll percentage must be clampes between 10% and 100%.
            myRenderer.material.SetFloat("_DamageRange", Mathf.Clamp(_percentage, 0.1f, 1));
        }
    }

    void HandleOnConditionMiss(DamageCondition.DamageConditionSerializable _condition, bool _byModifiers) {
        (FENLAREXLabelManager.Instance).ShowInmuneLabel(transform, _condition,_byModifiers);
    }

    AbstractFighter.AttackResult HandleOnAttack(AbstractFighter.AttackResult _attackResult) {
        CameraNoiseAndShake shake = Camera.main.GetComponent<CameraNoiseAndShake>();
        if (shake == null) {
            return _attackResult;
        }

        // More than four successes of either sign, a critical, or a back attack gives the strong
        // shake. For example, successes of -5 gives 0.25, while 3 on a non-critical front attack
        // gives 0.15.
        if (Mathf.Abs(_attackResult.successes) > 4 || _attackResult.isCritic || _attackResult.attackType== AttackTypes.BACK) {
            shake.Shake(0.25f, 25, new Vector3(0.2f, 0.2f, 0.2f));
        }else {
            shake.Shake(0.15f, 20, new Vector3(0.1f, 0.1f, 0.1f));
        }

        return _attackResult;
    }

    void HandleOnKill(GameObject _who) {
        AudioClip clip = fxContainer.GetSoundClip(fxContainer.soundFxDeath);
        SoundManager.Instance.Play3DSound(clip, transform.position, defaultPitchMultiplier);
        // Spawned with Instantiate rather than through ParticleSystemManager, 1.5 units above the
        // fighter.
        Instantiate(fxContainer.particleDead, transform.position + Vector3.up * 1.5f, transform.rotation);
        (CombatManager.Instance).GetComponent<CombatTimeController>().SlowmoHit(0.1f, 1);
    }

    #endregion



    #region HIT_SOUNDS_PUSHED_DODGE

    public void OnFighterAttack() {
        AudioClip clip = fxContainer.GetSoundClip(fxContainer.soundFxGrunt);
        SoundManager.Instance.Play3DSound(clip, transform.position, defaultPitchMultiplier);
    }

    /// <summary>
    /// HandleOnDummyBlock passes true, which suppresses the slow motion and camera shake.
    /// </summary>
    public void OnHitBlocked(bool _dummy= false) {
        AudioClip clip = fxContainer.GetSoundClip(fxContainer.soundFxMetal);
        SoundManager.Instance.Play3DSound(clip, transform.position);
        // The particles sit one unit ahead of the fighter's facing, 0.25 above the hips.
        Vector3 position = hipsTransform.position + Vector3.up * 0.25f+fighter.transform.forward;
        ParticleSystemManager.Instance.Play(fxContainer.particleHitMetal, position, true);

        if (!_dummy) {
            (CombatManager.Instance).GetComponent<CombatTimeController>().SlowmoHit(0.3f, 0.5f);
            CameraNoiseAndShake shake = Camera.main.GetComponent<CameraNoiseAndShake>();
            if (shake != null) {
                shake.Shake(0.15f, 25, new Vector3(0.1f, 0.1f, 0.1f));
            }
        }

    }

    public void OnHit(float _damage) {
        AudioClip clip = fxContainer.GetSoundClip(fxContainer.soundFxFlesh);
        SoundManager.Instance.Play3DSound(clip, transform.position);

        AudioClip damageClip = fxContainer.GetSoundClip(fxContainer.soundFxDamage);
        // Played as a 2D sound on the SFXCombat mixer group, unlike the positional flesh sound.
        SoundManager.Instance.Play2DSound(damageClip, SoundManager.SoundMangerAudiomixers.SFXCombat);


        // The offset uses world Vector3.forward, not the fighter's facing, while the particles
        // point along -transform.forward.
        Vector3 position = transform.position + Vector3.up * 1.5f + Vector3.forward;
        ParticleSystemManager.Instance.Play(fxContainer.particleHitFlesh, position, -transform.forward, true);
    }

    /// <summary>
    /// Same as OnHit but without the 2D damage sound.
    /// </summary>
    public void OnDummyHit() {
        AudioClip clip = fxContainer.GetSoundClip(fxContainer.soundFxFlesh);
        SoundManager.Instance.Play3DSound(clip, transform.position);

        Vector3 position = transform.position + Vector3.up * 1.5f + Vector3.forward;
        ParticleSystemManager.Instance.Play(fxContainer.particleHitFlesh, position, -transform.forward, true);
    }

    public void OnSkill() {
        GameObject particles = fxContainer.GetParticles(fxContainer.particleDoSkill);
        ParticleSystemManager.Instance.Play(particles, transform.position, true);

    }

    AudioSource pushLoopSound;

    /// <summary>
    /// Calls must alternate true then false. The false branch reads pushedParticles and
    /// pushLoopSound stored by the previous true call.
    /// </summary>
    public void TogglePushed(bool _toggle) {

        if (_toggle) {
            GameObject particles = fxContainer.GetParticles(fxContainer.particlePushDust);
            pushedParticles = (GameObject)Instantiate(particles, fighter.MyTransform.position, particles.transform.rotation);
            // With worldPositionStays false the dust keeps its local values, and the next line
            // puts it 0.2 above the fighter's origin.
            pushedParticles.transform.SetParent(fighter.MyTransform, false);
            pushedParticles.transform.localPosition = Vector3.up * 0.2f;


            // start sound
            pushLoopSound = SoundManager.Instance.Play3DSound(fxContainer.GetSoundClip(fxContainer.soundFxPushedLoop), transform.position,true);
            // A non-null pushLoopSound is what makes Update adjust the loop's volume.
            pushLoopSound.transform.parent = transform;
            lastPosition = fighter.MyTransform.position;
        } else {
            // disable particles
            ParticleSystem ps = pushedParticles.GetComponent<ParticleSystem>();
            ps.Stop();
            // Destruction waits one start lifetime so dust already emitted can finish. Only the
            // constant value of that setting is read.
            Destroy(ps.gameObject, ps.main.startLifetime.constant);

            //detach sound
            pushLoopSound.transform.parent = null;
            // The source is detached, stopped and deactivated, then cleared so Update stops
            // setting its volume.
            pushLoopSound.Stop();
            pushLoopSound.gameObject.SetActive(false);
            pushLoopSound = null;
        }
    }
    #endregion

    #region STATES_SOUNDS

    public void OnFallOrJump(bool _jump) {
        GameObject particles = fxContainer.GetParticles(fxContainer.particleFallOrJump);

        ParticleSystemManager.Instance.Play(particles, transform.position, true);
        AudioClip clip = null;
        if (_jump) {
            clip = fxContainer.GetSoundClip(fxContainer.soundFxJump);
        } else {
            clip = fxContainer.GetSoundClip(fxContainer.soundFxFall);
        }

        // The sound plays at fighter.MyTransform, while the particles use this object's position.
        SoundManager.Instance.Play3DSound(clip, fighter.MyTransform.position);
    }

    /// <summary>
    /// HandleOnLifeChange passes the gain, so life going from 40 to 55 shows a label of 15.
    /// </summary>
    public void OnHealing(float _quantity) {
        GameObject particles = fxContainer.GetParticles(fxContainer.particleHealing);
        ParticleSystemManager.Instance.Play(particles, transform.position, true);

        (FENLAREXLabelManager.Instance).ShowLifeLabel(transform, _quantity);
    }

    #endregion

    /// <summary>
    /// With several skinned renderers, the one named Skin is returned (the last, if more share that
    /// name), or null if none matches. With one or none, that single renderer or null is returned.
    /// </summary>
    public SkinnedMeshRenderer GetFighterSkinSkinnedMeshRenderer() {
        SkinnedMeshRenderer skin = null;
        SkinnedMeshRenderer[] thingywithSkin = GetComponentsInChildren<SkinnedMeshRenderer>();
        if (thingywithSkin != null) {
            if (thingywithSkin.Length > 1) {
                foreach (SkinnedMeshRenderer child in thingywithSkin) {
                    if (child.gameObject.name == "Skin") {
                        skin = child;
                    }
                }
            } else {
                skin = GetComponentInChildren<SkinnedMeshRenderer>();
            }
        }
        return skin;
    }
}
