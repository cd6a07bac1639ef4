/*
 * Scripts the tutorial match intro. It spawns the player fighter and plays three camera-driven
 * cuts with dialogs. It then runs a chain of tutorials and scripted fights, and ends on a victory
 * orbit and a closing logo. Progress is driven by events rather than a loop: animator
 * notifications mark a cut as ended, a click in Update invokes the next cut by name, and
 * tutorial-complete and kill events trigger the next stage, with delayed Invoke calls spacing them
 * out. The fighters, camera animator and listener set in the spawn callback are used by every
 * later step, so no step may run before that callback has.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class Intro1 : MatchIntro
{
    /// <summary>
    /// Values are ordered so that a step's number plus 2 names the next cut method: Cut1 (0) leads
    /// to "Cut2", Cut2 (1) to "Cut3".
    /// </summary>
    private enum Step
    {
        Cut1 = 0,
        Cut2 = 1,
        Cut3 = 2,
        RotatingAroundFighter = 3
    }

    public CombatLevelPreset.FighterPosition playerFighterPosition;

    public RuntimeAnimatorController cameraAnimatorController;

    public float initialFov;

    public GameObject confetti;

    public Animator dofAnimator;

    /// <summary>
    /// Dialog text keys, read by index: 0 in the first cut, 1 in the second.
    /// </summary>
    public string[] textKeys;

    public Dialog dialog;

    /// <summary>
    /// Pose that the first enemy's root is matched to during its second-cut animation.
    /// </summary>
    public Transform mindundiFinalPosition;

    public Transform cameraInitialPosition;

    public Transform stunJumpCameraPosition;

    public Transform stunJumpPlayerPosition;

    public Text touchToContinue;

    public IntroEndsLogo introEndsLogo;

    public AudioClip crowdYeah;
    public AudioClip showLogo;
    public AudioClip winCombatIntro;

    private AbstractFighter playerFighter;

    /// <summary>
    /// First enemy in the snapshot. It appears in every cut and is killed at the end of the third.
    /// </summary>
    private AbstractFighter mindundi;

    private AbstractFighter spear;

    private AbstractFighter hulk;

    private Animator cameraAnimator;

    private Step currentStep;

    /// <summary>
    /// Set when the current cut's camera animation reaches its end point; while true, a click
    /// advances the intro.
    /// </summary>
    private bool currentCutEnded;

    private Tutorial tutorial;

    private NewCombatHud newCombatHud;

    private Transform cameraTransform;

    /// <summary>
    /// Local-space shift applied to the first enemy right after it is bound.
    /// </summary>
    public Vector3 initialEnemy1Offset = new Vector3(-1.3f, 0f, 0f);

    private AnimationCameraListener animationCameraListner;

    /// <summary>
    /// Field of view read before initialFov is applied; the third cut tweens back to it.
    /// </summary>
    private float originalFov;

    private FxPro fxPro;

    /// <summary>
    /// Created at the player's pose as the parent of the DOF focus target, and later reparented to
    /// the player's head.
    /// </summary>
    private GameObject dofHelperAnchor;

    private CombatDialogContainer dialogInstance;

    /// <summary>
    /// Seconds between the victory pose and the ends logo.
    /// </summary>
    public float timeToLaunchLogo = 3f;

    private void Start()
    {
        // Looked up once here; AddHealthTutorial and StunJumpTutorial both use it.
        tutorial = FindObjectOfType(typeof(Tutorial)) as Tutorial;
        confetti.gameObject.SetActive(false);
    }

    public override void InitializeIntro()
    {
        base.InitializeIntro();
        FighterData data = FighterManager.Instance.GenerateAIFighterData(playerFighterPosition.type, 0, 1, false, 1f, playerFighterPosition.fighterPreset, false);
        newCombatHud = (FindObjectOfType(typeof(NewCombatHud)) as NewCombatHud);
        // The DOF effect is added and configured here but left disabled until Cut1 turns it on.
        // Antialiasing is switched off while it is present.
        if (QualitySettingsConfigurator.Instance.UseDOF)
        {
            fxPro = Camera.main.gameObject.AddComponent<FxPro>();
            fxPro.DOFEnabled = true;
            fxPro.BloomEnabled = false;
            fxPro.ColorEffectsEnabled = false;
            fxPro.LensCurvatureEnabled = false;
            fxPro.DOFParams.AutoFocus = false;
            fxPro.DOFParams.FocalLengthMultiplier = 0.538f;
            fxPro.DOFParams.DepthCompression = 3.62f;
            fxPro.DOFParams.DOFBlurSize = 1.099f;
            fxPro.DOFParams.Target = dofAnimator.transform;
            fxPro.Quality = FxProNS.EffectsQuality.Fastest;
            fxPro.LensDirtIntensity = 0.481f;
            fxPro.ChromaticAberration = false;
            fxPro.LensCurvatureEnabled = false;
            fxPro.FilmGrainIntensity = 0.116f;
            fxPro.FilmGrainTiling = 5.41f;
            fxPro.VignettingIntensity = 0.6f;
            fxPro.BlurCOCTexture = false;
            fxPro.enabled = false;
            Camera.main.GetComponent<Antialiasing>().enabled = false;
        }
        // The prefab reference is replaced by its instance under the HUD, so every later call acts
        // on the copy.
        touchToContinue = UnityEngine.Object.Instantiate(touchToContinue);
        touchToContinue.transform.SetParent(newCombatHud.transform, false);
        touchToContinue.gameObject.SetActive(false);
        float final = 0f;
        float length = 1.5f;
        // With From, the alpha starts at 0 and rises to the text's current alpha over 1.5 s, then
        // yoyos forever, making the prompt pulse.
        DG.Tweening.DOTween.ToAlpha(() => touchToContinue.color, delegate (Color x)
        {
            touchToContinue.color = x;
        }, final, length).SetLoops(-1, LoopType.Yoyo).From();
        introEndsLogo = UnityEngine.Object.Instantiate(introEndsLogo);
        introEndsLogo.transform.SetParent(newCombatHud.transform, false);
        CombatManager.Instance.TurnsManager.automaticRecoverFromError = false;
        // Everything that needs the spawned player runs in this callback, and Cut1 starts only at
        // its end.
        CombatManager.Instance.AddPlayerFighterManually(data, playerFighterPosition.position, playerFighterPosition.orientation, true, delegate (AbstractFighter obj)
        {
            playerFighter = obj;
            cameraAnimator = Camera.main.gameObject.GetComponent<Animator>();
            // The camera anchor copies the player's position and facing, and the camera's local
            // position and rotation are reset before the cuts play.
            cameraAnchor.position = playerFighter.transform.position;
            cameraAnchor.forward = playerFighter.transform.forward;
            dofHelperAnchor = new UnityEngine.GameObject("DOF Helper Anchor");
            dofHelperAnchor.transform.position = playerFighter.transform.position;
            dofHelperAnchor.transform.rotation = playerFighter.transform.rotation;
            dofAnimator.transform.parent = dofHelperAnchor.transform;
            dofAnimator.transform.localPosition = Vector3.zero;
            dofAnimator.transform.rotation = Quaternion.identity;
            Camera.main.transform.localPosition = Vector3.zero;
            Camera.main.transform.rotation = Quaternion.identity;
            int enemyIndex = 0;
            // Enemies are bound by the enumeration order of the snapshot's fighters: the first is
            // mindundi, the second hulk, the third spear, and any later ones are ignored.
            foreach (KeyValuePair<string, FighterData> fighter in CombatManager.Instance.MatchSnapshot.enemyInfo.fighters)
            {
                if (enemyIndex == 0)
                {
                    mindundi = CombatManager.Instance.GetFighter(fighter.Key);
                }
                if (enemyIndex == 1)
                {
                    hulk = CombatManager.Instance.GetFighter(fighter.Key);
                }
                if (enemyIndex == 2)
                {
                    spear = CombatManager.Instance.GetFighter(fighter.Key);
                }
                enemyIndex++;
            }
            // These low life values set up the scripted fights; the first enemy's 5 points are
            // later wiped by a 9999 damage hit.
            playerFighter.MyLifeModule.SetLife(10f);
            mindundi.MyLifeModule.SetLife(5f);
            spear.MyLifeModule.SetLife(5f);
            hulk.MyLifeModule.SetLife(5f);
            playerFighter.gameObject.AddComponent<AnimationFXListener>();
            mindundi.gameObject.AddComponent<AnimationFXListener>();
            mindundi.transform.Translate(initialEnemy1Offset, Space.Self);
            playerFighter.ChangeStatusToIntro();
            originalFov = UnityEngine.Camera.main.fieldOfView;
            UnityEngine.Camera.main.fieldOfView = initialFov;
            cameraTransform = Camera.main.transform;
            animationCameraListner = cameraTransform.gameObject.AddComponent<AnimationCameraListener>();
            Initialized();
            ConfigureHud();
            Cut1();
        });
    }

    private void Update()
    {
        // A click advances only after the cut has ended, and the next cut is invoked by name; for
        // example, in Cut1 (0) the message is "Cut2".
        if (currentCutEnded && Input.GetMouseButtonDown(0))
        {
            string message = $"Cut{(int)(currentStep + 2)}";
            Invoke(message, 0f);
        }
        switch (currentStep)
        {
            case Step.RotatingAroundFighter:
                // Orbits the camera around the player's vertical axis at 4 degrees per second for
                // the victory shot.
                cameraTransform.RotateAround(playerFighter.transform.position, Vector3.up, Time.deltaTime * 4f);
                // Leaving needs both a click and the logo's fade to have finished.
                if (Input.GetMouseButtonDown(0) && introEndsLogo.HasEnded)
                {
                    GoToCity();
                }
                break;
            case Step.Cut2:
                // Matching runs only while the enemy is in its second-cut state and no match is in
                // progress. It blends the root onto mindundiFinalPosition between 41% and 73% of
                // the clip's normalized time.
                if (!mindundi.MyAnimator.isMatchingTarget && mindundi.MyAnimator.GetCurrentAnimatorStateInfo(0).IsName("Intro_Enemy_1_Cut_2"))
                {
                    mindundi.MyAnimator.MatchTarget(mindundiFinalPosition.position, mindundiFinalPosition.rotation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one, 1f), 0.41f, 0.73f);
                }
                break;
        }

        // These buttons are hidden every frame, not only in ConfigureHud, so anything that shows
        // them again during the intro is undone.
        if (newCombatHud != null && newCombatHud.autoButton != null)
        {
            newCombatHud.autoButton.gameObject.SetActive(false);
        }
        if (newCombatHud != null && newCombatHud.surrenderButton != null)
        {
            newCombatHud.surrenderButton.gameObject.SetActive(false);
        }
    }

    private void ConfigureHud()
    {
        newCombatHud.surrenderButton.gameObject.SetActive(false);
        newCombatHud.placeFightersState.recordCombatButton.gameObject.SetActive(false);
        newCombatHud.placeFightersState.arButton.gameObject.SetActive(false);
        newCombatHud.ToggleSpeedButton(_toggle: false);
        newCombatHud.ToggleAutoButton(_toggle: false);
    }

    private void Cut1()
    {
        // The camera and DOF helper animators play matching clips, so the focus follows the shot.
        cameraAnimator.Play("Intro_Camera_Cut_1");
        dofAnimator.Play("Intro_DOF_Helper_Cut_1");
        currentStep = Step.Cut1;
        currentCutEnded = false;
        playerFighter.MyAnimator.Play("IntroKneeIdle");
        if (fxPro != null)
        {
            fxPro.enabled = true;
        }
        // The cut ends when the camera animator enters Idle1Cut1: text 0 is shown low on screen
        // and the prompt appears 0.6 s later. The animator check filters out notifications from
        // other animators.
        BehaviourStateNotification.onStateEnter += delegate (string stateName, Animator animator)
        {
			if (stateName == "Idle1Cut1" && animator == cameraAnimator)
			{
				EndCurrentStep();
				dialogInstance = GameFSM.dialogManager.ShowDialog(new Vector3(0.5f, 0.3f, 0f), _local: false, dialog, 0f, Dialog.DialogPosition.DOWN).GetComponent<CombatDialogContainer>();
				dialogInstance.Init(textKeys[0]);
				Invoke("EnableTouchToContinue", 0.6f);
			}
		};
    }

    private void Cut2()
    {
        // The previous cut's dialog is hidden before this cut starts.
        dialogInstance.gameObject.SetActive(false);
        currentStep = Step.Cut2;
        currentCutEnded = false;
        cameraAnimator.CrossFade("Intro_Camera_Cut_2", 0.2f);
        mindundi.GetComponent<Animator>().Play("Intro_Enemy_1_Cut_2");
        dofAnimator.Play("Intro_DOF_Helper_Cut_2");
        DisableTouchToContinue();
        // This cut's FOV change comes from the camera's animation events; the handler takes only
        // the first one.
        animationCameraListner.OnChangeFovEvent += HandleChangeFovCut2;
        // The cut ends on Idle2Cut2, showing text 1 at the upper left.
        BehaviourStateNotification.onStateEnter += delegate (string stateName, Animator animator)
        {
			if (stateName == "Idle2Cut2" && animator == cameraAnimator)
			{
				EndCurrentStep();
				dialogInstance = GameFSM.dialogManager.ShowDialog(new Vector3(0.6f, 0.8f, 0f), _local: false, dialog, 0f, Dialog.DialogPosition.UPPER_LEFT).GetComponent<CombatDialogContainer>();
				dialogInstance.gameObject.SetActive(true);
				dialogInstance.Init(textKeys[1]);
				Invoke("EnableTouchToContinue", 0.6f);
			}
		};
    }

    private void Cut3()
    {
        dialogInstance.gameObject.SetActive(false);
        currentStep = Step.Cut3;
        currentCutEnded = false;
        cameraAnimator.CrossFade("Intro_Camera_Cut_3", 0.2f);
        dofAnimator.CrossFade("Intro_DOF_Helper_Cut_3", 0.2f);
        playerFighter.MyAnimator.CrossFade("Intro_Player_1_Cut_3", 0.2f);
        mindundi.MyAnimator.CrossFade("Intro_Enemy_1_Cut_3", 0.2f);
        playerFighter.MyIk.enabled = false;
        DisableTouchToContinue();
        // Unlike the first two cuts, this one ends on a custom-time notification named Cut3 rather
        // than a state entry.
        BehaviourStateNotification.onCustomTime += delegate (string stateName, Animator animator)
        {
			if (stateName == "Cut3" && animator == cameraAnimator)
			{
				EndCurrentStep();
				playerFighter.MyAnimator.CrossFade("PointAtEnemy", 0.2f);
				// The camera animator is turned off so it no longer drives the camera while the
				// tweens return it to cameraInitialPosition. FOV, rotation and position each take
				// 2.5 s, and IntroEnds runs when the move completes.
				cameraAnimator.enabled = false;
				CombatDebugCamera component = Camera.main.GetComponent<CombatDebugCamera>();
				ChangeFovAnimation(originalFov, 2.5f);
				component.transform.DORotate(cameraInitialPosition.rotation.eulerAngles, 2.5f);
				component.transform.DOMove(cameraInitialPosition.position, 2.5f).OnComplete(delegate
				{
					IntroEnds();
				});
				// The enemy's FX and sound component is removed before the 9999 damage kill, which
				// far exceeds its 5 life, and its animator is then stopped.
				UnityEngine.Object.Destroy(mindundi.GetComponent<AbstractFighterFXAndSound>());
				mindundi.MyLifeModule.DoDamage(9999f);
				mindundi.GetComponent<Animator>().enabled = false;
			}
		};
    }

    protected override void IntroEnds()
    {
        // Removes the dead enemy's marker, hides the speed button and snaps both fighters to their
        // current positions; the health tutorial starts 0.3 s later.
        CombatManager.Instance.TurnsManager.autoStepsIncrease = false;
        newCombatHud.RemoveMarker(mindundi);
        newCombatHud.speedButtonToggle.gameObject.SetActive(false);
        base.IntroEnds();
        playerFighter.MyIk.enabled = false;
        newCombatHud.GetComponent<Canvas>().worldCamera.enabled = true;
        newCombatHud.surrenderButton.gameObject.SetActive(value: false);
        playerFighter.ToggleSnapToDesiredPosition(_toggle: true, playerFighter.transform.position);
        mindundi.ToggleSnapToDesiredPosition(_toggle: true, mindundi.transform.position);
        Invoke("AddHealthTutorial", 0.3f);
    }

    private void AddHealthTutorial()
    {
        AddHealthTutorial addHealthTutorial = tutorial.FindStage<AddHealthTutorial>();
        addHealthTutorial.StartTutorial(_skipQueue: false);
        // When AddHealthTutorial completes, all buttons are blocked and the spear enemy's scripted
        // attack starts.
        tutorial.OnTutorialComplete += delegate (Type _stage)
        {
            if (_stage == typeof(AddHealthTutorial))
            {
                GameFSM.tutorialHelper.BlockAllButtons();
                SpearAttackAfterAddHealthTutorial();
            }
        };
    }

    private void SpearAttackAfterAddHealthTutorial()
    {
        // The spear enemy's range, movement, jump attack and successes handler are changed, then
        // its turn is started directly instead of waiting for turn order.
        spear.MyStats.ModifyStat(StatType.ATTACK_RANGE, -1f);
        spear.MyStats.ModifyStat(StatType.MOVEMENT_POINTS, 3f);
        spear.movingState.defaultMovementSkill.jumpAttack = false;
        playerFighter.MyAnimator.applyRootMotion = true;
        spear.OnSuccesesCalculated += delegate
        {
            return -3;
        };
        CombatManager.Instance.memorableDeathDebugProbability = 1f;
        CombatManager.Instance.TurnsManager.StartNextStep(spear);
        // The spear's death leads to the stun jump tutorial 1.5 s later.
        spear.MyLifeModule.OnKill += delegate
        {
            playerFighter.MyIk.enabled = false;
            Invoke("StunJumpTutorial", 1.5f);
        };
    }

    private void StunJumpTutorial()
    {
        // The player turns instantly toward the second enemy, and the tutorial starts only once
        // the turn completes.
        playerFighter.gameObject.GetComponent<FighterRotationMovement>().LookAtPoint(hulk.transform.position, _inmediate: true, delegate
        {
            StunJumpTutorial stunJumpTutorial = tutorial.FindStage<StunJumpTutorial>();
            stunJumpTutorial.StartTutorial(_skipQueue: false);
        });
        // Every active skill action created from now on has its target position replaced by
        // stunJumpPlayerPosition.
        CombatManager.Instance.SkillsManager.OnActiveSkillActionCreated += delegate (ActionController _action)
        {
            _action.HackTargetPosition(stunJumpPlayerPosition.position);
        };
        // When the stun jump tutorial completes, HUD raycasts and the camera's FSM are disabled
        // and the camera takes a fixed shot with FOV 45. The DOF anchor moves onto the player's
        // head, with the focus target at its origin.
        tutorial.OnTutorialComplete += delegate (Type _stage)
        {
			if (_stage == typeof(StunJumpTutorial))
			{
				newCombatHud.GetComponent<Canvas>().worldCamera.enabled = false;
				newCombatHud.GetComponent<GraphicRaycaster>().enabled = false;
				Camera.main.GetComponent<FSM>().enabled = false;
				Camera.main.transform.position = stunJumpCameraPosition.position;
				Camera.main.transform.rotation = stunJumpCameraPosition.rotation;
				UnityEngine.Camera.main.fieldOfView = 45f;
				newCombatHud.RemoveMarker(playerFighter);
				newCombatHud.RemoveMarker(hulk);
				dofHelperAnchor.transform.parent = playerFighter.GetHead();
				dofHelperAnchor.transform.localPosition = Vector3.zero;
				dofAnimator.transform.localPosition = Vector3.zero;
				dofAnimator.enabled = false;
				playerFighter.MyIk.enabled = false;
			}
		};
        // The second enemy's death starts the victory shot 1 s later and plays the crowd sound.
        hulk.MyLifeModule.OnKill += delegate
        {
            Invoke("RotatingAroundFighter", 1f);
            SoundManager.Instance.Play2DSound(crowdYeah);
        };
    }

    private void RotatingAroundFighter()
    {
        newCombatHud.RemoveMarker(playerFighter);
        playerFighter.MyAnimator.CrossFade("WinIntro", 0.3f);
        currentStep = Step.RotatingAroundFighter;
        // The camera starts 9 units in front of the player and 3 up, aimed at a point 1.8 above
        // the player's feet; Update then orbits it.
        cameraTransform.position = playerFighter.transform.position + playerFighter.transform.forward * 9f + Vector3.up * 3f;
        cameraTransform.LookAt(playerFighter.transform.position + Vector3.up * 1.8f);
        confetti.gameObject.SetActive(true);
        // Markers and life bars are turned off for each fighter that has a marker.
        foreach (AbstractFighter fighter in CombatManager.Instance.GetFighters())
        {
            FighterWorldMarker fighterMarker = newCombatHud.GetFighterMarker(fighter);
            if (fighterMarker != null)
            {
                fighterMarker.ToggleOff();
                fighterMarker.ToggleLifeBar(_toggle: false);
            }
        }
        newCombatHud.combatPanel.SetActive(value: false);
        CombatManager.Instance.SkillsManager.gameObject.SetActive(value: false);
        SoundManager.Instance.Play2DSound(winCombatIntro);
        // The logo shows after timeToLaunchLogo seconds, 3 by default.
        Invoke("EnableEndsLogo", timeToLaunchLogo);
    }

    private void EndCurrentStep()
    {
        currentCutEnded = true;
    }

    private void HandleChangeFovCut2(float _newFov)
    {
        // Unsubscribes itself so that only the first FOV event of the cut is applied, tweened over
        // 0.2 s.
        animationCameraListner.OnChangeFovEvent -= HandleChangeFovCut2;
        ChangeFovAnimation(_newFov, 0.2f);
    }

    private void ChangeFovAnimation(float _newFov, float _length)
    {
        float target = _newFov;
        float duration = _length;
        // Callers pass 0.2 s for the second cut's change and 2.5 s for the return to the original
        // FOV.
        Camera.main.DOFieldOfView(target, duration);
    }

    private void EnableTouchToContinue()
    {
        touchToContinue.gameObject.SetActive(true);
    }

    private void DisableTouchToContinue()
    {
        // Cancels a pending EnableTouchToContinue, so a prompt scheduled during the previous cut
        // cannot appear after the next one has begun.
        CancelInvoke("EnableTouchToContinue");
        touchToContinue.gameObject.SetActive(false);
    }

    private void EnableEndsLogo()
    {
        newCombatHud.surrenderButton.gameObject.SetActive(value: false);
        newCombatHud.GetComponent<Canvas>().worldCamera.enabled = true;
        introEndsLogo.Open();
        SoundManager.Instance.Play2DSound(showLogo);
    }

    private void GoToCity()
    {
        newCombatHud.combatPanel.gameObject.SetActive(false);
        // Exits the match as ended and cancels any pending logo call.
        CombatManager.Instance.Exit(CombatManager.EXIT_REASON.MATCH_ENDED);
        CancelInvoke("EnableEndsLogo");
    }
}
