using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;


public class ErrorMessageManager : MonoBehaviour {
	public string canvasTag = "HudCamera";
	public int maxInstances = 10;
	public ErrorMessage errorPrefab;
	public float windowHeightPercentPosY = 0.35f;
	public float animTime = 0.2f;
	public float lifeTime = 5.0f;
	public AudioClip errorClip;

	List<ErrorMessage> errorList = new List<ErrorMessage>();
	RectTransform canvasTr = null;
	private static ErrorMessageManager instance;

	#region Properties

	public static ErrorMessageManager Instance{
		get{
			// Looks in the cached field, then the scene, then the Resources prefab
			// "ErrorMessageManager"; returns null if none exist.
			if(!instance){
				// If no instance try to find the old one
				instance = FindObjectOfType<ErrorMessageManager>();
				if(!instance){
					// If no instance there, try to load from resources
					instance = Resources.Load<ErrorMessageManager>("ErrorMessageManager");
					if(instance){
						// If loaded from resource instantiate
						instance = Instantiate(instance);
					}
				}
			}
			return instance;
		}
	}
	#endregion

	#region Methods
	private void Awake() {
	}

	/// <summary>
	/// Clears the static, so the next access finds or loads a new instance.
	/// </summary>
	void OnDestroy(){
		instance = null;
	}

	/// <summary>
	/// Gets the Canvas.
	/// </summary>
	/// <returns>The canvas.</returns>
	RectTransform GetCanvas() {
		if(canvasTr == null) {
			// An object tagged canvasTag must exist on first use; the result is cached afterward.
			canvasTr = GameObject.FindGameObjectWithTag(canvasTag).transform as RectTransform;
		}

		return canvasTr;
	}

	/// <summary>
	/// Gets the available text.
	/// </summary>
	/// <returns>The available text.</returns>
	ErrorMessage GetAvailableText() {
		ErrorMessage tmp = null;

		foreach(ErrorMessage fm in errorList) {
			if(!fm.gameObject.activeSelf) {
				tmp = fm;
				break;
			}
		}

		// When the pool is full and every message is visible, the oldest is recycled.
		if(tmp == null && errorList.Count == maxInstances) {
			tmp = errorList[0];
			tmp.Hide();
		}

		if(tmp != null) {
			tmp.gameObject.SetActive(true);
			// Moved to the end so the list stays oldest first and index 0 is recycled next.
			errorList.Remove(tmp);
		} else {
			tmp = Instantiate(errorPrefab);
			tmp.transform.SetParent(GetCanvas(), false);
		}

		errorList.Add(tmp);

		return tmp;
	}

	/// <summary>
	/// Shows the error.
	/// </summary>
	/// <param name="_message">Message.</param>
	public void ShowError(string _message, bool _playSound = true) {
		ErrorMessage em = GetAvailableText();

		if(_playSound){
			SoundManager.Instance.Play2DSound(errorClip, SoundManager.SoundMangerAudiomixers.SFX);
		}

		em.Show(_message, GetCanvas().rect.height * windowHeightPercentPosY, animTime, lifeTime);

		// Each older visible message moves up by its rect height, making room for the new one.
		foreach(ErrorMessage f in errorList) {
			if(f != em && f.gameObject.activeSelf) {
				var rt = f.transform as RectTransform;
				rt.DOLocalMoveY(rt.localPosition.y + rt.rect.height, animTime)
					.SetId(rt)
					.SetEase(Ease.OutCubic);
			}
		}
	}

	/// <summary>
	/// Hides the messages but keeps them pooled for reuse.
	/// </summary>
	public void RemoveAll(){
		foreach(var f in errorList){
			f.Hide();
		}
	}
	#endregion
}
