/*
 * Starts inactive; while enabled, a click on its button asks the ShopManager to restore purchases.
 */
using UnityEngine;

public class NorrizaShopRestoreButton : MonoBehaviour 
{

	public RebornButton restoreButton;

	private void Awake()
	{
		gameObject.SetActive(false);
	
	}

	void OnEnable () 
	{
		restoreButton.OnClickEvent += Restore;
	}
	
	void OnDisable()
	{
		restoreButton.OnClickEvent -= Restore;
	}

	void Restore (GameObject _target) 
	{
		ShopManager.Instance.RestorePurchases();
	}
}
