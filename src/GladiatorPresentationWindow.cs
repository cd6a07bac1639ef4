// GLADIATOR PRESENTATION WINDOW

using System;
using System.Collections;
using System.Collections.Generic;
using BeautifyEffect;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

// gestiona la animacion de mostrar al luchador en el grid, hasta que es destruido o retired
public class GladiatorPresentationWindow : FENLAREXWindow
{
    /// <summary>
    /// The last decision step of the presentation: the player hires the shown fighter, sells it,
    /// opens its evolution view or, for a statue that is not equipped, pays to roll a new fighter
    /// from the same statue. Button click handlers are added in Enter and removed in Exit, so they
    /// only react while this state is current.
    /// </summary>
    [Serializable]
    public class GladiatorPresentationWindowAddOrRetireState : FSM.FSMState
    {
        public RebornButton hireFighterButton;
        public RebornButton retireFighterButton;
        public RebornButton evolutionButton;
        public FENLAREXBuyHardButton reopenButton;

        /// <summary>
        /// Set once in Init from the FSM owner; every handler below reads and changes the window
        /// through it.
        /// </summary>
        GladiatorPresentationWindow myOwner;
	
        /// <summary>
        /// Hides the fighter view and all four buttons at start-up; Enter turns on the ones that
        /// apply.
        /// </summary>
        public override void Init ()
        {
            base.Init ();

            myOwner = owner as GladiatorPresentationWindow;

            myOwner.showFighterParent.SetActive(false);
            hireFighterButton.gameObject.SetActive(false);
            retireFighterButton.gameObject.SetActive(false);
            evolutionButton.gameObject.SetActive(false);
            reopenButton.gameObject.SetActive(false);
        }
    
        public override void Enter (Hashtable _parameters)
        {
            base.Enter (_parameters);

            // Recording this progress makes the next return to the selector step on to
            // SELECT_NAME_STATE.
            myOwner.nextStateSelector.SetCurrentProgress(GladiatorPresentationWindowIdleState.PresentationProgress.ADD_OR_RETIRE_STATE);
            // Each of these Config calls is guarded by a once-per-Open flag, so any part already
            // filled by an earlier state returns at once and only missing parts are built here.
            myOwner.ConfigureName();
            myOwner.ConfigClass();
            myOwner.ConfigureStats();
            myOwner.ConfigPower();

            hireFighterButton.gameObject.SetActive(true);
            retireFighterButton.gameObject.SetActive(true);
            evolutionButton.gameObject.SetActive(true);

            // The reroll offer needs a statue and only appears when that statue is not equipped;
            // while it shows, the resources HUD is limited to hard coins.
            if(myOwner.statue != null)
            {
                if(!myOwner.statue.equipedStatue)
                {
                    CityHud.Instance.ActivateResourcesHud();
                    CityHud.Instance.EnableSpecificResources(new ResourceTypes[]{ResourceTypes.HARD_COIN});
                    reopenButton.gameObject.SetActive(true);
                    // The cost is the statue price minus the current fighter's sell price; for a
                    // statue costing 100 and a fighter worth 30 the button asks for 70.
                    int reopenCost = GetReopenCost();
                    // The reroll button reports its outcome through the OpenStatueAgain callback
                    // rather than through OnClickEvent, so Exit has no handler to remove for it.
                    reopenButton.Initialize("OPEN_STATUE_AGAIN_BUTTON", "Open statue again", OpenStatueAgain, reopenCost);
                }
            }

            // Added on every Enter and removed in Exit, which keeps one handler per button across
            // repeated visits to this state.
            hireFighterButton.OnClickEvent += HireFighterButton_OnClickEvent;
            retireFighterButton.OnClickEvent += RetireFighterButton_OnClickEvent;
            evolutionButton.OnClickEvent += EvolutionButton_OnClickEvent;
        }

        /// <summary>
        /// Adds the presented fighter to the city, clears the pending-hire record written by Open,
        /// then returns to the selector, which moves on to name selection.
        /// </summary>
        void HireFighterButton_OnClickEvent(GameObject _source)
        {
            CityManager.Instance.AddGladiator(myOwner.fighterData, true);
            GameFSM.gameData.RemovePendingFighterToHire();
            ChangeState(myOwner.nextStateSelector);
        }

        /// <summary>
        /// Takes the first entry of the fighter's price list as the sale value and opens a
        /// confirmation window; nothing changes until OnFighterSold reports the answer.
        /// </summary>
        void RetireFighterButton_OnClickEvent (GameObject _source)
        {
            EventTracker.Instance.UIInteraction("Button", "Sell", "Fighter");

            FENLAREXResourcesCollection fighterPrice = FighterManager.Instance.GetFighterPrice(myOwner.fighterData, true)[0];
            FENLAREXBuySellWindow.Instance.Open(RebornLocalization.Get("SELL_GLADIATOR"), RebornLocalization.Get("SELL_GLADIATOR_DESCRITIPTION", new string[]{myOwner.fighterData.name}), "Sell Gladiator", fighterPrice, OnFighterSold, false);
        }

        /// <summary>
        /// Builds a temporary fighter with city, visual and stats parts only to hand its
        /// CityFighter to the fighter window's evolution view, then destroys it; Unity's Destroy
        /// takes effect at the end of the frame, so the instance is still alive during
        /// OpenEvolution.
        /// </summary>
        void EvolutionButton_OnClickEvent(GameObject _source)
        {
            GameObject fighterToShow = FighterManager.Instance.InstantiateFighter(myOwner.fighterData, true, null, new FIGHTER_PREFABS[] {FIGHTER_PREFABS.CITY, FIGHTER_PREFABS.VISUAL, FIGHTER_PREFABS.STATS});
            CityFighter cityFighterToShow = fighterToShow.GetComponent<CityFighter>();
            if(cityFighterToShow != null)
            {
                // Background clicks must not close the fighter window while the evolution view is
                // open; Exit turns this back on.
                CityHud.Instance.FighterWindow.ToggleCloseIfBackgroundClicked(false);
                CityHud.Instance.FighterWindow.OpenEvolution(cityFighterToShow);
            }
            
            Destroy(fighterToShow);
        }

        /// <summary>
        /// Runs when the reroll purchase ends; on failure nothing changes and the current fighter
        /// stays on screen.
        /// </summary>
        void OpenStatueAgain(bool _success)
        {
            if(_success)
            {
                // Credits the current fighter's sell price in hard coins before discarding it,
                // then drops it from the pending-hire record.
                HardCoinsSavingsController.Instance.AddHardCoins(FighterManager.Instance.GetFighterPrice(myOwner.fighterData, true)[0].quantity);
                GameFSM.gameData.RemovePendingFighterToHire();
                int hqLevel = GameFSM.gameData.GetHqLevel();
                // The new fighter is rolled before Close, because Close clears fighterData; Close
                // does not clear the statue reference, so it is still readable below.
                FighterData randomFighterData = FighterManager.Instance.GetRandomStatueFighter(myOwner.statue, hqLevel, null);
                
                // Close tears down this presentation, and CloseAll shuts every open window before
                // the new presentation opens.
                myOwner.Close();
                FENLAREXWindow.CloseAll(null);

                EventTracker.Instance.UIInteraction("Button", "Statue ReRoll", myOwner.statue.name);
                EventTracker.Instance.GladiatorStatueOpen(myOwner.statue, randomFighterData);

                // Reopens the presentation for the new fighter in normal mode with consumeStatue
                // false, so the statue stock is not reduced a second time for the reroll.
                CityHud.Instance.OpenGladiatorPresentationWindow(randomFighterData, false, myOwner.statue, false);
            }
        }

        /// <summary>
        /// Both prices are read fresh on each call, from FighterManager and from the statue's
        /// current cost.
        /// </summary>
        int GetReopenCost()
        {
            int gladiatorPrice = FighterManager.Instance.GetFighterPrice(myOwner.fighterData, true)[0].quantity;
            int statuePrice = myOwner.statue.GetCurrentCost().quantity;
            int totalPrice = statuePrice - gladiatorPrice;
            
            return totalPrice;
        }

        /// <summary>
        /// Only a confirmed sale acts; the fighter sold is the window's own presentation instance.
        /// </summary>
        void OnFighterSold(bool _sold, int _hardCoinsCost)
        {
            if(_sold)
            {
                CityManager.Instance.SellGladiator(myOwner.cityFighter, false);

                GameFSM.gameData.RemovePendingFighterToHire();

                // Setting fighterSold before Close makes Close open the gladiator residence hire
                // window instead of the owned-fighter window.
                myOwner.fighterSold = true;
                myOwner.Close();

                // Saved after Close so the stored game reflects the sale and the removed pending
                // hire.
                SaveGameManager.Instance.SaveGame();
            }
        }

        /// <summary>
        /// Undoes Enter: removes the handlers, hides the resources HUD and the buttons, and
        /// restores the fighter window flags touched by the evolution button.
        /// </summary>
        public override void Exit (FSM.FSMState _nextState)
        {
            base.Exit (_nextState);

            hireFighterButton.OnClickEvent -= HireFighterButton_OnClickEvent;
            retireFighterButton.OnClickEvent -= RetireFighterButton_OnClickEvent;
            evolutionButton.OnClickEvent -= EvolutionButton_OnClickEvent;

            CityHud.Instance.DisableResourcesHud();
            CityHud.Instance.FighterWindow.popUpWindow = false;
            CityHud.Instance.FighterWindow.ToggleCloseIfBackgroundClicked(true);
            hireFighterButton.gameObject.SetActive(false);
            retireFighterButton.gameObject.SetActive(false);
            evolutionButton.gameObject.SetActive(false);
            reopenButton.gameObject.SetActive(false);
        }
	
    }

    /// <summary>
    /// Intro sequence: the fighter plays its presentation animation live in a render texture while
    /// a tween sequence reveals blood splashes, name, rarity stars, power and the right-hand
    /// details. The state leaves only after both the fighter animation and the tween sequence have
    /// finished and extraTimeToExit has run out.
    /// </summary>
    [Serializable]
    public class GladiatorPresentationWindowFirstPartState : FSM.FSMState
    {
        public RenderTextureImage renderTextureImage;
        public float extraTimeToExit = 1.5f; // tiempo tras activarse todo lo necesario para no cerrar la ventana
        public Image topBloodSplash;
        public Image bottomBloodSplash;
        public CanvasGroup starsGroupParent;
	    /// <summary>
	    /// The star group starts at this anchor's position and travels back to its layout position.
	    /// </summary>
	    public RectTransform starsAnimationAnchor;
        public AudioClip enterJingle;
        public AudioClip[] starAppearSounds;
        public AudioClip flashAudio;
        public AudioClip menuAppear1;
        public AudioClip menuAppear2;
        public AudioClip menuAppear3;
        /// <summary>
        /// Cached with ParticleSystemManager in Enter and played at each star as it appears.
        /// </summary>
        public GameObject starAppearParticles;
        /// <summary>
        /// Prefab instantiated under flashParticlesAnchor on each Enter, switched on when the
        /// fighter animation ends and destroyed in Exit.
        /// </summary>
        public GameObject flashParticles;
        public Transform flashParticlesAnchor;
        /// <summary>
        /// Shared materials put back on the splash images in Exit; the animated ones are per-Enter
        /// copies.
        /// </summary>
        public Material originalTopBloodMaterial;
        public Material originalBottomBloodMaterial;

        GladiatorPresentationWindow myOwner;
        Coroutine startAnimationCoroutine;
        GameObject instantiatedSplashParticles;
        /// <summary>
        /// Set by the snapshot coroutine after the fighter animation ends and the thumbnail has
        /// faded in.
        /// </summary>
        bool fighterAnimationEnded;
        /// <summary>
        /// Set by the tween sequence's OnComplete.
        /// </summary>
        bool menuAnimationEnded;

        /// <summary>
        /// Counted down in Update only once both flags are true.
        /// </summary>
        float timeCounterToExit = 0f;
        Material topBloodMaterial;
        Material bottomBloodMaterial;
        /// <summary>
        /// Inside this state the name resolves to this value, not to the window's snapshot id of
        /// the same name; it selects both the render-texture setup and the fighter's animation
        /// config.
        /// </summary>
        static readonly string FIGHTER_THUMBNAIL_CONFIG_ID = "GLADIATOR_PRESENTATION";
        /// <summary>
        /// Shader float on the blood materials, tweened by BloodMaterialAnimation.
        /// </summary>
        static readonly string ALPHA_CUT_SHADER_PARAM_NAME = "_AlphaCut";

        /// <summary>
        /// Holds the whole intro timeline built in StartAnimationCoroutine.
        /// </summary>
        Sequence sequence;

        /// <summary>
        /// Start-up state: fighter view and live render hidden, star group fully opaque.
        /// </summary>
        public override void Init ()
        {
            base.Init ();

            myOwner = owner as GladiatorPresentationWindow;

            myOwner.showFighterParent.SetActive(false);
            renderTextureImage.gameObject.SetActive(false);
            starsGroupParent.alpha = 1f;
        }

        public override void Enter (Hashtable _parameters)
        {
            base.Enter (_parameters);

            // Marks progress so the next selector visit goes to skill selection.
            myOwner.nextStateSelector.SetCurrentProgress(GladiatorPresentationWindowIdleState.PresentationProgress.FIRST_PART_STATE);

            // Flags and the exit countdown are reset on every Enter, since the state can be
            // entered again after the window is reopened.
            fighterAnimationEnded = false;
            menuAnimationEnded = false;
            timeCounterToExit = extraTimeToExit;
            myOwner.showFighterParent.gameObject.SetActive(true);
            renderTextureImage.gameObject.SetActive(true);
            // Thumbnail, right content, power, stats and skills start hidden; the tween sequence
            // and the snapshot coroutine switch them on in turn.
            myOwner.fighterThumbnail.gameObject.SetActive(false);
            myOwner.rightContent.gameObject.SetActive(false);
            myOwner.powerParent.gameObject.SetActive(false);
            myOwner.statsCanvasGroup.gameObject.SetActive(false);
            myOwner.skillsCanvasGroup.gameObject.SetActive(false);

            // The shadow stays off until TakeFighterSnapshot turns it on with the finished
            // thumbnail.
            myOwner.thumbnailImageShadowEffect.enabled = false;

            myOwner.ConfigureName();
            myOwner.ConfigureStars();

            // A fresh particle instance per Enter, kept inactive at the anchor's origin until
            // FighterAnimationFinishes.
            instantiatedSplashParticles = GameObject.Instantiate(flashParticles);
            instantiatedSplashParticles.transform.SetParent(flashParticlesAnchor, false);
            instantiatedSplashParticles.transform.localPosition = Vector3.zero;
            instantiatedSplashParticles.gameObject.SetActive(false);

            // The copies let the _AlphaCut tween change these images without touching the shared
            // material assets; Exit destroys them.
            topBloodMaterial = new Material(originalTopBloodMaterial);
            bottomBloodMaterial = new Material(originalBottomBloodMaterial);
            topBloodSplash.material = topBloodMaterial;
            bottomBloodSplash.material = bottomBloodMaterial;            

            ParticleSystemManager.Instance.CacheParticleSystem(starAppearParticles, false);

            // Runs on the window component; Exit stops it through the stored handle.
            startAnimationCoroutine = myOwner.StartCoroutine(StartAnimationCoroutine());
            SoundManager.Instance.Play2DSound(enterJingle, SoundManager.SoundMangerAudiomixers.MUSIC);
        }

        /// <summary>
        /// Restores what Enter changed: original materials, full alpha on the live-render canvas
        /// group that the snapshot coroutine faded out, destroyed material copies, the stopped
        /// coroutine and the removed particles.
        /// </summary>
        public override void Exit (FSM.FSMState _nextState)
        {
            base.Exit (_nextState);

            topBloodSplash.material = originalTopBloodMaterial;
            bottomBloodSplash.material = originalBottomBloodMaterial;

            CanvasGroup rawImageCanvasGroup = renderTextureImage.GetComponent<CanvasGroup>();
            rawImageCanvasGroup.alpha = 1f;

            GameObject.Destroy(topBloodMaterial);
            GameObject.Destroy(bottomBloodMaterial);

            if(startAnimationCoroutine != null)
            {
                myOwner.StopCoroutine(startAnimationCoroutine);
            }

            GameObject.Destroy(instantiatedSplashParticles.gameObject);
        }

        /// <summary>
        /// Leaving waits on two independent tracks: the fighter animation path and the UI tween
        /// sequence.
        /// </summary>
        public override void Update ()
        {
            base.Update ();
            
            if(fighterAnimationEnded && menuAnimationEnded)
            {
                // The check comes before the decrement, so with extraTimeToExit 1.5 the change
                // happens on the first frame after 1.5 s of accumulated deltaTime, about 91 frames
                // at 60 fps.
                if(timeCounterToExit <= 0f)
                {
                    ChangeState(myOwner.nextStateSelector);
                }
                timeCounterToExit -= Time.deltaTime;
            }
        }

        /// <summary>
        /// Starts the live render and the fighter animation once both fighter instances exist, then
        /// builds and plays the whole UI timeline.
        /// </summary>
        IEnumerator StartAnimationCoroutine()
        {
            // Each loop yields to the end of the frame until the instance is set; if Open already
            // set it, the loop is skipped.
            while (myOwner.cityFighter == null)
            {
                yield return new WaitForEndOfFrame();
            }

            while (myOwner.cityFighterForSnapshot == null)
            {
                yield return new WaitForEndOfFrame();
            }

            UseObjectRendererWithFighter();
            PlayFighterAnim();  

            // Timeline from the start: the top blood splash runs 0 to 0.35 s while the name fades
            // in and shrinks from 1.5 scale over 0 to 0.75 s.
            sequence = DOTween.Sequence();

            Tween bloodTween1 = BloodMaterialAnimation(topBloodSplash, 0.35f);
            sequence.Append(bloodTween1);

            Tweener nameFadeInTween = myOwner.fighterNameLabel.DOFade(0f, 0.75f).From();
            Tweener nameScaleTween = myOwner.fighterNameLabel.transform.DOScale(1.5f, 0.75f).From();
                                        
            sequence.Join(nameFadeInTween);
            sequence.Join(nameScaleTween);

            Tween bloodTween2 = BloodMaterialAnimation(bottomBloodSplash, 0.35f);
            // Inserted so it ends with everything before it: the duration is 0.75 s at this point,
            // so the bottom splash starts at 0.75 - 0.35 = 0.40 s.
            sequence.Insert(sequence.Duration(true) - bloodTween2.Duration(true), bloodTween2);

            // The star group fades in from transparent after the name, from 0.75 to 1.25 s.
            Tween starsFadeIn = starsGroupParent.DOFade(0f, 0.5f).From();
            sequence.Append(starsFadeIn);

            // One star per rarity step: rarity index 2 animates stars 0, 1 and 2, each a 0.25 s
            // fade with a joined bounce from double scale, 0.75 s in all. stars and
            // starAppearSounds need at least rarityIndex + 1 entries.
            int rarityIndex = (int)myOwner.fighterData.rarity;
            Image[] starsBackground = new Image[rarityIndex + 1];
            for(int s = 0; s <= rarityIndex; s++)
            {
                starsBackground[s] = myOwner.stars[s].transform.GetChild(0).GetComponent<Image>();

                Tweener starAppearTween = starsBackground[s].DOFade(0f, 0.25f).From();
                Tweener starScaleTween = starsBackground[s].transform.DOScale(2f, 0.25f).From().SetEase(Ease.OutBounce);

                sequence.Append(starAppearTween);
                sequence.Join(starScaleTween);

                // A for loop's variable is one variable shared by all iterations, so the callback
                // captures this per-iteration copy; capturing s would give every star the value s
                // has after the loop.
                int index = s;
                starAppearTween.OnStart(()=>
                {
                    // Sound and particles fire when that star's own fade starts, not when the
                    // sequence starts.
                    SoundManager.Instance.Play2DSound(starAppearSounds[index]);
                    ParticleSystemManager.Instance.Play(starAppearParticles, myOwner.stars[index].transform.position); 
                });
                starScaleTween.OnComplete(()=>
                {
                });
            }

            sequence.AppendCallback(()=> 
            {
            
            });
            // Short pause after the last star before the group moves.
            sequence.AppendInterval(0.2f);

            // From() makes the group start at the anchor at 1.5 scale and move back to its layout
            // position over 0.3 s.
            Tweener moveStarsGroupTween = starsGroupParent.transform.DOMove(starsAnimationAnchor.position, 0.3f, false).From();
            sequence.Append(moveStarsGroupTween); 
                         
            Tweener scaleStarsGroupTween = starsGroupParent.transform.DOScale(1.5f, 0.3f).From();
            sequence.Join(scaleStarsGroupTween);

            // Power is filled and shown only after the star group has settled.
            sequence.AppendCallback(()=> 
            {
                myOwner.ConfigPower();
            });

            CanvasGroup rightContentCanvasGroup = myOwner.rightContent.GetComponent<CanvasGroup>();
            Tweener rightContentFadeInTween = rightContentCanvasGroup.DOFade(0f, 0.2f).From();
            // The right content is configured when its fade begins; ConfigSkills turns
            // skillsParent on, so it is switched off again right after to wait for its own reveal.
            rightContentFadeInTween.OnStart(()=>
            {
                myOwner.ConfigClass();
                myOwner.ConfigSkills();
                myOwner.ConfigureStats();
                myOwner.rightContent.SetActive(true);
                myOwner.skillsParent.gameObject.SetActive(false);
                SoundManager.Instance.Play2DSound(menuAppear1);
            });          
            sequence.Append(rightContentFadeInTween);

            // Stats then skills each fade in over 0.2 s, activating their group as their tween
            // starts.
            Tweener statsFadeIn = myOwner.statsCanvasGroup.DOFade(0f, 0.2f).From().OnStart(()=>
            {
                myOwner.statsCanvasGroup.gameObject.SetActive(true);
                SoundManager.Instance.Play2DSound(menuAppear2);
            });

            Tweener skillsFadeIn = myOwner.skillsCanvasGroup.DOFade(0f, 0.2f).From().OnStart(()=>
            {
                myOwner.skillsCanvasGroup.gameObject.SetActive(true);
                SoundManager.Instance.Play2DSound(menuAppear2);
            });

            sequence.Append(statsFadeIn);
            sequence.Append(skillsFadeIn);   
            
            sequence.Play();
            // OnComplete is attached right after Play, before any frame runs, so it still fires
            // when the sequence ends.
            sequence.OnComplete(()=> 
            {
                menuAnimationEnded = true;
            });
	    
            // The coroutine ends after one frame; the tween sequence runs on by itself.
            yield return null;
        }

        /// <summary>
        /// From() tweens _AlphaCut from 1 back to the material's current value over _animLength; it
        /// acts on the image's current material, which Enter has set to a private copy.
        /// </summary>
        Tween BloodMaterialAnimation(Image _bloodImage, float _animLength)
        {
            Tween tween = _bloodImage.material.DOFloat(1f, ALPHA_CUT_SHADER_PARAM_NAME, _animLength).From();
            return tween;
        }

        /// <summary>
        /// Needs a GLADIATOR_PRESENTATION config and an AnimationNotifier on the fighter; only then
        /// does the animation play and the finish callback get registered, which is the only path
        /// that sets fighterAnimationEnded.
        /// </summary>
        void PlayFighterAnim()
        {
            ThumbnailConfigsArray fighterThumbnailConfigArray = myOwner.cityFighter.GetComponent<ThumbnailConfigsArray>();
            if(fighterThumbnailConfigArray != null)
            {
                ThumbnailConfig thumbnailConfig = fighterThumbnailConfigArray.GetConfig(FIGHTER_THUMBNAIL_CONFIG_ID);
                if(thumbnailConfig != null)
                {
                    FighterThumbnailConfig fighterThumbnailConfig = thumbnailConfig as FighterThumbnailConfig;
                    Animator fighterAnimator = myOwner.cityFighter.GetComponent<Animator>();
                    // The config is cast to FighterThumbnailConfig, which supplies the animation
                    // name to play.
                    fighterAnimator.Play(fighterThumbnailConfig.animationName);
                    myOwner.cityFighter.GetComponent<AnimationNotifier>().RegisterPresentationFinishesCallback(FighterAnimationFinishes);                    
                }
            }
        }

        /// <summary>
        /// Called by the fighter's AnimationNotifier when the presentation animation ends: flash
        /// particles, flash sound, then the hand-over from live render to still thumbnail.
        /// </summary>
        void FighterAnimationFinishes()
        {
            instantiatedSplashParticles.gameObject.SetActive(true);
            SoundManager.Instance.Play2DSound(flashAudio);
            myOwner.StartCoroutine(DelayedTakeSnapshot(0f));
        }

        /// <summary>
        /// Cross-fade: the live render fades out in 0.15 s, the render camera closes, the snapshot
        /// is taken, then the thumbnail fades in over 0.15 s before the fighter track is marked
        /// done.
        /// </summary>
        IEnumerator DelayedTakeSnapshot(float _delay)
        {
            yield return new WaitForSeconds(_delay);

            CanvasGroup rawImageCanvasGroup = renderTextureImage.GetComponent<CanvasGroup>();
            rawImageCanvasGroup.DOFade(0f, 0.15f);
            yield return new WaitForSeconds(0.15f);

            // The renderer is closed before the snapshot is taken from the separate snapshot
            // instance.
            myOwner.objectRenderer.Close(true);
            myOwner.TakeFighterSnapshot();

            renderTextureImage.gameObject.SetActive(false);

            rawImageCanvasGroup = myOwner.fighterThumbnail.GetComponent<CanvasGroup>();
            rawImageCanvasGroup.DOFade(0f, 0.15f).From();
            yield return new WaitForSeconds(0.15f);

            fighterAnimationEnded = true;            
        }

        /// <summary>
        /// Sizes the render texture to the image's on-screen pixel size as seen by the HUD camera,
        /// renders the live fighter into it and turns the fighter to look at the render camera.
        /// </summary>
        void UseObjectRendererWithFighter()
        {
            myOwner.objectRenderer.ShowPlane = true;
            Vector2 size = ObjectRenderer.GetRectTransformSizeInPixels(CityHud.Instance.hudCamera, renderTextureImage.transform as RectTransform);
            // Camera values 15, 10 and 30 match those used for the statue render.
            Texture theRenderTexture = myOwner.objectRenderer.OpenInstantiated(myOwner.cityFighter.gameObject, FIGHTER_THUMBNAIL_CONFIG_ID, (int) size.x, (int) size.y, 15, 10, 30, true);
            renderTextureImage.SetTexture(theRenderTexture);
            myOwner.cityFighter.GetComponent<FighterCityController>().ToogleLookAt(myOwner.objectRenderer.Cam.transform);
        }
    }

    /// <summary>
    /// Router state: each content state stores its own progress value on Enter, and when it changes
    /// back to this state, Enter steps one value forward and jumps to the matching state. The enum
    /// order is the presentation order.
    /// </summary>
    [Serializable]
    public class GladiatorPresentationWindowIdleState : FSM.FSMState
    {
        public static readonly string FINISH_PARAM_NAME = "Finish";

        public enum PresentationProgress
        {
            NONE,
            OPEN_STATUE_STATE,
            FIRST_PART_STATE,
            SELECT_SKILL_STATE,
            ADD_OR_RETIRE_STATE,
            SELECT_NAME_STATE,
            SHOW_OFF_STATE,
            FINISHED,
        };

        /// <summary>
        /// Survives across state changes and is only cleared by Reset, which Close calls.
        /// </summary>
        PresentationProgress currentProgress = PresentationProgress.NONE;

        GladiatorPresentationWindow myOwner;

        public override void Init ()
        {
            base.Init ();

            myOwner = owner as GladiatorPresentationWindow;
        }

        public void SetCurrentProgress(PresentationProgress _progress)
        {
            currentProgress = _progress;
        }
	
        /// <summary>
        /// Flow example: after Open, NONE becomes OPEN_STATUE_STATE; when skill selection finishes,
        /// SELECT_SKILL_STATE becomes ADD_OR_RETIRE_STATE. Entering while already FINISHED does
        /// nothing, and stepping past SHOW_OFF_STATE to FINISHED closes the window.
        /// </summary>
        public override void Enter (Hashtable _parameters)
        {
            base.Enter (_parameters);

            // teniendo en cuenta el progreso y los elementos que se tengan que mostrar nos movemos entre estado y estado
            if(currentProgress == PresentationProgress.FINISHED)
            {
                return;
            }
	    
            // avanzamos un estado
            currentProgress++;
	    
            // estado de apertura de la caja de mejora
            if(currentProgress == PresentationProgress.OPEN_STATUE_STATE)
            {
                ChangeState(myOwner.openStatueState);
            }
            // estado de aparicion de las estrellas, posteriormente en paralelo aparecera la descripcion
            else if(currentProgress == PresentationProgress.FIRST_PART_STATE)
            {
                ChangeState(myOwner.firstPartState);
            }
            // parte donde se debe elegir skill
            else if(currentProgress == PresentationProgress.SELECT_SKILL_STATE)
            {
                ChangeState(myOwner.selectSkillState);
            }
            // parte de añadir o retirar el luchador
            else if(currentProgress == PresentationProgress.ADD_OR_RETIRE_STATE)
            {
                ChangeState(myOwner.addOrRetireState);
            }
            // se decide el nombre del gladiador
            else if(currentProgress == PresentationProgress.SELECT_NAME_STATE)
            {
                ChangeState(myOwner.selectNameState);
            }
            // se activa el show off
            else if(currentProgress == PresentationProgress.SHOW_OFF_STATE)
            {
                ChangeState(myOwner.showOffState);
            }
            // se cierra la ventana
            else if(currentProgress == PresentationProgress.FINISHED)
            {
                // Reached when the selector is entered again after the show-off state.
                myOwner.Close();
            }
        }

        /// <summary>
        /// Jumps straight to show-off: progress is set one step before SHOW_OFF_STATE, so the
        /// selector's increment lands there, skipping the statue, intro, skill, hire and naming
        /// steps.
        /// </summary>
        public void GoToShowOffState()
        {
            currentProgress = PresentationProgress.SELECT_NAME_STATE;
            ChangeState(myOwner.nextStateSelector);
        }

        /// <summary>
        /// Back to NONE so the next Open starts at the statue step.
        /// </summary>
        public void Reset()
        {
            currentProgress = PresentationProgress.NONE;
        }
    }

    /// <summary>
    /// Plays the statue opening: the statue model spins inside a render texture over a darkened
    /// background, plays its break animation near the end of the spin, and after a pause hands
    /// control back to the selector. Without a statue it passes straight through.
    /// </summary>
    [Serializable]
    public class GladiatorPresentationWindowOpenStatueState : FSM.FSMState
    {
        public RenderTextureImage renderTextureImage;
        public GameObject openStatueParticles;
        public AudioClip openStatueSound;
        /// <summary>
        /// Seconds for the spin tween.
        /// </summary>
        public float openStatueRotationLength = 3f;
        /// <summary>
        /// How long before the end of the spin the break animation starts.
        /// </summary>
        public float statueShakeBreakAnimationLength = 2f;
        /// <summary>
        /// Pause appended after the spin before the state changes.
        /// </summary>
        public float delayBeforeExit = 1.5f;
        public Image darkBackground;

        GladiatorPresentationWindow myOwner;
        Coroutine openStatueAnimationCoroutine;
        GameObject instantiatedStatue;
        GameObject instantiatedOpenParticles;
        /// <summary>
        /// Render camera background saved in Enter and restored in Exit.
        /// </summary>
        Color objectRendererCameraOriginalBackgroundColor = Color.black;
	
        public override void Init ()
        {
            base.Init ();

            myOwner = owner as GladiatorPresentationWindow;

            // Statue view and dark background stay hidden until Enter.
            myOwner.openStatueParent.SetActive(false);
            darkBackground.gameObject.SetActive(false);
        }
	
        public override void Enter (Hashtable _parameters)
        {
            base.Enter (_parameters);

            // Next selector visit goes to the intro, FIRST_PART_STATE.
            myOwner.nextStateSelector.SetCurrentProgress(GladiatorPresentationWindowIdleState.PresentationProgress.OPEN_STATUE_STATE);
            myOwner.openStatueParent.SetActive(true);

            // Clears to transparent black so only the statue and its particles appear over the
            // dark background image.
            objectRendererCameraOriginalBackgroundColor = myOwner.objectRenderer.Cam.backgroundColor;
            Color aux = Color.black;
            aux.a = 0f;
            myOwner.objectRenderer.Cam.backgroundColor = aux;
            myOwner.objectRenderer.ShowPlane = false;
            myOwner.objectRenderer.SetCameraAttributes(15, 10, 30);
            Vector2 size = ObjectRenderer.GetRectTransformSizeInPixels(CityHud.Instance.hudCamera, renderTextureImage.transform as RectTransform);
            // The render texture is set up before the statue check, so the camera color restore
            // and renderer close in Exit apply on both paths.
            myOwner.objectRenderer.CreateRenderTexture((int)size.x, (int) size.y);

            // With no statue the state goes straight on to the intro.
            if(myOwner.statue == null)
            {
                ChangeState(myOwner.nextStateSelector);
                return;
            }
            instantiatedStatue = myOwner.statue.InstantiateModel();
            myOwner.objectRenderer.OpenInstantiated(instantiatedStatue, "STATUE_3D", (int) size.x, (int) size.y, 15, 10, 30);
            // Clears any previous texture on the image before assigning the new render.
            renderTextureImage.Remove();
            renderTextureImage.gameObject.SetActive(true);
            renderTextureImage.SetTexture(myOwner.objectRenderer.GetRenderTexture());
            instantiatedOpenParticles = GameObject.Instantiate(openStatueParticles);
            instantiatedOpenParticles.transform.SetParent(renderTextureImage.transform, false);
            // The particles sit 3 units toward the camera from the image and stay off until the
            // spin starts.
            instantiatedOpenParticles.transform.localPosition = Vector3.forward * -3f;
            instantiatedOpenParticles.gameObject.SetActive(false);
            darkBackground.gameObject.SetActive(true);

            openStatueAnimationCoroutine = myOwner.StartCoroutine(OpenStatueAnimation());
            SoundManager.Instance.Play2DSound(openStatueSound);
        }

        /// <summary>
        /// Cleans up whatever Enter created; the null checks cover the no-statue path, where no
        /// statue or particles were made.
        /// </summary>
        public override void Exit (FSM.FSMState _nextState)
        {
            base.Exit (_nextState);
            if(openStatueAnimationCoroutine != null)
            {
                myOwner.StopCoroutine(openStatueAnimationCoroutine);
            }

            if(instantiatedStatue != null)
            {
                GameObject.Destroy(instantiatedStatue);
            }

            if(instantiatedOpenParticles != null)
            {
                GameObject.Destroy(instantiatedOpenParticles);
            }

            myOwner.objectRenderer.Close(true);
            myOwner.objectRenderer.Cam.backgroundColor = objectRendererCameraOriginalBackgroundColor;

            myOwner.openStatueParent.SetActive(false);
            darkBackground.gameObject.SetActive(false);
        }

        /// <summary>
        /// Timeline with default lengths: the dark background fades in from 0.25 alpha over 0.3 s,
        /// the render fades in over 0.25 s, then the spin runs 3 s, ending at 3.55 s.
        /// </summary>
        IEnumerator OpenStatueAnimation()
        {
            Sequence sequence = DOTween.Sequence();

            Tween darkBackgroundfadeIn = darkBackground.GetComponent<CanvasGroup>().DOFade(0.25f, 0.3f).From();
            sequence.Append(darkBackgroundfadeIn);

            Tween fadeInTween = renderTextureImage.rawImg.DOFade(0f,0.25f).From();
            sequence.Append(fadeInTween);      
   
            // 5400 degrees is 15 full turns added around local up, with InQuad easing so the spin
            // speeds up.
            Tween rotationTween = instantiatedStatue.transform.DORotate(Vector3.up * 5400f, openStatueRotationLength, RotateMode.LocalAxisAdd).SetEase(Ease.InQuad);
            rotationTween.OnStart(()=>
            {
                instantiatedOpenParticles.gameObject.SetActive(true);
            });
            sequence.Append(rotationTween);
            
            float breakAnimationLength = statueShakeBreakAnimationLength;
            // Placed breakAnimationLength before the current end: 3.55 - 2 = 1.55 s, while the
            // statue is still spinning.
            sequence.InsertCallback(sequence.Duration(true) - breakAnimationLength, () =>
            {
                instantiatedStatue.GetComponent<Animator>().Play("StatueBreak");               
            });

            // With the 1.5 s pause the sequence lasts 5.05 s before OnComplete hands control back
            // to the selector.
            sequence.AppendInterval(delayBeforeExit); 
            sequence.OnComplete(()=>
            {
                ChangeState(myOwner.nextStateSelector);
            });

            sequence.Play();

            // The coroutine ends after one frame; the sequence carries on by itself.
            yield return null;
        }
    }

    /// <summary>
    /// Shows the fighter with stars, name and power, takes the snapshot and starts a right-content
    /// fade coroutine that Exit stops.
    /// </summary>
    [Serializable]
    public class GladiatorPresentationWindowSecondPartState : FSM.FSMState
    {
        GladiatorPresentationWindow myOwner;
        Coroutine animationCoroutine;

        public override void Init ()
        {
            base.Init ();
            
            myOwner = owner as GladiatorPresentationWindow;

            myOwner.showFighterParent.SetActive(false);
        }
	
        public override void Enter (Hashtable _parameters)
        {
            base.Enter (_parameters);            

            myOwner.showFighterParent.SetActive(true);
            myOwner.ConfigureStars();
            myOwner.ConfigureName();
            myOwner.ConfigPower();
            // TakeFighterSnapshot returns at once if a snapshot was already taken during this
            // Open.
            myOwner.TakeFighterSnapshot();

            animationCoroutine = myOwner.StartCoroutine(StartAnimationCoroutine());
        }

        public override void Exit (FSM.FSMState _nextState)
        {
            base.Exit (_nextState);

            if(animationCoroutine != null)
            {
                myOwner.StopCoroutine(animationCoroutine);
            }          
        }

        IEnumerator StartAnimationCoroutine()
        {
            Sequence sequence = DOTween.Sequence();

            CanvasGroup rightContentCanvasGroup = myOwner.rightContent.GetComponent<CanvasGroup>();
            Tweener rightContentFadeInTween = rightContentCanvasGroup.DOFade(0f, 0.35f).From();                      
            sequence.Play();

            yield return null;
        }
    }

    /// <summary>
    /// Lets the player rename the fighter in the shared text-entry window; the name typed is stored
    /// on the fighter data when entry ends.
    /// </summary>
    [Serializable]
    public class GladiatorPresentationWindowSelectNameState : FSM.FSMState
    {
        static readonly string NAME_FIGHTER_TTILE_KEY = "NAME_FIGHTER_TITLE";

        GladiatorPresentationWindow myOwner;
	
        public override void Init ()
        {
            base.Init ();

            myOwner = owner as GladiatorPresentationWindow;

            myOwner.showFighterParent.SetActive(false);
        }
	
        public override void Enter (Hashtable _parameters)
        {
            base.Enter (_parameters);

            // Next selector visit goes to show-off.
            myOwner.nextStateSelector.SetCurrentProgress(GladiatorPresentationWindowIdleState.PresentationProgress.SELECT_NAME_STATE);      
            // Prefills the current name, passes FIGHTER_NAME_MAX_LENGH as the length limit and
            // hands the presentation's name label to the window.
            CityHud.Instance.OpenWriteTextWindow(myOwner.fighterData.name, NAME_FIGHTER_TTILE_KEY, FighterManager.FIGHTER_NAME_MAX_LENGH, null, new Text[]{myOwner.fighterNameLabel});    
            CityHud.Instance.writeNameWindow.OnWriteNameEnd += CityHud_Instance_writeNameWindow_OnWriteNameEnd;
        }	  

        /// <summary>
        /// Removes itself first so a later name entry elsewhere does not reach this state, then
        /// saves the name on the fighter and moves on.
        /// </summary>
        void CityHud_Instance_writeNameWindow_OnWriteNameEnd (string _newName)
        {
            CityHud.Instance.writeNameWindow.OnWriteNameEnd -= CityHud_Instance_writeNameWindow_OnWriteNameEnd;
            myOwner.fighterData.SetFighterName(_newName);
            ChangeState(myOwner.nextStateSelector);
        }
    }

    /// <summary>
    /// Offers a skill choice when FighterManager says the fighter has one to make, anchoring the
    /// choice window at the next free skill slot; otherwise passes straight to the hire or sell
    /// step.
    /// </summary>
    [Serializable]
    public class GladiatorPresentationWindowSelectSkillState : FSM.FSMState
    {
        public AudioClip skillSelectedSound;

        GladiatorPresentationWindow myOwner;
        /// <summary>
        /// Whether the offered skills are active ones; set by GenerateRandomSetOfSkillsToSelect and
        /// passed negated to AddNewSkill.
        /// </summary>
        bool active;

        public override void Init ()
        {
            base.Init ();
            
            myOwner = owner as GladiatorPresentationWindow;

            myOwner.showFighterParent.SetActive(false);
        }
	
        public override void Enter (Hashtable _parameters)
        {
            base.Enter (_parameters);

            // Next selector visit goes to the hire or sell step.
            myOwner.nextStateSelector.SetCurrentProgress(GladiatorPresentationWindowIdleState.PresentationProgress.SELECT_SKILL_STATE);      
            myOwner.showFighterParent.SetActive(true);

            // Whether the game data holds pending skills for this fighter is passed to the
            // generator, which decides whether a choice is needed.
            bool hasPendingSkills = GameFSM.gameData.FighterHasPendingSkills(myOwner.fighterData.id);

            SkillScriptableObject[] skillsToSelect;
            // Out arguments are always assigned by the callee, so these starting values are
            // replaced by the call.
            int skillLevelPerGladiatot = 1;
            active = false;
            bool hasToSelectSkill = FighterManager.Instance.GenerateRandomSetOfSkillsToSelect(myOwner.fighterData, hasPendingSkills, out skillsToSelect, out skillLevelPerGladiatot, out active);
            
            // The slots show the current skills before the window anchors to one of them.
            myOwner.ConfigSkills();

            if(hasToSelectSkill)
            {
                Transform transformToAnchorWindow = null;
                if(active)
                {
                    // The first free slot has an index equal to the current count: a fighter with
                    // two active skills anchors at slot 2, so the slot array must be longer than
                    // the count.
                    transformToAnchorWindow = myOwner.activeSkillsSlots[myOwner.fighterData.activeSkills.Count].transform;
                }
                else
                {
                    transformToAnchorWindow = myOwner.passiveSkillsSlots[myOwner.fighterData.passiveSkills.Count].transform;
                }

                CityHud.Instance.OpenSkillSelectionWindow(myOwner.fighterData, skillLevelPerGladiatot, SkillSelectedCallback, transformToAnchorWindow, skillsToSelect);

                // Filled after the window opens; each guarded call returns at once if already done
                // in this Open.
                myOwner.ConfigureName();
                myOwner.ConfigClass();
                myOwner.ConfigureStats();
                myOwner.ConfigPower();
                myOwner.TakeFighterSnapshot();
            }
            else
            {
                // No choice to make: continue to the hire or sell step.
                ChangeState(myOwner.nextStateSelector);
            }
        }

        /// <summary>
        /// Called by the skill window with the chosen skill and level; it adds the skill, clears
        /// any pending-skill entry, saves and refreshes the slots before advancing.
        /// </summary>
        void SkillSelectedCallback(SkillScriptableObject _selectedSkill, int _skillLevel)
        {
            SoundManager.Instance.Play2DSound(skillSelectedSound);
    	    
            // asignamos al luchador su nueva skill
            myOwner.fighterData.AddNewSkill(_selectedSkill.ID(), !active, _skillLevel);
            
            // has eliminado una habilidad pendiente
            if (GameFSM.gameData.FighterHasPendingSkills(myOwner.fighterData.id))
            {
                // Clears the pending entry only if one exists, so both pending and fresh choices
                // end here.
                GameFSM.gameData.RemovePendingSkills(myOwner.fighterData.id);
            }
    	    
            SaveGameManager.Instance.SaveGameSoftWithUpload("SkillSelection");
                        
            // ConfigSkills has no once-only flag, so it redraws the slots including the new skill.
            myOwner.ConfigSkills();

            ChangeState(myOwner.nextStateSelector);
        }
    }

    /// <summary>
    /// Final display: the full fighter card with share and exit buttons; exit closes the window and
    /// share sends a screenshot.
    /// </summary>
    [Serializable]
    public class GladiatorPresentationWindowShowOffState : FSM.FSMState
    {
        public RebornButton shareButton;
        public RebornButton exitButton;
        GladiatorPresentationWindow myOwner;

        public override void Init ()
        {
            base.Init ();

            myOwner = owner as GladiatorPresentationWindow;

            myOwner.showFighterParent.SetActive(false);
            shareButton.gameObject.SetActive(false);
            exitButton.gameObject.SetActive(false);
        }

        public override void Enter (Hashtable _parameters)
        {
            base.Enter (_parameters);

            // Marks show-off so that any later selector visit steps to FINISHED and closes the
            // window.
            myOwner.nextStateSelector.SetCurrentProgress(GladiatorPresentationWindowIdleState.PresentationProgress.SHOW_OFF_STATE);
            shareButton.OnClickEvent += ShareButton_OnClickEvent;
            exitButton.OnClickEvent += ExitButton_OnClickEvent;

            myOwner.showFighterParent.SetActive(true);
            shareButton.gameObject.SetActive(true);
            exitButton.gameObject.SetActive(true);
            // Guarded parts not yet built during this Open, such as all of them in show-off mode,
            // are built here; parts already built return at once, while ConfigSkills always
            // redraws.
            myOwner.ConfigureName();
            myOwner.ConfigClass();
            myOwner.ConfigureStars();
            myOwner.ConfigureStats();
            myOwner.ConfigPower();
            myOwner.ConfigSkills();
            myOwner.TakeFighterSnapshot();
        }

        /// <summary>
        /// Removes the handlers and hides the buttons; the share coroutine also hides them while
        /// capturing.
        /// </summary>
        public override void Exit (FSM.FSMState _nextState)
        {
            base.Exit (_nextState);

            shareButton.OnClickEvent -= ShareButton_OnClickEvent;
            exitButton.OnClickEvent -= ExitButton_OnClickEvent;

            shareButton.gameObject.SetActive(false);
            exitButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Close cleans up and opens the follow-up window.
        /// </summary>
        void ExitButton_OnClickEvent (GameObject _source)
        {
            myOwner.Close();
        }

        void ShareButton_OnClickEvent(GameObject _source)
        {
            myOwner.ShareFighterImage();
        }
    }
    
    // variables
    
    private CityFighter cityFighter;

    /// <summary>
    /// Two separate instances of the same fighter: cityFighter is rendered live and provides stats
    /// and power, while cityFighterForSnapshot is only used for the still thumbnail. Both are built
    /// in Open and destroyed in Close.
    /// </summary>
    private CityFighter cityFighterForSnapshot;

    /// <summary>
    /// Set by Open and cleared by Close.
    /// </summary>
    private FighterData fighterData;
    /// <summary>
    /// Optional statue the fighter came from; null when presented without one, and not cleared by
    /// Close.
    /// </summary>
    private StatueSO statue;

    /// <summary>
    /// Render-to-texture camera found by tag in Awake and shared by the statue and intro states.
    /// </summary>
    ObjectRenderer objectRenderer;
    /// <summary>
    /// The selector is the first state handed to the FSM and drives the transitions between all the
    /// states below.
    /// </summary>
    public GladiatorPresentationWindowIdleState nextStateSelector;
    public GladiatorPresentationWindowOpenStatueState openStatueState;
    public GladiatorPresentationWindowFirstPartState firstPartState;
    public GladiatorPresentationWindowSelectSkillState selectSkillState;
    public GladiatorPresentationWindowAddOrRetireState addOrRetireState;
    public GladiatorPresentationWindowSelectNameState selectNameState;
    public GladiatorPresentationWindowShowOffState showOffState;
    public FSM Fsm { get; private set; }

    /// <summary>
    /// Shows the still snapshot once the live render ends.
    /// </summary>
    public Thumbnail fighterThumbnail;  
    public Shadow thumbnailImageShadowEffect;
    public Text classNameLabel;
    public Text rankAndLevelLabel;
    public Text fighterNameLabel;
    public Text powerLabel;

    public Image classIcon;
    public FighterDetailSkill[] activeSkillsSlots;
    public FighterDetailSkill[] passiveSkillsSlots;
    public StatDetail statTemplate; // el plantillo para crear las estadisticas de forma dinamica
    public GameObject showFighterParent; // se activa la parte donde se puede hacer el show off del luchador
    public GameObject openStatueParent;
    public GameObject rightContent;
    public GameObject powerParent;
    public GameObject skillsParent;
    public CanvasGroup statsCanvasGroup;
    public CanvasGroup skillsCanvasGroup;
    public Image[] stars;
    /// <summary>
    /// Thumbnail config used for the still snapshot, distinct from the intro state's live config.
    /// </summary>
    static readonly string FIGHTER_THUMBNAIL_CONFIG_ID = "GLADIATOR_PRESENTATION_SNAPSHOT";
    /// <summary>
    /// Request names set while an instance is built and cleared once it exists; Close cancels any
    /// still set.
    /// </summary>
    string fighterAsyncId;
    string fighterAsyncIdForSnapshot;
    /// <summary>
    /// Five stats are shown, in this order, as rows cloned from statTemplate.
    /// </summary>
    static readonly StatType[] MAIN_STATS = new StatType[] {StatType.ATTACK, StatType.DAMAGE, StatType.DEFENSE, StatType.ARMOR, StatType.HEALTH};
    /// <summary>
    /// Rows built by ConfigureStats; Close destroys them.
    /// </summary>
    StatDetail[] fighterStatsDetails;

    CanvasGroup canvasGroup;

    /// <summary>
    /// Reset in Open, set only by a confirmed sale; decides which window Close opens.
    /// </summary>
    bool fighterSold = false;
    NativeShare NativeShare;

    /// <summary>
    /// Once-per-Open guards for the Config methods and the snapshot; Open clears them all. Without
    /// them, calls from several states would rebuild labels and duplicate stat rows.
    /// </summary>
    bool classConfigured = false;
    bool powerConfigured = false;
    bool nameConfigured = false;
    bool statsConfigured = false;
    bool starsConfigured = false;
    bool snapshotTaked = false;
	
    /// <summary>
    /// Finds the render camera by its RenderToTextureCamera tag, so one must be present in the
    /// scene, then builds the FSM from the seven serialized states.
    /// </summary>
    protected override void Awake ()
    {
        base.Awake ();

        objectRenderer = GameObject.FindGameObjectWithTag("RenderToTextureCamera").GetComponent<ObjectRenderer>();
        canvasGroup = GetComponent<CanvasGroup>();

        Fsm = FSM.CreateFSM(this);
        Fsm.AddFSMState(new FSM.FSMState[]{nextStateSelector, openStatueState, firstPartState, selectSkillState, addOrRetireState, selectNameState, showOffState});

        NativeShare = gameObject.GetComponent<NativeShare>();
    }
	
    /// <summary>
    /// Plain open; the overload below adds the fighter data and starts the flow.
    /// </summary>
    public override void Open ()
    {
        base.Open ();
    }
    
    /// <summary>
    /// The data and flags are set and both fighter instances built before any state is entered,
    /// because the states read them. Normal mode consumes one statue if asked, records the fighter
    /// as pending hire, saves and starts the selector at the statue step; show-off mode goes
    /// straight to the show-off state.
    /// </summary>
    public void Open(FighterData _fighter, bool _showOffMode, StatueSO _fighterStatue = null, bool _consumeStatue = true)
    {
        Open();
        // Puts the window's canvas group back to full alpha on every open.
        canvasGroup.alpha = 1f;

        fighterSold = false;
        fighterData = _fighter;
        statue = _fighterStatue;

        //para evitar consumo de recursos de la gpu
        fighterThumbnail.resolutionMultiplier = Screen.width > 1140 ? 0.75f : 1f;

        // Cleared so every guarded Config method and the snapshot run once for this fighter.
        classConfigured = false;
        powerConfigured = false;
        nameConfigured = false;
        statsConfigured = false;
        starsConfigured = false;
        snapshotTaked = false;

        InstantiateFighter(null,false);

        // The snapshot instance is built second, under its own request name.
        InstantiateFighter(null,true);
        
        CityHud.Instance.DisableResourcesHud();

        if(!_showOffMode)
        {
            if(_fighterStatue != null)
            {
                if(_consumeStatue)
                {
                    // One unit of the statue is used only outside show-off mode and only when
                    // _consumeStatue is true; rerolls pass false.
                    GameFSM.gameData.UseStatue(_fighterStatue, 1u);
                }
            }
            
            // Hire, sale and reroll each remove this pending record; it is saved at once.
            GameFSM.gameData.SetPendingFighterToHire(_fighter);
            SaveGameManager.Instance.SaveGame();
        
            // Selector progress is NONE here, from its initial value or the last Close's Reset, so
            // this enters OPEN_STATUE_STATE.
            Fsm.ChangeState(nextStateSelector);
        }
        else
        {
            nextStateSelector.GoToShowOffState();
        }
    }

    /// <summary>
    /// Tear-down in order: base close, re-enabling the thumbnail camera effects switched off for
    /// the snapshot, restoring the resources HUD, cancelling requests, destroying both fighter
    /// instances and the stat rows, closing the renderer and thumbnail, and resetting the selector.
    /// fighterData.id is read before clearing, so Close expects a prior Open.
    /// </summary>
    public override void Close(bool _withAnimation = true)
    {
        // destroy fighter
        base.Close(_withAnimation);

        //para que se ejecuten de forma correcta los snapshots
        ToggleSnapshotEffects(true);

        CityHud.Instance.ActivateResourcesHud();
        CityHud.Instance.RestoreResources();
        // Remove async request if any
        if(!string.IsNullOrEmpty(fighterAsyncId))
        {
            FighterManager.Instance.RemoveAsyncRequest(fighterAsyncId);
        }

        if(!string.IsNullOrEmpty(fighterAsyncIdForSnapshot))
        {
            FighterManager.Instance.RemoveAsyncRequest(fighterAsyncIdForSnapshot);
        }

        // Remove any existing instance
        if(cityFighter != null)
        {
            Destroy(cityFighter.gameObject);
        }

        if(cityFighterForSnapshot != null)
        {
            Destroy(cityFighterForSnapshot.gameObject);
        }

        if(fighterStatsDetails != null)
        {
            for(int s = 0; s < fighterStatsDetails.Length; s++)
            {
                Destroy(fighterStatsDetails[s].gameObject);
            }
            // Nulled so the next ConfigureStats builds a fresh array.
            fighterStatsDetails = null;
        }

        objectRenderer.Close(true);
        fighterThumbnail.DestroyThumbnail();

        nextStateSelector.Reset();

        showFighterParent.gameObject.SetActive(false);
        openStatueParent.gameObject.SetActive(false);

        string fighterID = fighterData.id;
        cityFighter = null;
        fighterData = null;
        cityFighterForSnapshot = null;
        // Not sold: if the city holds an entity with this id, meaning the fighter was hired, its
        // fighter window opens; sold: the residence hire window opens if that building exists.
        if(!fighterSold)
        {
            AbstractEntity entity = CityManager.Instance.GetEntity(fighterID);
            if(entity != null)
            {
                CityHud.Instance.FighterWindow.OpenWithOwnedFighter(entity as CityFighter);
            }
        }
        else
        {
            Building residenceBuilding = CityManager.Instance.FindBuilding(UniqueBuildingTypes.GLADIATOR_RESIDENCE);
            if(residenceBuilding != null)
            {
                CityHud.Instance.OpenHireGladiator(residenceBuilding);
            }
        }
    }

    /// <summary>
    /// Builds one fighter instance from fighterData with the global accumulated stat bonus, naming
    /// it id_PRESENTATION or id_PRESENTATION_SNAPSHOT. The request name is stored, then cleared
    /// once the instance returned by this call is assigned.
    /// </summary>
    void InstantiateFighter(Action _fighterCreated, bool _forSnapshot)
    {
        string uniqueName = null;
        if(_forSnapshot)
        {
            uniqueName = fighterAsyncIdForSnapshot = string.Format("{0}_PRESENTATION_SNAPSHOT", fighterData.id);
        }
        else
        {
            uniqueName = fighterAsyncId = string.Format("{0}_PRESENTATION", fighterData.id);
        }

        // Bonus taken from the game data, computed against the city's example fighter stats and
        // applied to the new instance.
        Dictionary<StatType, float> statsBonus = GameFSM.gameData.GetGlobalAccumulatedStatsBonus(CityManager.Instance.exampleFighterStats.fighterStats);

        // Instantiate prefabs from new fighter data
        GameObject fighter = FighterManager.Instance.InstantiateFighter(fighterData, true, statsBonus, new FIGHTER_PREFABS[] {FIGHTER_PREFABS.STATS, FIGHTER_PREFABS.VISUAL, FIGHTER_PREFABS.CITY});

        if(_forSnapshot)
        {
            cityFighterForSnapshot = fighter.GetComponent<CityFighter>();
            cityFighterForSnapshot.name = uniqueName;                        
            fighterAsyncIdForSnapshot = null;
        }
        else
        {
            cityFighter = fighter.GetComponent<CityFighter>();
            cityFighter.name = uniqueName;
            fighterAsyncId = null;
        }    	

        // Optional callback after the instance is stored; Open passes null.
        if(_fighterCreated != null)
        {
            _fighterCreated();
        }
    }

    /// <summary>
    /// Takes the still thumbnail from the snapshot instance at most once per Open; if that instance
    /// does not exist yet it returns without setting the flag, so a later call can still take it.
    /// </summary>
    void TakeFighterSnapshot()
    {
        if(snapshotTaked)
        {
            return;
        }

        if(cityFighterForSnapshot == null)
        {
            return;
        }

        snapshotTaked = true;

        // Cache key joins a fixed prefix with the fighter id.
        string key = string.Format("PresentationWindow_Snapshot_"+fighterData.id);
        fighterThumbnail.gameObject.SetActive(true);

        // SSAO and Beautify on the thumbnail camera stay off from here until Close turns them back
        // on.
        ToggleSnapshotEffects(false);

        fighterThumbnail.TakeSnapshot(key, cityFighterForSnapshot.gameObject,FIGHTER_THUMBNAIL_CONFIG_ID,true);
        thumbnailImageShadowEffect.enabled = true;
    }

    /// <summary>
    /// Switches SSAO and Beautify on the ThumbnailManager camera; a missing component is skipped.
    /// </summary>
    void ToggleSnapshotEffects(bool _toggle)
    {
        ScreenSpaceAmbientOcclusion ssao = ThumbnailManager.Instance.Cam.GetComponent<ScreenSpaceAmbientOcclusion>();
        Beautify beautify = ThumbnailManager.Instance.Cam.GetComponent<Beautify>();

        if(ssao != null)
        {
            ssao.enabled = _toggle;
        }
        
        if(beautify != null)
        {
            beautify.enabled = _toggle;
        }
    }

    // configuracion del menu

    void ConfigClass()
    {
        // The class name comes from the unlock group of the fighter's visual prefab, localized and
        // passed through ArabicFix; the rank and meta-level text and the class icon are set
        // alongside.
        if(classConfigured) return;

        classConfigured = true;

        FighterTypes fType = fighterData.type;
        string groupID = FighterManager.Instance.fighterTypeUnlockTable.SearchFighterUnlock(fighterData.visualPrefab).unlockGroup.ToString();
        classNameLabel.text = RebornLocalization.Get(groupID);
        RebornLocalizationExt.ArabicFix(classNameLabel);
        rankAndLevelLabel.text = FighterManager.Instance.GetReadableRankAndMetaLevel(fighterData.GetMetaLevel());
        classIcon.sprite = FighterManager.Instance.GetClassSprite(fType);
    }

    /// <summary>
    /// Not guarded by a flag, so each call redraws every slot. Active then passive skills fill
    /// slots in dictionary order and the remaining slots are emptied; each slot array must hold at
    /// least as many entries as the fighter has skills of that kind.
    /// </summary>
    void ConfigSkills()
    {
        skillsParent.gameObject.SetActive(true);

        // GetSkillList() gives the active skills and GetSkillList(true) the passive ones; keys are
        // loaded as skills and values passed to each slot.
        Dictionary<string, int> activeSkills = fighterData.GetSkillList();
        Dictionary<string, int> pasiveSkills = fighterData.GetSkillList(true);
        int currentSkillSlot = 0;

        // prepare active skills
        foreach(KeyValuePair<string, int> skillEntry in activeSkills)
        {
            SkillScriptableObject skillSO = FighterManager.Instance.LoadSkill(skillEntry.Key);
            FighterDetailSkill visualSkill = activeSkillsSlots[currentSkillSlot];
            
            visualSkill.Initialize(skillSO, skillEntry.Value);
            currentSkillSlot++;
        }

        for(int s = currentSkillSlot; s < activeSkillsSlots.Length; s++)
        {
            FighterDetailSkill emptyVisualSkill = activeSkillsSlots[s];
            emptyVisualSkill.EmptySkill();
        }

        currentSkillSlot = 0;

        // pasivas
        foreach(KeyValuePair<string, int> skillEntry in pasiveSkills)
        {
            SkillScriptableObject skillSO = FighterManager.Instance.LoadSkill(skillEntry.Key, true);
            FighterDetailSkill visualSkill = passiveSkillsSlots[currentSkillSlot];
            
            visualSkill.Initialize(skillSO, skillEntry.Value);
            currentSkillSlot++;
        }

        for(int s = currentSkillSlot; s < passiveSkillsSlots.Length; s++)
        {
            FighterDetailSkill emptyVisualSkill = passiveSkillsSlots[s];
            emptyVisualSkill.EmptySkill();
        }
    }

    /// <summary>
    /// Reads power from the live instance's stats, which carry the bonus applied in
    /// InstantiateFighter.
    /// </summary>
    void ConfigPower()
    {
        if(powerConfigured) return;

        powerConfigured = true;
        
        powerParent.SetActive(true);
        powerLabel.text = cityFighter.GladiatorStats.GetPower().ToString();
    }

    void ConfigureName()
    {
        if(nameConfigured) return;

        nameConfigured = true;

        fighterNameLabel.text = fighterData.name;
        RebornLocalizationExt.ArabicFix(fighterNameLabel);
    }

    /// <summary>
    /// Clones one row per MAIN_STATS entry under the template's parent. The template is switched on
    /// while cloning so the clones start active, then switched off again; the guard keeps rows from
    /// being duplicated.
    /// </summary>
    void ConfigureStats()
    {
        if(statsConfigured) return;

        statsConfigured = true;
        
        statTemplate.gameObject.SetActive(true);
        
        fighterStatsDetails = new StatDetail[MAIN_STATS.Length];
        
        for(int s = 0; s < MAIN_STATS.Length; s++)
        {
            StatDetail stDetail = Instantiate(statTemplate, statTemplate.transform.parent);
            fighterStatsDetails[s] = stDetail;
            
            StatType statType = MAIN_STATS[s];
            FighterStats.StatEntry statEntry = cityFighter.GladiatorStats.GetStat(statType);
            
            Sprite statSprite = statEntry.Stat.sprite;
            // Total value of the stat entry, shown as the row's number.
            float statPower = statEntry.GetTotalValue();
            
            stDetail.Initialize(statSprite, statType, statPower, false);
        }
        
        statTemplate.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the inner image of stars 0 to rarityIndex and hides the rest; with rarity index 2,
    /// stars 3 and 4 are hidden. The second loop starts at index 4, so stars needs at least five
    /// entries.
    /// </summary>
    void ConfigureStars()
    {
        if(starsConfigured) return;

        starsConfigured = true;
        
        int rarityIndex = (int) fighterData.rarity;
        for(int s = 0; s < stars.Length; s++)
        {
            stars[s].transform.GetChild(0).gameObject.SetActive(true);
        }
        
        for(int s = 4; s > rarityIndex; s--)
        {
            stars[s].transform.GetChild(0).gameObject.SetActive(false);
        }
    }

    public void ShareFighterImage()
    {
        StartCoroutine(ShareImageCorroutine());
    }

    /// <summary>
    /// Hides both buttons, waits a second, calls ShareScreenshotWithText if the component exists,
    /// waits another second, records the share event, then shows only the exit button; share stays
    /// hidden until the show-off state is entered again.
    /// </summary>
    public IEnumerator ShareImageCorroutine()
    {
        // The component is looked up again here rather than relying on the value found in Awake.
        NativeShare = gameObject.GetComponent<NativeShare>();

        showOffState.shareButton.gameObject.SetActive(false);
        showOffState.exitButton.gameObject.SetActive(false);
        yield return new WaitForSeconds(1f);
        
        if(NativeShare != null)
        {
            NativeShare.ShareScreenshotWithText("Gladiator Heroes");
        }

        yield return new WaitForSeconds(1f);

        EventTracker.Instance.FighterShared();

        showOffState.exitButton.gameObject.SetActive(true);
        
    }
}
