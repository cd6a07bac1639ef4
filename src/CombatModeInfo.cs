/*
 * Fills the match intro banner with the localized mode name and logo, and with chained-stage
 * progress when the match belongs to a chained series. For round modes it also shows round
 * counters, and it can play the intro animator states. ROUNDS and ROUNDS_SURVIVAL replace the
 * label with a round x/y counter, while ROUNDS_HORDE appends the round number to the mode name.
 */
using UnityEngine;
using UnityEngine.UI;

public class CombatModeInfo : MonoBehaviour 
{
	private static readonly string ROUND_KEY = "_ROUND";

	public Image matchModeLogo;
	public Text matchModeLabel;
	public GameObject chainedMatchProgress;
	public Animator logoAnimator;
	public ChainedModule chainedModule;

    public const string IN_STATE_NAME = "IntroAnimationIn";
    public const string OUT_STATE_NAME = "IntroAnimationOut";


	public void Initialize(MatchSnapshot _match, bool _withAnimation, SerializableChainedMatch _chainedMatch = null, int _stageIndex=0)
	{
		matchModeLabel.text = BaseMatch.GetLocalizedMatchMode (_match.mode);
		matchModeLabel.ArabicFix();


		Sprite modeSprite = BaseMatch.LoadMatchModeLogo(_match.mode);
		if(modeSprite != null)
		{
			matchModeLogo.gameObject.SetActive(true);
			matchModeLogo.sprite = modeSprite;
		}
		else
		{
			matchModeLogo.gameObject.SetActive(false);
		}

		// Only CHAINED series show progress. The round index is passed only in ROUNDS mode, and
		// the player's HQ level at the time of joining comes from the single-player event data.
		if(_chainedMatch !=null && _chainedMatch.chainedType == ChainedType.CHAINED)
		{
			int _roundFighterRestrictionIndex = 0;
			if(_match.mode == MatchMode.ROUNDS)
			{
				_roundFighterRestrictionIndex = CombatManager.Instance.RoundIndex;
			}
			SinglePlayerEventData sp = GameFSM.gameData.GetSinglePlayerEventData(_match.singlePlayerEventId);
			
			chainedModule.Initialize(_chainedMatch, _stageIndex, _roundFighterRestrictionIndex, false, sp.playerHqLevelWhenJoined);

		}
		else
		{
			this.chainedMatchProgress.gameObject.SetActive (false);
		}

		if(_match.mode == MatchMode.ROUNDS || _match.mode == MatchMode.ROUNDS_SURVIVAL)
		{
			// RoundIndex is zero-based, so index 0 shows as round 1, for example "1/3" when
			// maxRounds is 3.
			int round = CombatManager.Instance.RoundIndex+1;
			int maxRounds = _match.maxRounds;
			matchModeLabel.text = string.Format("{0} {1}/{2}", RebornLocalization.Get(ROUND_KEY), round, maxRounds);
			matchModeLabel.ArabicFix();
		}
		else if(_match.mode == MatchMode.ROUNDS_HORDE)
		{
			int round = CombatManager.Instance.RoundIndex+1;
			matchModeLabel.text += string.Format(" {0}",  round);
			matchModeLabel.ArabicFix();
		}

		
		if(_withAnimation)
		{
			InAnimation();
		}
		
	}

	public void OutAnimation()
	{
		logoAnimator.Play(OUT_STATE_NAME);
	}
	public void InAnimation()
	{
		logoAnimator.Play(IN_STATE_NAME);
	}

	/// <summary>
	/// Fixed durations that are not read from the animator, so they must be kept in step with the
	/// clips by hand.
	/// </summary>
	public float GetEnterAnimationTime()
	{
		return 2.25f;
	}
	public float GetOutAnimationTime()
	{
		return 0.2f;
	}

	/// <summary>
	/// True for any single-player event and for any of the three round modes.
	/// </summary>
	public bool CanBeToggled(MatchSnapshot _matchSnapshot)
	{
		bool _singlePlayerEvent = _matchSnapshot.type == MatchTypes.SINGLE_PLAYER_EVENT;
		bool _canBeToggled = _matchSnapshot.mode == MatchMode.ROUNDS || _matchSnapshot.mode == MatchMode.ROUNDS_SURVIVAL ||_matchSnapshot.mode == MatchMode.ROUNDS_HORDE;
		
		
		return _singlePlayerEvent || _canBeToggled;
	}
}
