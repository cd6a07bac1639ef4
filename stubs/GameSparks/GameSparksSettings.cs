// Stand-in for the GameSparks SDK's GameSparksSettings asset: holds which backend (preview or live)
// the game talks to; no keys or secrets are kept.
using UnityEngine;

public class GameSparksSettings : ScriptableObject
{
    /// <summary>True when the preview (test) backend is in use.</summary>
    public static bool PreviewBuild { get; set; }
}
