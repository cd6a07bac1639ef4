/*
 * Shows a popup with one card per offered skill, each cloned from a template card, and plays an
 * animated hand-off when the player clicks one. Open builds the clones into skillInfoCopies and
 * wires each card's button to a shared click handler. The first click sets skillSelected, so later
 * clicks are ignored. It then runs a DOTween sequence that fades the other cards, centres the
 * chosen one and, if an anchor was given, flies a copy of its icon to that anchor. When the
 * sequence ends, the callback receives the skill and level, and Close destroys every clone.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using System;

public class SkillSelectionWindow : FENLAREXWindow
{
	/// <summary>
	/// Template card. It is switched on only while the clones are made, so each clone starts
	/// active, and it is hidden again at the end of Open.
	/// </summary>
	public SkillInfo originalSkillInfo;
	public AudioClip skillSelectedSound;
	public AudioClip openWindowSound;
	public CustomLocalization title;
	public Transform contentParent;

	private int skillLevel;
	private CanvasGroup canvasGroup;
	private Transform targetSkillAnchor;
	/// <summary>
	/// Latch set by the first click in this Open. Every card's handler returns early once it is
	/// true, so the animation and callback run at most once.
	/// </summary>
	private bool skillSelected;

	/// <summary>
	/// Filled by Open, read by SkillSelectedAnimation to fade the unchosen cards, and emptied by
	/// Close after each clone is destroyed.
	/// </summary>
	private List<SkillInfo> skillInfoCopies = new List<SkillInfo>();
	public bool IsOpen { get; private set;}

	public void Open(FighterData _fighter, int _skilllLevel, Action<SkillScriptableObject, int> _selectCallback, Transform _targetSkillAnchor, params SkillScriptableObject[] _skills)
	{
		Open ();
		gameObject.SetActive(true);
		IsOpen = true;
		skillLevel = _skilllLevel;
		targetSkillAnchor = _targetSkillAnchor;
		skillSelected = false;

		canvasGroup = GetComponent<CanvasGroup>();
		canvasGroup.alpha = 1;
		// From() plays the tween from 0 to the current alpha, so alpha is set to 1 first and the
		// window fades in over 0.35 s.
		canvasGroup.DOFade(0, 0.35f).From();

		contentParent.localScale = Vector3.one;
		// Same From() pattern: content grows from 0.6 to full scale over 0.4 s.
		contentParent.DOScale(Vector3.one * 0.6f, 0.4f).From();

		SoundManager.Instance.Play2DSound(openWindowSound, SoundManager.SoundMangerAudiomixers.UI_EFFECTS);

		originalSkillInfo.gameObject.SetActive(true);
		for (int i = 0; i < _skills.Length; ++i)
		{
			SkillScriptableObject skill = _skills[i];
			SkillInfo newCopy = Instantiate(originalSkillInfo);
			// Passing false keeps the template's local layout values under the same parent.
			newCopy.transform.SetParent(originalSkillInfo.transform.parent, false);
			newCopy.Initialize(skill, _skilllLevel);
			// newCopy is declared inside the loop, so each lambda captures its own card rather
			// than the last one.
			newCopy.selectButton.OnClickEvent += (GameObject _button) => {

				if (skillSelected)
				{
					return;
				}

				skillSelected = true;
				SkillSelectedAnimation(newCopy, _selectCallback);
				SoundManager.Instance.Play2DSound(skillSelectedSound, SoundManager.SoundMangerAudiomixers.UI_EFFECTS);
			};
			skillInfoCopies.Add (newCopy);

		}

		// The title is chosen from the first skill only: an ActiveSkillSO selects the active key,
		// and any other type selects the passive key.
		if (_skills[0] as ActiveSkillSO != null)
		{
			title.SetKey("_SELECT_SKILL_ACTIVE");
		}
		else
		{
			title.SetKey("_SELECT_SKILL_PASSIVE");
		}

		originalSkillInfo.gameObject.SetActive(false);
	}

	/// <summary>
	/// Timeline with an anchor: the other cards fade together (0.25 s), the chosen card moves to
	/// local zero (0.3 s), the real card fades (0.25 s), the window fades (0.3 s), then the icon
	/// copy moves and shrinks at once (0.3 s), for 1.4 s in total. Without an anchor it is 0.25 +
	/// 0.3 + 0.3 = 0.85 s.
	/// </summary>
	private void SkillSelectedAnimation(SkillInfo _selectedSkillInfo, Action<SkillScriptableObject, int> _selectCallback)
	{
		_selectedSkillInfo.selectButton.gameObject.SetActive(false);

		Sequence sequence = DOTween.Sequence();

		for (int i = 0; i < skillInfoCopies.Count; i++) 
		{
			SkillInfo skillCopy = skillInfoCopies[i];
			if (skillCopy != _selectedSkillInfo)
			{
				Tweener hideSkillAnim = skillCopy.GetComponent<CanvasGroup>().DOFade(0, 0.25f);
				// Joining onto a sequence that starts empty puts every fade at time 0, so they run
				// in parallel.
				sequence.Join(hideSkillAnim);
			}
		}
			
		sequence.AppendCallback(() => {});

		Tweener position = _selectedSkillInfo.transform.DOLocalMove(Vector3.zero, 0.3f);
		sequence.Append(position);

		Image selectedImageSkillCopy = null;
		if (targetSkillAnchor != null)
		{
			// The icon copy gets its own Canvas, sorted one order above the window, and a
			// CanvasGroup that ignores parent groups, so it stays visible while the window's
			// canvasGroup fades to 0.
			selectedImageSkillCopy = Instantiate(_selectedSkillInfo.skillImage);
			selectedImageSkillCopy.transform.SetParent(contentParent.parent, false);
			selectedImageSkillCopy.transform.SetAsLastSibling();
			selectedImageSkillCopy.transform.position = _selectedSkillInfo.transform.position;
			Canvas resultCanvasCopy = selectedImageSkillCopy.gameObject.AddComponent<Canvas>();
			resultCanvasCopy.overrideSorting = true;
			resultCanvasCopy.sortingLayerID = GetComponent<Canvas>().sortingLayerID;
			resultCanvasCopy.sortingOrder = GetComponent<Canvas>().sortingOrder + 1;
			resultCanvasCopy.gameObject.AddComponent<CanvasGroup>().ignoreParentGroups = true;

			// The copy stays hidden until hideReal starts. It then appears exactly over the real
			// icon, so the swap is not visible.
			selectedImageSkillCopy.gameObject.SetActive(false);

			Tweener hideReal = _selectedSkillInfo.GetComponent<CanvasGroup>().DOFade(0, 0.25f).OnStart(() =>
				{
					selectedImageSkillCopy.gameObject.SetActive(true);
					selectedImageSkillCopy.transform.position = _selectedSkillInfo.skillImage.transform.position;
				});
			sequence.Append(hideReal);

			Tweener hide2 = canvasGroup.DOFade(0, 0.3f).OnComplete (() =>
				{
					// Once the window has faded, the copy is moved under the window's parent so it
					// is not inside the object that Close deactivates.
					selectedImageSkillCopy.transform.SetParent(transform.parent, false);
					selectedImageSkillCopy.transform.SetAsLastSibling();
				});
			sequence.Append(hide2);

			// The anchor position is read now, when the sequence is built, not when the move
			// starts.
			Tweener move = selectedImageSkillCopy.transform.DOMove(targetSkillAnchor.transform.position, 0.3f);
			sequence.Append(move);

			Tweener zoomout = selectedImageSkillCopy.transform.DOScale(0.5f, 0.3f);
			sequence.Join(zoomout);
		}
		else
		{
			Tweener hide2 = canvasGroup.DOFade(0, 0.3f);
			sequence.Append(hide2);
		}

		sequence.Play();
		sequence.OnComplete(() =>
		{
			_selectCallback(_selectedSkillInfo.Skill, skillLevel);

			if (selectedImageSkillCopy != null)
			{
				// The icon copy outlives Close because it was reparented. It fades for 0.15 s and
				// is then destroyed.
				Tweener hide1 = selectedImageSkillCopy.DOFade(0, 0.15f).OnComplete (() =>
					{
						Destroy(selectedImageSkillCopy.gameObject);
					});
			}

			Close();
		});

	}

	/// <summary>
	/// Hides the window and destroys every clone, so the next Open starts with an empty list.
	/// </summary>
	public void Close()
	{
		Close (true);
		gameObject.SetActive(false);

		IsOpen = false;
		foreach (SkillInfo skillInfoCopy in skillInfoCopies)
		{
			Destroy(skillInfoCopy.gameObject);
		}

		skillInfoCopies.Clear ();
	}
}
