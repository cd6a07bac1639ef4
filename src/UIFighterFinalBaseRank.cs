/*
 * Puts an override sprite on one image, leaving its base sprite untouched.
 */
using UnityEngine;
using UnityEngine.UI;


public class UIFighterFinalBaseRank : MonoBehaviour 
{

    public Image gladiatorTypeImage;


    public void SetSprite(Sprite sprite)
    {
        gladiatorTypeImage.overrideSprite = sprite;
    }

}
