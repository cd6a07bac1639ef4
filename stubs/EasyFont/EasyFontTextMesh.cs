// Stand-in for the EasyFont plug-in's EasyFontTextMesh component: holds its text; nothing is drawn.
using UnityEngine;

public class EasyFontTextMesh : MonoBehaviour
{
    [SerializeField]
    private string text = string.Empty;

    public string Text
    {
        get { return this.text; }
        set { this.text = value; }
    }
}
