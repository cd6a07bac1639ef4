/*
 * Keeps a UI Text showing the localized string for key, refilling it on wake, on enable, on
 * SetKey, and whenever the localization manager raises its language-changed event while this
 * component is enabled.
 */
using UnityEngine.UI;

[UnityEngine.RequireComponent(typeof(Text))]
public class CustomLocalization : UnityEngine.MonoBehaviour {
    public string key;

	// Cached objects
	private Text cachedText;

	void Awake() {
        cachedText = GetComponent<Text>();
        RefreshText();
    }

	void OnEnable() {
        LocalizationManager.getInstance().onLanguageChanged += OnLanguageChanged;
        RefreshText();
    }

	void OnDisable() {
        LocalizationManager.getInstance().onLanguageChanged -= OnLanguageChanged;
    }

    public void SetKey(string _key){
        // SetKey can run before Awake, for instance on an inactive object, so the Text is fetched
        // here too. When inactive, the refresh is left to OnEnable.
        if(cachedText == null){
            cachedText = GetComponent<Text>();
        }
        key = _key;
        if(isActiveAndEnabled){
            RefreshText();
        }
    }

	void OnLanguageChanged() {
        RefreshText();
    }

    void RefreshText() {
        cachedText.text = RebornLocalization.Get(key);
        cachedText.ArabicFix();
    }
}
