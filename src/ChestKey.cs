/*
 * Shows a key with its sound and particles after a delay staggered by its index, and hides it when
 * the key is consumed; for example, index 3 waits 0.6 seconds.
 */
using DG.Tweening;
using UnityEngine;

public class ChestKey : MonoBehaviour {

    public AudioClip appearClip;
    public AudioClip consumeKey;
    public ParticleSystem appearParticles;

    private Sequence appearSequence;

    void Awake() {
        appearParticles.gameObject.SetActive(false);
    }

    public void Appear(int _index, System.Action _callback) {
        appearSequence = DOTween.Sequence();
        gameObject.SetActive(false);
        appearSequence.AppendInterval(_index * .2f).OnComplete(() => {
            SoundManager.Instance.Play2DSound(appearClip);
            // If the key was destroyed during the wait, only the sound plays, and activation and
            // the callback are skipped.
            if (this != null) {
                gameObject.SetActive(true);
                appearParticles.gameObject.SetActive(true);
                _callback();
            }
        });
    }

    public void ConsumeKey() {
        SoundManager.Instance.Play2DSound(consumeKey);
        gameObject.SetActive(false);
    }
}
