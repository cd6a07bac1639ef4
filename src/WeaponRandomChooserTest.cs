/*
 * Reads curve at the ratio of evaluatedWeaponPower to levelPower, minus one. Equal powers read it
 * at 0, and 150 against 100 reads it at 0.5. The inspector exposes EvaluateCurve.
 */
using UnityEngine;
using GameSparks.Api.Responses;
using GameSparks.Core;
using AdvancedInspector;


public class WeaponRandomChooserTest : MonoBehaviour {

    public float evaluatedWeaponPower;
    public float levelPower;

    [Inspect]
    public AnimationCurve curve;

    [Inspect]
    void EvaluateCurve() {
        float evaluator = (evaluatedWeaponPower / levelPower)-1;
        float weaponPower = curve.Evaluate(evaluator);
    }
}
