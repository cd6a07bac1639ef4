/*
 * Draws a fighter's ground marker in one of three side-specific sprite sets (friend, enemy,
 * neutral) and switches between default, can-be-selected, selected, negative and area displays.
 * Every display first turns off all sprites of the current set through ToggleOff, then enables its
 * own. The marker follows the fighter in LateUpdate. For fighters it also owns a LifeBar instance
 * whose opacity tracks the marker's but never drops below minOpacityForlifeBar. Showing results
 * hides the marker. A ColorScheme must be applied through Initialize or SetScheme before any
 * display call, because they all use currentVars.
 */
using UnityEngine;
using DG.Tweening;

public class FighterWorldMarker : MonoBehaviour
{
    public enum ColorScheme { Friend, Enemy, Neutral, NoChange, Disabled }

    /// <summary>
    /// Holds the sprites, aura renderer, particles and base color for one side. SetColor pushes a
    /// single color to every part at once.
    /// </summary>
    [System.Serializable]
    public class VarsForFighterSide
    {
        public SpriteRenderer defaultMarker;
        public SpriteRenderer canBeSelectedMarker;
        public SpriteRenderer selectedMarker;
        public SpriteRenderer area;
        public SpriteRenderer negativeMarker;
        public Renderer aurea;
        public Color color;
        public ParticleSystem particles;

        public void SetColor()
        {
            SetColor(color);
        }

        public void SetColor(Color _color)
        {
            defaultMarker.color = _color;
            selectedMarker.color = _color;
            canBeSelectedMarker.color = _color;
            area.color = _color;
            aurea.material.color = _color;
            negativeMarker.color = _color;

            var main = particles.main;
            main.startColor = _color;
        }

        public void SetOpacity(float _newOpacity)
        {
            // The side's base color is copied, so changing opacity never alters the stored color
            // itself.
            Color newColor = color;
            newColor.a = _newOpacity;
            SetColor(newColor);
        }
    }

    public VarsForFighterSide friendlyVars;
    public VarsForFighterSide enemyVars;
    public VarsForFighterSide neutralVars;

    public LifeBar lifeBar;

    public float defaultRadius = 5f;
    public float minOpacityForlifeBar = 0.7f;
    public float yOffset = 0.1f;

    VarsForFighterSide currentVars;
    AbstractFighter fighter;
    bool alreadySelected;
    public Color disabledColor = Color.grey;

    bool alreadyInstantiated;

    public void Initialize(NewCombatHud _newCombatHud, ColorScheme _scheme, AbstractFighter _fighter = null)
    {
        fighter = _fighter;

        if (fighter != null && fighter.IsDead())
        {
            gameObject.SetActive(false);
            return;
        }

        // listen for combat manager showing results
        CombatManager.Instance.OnShowingResults -= HandleOnGameFinishes;
        CombatManager.Instance.OnShowingResults += HandleOnGameFinishes;

        if(fighter != null && !alreadyInstantiated)
        {
            // The prefab reference is replaced by the new instance. alreadyInstantiated stops
            // later Initialize calls from cloning again, and they only reshow the existing bar.
            lifeBar = Instantiate(lifeBar);
            lifeBar.transform.SetParent(_newCombatHud.transform, false);
            lifeBar.transform.SetAsFirstSibling();
            lifeBar.gameObject.SetActive(true);

            lifeBar.Initialize(_fighter);

            alreadyInstantiated = true; 
        }
        else
        {
            ToggleLifeBar(true);
        }

        SetScheme(_scheme);
        DefaultMarker(0.5f);
    }

    void OnDisable()
    {
        if (CombatManager.Instance != null)
        {
            CombatManager.Instance.OnShowingResults -= HandleOnGameFinishes;
        }

        if (fighter != null && lifeBar != null)
        {
            lifeBar.gameObject.SetActive(false);
        }
    }

    void HandleOnGameFinishes(MatchResult _matchResult, float _animationTime)
    {
        CombatManager.Instance.OnShowingResults -= HandleOnGameFinishes;
        gameObject.SetActive(false);
    }

    public void SetScheme(ColorScheme _scheme)
    {
        if (_scheme != ColorScheme.Disabled)
        {
            currentVars = GetVarsForScheme(_scheme);
            currentVars.SetColor();
        }
        else
        {
            // Disabled keeps the current side set and only tints it grey. NoChange keeps the set
            // and restores its own color.
            currentVars.SetColor(disabledColor);
        }
    }

    VarsForFighterSide GetVarsForScheme(ColorScheme _scheme)
    {
        VarsForFighterSide toReturn = null;

        switch (_scheme)
        {
            case ColorScheme.Enemy:
                toReturn = enemyVars;
                break;
            case ColorScheme.Friend:
                toReturn = friendlyVars;
                break;
            case ColorScheme.Neutral:
                toReturn = neutralVars;
                break;
            // NoChange returns the set already in use, and an unknown value returns null.
            case ColorScheme.NoChange:
                toReturn = currentVars;
                break;
        }

        return toReturn;
    }

    public void DefaultMarker(float _opacity = 1f)
    {
        SetOpacity(_opacity);
        ToggleOff();
        currentVars.defaultMarker.gameObject.SetActive(true);
    }

    public void CanBeSelectedMarker(float _area)
    {
        // This runs first, so the area is added on top of the can-be-selected display.
        CanBeSelectedMarker();

        if (_area > 0)
        {
            currentVars.area.gameObject.SetActive(true);

            ChangeScale(_area);
        }
    }

    public void CanBeSelectedMarker()
    {
        // alreadySelected makes repeated calls do nothing. DefaultMarker runs ToggleOff, which
        // clears the flag, so the flag is set again at the end.
        if (!alreadySelected)
        {
            DefaultMarker();
            currentVars.canBeSelectedMarker.gameObject.SetActive(true);
            currentVars.particles.gameObject.SetActive(true);
            alreadySelected = true;
        }
    }

    public void SelectedMarker(int _area = 0)
    {
        SetOpacity(1f);

        // When the marker is already in the can-be-selected state, its sprites and particles stay
        // visible under the selected marker. This method never sets alreadySelected.
        if (!alreadySelected)
        {
            ToggleOff();
        }

        currentVars.selectedMarker.gameObject.SetActive(true);
        currentVars.aurea.gameObject.SetActive(true);
        
        if (_area > 0)
        {
            currentVars.area.gameObject.SetActive(true);
            ChangeScale(_area);
        }
    }

    public void NegativeMarker()
    {
        DefaultMarker(0.5f);
        currentVars.negativeMarker.gameObject.SetActive(true);
    }

    public void SetArea(float _meters, ColorScheme _color = ColorScheme.NoChange)
    {
        ToggleOff();
        currentVars.defaultMarker.gameObject.SetActive(true);
        currentVars.area.gameObject.SetActive(true);
        ChangeScale(_meters);

        // SetOpacity sets all sprites to the current side's color at half alpha; the area then
        // takes the requested side's color at the same alpha.
        SetOpacity(0.5f);
        Color newColor = GetVarsForScheme(_color).color;
        newColor.a = 0.5f;
        currentVars.area.color = newColor;
    }

    static readonly float[] AREA_SIZES_TABLE = new float[]
    {
        0f, 2.3f, 3.844498f, 5.398864f, 6.960582f, 8.532038f, 9.97f
    };

    void ChangeScale(float _scale)
    {
        // The meters are truncated to a table index and clamped to the last entry. For example,
        // 3.7 reads index 3, and 10 reads index 6.
        int roundedScale = (int)_scale;

        if (roundedScale >= AREA_SIZES_TABLE.Length)
        {
            roundedScale = AREA_SIZES_TABLE.Length - 1;
        }

        float newScale = AREA_SIZES_TABLE[roundedScale];

        currentVars.area.transform.localScale = Vector3.one * newScale;
    }

    public void ToggleOff()
    {
        alreadySelected = false;
        
        // alreadySelected is reset before the null check, so it is cleared even when no scheme has
        // been applied yet.
        if (currentVars == null)
        {
            return;
        }
        currentVars.defaultMarker.gameObject.SetActive(false);
        currentVars.selectedMarker.gameObject.SetActive(false);
        currentVars.canBeSelectedMarker.gameObject.SetActive(false);
        currentVars.area.gameObject.SetActive(false);
        currentVars.aurea.gameObject.SetActive(false);
        currentVars.negativeMarker.gameObject.SetActive(false);
        if(currentVars.particles != null)
            currentVars.particles.gameObject.SetActive(false);
    }

    public void ToggleLifeBar(bool _toggle)
    {
        if (fighter != null)
        {
            lifeBar.gameObject.SetActive(_toggle);
        }
    }

    public void ForceUpdate()
    {
        if (fighter != null)
        {
            UpdatePosition(fighter.MyTransform.position);
        }
    }

    void LateUpdate()
    {
        ForceUpdate();
    }

    public void UpdatePosition(Vector3 _newPosition)
    {
        _newPosition.y += yOffset;

        transform.position = _newPosition;
    }

    public Color GetCurrentColor()
    {
        return currentVars.defaultMarker.color;
    }

    public float GetRadius()
    {
        float toReturn = 0;

        if (currentVars.defaultMarker.gameObject.activeSelf)
        {
            var localScale = currentVars.defaultMarker.transform.localScale;
            // The radius comes from the active marker's x scale times defaultRadius, for example
            // 1.2 times 5 gives 6. If neither marker is visible the result is 0.
            toReturn = localScale.x * defaultRadius;
        }
        else if (currentVars.selectedMarker.gameObject.activeSelf)
        {
            toReturn = currentVars.selectedMarker.transform.localScale.x * defaultRadius;
        }

        return toReturn;
    }

    void SetOpacity(float _opacity)
    {
        currentVars.SetOpacity(_opacity);

        if (fighter != null)
        {
            // The upper bound is the value itself, so anything below the minimum is raised to it
            // and anything else passes through. With the default 0.7, an opacity of 0.5 gives the
            // life bar 0.7, and 0.9 stays 0.9.
            var newOpacity = Mathf.Clamp(_opacity, minOpacityForlifeBar, _opacity);
            lifeBar.SetOpacity(newOpacity);
        }
    }

    Tween fadeInOutTween;
    void FadeOutAnimation(float _duration)
    {
        // A running fade is finished first, so two fades never drive the opacity at once.
        if(fadeInOutTween != null && !fadeInOutTween.IsComplete())
        {
            fadeInOutTween.Complete(true);
            fadeInOutTween = null;
        }

        // Because of From, the tween starts at alpha 0 and rises to the current side alpha. The
        // yoyo loop then brings it back to 0, so the whole fade takes _duration, after which every
        // marker sprite is turned off.
        fadeInOutTween = DOTween.To
        (
            () => 
            {
                return currentVars.color.a;
            },
            (x) => 
            {
                SetOpacity(x);
            },
            0f, _duration/2f
        )
        .OnComplete(() =>
        {
            ToggleOff();
        })
        .From()
        .SetLoops(2, LoopType.Yoyo);
    }
}
