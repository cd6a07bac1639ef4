/*
 * Shows a fighter's life as a slider in a floating HUD widget, colored by side. A second slider
 * marks the share of life held back by the max-life clamp. The bar updates from life-change events
 * and hides when life drops below zero. When results are shown, it stays only if the match result
 * reports a win. Opacity is set through the CanvasGroup cached in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class LifeBar : MonoBehaviour
{
    public AbstractFighter Fighter { get; private set; }
    public Slider slider;
    public Slider background;
    public Slider maxLifeClampedBackground;

    public Image fill;

    public Vector3 anchorOffset;

    public Color playerFillColor;
    public Color playerBackgroundColor;
    public Color enemyFillColor;
    public Color enemyBackgroundColor;

    public Image exampleCondition;
    public GameObject maxLifeSeparator;

    RectTransform canvasTransform;

    CanvasGroup canvasGroup;

    void Awake()
    {
        // The CanvasGroup is required by SetOpacity, which lets the marker fade the whole bar at
        // once.
        canvasGroup = GetComponent<CanvasGroup>();

        exampleCondition.gameObject.SetActive(false);
    }

    public void Initialize(AbstractFighter _fighter)
    {
        Fighter = _fighter;
        Fighter.MyLifeModule.OnLifeChange += HandleOnLifeChange;

        var hudWidget = gameObject.AddComponent<FighterFloatingWidget>();
        hudWidget.Init(_fighter, anchorOffset);

        // set initial progress
        UpdateLife(Fighter.MyLifeModule.GetPercentage());
        SetupMaxLife();

        // listen for combat manager showing results
        CombatManager.Instance.OnShowingResults += HandleOnGameFinishes;

        // set appropiate color
        if (_fighter.IsPlayer)
        {
            fill.color = playerFillColor;
            background.image.color = playerBackgroundColor;
        }
        else 
        {
            fill.color = enemyFillColor;
            background.image.color = enemyBackgroundColor;
        }
    }

    void OnDisable()
    {
        if (CombatManager.Instance != null)
        {
            CombatManager.Instance.OnShowingResults -= HandleOnGameFinishes;
        }
    }

    void HandleOnLifeChange(LifeModule _who, float _currentLife, float _previous, float _percentage)
    {
        UpdateLife(_percentage);

        // The bar hides only when life goes below zero. A value of exactly zero keeps it visible.
        if (_currentLife < 0)
        {
            CombatManager.Instance.OnShowingResults -= HandleOnGameFinishes;
            gameObject.SetActive(false);
        }
    }

    void HandleOnGameFinishes(MatchResult _matchResult, float _time)
    {
        // Each bar hides unless the match result reports a win.
        if (!_matchResult.IAmTheWinner())
        {
            gameObject.SetActive(false);
        }
    }

    void UpdateLife(float _progress)
    {
        slider.value = _progress;
    }

    public void SetOpacity(float _opacity)
    {
        canvasGroup.alpha = _opacity;
    }

    void SetupMaxLife()
    {
        background.value = Fighter.MyLifeModule.GetMaxLifeClamp();

        // A clamp below 1 shows a separator and fills the remainder with the clamped background.
        // For example, a clamp of 0.75 gives that slider a value of 0.25. A clamp of 1 hides both.
        if (background.value < 1)
        {
            maxLifeSeparator.gameObject.SetActive(true);
            // The separator is reparented directly under this bar's transform.
            maxLifeSeparator.transform.SetParent(transform);

            maxLifeClampedBackground.gameObject.SetActive(true);
            maxLifeClampedBackground.value = 1f - background.value;
        }
        else
        {
            maxLifeSeparator.gameObject.SetActive(false);
            maxLifeClampedBackground.gameObject.SetActive(false);
        }
    }
}
