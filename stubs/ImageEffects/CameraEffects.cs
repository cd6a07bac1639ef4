// Stand-in for the camera effect plug-ins the game switches and tunes (Amplify Color, Beautify,
// FxPro): components holding the values set; nothing is rendered.
using UnityEngine;

public class AmplifyColorEffect : MonoBehaviour
{
    public Texture2D LutTexture;
}

namespace BeautifyEffect
{
    public class Beautify : MonoBehaviour
    {
    }
}

namespace FxProNS
{
    public enum EffectsQuality
    {
        Fastest
    }

    /// <summary>FxPro's depth-of-field settings.</summary>
    public class DOFHelperParams
    {
        public bool AutoFocus;
        public float FocalLengthMultiplier;
        public float DepthCompression;
        public float DOFBlurSize;
        public Transform Target;
    }
}

public class FxPro : MonoBehaviour
{
    public FxProNS.EffectsQuality Quality;
    public bool DOFEnabled;
    public bool BloomEnabled;
    public bool ColorEffectsEnabled;
    public bool LensCurvatureEnabled;
    public bool ChromaticAberration;
    public bool BlurCOCTexture;
    public float LensDirtIntensity;
    public float FilmGrainIntensity;
    public float FilmGrainTiling;
    public float VignettingIntensity;
    public FxProNS.DOFHelperParams DOFParams = new FxProNS.DOFHelperParams();
}
