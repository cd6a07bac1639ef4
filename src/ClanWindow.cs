/*
 * Fills the clan building window on opening: the current clan's name, or a "no clan" text, and its
 * first active orb donation with the donation's bonus type and remaining time.
 */
using UnityEngine.UI;

/// <summary>
/// The clan building's window: the clan, the orb donation bonuses running and their time left.
/// </summary>
public class ClanWindow : FENLAREXWindow
{
    public Text clanNameText;
    public Text donationText;

    public void Open(Building _building)
    {
        ClanBuilding clanBuilding = _building as ClanBuilding;
        this.clanNameText.text = (Clan.Current != null) ? Clan.Current.teamName : RebornLocalization.Get("NO_CLAN");
        this.clanNameText.ArabicFix();

        // Only the first active donation is shown; when there is none, the no-donation text
        // replaces it.
        BonusData donation = clanBuilding.GetFirstActiveDonation();
        if (donation != null)
        {
            float seconds = (float)clanBuilding.GetBonusRemainingSeconds(donation);
            this.donationText.text = RebornLocalization.Get("CLAN_ORB_ACTIVE", donation.bonusType.ToString()) + " " + Reborn.TaskManaging.Task<TaskTypes>.GetFormatedDate(seconds);
        }
        else
        {
            this.donationText.text = RebornLocalization.Get("CLAN_NO_DONATION_ACTIVE");
        }
        this.donationText.ArabicFix();
        base.Open();
    }
}
