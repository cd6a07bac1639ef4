using System.Collections;
using UnityEngine;

/// <summary>
/// Shakes the camera it sits on: a number of random offsets within a range, over a time,
/// fading out and returning to the rest position.
/// </summary>
public class CameraNoiseAndShake : MonoBehaviour
{
    private Coroutine shakeCoroutine;
    private Vector3 offset;

    public void Shake(float _duration, int _shakes, Vector3 _range)
    {
        if (this.shakeCoroutine != null)
        {
            this.StopCoroutine(this.shakeCoroutine);
            this.transform.localPosition -= this.offset;
            this.offset = Vector3.zero;
        }
        this.shakeCoroutine = this.StartCoroutine(this.ShakeCoroutine(_duration, Mathf.Max(1, _shakes), _range));
    }

    private IEnumerator ShakeCoroutine(float _duration, int _shakes, Vector3 _range)
    {
        float interval = _duration / _shakes;
        for (int i = 0; i < _shakes; i++)
        {
            float fade = 1f - i / (float)_shakes;
            Vector3 newOffset = new Vector3(Random.Range(-_range.x, _range.x), Random.Range(-_range.y, _range.y), Random.Range(-_range.z, _range.z)) * fade;
            this.transform.localPosition += newOffset - this.offset;
            this.offset = newOffset;
            yield return new WaitForSecondsRealtime(interval);
        }
        this.transform.localPosition -= this.offset;
        this.offset = Vector3.zero;
        this.shakeCoroutine = null;
    }
}
