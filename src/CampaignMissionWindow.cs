/*
 * Fills the info window for a campaign mission. The title comes from the match's title key, or
 * else from a localized mission label plus the one-based global index. The stars and flag follow
 * the saved result's star count. The difficulty buttons are wired so that a click re-selects a
 * difficulty and rebuilds the snapshot. Setup subscribes the handler on each call and Close
 * removes it, so every Setup needs a matching Close or clicks fire the handler more than once.
 */
using UnityEngine;
using UnityEngine.UI;

public class CampaignMissionWindow : MissionInfoWindow {
	public Text normalBaseLvlTxt;

	public MissionWindowDifficulty[] difficultyButtons;

	public override bool Setup(MapMission _mission) {
		bool setup = base.Setup(_mission);

		// The cast throws if the mission's match is not a CampaignMatch, and the uiBtn casts below
		// need a CampaignMissionButton.
		CampaignMatch match = (CampaignMatch) _mission.mission;

		if (match.missionTitleKey != null && !string.IsNullOrEmpty(match.missionTitleKey))
		{
			levelNameTxt.text = RebornLocalization.Get(match.missionTitleKey);
			levelNameTxt.ArabicFix();
		}
		else 
		{
		// GlobalMissionIndex is zero-based, so index 4 is shown as mission 5.
		int missionNumber = ((CampaignMissionButton) _mission.uiBtn).GlobalMissionIndex + 1;
		levelNameTxt.text = string.Format("{0} {1}", RebornLocalization.Get("_MISSION"), missionNumber);
		levelNameTxt.ArabicFix();
		}

		normalBaseLvlTxt.text = (((CampaignMissionButton)_mission.uiBtn).GlobalMissionIndex + 1).ToString() ;

		int stars = SetStars(match);

		SetFlags(stars);
		

		for (int i = 0; i < difficultyButtons.Length; i++) {
			difficultyButtons[i].Initialize(match);
			difficultyButtons[i].OnDifficultyClicked += DifficultyButtonHandler;
		}

		if(match.GetResultsData() != null)
		{
			int difficulty = match.GetResultsData().stars;
			// The earned star count is reused as a difficulty value; three stars (one past EPIC)
			// are lowered one step, so a three-star result opens on EPIC.
			if(difficulty == (int)MatchDifficulties.EPIC + 1)
			{
				difficulty--;
			}
			ChangeDifficultyAndRegenerateSnapshot((MatchDifficulties)difficulty);
		}
		return setup;
	}

	public override void Close (bool _withAnimation)
	{
		base.Close (_withAnimation);

		for (int i = 0; i < difficultyButtons.Length; i++) {
			difficultyButtons[i].OnDifficultyClicked -= DifficultyButtonHandler;
		}
	}

		protected void DifficultyButtonHandler(MatchDifficulties _difficulty) {
			EventTracker.Instance.UIInteraction("Button", "Difficulty", "Mission");
			ChangeDifficultyAndRegenerateSnapshot(_difficulty);
		}

		/// <summary>
		/// The base class applies the change first; then only the button whose difficulty matches
		/// is selected and every other one is unselected.
		/// </summary>
		protected override void ChangeDifficultyAndRegenerateSnapshot(MatchDifficulties _difficulty) {
			
			base.ChangeDifficultyAndRegenerateSnapshot(_difficulty);
			
			foreach (MissionWindowDifficulty btn in difficultyButtons) {
				if(_difficulty != btn.difficulty) {
					btn.Unselect();
				} else {
					btn.Select();
				}
			}
			
		}

		protected override MatchSnapshot GenerateMatchSnapshot(MatchDifficulties _difficulty) {
			
			CampaignMatch match = (CampaignMatch) selectedMission.mission;
			MatchSnapshot snapshot = MatchsFactory.Instance.GenerateMatchSnapshot(match, selectedDifficulty, true);

			return snapshot;
		}

		/// <summary>
		/// Hides all three star images, then shows the first N, where N is the saved result's star
		/// count (0 with no result), and returns N. N is expected to be 0 to 3 to fit the three
		/// slots.
		/// </summary>
		int SetStars(CampaignMatch match)
		{
			int result = 0;
			
			for (int i = 0; i < 3; i++)
			{
				stars[i].gameObject.SetActive(false);
			}
			if(match.GetResultsData() != null)
			{
				result = match.GetResultsData().stars;
			}
			for (int i = 0; i < result; i++) 
			{
				stars[i].gameObject.SetActive(true);
			}
			return result;
		}

		/// <summary>
		/// Star count picks the flag: 0 uses flags[0], 1 and 2 share flags[1], and 3 uses flags[2].
		/// Any other count leaves the sprite as it was.
		/// </summary>
		void SetFlags(int stars)
		{
			switch ( stars){
				case 0: flagImage.sprite = flags[0];
				break;
				case 1: flagImage.sprite = flags[1];
				break;
				case 2: flagImage.sprite = flags[1];
				break;
				case 3: flagImage.sprite = flags[2];
				break;
			}
		}
}
