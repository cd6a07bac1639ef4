/*
 * Builds the panel for a chained single-player event. Initialize stores the match and event id and
 * looks up the event data. It then creates the stage scroll and two guarantee-reward modules: one
 * for rewards still ahead and one for rewards up to the current stage. Both builders read the
 * fields Initialize sets, so they must run after it. Complete, Live and Preview then switch which
 * of the two placeholders is visible.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ChainedCombatWindowFrame : MonoBehaviour {
	private const string SP_EVENT_FINAL_TITLE = "SINGLE_PLAYER_EVENT_REWARDS_FINISH";
	
	public GameObject finalGuaranteePlaceHolder;
	public GameObject currentGuaranteePlaceHolder;
	public GameObject chainedScrollPlaceHolder;
	public ChainedModule chainedModulePrefab;
	public GuaranteeRewardsModule guaranteeRewardsPrefab;
	public string finalGuaranteeTitle;
	public string currentGuaranteeTitle;

	private ChainedModule chainedModule;
	private SerializableChainedMatch chainedMatch;
	private string eventId;
	private SinglePlayerEventData eventData;
	private GuaranteeRewardsModule currentGuaranteeRewardsModuleClone;

	public int TESTSTAGE; 
	public int TESTROUND; 

	public void Initialize(SerializableChainedMatch _chainedMatch, string _eventId) {
		chainedMatch = _chainedMatch;
		eventId = _eventId;
		eventData = GameFSM.gameData.GetSinglePlayerEventData(eventId);
		InstantiateAndConfigureChainedScroll();
		InstantiateAndConfigureRewards();
	}

	/// <summary>
	/// Which stages count and are playable is judged at the HQ level recorded when the player
	/// joined, not the current one.
	/// </summary>
	public void InstantiateAndConfigureRewards() {
		int currentStage = 0;
		if(!string.IsNullOrEmpty(eventId)) {
			currentStage = GameFSM.gameData.GetCurrentStageByEventId(eventId);
		}
		List<ChestReward.ChestRewardInfo> remainingGuarantees = new List<ChestReward.ChestRewardInfo>();
		List<ChestReward.ChestRewardInfo> obatinedGuarantees = new List<ChestReward.ChestRewardInfo>();

		// The remaining list is filled only while the current stage is below the count returned
		// with true. It then scans from stage 0 over the count returned with false, so stages
		// already passed are included too.
		if(currentStage < chainedMatch.GetStagesCount(true, eventData.playerHqLevelWhenJoined)) {
			for(int i = 0; i < chainedMatch.GetStagesCount(false, eventData.playerHqLevelWhenJoined); i++) {
				if(chainedMatch.stages[i].StageCanBePlayed(i, eventData.playerHqLevelWhenJoined) && chainedMatch.stages[i].hasSpecialReward) {
					remainingGuarantees.Add(chainedMatch.stages[i].specialReward);
				}
			}
		}

		// The upper bound is inclusive: with currentStage 2, stages 0, 1 and 2 are checked as
		// obtained.
		for(int i = 0; i <= currentStage; i++) {
			if(chainedMatch.stages[i].StageCanBePlayed(i, eventData.playerHqLevelWhenJoined) && chainedMatch.stages[i].hasSpecialReward) {
				obatinedGuarantees.Add(chainedMatch.stages[i].specialReward);
			}
		}

		if(remainingGuarantees.Count > 0) {
			InstantiateAndSetGuaranteeRewards(finalGuaranteeTitle, finalGuaranteePlaceHolder, remainingGuarantees);
		}
		else {
			finalGuaranteePlaceHolder.SetActive(false);
		}
		// The current module is created even when its list is empty, and it is kept so that
		// Complete can hide its title later.
		currentGuaranteeRewardsModuleClone = InstantiateAndSetGuaranteeRewards(currentGuaranteeTitle, currentGuaranteePlaceHolder, obatinedGuarantees);
	}

	public void InstantiateAndConfigureChainedScroll() {
		chainedModule = Instantiate(chainedModulePrefab);
		chainedModule.transform.SetParent(chainedScrollPlaceHolder.transform, false);
		chainedModule.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);

		// Stays 0 unless the player has joined, in which case it is the next stage after the saved
		// stage index.
		int currentStage = 0;
		if(!string.IsNullOrEmpty(eventId)) {
			SinglePlayerEventData singlePlayerEventData = GameFSM.gameData.GetSinglePlayerEventData(eventId);
			if(singlePlayerEventData.joined) {
				currentStage = chainedMatch.GetNextStageIndex(singlePlayerEventData.stageIndex, singlePlayerEventData.playerHqLevelWhenJoined);
			}
		}
		// A completed event moves the scroll one past the current stage, so with currentStage 3 it
		// opens at 4.
		if(eventData.isCompleted) {
			chainedModule.Initialize(chainedMatch, currentStage + 1, 0, true, eventData.playerHqLevelWhenJoined);
		}
		else {
			chainedModule.Initialize(chainedMatch, currentStage, 0, true, eventData.playerHqLevelWhenJoined);
			
		}
	}

	/// <summary>
	/// Creates a guarantee module under the placeholder at zero offset and unit scale, then copies
	/// the list into an array for SetGuaranteeItems. The module is activated only after its items
	/// are set.
	/// </summary>
	public GuaranteeRewardsModule InstantiateAndSetGuaranteeRewards(string _title, GameObject _placeHolder, List<ChestReward.ChestRewardInfo> _guaranteeRewards) {
		GuaranteeRewardsModule _guaranteeRewardsModuleInstance = Instantiate(guaranteeRewardsPrefab);
		_guaranteeRewardsModuleInstance.transform.SetParent(_placeHolder.transform, false);
		_guaranteeRewardsModuleInstance.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
		_guaranteeRewardsModuleInstance.transform.localScale = new Vector3(1, 1, 1);

		ChestReward.ChestRewardInfo[] guaranteeRewards = new ChestReward.ChestRewardInfo[_guaranteeRewards.Count];
		for(int i = 0; i < guaranteeRewards.Length; i++) {
			guaranteeRewards[i] = _guaranteeRewards[i];
		}
		_guaranteeRewardsModuleInstance.SetGuaranteeItems(_title, guaranteeRewards);

		_guaranteeRewardsModuleInstance.gameObject.SetActive(true);

		return _guaranteeRewardsModuleInstance;
	}

	/// <summary>
	/// Uses the module stored by InstantiateAndConfigureRewards, so that method must have run
	/// first.
	/// </summary>
	public void Complete() {
		currentGuaranteePlaceHolder.gameObject.SetActive(true);
		currentGuaranteeRewardsModuleClone.moduleTitle.gameObject.SetActive(false);
		finalGuaranteePlaceHolder.gameObject.SetActive(false);
	}

	public void Live() {
		currentGuaranteePlaceHolder.gameObject.SetActive(true);
		finalGuaranteePlaceHolder.gameObject.SetActive(true);
	}

	public void Preview() {
		finalGuaranteePlaceHolder.gameObject.SetActive(true);
		currentGuaranteePlaceHolder.gameObject.SetActive(false);
	}
}
