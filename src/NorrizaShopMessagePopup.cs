/*
 * Base shop message popup: Open activates it and shows the localized message, and subclasses
 * implement Close and call Hide when done. A null or empty message leaves the previous text.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class NorrizaShopMessagePopup : MonoBehaviour
{
	public Text messageText;

	public virtual void Open(string _message)
	{
		gameObject.SetActive(true);
		LocalizeMessage(_message);
	}

	public abstract void Close(string _message, float _delay);
	
	protected void Hide()
	{
		gameObject.SetActive(false);
	}

	protected void LocalizeMessage(string _message)
	{
		if(!string.IsNullOrEmpty(_message))
		{
			messageText.text = RebornLocalization.Get(_message);
			messageText.ArabicFix();
		}
	}

}
