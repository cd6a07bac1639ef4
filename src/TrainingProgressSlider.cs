/*
 * Shows a fighter's training level on two sliders. Initialize shows the front slider only when
 * training is above 0 and the back slider only when training loss is near, then animates them.
 * When loss is near, the back slider moves to the training value, then the effects fire and the
 * front slider drops to one less. With training 3, the back slider shows 3 and the front shows 2,
 * marking the level at risk. Otherwise the front slider moves to the training value, over 0.5 s or
 * at once, and the effects play immediately.
 */
using UnityEngine;
using DG.Tweening;

public class TrainingProgressSlider : MonoBehaviour 
{
	public UnityEngine.UI.Slider trainFrontSlider;
	public UnityEngine.UI.Slider trainBackSlider;

	private DG.Tweening.Sequence trainingBars;
	
	void Awake()
	{
		// A first sequence is made here; each loss-near call starts a new one before appending.
		trainingBars = DG.Tweening.DOTween.Sequence ();
	}

	public void Initialize(CityFighter _fighter, bool animation = false, DG.Tweening.Ease animationEase = DG.Tweening.Ease.InExpo, GameObject particles = null, AudioClip sound = null)
	{
		trainFrontSlider.gameObject.SetActive(_fighter.Data.training > 0);
		bool trainingLossnear = _fighter.IsTrainingLossNear ();
		trainBackSlider.gameObject.SetActive(trainingLossnear);
		BarsAnimation (_fighter, trainingLossnear, animation, animationEase, particles, sound);
	}

	public void BarsAnimation(CityFighter _fighter, bool traininglossNear, bool animation, DG.Tweening.Ease animationEase, GameObject particles = null, AudioClip sound = null)
	{
		if(traininglossNear)
		{
			trainingBars = DG.Tweening.DOTween.Sequence ();
			if(trainingBars != null)
			{
				// The back slider tweens over 0.5 s. The callback sits at the end of that tween,
				// and Join starts the front slider's 0.5 s tween at that same moment.
				trainingBars.Append(trainBackSlider.DOValue(_fighter.Data.training, 0.5f, false).SetEase(animationEase))
				.AppendCallback(() =>
				{
					if(sound != null)
					{
						SoundManager.Instance.Play2DSound(sound, SoundManager.SoundMangerAudiomixers.FEEDBACK);
					}
					
					if(particles != null)
					{
						ParticleSystemManager.Instance.Emit(particles, trainFrontSlider.transform.position);
					}
				})
				.Join(trainFrontSlider.DOValue(_fighter.Data.training - 1, 0.5f, false).SetEase(animationEase));
			}
		}
		else
		{
			// With animation false the duration is 0, so the slider jumps straight to the value.
			trainFrontSlider.DOValue(_fighter.Data.training, animation? 0.5f : 0f, false).SetEase(animationEase);
			if(particles != null)
			{
				ParticleSystemManager.Instance.Emit(particles, trainFrontSlider.transform.position);
			}
			
			if(sound != null)
			{
				SoundManager.Instance.Play2DSound(sound, SoundManager.SoundMangerAudiomixers.FEEDBACK);
			}
		}
	}
}
