/*
 * Holds the tunable weights NewFighterAI uses to score candidate cells, and each fighter
 * references separate tables for attacking and fleeing. Positive fields raise a cell's score and
 * the negative defaults lower it. Depending on the field, a weight is added per enemy, per
 * neighbouring cell, or scaled by a ratio.
 */
using UnityEngine;

public class AIWeightsTableSO : ScriptableObject
{
    [Header("Positive Weights")]
    [Tooltip("Weight added based on distance to enemies, nearest is better")]
    public float distanceToEnemy=100f;
    [Tooltip("We add this weight foreach enemy i can attack")]
    public float canAttack=200f;
    [Tooltip("We add this weight foreach enemy i can attack in this back")]
    public float canBackstab = 500f;
    [Tooltip("We add this weight to each cell based on how near is from a backstap cell")]
    public float nearBackstap = 50f;

    [Space(10)]
    [Header("Enemy Weights")]
    [Tooltip("Add this weight based on enemies life. Less is better")]
    public float enemyLife=100f;
    [Tooltip("Add this weight if enemy is stuned. Use positive values to attack stunne denemies or negative ones in other case")]
    public float stunned=-100f;
    [Tooltip("Add this weight if enemy is in the ground. Use positive values to attack enemies in the ground or negative ones in other case")]
    public float ground=100f;

    [Space(10)]
    [Header("Negative Weights")]
    [Tooltip("Add this weight foreach enemy that can attack me in the evaluated position")]
    public float canBeAttacked = -150f;
    [Tooltip("Add this weight foreach enemy that can backstab me")]
    public float canBeBackstabed = -150f;
    [Tooltip("Add this weight if the evaluated cell is below my attack range. Only applied for units with attack range > 1")]
    public float notInPerfectRange = -200f;
    /// <summary>
    /// Scaled by the cell's distance from the grid origin divided by the grid's maximum distance.
    /// </summary>
    [Tooltip("Cells near center are better")]
    public float distanceToCenter = -50;
    [Tooltip("Cells near walls are worse. Added foreach neighbour cell which is a wall.")]
    public float nearAWall=-100f;
    [Tooltip("Cells near traps are worse. Added foreach neighbour cell which is a trap.")]
    public float nearATrap = -30f;

}
