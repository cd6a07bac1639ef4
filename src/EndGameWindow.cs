/*
 * Fills the end-of-combat window from a MatchResult and moves the player on when Continue is
 * pressed. Open sets the title and the win or lose parents. It then rebuilds one fighter row for
 * each of the player's fighters, using the last round's results and the experience won, and plays
 * every match-type animation. Continue hides the window and either leaves the replay or goes to
 * the chest screen.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The results window at the end of a combat: victory or defeat, the player's fighters with the
/// health they kept and the experience they won, and the animation of the match type. Continue
/// goes on to the chest (or leaves a replay).
/// </summary>
public class EndGameWindow : MonoBehaviour
{
    private static readonly string VICTORY_KEY = "VICTORY";
    private static readonly string DEFEAT_KEY = "DEFEAT";

    public Text titleLabel;
    public GameObject victoryParent;
    public GameObject defeatParent;
    public EndGameFighterInfo fighterInfoTemplate;
    public EndGameWindowAnimationForMatchType[] matchTypeAnimations = new EndGameWindowAnimationForMatchType[0];
    public RebornButton continueButton;

    private List<EndGameFighterInfo> fighterInfos = new List<EndGameFighterInfo>();
    private bool isReplay;

    public void Open(MatchResult _result, bool _isReplay)
    {
        this.isReplay = _isReplay;
        this.gameObject.SetActive(true);

        bool win = _result.IAmTheWinner();
        this.titleLabel.text = RebornLocalization.Get(win ? VICTORY_KEY : DEFEAT_KEY);
        this.titleLabel.ArabicFix();
        if (this.victoryParent != null)
        {
            this.victoryParent.SetActive(win);
        }
        if (this.defeatParent != null)
        {
            this.defeatParent.SetActive(!win);
        }

        this.ShowFighters(_result);

        foreach (EndGameWindowAnimationForMatchType animation in this.matchTypeAnimations)
        {
            if (animation != null)
            {
                Sequence sequence = animation.CustomAnimation(_result);
                if (sequence != null)
                {
                    sequence.Play();
                }
            }
        }

        // Removing the handler before adding it keeps a single subscription when Open is called
        // more than once.
        this.continueButton.OnClickEvent -= this.ContinueButton_OnClickEvent;
        this.continueButton.OnClickEvent += this.ContinueButton_OnClickEvent;
    }

    private void ShowFighters(MatchResult _result)
    {
        foreach (EndGameFighterInfo info in this.fighterInfos)
        {
            Destroy(info.gameObject);
        }
        this.fighterInfos.Clear();

        // When lastRound is null, every row falls back to the health stored in the fighter's own
        // snapshot data.
        MatchResult.RoundResult lastRound = _result.GetRoundResult(_result.rounds.Count - 1);
        // The template is active only while it is being cloned, so the copies start active and the
        // template stays hidden.
        this.fighterInfoTemplate.gameObject.SetActive(true);
        foreach (KeyValuePair<string, FighterData> fighter in _result.matchSnapshot.playerInfo.fighters)
        {
            MatchResult.FighterResult fighterResult = lastRound != null ? lastRound.GetFighterResult(fighter.Key, lastRound.roundIndex, _result.matchSnapshot.playerInfo.id) : null;
            int experience;
            // A fighter with no entry gets 0, because TryGetValue leaves the default value when
            // the key is missing.
            _result.experience.TryGetValue(fighter.Key, out experience);
            FighterData ownData = GameFSM.gameData.fighters.Find(f => f.id == fighter.Key);
            // A level-up is shown when the player's current copy of the fighter has a higher meta
            // level than the copy taken for the match.
            bool levelUp = ownData != null && ownData.GetMetaLevel() > fighter.Value.GetMetaLevel();

            EndGameFighterInfo info = Instantiate(this.fighterInfoTemplate, this.fighterInfoTemplate.transform.parent, false);
            info.Initialize(fighter.Value, fighterResult != null ? fighterResult.normalizedHealth : fighter.Value.normalizedHealth, experience, levelUp);
            this.fighterInfos.Add(info);
        }
        this.fighterInfoTemplate.gameObject.SetActive(false);
    }

    private void ContinueButton_OnClickEvent(GameObject _source)
    {
        // The handler is unsubscribed at once so that repeated taps take effect only once.
        this.continueButton.OnClickEvent -= this.ContinueButton_OnClickEvent;
        this.gameObject.SetActive(false);
        if (this.isReplay)
        {
            CombatManager.Instance.Exit(CombatManager.EXIT_REASON.REPLAY_EXIT);
        }
        else
        {
            CombatManager.Instance.GoToShowingChest();
        }
    }
}
