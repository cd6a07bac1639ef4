/*
 * Puts a 3D chest model into a UI image by way of a render-to-texture camera. Awake finds the
 * renderer on the object tagged RenderToTextureCamera. Initialize loads a chest, first from a
 * Resources path and else from the default prefab, then sizes the render texture to the image's
 * on-screen pixel size. It hands the texture to the image and returns the chest through the
 * callback, and Close releases the renderer.
 */
using UnityEngine;

// COMPONENTS
using Reborn.TaskManaging;

// UI COMPONENTS

public class RewardsWindowLoadAndRenderChestHelper : MonoBehaviour {

    public RenderTextureImage renderTextureImageForChest;
    public ChestController defaultChest;

    private ObjectRenderer objectRenderer;
    private readonly string RENDER_TO_TEXTURE_CONFIG = "REWARDS_WINDOW";

    private void Awake () {
        this.objectRenderer = GameObject.FindWithTag("RenderToTextureCamera").GetComponent<ObjectRenderer>();
	}

    public void Initialize (System.Action<ChestController> _chestLoadedCallback, string _chestPath = null) {
        // Load chest
        this.LoadChest(_chestPath, (ChestController _newChest) => {
            // Get size in pixels
            RectTransform rectTransform = this.renderTextureImageForChest.GetComponent<RectTransform>();
            // Pixel size is measured through the city HUD camera, so the texture matches the drawn
            // size; a 256 by 256 pixel rect gives a 256 by 256 texture, with fractions truncated
            // by the int casts.
            Vector2 imageSizeInPixels = ObjectRenderer.GetRectTransformSizeInPixels(CityHud.Instance.hudCamera, rectTransform);

            // Open renderer to texture
            Texture outputTexture = this.objectRenderer.OpenInstantiated(_newChest.gameObject, RENDER_TO_TEXTURE_CONFIG, (int)imageSizeInPixels.x, (int)imageSizeInPixels.y, 15f, 1f, 30, false);
            // The texture is set before the callback runs, so callers receive a chest that is
            // already rendering into the image.
            this.renderTextureImageForChest.SetTexture(outputTexture);

            // Send callback with new chest
            _chestLoadedCallback(_newChest);
        });
	}

    public void Close () {
        this.objectRenderer.Close();
    }

    private void LoadChest(string _chestPath, System.Action<ChestController> _chestLoadedCallback) {
        ChestController chestResult = null;

        // Try to load it from path
        string assetPath = _chestPath;
        // A null or empty path, or a path with no ChestController at it, falls through to the
        // default chest.
        if(!string.IsNullOrEmpty(assetPath)) {
            ChestController chestPrefab = Resources.Load<ChestController>(assetPath);
            if(chestPrefab != null) {
                chestResult = GameObject.Instantiate<ChestController>(chestPrefab);
            }
        }

        // Fallback to default chest
        if(chestResult == null) {
            chestResult = GameObject.Instantiate<ChestController>(this.defaultChest);
        }

        // Send callback with new chest
        _chestLoadedCallback(chestResult);
    }
}
