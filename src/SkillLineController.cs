/*
 * Draws a sprite line between two fighter markers and recomputes it every frame while both markers
 * are set. Enable activates the object and either tweens a 0 to 1 length factor over the animation
 * time or sets it to 1 at once. UpdateLine runs the line from the edge of one marker's radius to
 * the other's, then rotates and scales it in the XZ plane and turns the target marker to face the
 * source. AutoDestroy waits, fades the sprite out and destroys the object.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;

public class SkillLineController : MonoBehaviour
{
    
    private SpriteRenderer line;
    private FighterWorldMarker from;
    private FighterWorldMarker to;
    private float originalLineYScale;
    private float distanceAnimatedValue;
    private float animationTime;
    private Material material;
    /// <summary>
    /// Cleared by SetCustomColor; after that, the per-frame update stops copying the target
    /// marker's colour.
    /// </summary>
    private bool autoSetColor = true;

    void Awake()
    {
        line = GetComponent<SpriteRenderer>();
        originalLineYScale = line.transform.localScale.y;
        this.material = GetComponent<SpriteRenderer>().material;
        
        // Starts hidden, and Update does nothing until Enable sets both markers.
        gameObject.SetActive(false);
    }
    
    public void Enable(FighterWorldMarker _from, FighterWorldMarker _to, float _animationTime = 0)
    {
        gameObject.SetActive(true);

        from = _from;
        to = _to;
        animationTime = _animationTime;

        if (animationTime > 0)
        {
            // distanceAnimatedValue is not reset here, so the tween grows from its current value
            // (0 on first use) up to 1.
            DOTween.To(() => distanceAnimatedValue, (x) => distanceAnimatedValue = x, 1, animationTime);            
        }
        else
        {
            distanceAnimatedValue = 1f;
        }

        UpdateLine(line, from, to, originalLineYScale);
    }

    public void Disable()
    {
        gameObject.SetActive(false);
    }

    public void SetCustomColor(Color _newColor)
    {
        this.autoSetColor = false;
        this.line.color = _newColor;
    }

    private void Update()
    {
            if (from != null && to != null)
           {
               UpdateLine(line, from, to, originalLineYScale);
           }
    }

    private void UpdateLine(SpriteRenderer _line, FighterWorldMarker _from, FighterWorldMarker _to, float _originalLineYScale)
    {
        var fromRadius = _from.GetRadius();
        var toRadius = _to.GetRadius();
        var delta = _to.transform.position - _from.transform.position;
        var direction = delta.normalized;


        // The line starts on the source marker's radius and ends on the target's. For example,
        // centres 10 apart with radii 1 and 2 leave a visible length of 7.
        var linePos = _from.transform.position + fromRadius * direction;
        var toPos = _to.transform.position - toRadius * direction;
        delta = toPos - linePos;
        // The length is divided by 5 for the X scale, so the length of 7 above gives a scale of
        // 1.4 when distanceAnimatedValue is 1.
        var magnitude = delta.magnitude / 5;

        _line.transform.position = linePos;
        float angle = Mathf.Atan2(delta.z, delta.x) * Mathf.Rad2Deg;
        // The angle uses only X and Z, and the 90 degrees on X lays the sprite flat, so height
        // differences between the markers do not tilt the line.
        _line.transform.eulerAngles = new Vector3(90, -angle, 0);

        _line.transform.localScale = new Vector3(magnitude * distanceAnimatedValue,  _originalLineYScale, 0);


        if (autoSetColor)
        {
            _line.color = _to.GetCurrentColor();            
        }
        
        _to.transform.LookAt(_from.transform.position);

            
        // The material's _Size float receives the final X scale, including the animated factor, on
        // every update.
        material.SetFloat ("_Size", _line.transform.localScale.x);

    }

    public void AutoDestroy(float _time)
    {
        StartCoroutine(AutoDestroyCoroutine(_time));
    }

    public System.Collections.IEnumerator AutoDestroyCoroutine(float _time)
    {
        yield return new WaitForSeconds(_time);

        // An animated line fades out in half its grow time, and an instant one fades out in 0.3 s;
        // the object is destroyed only once the fade completes.
        if (animationTime > 0)
        {
            line.DOFade(0f, animationTime/2f).OnComplete(()=>
            {
                Destroy(gameObject);
            });
        }
        else
        {
            line.DOFade(0f,0.3f).OnComplete(()=>
            {
                Destroy(gameObject);
            });
        }
    }
}
