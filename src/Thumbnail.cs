using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// Attach this script to an ui component that displays the snapshot (an UIRawImage or UIImage)
/// </summary>
public class Thumbnail : MonoBehaviour
{
    #region FIELDS

    public float resolutionMultiplier = 1f;
    public bool autoHideOnDisable = true;

    public delegate void OnShowHideEvent();
    public event OnShowHideEvent onShow, onHide;

    private RectTransform tr;
    private ThumbnailManager thumbMngr;
    private GameObject goToTakeSnapshot;
    private Vector2 originalSize;

    private static AnimationClip loadingAnimationClip;

    #endregion

    #region GETTERS/SETTERS

    /// <summary>
    /// True only when the raw image exists and holds a texture; the lifecycle methods use this to
    /// skip the loading indicator.
    /// </summary>
    public bool isSetted
    {
        get
        {
            return rawImg != null && rawImg.texture != null;
        }
    }

    public Image loadingImage
    {
        get;
        private set;
    }

    public RawImage rawImg
    {
        get;
        private set;
    }

    #endregion

    #region METHODS

    // --------------------------------------------------------------------- //

    private void Awake()
    {
        tr = transform as RectTransform;
        // Keeps the size from design time; the size of each snapshot is worked out against it.
        originalSize = GetComponent<RectTransform>().sizeDelta;

        loadingImage = GetComponentInChildren<Image>();
        rawImg = GetComponentInChildren<RawImage>();
        thumbMngr = ThumbnailManager.Instance;

        if (loadingImage != null)
        {
            // Prepare loading animation
            Animation loadingAnimation = loadingImage.GetComponent<Animation>();
            if (loadingAnimation == null)
                loadingAnimation = loadingImage.gameObject.AddComponent<Animation>();

            if (loadingAnimation.clip == null)
            {
                // The clip is static and loaded once, then shared by every thumbnail.
                if (loadingAnimationClip == null)
                    loadingAnimationClip = Resources.Load<AnimationClip>("LoadingAnimation");
                loadingAnimation.clip = loadingAnimationClip;
            }
        }
    }

    // --------------------------------------------------------------------- //

    private void Start()
    {
        // Hide snapshot and loading on show
        if (isSetted)
            return;

        if (loadingImage != null)
            loadingImage.gameObject.SetActive(false);
        if (rawImg != null)
            rawImg.enabled = false;

        // Show loading only in the start because the thumb might be alive
        // even after the disable (this is to avoid the black screen
        // when the tweeen restarts)
        ShowLoading();
    }

    // --------------------------------------------------------------------- //

    private void OnEnable()
    {
        // Turn on loading
        if (!isSetted)
            ShowLoading();

        // Notify listeners
        if (onShow != null)
            onShow();
    }

    // --------------------------------------------------------------------- //

    private void OnDisable()
    {
        // Destroy remaining instance of the gameobject if there's one
        if (goToTakeSnapshot != null)
            Destroy(goToTakeSnapshot);

        // Hide thumb
        if (autoHideOnDisable)
            Hide();

        // Hide ui
        if (onHide != null)
            onHide();
    }

    // --------------------------------------------------------------------- //

    public void ShowLoading()
    {
        if (loadingImage == null)
            return;
        // Already visible, so it is not switched on again.
        if (loadingImage.gameObject.activeInHierarchy)
            return;

        loadingImage.gameObject.SetActive(true);
    }

    // --------------------------------------------------------------------- //

    /// <summary>
    /// Hides thumb and clears its texture
    /// </summary>
    public void Hide()
    {
        // Unity's overloaded null check is true once this component is destroyed, so a late call
        // returns here.
        if (this == null) // Check null because we are destroying when OnDisable is called
            return;

        // End tweening
        DOTween.Kill(this);

        // Turn off loading
        if (loadingImage != null)
            loadingImage.gameObject.SetActive(false);

        // Reset manager
        if (thumbMngr == null)
            thumbMngr = ThumbnailManager.Instance;

        // Remove thumb
        if (!isSetted || thumbMngr == null)
            return;

        if (rawImg != null)
        {
            // Gives up this thumbnail's reference; the manager destroys the texture when the count
            // reaches zero.
            thumbMngr.RemoveSnapshot(rawImg.texture);

            rawImg.texture = null;
            rawImg.enabled = false;
        }
    }

    // --------------------------------------------------------------------- //

    public void DestroyThumbnail()
    {
        // Hide thumbnail
        Hide();

        // Destroy remaining instance of the gameobject if there's one
        if (goToTakeSnapshot != null)
            Destroy(goToTakeSnapshot);
    }

    // --------------------------------------------------------------------- //

    public void Remove(bool _reset)
    {
        Hide();

        if (_reset)
            ShowLoading();
    }

    // --------------------------------------------------------------------- //

    public void TakeSnapshot(Texture2D _image, float _sizeMultiplier = 1f)
    {
        Vector2 newSize = originalSize;
        // Example: a 200x100 image has aspect 2, so an original width of 300 gives height 150.
        float imageAspect = (float)_image.width / (float)_image.height;
        newSize.y = newSize.x / imageAspect;

        newSize *= _sizeMultiplier;

        // The value is relative to the original size. A RawImage set to stretch inside this rect
        // only changes by the difference.
        Vector2 finalSize = new Vector2(newSize.x - originalSize.x, newSize.y - originalSize.y);
        rawImg.GetComponent<RectTransform>().sizeDelta = finalSize;

        SetTexture(_image);
    }

    // --------------------------------------------------------------------- //

    public void TakeSnapshot(string _id, GameObject _go, string _thumbnailType = "DEFAULT", bool _waitEndOfFrame = false,
                             Vector2 _frameSize = new Vector2(), bool _useShared = false)
    {
        // An inactive object cannot start coroutines, so it returns at once. The object to render
        // is dropped so it is not left in the scene.
        if (!gameObject.activeSelf)
        {
            Destroy(_go);
            return;
        }

        if (gameObject.activeSelf && gameObject.activeInHierarchy)
        {
            goToTakeSnapshot = _go;
            StartCoroutine(TakeSnapshotCoroutine(_id, _go, _thumbnailType, _waitEndOfFrame, _frameSize, _useShared));
        }
        else
        {
            // Active itself but under an inactive parent: the object to render is dropped so it is
            // not left in the scene.
            Destroy(_go);
        }
    }

    // --------------------------------------------------------------------- //

    IEnumerator TakeSnapshotCoroutine(string _id, GameObject _go, string _configId, bool _waitEndOfFrame,
                                      Vector2 _frameSize, bool _useShared)
    {
        // Hide thumb and show loading
        Remove(true);

        if (_go == null)
            yield break;

        // Thumbnail layer

        _go.transform.MoveToLayer(ThumbnailManager.Instance.gameObject.layer);

        // Search for the config
        var thumbnailsConfig = _go.GetComponent<ThumbnailConfigsArray>();
        // An object without a config component returns here without being destroyed. It stays
        // tracked, so OnDisable still removes it.
        if (thumbnailsConfig == null)
            yield break;

        ThumbnailConfig config = thumbnailsConfig.GetConfig(_configId);
        if (config != null)
            config.PreApplyConfig(_go, thumbMngr.Cam);

        if (_waitEndOfFrame)
        {
            for (int i = 0; i < ThumbnailManager.Instance.framesToWaitBeforeTakingSnapshot; i++)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        // The component may have been disabled during the frame wait. The object is then destroyed
        // here, as no snapshot will take it.
        if (enabled == false)
        {
            Destroy(_go);
            yield break;
        }

        // Calculate rect size
        if (_frameSize == Vector2.zero)
            _frameSize = ObjectRenderer.GetRectTransformSizeInPixels(thumbMngr.hudCamera, tr);

        // Frame size is scaled only when render-texture antialiasing is on. Example: with
        // multiplier 2, 150x100 becomes 300x200.
        if (QualitySettingsConfigurator.Instance.UseRTAntialiasing)
            _frameSize *= resolutionMultiplier;

        // Apply config if we found one
        if (config != null)
        {
            // Reparented to the manager while keeping its world position, so the local values from
            // the config are taken relative to the capture camera rig.
            _go.transform.SetParent(thumbMngr.transform, true);
            config.ApplyConfig(_go, thumbMngr.Cam);
        }

        // Casting to int drops the fraction, so 150.7 becomes 150.
        Texture image = thumbMngr.TakeSnapshot(_id, _go, (int) _frameSize.x, (int) _frameSize.y, _useShared);
        
        SetTexture(image);
    }

    // --------------------------------------------------------------------- //

    void SetTexture(Texture _texture)
    {
        // Disabled: the reference that was just taken is returned at once, so the count stays
        // balanced.
        if (enabled == false)
        {
            thumbMngr.RemoveSnapshot(_texture);
            return;
        }

        // End previous tweening
        DOTween.Kill(this);

        // Hide loading
        if (loadingImage != null)
            loadingImage.gameObject.SetActive(false);

        // Remove the old snapshot
        if (isSetted)
            thumbMngr.RemoveSnapshot(rawImg.texture);

        // Change snapshot
        rawImg.texture = _texture;
        rawImg.enabled = true;
    }
    #endregion
}
