// Stand-in for Unity's Standard Assets image effects (UnityStandardAssets.ImageEffects): camera
// components that only hold whether they are on; nothing is rendered.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Antialiasing : MonoBehaviour
    {
    }

    public class Bloom : MonoBehaviour
    {
    }

    public class BloomOptimized : MonoBehaviour
    {
    }

    public class ScreenSpaceAmbientOcclusion : MonoBehaviour
    {
    }
}
