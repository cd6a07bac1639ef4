/*
 * Asset pairing a level id with challenge matches, plus a lookup that picks the collection for a
 * level.
 */
using UnityEngine;

public class RandomMatchesCollection : ScriptableObject
{
	public string levelId;
	public ChallengeMatch[] randomMatches;

	const string COMPATIBLE_WITH_ALL_LEVELS_KEYWORD = "ALL";

	/// <summary>
	/// Returns the first collection, in array order, whose levelId is "ALL" or equals _level, or a
	/// random one if none match; null or empty input gives null and a null scene name.
	/// </summary>
	public static RandomMatchesCollection SearchRandomMatchesForLevel(string _level, RandomMatchesCollection[] _randomMatchesCollection, out string _OutBattleArenaSceneName)
	{
		_OutBattleArenaSceneName = null;
		if(_randomMatchesCollection == null || _randomMatchesCollection.Length == 0)
		{
			return null;
		}

		RandomMatchesCollection collectionToUse = null;
		for (int i = 0; i < _randomMatchesCollection.Length; i++)
		{
			var levelIdFromSO = _randomMatchesCollection[i].levelId;
			if(levelIdFromSO == COMPATIBLE_WITH_ALL_LEVELS_KEYWORD || levelIdFromSO == _level)
			{
				collectionToUse = _randomMatchesCollection[i];
				break;
			}
		}

		if(collectionToUse == null)
		{
			collectionToUse = _randomMatchesCollection[Random.Range(0, _randomMatchesCollection.Length)];
		}
		// An "ALL" collection uses the requested level as the scene name; otherwise the
		// collection's own levelId is used, which after the random fallback differs from _level.
		_OutBattleArenaSceneName = (collectionToUse.levelId == COMPATIBLE_WITH_ALL_LEVELS_KEYWORD) ? _level : collectionToUse.levelId;
		return collectionToUse;
	}

}
