/*
 * Text-entry popup. Open fades and scales the window in, sets the title, initial text and
 * character limit, and registers an end-edit listener. That listener passes the text through the
 * optional validator and copies it into the given labels. The OK button closes the window. Close
 * removes the listeners, hides the window and raises OnWriteNameEnd with the field's text.
 * OpenForPassword reuses Open with an empty field, a limit of 90 and no labels, then switches the
 * field to password input.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class WriteTextWindow : FENLAREXWindow
{
	public delegate string TextValidator(string _textToValidate);

	public InputField inputText;
	public RebornButton okButton;
	public Text title;
	public Transform contentParent;

	static private readonly string PASSWORD_TITLE_KEY = "ENTER_PASSWORD";

	private Text[] textsToModify;
	private CanvasGroup canvasGroup;

	public bool IsOpen { get; private set; }

	protected override void OnDisable ()
	{
		base.OnDisable ();

		// Close deactivates the game object, which triggers this unsubscribe, so a later Open does
		// not add a second OK handler.
		okButton.OnClickEvent -= HandleOnClickEvent;
	}

	public delegate void WriteNameEndHandler(string _newName);

	public event WriteNameEndHandler OnWriteNameEnd;

	/// <summary>
	/// _textsToModify get the validator's result (or the raw text when no validator is given) when
	/// editing ends.
	/// </summary>
	public void Open(string _initialTex, string _titleKey, int _charactersLimit, TextValidator _textValidator, params Text[] _textsToModify)
	{
		Open ();

		canvasGroup = GetComponent<CanvasGroup>();
		canvasGroup.alpha = 1;
		canvasGroup.DOFade(0, 0.35f).From();

		contentParent.localScale = Vector3.one;
		contentParent.DOScale(Vector3.one * 0.6f, 0.4f).From();

		inputText.inputType = InputField.InputType.Standard;
		title.text = RebornLocalization.Get(_titleKey);
		title.ArabicFix ();

		textsToModify = _textsToModify;
		inputText.text = _initialTex;
		inputText.characterLimit = _charactersLimit;

		inputText.ActivateInputField();

		ColorBlock cb = inputText.colors;
		// In Arabic mode a multiplier of 0 scales the field's transition tints to zero. Otherwise
		// 1 leaves them unchanged.
		cb.colorMultiplier = LocalizationManager.getInstance().ItsArabicMode.ItsArabic ? 0 : 1;

		inputText.colors = cb;

		// A new listener is added on every Open. Close removes all of them, so only the current
		// Open's validator and labels are used.
		inputText.onEndEdit.AddListener ((string newText)=>{
			string validatedText = newText;
			if (_textValidator != null)
			{
					validatedText = _textValidator(newText);
					// The field keeps the validated text, so OnWriteNameEnd hands on what the labels show.
					inputText.text = validatedText;
			}

			foreach (Text textToModify in textsToModify)
			{
					textToModify.text = validatedText;
					textToModify.ArabicFix();
			}
		});

		okButton.OnClickEvent += HandleOnClickEvent;

		IsOpen = true;
	}

	public void OpenForPassword()
	{
		Open ();

		Open (string.Empty, PASSWORD_TITLE_KEY, 90, null, new Text[0]);

		// Set after Open because Open always resets the field to Standard.
		inputText.inputType = InputField.InputType.Password;
	}

	private void HandleOnClickEvent(GameObject _source)
	{
		Close (true);
	}

	public override void Close (bool _withAnimation = true)
	{
		base.Close (true);
		// Listeners are removed before the event is raised, so reading inputText.text below cannot
		// trigger validation or label updates again.
		inputText.onEndEdit.RemoveAllListeners ();

		gameObject.SetActive (false);

		if (OnWriteNameEnd != null)
		{
			OnWriteNameEnd (inputText.text);
		}

		IsOpen = false;
	}
}
