/*
 * Drives a screen-space label over a world target. EnableLabel sets the text, optional icons and
 * random offsets, places the label at the target's projected point and activates it. Each Update
 * then samples the offset, alpha and scale curves at t = elapsed / animTime. It moves the label
 * from the projected target point by a curve-driven offset, and fades the text, shadow, outline
 * and icons together. At animTime, or once the target is gone, it raises OnAnimationFinished and
 * deactivates. SetCameras must run before EnableLabel, because positioning reads camera3D.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A floating label that comes and goes up in the world screen space to the desired target
/// </summary>
public class FloatingLabel : MonoBehaviour {
    public Image[] icons;
    public Text myLabel;
    public Shadow shadow;
    public Outline outline;
	public AnimationCurve offsetCurve = new AnimationCurve(new Keyframe[]{new Keyframe(0,0), new Keyframe(1,1)});
	/// <summary>
	/// Both default keys sit at time 1 with value 1, so by default alpha stays at 1 throughout.
	/// </summary>
	public AnimationCurve alphaCurve = new AnimationCurve(new Keyframe[]{new Keyframe(1,1), new Keyframe(1,1)});
	public AnimationCurve scaleCurve = new AnimationCurve(new Keyframe[]{new Keyframe(0,0), new Keyframe(1,1)});
    public Vector3 targetOffset = Vector3.up;
    public float maxOnScreenDisplacement = 0.2f;
    public float randomVerticalOffset = 0.1f;
    public float horizontalVerticalOffset = 0.03f;
    public float direction = 1;

    [HideInInspector]
    public bool autoDisable = true;

    public event System.Action<FloatingLabel> OnAnimationFinished;
    public bool InGroup { get; set; }

    Vector3 startPosition;
    bool followTarget;
    Transform target;
    float animTime;
    RectTransform myRectTransform;
    Camera camera3D;
    Camera hudCamera;
    float currentTime;
    float auxFloat;
    float auxFloat2;

	#region Unity methods
	void Awake () {
        myRectTransform = GetComponent<RectTransform>();
        // Always begin disabled
        gameObject.SetActive(false);
	}
	
	void Update () {
        // A destroyed or cleared target ends the label at once, raising the finished event the
        // same way a normal finish does.
        if(target == null){
            if(OnAnimationFinished != null) OnAnimationFinished.Invoke(this);
            gameObject.SetActive(false);
            return;
        }
        float t = currentTime / animTime;
        // With autoDisable off, time is clamped at half of animTime, so the curves freeze at t =
        // 0.5. The label then stays until autoDisable is turned back on or the target is lost.
        if(!autoDisable && t >= 0.5f){
            currentTime = animTime/2f;
            t = 0.5f;
        }
        // While InGroup, the position is not touched here; only the fade and scale run.
        if(!InGroup){
            Vector3 vp = camera3D.WorldToViewportPoint(target.position + targetOffset);
            // The rise is (maxOnScreenDisplacement + random extra) × direction × curve, in
            // viewport units. With the defaults, 0.2 plus up to 0.1 at a curve value of 1 lifts
            // the label 0.2 to 0.3 of the screen height; a direction of -1 makes it fall.
            var offsetY = ((maxOnScreenDisplacement + auxFloat) * direction) * offsetCurve.Evaluate(t);
            var offsetX = (auxFloat2) * offsetCurve.Evaluate(t);
            vp.y += offsetY;
            vp.x += offsetX;
            myRectTransform.position = ViewportToScreenPoint(vp);

        }
        var c = myLabel.color;
        c.a = alphaCurve.Evaluate(t);
        myLabel.color = c;
        if(shadow != null){
            var s = shadow.effectColor;
            s.a = c.a;
            shadow.effectColor = s;
        }
        if(outline != null){
            var o = outline.effectColor;
            o.a = c.a;
            outline.effectColor = o;
        }
        for(int i = 0; i < icons.Length; i++){
            var iconColor = icons[i].color;
            iconColor.a = alphaCurve.Evaluate(t);
            icons[i].color = iconColor;
        }
        // With the default scale curve, the label grows from zero to full size over the animation.
        myRectTransform.localScale = Vector3.one * scaleCurve.Evaluate(t);
        currentTime += Time.deltaTime;
        if(currentTime >= animTime){
            if(OnAnimationFinished != null) OnAnimationFinished.Invoke(this);
            gameObject.SetActive(false);
        }
	}

    /// <summary>
    /// This overload sets the text colour and then defers to the main overload, which leaves
    /// whatever colour the label already had.
    /// </summary>
    public void EnableLabel(string _text, Color _color, Transform _target, float _animTime = 1, params Sprite[] _sprites){
        myLabel.color = _color;
        EnableLabel(_text, _target, _animTime, _sprites);
    }
    public void EnableLabel(string _text, Transform _target, float _animTime = 1, params Sprite[] _sprites){
        myLabel.text = _text;
        myLabel.ArabicFix();
        target = _target;
        animTime = _animTime;
        // Direction and InGroup are reset on every call, so a falling or grouped label must set
        // them after this call.
        direction = 1;
        InGroup = false;
        Vector3 vp = camera3D.WorldToViewportPoint(_target.position + targetOffset);
        myRectTransform.position = ViewportToScreenPoint(vp);
        currentTime = 0;
        gameObject.SetActive(true);
        for(int i = 0; i < icons.Length; i++){
            if(_sprites != null && i < _sprites.Length){
                icons[i].sprite = _sprites[i];
                icons[i].gameObject.SetActive(true);
            }else{
                icons[i].gameObject.SetActive(false);
            }
        }
        // These random extras are picked once per showing: a vertical extra from 0 to
        // randomVerticalOffset is added to the rise, and a horizontal drift within
        // ±horizontalVerticalOffset is added, both in viewport units.
        auxFloat = Random.Range(0f, randomVerticalOffset);
        auxFloat2 = Random.Range(-horizontalVerticalOffset, horizontalVerticalOffset);
        // Runs one Update immediately, so the label already has its t = 0 alpha, scale and
        // position before its first rendered frame.
        Update();
    }

    public void SetCameras(Camera _3DCamera, Camera _HUDCamera){
        camera3D = _3DCamera;
        hudCamera = _HUDCamera;
    }

    /// <summary>
    /// With a HUD camera, returns a world point whose z is the camera's z plus twice its near clip
    /// distance. Without one, returns pixel coordinates from the screen size.
    /// </summary>
    Vector3 ViewportToScreenPoint(Vector3 _viewport){
        if(hudCamera != null){
            var inWorld = hudCamera.ViewportToWorldPoint(_viewport);
            inWorld.z = hudCamera.transform.position.z + hudCamera.nearClipPlane * 2;
            return inWorld;  
        }else{
            return new Vector3(_viewport.x * Screen.width, _viewport.y * Screen.height, 0);
        }
    }

    public void ForceFinish(){
        // Jumps to the end and runs Update, so the finish event and deactivation happen now when
        // autoDisable is on.
        currentTime = animTime;
        Update();
    }
	#endregion
}
