/*
 * Bouncing arrow that follows a tutorial target, either a UI element (SetupArrow) or a scene
 * object (StartArrow3D). Each setup reparents the arrow under the first HUD it finds (CityHud,
 * then MapHud, then a NewCombatHud) and starts a looping DOTween bob. It then starts a coroutine
 * that repositions the arrow every frame by restarting itself. The arrow image stays hidden until
 * the first position has been applied. For UI targets, clicking the button ends the arrow through
 * TutorialHelper.EndArrowAndResume, which also stops these coroutines.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using UnityEngine.UI;

public class TutorialArrow : MonoBehaviour 
{
    public Image arrow;

    RectTransform cached;
    RectTransform myRectTransform;
    Transform cachedTr;

    RebornButton button;

    Camera hudCamera;
    Camera mainCamera;

    float yOffset;

    void Awake()
    {
        myRectTransform = GetComponent<RectTransform>();
    }

    public void SetupArrow(GameObject _target, RebornButton _button, float _yOffset)
    {
        Transform parent = null;
        if (CityHud.Instance != null)
        {
            parent = CityHud.Instance.transform;
        }
        else if (MapHud.Instance != null)
        {
            parent = MapHud.Instance.transform;

            if (hudCamera == null)
            {
                hudCamera = MapHud.Instance.GetComponent<Canvas>().worldCamera;
            }
        }
        else
        {
            NewCombatHud _combatHud = FindObjectOfType<NewCombatHud>();
            if (_combatHud != null)
            {
                parent = _combatHud.transform;

                if (hudCamera == null)
                {
                    hudCamera = _combatHud.GetComponent<Canvas>().worldCamera;
                }
            }
        }

        // Without an explicit button, the target itself must carry a RebornButton, because the
        // click subscription below needs one.
        if (_button == null)
        {
            _button = _target.GetComponent<RebornButton>();
        }

        button = _button;
        yOffset = _yOffset;

        cached = _target.GetComponent<RectTransform>();
        myRectTransform.SetParent(parent, false);
        arrow.rectTransform.localPosition = Vector3.zero;

        // After the reset to zero, the yoyo loop bobs the image between local y 0 and 50 forever
        // (-1 loops); EndArrowAndResume kills the tween.
        arrow.rectTransform.DOLocalMoveY(50, 0.5f, false).SetRelative(false).SetLoops(-1, LoopType.Yoyo);

        button.OnClickEvent += EndArrow;

        arrow.gameObject.SetActive(false);
        StartCoroutine(CustomUpdateUI());
    }

    IEnumerator CustomUpdateUI()
    {
        myRectTransform.position = myRectTransform.InverseTransformDirection(cached.position);

        myRectTransform.anchoredPosition = new Vector2(myRectTransform.anchoredPosition.x, myRectTransform.anchoredPosition.y + yOffset);

        // Each pass waits for end of frame and then starts a fresh copy of itself, giving a
        // per-frame loop that ends only through StopAllCoroutines.
        yield return new WaitForEndOfFrame();

        arrow.gameObject.SetActive(true);

        StartCoroutine(CustomUpdateUI());
    }

    void EndArrow(GameObject _source)
    {
        if (button != null)
        {
            button.OnClickEvent -= EndArrow;
        }
        GameFSM.tutorialHelper.EndArrowAndResume();
    }

    public void StartArrow3D(GameObject _target, float _yOffset)
    {
        Transform parent = null;
        if (CityHud.Instance != null)
        {
            parent = CityHud.Instance.transform;
            if (hudCamera == null)
            {
                hudCamera = CityHud.Instance.GetComponent<Canvas>().worldCamera;
            }
        }
        else if (MapHud.Instance != null)
        {
            parent = MapHud.Instance.transform;
            if (hudCamera == null)
            {
                hudCamera = MapHud.Instance.GetComponent<Canvas>().worldCamera;
            }
        }
        else
        {
            NewCombatHud _combatHud = FindObjectOfType<NewCombatHud>();
            if (_combatHud != null)
            {
                parent = _combatHud.transform;
                if (hudCamera == null)
                {
                    hudCamera = _combatHud.GetComponent<Canvas>().worldCamera;
                }
            }
        }

        // Target positions are projected with ScreenResolutionChanger.RtCamera, which is cached on
        // first use.
        if (mainCamera == null)
        {
            mainCamera = ScreenResolutionChanger.RtCamera;
        }

        button = null;

        cachedTr = _target.transform;
        myRectTransform.SetParent(parent, false);
        yOffset = _yOffset;

        arrow.rectTransform.DOLocalMoveY(50, 0.5f, false).SetRelative(true).SetLoops(-1, LoopType.Yoyo);

        arrow.gameObject.SetActive(false);
        StartCoroutine(CustomUpdate3D());
    }

    IEnumerator CustomUpdate3D()
    {
        // Vector3.up * yOffset is passed through the target's InverseTransformDirection and added
        // to its position before projecting to viewport coordinates, where 0..1 spans the camera
        // view.
        Vector3 _onViewportCoordinates = mainCamera.WorldToViewportPoint(cachedTr.position + cachedTr.InverseTransformDirection(Vector3.up * yOffset));

        myRectTransform.position = ViewportToScreenPoint(_onViewportCoordinates);

        yield return new WaitForEndOfFrame();

        arrow.gameObject.SetActive(true);

        StartCoroutine(CustomUpdate3D());
    }

    /// <summary>
    /// With a HUD camera, the viewport point becomes a world point of that camera, with z set to
    /// the camera's z plus twice its near clip distance. Without one, the point is scaled to
    /// pixels; for example, (0.5, 0.5) on a 1920x1080 screen gives (960, 540, 0).
    /// </summary>
    private Vector3 ViewportToScreenPoint(Vector3 _viewport)
    {
        if (hudCamera != null)
        {
            Vector3 _pos = hudCamera.ViewportToWorldPoint(_viewport);
            _pos.z = hudCamera.transform.position.z + hudCamera.nearClipPlane * 2f;

            return _pos;
        }
        else
        {
            return new Vector3(_viewport.x * Screen.width, _viewport.y * Screen.height, 0);
        }
    }
}
