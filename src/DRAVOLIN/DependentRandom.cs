using System.Collections.Generic;
using UnityEngine;

namespace DRAVOLIN
{
	/// <summary>
	/// Random rolls whose odds depend on the earlier rolls of the same id, so streaks are rarer:
	/// a missed chance grows by its base chance until it procs, and in a weighted choice the
	/// options not picked gain their base weight. Numbers come from CombatRandom's stream seedID,
	/// so seeded combats replay the same. With _dependent false a roll is plain.
	/// </summary>
	public class DependentRandom : Singleton<DependentRandom>
	{
		public static string seedID = "DependentRandom";

		private Dictionary<string, int> misses = new Dictionary<string, int>();
		private Dictionary<string, float[]> bonusWeights = new Dictionary<string, float[]>();

		public bool IsProcked(string _id, float _chance, bool _dependent = true)
		{
			int missCount = 0;
			if (_dependent)
			{
				this.misses.TryGetValue(_id, out missCount);
			}
			float chance = Mathf.Clamp01(_chance * (1 + missCount));
			bool procked = CombatRandom.Range(seedID, 0f, 1f, "DependentRandom.IsProcked " + _id) < chance && _chance > 0f;
			if (_dependent)
			{
				this.misses[_id] = procked ? 0 : missCount + 1;
			}
			return procked;
		}

		/// <summary>
		/// Index chosen by weight (-1 when every weight is 0).
		/// </summary>
		public int WhatProcked(string _id, float[] _weights, bool _dependent = true)
		{
			float[] bonus = null;
			if (_dependent && (!this.bonusWeights.TryGetValue(_id, out bonus) || bonus.Length != _weights.Length))
			{
				bonus = new float[_weights.Length];
				this.bonusWeights[_id] = bonus;
			}

			float total = 0f;
			for (int i = 0; i < _weights.Length; i++)
			{
				total += Mathf.Max(0f, _weights[i]) + (bonus != null ? bonus[i] : 0f);
			}
			if (total <= 0f)
			{
				return -1;
			}

			float roll = CombatRandom.Range(seedID, 0f, total, "DependentRandom.WhatProcked " + _id);
			int picked = _weights.Length - 1;
			for (int i = 0; i < _weights.Length; i++)
			{
				roll -= Mathf.Max(0f, _weights[i]) + (bonus != null ? bonus[i] : 0f);
				if (roll <= 0f)
				{
					picked = i;
					break;
				}
			}

			if (bonus != null)
			{
				for (int i = 0; i < bonus.Length; i++)
				{
					bonus[i] = i == picked ? 0f : bonus[i] + Mathf.Max(0f, _weights[i]);
				}
			}
			return picked;
		}
	}
}
