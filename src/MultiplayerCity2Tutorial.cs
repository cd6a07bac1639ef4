/*
 * Teaches entering a first league combat. Init loads the league event and caches its NORMAL cost
 * and its event data. An unconsumed tutorial starts only when four things hold: the event is
 * current by server time, internet is available, and the level meets the first multiplayer
 * tutorial's threshold or the tutorial is forced. If the last match was multiplayer, the tutorial
 * is skipped instead. The stages show two dialogs and point at the multiplayer button, then wait
 * for the events window to open. Next they heal every fighter, grant gold and point at the combat
 * button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DevionGames;
using Reborn.TaskManaging;

public class MultiplayerCity2Tutorial : CityTutorial
{
    /// <summary>
    /// Only its cityLvlForTutorial is read, so the two tutorials share one level threshold.
    /// </summary>
    public MultiplayerCity1Tutorial multiplayerCity1Tutorial;

    /// <summary>
    /// Stays null if the league event fails to load; stage 3 indexes it.
    /// </summary>
    private FENLAREXResourcesCollection[] costOfCombat;

    private MultiplayerEventData multiplayerEventData;

    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
    {
        base.Init(_savedData, _t);

        LeagueEvent league = MultiplayerEvent.LoadEvent<LeagueEvent>("LeagueEvent");
		if (league != null)
		{
			costOfCombat = league.GetCosts(MatchDifficulties.NORMAL);
			multiplayerEventData = GameFSM.gameData.SearchMultiplayerEvent(league.GetName());
		}

		if (!consumed)
		{
            bool eventUpToDate = false;
            if (multiplayerEventData != null)
            {
                // "!x == true" reduces to !x. This is true only when event data exists and is not
                // outdated at server time.
                eventUpToDate = !multiplayerEventData.IsOutdated(GameFSM.userSaveGame.GetUserInfo(), league, TimeManager.Instance.GetServerTime()) == true;
            }

			if (eventUpToDate && FENLAREXOnlineManager.Instance.InternetAvailable)
			{
                if (GameFSM.userSaveGame.GetUserInfo().GetLevel() >= multiplayerCity1Tutorial.cityLvlForTutorial || GameFSM.userSaveGame.forceMultiplayerTutorial)
				{
					bool start = false;

                    MatchResult lastResult = MatchsFactory.Instance.LastMatchResult;

					bool multiplayerCombat = false;
					// No previous match counts as non-multiplayer, so the tutorial starts.
					bool last = lastResult != null;
					if (last)
                        multiplayerCombat = lastResult.matchSnapshot.type == MatchTypes.MULTIPLAYER;
                    if (multiplayerCombat)
					{
                        Skip();
					}
					else
					{
						start = true;
                        StartTutorial();

						if (!start)
						{
							GameFSM.SceneExit += GameFSM_SceneExit;
						}
					}
				}
			}
		}
    }

	public override void StartTutorial (bool _skipQueue = false)
	{
		base.StartTutorial (_skipQueue);

		GameFSM.SceneExit -= GameFSM_SceneExit;
	}
	
	protected override void UpdateStages ()
    {
		switch (CurrentStage)
        {
            case 0:
                FENLAREXWindow.CloseAll();
                ShowDialog(0, true);
                break;
            case 1:
                RaiseEvent(1);
                ShowDialog(1, true);
                break;
            case 2:
                RaiseEvent(2);

                if (FENLAREXOnlineManager.Instance.InternetAvailable)
                {
                    // Stage 3 is reached through OnOpenMultiplayerWindow once the events window
                    // opens.
                    CityHud.Instance.multiplayerEventsWindow.OnOpen += OnOpenMultiplayerWindow;
                    GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.multiplayerButton);
                }
                else
                {
                    GameFSM.Instance.GoToCityScene();
                }
                break;
            case 3:
                RaiseEvent(3);
                if (FENLAREXOnlineManager.Instance.InternetAvailable)
                {
                    // Heals every fighter before the combat arrow is shown.
                    HealAllFigthers();
					
					// Grants gold equal to the quantity of the first NORMAL cost entry.
					AddNeededResources(new FENLAREXResourcesCollection(ResourceTypes.GOLD,costOfCombat[0].quantity)); //muchos recursos asi que no hay problema en coger el [0]
                    GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.multiplayerEventsWindow.GetFirstEventObjectforTutorial().GetComponent<MultiplayerEventInfo>().enterCombatButton.buyButton, this);
                }
                else
                {
                    GameFSM.Instance.GoToCityScene();
                }
                break;
            case 4:
                RaiseEvent(4);
                EndTutorialModule();
                break;
            default:
                break;
        }
    }

    public void HealAllFigthers()
    {
        List<CityFighter> allFighters = CityManager.Instance.GetAllFighters();
        foreach (CityFighter char_ in allFighters)
        {
            char_.InstantHeal();
        }
    }

    public void OnOpenMultiplayerWindow()
    {
        GameFSM.Instance.StartCoroutine(WaitForTheEndArrowAndResume());
    }

    public IEnumerator WaitForTheEndArrowAndResume()
    {
        // Detaches before waiting, so only the first window opening advances the tutorial.
        CityHud.Instance.multiplayerEventsWindow.OnOpen -= OnOpenMultiplayerWindow;

        // Stage 3 runs after this frame ends, so it reads the window after the opening frame has
        // finished.
        yield return new WaitForEndOfFrame();

        GoToStage(3);
    }

    private void GameFSM_SceneExit()
    {
        GameFSM.SceneExit -= GameFSM_SceneExit;
    }
}
