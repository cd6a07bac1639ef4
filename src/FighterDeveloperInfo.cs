/*
 * Shows one fighter's summary row in the developer menu. Initialize spawns the fighter to compute
 * and store its power and to take a thumbnail snapshot, sets the name, and wires the row's button
 * to open the developer window for that fighter. Update then refreshes the rank and level label
 * every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class FighterDeveloperInfo : MonoBehaviour
{    
    public Thumbnail thumbnail;
    public Text nameText;
    public Text levelAndRank;    
    public Button openFighterDeveloperWindow;
    [Header ("Stats Example")]
    public FighterStatsMonobehaviourWrapper exampleStats;
    private FighterData fighter;

    public void Initialize(FighterData _fighter, DeveloperMenu _developerMenu)
    {        
        fighter = _fighter;
        // The bonus is computed from the example stats component and passed to the spawn, so the
        // stored power reflects it.
        Dictionary<StatType, float> fighterStatsBonus = GameFSM.gameData.GetGlobalAccumulatedStatsBonus(exampleStats.fighterStats);        
        GameObject instantiatedFighter = FighterManager.Instance.InstantiateFighter(_fighter, true, fighterStatsBonus, FIGHTER_PREFABS.STATS, FIGHTER_PREFABS.VISUAL, FIGHTER_PREFABS.CITY);
        _fighter.power = instantiatedFighter.GetComponent<FighterStatsMonobehaviourWrapper>().fighterStats.GetPower(false);
        thumbnail.TakeSnapshot(_fighter.id, instantiatedFighter, "FIGHTER_WINDOW_3D", true, default(Vector2), false);      
        nameText.text = _fighter.name;
        nameText.ArabicFix();
        openFighterDeveloperWindow.onClick.AddListener(() =>
        {
            _developerMenu.fighterDeveloperWindow.Open(_fighter, _developerMenu);
        });
    }

    /// <summary>
    /// Polled every frame so the label follows level edits made in the developer window.
    /// </summary>
    void Update()
    {
        if (fighter != null)
        {
            levelAndRank.text = FighterManager.Instance.GetReadableRankAndMetaLevel(fighter.GetMetaLevel(false));
        }
    }
}
