/*
 * Map button for a single-player event that picks a display mode from the event's state: finished,
 * started and playable, started but blocked, or previewable. Preview and live modes run a
 * once-a-second countdown toward the event's start or end, and when it runs out Setup runs again
 * so the button moves to its next mode. A finished event with a reward to claim shows the chest;
 * otherwise the button plays its removal animation. OnEventClaimRewards ties EventDisappear to the
 * rewards window's close, so the button is removed once that window closes.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Reborn.TaskManaging;

public class SinglePlayerEventMissionButton : AbstractMissionButton
{
    public EasyFontTextMesh timeLeftLabel;
    public MeshRenderer flagMeshRenderer;
    public Material rounds;
    public Material chained;
    public Material survival;
    public GameObject time;
    public GameObject removeSinglePlayerParticles;
    public AudioClip removeSound;
    public Animator chest;
    public GameObject chestLigth;
    public GameObject chestParticles;
    public Vector3 positionToSetTheBuilding;

    private DateTime? eventDateForTimer;

    /// <summary>
    /// Checks run in order finished, started, previewable; an event matching none of them keeps
    /// whatever mode state the object already has. Returns true in every case.
    /// </summary>
    public bool Setup(SerializableSinglePlayerEvent _event)
    {
        this.singlePlayerEvent = _event;
        this.missionType = MatchTypes.SINGLE_PLAYER_EVENT;
        
        if (singlePlayerEvent.HasFinished())
        {
            FinishMode();
        }else if (singlePlayerEvent.HasStarted())
        {
            string publicMotive;

            // A started event that fails the public prerequisites shows no timer and cannot be
            // played.
            if (singlePlayerEvent.MeetPublicPreRequiremenets(out publicMotive))
            {
                LiveMode();
            }
            else
            {
                CantBePlayedMode();
            }
        }else if (singlePlayerEvent.CanBePreviewed())
        {
            PreviewMode();
        }

        this.gameObject.name = RebornLocalization.Get(_event.titleKey);

        SinglePlayerEventData singleEvent = GameFSM.gameData.GetSinglePlayerEventData(singlePlayerEvent.id);

        if (flagMeshRenderer != null)
        {
            // More than one stage at the HQ level stored when the player joined gives the chained
            // flag; otherwise the first stage's mode picks it, and modes other than rounds and
            // survival leave the material unchanged.
            if (_event.chainedMatches.GetStagesCount(true, singleEvent.playerHqLevelWhenJoined) > 1)
            {
                flagMeshRenderer.material = this.chained;
            }else
            {
                switch (_event.chainedMatches.stages[0].matchMode)
                {
                    case MatchMode.ROUNDS:
                        this.flagMeshRenderer.material = this.rounds;
                        break;
                    case MatchMode.ROUNDS_SURVIVAL:
                        this.flagMeshRenderer.material = this.survival;
                        break;
                 }
            }      
        }

        return true;
    }

    public void OnDestroy()
    {
        // Removes the rewards-window handler so a later close does not call into a destroyed
        // button; removing a handler that was never added does nothing.
        MapHud.Instance.worldMapRewardsWindow.OnClose -= EventDisappear;
    }

    /// <summary>
    /// Counts down to the event's start; when it arrives, Setup reruns and usually moves the button
    /// to live mode.
    /// </summary>
    public void PreviewMode()
    {
        this.time.SetActive(true);

        if (this.chest != null)
        {
           this.chest.enabled = false;
           this.chestLigth.SetActive(false);
           this.chestParticles.SetActive(false);
        }

        this.eventDateForTimer = this.singlePlayerEvent.StartDateTime;
        InvokeRepeating("RefreshTime", 0.0f, 1.0f);
    }

    /// <summary>
    /// Counts down to the event's end; when it passes, Setup reruns and goes to finish mode.
    /// </summary>
    public void LiveMode()
    {
        this.time.SetActive(true);

        if (this.chest != null)
        {
            this.chest.enabled = false;
            this.chestLigth.SetActive(false);
            this.chestParticles.SetActive(false);
        }

        this.eventDateForTimer = this.singlePlayerEvent.EndDateTime;
        InvokeRepeating("RefreshTime", 0.0f, 1.0f);
    }

    public void FinishMode()
    {
        SinglePlayerEventData singleEvent = GameFSM.gameData.GetSinglePlayerEventData(singlePlayerEvent.id);

        // A reward to claim keeps the button, hiding the timer and showing the chest; otherwise it
        // goes straight to removal.
        if (singleEvent.hasRewardToBeClaimed)
        {
            this.time.SetActive(false);
            if (this.chest != null)
            {
                this.chest.enabled = true;
                this.chestLigth.SetActive(true);
                this.chestParticles.SetActive(true);
            }

        }
        else
        {
            this.EventDisappear();
        }
    }

    /// <summary>
    /// Sets the start date as the target but starts no repeating refresh, so nothing in this class
    /// reruns Setup from this mode.
    /// </summary>
    public void CantBePlayedMode()
    {
        this.time.SetActive(false);

        if (this.chest != null)
        {
            this.chest.enabled = false;
            this.chestLigth.SetActive(false);
            this.chestParticles.SetActive(false);
        }

        this.eventDateForTimer = this.singlePlayerEvent.StartDateTime;
    }

    /// <summary>
    /// Example: a target 90 seconds after server time shows the formatted 90 seconds; at 1 second
    /// or less, or with no target date, the button reruns Setup.
    /// </summary>
    private void RefreshTime()
    {
        time.SetActive(true);

        DateTime? timeLeft = this.eventDateForTimer;
        DateTime now = TimeManager.Instance.GetServerTime();

        TimeSpan? span = timeLeft - now;
        float timeSpan = span == null ? 0 : (float)span.Value.TotalSeconds;
        
        if (timeSpan <= 1.0f)
        {
            time.SetActive(false);
            // The repeat is cancelled before Setup, so the next mode's InvokeRepeating starts one
            // fresh timer instead of stacking on this one.
            this.CancelInvoke("RefreshTime");
            Setup(this.singlePlayerEvent);
        }else
        {
            string time = Task<TaskTypes>.GetFormatedDate(timeSpan);
            timeLeftLabel.Text = time;
        }
    }

 

    public void EventDisappear()
    {
        // Unsubscribes first so a later close of the rewards window cannot start the removal
        // again.
        MapHud.Instance.worldMapRewardsWindow.OnClose -= EventDisappear;
        StartCoroutine("RemoveAnimation");
    }

    public void OnEventClaimRewards()
    {
        // Removing before adding keeps at most one subscription, however often this is called.
        MapHud.Instance.worldMapRewardsWindow.OnClose -= EventDisappear;
        MapHud.Instance.worldMapRewardsWindow.OnClose += EventDisappear;
    }

    /// <summary>
    /// Shrinks the chest, if any, then the button to zero with an InBack ease, 0.5 seconds each in
    /// sequence. Once the sequence starts, it spawns a particle burst at the button, hides the
    /// chest light and particles, and plays the remove sound. The object is left scaled to zero,
    /// not destroyed.
    /// </summary>
    public IEnumerator RemoveAnimation()
    {
        this.gameObject.SetActive(true);

        Sequence removeSequence = DOTween.Sequence();
        float animationDuration = 0.5f;
        
        Tween scaleTween = this.transform.DOScale(Vector3.zero, animationDuration).SetEase(Ease.InBack);
       
        
        if (this.chest != null)
        {
            Tween chestTween = this.chest.gameObject.transform.DOScale(Vector3.zero, animationDuration).SetEase(Ease.InBack);
            removeSequence.Append(chestTween);
        }

        removeSequence.Append(scaleTween);

        removeSequence.Play();

        // Waits until the sequence has started, so the burst and sound begin with the shrink.
        yield return removeSequence.WaitForStart();

        GameObject particles = this.removeSinglePlayerParticles;

        GameObject newParticles = GameObject.Instantiate(particles);
        newParticles.transform.SetParent(this.transform);
        newParticles.transform.localPosition = new Vector3(0, 0, 0);

        // The clone is destroyed after the system's constant start lifetime, for example after 2
        // seconds when that lifetime is 2.
        float destroyTime = newParticles.GetComponent<ParticleSystem>().main.startLifetime.constant;
        Destroy(newParticles, destroyTime);


        if (this.chest != null)
        {
            this.chestParticles.SetActive(false);
            this.chestLigth.SetActive(false);
        }

        SoundManager.Instance.Play2DSound(this.removeSound, SoundManager.SoundMangerAudiomixers.FX);

        yield return removeSequence.WaitForCompletion();

    }
}
