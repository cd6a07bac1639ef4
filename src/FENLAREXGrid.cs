/*
 * Builds and manages a rectangular hex grid of cell objects for turn-based combat, and answers
 * movement, pathfinding and targeting queries over it. Cells are created as children in CreateGrid
 * and then indexed by coordinate in the Cells dictionary by Initialize; every GetCell lookup and
 * cost function depends on that index, so Awake must run before any query. Left clicks are turned
 * into hex coordinates by raycast and routed to OnCellClicked, filtered by the active selection
 * list, and to OnEnemyCellClicked, filtered by the step target's attack range. StartSelectingCell
 * and GetAStarPath fill that selection list through HexKit.Spread and HexKit.Path, both scored by
 * GetCellCost, and paint the cells they reach; ResetForNewRound empties the list again. Fighter
 * positions for movement come from CombatManager's fighter lists, while the area-attack code asks
 * each cell for its fighter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Settworks.Hexagons;
using System.IO;

#region STRUCTS

/// <summary>
/// Plain value holder pairing a hex position with two move counters.
/// </summary>
public struct HexLinePointInTime
{
    public HexCoord pos;
    public int moveNumberOnTheirMove;
    public int moveNumberOverall;
}
#endregion



public class FENLAREXGrid : MonoBehaviour {
    public enum GridStates{NONE, SELECTING_CELL, MOVING, SELECTING_ENEMY}
    
    //PUBLIC VARS
    public delegate void CellClickedHandler(HexCoord _cell);
    /// <summary>
    /// Raised on every left click while subscribed, but only for cells the active selection accepts
    /// (any cell when that selection is empty); the coordinate can lie outside the grid.
    /// </summary>
    public event CellClickedHandler OnCellClicked;

    public delegate void EnemyCellClickedHandler(HexCoord _pointToAttack);
    /// <summary>
    /// Raised when a left click lands inside the grid and within ATTACK_RANGE of the turn manager's
    /// current step target.
    /// </summary>
    public event EnemyCellClickedHandler OnEnemyCellClicked;
    public Color defaultColor;
    public LayerMask clickLayer;
    public GameObject cell;
    /// <summary>
    /// Coordinate-to-cell index rebuilt by Initialize from listOfCells; every GetCell overload uses
    /// its indexer, which throws KeyNotFoundException for coordinates that have no cell.
    /// </summary>
    public Dictionary<HexCoord, FENLAREXGridCell> Cells { get; private set; }

    /// <summary>
    /// Grid size in offset columns and rows; CreateGrid and Initialize turn it into the two corners
    /// in bounds, and GetMaxDistance derives from it.
    /// </summary>
    public float width;
    public float height;
        
    public bool showGrid = true;

    /// <summary>
    /// Holds the instantiated cell components; a non-empty list makes Awake skip CreateGrid and
    /// reuse these cells.
    /// </summary>
    public List<FENLAREXGridCell> listOfCells;
    /// <summary>
    /// Two opposite corners in offset form, index 0 the lower and index 1 the upper, used by
    /// IsInsideGrid.
    /// </summary>
    public HexCoord[] bounds;

    /// <summary>
    /// Passed to HexKit as the uniform-on-entry flag for both Spread and Path.
    /// </summary>
    private static readonly bool UNIFORM_ON_ENTRY = false;
    /// <summary>
    /// Passed to HexKit.Spread and also switches on the max-range cutoff inside GetCellCost.
    /// </summary>
    private static readonly bool PERMISSIVE = true;

    //Para el calculo de tiles afectados por el arco de un arquero
    private static int SEXTANT_ANGLE = 60;  

    //PRIVATE VARS
    private List<HexPathNode> currentListOfPoints = new List<HexPathNode>();
    /// <summary>
    /// Collects the positions handed to StartSelectingEnemies; entries accumulate across calls.
    /// </summary>
    private List<HexCoord> currentEnemiesPoints = new List<HexCoord>();
    /// <summary>
    /// The one cell currently tinted by a click; UpdateLatestSelectedCell restores it to
    /// defaultColor before tinting the next.
    /// </summary>
    private FENLAREXGridCell latestCellSelected;

    /// <summary>
    /// Last hex the mouse ray hit, returned again when a later ray misses; it starts off the grid
    /// so no cell matches before the first hit.
    /// </summary>
    private HexCoord mouseHex = new HexCoord(-999, -999);


    #region PUBLIC
    /// <summary>
    /// Creates cells only when none exist yet, then always runs Initialize, because the Cells
    /// dictionary and bounds are rebuilt from listOfCells rather than kept by Unity's serializer.
    /// </summary>
    void Awake()
    {
        if(!IsGridCreated())
            CreateGrid();

        Initialize();
    }

    void Update()
    {
        // Each left-button press is resolved to a hex and handed to Click; holding or releasing
        // the button does nothing.
        if (Input.GetMouseButtonDown(0))
            Click(GetMouseGridPoint());
    }

    

    /// <summary>
    /// Destroys any previous cells, then instantiates one cell prefab per hex inside the bounds
    /// rectangle, parents it to this grid, labels it and adds it to listOfCells. listOfCells must
    /// be non-null here or the first loop throws.
    /// </summary>
    public void CreateGrid()
    {
        foreach (FENLAREXGridCell cellAux in listOfCells)
        {
            if (cellAux == null)
            {
                continue;
            }

            // DestroyImmediate removes the old objects at once, which also works in edit mode
            // where Destroy is not allowed.
            DestroyImmediate(cellAux.gameObject);
                    
        }

        listOfCells.Clear();

        bounds = new HexCoord[2];
        // Example: width 10 and height 7 give offset corners (floor(-5), floor(-3.5)) = (-5, -4)
        // and (floor(5), floor(3.5)) = (5, 3).
        bounds[0] = HexCoord.AtOffset(Mathf.FloorToInt(width / -2.0f), Mathf.FloorToInt(height / -2.0f));
        bounds[1] = HexCoord.AtOffset(Mathf.FloorToInt(width / 2.0f), Mathf.FloorToInt(height / 2.0f));




        // Cells starts empty here and is filled only by Initialize, which Awake calls next.
        Cells = new Dictionary<HexCoord, FENLAREXGridCell>();
        foreach (HexCoord hex in HexKit.WithinRect(bounds[0], bounds[1]))
        {
            GameObject go = Instantiate(cell, hex.Position3D(), cell.transform.rotation) as GameObject;
            go.transform.parent = transform;
            FENLAREXGridCell script = go.GetComponent<FENLAREXGridCell>();
            script.name = "Cell" + hex.ToString();
            script.cellText.text = hex.ToString();
            // The label ends up showing the hex distance from the origin; the coordinate text set
            // on the line before is overwritten.
            script.cellText.text = HexCoord.Distance(hex, HexCoord.origin).ToString();
            script.SetHexCoord(hex);
            script.Color = defaultColor;


            listOfCells.Add(script);
        }
    }

    private bool IsOdd(float _value)
    {
        return (_value % 2) == 0;
    }

    /// <summary>
    /// Recomputes bounds with the same formula as CreateGrid, so IsInsideGrid works even when cells
    /// came from listOfCells without CreateGrid running, then indexes every listed cell by its
    /// hexCoord. Two cells with the same coordinate make Dictionary.Add throw.
    /// </summary>
    private void Initialize()
    {
        Cells = new Dictionary<HexCoord, FENLAREXGridCell>();
        bounds = new HexCoord[2];
        bounds[0] = HexCoord.AtOffset(Mathf.FloorToInt(width / -2.0f), Mathf.FloorToInt(height / -2.0f));
        bounds[1] = HexCoord.AtOffset(Mathf.FloorToInt(width / 2.0f), Mathf.FloorToInt(height / 2.0f));
        foreach (FENLAREXGridCell script in listOfCells)
        {
            script.Initialize(showGrid);
            Cells.Add(script.hexCoord, script);
        }

        // Shows or hides the cell objects to match showGrid.
        ToggleGrid(showGrid);
    }

    /// <summary>
    /// Activates or deactivates each cell GameObject; hidden cells keep their colours and stay in
    /// Cells.
    /// </summary>
    public void ToggleGrid(bool _toggle)
    {
        foreach (FENLAREXGridCell script in listOfCells)
        {
            script.gameObject.SetActive(_toggle);
        }
    }

    /// <summary>
    /// Awake uses this to decide whether cells must be built; a null list counts as not created.
    /// </summary>
    public bool IsGridCreated()
    {
        return listOfCells != null && listOfCells.Count > 0;
    }


    #endregion

    #region COMBAT



    /// <summary>
    /// Routes one click to whichever events have subscribers; both can fire for the same click.
    /// </summary>
    private void Click(HexCoord _clickGridPoint)
    {
        if (OnCellClicked != null)
        {
            // An empty selection list means no selection is active, so every cell is accepted;
            // otherwise the cell must match one of the listed path nodes.
            bool isContained = (currentListOfPoints.Count == 0) ? true : Contains(currentListOfPoints, _clickGridPoint);
            bool isInside = IsInsideGrid(_clickGridPoint);          

          
            if (isContained)
            {
                // The event fires even for a point outside the grid; only the highlight depends on
                // isInside.
                OnCellClicked(_clickGridPoint);
                if (isInside)
                    UpdateLatestSelectedCell(Color.yellow);



            }
            else if (!isContained)
            {
                
                // A rejected click inside the grid is marked red but raises no event.
                if (isInside)
                    UpdateLatestSelectedCell(Color.red);


            }
        }

        if (OnEnemyCellClicked != null)
        {
            AbstractFighter enemyFighter = CombatManager.Instance.TurnsManager.StepTarget as AbstractFighter;
            // A click only counts as an enemy pick when its distance from the current step target
            // is within ATTACK_RANGE; farther cells are ignored.
            bool isAccessible = (HexCoord.Distance(enemyFighter.GetPoint(), _clickGridPoint) <= (int)enemyFighter.GetStatValue(StatType.ATTACK_RANGE));
            isAccessible = isAccessible && IsInsideGrid(_clickGridPoint);

      

            if (isAccessible)
            {
                UpdateLatestSelectedCell(Color.red);
                OnEnemyCellClicked(_clickGridPoint);

            }
        }


    }

    /// <summary>
    /// Resets the previously tinted cell, then tints the cell under the mouse now, read again
    /// through GetMouseGridPoint rather than taken from the click.
    /// </summary>
    private void UpdateLatestSelectedCell(Color _newColor)
    {
        if (latestCellSelected != null)
            latestCellSelected.Color = defaultColor;


        latestCellSelected = GetCell(GetMouseGridPoint());


        if (latestCellSelected != null)
            latestCellSelected.Color = _newColor;
    }

    /// <summary>
    /// Emptying the list makes Click accept any cell again.
    /// </summary>
    public void ResetForNewRound()
    {
        currentListOfPoints.Clear();
    }

    /// <summary>
    /// Returns false when any living fighter from CombatManager stands on the point; dead fighters
    /// never block, and cell data such as traps is not consulted.
    /// </summary>
    public bool IsAccessible(HexCoord _point)
    {
        bool isAccessible = true;
        AbstractFighter[] allFighters = CombatManager.Instance.GetFighters();
        foreach (AbstractFighter fighter in allFighters)
        {
            if (fighter.IsDead())
                continue;

            if (fighter.GetPoint() == _point)
            {
                isAccessible = false;
                break;
            }


        }

        return isAccessible;
    }


    /// <summary>
    /// Rectangle test against the two corners in bounds, so CreateGrid or Initialize must have run
    /// first.
    /// </summary>
    public bool IsInsideGrid(HexCoord _point)
    {
        return _point.IsWithinRectangle(bounds[0], bounds[1]);
    }

    /// <summary>
    /// Floods out from the fighter's hex with HexKit.Spread, scoring each step with GetCellCost
    /// under a max range of _range, stores the reached nodes as the active selection and paints
    /// them with their path cost. The friend and enemy arrays are fetched once here and reused by
    /// every cost call of the flood.
    /// </summary>
    public HexPathNode[] StartSelectingCell( AbstractFighter _who, int _range, Color _color, int _costOfMovingInEnemyArea = 1, bool _forceAccesible = false)
    {
        HexCoord startPoint = _who.GetPoint();

        
        AbstractFighter[] friends = CombatManager.Instance.GetFighters(_who.IsPlayer);
        AbstractFighter[] enemies = CombatManager.Instance.GetFighters(!_who.IsPlayer);


        var newListOfPoints = HexKit.Spread(startPoint,
                                                               _range,
                                                               (HexPathNode pathNode, HexCoord newPoint) => GetCellCost( _forceAccesible,  _who.IsPlayer,  _costOfMovingInEnemyArea,  pathNode,  newPoint,  _who, friends, enemies, _range),
                                                               UNIFORM_ON_ENTRY,
                                                               PERMISSIVE);

        // Replaces the active selection, which Click then uses to accept or reject clicks.
        FillCurrentPointList(newListOfPoints);


        foreach (HexPathNode newPoint in currentListOfPoints)
        {
            GetCell(newPoint).Color = _color;
            GetCell(newPoint).cellText.text = newPoint.PathCost.ToString();
        }

        //Paint start from blue
        GetCell(_who.MyTransform).Color = Color.blue;

        // Returns a new array, so later changes to the active selection don't affect it.
        return currentListOfPoints.ToArray();
    }

    /// <summary>
    /// Tints each enemy's cell red and records its position; an enemy on a hex with no cell makes
    /// the indexer throw.
    /// </summary>
    public void StartSelectingEnemies(AbstractFighter[] _enemies)
    {
        foreach (AbstractFighter enemy in _enemies)
        {
            HexCoord enemyPoint = enemy.GetPoint();            
            currentEnemiesPoints.Add(enemyPoint);

            this.Cells[enemyPoint].Color = Color.red;
        }
    }


    /// <summary>
    /// Shorthand that starts from the fighter's current hex and takes its side for the friend and
    /// enemy lists.
    /// </summary>
    public HexPathNode[] GetAStarPath(AbstractFighter _who, HexCoord _targetCell, Color _color, int _costOfMovingInEnemyArea = 1)
    {
        HexCoord startPoint = _who.GetPoint();

        return GetAStarPath(_who, startPoint, _targetCell,  _who.IsPlayer, _color, _costOfMovingInEnemyArea);
    }

    /// <summary>
    /// Finds a path with HexKit.Path, pricing each step with GetCellCost under a max range of 99.
    /// When a living fighter occupies the target, the goal first moves to the nearest usable cell
    /// around it. On success the nodes become the active selection and are painted unless _color is
    /// Color.clear; on failure, or when start equals target, null is returned.
    /// </summary>
    public HexPathNode[] GetAStarPath(AbstractFighter _who, HexCoord _startPoint, HexCoord _targetPoint, bool _isPlayer, Color _color, int _costOfMovingInEnemyArea = 1, bool _ignoreFriends = false, bool _ignoreEnemies = false)
    {
        HexCoord startPoint =  _startPoint;
        HexCoord targetPoint = _targetPoint;

        if (HexCoord.Distance(_startPoint, _targetPoint) == 0)
            return null;


        // Null arrays make GetCellCost skip its friend or enemy checks; this is how the ignore
        // flags take effect.
        AbstractFighter[] friends = (!_ignoreFriends) ? CombatManager.Instance.GetFighters(_isPlayer) : null;
        AbstractFighter[] enemies = (!_ignoreEnemies)  ? CombatManager.Instance.GetFighters(!_isPlayer) : null;





        if (!IsAccessible(targetPoint))
        {

            IEnumerable<HexCoord> aux = null;
            int count = 1;

            // Searches rings of radius 1, 2 and 3 around the blocked target and stops at the first
            // ring that yields a candidate. If none does, targetPoint stays on the occupied hex
            // and the path search runs toward it.
            while (aux == null && count < 4)
            {    
                
                aux = HexKit.Ring(targetPoint, count);
                count++;
                

                if (aux == null)
                    continue;


                
                int currentMinDistance = int.MaxValue;
                bool hasChanged = false;
                
                foreach (HexCoord point in aux)
                {

                    //PointNotInsideTheGrid.
                    if (!IsInsideGrid(point))
                        continue;

                    //Cell not accessible, not allowed to stay or a trap.
                    FENLAREXGridCell cellScript = GetCell(point);
                    if (!cellScript.IsAccessible() || !cellScript.CanStay || cellScript.IsATrap())
                        continue;


                    //Compare Distances
                    int distance = HexCoord.Distance(point, startPoint);
                    // The strict comparison keeps the first candidate in ring order on ties.
                    // Example: ring points at distances 4, 3, 3 from the start pick the first
                    // point at distance 3.
                    if (distance < currentMinDistance)
                    {
                        hasChanged = true;
                        currentMinDistance = distance;
                        targetPoint = point;

                    }
                    else
                    {
                        continue;
                    }
                }

                // No candidate in this ring: clearing aux keeps the loop going to the next radius.
                if (!hasChanged)
                    aux = null;

            }


        }


        HexPathNode[] outPath;
        // forceAccessible is false here, so traps, no-standing cells and occupied cells all block
        // the path.
        bool isPathFound = HexKit.Path(out outPath, startPoint, targetPoint,
                                                 (HexPathNode pathNode, HexCoord newPoint) => GetCellCost(false,  _isPlayer,  _costOfMovingInEnemyArea,  pathNode,  newPoint, _who, friends, enemies, 99),
                                                 UNIFORM_ON_ENTRY);

        if (isPathFound)
        {
            FillCurrentPointList(outPath);

            if (_color != Color.clear)
            {
                //PAINTING ORIGIN TILE
                GetCell(startPoint).Color = _color;


                //PAINTING PATH TILES
                foreach (HexPathNode path in currentListOfPoints)
                {
                    GetCell(path).Color = _color;
                }
            }
        }
        else
        {
            // Clearing the selection on failure means Click accepts any cell afterwards.
            currentListOfPoints.Clear();
            return null;
        }


        return currentListOfPoints.ToArray();
    }

    /// <summary>
    /// Convenience overload that fetches both fighter lists from CombatManager on every call,
    /// choosing sides by _who.IsPlayer.
    /// </summary>
    public uint GetCellCost( bool _forceAccessible,  bool _isPlayer, int _costOfMovingInEnemyArea, HexPathNode _pathNode, HexCoord _target, 
                                AbstractFighter _who, int _maxRange = 99)
    {
        return GetCellCost(_forceAccessible, _isPlayer, _costOfMovingInEnemyArea, _pathNode, _target, _who, CombatManager.Instance.GetFighters(_who.IsPlayer), CombatManager.Instance.GetFighters(!_who.IsPlayer), _maxRange);
    }

    /// <summary>
    /// Cost callback for HexKit: the price of stepping from _pathNode into _target, with 0 for
    /// every case the code treats as blocked. Checks run in order: grid bounds, trap or no-standing
    /// cell, the _forceAccessible shortcut, friends other than _who on the target, any listed enemy
    /// on the target, then the enemy-zone price and the range cutoff.
    /// </summary>
    public uint GetCellCost( bool _forceAccessible,  bool _isPlayer, int _costOfMovingInEnemyArea, HexPathNode _pathNode, HexCoord _target, 
                                AbstractFighter _who, AbstractFighter[] _friends, AbstractFighter[] _enemies, int _maxRange = 99)
    {
        uint cellCost = 1;

        //Neither outside the grid nor not existing cells
        if (!IsInsideGrid(_target))
        {
            return 0;
        }


        FENLAREXGridCell cellScript = GetCell(_target);
        //If cell doesn't exist in the grid
        if (cellScript == null)
        {
            return 0;
        }

        


        if (cellScript.IsATrap() || !cellScript.CanStay)
        {
            return 0;
        }



        // Forced mode returns 1 before occupancy and enemy zones are looked at, so the flood can
        // pass through other fighters.
        if (_forceAccessible)
            return 1;



        //No friends on the _target cell
        if (_friends != null)
        {
            foreach (AbstractFighter friend in _friends)
            {
                if (friend == _who)
                {
                    continue;
                }

                //If there is a friend on the point, it's not accessible.
                if (friend.GetPoint() == _target)
                    return 0;
            }
        }


        //No enemies on the _target cell and no enemies on the _originCell

        bool isAnEnemyZone = false;

        if (_enemies != null)
        {
            foreach (AbstractFighter enemy in _enemies)
            {
                HexCoord enemyCoordinate = enemy.GetPoint();


                // Any fighter in _enemies blocks its hex; no IsDead check is made here.
                if (enemyCoordinate == _target)
                    return 0;

                //Enemies Area Cell Logic
                foreach (HexCoord coordArea in enemy.GetNeighbours())
                {
                    // The zone is judged from the cell being left, not the one entered: leaving a
                    // hex next to an enemy that is not skipping its turn costs extra.
                    if (_pathNode.Location == coordArea && !enemy.SkipMyTurn())
                    {
                        isAnEnemyZone = true;

                        break;
                    }
                }
            }
        }

        // Example: with _costOfMovingInEnemyArea 3, stepping off a hex beside an active enemy
        // costs 3 and any other step costs 1.
        cellCost = (uint)((isAnEnemyZone) ? _costOfMovingInEnemyArea : 1);

        // A step that would push the total past _maxRange is blocked. Example: PathCost 3, step
        // cost 2 and _maxRange 4 give 5 > 4, so 0 is returned.
        if (PERMISSIVE && _pathNode.PathCost + cellCost > _maxRange)
            cellCost = 0;


        return cellCost;
    }


    /// <summary>
    /// Every in-grid cell costs 1 and off-grid cells are blocked, so attack reach ignores fighters
    /// and terrain.
    /// </summary>
    public uint GetCellCostForAttack(bool _isPlayer, HexPathNode _pathNode, HexCoord _target)
    {
        if (!IsInsideGrid(_target))
        {
            return 0;
        }

        uint temp = 1;
            
        
        return temp;
    }


    public AbstractFighter[] InAttackRange(AbstractFighter _origin, int _range, bool _isPlayer)
    {
        return InAttackRange(_origin.GetPoint(), _range, _isPlayer);
    }


    /// <summary>
    /// Floods out with uniform cost to _range + 1 and returns each living fighter of the opposing
    /// side whose hex was reached, in CombatManager's list order.
    /// </summary>
    public AbstractFighter[] InAttackRange(HexCoord _origin, int _range, bool _isPlayer)
    {
        HexCoord originPoint = _origin;
        List<AbstractFighter> output = new List<AbstractFighter>();

        var newListOfPoints = HexKit.Spread(originPoint,
                                                               _range + 1,
                                                               (HexPathNode pathNode, HexCoord newPoint) => GetCellCostForAttack(_isPlayer, pathNode, newPoint),
                                                               false);

        AbstractFighter[] enemies = CombatManager.Instance.GetFighters(!_isPlayer);

        foreach (AbstractFighter enemyFighter in enemies)
        {
            if (enemyFighter.IsDead())
            {
                continue;
            }

            HexCoord enemyPosition = enemyFighter.GetPoint();

            //check if enemyPosition is within the range
            bool isContained = Contains(newListOfPoints, enemyPosition);
            if (isContained)
            {
                output.Add(enemyFighter);
            }
            
                

        }

        return output.ToArray();

    }

    /// <summary>
    /// Runs the full flood, then scans its result for _target.
    /// </summary>
    public bool InAttackRange(HexCoord _origin, AbstractFighter _target, int _range, bool _isPlayer)
    {
        AbstractFighter[] fighters = InAttackRange(_origin, _range, _isPlayer);

        bool isInRange = false;


        foreach (AbstractFighter fighter in fighters)
        {
            if (fighter == _target)
            {
                isInRange = true;
                break;
            }
        }

        return isInRange;

    }


    /// <summary>
    /// Same check as the HexCoord overload, starting from the attacker's current hex.
    /// </summary>
    public bool InAttackRange(AbstractFighter _attacker, AbstractFighter _target, int _range, bool _isPlayer)
    {
        AbstractFighter[] fighters = InAttackRange(_attacker, _range, _isPlayer);

        bool isInRange = false;


        foreach (AbstractFighter fighter in fighters)
        {
            if (fighter == _target)
            {
                isInRange = true;
                break;
            }
        }

        return isInRange;

    }


    /// <summary>
    /// Plain hex distance between the two fighters, without the flood used by InAttackRange and
    /// without a grid-bounds check. Example: fighters 2 hexes apart with _range 2 count as in
    /// range.
    /// </summary>
    public bool CheapInAttackRange(AbstractFighter _origin, AbstractFighter _target, int _range, bool _isPlayer)
    {
        int distance = HexCoord.Distance(_origin.GetPoint(), _target.GetPoint());

        return distance <= _range;
    }

    /// <summary>
    /// Uses the given list, or the other side's fighters from CombatManager when none is passed.
    /// </summary>
    public AbstractFighter GetNearestEnemy(AbstractFighter _from, AbstractFighter[] _enemies = null)
    {
        AbstractFighter[] enemies = (_enemies != null)? _enemies : CombatManager.Instance.GetFighters(!_from.IsPlayer);

        HexCoord fromPosition = _from.GetPoint();
        return GetNearestFighter(fromPosition, enemies);
    }

    /// <summary>
    /// Linear scan for the smallest hex distance; null entries are skipped, a tie keeps the earlier
    /// fighter, and a null or all-null array yields null.
    /// </summary>
    public AbstractFighter GetNearestFighter(HexCoord _from, AbstractFighter[] _enemies)
    {
        HexCoord fromPosition = _from;
        int currentMinDistance = int.MaxValue;
        AbstractFighter currentMinEnemy = null;

        if (_enemies == null)
            return null;

        for (int i = 0; i < _enemies.Length; i++)
        {
            if (_enemies[i] == null)
                continue;

            HexCoord enemyPosition = _enemies[i].GetPoint();

            int distance = HexCoord.Distance(fromPosition, enemyPosition);
            
            if (distance < currentMinDistance)
            {
                currentMinDistance = distance;
                currentMinEnemy = _enemies[i];
            }
        }

        return currentMinEnemy;
    }

    /// <summary>
    /// Walks up to _length hexes from _startPoint opposite the direction _who faces and returns the
    /// farthest hex it can reach. The step is one of the six unit directions from
    /// GetHexForwardPoint with a 180 degree offset.
    /// </summary>
    public HexCoord GetValidTargetPointInStraightLine(AbstractFighter _who, AbstractFighter  _attacker, HexCoord _startPoint, int _length)
    {
        HexCoord direcion = GetHexForwardPoint(_who.transform, _who.GetPoint(), 180.0f, 1.0f) - _who.GetPoint();

        List<HexCoord> possiblePoints = new List<HexCoord>();


        for (int i = 1; i <= _length; i++)
        {
            HexCoord dir = new HexCoord(direcion.q, direcion.r).Scale(i);

            HexCoord aux = _startPoint + dir;
            possiblePoints.Add(aux);
        }


        List<HexCoord>validPoints = new List<HexCoord>();

        //Remove any position that is outside the grid
        for (int i = 0; i < possiblePoints.Count; i++)
        {
            // The walk stops at the first hex outside the grid, so in-grid hexes beyond it are
            // dropped.
            if (IsInsideGrid(possiblePoints[i]))
            {
                validPoints.Add(possiblePoints[i]);
            }
            else
                break;
        }

        //Remove any position that has a cell that is not accessible.

        HexCoord maxPoint = _startPoint;
        // Advances while cells are accessible; a cell that allows no standing is still taken but
        // ends the walk. Example: length 3 with the second cell inaccessible returns the first;
        // with no usable cell the start point comes back.
        for (int i = 0; i < validPoints.Count; i++)
        {
            FENLAREXGridCell cell = GetCell(validPoints[i]);
            if (cell.IsAccessible())
            {
                maxPoint = validPoints[i];

                if (!cell.CanStay)
                    break;
            }
            else
                break;
        }

        return maxPoint;
    }

    #endregion



    #region ENEMIES

    /// <summary>
    /// Collects living fighters of the other side hit by an attack aimed at _pointToAttack. Radius
    /// 0 checks that single cell; otherwise cells are cast from the attacker with HexKit.Radiate
    /// and kept when CheckAngle accepts them.
    /// </summary>
    public AbstractFighter[] GetEnemiesInAttackArea(int _radius, int _distance, HexCoord _pointToAttack, AbstractFighter _attacker)
    {
        List<AbstractFighter> output = new List<AbstractFighter>();

        if (_radius == 0)
        {
            // The aimed cell must exist in Cells or the lookup throws.
            FENLAREXGridCell aux = GetCell(_pointToAttack);
            AbstractFighter target = aux.GetFighterIfAny(!_attacker.IsPlayer);
            if (target != null && !target.IsDead())
            {
                output.Add(target);
            }
        }
        else
        {
            HexCoord dir = _pointToAttack - _attacker.GetPoint();
            int d = dir.AxialLength();
            
            // The reach runs _distance - 1 past the aimed point. Example: an aimed point 2 away
            // with _distance 3 gives range 4.
            int range = _distance + (d-1);


            float angle = SEXTANT_ANGLE;



            // A non-positive skew allows 60 degrees per radius step, otherwise 30.
            if(dir.AxialSkew() <= 0)
                angle = SEXTANT_ANGLE;
            else
                angle = SEXTANT_ANGLE/2;
                            


            // Maximum angle in degrees from the aim direction. Example: radius 2 in the 30 degree
            // case allows up to 60 degrees.
            int range2 = _radius * (int)angle;

            IEnumerable<HexRayHit> hitList  =  HexKit.Radiate(_attacker.GetPoint(),
                                                             range,
                                                             (HexRayHit hit) => CheckAngle(hit, range2, _attacker.GetPoint(), _pointToAttack,  dir)
                                                            );
         

            foreach (HexRayHit aux in hitList)
            {
                
                int distance = HexCoord.Distance(aux.Location, _attacker.GetPoint());
                // Hexes nearer to the attacker than the aimed point are skipped, so the area
                // starts at the aimed distance.
                if (distance < d)
                    continue;

                //Get Cell and test if there is an enemy there.
                FENLAREXGridCell cell = GetCell( aux.Location);
                // Every hex in the area is painted red, whether or not it holds a target.
                cell.Color = Color.red;

                AbstractFighter target = cell.GetFighterIfAny(!_attacker.IsPlayer);
                if (target != null && !target.IsDead())
                {
                    output.Add(target);
                }
                

            }
        }


        return output.ToArray();

    }


    /// <summary>
    /// Filter for HexKit.Radiate: null rejects a hex, 1 accepts it. Both the aim direction and the
    /// hex's offset from the origin go through VectorQRtoXY, so the angle is measured in the plane;
    /// Vector2.Angle gives the unsigned angle between them, 0 to 180, floored to whole degrees.
    /// </summary>
    private int? CheckAngle(HexRayHit hex, int _maxAngle, HexCoord _origin, HexCoord _enemy, HexCoord _referenceDir)
    {
        //Doesn't let the axe "travel" outside the grid
        if (!IsInsideGrid(hex.Location))
            return null;


        HexCoord hexDirection = hex.Location - _origin;


        UnityEngine.Vector2 referenceVector = HexCoord.VectorQRtoXY(new UnityEngine.Vector2(_referenceDir.q, _referenceDir.r));
        UnityEngine.Vector2 obstacleVector = HexCoord.VectorQRtoXY( new UnityEngine.Vector2(hexDirection.q, hexDirection.r));



        int angle = Mathf.FloorToInt( Vector2.Angle(referenceVector, obstacleVector) );

        // The limit is inclusive: a floored angle equal to _maxAngle is accepted.
        bool isOverAngle = angle > _maxAngle;


        if (isOverAngle)
            return null;

        return 1;

    }

    #endregion










    #region UTILITY

    /// <summary>
    /// Moves the transform to the position of the hex containing it.
    /// </summary>
    public void Snap(Transform _target)
    {
        _target.position = HexCoord.AtPosition(_target.position).Position3D();
    }

    public HexCoord GetPoint(Transform _source)
    {
        return GetPoint(_source.position);
    }

    public HexCoord GetPoint(Vector3 _position)
    {
        return HexCoord.AtPosition(_position);
    }

    public Vector3 GetPosition(HexCoord _source)
    {
        return _source.Position3D();
    }

    /// <summary>
    /// All three GetCell overloads index Cells directly and throw KeyNotFoundException for hexes
    /// with no cell.
    /// </summary>
    public FENLAREXGridCell GetCell(Transform _source)
    {
        return this.Cells[GetPoint(_source)];
    }

    public FENLAREXGridCell GetCell(HexPathNode _source)
    {
        return this.Cells[_source.Location];
    }

    public FENLAREXGridCell GetCell(HexCoord _point)
    {
        return this.Cells[_point];
    }

    /// <summary>
    /// Maps a yaw plus offset to one of six axial unit steps, one per 60 degree sector. Example:
    /// yaw 135 with offset 180 gives 315, sector 5, so (-1, 1).
    /// </summary>
    public static Vector2 GetHexForwardDirection(float _YEulerAngles, float _angleOffset = 0.0f)
    {
        //Devuelve el vector a cual una unidad apunta según su transform.y


        int angleSize = 60;
        float angle = _YEulerAngles + _angleOffset;

        // One wrap only works for angles from -360 up to, but not including, 720; an angle of
        // exactly 360 wraps to 0.
        if (angle >= 360)
        {
            angle -= 360;
        }
        else if (angle < 0)
        {
            angle += 360;
        }

        int a;

        Vector2 mult = Vector2.zero;
        // Finds the sector index; an angle still at 360 or more after the single wrap leaves a at
        // 6, which matches no case and returns the zero vector.
        for (a = 0; a < 6; a++)
        {
            if (angle >= a * angleSize && angle < (a + 1) * angleSize)
                break;
        }


        switch (a)
        {
            case 0:
                mult = new Vector2(0, 1);
                break;
            case 1:
                mult = new Vector2(1, 0);
                break;
            case 2:
                mult = new Vector2(1, -1);
                break;
            case 3:
                mult = new Vector2(0, -1);
                break;
            case 4:
                mult = new Vector2(-1, 0);
                break;
            case 5:
                mult = new Vector2(-1, 1);
                break;

        }

        return mult;
    }

    /// <summary>
    /// Devuelve un HexCoord con las componentes q y r des vector en el que apunta. El _originalPoint es el HexCoord en el que está el origen del vector.
    /// </summary>
    /// <param name="_source"></param>
    /// <param name="_originalPoint"></param>
    /// <param name="_angleOffset"></param>
    /// <param name="_scale"></param>
    /// <returns>Devuelve un HexCoord con las componentes q y r des vector en el que apunta</returns>
    public static HexCoord GetHexForwardPoint(Transform _source, HexCoord _originalPoint, float _angleOffset = 0.0f, float _scale = 1.0f)
    {
        return GetHexForwardPoint(_source.localEulerAngles.y, _originalPoint, _angleOffset, _scale);
    }

    /// <summary>
    /// Adds the facing step, scaled by _scale, to _originalPoint.
    /// </summary>
    public static HexCoord GetHexForwardPoint(float _yEulerAngles, HexCoord _originalPoint, float _angleOffset = 0.0f, float _scale = 1.0f)
    {
        //Vector de la dirección en la que apunta la unidad (dir.q, dir.r)
        Vector2 mult = GetHexForwardDirection(_yEulerAngles, _angleOffset);

        // The cast is exact since the direction components are only -1, 0 or 1.
        HexCoord dir = new HexCoord((int)mult.x, (int)mult.y);
        dir = dir.Scale(_scale);
        //Transformo a la posición en la que está la unidad en ese instante

        HexCoord newPoint = _originalPoint + dir;

        return newPoint;

    }

    /// <summary>
    /// Does nothing when the grid is hidden; otherwise resets every cell's colour and clears its
    /// label, including the path costs written by StartSelectingCell.
    /// </summary>
    public void ClearColor()
    {
        if (!showGrid)
            return;

        foreach (FENLAREXGridCell script in Cells.Values)
        {
            script.Color = defaultColor;
            script.cellText.text = string.Empty;
        }
    }

    /// <summary>
    /// Example: width 10 and height 7 give 5 + 4 - 2 = 7.
    /// </summary>
    public float GetMaxDistance()
    {
        return Mathf.Ceil(width / 2) + Mathf.Ceil(height / 2) - 2;
    }

    /// <summary>
    /// Returns (999, 999) when no render camera is set, and otherwise the cached mouseHex,
    /// refreshed only when the ray hits clickLayer within 99 units.
    /// </summary>
    public HexCoord GetMouseGridPoint()
    {
        RaycastHit hit = new RaycastHit();

        if (ScreenResolutionChanger.RtCamera == null)
            return new HexCoord(999, 999);

        if (Physics.Raycast(ScreenResolutionChanger.RtCamera.ScreenPointToRay(Input.mousePosition), out hit, 99, clickLayer))
        {
            mouseHex = HexCoord.AtPosition(hit.point);
        }
        return mouseHex;
    }


    /// <summary>
    /// Enumerates the source fully into the shared selection list, replacing its previous contents,
    /// so a lazy HexKit result is evaluated here.
    /// </summary>
    private void FillCurrentPointList(IEnumerable<HexPathNode> _enumerable)
    {
        if (currentListOfPoints == null)
            currentListOfPoints = new List<HexPathNode>();
        else
        {
            currentListOfPoints.Clear();
        }
        currentListOfPoints.AddRange(_enumerable);
        _enumerable = null;
    }


    /// <summary>
    /// Scans the whole sequence and reports whether any element equals the point.
    /// </summary>
    private bool Contains(IEnumerable<HexCoord> _bunchOfPoints, HexCoord _point)
    {
        bool contains = false;
        foreach (HexCoord pointA in _bunchOfPoints)
        {
            if (pointA == _point)
                contains = true;
        }

        return contains;
    }

    /// <summary>
    /// Same test as the overload above, matching on each node's Location.
    /// </summary>
    private bool Contains(IEnumerable<HexPathNode> _bunchOfPoints, HexCoord _point)
    {
        bool contains = false;
        foreach (HexPathNode pointA in _bunchOfPoints)
        {
            if (pointA.Location == _point)
                contains = true;
        }

        return contains;
    }
    #endregion

}
