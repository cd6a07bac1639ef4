/*
 * While game data exists, lists each save-game stat as a green "key: value" label in a group
 * starting 300 pixels down.
 */
using UnityEngine;

public class TempSaveGameStatsOnGUI : MonoBehaviour {

	void OnGUI () {
		
		if(GameFSM.gameData == null)
			return;


		GUI.BeginGroup (new Rect (0, 300, 1000, 600));
		GUI.color = Color.green;
		GUIStyle gs = new GUIStyle("label");
		gs.fontSize = 14;
		foreach(var pair in GameFSM.gameData.saveGameStats)
			GUILayout.Label(string.Format("{0}: {1}", pair.Key, pair.Value), gs);
		GUI.EndGroup();
	}
}
