/*
 * Stores a single Gradient as a reusable ScriptableObject asset.
 */
using UnityEngine;

public class GradientSO : ScriptableObject
{
	public Gradient gradient;
}
