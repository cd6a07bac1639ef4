using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The map/city camera: dragged with the mouse or finger over a floor plane inside bounds, moved
/// to points with GoTo (keeping its view offset), scrolling by itself near the screen borders when
/// FollowOnBorders is on (e.g. while a building is dragged).
/// </summary>
public class CameraBehaviour : MonoBehaviour
{
    public static CameraBehaviour Instance { get; private set; }

    [SerializeField]
    private float floorHeight = 0f;
    [SerializeField]
    private float dragThresholdPixels = 10f;
    [SerializeField]
    private Vector2 minBounds = new Vector2(-100f, -100f);
    [SerializeField]
    private Vector2 maxBounds = new Vector2(100f, 100f);
    [SerializeField]
    private float borderPixels = 40f;
    [SerializeField]
    private float borderSpeed = 10f;
    [SerializeField]
    private Vector3 spinPositionOffset = new Vector3(0f, -5f, 5f);

    private Camera myCamera;
    private Vector3 initialPosition;
    private bool cameraEnabled = true;
    private bool dragEnabled = true;
    private bool tutorialLock;
    private bool dragging;
    private bool wasDrag;
    private Vector3 pressScreenPosition;
    private Vector3 lastFloorPoint;
    private Tween moveTween;

    public bool FollowOnBorders { get; set; }

    private void Awake()
    {
        Instance = this;
        this.myCamera = this.GetComponent<Camera>();
        this.initialPosition = this.transform.position;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Starts at a saved position (zero = where the scene placed the camera).
    /// </summary>
    public void Initialize(Vector3 _position)
    {
        if (_position != Vector3.zero)
        {
            this.transform.position = _position;
        }
        this.initialPosition = this.transform.position;
    }

    /// <summary>
    /// After _delay seconds, moves so _target is where the camera's view centre is, over
    /// _duration seconds (eased or linear).
    /// </summary>
    public void GoTo(Vector3 _target, float _delay, bool _ease = true, float _duration = 0.5f)
    {
        Vector3 offset = this.transform.position - this.GetFloorCenteredPosition();
        Vector3 destination = this.ClampToBounds(new Vector3(_target.x, this.floorHeight, _target.z) + offset);
        if (this.moveTween != null)
        {
            this.moveTween.Kill();
        }
        this.moveTween = this.transform.DOMove(destination, Mathf.Max(0f, _duration))
            .SetDelay(_delay)
            .SetEase(_ease ? Ease.OutQuad : Ease.Linear);
    }

    public void MoveToSpinPosition()
    {
        this.GoTo(this.GetFloorCenteredPosition() + this.spinPositionOffset, 0f);
    }

    public void ResetPosition()
    {
        if (this.moveTween != null)
        {
            this.moveTween.Kill();
        }
        this.moveTween = this.transform.DOMove(this.initialPosition, 0.5f).SetEase(Ease.OutQuad);
    }

    /// <summary>
    /// The point of the floor plane at the centre of the view.
    /// </summary>
    public Vector3 GetFloorCenteredPosition()
    {
        Vector3 forward = this.transform.forward;
        if (Mathf.Abs(forward.y) < 0.0001f)
        {
            return new Vector3(this.transform.position.x, this.floorHeight, this.transform.position.z);
        }
        float distance = (this.floorHeight - this.transform.position.y) / forward.y;
        return this.transform.position + forward * distance;
    }

    /// <summary>
    /// Whether the last press moved the camera (so its release is no tap).
    /// </summary>
    public bool ThereWasADrag()
    {
        return this.wasDrag;
    }

    public void ToggleCamera(bool on)
    {
        this.cameraEnabled = on;
    }

    public void ToggleDrag(bool _enable)
    {
        this.dragEnabled = _enable;
        this.dragging = false;
    }

    public void TutorialLockDrag(bool _lock)
    {
        this.tutorialLock = _lock;
        this.dragging = false;
    }

    private void Update()
    {
        // The border scroll goes on while the camera's own control is off (a building being placed follows the finger).
        if (this.FollowOnBorders && Input.GetMouseButton(0))
        {
            this.ScrollOnBorders();
        }

        if (!this.cameraEnabled)
        {
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            this.pressScreenPosition = Input.mousePosition;
            this.lastFloorPoint = this.ScreenToFloor(Input.mousePosition);
            this.dragging = this.dragEnabled && !this.tutorialLock;
            this.wasDrag = false;
        }
        else if (Input.GetMouseButton(0) && this.dragging)
        {
            if (!this.wasDrag && (Input.mousePosition - this.pressScreenPosition).magnitude > this.dragThresholdPixels)
            {
                this.wasDrag = true;
            }
            if (this.wasDrag)
            {
                Vector3 floorPoint = this.ScreenToFloor(Input.mousePosition);
                this.transform.position = this.ClampToBounds(this.transform.position + (this.lastFloorPoint - floorPoint));
                this.lastFloorPoint = this.ScreenToFloor(Input.mousePosition);
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            this.dragging = false;
        }
    }

    private void ScrollOnBorders()
    {
        Vector3 mouse = Input.mousePosition;
        Vector3 direction = Vector3.zero;
        if (mouse.x < this.borderPixels) direction.x -= 1f;
        if (mouse.x > Screen.width - this.borderPixels) direction.x += 1f;
        if (mouse.y < this.borderPixels) direction.z -= 1f;
        if (mouse.y > Screen.height - this.borderPixels) direction.z += 1f;
        if (direction != Vector3.zero)
        {
            this.transform.position = this.ClampToBounds(this.transform.position + direction * this.borderSpeed * Time.deltaTime);
        }
    }

    private Vector3 ScreenToFloor(Vector3 _screenPosition)
    {
        if (this.myCamera == null)
        {
            return this.GetFloorCenteredPosition();
        }
        Ray ray = this.myCamera.ScreenPointToRay(_screenPosition);
        if (Mathf.Abs(ray.direction.y) < 0.0001f)
        {
            return this.GetFloorCenteredPosition();
        }
        float distance = (this.floorHeight - ray.origin.y) / ray.direction.y;
        return ray.origin + ray.direction * distance;
    }

    private Vector3 ClampToBounds(Vector3 _position)
    {
        _position.x = Mathf.Clamp(_position.x, this.minBounds.x, this.maxBounds.x);
        _position.z = Mathf.Clamp(_position.z, this.minBounds.y, this.maxBounds.y);
        return _position;
    }
}
