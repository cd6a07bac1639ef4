/*
 * At start, fills two text meshes with the saved username and the city level plus one.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class PlayerInfo : MonoBehaviour {

    public EasyFontTextMesh user;
    public EasyFontTextMesh lvl;
	
	void Start () {
        this.user.Text = GameFSM.userSaveGame.user.Username.ArabicFix();
        this.lvl.Text = (CityManager.GetCityLevel()+1).ToString();
    }
}
