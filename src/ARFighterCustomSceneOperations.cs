using UnityEngine;

/// <summary>
/// The AR mode's scene setup for a gladiator: which fighter the AR scene shows.
/// </summary>
public class ARFighterCustomSceneOperations : MonoBehaviour
{
    public FighterData fighterData;
}
