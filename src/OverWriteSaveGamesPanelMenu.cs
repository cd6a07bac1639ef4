/*
 * Declares only Inspector-assignable references to a save-overwrite panel's buttons and text
 * labels; no behaviour is defined here.
 */
using UnityEngine;
using UnityEngine.UI;
using GameSparks.Api.Requests;

public class OverWriteSaveGamesPanelMenu : MonoBehaviour
{
	public Button userInfoButton;
	public Button gameDataButton;

	public Button overWriteButton;
	public Button closeButton;

	public Text userInfoText;
	public Text gameDataText;

	public Text compressionModeText;

}
