/*
 * Fills a floating name plate with a fighter's class icon, name, side color and power value, then
 * keeps the power current. Player fighters update on every stat change. AI fighters show "--"
 * until the combat manager reports that all enemies are initialized, then show their rounded
 * mission power. While enabled the plate listens to the combat state machine and hides itself once
 * combat proper begins.
 */
using UnityEngine;
using UnityEngine.UI;

public class FighterNameInfo : MonoBehaviour
{
    public Image classIcon;
    public Image nameBackground;
    public Text nameTxt;
    public Text power;
    public Vector3 offset;
    public AbstractFighter Fighter { get; private set; }

    public Color playerColor;
    public Color enemyColor;

    public void Initialize(AbstractFighter _fighter)
    {
        Fighter = _fighter;

        // Initialize must run before the plate is used, because StatsChanged and the enemy handler
        // read Fighter.
        classIcon.sprite = FighterManager.Instance.GetClassSprite(_fighter.type);
        nameTxt.text = _fighter.GetFighterName();
        nameTxt.ArabicFix();

        if(_fighter.Data.isAI)
        {
            power.text = "--";
        }
        else
        {
            power.text = _fighter.MyStats.GetPower(false).ToString();
        }

        var hudWidget = gameObject.AddComponent<FighterFloatingWidget>();
        // TransformVector turns the local offset into a world-space vector, so the fighter's
        // rotation and scale affect where the widget floats.
        hudWidget.Init(_fighter, _fighter.MyTransform.TransformVector(offset));
        nameBackground.color = !_fighter.IsPlayer ? enemyColor : playerColor;

        if (!_fighter.Data.isAI)
        {
            _fighter.MyStats.OnStatChanged += StatsChanged;
        }
        
        // Activating here runs OnEnable when the object was inactive, which attaches the
        // state-change listener.
        gameObject.SetActive(true);
        CombatManager.OnAllEnemiesInitialized += CombatManager_Instance_OnAllEnemiesInitialized;
    }

    void StatsChanged(FighterStats.StatEntry _statEntry, float _oldValue)
    {
        if(Fighter.Data.isAI)
        {
            if(power != null)
            {
                // The mission power is a float, so it is rounded for display, for example 123.6
                // shows as 124.
                power.text = Mathf.RoundToInt(Fighter.GetEnemyMissionPower()).ToString();
            }
        }
        else
        {
            if(power != null)
            {
                power.text = Fighter.MyStats.GetPower(false).ToString();
            }
        }
    }

    void OnEnable()
    {
        CombatManager.Instance.Fsm.OnStateChange += CombatManagerStateChange;
    }

    void OnDisable()
    {
        if (CombatManager.Instance != null)
        {
            CombatManager.Instance.Fsm.OnStateChange -= CombatManagerStateChange;
        }
    }

    void OnDestroy()
    {
        if (CombatManager.Instance != null)
        {
            CombatManager.OnAllEnemiesInitialized -= CombatManager_Instance_OnAllEnemiesInitialized;
        }

        if (Fighter != null)
        {
            Fighter.MyStats.OnStatChanged -= StatsChanged;
        }
    }

    void CombatManagerStateChange(FSM.FSMState _oldState, FSM.FSMState _newState)
    {
        // The plate hides and stops listening on the first switch into the combat state. Any later
        // state changes are ignored until the object is enabled again.
        if (_newState == CombatManager.Instance.combatState)
        {
            gameObject.SetActive(false);
            CombatManager.Instance.Fsm.OnStateChange -= CombatManagerStateChange;
        }
    }

    void CombatManager_Instance_OnAllEnemiesInitialized(CombatManager _combatManager)
    {
        if (Fighter.Data.isAI)
        {
            power.text = Mathf.RoundToInt(Fighter.GetEnemyMissionPower()).ToString();
        }
    }
}
