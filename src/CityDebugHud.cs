/*
 * Debug panel that shows whether the save data is modified and how long until it may upload, with
 * buttons to hide the panel or save now. It also offers helpers to visit the player's own city as
 * a spectator and to open the evolution window for the first fighter of a chosen type.
 */
using UnityEngine;
using UnityEngine.UI;
using Reborn.TaskManaging;
using System.Collections.Generic;

public class CityDebugHud : MonoBehaviour {

    public Image mustUploadImage;
    public Text timeToUploadSeconds;
    public Button hidePannelButton;
    public Button saveButton;

    private void Awake()
    {
        // The panel survives only with the developer menu enabled or in a debug build, and it is
        // always removed in video mode.
        if ((!DeveloperMenu.DeveloperMenuEnabled && !Debug.isDebugBuild) || DeveloperMenu.VideoMode)
        {
            Destroy(gameObject);
            return;
        }

        hidePannelButton.onClick.AddListener(()=> { gameObject.SetActive(false); });
        saveButton.onClick.AddListener(() => { SaveGameManager.Instance.SaveGame();});
    }

    void Update()
    {
        if (SaveGameManager.Instance != null)
        {
            double seconds = SaveGameManager.Instance.SecondsLeftToUpload;
            bool canSave = seconds <= 0;
            bool isModified = SaveGameManager.Instance.IsStampModified();
            bool isUploading = SaveGameManager.Instance.IsUploading;

            // Yellow means modified but still waiting, green means modified and upload allowed,
            // and red means unmodified.
            if (isModified && !canSave)
            {
                mustUploadImage.color = Color.yellow;
            }
            else if (isModified && canSave)
            {
                mustUploadImage.color = Color.green;
            }
            else
            {
                mustUploadImage.color = Color.red;
            }

            // The "##.000" format prints, for example, 2.5 as "2.500s" and 0.25 as ".250s".
            timeToUploadSeconds.text = (!isUploading) ? string.Format("{0}s", seconds.ToString("##.000")) : ("UPLOADING....");
        }
        
    }

    public void TestVisitCity()
    {
        VisitCityManager.instance.VisitMyCityAsSpectator();
    }

    /// <summary>
    /// Maps 0 to 3 to fighter types; other values keep SWORD_SHIELD. Opens evolution for the first
    /// matching fighter, or does nothing if none exists.
    /// </summary>
    public void OpenEvolutionWindows(int type)
    {

        FighterTypes tPassed = FighterTypes.SWORD_SHIELD;
        switch (type)
        {
            case 0:
                tPassed = FighterTypes.SWORD_SHIELD;
            break;
            case 1:
                tPassed = FighterTypes.DUAL_WEAPON;
                break;
            case 2:
                tPassed = FighterTypes.TWO_HANDED;
                break;
            case 3:
                tPassed = FighterTypes.SPEAR;
                break;
        }
        CityFighter firstFoundFighter = null;
        List<CityFighter> allFighter = CityManager.Instance.GetAllFighters();
        foreach (CityFighter i in allFighter)
        {
            if (i.Data.type == tPassed)
            {
                firstFoundFighter = i;
                break;
            }
        }
        if (firstFoundFighter != null)
        {
            CityHud.Instance.FighterWindow.OpenEvolution(firstFoundFighter);
        }
    }
}
