/*
 * Asset holding four colours, set in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelmetColorsScriptableObject : ScriptableObject {
	public Color color1, color2, color3, color4;
}
