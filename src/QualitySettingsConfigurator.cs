/*
 * Holds the game's graphics settings in a singleton that survives scene loads. It picks a preset
 * or the player's saved options and pushes them into Unity's quality level, graphics tier, shader
 * LOD, rim shader keywords and texture limit. It also exposes the resulting flags for scene
 * scripts to read. Initialize runs once and goes through DetectQuality, either to SetQuality,
 * which applies a preset and writes it into GameFSM.userSaveGame, or to ApplySavedConfig, which
 * reads that save data. SaveGraphicSettings and ApplySavedConfig encode the same options in
 * opposite directions, so changing one mapping needs the other changed to match.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class QualitySettingsConfigurator : MonoBehaviour
{
    #region Internal Structures

    public enum QualitySelector
    {
        Quality0,
        QualityAndroidBase,
        Quality1,
        Quality2,
        Quality3,
        Quality4,
        Quality5,

    }

    public delegate void QualityChangeDelegate(QualitySettingsConfigurator _qualityConfigurator);

    #endregion


    #region Events

    /// <summary>
    /// Raised at the end of SetQuality and ApplySavedConfig, after all flags and Unity settings are
    /// in place.
    /// </summary>
    public event QualityChangeDelegate OnQualityChange;

    #endregion


    #region Public Variables

    /// <summary>
    /// GetSavedResolutionMultiplier maps saved index 0 to HALF and index 1 to MID.
    /// </summary>
    public static readonly float HALF_RESOLUTION_MULTIPLIER = 0.5f;
    public static readonly float MID_RESOLUTION_MULTIPLIER = 0.75f;
    public static readonly float IOS_RESOLUTION_MULTIPLIER_FOR_MID_DEVICES = 0.9375f;

    #endregion


    //Singleton

    #region Public Properties

    public QualitySelector Quality { get; private set; }
    public bool UseRTAntialiasing { get; private set; }
    public bool UseMSAA { get; private set; }
    public bool UseFXAA { get; private set; }
    public bool UseHDR { get; private set; }
    public bool UseDOF { get; private set; }
    public bool UseBeautify { get; private set; }
    public int MaxNumberOfSlavesInCity { get; private set; }
    public int MaxNumberOfFightersInCity { get; private set; }
    public bool UseUnlitForScenario { get; private set; }
    /// <summary>
    /// Scale for rendering resolution. Initialize and DetectQuality set it to 1, and SetQuality
    /// replaces it with its argument. For saved options it is clamped to the screen width.
    /// </summary>
    public float resolutionMultiplier { get; private set; }

    /// <summary>
    /// When the static field is null, lazily finds an active QualitySettingsConfigurator. It
    /// returns null if none is found, and QualitySceneConfigurator dereferences the result
    /// directly.
    /// </summary>
    public static QualitySettingsConfigurator Instance
    {
        get {
            if(instance == null)
            {
                var findInstance = GameObject.FindObjectOfType<QualitySettingsConfigurator>() as QualitySettingsConfigurator;
                if(findInstance != null)
                {
                    instance = findInstance;
                }
            }

            return instance;
        }
    }

    #endregion 


    #region Private Variables

    /// <summary>
    /// Bounds on Screen.width times the multiplier, enforced by ClampResolutionMultiplier.
    /// </summary>
    static readonly float MIN_HORIZONTAL_RESOLUTION = 960f;
    static readonly float MAX_HORIZONTAL_RESOLUTION = 1920f;

    public QualitySelector debugQuality;

    private bool unSupported = false;

    #endregion

    public bool testModeEnable = false;
    public float testResolutionMultiplier;

    private static QualitySettingsConfigurator instance;

    private bool initialized = false;

    #region MonoBehaviour

    /// <summary>
    /// Keeps the object across scene loads so the static instance stays valid after scene changes.
    /// </summary>
    private void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }

    #endregion


    #region Public Methods

    /// <summary>
    /// Later calls return at once. Assigning instance before reading Instance makes the getter
    /// return this object without searching, so this object becomes the singleton even if another
    /// exists.
    /// </summary>
    public void Initialize()
    {
        if (initialized) return;
        resolutionMultiplier = 1f;
        instance = this;
        instance = Instance;
        // Applies the saved options if the player has changed them, otherwise the default preset.
        DetectQuality();
        initialized = true;
    }

    #endregion


    #region Private Methods
    
    /// <summary>
    /// The multiplier is reset to 1, so the preset path passes 1 to SetQuality, which saves it as
    /// index 2. If only testModeEnable is set, ApplySavedConfig returns at its first check, so
    /// nothing is applied and no event is raised.
    /// </summary>
    void DetectQuality()
    {
        resolutionMultiplier = 1f;


        if (GameFSM.userSaveGame.hasChangedGraphicOptions||testModeEnable)
        {
            ApplySavedConfig();
        }
        else
        {
            // The preset passed on to SetQuality is QualityAndroidBase.
            QualitySelector DeviceQuality = QualitySelector.Quality5;
            DeviceQuality = QualitySelector.QualityAndroidBase;
            SetQuality(DeviceQuality, resolutionMultiplier);
        }
    }

    public bool isIpad()
    {
        return false;
    }

    /// <summary>
    /// Stores Quality and the multiplier, then applies either the unSupported fallback or the
    /// preset's tier, shader LOD, Unity quality level, rim keywords and flags. It then saves the
    /// result to the save game and raises OnQualityChange. The multiplier is kept as given, not
    /// clamped to the screen.
    /// </summary>
    public void SetQuality(QualitySelector _quality, float _resolutionMultiplier)
    {
        this.Quality = _quality;
        this.resolutionMultiplier = _resolutionMultiplier;

        //Reset the Shader Maximum LOD to its default value

        Shader.globalMaximumLOD = int.MaxValue;


        // Every path below sets the shader LOD itself, so the reset above only remains for a
        // Quality value that no case matches. The fallback uses quality level 0 and LOD 100, turns
        // every effect off, allows no city slaves or fighters, and forces half resolution over the
        // argument.
        if(unSupported)
        {
            Graphics.activeTier = GraphicsTier.Tier1;
            Shader.globalMaximumLOD = 100;
            QualitySettings.SetQualityLevel(0, true);
            ToggleRim(false);
            UseRTAntialiasing = false;
            UseMSAA = false;
            UseFXAA = false;
            UseBeautify = false;
            UseHDR = false;
            MaxNumberOfSlavesInCity = 0;
            MaxNumberOfFightersInCity = 0;
            UseDOF = false;
            UseUnlitForScenario = true;
            resolutionMultiplier = HALF_RESOLUTION_MULTIPLIER;
        }
        else
        {
            // Presets differ mainly in tier, quality level (2, 3 or 4) and city crowd limits.
            // Quality0 and Quality1 differ only in MaxNumberOfSlavesInCity, 2 against 5.
            switch (Quality)
            {
                case QualitySelector.Quality0:
                    {
                        Graphics.activeTier = GraphicsTier.Tier1;
                        Shader.globalMaximumLOD = 550;
                        QualitySettings.SetQualityLevel(2, true);
                        ToggleRim(false);
                        UseRTAntialiasing = false;
                        UseMSAA = false;
                        UseFXAA = false;
                        UseBeautify = false;
                        UseHDR = false;
                        MaxNumberOfSlavesInCity = 2;
                        MaxNumberOfFightersInCity = 2;
                        UseDOF = false;
                        UseUnlitForScenario = true;
                        // Quality2 to Quality4, QualityAndroidBase and the unsupported path
                        // leave masterTextureLimit untouched and keep the previous value, and that
                        // value is what SaveGraphicSettings saves as hdTextures.
                        QualitySettings.masterTextureLimit = 1;
                        break;
                    }
                case QualitySelector.Quality1:
                    {
                        Graphics.activeTier = GraphicsTier.Tier1;
                        Shader.globalMaximumLOD = 550;
                        QualitySettings.SetQualityLevel(2, true);
                        ToggleRim(false);
                        UseRTAntialiasing = false;
                        UseMSAA = false;
                        UseFXAA = false;
                        UseBeautify = false;
                        UseHDR = false;
                        MaxNumberOfSlavesInCity = 5;
                        MaxNumberOfFightersInCity = 2;
                        UseDOF = false;
                        UseUnlitForScenario = true;
                        QualitySettings.masterTextureLimit = 1;
                        break;
                    }
                // Same as Quality1 except for Tier2, HDR on and a texture limit left as it was.
                case QualitySelector.QualityAndroidBase:
                    {
                        Graphics.activeTier = GraphicsTier.Tier2;
                        Shader.globalMaximumLOD = 550;
                        QualitySettings.SetQualityLevel(2, true);
                        ToggleRim(false);
                        UseRTAntialiasing = false;
                        UseMSAA = false;
                        UseFXAA = false;
                        UseBeautify = false;
                        UseHDR = true;
                        MaxNumberOfSlavesInCity = 5;
                        MaxNumberOfFightersInCity = 2;
                        UseDOF = false;
                        UseUnlitForScenario = true;
                        break;
                    }

                case QualitySelector.Quality2:
                    {
                        Graphics.activeTier = GraphicsTier.Tier2;
                        QualitySettings.SetQualityLevel(3, true);
                        Shader.globalMaximumLOD = int.MaxValue;
                        ToggleRim(true);
                        UseRTAntialiasing = false;
                        UseMSAA = false;
                        UseFXAA = false;
                        UseBeautify = false;
                        UseHDR = true;
                        MaxNumberOfSlavesInCity = 7;
                        MaxNumberOfFightersInCity = 4;
                        UseDOF = false;
                        UseUnlitForScenario = false;
                        break;
                    }
                case QualitySelector.Quality3:
                    {
                        Graphics.activeTier = GraphicsTier.Tier3;
                        Shader.globalMaximumLOD = int.MaxValue;
                        QualitySettings.SetQualityLevel(3, true);
                        ToggleRim(true);
                        UseRTAntialiasing = true;
                        UseMSAA = false;
                        UseFXAA = false;
                        UseBeautify = false;
                        UseHDR = true;
                        MaxNumberOfSlavesInCity = 10;
                        MaxNumberOfFightersInCity = 10;
                        UseDOF = true;
                        UseUnlitForScenario = false;
                        break;
                    }
                case QualitySelector.Quality4:
                    {
                        Graphics.activeTier = GraphicsTier.Tier3;
                        QualitySettings.SetQualityLevel(4, true);
                        UseRTAntialiasing = true;
                        ToggleRim(true);
                        UseMSAA = false;
                        UseFXAA = false;
                        UseBeautify = false;
                        UseHDR = true;
                        MaxNumberOfSlavesInCity = 10;
                        MaxNumberOfFightersInCity = 12;
                        UseDOF = true;
                        Shader.globalMaximumLOD = int.MaxValue;
                        UseUnlitForScenario = false;
                        break;
                    }
                // The only preset that turns on FXAA and Beautify and forces full-resolution
                // textures. It shares tier, quality level and crowd limits with Quality4.
                case QualitySelector.Quality5:
                    {
                        Graphics.activeTier = GraphicsTier.Tier3;
                        Shader.globalMaximumLOD = int.MaxValue;
                        QualitySettings.SetQualityLevel(4, true);
                        UseRTAntialiasing = true;
                        ToggleRim(true);
                        UseMSAA = false;
                        UseBeautify = true;
                        UseFXAA = true;
                        QualitySettings.masterTextureLimit = 0;
                        UseHDR = true;
                        MaxNumberOfSlavesInCity = 10;
                        MaxNumberOfFightersInCity = 12;
                        UseDOF = true;
                        UseUnlitForScenario = false;
                        break;
                    }
            } 
        }

        // Saving here writes the preset's flags into the option fields that ApplySavedConfig
        // reads. For example, Quality3 saves hqShaders true and, with 10 fighters,
        // multipleGladiatorsCity true. hasChangedGraphicOptions is not set by this save.
        SaveGraphicSettings();

        //Inform the change of quality
        if (OnQualityChange != null)
        {
            OnQualityChange(this);
        }
    }



    /// <summary>
    /// Scales the multiplier so that Screen.width times it lands between 960 and 1920. Width 1280
    /// at 0.5 gives 640, so the overhead is 1.5 and the result 0.75. Width 2560 at 1 gives 2560, so
    /// the result is 1920/2560 = 0.75. It only returns the value; the caller stores it.
    /// </summary>
    float ClampResolutionMultiplier()
    {
        float multiplier = resolutionMultiplier;

        int horizontalResolution = Screen.width;
        float finalHorizontalResolution = horizontalResolution * resolutionMultiplier;

        if(finalHorizontalResolution < MIN_HORIZONTAL_RESOLUTION)
        {
            float overhead = MIN_HORIZONTAL_RESOLUTION / finalHorizontalResolution;
            multiplier *= overhead;
            return multiplier;
        }
        else if(finalHorizontalResolution > MAX_HORIZONTAL_RESOLUTION)
        {
            multiplier *= MAX_HORIZONTAL_RESOLUTION / finalHorizontalResolution;
        }

        return multiplier;
    }



    /// <summary>
    /// Does nothing unless the player has changed graphic options. hqShaders drives RT
    /// antialiasing, the unlit scenario swap, the rim keywords and the shader LOD, and DOF needs
    /// both antialiasing options. Unlike SetQuality, it does not write back to the save.
    /// </summary>
    public void ApplySavedConfig()
    {
        if (!GameFSM.userSaveGame.hasChangedGraphicOptions) return;

        UseRTAntialiasing = GameFSM.userSaveGame.hqShaders;
        UseUnlitForScenario = !GameFSM.userSaveGame.hqShaders;
        UseDOF = GameFSM.userSaveGame.antialiasingCity && GameFSM.userSaveGame.antialiasingCombat;
        UseMSAA = GameFSM.userSaveGame.antialiasingCity;
        UseFXAA = GameFSM.userSaveGame.antialiasingCombat;
        UseBeautify = GameFSM.userSaveGame.beautify;
        UseHDR = GameFSM.userSaveGame.hdr;

        // hdr plus hqShaders gives Tier3, hdr alone gives Tier2, and anything else gives Tier1, so
        // hqShaders without hdr still ends up on Tier1.
        if (UseHDR && GameFSM.userSaveGame.hqShaders)
        {
            Graphics.activeTier = GraphicsTier.Tier3;
        }
        else if (UseHDR && !GameFSM.userSaveGame.hqShaders)
        {
            Graphics.activeTier = GraphicsTier.Tier2;
        }
        else
        {
            Graphics.activeTier = GraphicsTier.Tier1;
        }

        if(GameFSM.userSaveGame.hqShaders)
        {
            ToggleRim(true);
            Shader.globalMaximumLOD = int.MaxValue;
        }
        else
        {
            ToggleRim(false);
            Shader.globalMaximumLOD = 550;
        }

        if (GameFSM.userSaveGame.multipleGladiatorsCity)
        {
            MaxNumberOfSlavesInCity = 10;
            MaxNumberOfFightersInCity = 10;
        }
        else
        {
            MaxNumberOfSlavesInCity = 5;
            MaxNumberOfFightersInCity = 2;
        }

        // Saved values 0, 1 and 2 select Unity quality levels 2, 3 and 4; any other value leaves
        // the current level in place.
        switch (GameFSM.userSaveGame.shadowQuality)
        {
            case 0:
                {
                    QualitySettings.SetQualityLevel(2, true);
                    break;
                }
            case 1:
                {
                    QualitySettings.SetQualityLevel(3, true);
                    break;
                }
            case 2:
                {
                    QualitySettings.SetQualityLevel(4, true);
                    break;
                }
        }


        if (GameFSM.userSaveGame.hdTextures)
        {
            QualitySettings.masterTextureLimit = 0;
        }
        else
        {
            QualitySettings.masterTextureLimit = 1;
        }

        // The saved index becomes a multiplier and is then clamped to the screen, so the applied
        // value can differ from the stored one: index 0 on a 1280-wide screen becomes 0.75.
        resolutionMultiplier = GetSavedResolutionMultiplier();
        resolutionMultiplier = ClampResolutionMultiplier();

        if (OnQualityChange != null)
        {
            OnQualityChange(this);
        }
        
    }

    /// <summary>
    /// Saved index 0, 1 and 2 give 0.5, 0.75 and 1; any other index returns 0.
    /// </summary>
    public float GetSavedResolutionMultiplier()
    {
        float multiplier = 0f;
        switch (GameFSM.userSaveGame.resolutionMultiplier)
        {
            case 0:
                multiplier = HALF_RESOLUTION_MULTIPLIER;
                break;
            case 1:
                multiplier = MID_RESOLUTION_MULTIPLIER;
                break;
            case 2:
                multiplier = 1f;
                break;
        }

        return multiplier;
    }


    /// <summary>
    /// Below 0.6 saves 0, above 0.8 saves 2, and anything else saves 1. So 0.5 saves 0, 0.75 saves
    /// 1, and 0.9375 or 1 save 2; these reload as 0.5, 0.75 and 1.
    /// </summary>
    private int ConvertCurrentResolutionMultiplierToSavable()
    {
        int savable = 0;
        if(resolutionMultiplier<0.6f)
        {
            savable = 0;
        }
        else if(resolutionMultiplier>0.8f)
        {
            savable = 2;
        }
        else
        {
            savable = 1;
        }
        return savable;
    }

    /// <summary>
    /// Writes the current Unity settings and flags into the save game; nothing is written while the
    /// save game is null.
    /// </summary>
    public void SaveGraphicSettings()
    {
       
        if(GameFSM.userSaveGame!= null)
        {
            if(QualitySettings.masterTextureLimit==0)
            {
                GameFSM.userSaveGame.hdTextures = true;
            }
            else
            {
                GameFSM.userSaveGame.hdTextures = false;
            }
            GameFSM.userSaveGame.antialiasingCity = UseMSAA;
            GameFSM.userSaveGame.antialiasingCombat = UseFXAA;
            GameFSM.userSaveGame.beautify = UseBeautify;
            GameFSM.userSaveGame.hqShaders = !UseUnlitForScenario;
            GameFSM.userSaveGame.hdr = UseHDR;

            // More than 7 fighters counts as multiple gladiators. ApplySavedConfig turns that back
            // into 10 slaves and 10 fighters, or otherwise 5 and 2.
            if (MaxNumberOfFightersInCity>7)
            {
                GameFSM.userSaveGame.multipleGladiatorsCity = true;
            }
            else
            {
                GameFSM.userSaveGame.multipleGladiatorsCity = false;
            }

            // Levels 0 to 2 save as 0, level 3 as 1, and level 4 or higher as 2. Since 0 reloads
            // as level 2, levels 0 and 1 come back as level 2.
            switch (QualitySettings.GetQualityLevel())
            {
                case 0:
                    {
                        GameFSM.userSaveGame.shadowQuality = 0;
                        break;
                    }
                case 1:
                    {
                        GameFSM.userSaveGame.shadowQuality = 0;
                        break;
                    }
                case 2:
                    {
                        GameFSM.userSaveGame.shadowQuality = 0;
                        break;
                    }
                case 3:
                    {
                       GameFSM.userSaveGame.shadowQuality = 1;
                        break;
                    }
                case 4:
                    {
                        GameFSM.userSaveGame.shadowQuality = 2;
                        break;
                    }
                default:
                    {
                        GameFSM.userSaveGame.shadowQuality = 2;
                        break;
                    }
            }

            GameFSM.userSaveGame.resolutionMultiplier = ConvertCurrentResolutionMultiplierToSavable();
        }
    }

    /// <summary>
    /// Enables one rim keyword and disables the other, so after any call exactly one of the pair is
    /// set globally.
    /// </summary>
    private void ToggleRim(bool _option)
    {
        if (_option)
        {
            Shader.EnableKeyword("USE_RIM_ON");
            Shader.DisableKeyword("USE_RIM_OFF");
        }
        else
        {
            Shader.EnableKeyword("USE_RIM_OFF");
            Shader.DisableKeyword("USE_RIM_ON");
        }
    }

    #endregion


}
