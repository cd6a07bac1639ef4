// Stand-in for the NativeShare plug-in component: there is no share sheet; sharing does nothing.
using UnityEngine;

public class NativeShare : MonoBehaviour
{
    public void ShareScreenshotWithText(string _text)
    {
    }
}
