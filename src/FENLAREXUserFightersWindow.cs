/*
 * Rebuilds the gladiator list on every Open. It logs a view interaction with the caller's context,
 * clears previous entries, clones the info template for each city fighter and raises OnInitialize
 * once all entries exist. The highlighted fighter's entry is moved to the top both in the layout
 * and in gladiatorsInfoArray, so index 0 matches the first row shown. FindGladiator searches these
 * entries, so it finds fighters only while the window is open, since Close destroys them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The gladiator residence's window: every gladiator of the city, the highlighted one first.
/// </summary>
public class FENLAREXUserFightersWindow : FENLAREXWindow
{
    public AvailableGladiatorInfo infoTemplate;

    public List<AvailableGladiatorInfo> gladiatorsInfoArray = new List<AvailableGladiatorInfo>();

    /// <summary>
    /// Raised once the entries are built.
    /// </summary>
    public event Action OnInitialize;

    public void Open(Building _building, CityFighter _highlightFighter, string _context)
    {
        base.Open();
        EventTracker.Instance.UIInteraction("View", this.name, _context);
        this.ClearEntries();

        this.infoTemplate.gameObject.SetActive(true);
        foreach (CityFighter fighter in CityManager.Instance.GetAllFighters())
        {
            AvailableGladiatorInfo info = Instantiate(this.infoTemplate, this.infoTemplate.transform.parent, false);
            info.Initialize(fighter);
            // If _highlightFighter is null or not among the city's fighters, nothing moves and the
            // order is that of GetAllFighters.
            if (fighter == _highlightFighter)
            {
                info.transform.SetAsFirstSibling();
                // Inserting at 0 keeps the list order equal to the sibling order after
                // SetAsFirstSibling.
                this.gladiatorsInfoArray.Insert(0, info);
            }
            else
            {
                this.gladiatorsInfoArray.Add(info);
            }
        }
        this.infoTemplate.gameObject.SetActive(false);

        if (this.OnInitialize != null)
        {
            this.OnInitialize();
        }
    }

    public AvailableGladiatorInfo FindGladiator(CityFighter _fighter)
    {
        // Returns null when no entry shows the given fighter, including after Close.
        return this.gladiatorsInfoArray.Find(x => x.fighter == _fighter);
    }

    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);
        this.ClearEntries();
    }

    private void ClearEntries()
    {
        foreach (AvailableGladiatorInfo info in this.gladiatorsInfoArray)
        {
            Destroy(info.gameObject);
        }
        this.gladiatorsInfoArray.Clear();
    }
}
