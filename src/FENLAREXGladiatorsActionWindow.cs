using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the windows listing gladiators for a building's action (healing, training): one entry
/// per gladiator the building can serve, with effects when an action starts or ends.
/// </summary>
public abstract class FENLAREXGladiatorsActionWindow : FENLAREXWindow
{
    public FENLAREXGladiatorActionInfo infoTemplate;
    public GameObject startParticles;
    public GameObject endParticles;
    public AudioClip startSound;
    public AudioClip endSound;

    public List<FENLAREXGladiatorActionInfo> gladiatorListInfo = new List<FENLAREXGladiatorActionInfo>();

    /// <summary>
    /// Raised once the entries are built.
    /// </summary>
    public event Action OnInitialize;

    protected Building building;

    /// <summary>
    /// Whether the gladiator gets an entry in this building's list.
    /// </summary>
    protected virtual bool IsListed(CityFighter _fighter)
    {
        return true;
    }

    public void Open(Building _building, CityFighter _highlightFighter, string _context)
    {
        this.building = _building;
        base.Open();
        EventTracker.Instance.UIInteraction("View", this.name, _context);
        this.ClearEntries();

        this.infoTemplate.gameObject.SetActive(true);
        foreach (CityFighter fighter in CityManager.Instance.GetAllFighters())
        {
            if (!this.IsListed(fighter))
            {
                continue;
            }
            FENLAREXGladiatorActionInfo info = Instantiate(this.infoTemplate, this.infoTemplate.transform.parent, false);
            info.Initialize(fighter, _building, this);
            // The highlighted gladiator is listed first.
            if (fighter == _highlightFighter)
            {
                info.transform.SetAsFirstSibling();
                this.gladiatorListInfo.Insert(0, info);
            }
            else
            {
                this.gladiatorListInfo.Add(info);
            }
        }
        this.infoTemplate.gameObject.SetActive(false);

        if (this.OnInitialize != null)
        {
            this.OnInitialize();
        }
    }

    /// <summary>
    /// A task of one of the listed gladiators started or ended: every entry is refreshed.
    /// </summary>
    public virtual void TaskStatusChanged()
    {
        foreach (FENLAREXGladiatorActionInfo info in this.gladiatorListInfo)
        {
            info.UpdateStatus();
        }
    }

    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);
        this.ClearEntries();
    }

    private void ClearEntries()
    {
        foreach (FENLAREXGladiatorActionInfo info in this.gladiatorListInfo)
        {
            info.Remove();
            Destroy(info.gameObject);
        }
        this.gladiatorListInfo.Clear();
    }
}
