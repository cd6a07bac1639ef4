using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tutorial dialog panel. The last created instance is kept in Instance.
/// </summary>
public class TutorialPanel : MonoBehaviour
{
	public enum PanelTypes { CHARACTER_GENERAL, COMBAT_TEXT }

	static public TutorialPanel Instance { get; private set; }

	/// <summary>
	/// The text of the tips of the tutorial.
	/// </summary>
	public Text text;
	/// <summary>
	/// Image of the character.
	/// </summary>
	public Image[] characterImgs;
	public Text[] characterText;
	/// <summary>
	/// Button to close the text and go to the next stage of the tutorial.
	/// </summary>
	public RebornButton nextButton;
	public GameObject footer;
	int characterIndex = 0;

	/// <summary>
	/// Determines which sprite and text the panel will show.
	/// </summary>
	/// <param name="_key">Localization key of the text to show.</param>
	/// <param name="_charSprite">Sprite of the character to show.</param>
	public void Init(string _key, Sprite _charSprite = null)
	{
		// Hides every character and text before showing at most one pair. The text loop uses
		// characterImgs.Length, so characterText must be at least that long.
		for (int i = 0; i < characterImgs.Length; i++)
		{
			characterImgs[i].gameObject.SetActive(false);
		}

		for (int i = 0; i < characterImgs.Length; i++)
		{
			characterText[i].gameObject.SetActive(false);
		}


		bool found = false;
		// The match is by sprite name. With no match, no image is shown and characterIndex keeps
		// its value from the previous call.
		for (int i = 0; i < characterImgs.Length; i++)
		{
			if (_charSprite != null && characterImgs[i].sprite.name == _charSprite.name)
			{
				characterImgs[i].gameObject.SetActive(true);
				found = true;
				characterIndex = i;
				break;
			}

		}

		// A non-empty key shows the footer and the localized text. An empty or null key hides
		// both.
		if (!string.IsNullOrEmpty(_key))
		{
			if (footer != null)
				footer.gameObject.SetActive(true);

			if (characterText[characterIndex] != null)
			{
				characterText[characterIndex].gameObject.SetActive(true);
				characterText[characterIndex].text = RebornLocalization.Get(_key);
				characterText[characterIndex].ArabicFix();
			}
		}
		else
		{
			if (footer != null)
				footer.gameObject.SetActive(false);

			if (text != null)
				characterText[characterIndex].gameObject.SetActive(false);
		}
	}

	void Awake()
	{
		Instance = this;

		for (int i = 0; i < characterImgs.Length; i++)
		{
			characterImgs[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The click handler is attached only while the panel is enabled, so a hidden panel never ends
	/// the dialog.
	/// </summary>
	void OnEnable()
	{
		if (nextButton != null)
		{
			nextButton.OnClickEvent += EndDialog;
		}
	}

	void OnDisable()
	{
		if (nextButton != null)
		{
			nextButton.OnClickEvent -= EndDialog;
		}
	}

	void EndDialog(GameObject _source)
	{
		GameFSM.tutorialHelper.EndTutorialDialog();
	}
}
