/*
 * Picks where an AI fighter should move on the hex grid by scoring every reachable cell.
 * GetTargetCell gets the reachable cells from the grid and appends the fighter's own cell. It then
 * builds a positive weight per cell from the enemies (distance, chance to attack, backstab, enemy
 * condition). When some enemy is attackable it also builds a negative weight (exposure, range,
 * distance from center, walls and traps), and GetCellFromWeights sums the two and picks the best.
 * Initialize must run first, because GetTargetCell returns false while the grid is unset. A set
 * priority position bypasses scoring, and a set priority enemy zeroes the enemy-specific weights
 * of every other enemy.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using Settworks.Hexagons;
using System;

public class NewFighterAI : MonoBehaviour {

    [Tooltip("Weights for attacking behaviour")]
    public AIWeightsTableSO attackWeightsTable;
    [Tooltip("Weights for flee behaviours. In some fighters, it can be the same as attackWeights")]
    public AIWeightsTableSO fleeWeightsTable;

    /// <summary>
    /// A missing path counts as this many steps, and at this length the distance bonus falls to its
    /// floor.
    /// </summary>
    private static readonly float MAX_PATH_DISTANCE = 15f;
    
    /// <summary>
    /// Stream key passed to CombatRandom when breaking ties between equally scored cells.
    /// </summary>
    public static string seedID = "NewFighterAI";
    protected AbstractFighter myAbstractFighter;
    protected FENLAREXGrid myGrid;
    /// <summary>
    /// (-999,-999) is the sentinel for no priority position; it equals defaultPriorityPosition,
    /// which UnselectPriorityPosition restores.
    /// </summary>
    protected HexCoord priorityPosition = new HexCoord(-999, -999);
    HexCoord defaultPriorityPosition = new HexCoord(-999, -999);
    /// <summary>
    /// While set, every weight helper gives zero to other enemies; it is cleared automatically
    /// through the OnKill hook installed in SetPriorityEnemy.
    /// </summary>
    protected AbstractFighter priorityEnemy;

    public void Initialize(FENLAREXGrid _grid) {

        // Reads the AbstractFighter on the same GameObject; every other method depends on this and
        // on the grid set here.
        myAbstractFighter = GetComponent<AbstractFighter>();
        myGrid = _grid;
    }

    /// <summary>
    /// Population process for getting best position to move before next action execution
    /// </summary>
    public bool GetTargetCell(int _movementPoints, int _nearEnemyMovementCost, bool _flee, bool _forceFlee, ref HexCoord _selectedPoint, ref AbstractFighter _favouriteEnemy, ref bool _perfectLocation)
    {

        // Returns false without touching the outputs when Initialize has not run or no cell is
        // reachable; otherwise it returns true with _selectedPoint and _favouriteEnemy set.
        // _perfectLocation is only ever set to true, so callers should start it as false.
        if (myGrid == null)
        {
            return false;
        }

        // A priority position skips all scoring, and it counts as perfect only when the fighter
        // already stands on it.
        if (priorityPosition != defaultPriorityPosition)
        {
            
            _selectedPoint = priorityPosition;
            
            if (myAbstractFighter.GetPoint() == _selectedPoint)
            {
                _perfectLocation = true;
            }
        }
        else
        {

            HexPathNode[] candidateHexPoints = null;

            candidateHexPoints = myGrid.StartSelectingCell(myAbstractFighter, _movementPoints, Color.green * .5f, _nearEnemyMovementCost, false);
            
            //no space to move
            if (candidateHexPoints.Length == 0)
            {
                return false;
            }

            //We add myself, it counts if i have no movement. If there is nothin, i stay here
            candidateHexPoints = IncludeFighterPoint(candidateHexPoints);
            
            int attackPoints = myAbstractFighter.GetConsumableStatPoints(StatType.ATTACK_POINTS);
            bool is_my_turn = !myAbstractFighter.IsMyTurn();
            bool is_the_next = CombatManager.Instance.TurnsManager.IAmTheNext(myAbstractFighter);
            // Flee weights are used when _forceFlee is set, or when _flee is set and no attack
            // points remain and IsMyTurn() returns true (is_my_turn holds its negation) and this
            // fighter is not next in turn order.
            bool iam_flee = _forceFlee || (_flee && attackPoints == 0 && !is_my_turn && !is_the_next);

            AIWeightsTableSO weights = iam_flee ? fleeWeightsTable : attackWeightsTable;

            //get the enemies
            AbstractFighter[] enemies = CombatManager.Instance.GetFighters(!myAbstractFighter.IsPlayer);
            // Ignored enemies are scored in a separate pass, and only when no other enemy can be
            // attacked from any candidate.
            List<AbstractFighter> enemiesWithoutIgnored = new List<AbstractFighter>(Array.FindAll(enemies, x => !x.Ignore()));
            List<AbstractFighter> ignoredEnemies = new List<AbstractFighter>(Array.FindAll(enemies, x => x.Ignore()));

            //get positives weights, prefering enemies that i can reach without traps.
            bool iCanAttackEnemies = false;
            bool enemyFound = false;
            List<float> positiveWeights = GetPositiveWeights(candidateHexPoints, weights, enemiesWithoutIgnored, false, out iCanAttackEnemies, out enemyFound);
            // Second pass: if A* reached no non-ignored enemy, rescore with _passThroughFighters
            // true so paths may be found.
            if (!enemyFound && enemiesWithoutIgnored.Count > 0) {
                //attack enemies passing through traps
                positiveWeights = GetPositiveWeights(candidateHexPoints, weights, enemiesWithoutIgnored, true, out iCanAttackEnemies, out enemyFound);
            }

            // Third pass replaces the weights with scores against ignored enemies only. Because
            // the count was already checked, forceIgnoreMyCondition reduces to !enemyFound.
            if (!iCanAttackEnemies && ignoredEnemies.Count>0)
            {
                //can ignore my condition for avoid traps?
                bool forceIgnoreMyCondition = !enemyFound && ignoredEnemies.Count>0;
                 
                positiveWeights = GetPositiveWeights(candidateHexPoints, weights, ignoredEnemies, forceIgnoreMyCondition, out iCanAttackEnemies, out enemyFound);
            }

            
            //get negative weights
            List<float> negativeWeights = new List<float>(positiveWeights.Count);
            // The negative list stays empty when nothing can be attacked, and GetCellFromWeights
            // then counts every negative weight as zero.
            if (iCanAttackEnemies)
            {
                negativeWeights = GetNegativeWeights(candidateHexPoints, weights);
            }

            //get final selected cell
            _selectedPoint = GetCellFromWeights(candidateHexPoints, positiveWeights, negativeWeights, ref _perfectLocation);
        }

        // Computed from the chosen cell in both branches, including the priority-position branch.
        _favouriteEnemy = GetFavouriteEnemy(_selectedPoint, myAbstractFighter.IsPlayer);

       return true; 
    }

    /// <summary>
    /// Selects the hex coords from a list of weights (one for cell)
    /// </summary>
    HexCoord GetCellFromWeights(HexPathNode[] _pointsToEvaluate, List<float> _positiveWeights, List<float> _negativeWeights, ref bool _perfectLocation)
    {
        // The fighter's current cell is the fallback result, and it is kept whenever that cell
        // ties for the best weight.
        HexCoord cellToGo = myAbstractFighter.GetPoint();

        List<float> finalWeights = new List<float>(_pointsToEvaluate.Length);

        //sum the best positive weights with negative ones
        int n_negs = _negativeWeights.Count;
        // The weight lists must be index-aligned with _pointsToEvaluate.
        for (int i = 0; i < _pointsToEvaluate.Length; i++)
        {
            float positive = _positiveWeights[i];
            float negative = n_negs > 0 ? _negativeWeights[i] : 0f;

            finalWeights.Add(positive + negative);
        }

        float bestWeight = float.MinValue;
        //search for the best values
        for (int i = 0; i < finalWeights.Count; i++)
        {
            // Ties use exact float equality with the maximum. For example, weights 120, 300 and
            // 300 give two candidates.
            if (finalWeights[i] > bestWeight)
            {
                bestWeight = finalWeights[i];
            }
        }

        List<HexCoord> bestCellsCandidates = new List<HexCoord>();
        bool perfectLocation = false;
        float minDistance = float.MaxValue;

        //Mark the candidates
        for (int i = 0; i < finalWeights.Count; i++)
        {
            if (finalWeights[i] == bestWeight)
            {
                HexCoord cellLocation = _pointsToEvaluate[i].Location;
                float dis = HexCoord.Distance(myAbstractFighter.GetPoint(), cellLocation);

                // Staying put wins any tie, because the loop stops here and the random pick below
                // is skipped.
                if (myAbstractFighter.GetPoint() == cellLocation)
                {
                    perfectLocation = true;
                    _perfectLocation = true;
                    cellToGo = cellLocation;
                    break;
                }

                bestCellsCandidates.Add(cellLocation);

                if (dis <= minDistance)
                {
                    minDistance = dis;
                }
            }
        }

        //Debug info
        DrawCellsWeights(finalWeights, _pointsToEvaluate);

        //if a cell is the same position than fighter, we will select it!
        if (!perfectLocation)
        {
            // Drops tied cells farther away than the nearest one; e.g. tied cells at distances 3,
            // 2 and 2 leave the two at distance 2. The i-- offsets the shift caused by RemoveAt.
            for (int i = 0; i < bestCellsCandidates.Count; i++)
            {
                float dis = HexCoord.Distance(myAbstractFighter.GetPoint(), bestCellsCandidates[i]);

                if (dis > minDistance)
                {
                    bestCellsCandidates.RemoveAt(i);

                    i--;
                }
            }

            // Picks uniformly among the remaining ties through CombatRandom under seedID, labelled
            // with this fighter's name.
            int randomRange = CombatRandom.Range(seedID, 0, bestCellsCandidates.Count, name + " GetCellFromWeights");
            cellToGo = bestCellsCandidates[randomRange];
        }
        
        
        myGrid.GetCell(cellToGo).Color = Color.magenta;

        return cellToGo;
    }

    /// <summary>
    /// Get the best position by seeking to attack 
    /// </summary>
    public HexCoord SelectBestPointToAttack(int _attackRadius, int _attackDistance, int _attackRange, AbstractFighter[] _enemiesInRange, bool _canIgnoreSomeEnemies = true)
    {
        // Scores only the cells HexKit.Ring yields around the fighter at _attackRange. Because
        // maxScore starts at 0, a cell must score above zero to replace the current position, and
        // ties keep the first cell found.
        float maxScore=0;
        HexCoord bestPosition = myAbstractFighter.GetPoint();
        int ignores = 0;

        foreach (HexCoord coord in HexKit.Ring(myAbstractFighter.GetPoint(), _attackRange,0)){
            
          if(!myGrid.IsInsideGrid(coord))
            {
                continue;//Arrgf! its outside map!
            }

            float caca = 0;

            AbstractFighter[] fighters = myGrid.GetEnemiesInAttackArea(_attackRadius, _attackDistance, coord, myAbstractFighter);

           if(fighters!=null && fighters.Length>0)
            {

                foreach (AbstractFighter enemy in fighters)
                {
                    // Ignored enemies are skipped and counted unless they are the priority enemy,
                    // and the count accumulates across all ring cells.
                    if (_canIgnoreSomeEnemies && enemy.Ignore() && enemy != priorityEnemy)
                    {
                        ignores++;
                        continue;
                    }

                    // Per enemy the score is 50, plus 9999 for the priority enemy, plus 100 if
                    // IsBack holds, plus the quality weight. For example, one full-life enemy that
                    // is neither stunned nor grounded and is hit from behind scores 150.
                    caca += 50;

                    //enemigo prioritario
                    if (priorityEnemy != null)
                    {
                        if (priorityEnemy == enemy)
                        {
                            caca += 9999;
                        }

                    }

                    //backstab
                    if (enemy.IsBack(myAbstractFighter))
                    {
                        caca += 100;
                    }

                    caca += GetEnemyQualityWeight(coord, enemy, attackWeightsTable);
                }
            }
            
            if (caca > maxScore)
            {
                maxScore = caca;
                bestPosition = coord;
                        
            }

            FENLAREXGridCell grid_cell = myGrid.GetCell(coord);
            // Writes each ring cell's score into its text label.
            grid_cell.cellText.text = caca.ToString();
            
        }

        

        //then it is myself, we will attack ignored enemy or stay here
        if (bestPosition == myAbstractFighter.GetPoint())
        {

            // When no ring cell beat the current spot and some enemies were skipped, the cells are
            // rescored once counting them; the second call never skips, so it cannot recurse
            // further. Otherwise the target is the cell of the nearest non-ignored enemy.
            if (ignores>0)
            {
                bestPosition = SelectBestPointToAttack(_attackRadius, _attackDistance, _attackRange, _enemiesInRange, false);
            }
            else
            {
                AbstractFighter nearest = GetNearestEnemyExludingIgnoredOnes(_enemiesInRange);
                bestPosition = nearest.GetPoint();
            }
            
        }

        return bestPosition;
    }

    public void SetPriorityEnemy(AbstractFighter _enemy)
    {
        // Moves the OnKill subscription from the old enemy to the new one, so only the current
        // priority enemy can clear itself, and passing null just unsubscribes.
        if (priorityEnemy != null)
        {
            priorityEnemy.MyLifeModule.OnKill -= HandlePriorityEnemyKilled;
        }

        priorityEnemy = _enemy;
        if (priorityEnemy != null)
        {
            priorityEnemy.MyLifeModule.OnKill += HandlePriorityEnemyKilled;
        }
    }

    private void HandlePriorityEnemyKilled(GameObject _who)
    {
        // Clearing through SetPriorityEnemy also detaches this handler.
        SetPriorityEnemy(null);
    }

    public void SetPriorityPosition(HexCoord _priorityPosition)
    {
        // GetTargetCell uses the position as given, without checking reachability.
        priorityPosition = _priorityPosition;
    }

    public void UnselectPriorityPosition()
    {
        priorityPosition = defaultPriorityPosition;
    }

    public bool HasPriorityPointSelected()
    {
        return priorityPosition != defaultPriorityPosition;
    }

    public AbstractFighter GetPriorityEnemyIfSet()
    {
        return priorityEnemy;
    }

    #region WEIGHTS
    /// <summary>
    /// Get all positive weights. We penalize distance
    /// </summary>
    public List<float> GetPositiveWeights(HexPathNode[] _pointsToEvaluate, AIWeightsTableSO _weightsTable, List<AbstractFighter> _enemies, bool _passThroughFighters, out bool _enemiesCanBeAttacked, out bool _pathFoundToEnemy)
    {
        //positive weight list to matching candidate points
        List<float> positiveWeights = new List<float>(_pointsToEvaluate.Length);

        //Initialize dictionary to store the paths to each enemy as a key
        Dictionary<AbstractFighter, HexPathNode[]> enemiesPaths = new Dictionary<AbstractFighter, HexPathNode[]>();

        // _enemiesCanBeAttacked becomes true if any enemy earns canAttack from any cell, and
        // _pathFoundToEnemy becomes true if A* reached any enemy from the current cell.
        _enemiesCanBeAttacked = false;
        _pathFoundToEnemy = false;

        //we want to know what the nearest enemy is (with a traped path) to set as favourite
        int shorterEnemyDistance = int.MaxValue;
        AbstractFighter nearestEnemy= null;
        // First pass runs one A* path from the current cell to each enemy, cached per enemy.
        // nearestEnemy is the enemy with the shortest found path and stays null when no path is
        // found.
        for (int j = 0; j < _enemies.Count; j++)
        {
            AbstractFighter tempEnemy = _enemies[j];
            HexPathNode[] path = null;
            if (!enemiesPaths.ContainsKey(tempEnemy))
            {

                path = myGrid.GetAStarPath(myAbstractFighter, myAbstractFighter.GetPoint(), tempEnemy.GetPoint(), myAbstractFighter.IsPlayer, Color.cyan, (int)myAbstractFighter.GetStatValue(StatType.NEAR_ENEMY_MOVEMENT_COST), _passThroughFighters, _passThroughFighters);

                int enemyDistance = 0;
                if (path != null)
                {
                    enemyDistance = path.Length;
                    _pathFoundToEnemy = true;
                }
                else
                {
                    // Without a path, an adjacent enemy still gets distance 1, but it cannot
                    // become nearestEnemy, which requires a path.
                    int dis = HexCoord.Distance(myAbstractFighter.GetPoint(), tempEnemy.GetPoint());
                    
                    if (dis == 1)
                    {
                        enemyDistance = 1;
                    }
                        
                }

                enemiesPaths.Add(tempEnemy, path);
                if (path != null && enemyDistance < shorterEnemyDistance)
                {
                    shorterEnemyDistance = path.Length;
                    nearestEnemy = tempEnemy;
                }
            }
            else
            {
                path = enemiesPaths[tempEnemy];
            }
        }

        //Now, lets process all text points with the same list of enemes (because they are the same for all)
        float[] weightForEnemies=new float[_enemies.Count];
        // These per-enemy arrays are shared across all cells, and each entry is overwritten before
        // it is read.
        float[] distanceWeights = new float[_enemies.Count];
        float[] attackWeights = new float[_enemies.Count];
        float[] backstapWeights = new float[_enemies.Count];

        // A positive attack radius makes a cell's weight the sum over all enemies; otherwise the
        // cell takes its best single-enemy score.
        int attackRadius= (int)myAbstractFighter.GetStatValue(StatType.ATTACK_RADIUS);

        for (int j = 0; j < _pointsToEvaluate.Length; j++)
        {
            HexCoord coordToEvaluate = _pointsToEvaluate[j].Location;
            FENLAREXGridCell cellToEvaluate = myGrid.GetCell(coordToEvaluate);
            int bestEnemyPartialShowDouble = -1;
            float totalEnemyPoints= float.MinValue;
            //for each enemy, we calculate the weights and showed them
            for (int i = 0; i < _enemies.Count; i++)
            {

                AbstractFighter enemy = _enemies[i];
                HexPathNode[] path = enemiesPaths[enemy];
                // An enemy more than 6 path steps away is scored as nearestEnemy instead, so the
                // far enemy's slot pulls toward the nearest one. Enemies with no path keep their
                // own scoring.
                if (path!=null &&path.Length > 6)//if this current enemy is too far, it isnt a best choice
                {
                    enemy = nearestEnemy;
                }

                distanceWeights[i] = GetWeightForDistanceToEnemy(coordToEvaluate, enemy, _weightsTable, _passThroughFighters);

                attackWeights[i] = GetWeightsForAttackToEnemy(coordToEvaluate, enemy, _weightsTable);
                if (!_enemiesCanBeAttacked && attackWeights[i] > 0)
                {
                    _enemiesCanBeAttacked = true;
                }

                float backstabWeight = GetWeightsForBackstab(coordToEvaluate, enemy, attackWeights[i] > 0, _weightsTable);
                backstapWeights[i] = backstabWeight;

                // For example, distance 83.3 plus attack 200 plus backstab 0 gives 283.3 for this
                // enemy at this cell.
                float enemyPoints = distanceWeights[i] + attackWeights[i] + backstabWeight;
                weightForEnemies[i] = enemyPoints;
                if (enemyPoints > totalEnemyPoints)
                {
                    totalEnemyPoints = enemyPoints;
                    bestEnemyPartialShowDouble = i;
                }
            }

            if (attackRadius > 0) {

                //si es multiple, sumamos los pesos de todos
                float entityPoints = 0;
                for (int i = 0; i < weightForEnemies.Length; i++)
                {
                    float te_pillo = weightForEnemies[i];
                    entityPoints += te_pillo;
                }

                positiveWeights.Add(entityPoints);

            }
            else
            {
                // With no enemies this stays float.MinValue, so every cell ties.
                positiveWeights.Add(totalEnemyPoints);
            }
 
        }

        return positiveWeights;
    }

    /// <summary>
    /// weight for enemy for the goodness of distance between me and normal enemies. Also calculates the shortest path and neasrest cells to attack
    /// </summary>
    public float GetWeightForDistanceToEnemy(HexCoord _pointToEvaluate, AbstractFighter _enemy, AIWeightsTableSO _weightsTable, bool _passThroughFighters)
    {
        float points = 0;

        // While a priority enemy is set, any other enemy scores 0.
        if (priorityEnemy != null && _enemy != priorityEnemy)
        {
            points = 0;//change from -1 to 0 to i can attack anywher if an enemy is set as priority
        }else    
        {
            // Runs a fresh A* from the candidate cell, once per cell for each enemy.
            HexPathNode[] path = myGrid.GetAStarPath(myAbstractFighter, _pointToEvaluate, _enemy.GetPoint(), myAbstractFighter.IsPlayer, Color.cyan, (int)myAbstractFighter.GetStatValue(StatType.NEAR_ENEMY_MOVEMENT_COST), _passThroughFighters, _passThroughFighters);

            float pathLenght = 0;
            // An adjacent enemy counts as distance 0 whatever the path result.
            if (HexCoord.Distance(_pointToEvaluate, _enemy.GetPoint()) == 1)
            {
                pathLenght = 0;
            }
            else
            {
                pathLenght = path == null ? MAX_PATH_DISTANCE : path.Length;
            }

            // With distanceToEnemy 100, an adjacent cell gives percentage 1 and 100 points, and a
            // 5-step path gives 1-5/15=0.667 and Lerp(50,100,0.667)=83.3. A missing path gives 50.
            // Paths over 15 steps push the percentage below zero, so Mathf.Lerp clamps the base at
            // 50 while the quality term is multiplied by the negative percentage.
            float percentage = 1 - (pathLenght / MAX_PATH_DISTANCE);

            points = Mathf.Lerp(50, _weightsTable.distanceToEnemy, percentage);


            float qualityWeight = GetEnemyQualityWeight(_pointToEvaluate, _enemy, _weightsTable);
            points += (percentage * qualityWeight);
        }
        
        return points;
    }

    /// <summary>
    /// Weight points for bad and good conditions of an enemy, like low health or stuned
    /// </summary>
    public float GetEnemyQualityWeight(HexCoord _pointToEvaluate, AbstractFighter _enemy, AIWeightsTableSO _weightsTable)
    {
        float points = 0f;

        if (priorityEnemy != null && priorityEnemy != _enemy)
        {
            points = 0;//change from -1 to 0 to i can attack anywher if an enemy is set as priority
        }
        else
        {
            //get positive points adding based on life, conditions from attack
            int fightersCount = CombatManager.Instance.GetFighters(_enemy.IsPlayer).Length;

            // With enemyLife 100, an enemy at 25% life adds (1-0.25)*100 = 75.
            float lifePoints = (1f - _enemy.MyLifeModule.GetPercentage()) * _weightsTable.enemyLife;
            float stunPoints = _enemy.IsConditionActive(DamageTypes.STUN) && fightersCount > 1 ? _weightsTable.stunned : 0f;
            float groundPoints = _enemy.IsGrounded() ? _weightsTable.ground : 0f;

            
            points = (lifePoints + stunPoints + groundPoints);
        }
        
        return points;
    }

    /// <summary>
    /// In case i could make a succesful attack to my target
    /// </summary>
    public float GetWeightsForAttackToEnemy(HexCoord _pointToEvaluate, AbstractFighter _enemy, AIWeightsTableSO _weightsTable)
    {
        float points = 0;

        if (priorityEnemy != null && priorityEnemy != _enemy)
        {
            points = 0;//change from -1 to 0 to i can attack anywher if an enemy is set as priority
        }
        else
        {
            int attackRange = (int)myAbstractFighter.GetStatValue(StatType.ATTACK_RANGE);
            int distance = HexCoord.Distance(_pointToEvaluate, _enemy.GetPoint());
            // Any distance from 1 to ATTACK_RANGE earns the full canAttack, while the enemy's own
            // cell (distance 0) earns nothing.
            if (distance != 0 && distance<=attackRange)
            {
                points += _weightsTable.canAttack;
            }
        }

        return points;
    }

    /// <summary>
    /// In case an ememy can be backstabed in a position
    /// </summary>
    public float GetWeightsForBackstab(HexCoord _pointToEvaluate, AbstractFighter _enemy, bool _iCanAttackEnemy, AIWeightsTableSO _weightsTable)
    {
        float points = 0;

        if (priorityEnemy != null && priorityEnemy != _enemy)
        {
            points = 0;//change from -1 to 0 to i can attack anywher if an enemy is set as priority
        }
        else
        {
            // Converts the enemy's Y rotation into a hex step, and the cells behind it are the
            // enemy point minus that step scaled by i.
            Vector2 currntForward = FENLAREXGrid.GetHexForwardDirection(_enemy.MyTransform.localEulerAngles.y, 0);
            HexCoord forward = new HexCoord((int)currntForward.x, (int)currntForward.y);

            int attackRange = (int)myAbstractFighter.GetStatValue(StatType.ATTACK_RANGE);
            // Walks from attackRange steps behind down to 1, skipping cells outside the grid or
            // inaccessible to this fighter. With no attack range the loop never runs and the
            // result is 0.
            for (int i = attackRange; i > 0; i--)
            {
                HexCoord coord = _enemy.GetPoint() - forward.Scale(i);

                if (myGrid.IsInsideGrid(coord)==false || myGrid.GetCell(coord).IsAccessible(myAbstractFighter)==false)
                {
                    continue;//Arrgf! its outside map!
                }

                if (_pointToEvaluate == coord)
                {
                    // Cells farther back score more: with canBackstab 500 and range 3, the cell 3
                    // behind gives 500 and the cell 1 behind about 166.7.
                    points = _weightsTable.canBackstab * (i / (float)attackRange);
                    break;
                }
                else if (_pointToEvaluate != coord && _iCanAttackEnemy && _weightsTable.nearBackstap>0)
                {
                    // If this cell already allows an attack, the score falls off with A* steps to
                    // the first accessible back cell, and the loop stops there. For example, 4
                    // steps with nearBackstap 50 gives 12.5.
                    HexPathNode[] points_in_path = myGrid.GetAStarPath(myAbstractFighter, _pointToEvaluate, coord, myAbstractFighter.IsPlayer, Color.clear, 1, false, false);
                    
                    if (points_in_path == null)
                    {
                        points = 0;
                    }
                    else if (points_in_path.Length == 0)
                    {
                        points = 0;
                    }
                    else
                    {
                        points = (1.0f / points_in_path.Length)* _weightsTable.nearBackstap;
                    }


                    break;
                }
                else
                {
                    continue;
                }
            }
        }

        return points;
    }

    /// <summary>
    /// Sum of all weights that decrease the total weight of a cell
    /// </summary>
    public List<float> GetNegativeWeights(HexPathNode[] _pointsToEvaluate, AIWeightsTableSO _weightsTable)
    {
        List<float> negativeWeights = new List<float>(_pointsToEvaluate.Length);

        AbstractFighter[] enemies = CombatManager.Instance.GetFighters(!myAbstractFighter.IsPlayer);

        // Each cell sums the exposure and range penalties over non-ignored enemies, then adds the
        // center and wall/trap penalties.
        for (int i = 0; i < _pointsToEvaluate.Length; i++)
        {
            HexCoord coordToEvaluate = _pointsToEvaluate[i].Location;

            float negativeWeight = 0;
            float enemyAttackPoints = 0;
            float inPerfectRangePoints = 0;
            float distanceToCenterPoints = 0;

            for (int j = 0; j < enemies.Length; j++)
            {
                AbstractFighter enemy = enemies[j];
                if (enemy.Ignore())
                {
                    continue;
                }

                //negative points for each enemy that can attack
                float weightIfAttacked = GetWeightIfAttacked(coordToEvaluate, enemy, _weightsTable);
                enemyAttackPoints += weightIfAttacked;

                //negative points for each enemy that could be attacked in a best position
                float notInPerfectRageWeight = GetNonInPerfectRangeWeight(coordToEvaluate, enemy, _weightsTable);
                inPerfectRangePoints += notInPerfectRageWeight;
            }

            //Negatice points base on distance to grid center (center is better)
            distanceToCenterPoints = GetDistanceFromCenterWeight(coordToEvaluate, _weightsTable);

            //Points for near traps and walls. Is bad to be there... lol
            float weightForTraps = GetWeightForTraps(coordToEvaluate, _weightsTable);
            negativeWeight = enemyAttackPoints + inPerfectRangePoints + distanceToCenterPoints + weightForTraps;
            negativeWeights.Add(negativeWeight);
        }
        return negativeWeights;
    }

    private float GetWeightIfAttacked(HexCoord _pointToEvaluate, AbstractFighter _enemy, AIWeightsTableSO _weights)
    {
        float weight = 0;

        int distance = HexCoord.Distance(_pointToEvaluate, _enemy.GetPoint());
        int enemyAttackRange = (int)_enemy.GetStatValue(StatType.ATTACK_RANGE);

        // Applies when the cell is 1 to the enemy's attack range away from the enemy.
        if (distance > 0 && distance <= enemyAttackRange)
        {
            weight = _weights.canBeAttacked;

            //if i was to be attacked in the current position, sum more points if the enemy can backstab me
            if (_pointToEvaluate == myAbstractFighter.GetPoint())
            {
                // The back point lies enemyAttackRange steps opposite the fighter's facing. The
                // extra backstab penalty is checked only for the cell the fighter stands on,
                // because the facing is known only there.
                HexCoord backPoint = FENLAREXGrid.GetHexForwardPoint(myAbstractFighter.MyTransform, myAbstractFighter.GetPoint(), 180f, enemyAttackRange);
                if (backPoint == _enemy.GetPoint()){
                    weight += _weights.canBeBackstabed;
                } 
            }
            
        }

        return weight;
    }

    private float GetNonInPerfectRangeWeight(HexCoord _pointToEvaluate, AbstractFighter _enemy, AIWeightsTableSO _weights)
    {
        int attackRange = (int)myAbstractFighter.GetStatValue(StatType.ATTACK_RANGE);

        int distance = HexCoord.Distance(_pointToEvaluate, _enemy.GetPoint());

        float weight = 0;
        // Penalises being closer than the fighter's own range: with range 3 an enemy at 1 or 2
        // triggers it, and with range 1 it never applies.
        if(distance!=0 && distance < attackRange)
        {
            weight = _weights.notInPerfectRange;
        }

        return weight;
    }

    private float GetDistanceFromCenterWeight(HexCoord _pointToEvaluate, AIWeightsTableSO _weights)
    {
        float maxDistance = myGrid.GetMaxDistance();

        // The center is HexCoord.origin. For example, distance 3 on a grid with maximum distance 6
        // gives 0.5 * -50 = -25.
        float distance = HexCoord.Distance(_pointToEvaluate, HexCoord.origin);

        float percentage = distance / maxDistance;

        float weight = 0;
        if (distance == 0)
        {
            weight = 0;
        }
        else
        {
            weight = percentage * _weights.distanceToCenter;
        }
        return weight;
    }

    public float GetWeightForTraps(HexCoord _pointToEvaluate, AIWeightsTableSO _weights)
    {
        float weight = 0f;

        IEnumerable<HexCoord> neighbours = _pointToEvaluate.Neighbors();

        // Each in-grid neighbour adds nearAWall if it is a wall or nearATrap for either trap type,
        // and out-of-grid neighbours add nothing. With the defaults, two wall neighbours give
        // -200.
        foreach (HexCoord coord in neighbours)
        {
            if (myGrid.IsInsideGrid(coord) == false)
            {
                continue;
            }

            FENLAREXGridCell cell = myGrid.GetCell(coord);

            if (cell.celltype == FENLAREXGridCell.CellTypes.WALL)
            {
                weight += _weights.nearAWall;
            }
            else if (cell.celltype == FENLAREXGridCell.CellTypes.TRAP_CANT_STAY || cell.celltype == FENLAREXGridCell.CellTypes.TRAP_STAY)
            {
                weight += _weights.nearATrap;
            }

        }

        return weight;
    }
    #endregion

    HexPathNode[] IncludeFighterPoint(HexPathNode[] _source)
    {
        // Returns a new array one longer with the fighter's current cell last, so staying put is
        // always a candidate; the source array is left unchanged.
        HexPathNode[] returnArray = new HexPathNode[_source.Length + 1];
        System.Array.Copy(_source, returnArray, _source.Length);
        HexPathNode fighterCell = new HexBRPQNode(myAbstractFighter.GetPoint(), 0, 1u, null, 0u);
        returnArray[_source.Length] = fighterCell;

        return returnArray;
    }

    public void DrawCellsWeights(List<float> _weights, HexPathNode[] _candidateHexPoints)
    {
        //Draws the weights of cells
        if (!myGrid.showGrid)
        {
            return;
        }

        // Weights are matched to cells by index, so the list must be at least as long as the
        // array.
        for (int j = 0; j < _candidateHexPoints.Length; j++)
        {
            FENLAREXGridCell tile = myGrid.GetCell(_candidateHexPoints[j]);
            tile.DrawWeight(_weights[j]);
        }
    }

    AbstractFighter GetFavouriteEnemy(HexCoord _bestPoint, bool _isPlayer)
    {
        //get favourite enemy
        float maxWeight = float.MinValue;
        AbstractFighter favouriteEnemy = null;

        AbstractFighter[] enemies = CombatManager.Instance.GetFighters(!_isPlayer);

        foreach (AbstractFighter enemy in enemies)
        {
            if (enemy.Ignore())
            {
                continue;
            }

            // Only enemies attackable from the chosen cell compete, each scored by quality weight
            // plus canAttack. While a priority enemy is set, the others get 0 attack weight and
            // drop out.
            float attackWeight = GetWeightsForAttackToEnemy(_bestPoint, enemy, attackWeightsTable);
            if (attackWeight ==0)
            {
                continue;
            }

            float enemyWeight = GetEnemyQualityWeight(_bestPoint, enemy, attackWeightsTable);

            enemyWeight += attackWeight;

            if (enemyWeight > maxWeight)
            {
                maxWeight = enemyWeight;
                favouriteEnemy = enemy;
                
            }
        }
        
        // Falls back to the nearest non-ignored enemy when no enemy is in range.
        if(favouriteEnemy == null)
        {
            favouriteEnemy = GetNearestEnemyExludingIgnoredOnes(enemies);
        }

        return favouriteEnemy;
    }

    public AbstractFighter GetNearestEnemyExludingIgnoredOnes(AbstractFighter[] _enemies)
    {
        // Filters into a new array, leaving the caller's array unchanged.
        _enemies = Array.FindAll(_enemies, x => !x.Ignore());
        AbstractFighter nearest = myGrid.GetNearestEnemy(myAbstractFighter, _enemies);

        return nearest;
    }
}
