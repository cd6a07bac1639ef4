/*
 * Holds the icon and text of one highlighted stat.
 */
using UnityEngine;
using UnityEngine.UI;

public class HighLightsStats : MonoBehaviour {
    public Image statImage;
    public Text statDesc;

}
