/*
 * ScriptableObject that maps a metalevel to a minimum and maximum time and interpolates between
 * them by training progress.
 */
using System;
using UnityEngine;

public class TrainingLossTimes : ScriptableObject
{

    [Serializable]
    public class MinMaxTimeBundle {
        public float minTime;
        public float maxTime;
    }

    public MinMaxTimeBundle[] times;



    public float GetLossTime(int _metalevel, float _trainingLevel)
    {
        float minTime = times[_metalevel].minTime;
        float maxTime = times[_metalevel].maxTime;
        // min 10, max 30, training 5 of maxTraining 10 gives 0.5, so the result is 20. Lerp clamps
        // progress to [0, 1].
        float completion = _trainingLevel / FighterManager.Instance.maxTraining;
        float result = Mathf.Lerp(minTime, maxTime, completion);
        return result;
    }
}
