using System;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Gives fighters their look: random looks (hair colour, tattoo colour, helmet tints) and the
/// tinting of the skin, hair, beard, eyebrows and helmet materials from a SkinConfig.
/// </summary>
public class SkinManager : MonoBehaviour
{
    public static SkinManager Instance { get; private set; }

    // Tint sets a random helmet can take.
    public HelmetColorsScriptableObject[] helmetColors;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// A fighter's look: the parts (beard or eyebrows, hair, tattoo and its detail), the skin HSL,
    /// the hair and tattoo colours and the four helmet tints.
    /// </summary>
    [Serializable]
    public class SkinConfig
    {
        public string beardName;
        public string hairName;
        public string tattooName;
        public int detailIndex;
        [JsonIgnore]
        public SkinHSLScriptableObject skinHSLScriptableObject;
        public float skinHue;
        public float skinSaturation;
        public float skinLightness;
        public Color hairColor = Color.white;
        public Color tattooColor = Color.white;
        public Color helmetColor1 = Color.white;
        public Color helmetColor2 = Color.white;
        public Color helmetColor3 = Color.white;
        public Color helmetColor4 = Color.white;

        public SkinConfig()
        {
        }

        /// <summary>
        /// Keeps the HSL asset and copies its values, so the look can be saved without it.
        /// </summary>
        public void SaveHSLConfig(SkinHSLScriptableObject _hsl)
        {
            this.skinHSLScriptableObject = _hsl;
            if (_hsl != null)
            {
                this.skinHue = _hsl.hue;
                this.skinSaturation = _hsl.saturation;
                this.skinLightness = _hsl.lightness;
            }
        }

        /// <summary>
        /// Copies every value of the other config into this one.
        /// </summary>
        public void Clone(SkinConfig _other)
        {
            this.CloneParts(_other);
            this.CloneColors(_other);
        }

        public void CloneParts(SkinConfig _other)
        {
            this.beardName = _other.beardName;
            this.hairName = _other.hairName;
            this.tattooName = _other.tattooName;
            this.detailIndex = _other.detailIndex;
        }

        public void CloneColors(SkinConfig _other)
        {
            this.skinHSLScriptableObject = _other.skinHSLScriptableObject;
            this.skinHue = _other.skinHue;
            this.skinSaturation = _other.skinSaturation;
            this.skinLightness = _other.skinLightness;
            this.hairColor = _other.hairColor;
            this.tattooColor = _other.tattooColor;
            this.helmetColor1 = _other.helmetColor1;
            this.helmetColor2 = _other.helmetColor2;
            this.helmetColor3 = _other.helmetColor3;
            this.helmetColor4 = _other.helmetColor4;
        }
    }

    /// <summary>
    /// The saved form of a look. A look can be saved in two steps: its colours first
    /// (PartialConfiguration, with endConfigurationNeeded set), its parts once the fighter's model
    /// generates them (EndConfiguration).
    /// </summary>
    [Serializable]
    public class SavableSkinConfig
    {
        public SkinConfig skinConfig = new SkinConfig();
        public bool endConfigurationNeeded;

        public SavableSkinConfig()
        {
        }

        public SavableSkinConfig GetSavableSkinConfig(SkinConfig _config)
        {
            this.skinConfig = new SkinConfig();
            this.skinConfig.Clone(_config);
            this.endConfigurationNeeded = false;
            return this;
        }

        public SkinConfig GetSkinConfig()
        {
            SkinConfig config = new SkinConfig();
            config.Clone(this.skinConfig);
            return config;
        }

        public void ToggleConfigurationNeeded()
        {
            this.endConfigurationNeeded = !this.endConfigurationNeeded;
        }

        /// <summary>
        /// Takes the colours of the config.
        /// </summary>
        public void PartialConfiguration(SkinConfig _config)
        {
            this.skinConfig.CloneColors(_config);
        }

        /// <summary>
        /// Takes the parts of the config and ends the configuration.
        /// </summary>
        public void EndConfiguration(SkinConfig _config)
        {
            this.skinConfig.CloneParts(_config);
            this.endConfigurationNeeded = false;
        }
    }

    /// <summary>
    /// Rolls the colours of a new look: hair colour, a tattoo colour (with the tattoo chance) and
    /// a helmet tint set.
    /// </summary>
    public void CreateRandomSkinConfig(ref SkinConfig _config, float _tattooChances, Color[] _baseColors, Color[] _baseHairColors)
    {
        if (_baseHairColors != null && _baseHairColors.Length > 0)
        {
            _config.hairColor = _baseHairColors[UnityEngine.Random.Range(0, _baseHairColors.Length)];
        }
        if (_baseColors != null && _baseColors.Length > 0 && UnityEngine.Random.Range(0f, 1f) < _tattooChances)
        {
            _config.tattooColor = _baseColors[UnityEngine.Random.Range(0, _baseColors.Length)];
        }
        if (this.helmetColors != null && this.helmetColors.Length > 0)
        {
            HelmetColorsScriptableObject tint = this.helmetColors[UnityEngine.Random.Range(0, this.helmetColors.Length)];
            _config.helmetColor1 = tint.color1;
            _config.helmetColor2 = tint.color2;
            _config.helmetColor3 = tint.color3;
            _config.helmetColor4 = tint.color4;
        }
    }

    /// <summary>
    /// Tints the skin (HSL, mask, tattoo and its detail) and the hair materials, then the helmet.
    /// </summary>
    public void ConfigureSkin(Material _skin, Material _hair, Material _beard, Material _eyebrows, EquipableItem _helmet, Texture _mask, Texture _tattoo, ref SkinConfig _config)
    {
        if (_skin != null)
        {
            _skin.SetFloat("_Hue", _config.skinHue);
            _skin.SetFloat("_Saturation", _config.skinSaturation);
            _skin.SetFloat("_Lightness", _config.skinLightness);
            _skin.SetTexture("_MaskTex", _mask);
            _skin.SetTexture("_TattooTex", _tattoo);
            _skin.SetFloat("_DetailIndex", _config.detailIndex);
            _skin.SetColor("_TattooColor", _config.tattooColor);
        }
        this.ConfigureHelmetAndHair(_hair, _beard, _eyebrows, _helmet, _config);
    }

    /// <summary>
    /// Colours the hair, beard and eyebrows; a helmet hides the hair and takes the helmet tints.
    /// </summary>
    public void ConfigureHelmetAndHair(Material _hair, Material _beard, Material _eyebrows, EquipableItem _helmet, SkinConfig _config)
    {
        if (_hair != null)
        {
            _hair.SetColor("_Color", _config.hairColor);
            _hair.SetFloat("_Hidden", _helmet != null ? 1f : 0f);
        }
        if (_beard != null)
        {
            _beard.SetColor("_Color", _config.hairColor);
        }
        if (_eyebrows != null)
        {
            _eyebrows.SetColor("_Color", _config.hairColor);
        }
        if (_helmet != null)
        {
            foreach (Renderer renderer in _helmet.GetComponentsInChildren<Renderer>())
            {
                Material material = renderer.material;
                material.SetColor("_Color1", _config.helmetColor1);
                material.SetColor("_Color2", _config.helmetColor2);
                material.SetColor("_Color3", _config.helmetColor3);
                material.SetColor("_Color4", _config.helmetColor4);
            }
        }
    }
}
