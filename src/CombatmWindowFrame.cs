/*
 * Fills a combat window for one stage of a chained match. It creates a rewards module from the
 * stage's configured match, difficulty and snapshot, plus a guarantee module when the stage has a
 * special reward, plus a counters module. Each call adds new clones under the placeholders.
 */
using UnityEngine;
using UnityEngine.UI;

public class CombatmWindowFrame : MonoBehaviour {
	public GameObject fixedRewardPlaceHolder;
	public GameObject guaranteeRewardPlaceHolder;
	public GameObject countersPlaceHolder;

	public RewardsModuleWorldMapMission rewardsModule;
	public GuaranteeRewardsModule guaranteeRewardsModule;
	public CounterCombatWindowModule countersModule;
	public string guaranteeTitleKey;

	/// <summary>
	/// Same as the staged overload with stage 0.
	/// </summary>
	public void Initialize(SerializableChainedMatch _match, int _hqLevel) {
		ConfigureRewards(_match, 0, _hqLevel);
		ConfigureCounters(_match, 0, _hqLevel);
	}

	public void Initialize(SerializableChainedMatch _match, int _stageNumber, int _hqLevel) {
		ConfigureRewards(_match, _stageNumber, _hqLevel);
		ConfigureCounters(_match, _stageNumber, _hqLevel);
	}

	public void ConfigureRewards(SerializableChainedMatch _match, int _stageNumber, int _hqLevel) {
		RewardsModuleWorldMapMission rewardsModuleClone = Instantiate(rewardsModule);
		rewardsModuleClone.transform.SetParent(fixedRewardPlaceHolder.transform, false);
		rewardsModuleClone.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);

		// _stageNumber must be a valid index into stages, and the snapshot is generated for the
		// given HQ level.
		rewardsModuleClone.ConfigureRewards(_match.GetConfiguredMatch(_stageNumber), _match.stages[_stageNumber].difficulty, _match.GenerateMatchSnapshot(_stageNumber, _hqLevel));

		if(_match.stages[_stageNumber].hasSpecialReward) {
			GuaranteeRewardsModule guaranteeRewardsClone = Instantiate(guaranteeRewardsModule);
			guaranteeRewardsClone.transform.SetParent(guaranteeRewardPlaceHolder.transform, false);
			guaranteeRewardsClone.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
			guaranteeRewardsClone.SetGuaranteeItems(guaranteeTitleKey, new ChestReward.ChestRewardInfo[] { _match.stages[_stageNumber].specialReward});
		}
		else {
			// With no special reward, the guarantee placeholder is hidden, and nothing in this
			// class shows it again.
			guaranteeRewardPlaceHolder.SetActive(false);
		}
		
	}

	public void ConfigureCounters(SerializableChainedMatch _match, int _stageNumber, int _hqLevel) {
			CounterCombatWindowModule countersModuleClone = Instantiate(countersModule);
			countersModuleClone.transform.SetParent(countersPlaceHolder.transform, false);
			countersModuleClone.transform.localPosition = new Vector3(0f, 0f, 0f);
			
			// Passing true as the can-play flag means this path never shows the counters' error
			// panel.
			countersModuleClone.Initialize(_match, _stageNumber, true, _hqLevel);
	}
}
