using UnityEngine;

/// <summary>
/// An arena of the clan wars map. Its score is the arena's score in the war details: positive
/// while the player's clan leads it, negative while the enemy does.
/// </summary>
public class ClanWarsCapturePoint : MonoBehaviour
{
    [SerializeField]
    private int arenaIndex;

    public int ArenaIndex
    {
        get { return this.arenaIndex; }
    }

    public int Score
    {
        get
        {
            ClanWarsManager manager = ClanWarsManager.Instance;
            if (manager == null || manager.Details == null || manager.Details.extraData == null ||
                this.arenaIndex < 0 || this.arenaIndex >= manager.Details.extraData.arenas.Count)
            {
                return 0;
            }
            return manager.Details.extraData.arenas[this.arenaIndex].score;
        }
    }
}
