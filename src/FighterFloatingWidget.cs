/*
 * Keeps a UI element over a fighter's head. Each frame after Init, Reposition projects the head
 * point plus offset through the 3D camera into viewport coordinates, then back through the HUD
 * canvas's camera to a world position on z = 0. SetNew3DCamera points every widget in the scene at
 * a new 3D camera.
 */
using UnityEngine;

/// <summary>
/// Fighter floating widget.
/// </summary>
public class FighterFloatingWidget : MonoBehaviour {
    public Vector3 offset;
    public bool setted{get; private set;}
    
    AbstractFighter target;

    Camera camera3D;
    Camera camera2D;
    RectTransform myRectTransform;

    public string hudCameraTag = "HudCamera";

    #region Methods

    void Awake() {
        setted = false;
        if(myRectTransform == null){
            myRectTransform = GetComponent<RectTransform>();
        }
    }

    void OnEnable() {
        // When re-enabled after Init with a different main camera, the widget adopts that camera
        // and snaps into place at once. Before Init, target is null and this step is skipped.
        if(target != null && Camera.main != camera3D && Camera.main != null) {
            camera3D = Camera.main;
            Reposition();
        }
    }

    /// <summary>
    /// Init the specified _fighter.
    /// </summary>
    /// <param name="_fighter">Fighter.</param>
    public void Init(AbstractFighter _fighter, Vector3 _offset = default(Vector3)) {

        if(!setted) {
            camera3D = Camera.main;
            // The canvas lookup, parenting and camera capture run on the first Init only; later
            // Inits just swap the fighter and the offset.
            Canvas c  = GameObject.FindWithTag(hudCameraTag).GetComponent<Canvas>();
            myRectTransform.SetParent(c.transform, false);
            camera2D = c.worldCamera;
        

        }
        offset = _offset;
        setted = true;
        target = _fighter;
        if(myRectTransform == null){
            myRectTransform = GetComponent<RectTransform>();
        }
        Reposition();
    }

    void Update() {
        if(setted){
            Reposition();
        }
    }

    void Reposition() {
        Vector3 screenPos = target.GetHeadPoint(false) + offset;
        Vector3 viewPortPosition = camera3D.WorldToViewportPoint(screenPos);
        Vector3 worldPosition = camera2D.ViewportToWorldPoint(viewPortPosition);
        worldPosition.z = 0;
        myRectTransform.position = worldPosition;
    }

    /// <summary>
    /// Sets everything to the new 3d camera
    /// </summary>
    /// <param name="_newCamera">_new camera.</param>
    public static void SetNew3DCamera(Camera _newCamera) {
        FighterFloatingWidget[] widgets = FindObjectsOfType<FighterFloatingWidget>();
        foreach (var widget in widgets) {
            widget.camera3D = _newCamera;
        }
    }
    #endregion
}
