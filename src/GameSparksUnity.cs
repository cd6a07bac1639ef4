/*
 * Keeps its GameObject alive across scene loads. On the first Init call, it finds or adds a
 * DefaultPlatform component and initializes it, and a public flag then makes later calls return at
 * once. While GameSparksSettings.PreviewBuild is true, each GUI pass draws a label at the
 * bottom-left of the screen.
 */
using UnityEngine;
using GameSparks.Platforms;
using GameSparks.RT;

public class GameSparksUnity : MonoBehaviour {

	public GameSparksSettings settings;
	public bool alreadtInitialized = false;

	// Use this for Awake initialization
	void Awake() {
		DontDestroyOnLoad(gameObject);
	}

	public void Init() {
		if (alreadtInitialized) {
			return;
		}
		DefaultPlatform defaultPlatform = gameObject.GetComponent<DefaultPlatform>();
		if (defaultPlatform == null) {
			defaultPlatform = gameObject.AddComponent<DefaultPlatform>();
		}
		defaultPlatform.Init();
		alreadtInitialized = true;
	}

	void OnGUI() {
		if (GameSparksSettings.PreviewBuild) {
			GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
			GUILayout.BeginVertical();
			GUILayout.FlexibleSpace();
			GUILayout.BeginHorizontal();
			GUILayout.Space(10);
			GUILayout.Label("GameSparks Preview mode", GUILayout.Width(200), GUILayout.Height(25));
			GUILayout.EndHorizontal();
			GUILayout.EndVertical();
			GUILayout.EndArea();
		}
	}
}
