using UnityEngine;

/// <summary>
/// A spawn point of a map path for a random challenge or a single-player event building. It is
/// free while no snapshot is placed on it (its mission is then the snapshot's challenge); Reset
/// frees it again after a removal.
/// </summary>
public class RandomMapMission : MapMission
{
    private Vector3 originalScale = Vector3.one;

    /// <summary>
    /// Number of the challenge among the ones generated together (zero based).
    /// </summary>
    public int MissionIndex { get; private set; }

    public RandomMatchSnapshot RandomMatchSnapshot { get; private set; }

    private void Awake()
    {
        this.originalScale = this.transform.localScale;
    }

    public void SetRandomMatchSnapshot(RandomMatchSnapshot _snapshot, int _missionIndex)
    {
        this.RandomMatchSnapshot = _snapshot;
        this.MissionIndex = _missionIndex;
        this.isAvailable = _snapshot != null;
        // The match played here is the challenge the snapshot was made from.
        this.mission = _snapshot != null ? _snapshot.LoadBaseMatch<BaseMatch>() : null;
    }

    public bool ItsFree()
    {
        return this.RandomMatchSnapshot == null;
    }

    /// <summary>
    /// Id of the path this point belongs to.
    /// </summary>
    public string GetPathname()
    {
        MissionPath path = this.GetComponentInParent<MissionPath>();
        return path != null ? path.id : null;
    }

    /// <summary>
    /// Frees the point: drops its snapshot and button and undoes the removal shrink.
    /// </summary>
    public void Reset()
    {
        if (this.uiBtn != null)
        {
            Destroy(this.uiBtn.gameObject);
            this.uiBtn = null;
        }
        this.RandomMatchSnapshot = null;
        this.mission = null;
        this.MissionIndex = 0;
        this.isAvailable = false;
        this.transform.localScale = this.originalScale;
    }
}
