/*
 * Base class for UI widgets that float over a world object. Open records the target, fits the 3D
 * offset to a Building's footprint and positions the widget. Update then re-projects it every
 * frame through the world camera into the HUD canvas camera. Non-floating widgets are only
 * activated by Open and are never moved.
 */
using UnityEngine;
using UnityEngine.UI;

public class GFFUIFloat : MonoBehaviour
{
	public bool floating = true;

	public bool autoOffsetBuilding = true;

	public AnimationCurve zoomModifier;

	public Vector3 offset3D;

	public Vector2 offset2D;

	public bool isTop;

	protected RectTransform myRectTransform;

	protected Transform target;

	protected Camera mainCamera;

	protected Camera uiCamera;

	protected Vector3 originalScale;

	private bool initialized;

	protected virtual void Awake()
	{
		myRectTransform = GetComponent<RectTransform>();
		originalScale = myRectTransform.localScale;
		GameObject[] hudCameras = GameObject.FindGameObjectsWithTag("HudCamera");
		foreach (GameObject hudCameraObject in hudCameras)
		{
			Canvas canvas = hudCameraObject.GetComponent<Canvas>();
			if (canvas != null)
			{
				uiCamera = canvas.worldCamera;
				break;
			}
		}
		// Open sets initialized before activating, so an object first activated by Open runs Awake
		// without being hidden again; only an object woken some other way starts hidden.
		if (!initialized)
		{
			base.gameObject.SetActive(value: false);
			initialized = true;
		}
		if (floating)
		{
			// Floating widgets turn off masking on every child graphic so parent masks do not clip
			// them.
			MaskableGraphic[] componentsInChildren = GetComponentsInChildren<MaskableGraphic>();
			foreach (MaskableGraphic maskableGraphic in componentsInChildren)
			{
				maskableGraphic.maskable = false;
			}
		}
	}

	public virtual void Open(Transform _target)
	{
		initialized = true;
		// Non-floating widgets may open without a target; the building lookup is then skipped.
		if (_target == null && floating)
		{
			return;
		}
		base.gameObject.SetActive(value: true);
		Building component = (_target != null) ? _target.GetComponent<Building>() : null;
		// Only axes whose offset is already non-zero are refit, so a zero axis stays zero whatever
		// the footprint.
		if (component != null && autoOffsetBuilding)
		{
			if (isTop)
			{
				if (offset3D.x != 0f)
				{
					// Top widgets sit at least 2 units on the positive side: xSize 5 gives 4, and
					// xSize 2 gives 1, which clamps to 2.
					offset3D.x = Mathf.Clamp(component.xSize - 1, 2f, float.MaxValue);
				}
				if (offset3D.z != 0f)
				{
					offset3D.z = Mathf.Clamp(component.ySize - 1, 2f, float.MaxValue);
				}
			}
			else
			{
				if (offset3D.x != 0f)
				{
					// Other widgets sit at least 2 units on the negative side: xSize 5 gives -5,
					// and xSize 1 gives -1, which clamps to -2.
					offset3D.x = Mathf.Clamp(-component.xSize, float.MinValue, -2f);
				}
				if (offset3D.z != 0f)
				{
					offset3D.z = Mathf.Clamp(-component.ySize, float.MinValue, -2f);
				}
			}
		}
		target = _target;
		mainCamera = ScreenResolutionChanger.RtCamera;
		if (floating)
		{
			PlaceWidgetOver3DElement(target);
		}
	}

	public virtual void Close()
	{
	}

	protected virtual void Update()
	{
		if (floating && target != null)
		{
			PlaceWidgetOver3DElement(target);
		}
	}

	private void PlaceWidgetOver3DElement(Transform _target)
	{
		if (mainCamera == null)
		{
			mainCamera = ScreenResolutionChanger.RtCamera;
		}
		if (uiCamera == null)
		{
			GameObject hudCameraObject = GameObject.FindGameObjectWithTag("HudCamera");
			if (hudCameraObject != null)
			{
				uiCamera = hudCameraObject.GetComponent<Canvas>().worldCamera;
			}
		}
		// Placement is skipped while either camera is missing, and the next Update looks for them
		// again.
		if (!(mainCamera == null) && !(uiCamera == null))
		{
			Vector3 screenPoint = mainCamera.WorldToScreenPoint(_target.position + offset3D);
			myRectTransform.position = uiCamera.ScreenToWorldPoint(screenPoint) + new Vector3(offset2D.x, offset2D.y, 0f);
			// screenPoint.z is the target's distance from the world camera, so the curve scales
			// the widget by distance, relative to its scale at Awake.
			float zoomScale = zoomModifier.Evaluate(screenPoint.z);
			Vector3 localPosition = myRectTransform.localPosition;
			// Zeroing local z keeps the widget flat on its canvas plane after the conversion.
			localPosition.z = 0f;
			myRectTransform.localPosition = localPosition;
			myRectTransform.localScale = originalScale * zoomScale;
		}
	}
}
