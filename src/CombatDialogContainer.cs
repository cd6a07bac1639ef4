using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The speech bubble of a dialog shown over the combat or the map: holds its text.
/// </summary>
public class CombatDialogContainer : MonoBehaviour
{
    public Text text;

    public void Init(string _text)
    {
        this.text.text = _text;
        this.text.ArabicFix();
    }
}
