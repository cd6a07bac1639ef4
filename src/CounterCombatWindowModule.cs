/*
 * Shows a match's round count and per-class fighter limits, or an error panel when the match
 * cannot be played. Both Initialize overloads end in ConfigureRounds and then ConfigureCounters.
 * They differ only in the source of the round count: the chained match's stage at a given HQ
 * level, or the match's rounds combat mode at the player's current HQ level. Counter rows are
 * clones of a reference counter, placed under its parent.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CounterCombatWindowModule : MonoBehaviour {
	public FighterQuantityCounter referenceFighterCounter;
	public FighterQuantityCounter fighterCounterForAll;

	public Text errorMsg;

	public Text roundsText;
	public GameObject roundsNumberGameObject;
	public GameObject gladiatorsCountersGameObject;
	public GameObject roundsInfinite;

    //Chained Matches
    private SerializableChainedMatch match;
    /// <summary>
    /// Set only by the chained overload and read later by ConfigureCountersForSinglePlayerEvents.
    /// </summary>
    private int stageNumber;


	public void Initialize(BaseMatch _base, bool _canPlay) {
		if(_canPlay) {
			ConfiguereCountersForIndividualMission(_base);
		} else {
			ShowError();
		}
	}

    public void Initialize(SerializableChainedMatch _match, int _stageNumber, bool _canPlay, int _hqLevel) {
        if (_canPlay) {
            stageNumber = _stageNumber;
            match = _match;
            ConfigureCountersForSinglePlayerEvents(match.GetConfiguredMatch(stageNumber), _hqLevel);
        }
        else {
            ShowError();
        }
    }

	/// <summary>
	/// Destroys every sibling under the reference counter's parent except the reference itself and
	/// the all-fighters counter, which removes the cloned rows.
	/// </summary>
	public void Close() {

		foreach (Transform childTransform in referenceFighterCounter.transform.parent) {
			if (childTransform == referenceFighterCounter.transform || childTransform == fighterCounterForAll.transform) continue;
			
			Destroy(childTransform.gameObject);
		}
		
	}

	//Chained Matches
	private void ConfigureCountersForSinglePlayerEvents(BaseMatch _baseMatch, int _hqLevel) {
		// The rounds are counted for the HQ level passed in, not the player's current one.
		int rounds = match.stages[stageNumber].GetRoundsCount( true, _hqLevel); 
		ConfigureRounds(_baseMatch.mode, rounds);
		ConfigureCounters(_baseMatch);
	}

	//CampaignMatches And ChallengeMatches
	private void ConfiguereCountersForIndividualMission(BaseMatch _baseMatch) 
	{
		// Stays 0 unless the mode is ROUNDS and the match has a rounds combat mode.
		int roundsNumber = 0;
		if(_baseMatch.mode == MatchMode.ROUNDS)
		{
			RoundsCombatMode roundsCombatMode = _baseMatch.GetCombatModeSO<RoundsCombatMode>();
			if(roundsCombatMode != null)
			{
				int hqLevel = GameFSM.gameData.GetHqLevel();

				roundsNumber = roundsCombatMode.GetRoundsCount(true, hqLevel);
			}
		}
		
		ConfigureRounds(_baseMatch.mode, roundsNumber);
		ConfigureCounters(_baseMatch);
	}

	private void ConfigureRounds(MatchMode _matchMode, int _roundNumber)
	{
		// ROUNDS_HORDE shows the infinite marker instead of a number. ROUNDS and ROUNDS_SURVIVAL
		// show the count. Every other mode hides the whole rounds block.
		if(_matchMode == MatchMode.ROUNDS_HORDE || _matchMode == MatchMode.ROUNDS || _matchMode == MatchMode.ROUNDS_SURVIVAL) 
		{
			roundsNumberGameObject.SetActive(true);

			if(_matchMode == MatchMode.ROUNDS_HORDE) {
				roundsText.gameObject.SetActive(false);
				roundsInfinite.SetActive(true);
			}

			else {
				roundsText.gameObject.SetActive(true);
				roundsInfinite.SetActive(false);
				roundsText.text = _roundNumber.ToString();
			}
			
		}
		else 
		{
			roundsText.gameObject.SetActive(false);
			roundsInfinite.SetActive(false);
			roundsNumberGameObject.SetActive(false);
		}

	}

	private void ConfigureCounters(BaseMatch _baseMatch)
	{
		errorMsg.gameObject.SetActive(false);

		gladiatorsCountersGameObject.gameObject.SetActive(true);
		referenceFighterCounter.gameObject.SetActive(true);
		fighterCounterForAll.gameObject.SetActive(true);

		List<FighterQuantityCounter> fighterCounters = new List<FighterQuantityCounter>();
		bool hasRestriction = false;
		// Walks every FighterTypes value, and a null restriction adds no row. ALL feeds the fixed
		// all-fighters counter. A positive quantity gets a clone moved to the front, and a zero
		// quantity sets hasRestriction and gets a clone left at the end.
		foreach (FighterTypes fighterType in System.Enum.GetValues(typeof(FighterTypes))) {
			FighterClassRestrictionsSV restriction = _baseMatch.GetFighterClassRestriction(fighterType, true);
		
			if(restriction != null) {
				if (fighterType == FighterTypes.ALL) {
					fighterCounterForAll.Initialize(restriction);
				}
				else if (restriction.quantity > 0) {
					FighterQuantityCounter targetFighterCounter = Instantiate(referenceFighterCounter);
					targetFighterCounter.transform.SetParent(referenceFighterCounter.transform.parent, false);
					targetFighterCounter.transform.SetAsFirstSibling();
					targetFighterCounter.Initialize(restriction);
					fighterCounters.Add(targetFighterCounter);
				}
				else { //Quantity = 0
					hasRestriction = true; 
					FighterQuantityCounter targetFighterCounter = Instantiate(referenceFighterCounter);
					targetFighterCounter.transform.SetParent(referenceFighterCounter.transform.parent, false);
					targetFighterCounter.Initialize(restriction);
					fighterCounters.Add(targetFighterCounter);
				}
			}
		}

        // If no class has quantity 0, the number labels on all cloned rows are hidden; if any
        // class is at 0, every row keeps its number.
        if (!hasRestriction) {
		for (int i = 0; i < fighterCounters.Count; i++) {
			fighterCounters[i].quantityText.gameObject.SetActive(false);
		}
	}

		fighterCounters.Clear();
		// Puts the all-fighters counter ahead of the rows inserted at the front, then hides the
		// reference template so only clones remain.
		fighterCounterForAll.transform.SetAsFirstSibling();
		referenceFighterCounter.gameObject.SetActive(false);
	}

	public void ShowError()
	{
		gladiatorsCountersGameObject.gameObject.SetActive(false);
		roundsNumberGameObject.gameObject.SetActive(false);
		errorMsg.gameObject.SetActive(true);
	}

}
