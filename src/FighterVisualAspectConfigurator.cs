/*
 * Builds and applies a fighter's look. Skin configs come from random rolls over the inspector
 * lists, or from the premium and fixed config assets, with a fallback chain premium → fixed →
 * generated. ApplySkinConfig loads the beard, hair and eyebrow prefabs from Resources, parents
 * them to this object and combines the skinned meshes. It then finds the skin material and hands
 * everything to SkinManager.Instance. ApplyHelmetSkinConfig reuses materials already on the model
 * instead of loading anything. OnDestroy releases the skin material instance and its main texture.
 */
using System;
using UnityEngine;
using UnityEngine.AI;
using DG.Tweening;
using System.Linq;
using UnityEngine.UI;

public class FighterVisualAspectConfigurator : MonoBehaviour
{
    #region Variables
    [Tooltip("Only works in the editor")]
    public bool keepOriginalTexture;

    [Range(0,1)]
    [Tooltip("Chances of having beard when random is roll")]
    public float beardChance = .5f;
    [Range(0, 1)]
    [Tooltip("Chances of having hair when random is roll")]
    public float hairChance = .5f;
    [Tooltip("Chances of tatoos when random is roll")]
    [Range(0, 1)]
    public float tattooChances = .5f;

    public SkinHSLScriptableObject[] possibleSkinHSLColors;
    const string DEFAULT_POSE_NAME = "ThumbnailPose";

    public String[] beards;
    public String[] hairs;
    public String maskTexture;
    public String[] tattooTextures;
    public String eyebrows;

    public Color[] baseColorsForRandom;
    public Color[] baseColorForRandomHair;
    public SkinConfigScriptableObject[] fixedSkinConfigs;
    public SkinConfigScriptableObject[] premiumSkinConfigs;
    
    public Avatar avatar;


    private Texture originalTexture;

    /// <summary>
    /// Shared working config: GenerateRandomSkinConfig and ChooseRandomSkinHSLColor write into it,
    /// and ApplySkinConfig overwrites it.
    /// </summary>
    SkinManager.SkinConfig skinConfig;

    /// <summary>
    /// Set by ApplySkinConfig and destroyed in OnDestroy.
    /// </summary>
    Material originalMaterial;

    const String DEFAULT_MISC_ROUTE = "Fighters/Visual/";
    const String DEFAULT_TATTOO_MASK_ROUTE = "Fighters Texures/";
    #endregion Variables
    #region Build
    /// <summary>
    /// Generates the random skin config.
    /// </summary>
    /// <returns>The random skin config.</returns>

    public SkinManager.SkinConfig GenerateRandomSkinConfig() {
        skinConfig = new SkinManager.SkinConfig();

        // The float roll is compared against the chance: with beardChance 0.5, a roll of 0.3 picks
        // a random beard.
        if (UnityEngine.Random.Range(0f, 1f) < beardChance) {
            skinConfig.beardName = GetRandomBeardPath();
        }
        else {
            // Without a beard, the eyebrows prefab name is stored as the beard. ApplySkinConfig
            // then loads it through the beard path, gets a non-null material and skips its
            // separate eyebrows load.
            skinConfig.beardName = eyebrows;
        }

        // When this roll fails, hairName stays as the new SkinConfig left it.
        if (UnityEngine.Random.Range(0f, 1f) < hairChance) {
            skinConfig.hairName = GetRandomHairPath();
        }
        

        // A tattoo name is always chosen; the integer Range excludes its upper bound, so any index
        // from 0 to Length-1 can come out.
        skinConfig.tattooName = tattooTextures[UnityEngine.Random.Range(0, tattooTextures.Length)];

        if (UnityEngine.Random.Range(0f, 1f) < tattooChances) {
            // Integer Range(1, 5) yields 1 to 4; 0 marks no detail.
            skinConfig.detailIndex = UnityEngine.Random.Range(1, 5);
        }
        else {
            skinConfig.detailIndex = 0;
        }

        // Must come after skinConfig is created above, because it writes the HSL choice into that
        // field.
        ChooseRandomSkinHSLColor();

		// Passed by ref so SkinManager can fill in further random values on the same config.
		SkinManager.Instance.CreateRandomSkinConfig(ref skinConfig, tattooChances, baseColorsForRandom, baseColorForRandomHair);

        return skinConfig;
    }

    /// <summary>
    /// Takes a random skin config from a list of fixed unique variations.
    /// </summary>
    /// <returns>The random fixed skin config.</returns>
    public SkinManager.SkinConfig RandomFixedSkinConfig() {
        // With no fixed configs, falls back to a freshly generated random config.
        if (fixedSkinConfigs.Length == 0) {
            return GenerateRandomSkinConfig();
        }
        return fixedSkinConfigs[UnityEngine.Random.Range(0, fixedSkinConfigs.Length)].skinConfig;
    }
    
    /// <summary>
    /// Takes a random skin config from a list of premium variations.
    /// </summary>
    /// <returns>The random premium skin config.</returns>
    public SkinManager.SkinConfig RandomPremiumSkinConfig() {
        // With no premium configs, falls back to the fixed list, which may in turn fall back to
        // generation.
        if (premiumSkinConfigs.Length == 0) {
            return RandomFixedSkinConfig();
        }
        return premiumSkinConfigs[UnityEngine.Random.Range(0, premiumSkinConfigs.Length)].skinConfig;
    }

    /// <summary>
    /// Loads all resources and sets up skin config.
    /// </summary>
    /// <param name="_config">Skin Config</param>
    public void ApplySkinConfig(SkinManager.SkinConfig _config, EquipableItem _helmet)        {
        skinConfig = new SkinManager.SkinConfig();
        // The fresh instance is replaced right away, so the field holds the passed config.
        skinConfig = _config;

        if (_config.skinHSLScriptableObject != null) {
            skinConfig.SaveHSLConfig(_config.skinHSLScriptableObject);
        }

        Material beard          = null;
        Material hair           = null;
        Material eyebrowss      = null;

        beard = LoadInstanitateAndParent(skinConfig.beardName);

        hair = LoadInstanitateAndParent(skinConfig.hairName);

        // Eyebrows are loaded only when no beard material was obtained, which includes the case
        // where beardName already names the eyebrows.
        if (beard == null) eyebrowss = LoadInstanitateAndParent(eyebrows);

        // COMBINE After instantiate the elements, to ensure there are no errors
        GetComponent<SkinnedMeshCombiner>().Combine(true);
        
        // Initialized after the combine so it sees the combined meshes.
        BlinkController bC = GetComponent<BlinkController>();

        if (bC != null) {
            bC.Initialize();
        }

        // Looked up after combining; Renderer.material gives this renderer its own material
        // instance, which OnDestroy later destroys.
        originalMaterial    = GetOriginalMaterial();

        SkinManager.Instance.ConfigureSkin(originalMaterial, hair, beard, eyebrowss, _helmet, LoadMaskTexture(), LoadTattooTexture(_config.tattooName), ref skinConfig);
    }

    public void ApplyHelmetSkinConfig (SkinManager.SkinConfig _config, EquipableItem _helmet) {
        Material beard          = null;
        Material hair = null;
        Material eyebrows = null;

        // Takes the first SkinnedMeshRenderer in children and matches its materials by name
        // substring; when several names match, a later material replaces an earlier one.
        SkinnedMeshRenderer hairR = GetComponentInChildren<SkinnedMeshRenderer>();

        foreach (var mat in hairR.materials) {
            if (mat.name.Contains("Hair")) {
                hair = mat;
            }
            else if (mat.name.Contains("Beard")) {
                beard = mat;
            }
            else if (mat.name.Contains("Eyebrows")) {
                eyebrows = mat;
            }
        }

        SkinManager.Instance.ConfigureHelmetAndHair(hair, beard, eyebrows, _helmet, _config);
    }

    /// <summary>
    /// Returns null for an empty name or a missing prefab. Otherwise it loads "Fighters/Visual/"
    /// plus the name, instantiates it under this transform and returns its skinned mesh's material.
    /// </summary>
    Material LoadInstanitateAndParent(String _objectToLoad) {
        if (String.IsNullOrEmpty(_objectToLoad)) return null;

        String completeBeardPath            = String.Format("{0}{1}", DEFAULT_MISC_ROUTE, _objectToLoad);
        GameObject initialBeardPref         = Resources.Load<GameObject>(completeBeardPath);

        if (initialBeardPref == null) {
            return null;
        }

        GameObject instanciatedBeard        = Instantiate(initialBeardPref);
        // Restores the prefab name so the Instantiate "(Clone)" suffix is dropped.
        instanciatedBeard.name              = initialBeardPref.name;
        instanciatedBeard.transform.parent  = transform;
        // Zero local offset and rotation line the part up with the fighter's own origin.
        instanciatedBeard.transform.localPosition = Vector3.zero;
        instanciatedBeard.transform.localRotation = Quaternion.identity;

        Material beardMaterial              = instanciatedBeard.GetComponentInChildren<SkinnedMeshRenderer>().material;

        return beardMaterial;
    }

    Texture LoadMaskTexture() {
        // Loads the mask texture named in the inspector from "Fighters Texures/"; null if not
        // found.
        Texture maskTexture                 = Resources.Load<Texture>(String.Format("{0}{1}", DEFAULT_TATTOO_MASK_ROUTE, this.maskTexture));

        return maskTexture;
    }

    Texture LoadTattooTexture(String _name) {
        // Empty tattoo names yield no texture instead of a lookup.
        if (String.IsNullOrEmpty(_name)) return null;

        String tattooTexName                = _name;
        Texture tattooTex                   = Resources.Load<Texture>(String.Format("{0}{1}", DEFAULT_TATTOO_MASK_ROUTE, tattooTexName));

        return tattooTex;    
    }

    string GetRandomBeardPath() {
        String beardPath                    = String.Empty;
        beardPath                           = beards[UnityEngine.Random.Range(0, beards.Length)];
        return beardPath;
    }

    string GetRandomHairPath() {
        String hairPath                     = String.Empty;
        hairPath                            = hairs[UnityEngine.Random.Range(0, hairs.Length)];
        return hairPath;
    }

    Material GetOriginalMaterial() {
        Material _originalMat               = null;

        SkinnedMeshRenderer[] allMeshRend   = GetComponentsInChildren<SkinnedMeshRenderer>();

        for (int i = 0; i < allMeshRend.Length; i++) {
            // The first renderer whose name contains "Skin" wins; returns null when none does.
            if (allMeshRend[i].name.Contains("Skin")) {
                _originalMat = allMeshRend[i].material;
                break;
            }
        }

        return _originalMat;
    }

    void ChooseRandomSkinHSLColor () {
        skinConfig.SaveHSLConfig(possibleSkinHSLColors[UnityEngine.Random.Range(0, possibleSkinHSLColors.Length)]);
    }

    void OnDestroy () {
        if (originalMaterial != null) {
            // The main texture is fetched before the material is scheduled for destruction; both
            // go after a 0.1 second delay.
            Destroy(originalMaterial.GetTexture("_MainTex"), 0.1f);
            Destroy(originalMaterial, 0.1f);
        }
    }

    #endregion Build
}
