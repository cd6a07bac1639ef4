/*
 * A boss name banner that starts hidden. Open shows it, sets the name and tweens the scale from
 * twice its current value down to it. A 2D sound plays once the tween completes.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class BossPresentation : MonoBehaviour {

	public Transform parent;
	public Text bossName;
	public AudioClip soundClip;

	public float animationTime = 0.3f;
	public Ease easeType = Ease.OutCubic;

	void Awake()
	{ 
		gameObject.SetActive(false);
	}

	public  void Open( string _bossName)
	{
		gameObject.SetActive(true);

		bossName.text = _bossName;
		bossName.ArabicFix ();
		parent.transform.DOScale(parent.transform.localScale * 2, animationTime).From().SetEase(easeType).OnComplete(delegate() {
			SoundManager.Instance.Play2DSound(soundClip, SoundManager.SoundMangerAudiomixers.Audio_mixer_gameplay);
		});	


	}


	public void Close()
	{
		gameObject.SetActive(false);
	}



}
