/*
 * Scales an executer stat by missing life through a curve. Start hooks life changes and applies
 * the first factor unless the action was marked refreshed. Each life change that alters the
 * computed factor cancels the old factor with its reciprocal and applies the new one. A change to
 * zero life or below ends the action.
 */
using UnityEngine;

public class StatModifyWithHealthAction : PassiveActionController
{
	public FighterStatModifierSO.SerializableFighterStatModifier statModifier;
	
    public FighterStatSO stat;

    [Tooltip("Inverse Multiplier: Max Life = 0, 0 Life = Max")]
    public AnimationCurve inverseMultiplierForHealth;

	/// <summary>
	/// Holds the factor currently on the stat; it stays 0 until the first update.
	/// </summary>
	float currentValue;

	public override void InitializeAction (SerializableAction _action, AbstractFighter _executer, AbstractFighter _target, Vector3 _targetPosition)
	{
		base.InitializeAction (_action, _executer, _target, _targetPosition);
	}

	public override void StartExecutingAction (System.Action _callback)
    {
        base.StartExecutingAction (_callback);

        Executer.MyLifeModule.OnLifeChange += HandleOnLifeChange;

        if (!refreshed)
            UpdateStats(Executer.MyLifeModule.GetCurrentLife(), Executer.MyLifeModule.maxLife);
    }

    protected override void RemoveAction(bool _manual, bool _autoDestroy = true)
    {
        base.RemoveAction(_manual, _autoDestroy);

        Executer.MyLifeModule.OnLifeChange -= HandleOnLifeChange;
    }

    void HandleOnLifeChange(LifeModule _who, float _currentLife, float _previous, float _percentage)
    {
        if (_currentLife <= 0.0f)
        {
            EndAction();
            return;
        }


        var previous = CalculateValue(_previous);
        var current = CalculateValue(_currentLife);
        if (previous != current)
        {
            // Refresh receives true only when life went down.
            var refresh = _currentLife < _previous;

            Refresh(refresh);

            UpdateStats(_currentLife, _previous);
        }
    }

    private void UpdateStats(float _currentLife, float _previous)
    {
        // Undoes the previous factor first so only one factor stays in effect.
        if(currentValue != 0)
            Executer.MyStats.ModifyStat(stat.statType, 1/currentValue, false);
        
        currentValue = CalculateValue(_currentLife);

        Executer.MyStats.ModifyStat(stat.statType, currentValue, false);
    }

    float CalculateValue(float _life )
    {
        var max = Executer.MyLifeModule.maxLife;
        var percentage = _life / max;

        // Converts to the missing-life fraction, so 25 of 100 life gives 0.75.
        percentage = 1 - percentage;

        var checkValue = inverseMultiplierForHealth.Evaluate(percentage);

        // If the curve gives 0.6 at 0.75 and Action.value is 0.5, the factor is 1.3.
        var result = 1 + (checkValue * Action.value);

        return result;
    }

    public override string GetReadableEffect(bool _positive)
    {
        // Reports the boost above 1 for the current life.
        return (CalculateValue(Executer.MyLifeModule.GetCurrentLife()) - 1).ToString();
    }
}
