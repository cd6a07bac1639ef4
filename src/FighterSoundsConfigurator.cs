/*
 * Loads a combat or city sound container from Resources and assigns it to the controller passed
 * in. The path joins "SoundAndFXContainers/", a "Combat/" or "City/" folder and the inspector-set
 * container name. If nothing is found at that path, null is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class FighterSoundsConfigurator : MonoBehaviour
{
    private string soundsPath = "SoundAndFXContainers/";
    private string combatSoundsFolderName = "Combat/";
    private string citySoundsFolderName = "City/";
    public string citySoundsContainer;
    public string combatSoundsContainer;

    public void LoadCombatSounds(Object _abstractFXSounds)
    {
        // The argument is a UnityEngine.Object cast with as; any other type gives null here, and
        // the assignment below then throws.
        AbstractFighterFXAndSound combatController = _abstractFXSounds as AbstractFighterFXAndSound;
        FXHitContainerCombat combatContainer = Resources.Load<FXHitContainerCombat>(soundsPath + combatSoundsFolderName + combatSoundsContainer);
        combatController.fxContainer = combatContainer;
    }

    public void LoadCitySounds(Object _abstractFXSounds)
    {
        // Same pattern for the city controller: a non-matching argument becomes null and the
        // fxContainer assignment throws.
        FighterCityController combatController = _abstractFXSounds as FighterCityController;
        FXHitContainerCity combatContainer = Resources.Load<FXHitContainerCity>(soundsPath + citySoundsFolderName + citySoundsContainer);
        combatController.fxContainer = combatContainer;
    }
}
