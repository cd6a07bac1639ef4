/*
 * Shows one mission as an achievement row with title, description, progress bar, stars, reward and
 * a reclaim button. Initialize fills the row and hooks the mission's unlock event and the button.
 * Refresh then picks one of three states from the mission's last pending reward and its
 * completion. Reclaiming applies that reward and refreshes again, so the row walks through any
 * pending rewards one click at a time.
 */
using UnityEngine;
using UnityEngine.UI;

public class FENLAREXAchievementInfo : MonoBehaviour
{
	public Transform goIncomplete;

	public Transform goComplete;

	public Image[] stars;

	public Color colorEnable;

	public Color colorDisable;

	public Image shine;

	public RebornButton btnReclaim;

	public Slider sliderHowMany;

	public Text howMany;

	public Text revenue;

	public Text title;

	public Text desc;

	/// <summary>
	/// Set by Initialize and read by every other method, so Initialize must run before Refresh,
	/// SetStars, UpdateTexts or a reclaim click.
	/// </summary>
	private NorrizaMission myMission;

	private States states;

	public void Initialize(NorrizaMission _mision)
	{
		this.myMission = _mision;
		this.title.text = RebornLocalization.Get(_mision.titleKey);
		this.title.ArabicFix();
		this.SetStars(_mision);
		this.UpdateTexts();
		// When the current difficulty is already completed, the row goes straight to the complete
		// look. Otherwise it waits for the mission's unlock event, which OnDisable removes.
		if (_mision.IsCompleted(_mision.GetCurrentDifficulty()))
		{
			this.MisionComplete(_mision);
		}
		else
		{
			_mision.MissionUnlockedEvent += this.MisionComplete;
		}
		// Refresh runs after UpdateTexts, so when a reward is pending its quantity replaces the
		// revenue text taken from the current difficulty.
		this.Refresh();
		this.btnReclaim.OnClickEvent += this.OnReclaim;
	}

	public void OnDisable()
	{
		if (this.myMission != null)
		{
			this.myMission.MissionUnlockedEvent -= this.MisionComplete;
		}
	}

	private void MisionComplete(NorrizaMission _mission)
	{
		this.SetStars(_mission);
		this.setState(States.complete);
	}

	private void OnReclaim(GameObject _source)
	{
		// -1 means no reward is pending. After one is applied, Refresh checks again and keeps the
		// complete state while another is still pending.
		int lastPendingReward = this.myMission.GetLastPendingReward();
		if (lastPendingReward != -1)
		{
			this.myMission.ApplyReward(lastPendingReward);
		}
		this.Refresh();
	}

	private void Refresh()
	{
		// Order of checks: a pending reward wins over full completion, and only a mission with
		// neither goes back to the incomplete state.
		int lastPendingReward = this.myMission.GetLastPendingReward();
		if (lastPendingReward != -1)
		{
			this.revenue.text = this.myMission.GetRewardAt(lastPendingReward).quantity.ToString();
			this.MisionComplete(this.myMission);
		}
		else if (this.myMission.IsCompleted())
		{
			this.setState(States.totallyComplete);
		}
		else
		{
			this.setState(States.incomplete);
		}
	}

	private void SetStars(NorrizaMission _mission)
	{
		int lastPendingReward = this.myMission.GetLastPendingReward();
		// Stars are only switched on here, never back to colorDisable. If the level below the
		// current difficulty is completed, every star below it lights: with current difficulty 2
		// and level 1 completed, stars 0 and 1 light. The star at the pending reward's index
		// lights too.
		for (int i = 0; i < _mission.GetMaxDifficulty() + 1; i++)
		{
			if (lastPendingReward >= 0)
			{
				this.stars[lastPendingReward].color = this.colorEnable;
			}
			if (this.myMission.IsCompleted(_mission.GetCurrentDifficulty() - 1) && i < _mission.GetCurrentDifficulty())
			{
				this.stars[i].color = this.colorEnable;
			}
		}
	}

	private void setState(States _state)
	{
		if (_state == States.complete)
		{
			this.sliderHowMany.value = 1f;
			this.sliderHowMany.gameObject.SetActive(false);
			this.howMany.gameObject.SetActive(false);
			this.btnReclaim.gameObject.SetActive(true);
			this.shine.gameObject.SetActive(true);
		}
		else if (_state == States.incomplete)
		{
			this.sliderHowMany.gameObject.SetActive(true);
			this.howMany.gameObject.SetActive(true);
			this.shine.gameObject.SetActive(false);
			this.btnReclaim.gameObject.SetActive(false);
			this.UpdateTexts();
		}
		else
		{
			// totallyComplete only swaps the complete and incomplete containers. The slider,
			// counter and button keep whatever the last state set.
			this.goComplete.gameObject.SetActive(true);
			this.goIncomplete.gameObject.SetActive(false);
		}
	}

	private void UpdateTexts()
	{
		int currentDifficulty = this.myMission.GetCurrentDifficulty();
		float targetQuantity = this.myMission.GetTargetQuantity(currentDifficulty);
		this.desc.text = RebornLocalization.Get(this.myMission.descriptionKey, targetQuantity.ToString());
		this.desc.ArabicFix();
		// Builds the counter as current/target, for example 3/10. The slider takes the mission's
		// own progress value.
		this.howMany.text = this.myMission.GetCurrentQuantity() + "/" + targetQuantity;
		this.sliderHowMany.value = this.myMission.GetProgress();
		this.revenue.text = this.myMission.GetRewardAt(currentDifficulty).quantity.ToString();
	}

	private enum States
	{
		incomplete,
		complete,
		totallyComplete
	}
}
