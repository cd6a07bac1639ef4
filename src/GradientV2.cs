using UnityEngine;

/// <summary>
/// A two-colour vertical gradient for a UI graphic: vertex1 at the top, vertex2 at the bottom.
/// </summary>
public class GradientV2 : MonoBehaviour
{
    public Color vertex1 = Color.white;
    public Color vertex2 = Color.white;
}
