/*
 * Lets a designer exercise the hex-grid movement AI in a scene. Awake finds the grid and
 * initializes the fighter's NewFighterAI. Each left click moves the fighter onto the clicked cell
 * and reruns the target-cell search, and Refresh reruns the search from where the fighter already
 * stands.
 */
using UnityEngine;
using Settworks.Hexagons;

public class AITester : MonoBehaviour {

    public AbstractFighter fighter;
    public bool flee;

    FENLAREXGrid grid;

    private void Awake()
    {
        grid = FindObjectOfType<FENLAREXGrid>();
        fighter.GetComponent<NewFighterAI>().Initialize(grid);
    }

    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            grid.ClearColor();
            NewFighterAI ai = fighter.GetComponent<NewFighterAI>();
            fighter.enabled = false;
            fighter.transform.position = grid.GetMouseGridPoint().Position3D();

            HexCoord positionToGO = HexCoord.origin;
            AbstractFighter favouriteEnemy = null;
            bool perfectLocation = false;
            // The ref results are never read afterwards; the outcome is visible only through the
            // grid marking the AI does.
            ai.GetTargetCell((int)fighter.GetStatValue(StatType.MOVEMENT_POINTS), (int)fighter.GetStatValue(StatType.NEAR_ENEMY_MOVEMENT_COST), flee, false, ref positionToGO, ref favouriteEnemy, ref perfectLocation);
        }
    }

    public void Refresh()
    {
        HexCoord positionToGO = HexCoord.origin;
        AbstractFighter favouriteEnemy = null;
        NewFighterAI ai = fighter.GetComponent<NewFighterAI>();
        bool perfectLocation = false;
        ai.GetTargetCell((int)fighter.GetStatValue(StatType.MOVEMENT_POINTS), (int)fighter.GetStatValue(StatType.NEAR_ENEMY_MOVEMENT_COST), flee, false, ref positionToGO, ref favouriteEnemy, ref perfectLocation);
    }
}
