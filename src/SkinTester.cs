/*
 * Play-mode skin preview: Space spawns a fresh copy of the original gladiator with a random skin.
 * F or a left click rebuilds it from the fixed config asset, as does every fifth frame when
 * auto-update is on. H steps the separate helmet object through the test colour sets. Each rebuild
 * destroys the previous copy, and every 200 frames unused assets are unloaded.
 */
using UnityEngine;

public class SkinTester : MonoBehaviour {


    public SkinConfigScriptableObject fixedConfig;
    public GameObject helmet;
    public HelmetColorsScriptableObject[] helmetColorToTest;
    public GameObject originalGladiator;
    GameObject currentGladiator;
    public bool enableFixedConfigAutoUpdate;
    int lastHelmetColor = 0;

    void Update () {
        if (Input.GetKeyDown(KeyCode.Space)) {
            // The original stays hidden as a template; the clone copies its inactive state and is
            // switched on explicitly.
            originalGladiator.SetActive(false);
            Destroy(currentGladiator);
            currentGladiator = Instantiate(originalGladiator, originalGladiator.transform.position, originalGladiator.transform.rotation);
            currentGladiator.SetActive(true);
            SkinManager.SkinConfig fc = currentGladiator.GetComponent<FighterVisualAspectConfigurator>().GenerateRandomSkinConfig();
            currentGladiator.GetComponent<FighterVisualAspectConfigurator>().ApplySkinConfig(fc, currentGladiator.GetComponent<FighterEquipment>().GetItem(SlotType.Head));
        }

        if (Input.GetKeyDown(KeyCode.F) || Input.GetMouseButtonDown(0)) {
            UpdateFixedConfig();
        }

        // frameCount % 5 == 1 fires on frames 1, 6, 11 …, and % 200 == 1 below fires on frames 1,
        // 201, 401 …
        if (enableFixedConfigAutoUpdate && Time.frameCount % 5 == 1) {
            UpdateFixedConfig();
        }

        if (Time.frameCount % 200 == 1) {
            Resources.UnloadUnusedAssets();
        }

        if (Input.GetKeyDown(KeyCode.H)) {
            Material mat = helmet.GetComponent<Renderer>().material;
            mat.SetColor("_Color1", helmetColorToTest[lastHelmetColor].color1);
            mat.SetColor("_Color2", helmetColorToTest[lastHelmetColor].color2);
            mat.SetColor("_Color3", helmetColorToTest[lastHelmetColor].color3);
            mat.SetColor("_Color4", helmetColorToTest[lastHelmetColor].color4);

            // Cycles the index, so with three colour sets it goes 0, 1, 2, 0.
            lastHelmetColor++;
            if(lastHelmetColor >= helmetColorToTest.Length)
                lastHelmetColor = 0;
        }
    }

    private void UpdateFixedConfig()
    {
        originalGladiator.SetActive(false);
        SkinManager.SkinConfig fc = new SkinManager.SkinConfig();
        fc.Clone(fixedConfig.skinConfig);
        Destroy(currentGladiator);
        currentGladiator = null;
        currentGladiator = Instantiate(originalGladiator, originalGladiator.transform.position, originalGladiator.transform.rotation);
        currentGladiator.SetActive(true);
        currentGladiator.GetComponent<FighterVisualAspectConfigurator>().ApplySkinConfig(fixedConfig.skinConfig, currentGladiator.GetComponent<FighterEquipment>().GetItem(SlotType.Head));
        fc = null;
#region HELMET CODE
        if (helmet != null) {
            // Renderer.material gives this renderer its own material instance, so the four helmet
            // colours from the fixed config change only this helmet.
            Material mat = helmet.GetComponent<Renderer>().material;
            mat.SetColor("_Color1", fixedConfig.skinConfig.helmetColor1);
            mat.SetColor("_Color2", fixedConfig.skinConfig.helmetColor2);
            mat.SetColor("_Color3", fixedConfig.skinConfig.helmetColor3);
            mat.SetColor("_Color4", fixedConfig.skinConfig.helmetColor4);
        }
#endregion
    }
}
