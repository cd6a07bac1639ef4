/*
 * Holds the audio clips and particle prefabs a fighter uses in combat, as assigned in the
 * inspector. The clip lists and the particle lists at the end default to empty arrays rather than
 * null, so code reading them can test Length without a null check.
 */
using UnityEngine;

/// <summary>
/// The sounds and effects of a fighter in combat (Resources/SoundAndFXContainers/Combat).
/// </summary>
public class FXHitContainerCombat : FXHitContainerBase
{
    public AudioClip[] taunt = new AudioClip[0];
    public AudioClip[] shout = new AudioClip[0];
    public AudioClip[] skillScream = new AudioClip[0];
    public AudioClip[] soundFxJump = new AudioClip[0];
    public AudioClip[] soundFxFall = new AudioClip[0];
    public AudioClip[] soundFxAttackStart = new AudioClip[0];
    public AudioClip[] soundFxDeath = new AudioClip[0];
    public AudioClip[] soundFxGrunt = new AudioClip[0];
    public AudioClip[] soundFxMetal = new AudioClip[0];
    public AudioClip[] soundFxFlesh = new AudioClip[0];
    public AudioClip[] soundFxDamage = new AudioClip[0];
    public AudioClip[] soundFxPushedLoop = new AudioClip[0];
    public AudioClip[] soundHeavyHitFloor = new AudioClip[0];

    /// <summary>
    /// These single prefabs have no default and stay null when left unassigned.
    /// </summary>
    public GameObject particleFallOrJump;
    public GameObject particlesDodge;
    public GameObject particleHeavyHitFloor;
    public GameObject particleDead;
    public GameObject particleHitMetal;
    public GameObject particleHitFlesh;
    public GameObject[] particleDoSkill = new GameObject[0];
    public GameObject[] particlePushDust = new GameObject[0];
    public GameObject[] particleHealing = new GameObject[0];
}
