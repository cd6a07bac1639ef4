using UnityEngine;
using System;
using System.Collections.Generic;
public class UserAnalyticsData
{
    //User Analytics
    public Dictionary<string, DateTime> fightersLevelUpDate = new Dictionary<string, DateTime>(); /*!< Variable to store the level up date for each fighter of the player */
    /// <summary>
    /// Set once when the object is created, so it measures from creation to level-up.
    /// </summary>
    public DateTime levelUpTime = DateTime.UtcNow; /*!< Variable to calculate the time from login to level up */

    public bool FirstPurchaseDate { get; set; } /*!< Flag used to determine when the first purchase is done */
    public string LatestBoughtProductId { get; set; } /*!< Variable to store the latest bought product id */

    public bool firstActionAfterTutorial; /*!< Flag that indicates if it is the first action after the tutorial is finished */
    public bool recentPurchase; /*!< Flag that indicates whether there was a recent purchase */
    public int numCombats; /*!< Variable to store the amount of combats */
    public Dictionary<string, DateTime> tutorialStepDate = new Dictionary<string, DateTime>(); /*!< Variable to store a list of tutorial steps with their date */

    /// <summary>
    /// Keeps only the latest level-up date per fighter id; a repeat level-up overwrites the earlier
    /// one.
    /// </summary>
    public void RegisterFighterLevelUpDate(FighterData _fighter)
    {
        if (!fightersLevelUpDate.ContainsKey(_fighter.id))
        {
            fightersLevelUpDate.Add(_fighter.id, DateTime.UtcNow);
        }
        else
        {
            fightersLevelUpDate[_fighter.id] = DateTime.UtcNow;
        }
    }

    /// <summary>
    /// One-shot read: returns true at most once per setting of the flag, then clears it, so a
    /// second caller gets false.
    /// </summary>
    public bool ConsumeFirstActionAfterTutorial()
    {
        if (firstActionAfterTutorial)
        {
            firstActionAfterTutorial = false;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same one-shot pattern as ConsumeFirstActionAfterTutorial.
    /// </summary>
    public bool ConsumeRecentPurchase()
    {
        if (recentPurchase)
        {
            recentPurchase = false;
            return true;
        }
        return false;
    }
}
