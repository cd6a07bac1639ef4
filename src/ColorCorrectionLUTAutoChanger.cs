/*
 * On Awake, picks a color lookup texture name for the active scene from a fixed scene-to-resource
 * table, loads that texture from Resources and assigns it to the AmplifyColorEffect on the same
 * object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.SceneManagement;

public class ColorCorrectionLUTAutoChanger : MonoBehaviour {
    private Dictionary<string, string> sceneLUTs = new Dictionary<string, string>();

    private void Awake() {
        sceneLUTs.Add("City", "ThumbnailmanagerLUT_City");
        sceneLUTs.Add("Battle_Arena_1", "ThumbnailmanagerLUT_BattleArena1");
        sceneLUTs.Add("Battle_Arena_Frost", "ThumbnailmanagerLUT_BattleArenaFrost");
        sceneLUTs.Add("Battle_Arena_Coliseum", "ThumbnailmanagerLUT_BattleArena1");
        sceneLUTs.Add("Battle_Arena_Volcano", "ThumbnailmanagerLUT_BattleArenaVolcano");
        sceneLUTs.Add("Battle_Arena_Paramo", "ThumbnailmanagerLUT_BattleArenaParamo");
        sceneLUTs.Add("Battle_Arena_Desert", "ThumbnailmanagerLUT_BattleArenaDesert");
        string lutTextureName = string.Empty;

        // Scenes missing from the table fall back to the Battle_Arena_1 texture, which
        // Battle_Arena_Coliseum also maps to.
        if (!sceneLUTs.ContainsKey(SceneManager.GetActiveScene().name)) {
            lutTextureName = sceneLUTs["Battle_Arena_1"];
        } else {
            lutTextureName = sceneLUTs[SceneManager.GetActiveScene().name];
        }

        Texture2D texture2D = Resources.Load<Texture2D>(lutTextureName);

        // If the resource doesn't load, or the object has no AmplifyColorEffect, the effect's LUT
        // is left unchanged.
        if (texture2D == null) {
            return;
        }

        AmplifyColorEffect effect = GetComponent<AmplifyColorEffect>();

        if (effect != null) {
            effect.LutTexture = texture2D;
        }
    }
}
