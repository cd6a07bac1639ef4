using UnityEngine;

namespace ElmeNex
{
    /// <summary>
    /// Entry to the augmented-reality view of a gladiator. AR needs the device's AR session support, which only
    /// ARCore-capable Android devices report; the build carries no AR session plug-in, so no device reports it here.
    /// </summary>
    public static class ARController
    {
        public static bool deviceSupportsAr;

        public static bool IsSupported()
        {
            return Application.platform == RuntimePlatform.Android && ARController.deviceSupportsAr;
        }
    }
}
