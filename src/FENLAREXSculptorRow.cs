using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One orb colour's row in the sculptor window: its title and description, an arrow in the
/// colour, and the statues of each orb size.
/// </summary>
public class FENLAREXSculptorRow : MonoBehaviour
{
    public Text rowTitleAndDesc;
    public Image arrow;
    public FENLAREXSculptorStatueInfo statueTemplate;
    public List<FENLAREXSculptorStatueInfo> instancedStatuesInfo = new List<FENLAREXSculptorStatueInfo>();
}
