/*
 * Achievement window that, on Open, fills a grid with one cloned row per basic-category mission,
 * and on Close destroys those clones.
 */
using System.Collections.Generic;
using UnityEngine;

public class FENLAREXAchievementWindow : FENLAREXWindow
{
	public FENLAREXAchievementInfo predeterminateAchievement;

	private List<NorrizaMission> achievements;

	private Transform gridAchievement;

	private List<FENLAREXAchievementInfo> achievementsInfo;

	public override void Open()
	{
		base.Open();
		// The template row's own parent serves as the grid, so the clones sit beside it.
		this.gridAchievement = this.predeterminateAchievement.transform.parent;
		this.achievementsInfo = new List<FENLAREXAchievementInfo>();
		this.achievements = NorrizaMissionManager.Instance.GetListByCategory(NorrizaMission.GLOBAL_DIFFICULTY.BASIC, new string[0]);
		foreach (NorrizaMission achievement in this.achievements)
		{
			// Clones are made before the template is hidden. Instantiate copies its active state,
			// which is why Close shows the template again before the next Open.
			GameObject gameObject = Object.Instantiate(this.predeterminateAchievement.gameObject);
			gameObject.transform.SetParent(this.gridAchievement, false);
			gameObject.GetComponent<FENLAREXAchievementInfo>().Initialize(achievement);
			this.achievementsInfo.Add(gameObject.GetComponent<FENLAREXAchievementInfo>());
		}
		this.predeterminateAchievement.gameObject.SetActive(false);
	}

	public override void Close(bool _withAnimation = true)
	{
		base.Close(_withAnimation);
		while (this.achievementsInfo.Count > 0)
		{
			// Destroy takes effect at the end of the frame, but each clone leaves the list at
			// once, so the loop ends after one pass over the rows.
			Object.Destroy(this.achievementsInfo[0].gameObject);
			this.achievementsInfo.RemoveAt(0);
		}
		this.predeterminateAchievement.gameObject.SetActive(true);
	}
}
