using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Game.Tests.Combat
{
    /// <summary>
    /// Shared start of the combat tests: the program boots as the host does; a first run ends in the first combat
    /// (Battle_Arena_1), which idles waiting for the player's fighter.
    /// </summary>
    public abstract class CombatTestBase : GameTest
    {
        protected CombatTestBase()
        {
            ResetSaves();
        }

        /// <summary>The loaded saves are kept in statics across scenes (and across tests in one process).</summary>
        internal static void ResetSaves()
        {
            GameFSM.gameData = null;
            GameFSM.userSaveGame = null;
            foreach (Type saved in new[] { typeof(GameData), typeof(UserLocalData), typeof(NorrizaMissionsDataModel) })
            {
                typeof(LocalSaveGame<>).MakeGenericType(saved).GetProperty("LoadedSaveGame").SetValue(null, null);
            }
        }

        internal static bool StepUntil(Func<bool> _condition, int _maxFrames)
        {
            for (int i = 0; i < _maxFrames; i++)
            {
                if (_condition())
                {
                    return true;
                }
                EngineLoop.Step();
            }
            return _condition();
        }

        internal static bool IsIdle(CombatManager _cm)
        {
            return _cm != null && _cm.Fsm != null && _cm.Fsm.GetCurrentState() == _cm.idleState;
        }

        /// <summary>Boots a first run and steps until the first combat waits in idle for the player's fighter.</summary>
        internal static CombatManager BootToFirstCombat(string _dataFolder)
        {
            // The plain arena: the mission's scripted intro (tests/Boot/IntroTests.cs) is left out of the loaded asset.
            Resources.Load<CampaignMatch>("Matches/CampaignMatches/FirstCombatMission/FirstCombatMission").intro = null;
            Host.Program.Start(_dataFolder);
            StepUntil(() => GameFSM.gameData != null, 300);
            MarkFirstRunDone(GameFSM.gameData, true);
            if (!StepUntil(() => IsIdle(CombatManager.Instance), 1500))
            {
                throw new InvalidOperationException("the first combat never reached its idle state");
            }
            return CombatManager.Instance;
        }

        /// <summary>Adds a fighter of the player as the first combat's intro does, and waits until the combat can start.</summary>
        internal static FighterData PlaceFighter(CombatManager _cm, FighterTypes _type, Vector3 _position)
        {
            FighterData data = FighterManager.Instance.GenerateAIFighterData(_type, 0, 1, false, 1f, null, false);
            _cm.AddPlayerFighterManually(data, _position, Quaternion.LookRotation(Vector3.right), true, null, true);
            StepUntil(() => _cm.CanStartCombat(), 300);
            return data;
        }

        /// <summary>Starts a campaign mission from the map's data with the player's fighters of the given types, and
        /// steps until its combat waits in idle.</summary>
        internal static CombatManager GoToMission(string _mission, params FighterTypes[] _types)
        {
            return GoToMission(_mission, null, _types);
        }

        /// <summary>As above, in an arena laid with the named trap preset (as a chained match's stage names it).</summary>
        internal static CombatManager GoToMission(string _mission, string _trapPreset, params FighterTypes[] _types)
        {
            CombatManager first = CombatManager.Instance;
            CampaignMatch match = Resources.Load<CampaignMatch>("Matches/CampaignMatches/Map/" + _mission);
            MatchSnapshot snapshot = MatchsFactory.Instance.GenerateMatchSnapshot(match, MatchDifficulties.NORMAL, true);
            snapshot.trapsConfis = _trapPreset;
            for (int k = 0; k < _types.Length; k++)
            {
                FighterData d = FighterManager.Instance.GenerateAIFighterData(_types[k], 0, 1, false, 1f, null, false);
                GameFSM.gameData.AddFighter(d);
                snapshot.AddFighter(d, new Vector3(-3f, 0f, k * 2f - 1f), Quaternion.LookRotation(Vector3.right), 1f, 0, true);
            }
            GameFSM.Instance.GoToCombatScene(snapshot);
            if (!StepUntil(() => CombatManager.Instance != first && IsIdle(CombatManager.Instance) && CombatManager.Instance.CanStartCombat(), 1500))
            {
                throw new InvalidOperationException("the mission's combat never reached its idle state");
            }
            return CombatManager.Instance;
        }

        /// <summary>Steps a started combat until its results are shown.</summary>
        internal static bool PlayToResult(CombatManager _cm, int _maxFrames = 8000)
        {
            return StepUntil(() => _cm.MatchResults != null, _maxFrames);
        }
    }
}
