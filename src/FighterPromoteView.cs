/*
 * Shows a fighter's level-up or promotion panel, filling the name, class icon, stat rows, power
 * and unlock list for the displayed level and the next one. Setup must run first to store the
 * parent window. Open then builds the content, and ShowGladiator renders the fighter and either
 * opens skill selection for pending skills or plays the DOTween celebration in PromoteAnimation.
 * UpdateTrainingStatus picks the pay or finish-now button from the fighter's active LEVELING_UP
 * task; task-manager events and Update keep that state and its remaining-time text current. Close
 * destroys the cloned rows and removes the handlers that Open and the animation added.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using Reborn;
using UnityEngine.UI;
using Reborn.TaskManaging;

public class FighterPromoteView : MonoBehaviour {
	public RenderTextureImage fighterImg;
	public Text infoTxt;
	public Text fighterNameTxt;
	public Image fighterClassImg;
	public Text currentLevelTxt;
	public Text nextLevelTxt;
	public Text fighterDescriptionTxt;

	public PromoteStatRow defaultStatRow;

	public RebornButton agreeNewSkillBtn;

	public FENLAREXBuyHardButton buyHardButton;

	public GameObject powerGroup;
	public Text power1;
	public Text power2;

	public Text rank;

	public RebornButton continueButton;

	public StatType[] statsToShow;
	
	public ScrollFitter scrollFitter;
	public GameObject unlocksParent;
	public PromoteUnlockInfo defaultUnlockInfo;

	public GameObject SliderGroup;

	public Text PrevRangeText;
	public Text NextRangeText;
	public Slider RangeSlider;
	public Slider NextRangeSlider;

	[Header("Level Up")]
	public MeshRenderer levelUpDarkBackground;
	public ParticleSystem levelUpParticlesPrefab;
	public AudioClip levelUpParticlesClip;
	public AudioClip levelUpClip;
	public Text levelUptext;
	/// <summary>
	/// Captured in Setup and restored when the animation completes, because the level-up text is
	/// moved by a relative offset each time the animation plays.
	/// </summary>
	private Vector3 originalLevelUpTextPosition;
	public Text levelingUpRemainingTime;
	public FENLAREXMultiResourceButton multiResourcesButtonInstance;

	private FighterWindow parent;
	private CityFighter fighter;
	private bool isPromotion;
	/// <summary>
	/// Stat rows cloned from defaultStatRow in the same order as statsToShow; PromoteAnimation
	/// pairs them by index, so the two must stay aligned.
	/// </summary>
	private List<PromoteStatRow> rowList = new List<PromoteStatRow>();
	private List<PromoteUnlockInfo> unlocksList = new List<PromoteUnlockInfo>();
	/// <summary>
	/// True when the fighter data already holds the new level, so OpenToLevelUp shows values one
	/// step back and ShowGladiator plays the animation.
	/// </summary>
	private bool levelUpAnimation;
	private bool newFighter;

	private TrainingBuilding trainingBuilding;

	/// <summary>
	/// Filled as an out value by GenerateRandomSetOfSkillsToSelect and passed negated to
	/// AddNewSkill when a skill is picked.
	/// </summary>
	private bool active;

	/// <summary>
	/// First active LEVELING_UP task for this fighter, or null; it decides which purchase button is
	/// visible.
	/// </summary>
	private Task<TaskTypes> trainingToLevelUpTask;

	/// <summary>
	/// Reset in Open so that only the first SkillSelected callback per opening takes effect.
	/// </summary>
	private bool skillAlreadySelected;

	private SkillSelectionWindow skillSelectionView;

	/// <summary>
	/// Must be called before Open, because Open and the animation both dereference parent.
	/// </summary>
	public void Setup (FighterWindow _parent)
	{
		parent = _parent;

		originalLevelUpTextPosition = levelUptext.transform.localPosition;
	
		levelUpDarkBackground.gameObject.SetActive(false);

	}


	/// <summary>
	/// Subscriptions are paired with OnDisable, so manual tasks and continue clicks are handled
	/// only while the view is enabled; the task manager may not exist yet, hence the null check.
	/// </summary>
	void OnEnable () {

		if (TaskManager<TaskTypes>.Instance != null)
		{
			TaskManager<TaskTypes>.Instance.OnManualTask += HandleOnManualTask;
		}
        continueButton.OnClickEvent += ContinueButton_OnClickEvent;
    }

	// OnDisable is called when the MonoBehaviour becomes disabled or inactive.
	void OnDisable () {

		if (TaskManager<TaskTypes>.Instance != null)
		{
			TaskManager<TaskTypes>.Instance.OnManualTask -= HandleOnManualTask;
		}

        continueButton.OnClickEvent -= ContinueButton_OnClickEvent;
    }

	/// <summary>
	/// Stores the fighter, flags and building before OpenToLevelUp reads them. The close button
	/// stays disabled during an animation or for a new fighter until the sequence finishes or a
	/// name is written.
	/// </summary>
	public void Open(CityFighter _fighter, bool _levelUpAnimation, TrainingBuilding _trainingBuilding = null, bool _newFighter = false, string _fromWhere = ""){

		skillSelectionView = CityHud.Instance.skillSelectionWindow;

		skillAlreadySelected = false;

		gameObject.SetActive(true);

		levelUpDarkBackground.gameObject.SetActive(false);
		continueButton.gameObject.SetActive(false);
		levelUptext.gameObject.SetActive(false);

		parent.closeButton.interactable = !_levelUpAnimation && !_newFighter;

		active = false;



		fighterNameTxt.text = _fighter.Data.name;
		fighterNameTxt.ArabicFix();

		Sprite classSprite = FighterManager.Instance.GetClassSprite(_fighter.Data.type);
		fighterClassImg.sprite = classSprite;
		
		if(_newFighter){
			powerGroup.gameObject.SetActive(false);
			unlocksParent.gameObject.SetActive(false);
		}
		else{
			powerGroup.gameObject.SetActive(true);
		}

		trainingBuilding = _trainingBuilding;

		levelUpAnimation = _levelUpAnimation;

		newFighter = _newFighter;

		fighter = _fighter;
		
		OpenToLevelUp(levelUpAnimation);

		// Added only for existing fighters and removed in Close, so a new leveling task for this
		// fighter refreshes the buttons.
		if(!_newFighter)
		   TaskManager<TaskTypes>.Instance.OnTaskAdded += HandleOnTaskAdded;
		
		SetRangeSlider();
	}

	/// <summary>
	/// When animating, meta level, relative level and rank are stepped back one to show the state
	/// before the level-up. Example: meta 5, relative 2, rank 1 becomes 4, 1, 0; if CanPromote(0,
	/// 4) is false the rank returns to 1, the texts read Level 2 and Level 3, and rank shows 2.
	/// </summary>
	void OpenToLevelUp(bool _levelUpAnimtion){

		FighterStats fighterStats = fighter.GladiatorStats;
		int metaLevel = fighter.Data.GetMetaLevel();
		int relativeLevel = fighter.Data.GetRelativeLevel();
		int currentRank = fighter.Data.GetCurrentRank();

		if (_levelUpAnimtion)
		{
			metaLevel--;

			relativeLevel--;
			currentRank--;

		}
			
		isPromotion = FighterManager.Instance.CanPromote(currentRank, metaLevel);

		if(!isPromotion){
			if(_levelUpAnimtion)
				currentRank++;
		}

		UpdateTrainingStatus(_levelUpAnimtion);

		if (isPromotion)
			SetLevelAndNextLevel(isPromotion, currentRank);
		else
			SetLevelAndNextLevel(isPromotion, relativeLevel);

		rank.text = (currentRank + 1).ToString();

		// Flipped before each row, so the first row gets false and later rows alternate.
		bool isBackground = true;
		// The template is activated so its clones start active, then hidden again after the loop.
		defaultStatRow.gameObject.SetActive(true);

		for (int i = 0; i < statsToShow.Length; i++)
		{
			StatType statType = statsToShow[i];

			Sprite sprite = fighterStats.GetStat(statType).Stat.sprite;
			int value = fighterStats.SampleStat(statType, metaLevel).GetTotalIntValue();
			int nextValue = fighterStats.SampleStat(statType, metaLevel + 1).GetTotalIntValue();

			PromoteStatRow row = Instantiate(defaultStatRow) as PromoteStatRow;
			row.name = statType.ToString();

			// Passing false keeps the template's local layout instead of its world position.
			row.transform.SetParent(defaultStatRow.transform.parent, false);

			isBackground = !isBackground;

			row.Initialize(sprite,statType.ToString(), value, nextValue, isBackground);
			rowList.Add(row);

		}

		defaultStatRow.gameObject.SetActive(false);

		// Two clones are initialized at metaLevel and metaLevel + 1 with the same global bonus, so
		// the power texts compare the displayed level with the next.
		FighterStats tmpStatsAux = fighterStats.Clone();

		FighterStats tmpStatsNextAux = fighterStats.Clone();

		var statsBonus = GameFSM.gameData.GetGlobalAccumulatedStatsBonus(tmpStatsAux);

		FighterManager.Instance.InitializeFighterStats(tmpStatsAux, fighter.Data, metaLevel, statsBonus);

		FighterManager.Instance.InitializeFighterStats(tmpStatsNextAux, fighter.Data, metaLevel + 1, statsBonus);

		power1.text = tmpStatsAux.GetPower().ToString();
		power2.text = tmpStatsNextAux.GetPower().ToString();

		// Unlocks are shown for the next level; SetUnlocks hides the list when animating.
		if(!newFighter)
			SetUnlocks(metaLevel + 1, _levelUpAnimtion);

		FighterManager.GladiatorClass gClass = FighterManager.Instance.GetFighterClass(fighter.Data.type);
		if(gClass != null){
			FighterManager.CharacterInfo info = gClass.GetCharacterInfo(fighter.Data.visualPrefab);
			if(info != null){
				fighterDescriptionTxt.text = RebornLocalization.Get(info.descriptionKey);
				fighterDescriptionTxt.ArabicFix();
			}
		}
	}

	public void ReOpen(){
		
		ShowGladiator();

	}

	/// <summary>
	/// Drops the previous render and re-renders asynchronously; pending skills take precedence over
	/// the level-up animation once the texture arrives.
	/// </summary>
	void ShowGladiator(){
		fighterImg.Remove();
		
		parent.InstantiateAndRenderFighter(fighter.Data, fighterImg.transform as RectTransform, ((go, tex) => {

			fighterImg.gameObject.SetActive(true);

			go.GetComponent<OrbitalObject>().Btn = fighterImg.GetComponent<DragButton>();

			fighterImg.SetTexture(tex);

			if(GameFSM.gameData.FighterHasPendingSkills(fighter.Data.id)){
                SkillScriptableObject[] skills = null;
                int skillsLevel = 0;
                bool openSkillsWindow = FighterManager.Instance.GenerateRandomSetOfSkillsToSelect(fighter.Data, true, out skills, out skillsLevel, out active);

                if (openSkillsWindow)
                    OpenSkillSelectionWindow(skills, skillsLevel);
			}
			else if(levelUpAnimation || newFighter){
				PromoteAnimation(newFighter);
			}

		}));
	}

	/// <summary>
	/// Removing a handler that was never added is a no-op for C# events, so both removals are
	/// harmless when no subscription exists.
	/// </summary>
	public void Close(){
		if (TaskManager<TaskTypes>.Instance != null) {
			TaskManager<TaskTypes>.Instance.OnTaskAdded -= HandleOnTaskAdded;
		}

		CityHud.Instance.writeNameWindow.OnWriteNameEnd -= HandleOnWriteNameEnd;
		
		foreach (PromoteStatRow _r in rowList) {
			Destroy(_r.gameObject);
		}
		
		rowList.Clear();
		
		foreach (PromoteUnlockInfo _u in unlocksList) {
			Destroy(_u.gameObject);
		}
		
		unlocksList.Clear();
		gameObject.SetActive(false);

	}

	/// <summary>
	/// The pay button is activated only after trainingBuilding returned a usable result, so it is
	/// set when this runs.
	/// </summary>
	void TrainingPaid(bool _paid){

		EventTracker.Instance.UIInteraction("StartAction", "LevelUp", "Fighter");

		trainingBuilding.DoAction(fighter, "PROMOTE_WINDOW");
		
	}

	/// <summary>
	/// Counts the spend and quick-completes the task only when payment succeeded and a leveling
	/// task exists.
	/// </summary>
	void HardButtonPaid(bool _paid){

		EventTracker.Instance.UIInteraction("FinishNow", "LevelUp", "Fighter");

		if(_paid){

			if (trainingToLevelUpTask != null) {
				EventTracker.Instance.RemoveResource(ResourceTypes.HARD_COIN, this.buyHardButton.TotalHardCost, EventTracker.ResourcesEventsTypes.SpeedUp, TaskTypes.LEVELING_UP.ToString());
				trainingToLevelUpTask.ChangeStatus(Status.QUICK_COMPLETED, false);
			}

		}
		
	}

	/// <summary>
	/// Refreshes the buttons when a leveling task for this fighter starts, for example after
	/// TrainingPaid, switching to the finish-now button.
	/// </summary>
	void HandleOnTaskAdded(Task<TaskTypes> _task){
		
		if (_task.GetTarget() == fighter && _task.type == TaskTypes.LEVELING_UP) {
			UpdateTrainingStatus(false);
		}
		
	}

	/// <summary>
	/// Manual leveling tasks for this fighter are completed as soon as the task manager reports
	/// them.
	/// </summary>
	void HandleOnManualTask (Task<TaskTypes> _task)
	{
		if (_task.GetTarget() == fighter && _task.type == TaskTypes.LEVELING_UP) {
			_task.ChangeStatus(Status.COMPLETED, false);
		}
	}

	/// <summary>
	/// Removes itself first so it runs once, then reopens the promote view if the fighter can still
	/// level up or promote.
	/// </summary>
	private void SkillSelectionView_OnClose()
	{
		skillSelectionView.OnClose -= SkillSelectionView_OnClose;

		if (fighter.Data.CanLevelUp() || fighter.Data.CanPromote())
			CityHud.Instance.OpenPromoteFighter(fighter, false, trainingBuilding, string.Empty);
		
	}

	/// <summary>
	/// One-shot handler for naming a new fighter; saving the name is what re-enables closing.
	/// </summary>
	void HandleOnWriteNameEnd(string _newName)
	{
		CityHud.Instance.writeNameWindow.OnWriteNameEnd -= HandleOnWriteNameEnd;
		
		fighter.Data.SetFighterName(_newName);

		parent.closeButton.interactable = true;
		parent.ToggleCloseIfBackgroundClicked(parent.closeButton.interactable);
	}

    private void ContinueButton_OnClickEvent(GameObject _source)
    {
        parent.Close(false);
    }

    /// <summary>
    /// Previous unlock rows are destroyed before rebuilding, so repeated calls do not stack
    /// entries; an empty result hides the parent, although the template toggling still runs.
    /// </summary>
    void SetUnlocks(int _level, bool _levelUpAnimation)
	{
		if (_levelUpAnimation) {
			unlocksParent.SetActive(false);
			return;
		}

		foreach (PromoteUnlockInfo unlock in unlocksList) {
			Destroy(unlock.gameObject);
		}
		
		unlocksList.Clear();
		
		FighterManager.UnlockInfo.UnlockEntry[] unlockEntries = FighterManager.Instance.GetUnlocks(fighter.Data.initialRank, _level);
		
		if(unlockEntries.Length == 0)
			unlocksParent.SetActive(false);
		else
			unlocksParent.SetActive(true);
		
		defaultUnlockInfo.gameObject.SetActive(true);
		
		for (int i = 0; i < unlockEntries.Length; i++) {
			
			FighterManager.UnlockInfo.UnlockEntry _entry = unlockEntries[i];
			
			PromoteUnlockInfo row = Instantiate(defaultUnlockInfo) as PromoteUnlockInfo;
			row.transform.SetParent(defaultUnlockInfo.transform.parent, false);

			row.Initialize(fighter.Data, _entry);
			
			unlocksList.Add(row);
		}
		
		defaultUnlockInfo.gameObject.SetActive(false);
	}

	/// <summary>
	/// Every referenced object is optional; the slider is skipped when any is missing. Example:
	/// rank 2 and relative level 3 give texts for rank 2 and 3, slider value 3 and next slider 4.
	/// </summary>
	protected void SetRangeSlider(){

		if(SliderGroup != null
		   && NextRangeText != null
		   && PrevRangeText != null
		   && RangeSlider != null
		   && NextRangeSlider != null){
			
			// When GetCurrentRank(true) returns 5, the slider and both rank texts are hidden.
			if(fighter.Data.GetCurrentRank(true) == 5){
				
				SliderGroup.SetActive(false);
				NextRangeText.gameObject.SetActive(false);
				PrevRangeText.gameObject.SetActive(false);
			}
			else{

				PrevRangeText.text = RebornLocalization.Get("_RANK") + fighter.Data.GetCurrentRank(true);
				PrevRangeText.ArabicFix();
				NextRangeText.text = RebornLocalization.Get("_RANK") + (fighter.Data.GetCurrentRank(true) + 1);
				NextRangeText.ArabicFix();

				int currentLevel = fighter.Data.GetRelativeLevel();

				RangeSlider.value = currentLevel;
				NextRangeSlider.value = RangeSlider.value + 1;
			}

		}
	}

	/// <summary>
	/// Skills are generated before the sequence starts, but the selection window only opens when
	/// the sequence completes.
	/// </summary>
	void PromoteAnimation(bool _newFighterMode=false){


		SkillScriptableObject[] skills = null;
        int skillsLevel = 0;
        bool openSkillsWindow = FighterManager.Instance.GenerateRandomSetOfSkillsToSelect(fighter.Data, false, out skills, out skillsLevel, out active);

		levelUpDarkBackground.gameObject.SetActive(true);

			Transform fighterTransform = parent.FighterGO.transform;

			ParticleSystem levelUpParticles = Instantiate(levelUpParticlesPrefab);
			levelUpParticles.transform.SetParent(fighterTransform, false);
			levelUpParticles.transform.localPosition = new Vector3(0, 0.15f, 0);
			levelUpParticles.transform.MoveToLayer(fighterTransform.gameObject.layer);

		SoundManager.Instance.Play2DSound(levelUpClip, SoundManager.SoundMangerAudiomixers.UI);
		SoundManager.Instance.Play2DSound(levelUpParticlesClip, SoundManager.SoundMangerAudiomixers.Ambisfx);

		Sequence S = DOTween.Sequence();

		// Timeline: 0.25 s wait, a 0.35 s fade of the backdrop to alpha 0.8, a 0.2 s wait, then
		// the fighter's own level-up animation at 0.8 s.
		S.AppendInterval(0.25f);

		float darkBackgroundtTime = 0.35f;

		Tween t0 = DOTween.ToAlpha(()=>levelUpDarkBackground.material.GetColor("_Color"), x=> levelUpDarkBackground.material.SetColor("_Color", x), 0.8f, darkBackgroundtTime).OnComplete(delegate() {});
		S.Append(t0);

		S.AppendInterval(0.2f);

		S.AppendCallback(delegate {
			fighterTransform.GetComponent<CityFighter>().LevelUpAnimation();
		});

		if(!_newFighterMode){

			// Joined to the preceding callback, so the text rises 260 units from 0.8 s to 1.4 s.
			Tween t1 = levelUptext.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, 260), 0.6f).SetRelative()
				.OnStart(delegate {
					levelUptext.gameObject.SetActive(true);
				});
			S.Join(t1);

			// With From and a two-loop yoyo of 0.3 s each, the text fades in from zero and out
			// again; inserted at Duration minus 0.6, that is 0.8 s, it spans the same window as
			// the rise.
			Tween t2 = DOTween.ToAlpha(()=> levelUptext.color, x=> levelUptext.color = x, 0f, 0.6f/2).SetLoops(2, LoopType.Yoyo).From();
			S.Insert(S.Duration() - 0.6f, t2);
		}

		float darkBackgroundOUttime = 0.8f;

		// Fades the backdrop out over 0.8 s after the text finishes.
		Tween t4 = DOTween.ToAlpha(()=>levelUpDarkBackground.material.GetColor("_Color"), x=> levelUpDarkBackground.material.SetColor("_Color", x), 0f, darkBackgroundOUttime);
		S.Append(t4);

		S.AppendCallback(delegate {});

		int fighterLevel = fighter.Data.GetMetaLevel();

		if(!_newFighterMode){

			// Row tweens are appended one after another, each counting from the previous level's
			// value to the current one; at level 0 both values come from level 0 so no level -1 is
			// sampled.
			for (int i = 0; i < rowList.Count; i++) {
				PromoteStatRow row = rowList[i];
				StatType statType = statsToShow[i];
				FighterStats fStats = fighter.GladiatorStats;
				
				int lastValue = fighterLevel != 0 ? fStats.SampleStat(statType, fighterLevel - 1).GetTotalIntValue() : fStats.SampleStat(statType, fighterLevel).GetTotalIntValue();
				int value = fStats.SampleStat(statType, fighterLevel).GetTotalIntValue();

				S.Append(row.RowAnimation(lastValue, value));
			}

		}

		S.AppendInterval(0.3f);
		
		// In new-fighter mode the name window opens after the final 0.3 s wait, and its end
		// handler re-enables closing.
		if(!_newFighterMode)
		S.AppendCallback(delegate {
		});
		else
			S.AppendCallback(delegate {				

				parent.OpenFighterWriteNameView(fighter.Data, fighterNameTxt);
				
				CityHud.Instance.writeNameWindow.OnWriteNameEnd += HandleOnWriteNameEnd;
			});

		S.Play();

		// Restores the text, destroys the particles, shows continue, then opens skill selection or
		// reports the level-up directly.
		S.OnComplete(delegate {

			levelUpDarkBackground.gameObject.SetActive(false);
			levelUptext.gameObject.SetActive(false);	
			levelUptext.transform.localPosition = originalLevelUpTextPosition;
			
			Destroy(levelUpParticles.gameObject);

			parent.closeButton.interactable = true && !newFighter;
			parent.ToggleCloseIfBackgroundClicked(parent.closeButton.interactable);

      continueButton.gameObject.SetActive(true);


      
			if (openSkillsWindow) {
				OpenSkillSelectionWindow(skills, skillsLevel);
				} else {
					TrackFighterLevelUpIfNeeded(null);
				}

			

			// If the skill window is open, reopening the promote view waits for it to close;
			// otherwise it reopens at once while the fighter can still level or promote, chaining
			// consecutive level-ups.
			if(skillSelectionView.IsOpen)
			{
				if (fighter.Data.CanLevelUp() || fighter.Data.CanPromote())
				{
					skillSelectionView.OnClose += SkillSelectionView_OnClose;
				}
			}
			else
			{
				if (fighter.Data.CanLevelUp() || fighter.Data.CanPromote())
					CityHud.Instance.OpenPromoteFighter(fighter, false, trainingBuilding, string.Empty);
			}

		});
	}

	/// <summary>
	/// The level arrives zero-based and is shown one-based. Example: a promotion with rank 0 shows
	/// the rank label with 1 and with 2.
	/// </summary>
	void SetLevelAndNextLevel(bool _isPromotion, int _level){

		_level++;

		string _type = _isPromotion? RebornLocalization.Get("_RANK") : RebornLocalization.Get("_LEVEL");
		
		currentLevelTxt.text = string.Format("{0} {1}", _type, _level.ToString());
		currentLevelTxt.ArabicFix();
		nextLevelTxt.text = string.Format("{0} {1}", _type, (_level + 1).ToString());
		nextLevelTxt.ArabicFix();
	}

	// Update is called once per frame
	void Update () {

		UpdateLevelingUpText();	
	}

	/// <summary>
	/// Three cases: no task and nothing to do or animating hides both buttons; no task but the
	/// building allows the action shows the pay button; an active task shows the finish-now button
	/// with its remaining time.
	/// </summary>
	private void UpdateTrainingStatus(bool _animation){

		var tasks = TaskManager<TaskTypes>.Instance.GetActiveTasks (fighter, TaskTypes.LEVELING_UP);
		trainingToLevelUpTask = tasks != null && tasks.Count > 0 ? tasks[0] : null;

		if (trainingToLevelUpTask == null) {
			if (_animation || (!fighter.Data.CanLevelUp() && !fighter.Data.CanPromote()) ) {
				multiResourcesButtonInstance.gameObject.SetActive (false);
				buyHardButton.gameObject.SetActive (false);
			} else {	
				// A missing training building yields a null error, which hides both buttons.
				ActionBuilding.ActionError _error  = trainingBuilding == null? null : trainingBuilding.CanDoAction(fighter, "PROMOTE_WINDOW", false);
				if( _error != null && _error.canDoAction){
					multiResourcesButtonInstance.gameObject.SetActive (true);
					
					FENLAREXResourcesCollection cost = trainingBuilding.GetLevelingUpCost (fighter, 0);
					float time = trainingBuilding.GetLevelingUpTime (fighter, 0);

					multiResourcesButtonInstance.Initialize (new FENLAREXResourcesCollection[]{cost}, time, TrainingPaid, "TRAINING_TO_LEVEL_UP", null);

					// The title reads level up unless the fighter can promote.
					string _addContentText = !fighter.Data.CanPromote()? "LEVEL_UP" : "_PROMOTE";

					multiResourcesButtonInstance.buttonTitle.text = RebornLocalization.Get(_addContentText);
					multiResourcesButtonInstance.buttonTitle.ArabicFix();

					buyHardButton.gameObject.SetActive (false);
				}
				else{
					multiResourcesButtonInstance.gameObject.SetActive (false);
					buyHardButton.gameObject.SetActive (false);
				}
			}
		} else {
			multiResourcesButtonInstance.gameObject.SetActive (false);
			buyHardButton.gameObject.SetActive (true);
			
			buyHardButton.Initialize ((float)trainingToLevelUpTask.GetRemainingTime (), string.Empty, "Promote Window Quick Complete", HardButtonPaid);
			
			UpdateLevelingUpText ();

		}
	}

	/// <summary>
	/// Runs every frame from Update, so the remaining time stays current while a task exists.
	/// </summary>
	private void UpdateLevelingUpText(){

		if(trainingToLevelUpTask != null){
			levelingUpRemainingTime.text = string.Format ("{0} {1}", RebornLocalization.Get ("TRAINING_LEVELING_UP"), trainingToLevelUpTask.GetAutoFormatedDate ());
			levelingUpRemainingTime.ArabicFix();
		}
	}

    /// <summary>
    /// Closing is locked until SkillSelected re-enables it.
    /// </summary>
    public void OpenSkillSelectionWindow(SkillScriptableObject[] _skills, int _skillsLevel)
    {
        parent.closeButton.interactable = false;
        parent.ToggleCloseIfBackgroundClicked(false);

        skillSelectionView.Open(fighter.Data, _skillsLevel, SkillSelected, null, _skills);
    }

    /// <summary>
    /// Adds the skill, clears this fighter's pending skills, saves, refreshes the unlock rows,
    /// reports the level-up, then saves again with an upload.
    /// </summary>
    void SkillSelected(SkillScriptableObject _skill, int _level)
    {
        if (skillAlreadySelected)
            return;

        skillAlreadySelected = true;

        parent.closeButton.interactable = true;
        parent.ToggleCloseIfBackgroundClicked(parent.closeButton.interactable);

        fighter.Data.AddNewSkill(_skill.ID(), !active, _level);

        var AllPendingSkills = GameFSM.gameData.GetAllPendingSkills();
        if (AllPendingSkills.ContainsKey(fighter.Data.id))
        {
            GameFSM.gameData.RemovePendingSkills(fighter.Data.id);
        }

        SaveGameManager.Instance.SaveGame();

        foreach (var unlock in unlocksList)
        {
            unlock.Initialize(fighter.Data, unlock.UnlockEntry);
        }

        TrackFighterLevelUpIfNeeded(_skill);

        SaveGameManager.Instance.SaveGameSoftWithUpload("PromoteFighter");

    }

    /// <summary>
    /// Reports only when a level-up animation was played, and then relies on trainingBuilding being
    /// set.
    /// </summary>
    private void TrackFighterLevelUpIfNeeded(SkillScriptableObject _skill)
    {
        if (levelUpAnimation)
        {
            FENLAREXResourcesCollection cost = trainingBuilding.GetLevelingUpCost(fighter, -1);
            float time = trainingBuilding.GetLevelingUpTime(fighter, -1);
            EventTracker.Instance.GladiatorActionDDNA(fighter.Data, "gladiatorLevelUp", EventTracker.ProcessStatus.COMPLETE,
                time, trainingBuilding, 0, null, new FENLAREXResourcesCollection[] { cost }, _skill);
        }
    }
}
