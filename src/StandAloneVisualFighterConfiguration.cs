/*
 * At Start, applies the fixed skin config if one is assigned, otherwise a freshly generated random
 * one, to this fighter with its head-slot item. It then tints helmet renderers among its children
 * with that config's four helmet colours.
 */
using UnityEngine;

public class StandAloneVisualFighterConfiguration : MonoBehaviour {
    public SkinConfigScriptableObject fixedConfig;

    // Use this for initialization
    void Start () {
        UpdateFixedConfig();
    }

    private void UpdateFixedConfig()
    {
        if (fixedConfig != null) {
            GetComponent<FighterVisualAspectConfigurator>().ApplySkinConfig(fixedConfig.skinConfig, GetComponent<FighterEquipment>().GetItem(SlotType.Head));
            CheckForHelemtTint(fixedConfig.skinConfig);
        }
        else {
            SkinManager.SkinConfig fc = GetComponent<FighterVisualAspectConfigurator>().GenerateRandomSkinConfig();
            GetComponent<FighterVisualAspectConfigurator>().ApplySkinConfig(fc, GetComponent<FighterEquipment>().GetItem(SlotType.Head));
            CheckForHelemtTint(fc);
        }
    }

    #region HELMET CODE
    void CheckForHelemtTint(SkinManager.SkinConfig _skinconfig) {
        // GetComponentsInChildren includes this object itself; the name match is case-sensitive,
        // so only names containing "Helmet" or "helmet" qualify, and children without a Renderer
        // are skipped.
        Transform[] allChildren = GetComponentsInChildren<Transform>();
        foreach (var child in allChildren) {
            if (child.name.Contains("Helmet")|| child.name.Contains("helmet")) {
                Renderer helmet = child.gameObject.GetComponent<Renderer>();
                if (helmet != null) {
                    Material mat = helmet.material;
                    mat.SetColor("_Color1", _skinconfig.helmetColor1);
                    mat.SetColor("_Color2", _skinconfig.helmetColor2);
                    mat.SetColor("_Color3", _skinconfig.helmetColor3);
                    mat.SetColor("_Color4", _skinconfig.helmetColor4);
                }
            }
        }
    }
    #endregion
}
