/*
 * Applies the global quality flags to the current scene when it starts. It resets the listed
 * scenario materials to the Standard shader, sets anti-aliasing and HDR by scene name, and enables
 * or disables image effects on the main camera. When the unlit flag is set, it then swaps the
 * materials to a mobile unlit shader. Every flag comes from QualitySettingsConfigurator.Instance,
 * so that object must exist, and its flags read false until a preset or saved options have been
 * applied.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using BeautifyEffect;

public class QualitySceneConfigurator : MonoBehaviour
{
    #region Public Variables

    public Material[] scenarioMaterials;

    #endregion


    #region Monobehaviour

    void Start()
    {
        Camera cam = Camera.main;

        //Configure the Shaders
        if(scenarioMaterials != null && scenarioMaterials.Length > 0)
        {
            // Resetting to Standard first means the unlit swap at the end always starts from the
            // same shader, whatever an earlier run left on these materials.
            var unlitShader = Shader.Find("Standard");
            foreach (var material in scenarioMaterials)
            {
                if(material.shader != unlitShader)
                {
                    material.shader = unlitShader;
                }
            }
        }

        // MSAA is honoured only in the City and WorldMap scenes, at 2x. Other scenes get no MSAA
        // but take camera HDR from UseHDR, which these two scenes leave as it was.
        if(SceneManager.GetActiveScene().name == "City" || SceneManager.GetActiveScene().name == "WorldMap")
        {
            if(QualitySettingsConfigurator.Instance.UseMSAA)
            {
                QualitySettings.antiAliasing = 2;
            }
            else
            {
                QualitySettings.antiAliasing = 0;
            }
        }
        else
        {
            QualitySettings.antiAliasing = 0;
            cam.allowHDR = QualitySettingsConfigurator.Instance.UseHDR;
        }


        // Both bloom components follow UseHDR rather than a bloom flag of their own.
        var bloomOptimized = cam.GetComponent<UnityStandardAssets.ImageEffects.BloomOptimized>();
        if (bloomOptimized != null)
        {
            bloomOptimized.enabled = QualitySettingsConfigurator.Instance.UseHDR;
        }

        var fxProfessional = cam.GetComponent<FxPro>();
        if(fxProfessional != null)
        {
            fxProfessional.enabled = QualitySettingsConfigurator.Instance.UseDOF;
        }



        var bloom = cam.GetComponent<UnityStandardAssets.ImageEffects.Bloom>();
        if(bloom != null)
        {
            bloom.enabled = QualitySettingsConfigurator.Instance.UseHDR;
        }

        var FXAA = cam.GetComponent<UnityStandardAssets.ImageEffects.Antialiasing>();
        if (FXAA != null)
        {
            FXAA.enabled = QualitySettingsConfigurator.Instance.UseFXAA;
        }

        var beautify = cam.GetComponent<Beautify>();
        if (beautify != null)
        {
            beautify.enabled = QualitySettingsConfigurator.Instance.UseBeautify;
        }

        //Change shader of scenario materials
        if (QualitySettingsConfigurator.Instance.UseUnlitForScenario)
        {
            if(scenarioMaterials != null && scenarioMaterials.Length > 0)
            {
                var newShader = Shader.Find("Mobile/Unlit (Supports Lightmap)");
                foreach (var material in scenarioMaterials)
                {
                    material.shader = newShader;
                }
            }
        }

    }

    private void OnDestroy()
    {
        // Only in the editor, where shader changes made to material assets during play stay on the
        // assets, so they are put back to Standard.
        if(Application.isEditor)
        {
            if (scenarioMaterials != null && scenarioMaterials.Length > 0)
            {
                var oriShader = Shader.Find("Standard");
                foreach (var material in scenarioMaterials)
                {
                    if (material.shader != oriShader)
                    {
                        material.shader = oriShader;
                    }
                }
            }
        }

    }


    #endregion
}
