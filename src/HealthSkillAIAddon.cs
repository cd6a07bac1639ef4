/*
 * Rates a skill target by its life fraction as MAX, MIN or NORMAL, and lessIsBetter swaps the two
 * extremes.
 */
using UnityEngine;

public class HealthSkillAIAddon : SkillAIDirectorAddon
{
    public bool lessIsBetter;

	[Range(0f, 1f)]
	public float high = 0.85f;

	[Range(0f, 1f)]
	public float low = 0.2f;

	public override int EvaluateAddon(AbstractFighter _executer, AbstractFighter _target, Vector3 _position)
	{
		int result = NORMAL;
		float percentageLife = _target.MyLifeModule.GetPercentage();

		// At 0.9 life with lessIsBetter false the result is MAX; at 0.5 it stays NORMAL.
		if (percentageLife >= high)
		{
			result = lessIsBetter ? MIN : MAX;
		}
		else if (percentageLife <= low)
        {
			result = lessIsBetter ? MAX : MIN;
        }

		return result;
	}
}
