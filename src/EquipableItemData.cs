/*
 * Per-instance state of an owned equipable: the base id and object path, plus forge level,
 * experience and a lock flag, with plain accessors over them.
 */
using System;
using UnityEngine;
using System.Security.Cryptography;

[Serializable]
public class EquipableItemData : GenericItemData
{
    public bool locked
    {
        get;
        set;
    }
        
    public int level;
    public int xp;

    public EquipableItemData() : base()
    {              
    }

    public EquipableItemData(string _objPath) : base(_objPath)
    {        
    }

    public bool IsSpecial()
    {
        return false;
    }

    /// <summary>
    /// level is stored zero-based. Passing true returns level + 1, the form that sell pricing uses;
    /// for example, a stored 2 gives 3.
    /// </summary>
    public int GetForgeLevel(bool _human = false)
    {
        if(_human)
        {
            return level + 1;
        }

        return level;
    }

    public int GetXpCurrentLevel()
    {
        return xp;
    }

    public void SetLevel(int _level)
    {
        level = _level;
    }

    public void SetExp(int _xp)
    {
        xp = _xp;
    }

    public void LockItem()
    {
        locked = true;
    }

    public void UnlockItem()
    {
        locked = false;
    }    
}
