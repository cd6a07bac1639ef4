/*
 * Asset holding a table of FighterManager.UnlockInfo entries.
 */
using UnityEngine;

public class UnlocksTableSO : ScriptableObject
{
   public FighterManager.UnlockInfo[] unlocks;
}
