using System.Linq;
using Settworks.Hexagons;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Combat
{
    /// <summary>The arena's cells: placing the player's fighter from its card by tapping a cell, and the taps refused
    /// (COMBAT-3), taking a placed fighter off again; a trap's damage to a fighter pushed across it (COMBAT-6).</summary>
    public class ArenaTests : CombatTestBase
    {
        [Fact]
        public void PlaceFighter_RefusedOutsideTheGridOnAFighterAndNearAnEnemy_ThenPlacedOnAFreeCell()
        {
            Random.InitState(5);
            CombatManager cm = BootToFirstCombat(this.dataFolder);
            CombatManager.PlaceFighterState place = cm.placeFighterState;
            AbstractFighter enemy = cm.GetFighters(false).First();

            // The fighter card's handler opens the placement; each refused tap shows its rule's message and keeps it open.
            cm.GoToPlaceFighter(FighterManager.Instance.GenerateAIFighterData(FighterTypes.SWORD_SHIELD, 0, 1, false, 1f, null, false));
            Tap(new Vector3(14f, 0f, 0f));
            Assert.Contains(RebornLocalization.Get(place.outisdeGridErrorKey), Toasts());
            Tap(enemy.transform.position);
            Assert.Contains(RebornLocalization.Get(place.occupiedCellErrorKey), Toasts());
            Tap((enemy.GetPoint() + new HexCoord(-1, 0)).Position3D());
            Assert.Contains(RebornLocalization.Get(place.minimumDistanceError), Toasts());
            Assert.Same(place, cm.Fsm.GetCurrentState());
            Assert.Empty(cm.GetFighters(true));

            Tap(new HexCoord(-3, 0).Position3D());
            Assert.Same(cm.idleState, cm.Fsm.GetCurrentState());
            Assert.True(StepUntil(() => cm.CanStartCombat(), 300));
            Assert.Equal(new HexCoord(-3, 0), cm.GetFighters(true).Single().GetPoint());

            // A second fighter is refused on the first one's cell.
            cm.GoToPlaceFighter(FighterManager.Instance.GenerateAIFighterData(FighterTypes.SPEAR, 0, 1, false, 1f, null, false));
            Tap(new HexCoord(-3, 0).Position3D());
            Assert.Same(place, cm.Fsm.GetCurrentState());
            EngineLoop.Step(30);
            Assert.Single(cm.GetFighters(true));
        }

        [Fact]
        public void PlacedFighter_TappedBeforeTheBattle_LeavesTheLineup()
        {
            Random.InitState(5);
            BootToFirstCombat(this.dataFolder);
            CombatManager cm = GoToMission("Path0Mission0", FighterTypes.SWORD_SHIELD, FighterTypes.SPEAR);
            AbstractFighter[] placed = cm.GetFighters(true);
            Assert.Equal(2, placed.Length);

            // A tap on the fighter on the field (its pointer-up) reaches the fighter's card, which takes it off.
            placed[0].OnPointerUpDelegate(new UnityEngine.EventSystems.PointerEventData(null));
            Assert.Same(placed[1], cm.GetFighters(true).Single());
            EngineLoop.Step(40);
            Assert.True(placed[0] == null);
            Assert.True(cm.CanStartCombat());
        }

        [Fact]
        public void PlaceFighter_OnATrapCellOfTheArena_IsRefused()
        {
            Random.InitState(5);
            BootToFirstCombat(this.dataFolder);
            CombatManager cm = GoToMission("Path0Mission0", "Spikes", FighterTypes.SWORD_SHIELD);
            HexCoord trap = new HexCoord(-3, 2);
            Assert.NotNull(cm.Grid.GetCell(trap).AssignedTrap);

            cm.GoToPlaceFighter(FighterManager.Instance.GenerateAIFighterData(FighterTypes.SPEAR, 0, 1, false, 1f, null, false));
            Tap(trap.Position3D());
            Assert.Contains(RebornLocalization.Get(cm.placeFighterState.trapCellErrorKey), Toasts());
            Assert.Same(cm.placeFighterState, cm.Fsm.GetCurrentState());
        }

        [Fact]
        public void Push_AcrossATrapCell_DealsTheTrapDamage()
        {
            Random.InitState(5);
            BootToFirstCombat(this.dataFolder);
            CombatManager cm = GoToMission("Path0Mission0", "Spikes", FighterTypes.SWORD_SHIELD);
            AbstractFighter mine = cm.GetFighters(true).Single();
            AbstractFighter enemy = cm.Grid.GetNearestEnemy(mine);
            float life = mine.MyLifeModule.GetCurrentLife();

            // Pushed three cells straight back from (-1,-1), across the spikes on (-3,-1).
            Assert.Equal(new HexCoord(-1, -1), mine.GetPoint());
            mine.ChangeStateToPush(new AbstractFighter.AttackResult { attackType = AttackTypes.NORMAL, attacker = enemy, target = mine, pushedCells = 3,
                attackerHexpoint = enemy.GetPoint(), targetHexPoint = mine.GetPoint() });
            Assert.True(StepUntil(() => mine.Fsm.GetCurrentState() == mine.idleState, 300));
            Assert.Equal(new HexCoord(-4, -1), mine.GetPoint());
            Assert.Equal(life - cm.GetTrapsDamage(), mine.MyLifeModule.GetCurrentLife());
        }

        /// <summary>A tap on the arena's floor at a world point, as the player's finger on the screen.</summary>
        internal static void Tap(Vector3 _point)
        {
            Input.mousePosition = ScreenResolutionChanger.RtCamera.WorldToScreenPoint(_point);
            Input.SetMouseButton(0, true);
            EngineLoop.Step();
            Input.SetMouseButton(0, false);
            EngineLoop.Step();
        }

        private static string[] Toasts()
        {
            return Object.FindObjectsOfType<ErrorMessage>().Where(_e => _e.gameObject.activeSelf).Select(_e => _e.GetComponent<Text>().text).ToArray();
        }
    }
}
