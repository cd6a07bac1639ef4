/*
 * Holds season and override values plus server-time state, and prints them as one readable line
 * for logs. Whether a season is running is judged against the time supplied by TimeManager.
 */
using UnityEngine;
using System;

public class LiveData
{
	/// <summary>
	/// Starts at -1, as do prestigeOverride, localizationVersion and seasonIndex, until assigned.
	/// </summary>
	[SerializeField]
	public int fameOverride = -1;
	[SerializeField]
	public int prestigeOverride = -1;
	[SerializeField]
	public bool seasonsAutomated;
	[SerializeField]
	public bool quarantine;
	[SerializeField]
	public int localizationVersion = -1; 
    [SerializeField]
    public DateTime seasonEnd;
    [SerializeField]
    public int seasonIndex = -1; 
	public DateTime authenticateUTC;

	public bool serverTimeSet = false;

	public LiveData()
	{

	}

	public override string ToString ()
	{
		// localizationVersion is left out of this text, and authenticateUTC is printed day-first.
		return string.Format(
            "[LiveData]: fameOverride: {0}, prestigeOverride: {1}, seasonsAutomated: {2}, seasonEnd: {3}, SeasonIndex: {4}, Quarantine: {5}\nHas Server Time: {6}, Server time: {7}",
			fameOverride,
            prestigeOverride,
            seasonsAutomated,
            seasonEnd,
            seasonIndex,
            quarantine ? "<color=red><b>QUARANTINE!</b></color>" : "OK",
			serverTimeSet,
			authenticateUTC.ToString("dd/MM/yyyy HH:mm:ss"));
	}

    public DateTime GetSeasonExpirationDate ()
    {
        return seasonEnd;
    }

	public bool IsSeasonActive()
	{
		// Strict comparison, so at exactly seasonEnd the season already counts as ended.
		return TimeManager.Instance.GetServerTime () < seasonEnd;
	}
}
