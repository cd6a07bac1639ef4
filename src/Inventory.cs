using System;
using System.Collections.Generic;

/// <summary>
/// Items kept in a fixed number of slots (standardInventory, null = free slot) plus an overflow
/// list for items received while every slot is taken.
/// </summary>
[Serializable]
public class Inventory<T> where T : class
{
    public List<T> standardInventory = new List<T>();
    public List<T> overflowInventory = new List<T>();

    public Inventory()
    {
    }

    /// <summary>
    /// Sets the number of slots; items beyond a smaller capacity move to the overflow list unless
    /// _keepItems is false, in which case all items are dropped.
    /// </summary>
    public void Init(int _capacity, bool _keepItems)
    {
        List<T> items = _keepItems ? this.GetAllItems(true) : new List<T>();
        this.standardInventory = new List<T>();
        this.overflowInventory = new List<T>();
        for (int i = 0; i < _capacity; i++)
        {
            this.standardInventory.Add(null);
        }
        foreach (T item in items)
        {
            this.AddItem(item);
        }
    }

    /// <summary>
    /// Grows the slots to _capacity (never shrinks); overflow items move into the new slots.
    /// </summary>
    public void EnsureCapacity(int _capacity)
    {
        while (this.standardInventory.Count < _capacity)
        {
            this.standardInventory.Add(null);
        }
        List<T> overflow = this.overflowInventory;
        this.overflowInventory = new List<T>();
        foreach (T item in overflow)
        {
            this.AddItem(item);
        }
    }

    public void AddItem(T _item)
    {
        if (_item == null)
        {
            return;
        }
        int free = this.standardInventory.IndexOf(null);
        if (free >= 0)
        {
            this.standardInventory[free] = _item;
        }
        else
        {
            this.overflowInventory.Add(_item);
        }
    }

    /// <summary>
    /// A slot freed by the removal takes the first item waiting in the overflow list.
    /// </summary>
    public bool RemoveItem(T _item)
    {
        int index = this.standardInventory.IndexOf(_item);
        if (index >= 0)
        {
            this.standardInventory[index] = null;
            if (this.overflowInventory.Count > 0)
            {
                this.standardInventory[index] = this.overflowInventory[0];
                this.overflowInventory.RemoveAt(0);
            }
            return true;
        }
        return this.overflowInventory.Remove(_item);
    }

    public T FindItem(Predicate<T> _match)
    {
        foreach (T item in this.GetAllItems(true))
        {
            if (_match(item))
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// The items in the slots, and with _includeOverflow those waiting for a free slot too.
    /// </summary>
    public List<T> GetAllItems(bool _includeOverflow = true)
    {
        List<T> result = new List<T>();
        if (this.standardInventory != null)
        {
            foreach (T item in this.standardInventory)
            {
                if (item != null)
                {
                    result.Add(item);
                }
            }
        }
        if (_includeOverflow && this.overflowInventory != null)
        {
            result.AddRange(this.overflowInventory);
        }
        return result;
    }

    /// <summary>
    /// True when _count free slots are left (every slot takes any slot type).
    /// </summary>
    public bool HasEnoughSpace(SlotType _slotType, int _count)
    {
        int free = 0;
        foreach (T item in this.standardInventory)
        {
            if (item == null)
            {
                free++;
            }
        }
        return free - this.overflowInventory.Count >= _count;
    }
}
