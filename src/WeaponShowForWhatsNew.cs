/*
 * On start, gives the renderer's material the properties of materialToChangeTo while keeping its
 * own main, _MOSE and bump textures. It can also spin the object about its local Y axis at
 * rotateSpeed degrees per second.
 */
using UnityEngine;

public class WeaponShowForWhatsNew : MonoBehaviour {

	public Material materialToChangeTo;
	public bool rotate = false;
	public float rotateSpeed = 100f;

	void Start()
	{
		var renderer = GetComponent<Renderer>();
	
		if (renderer != null)
		{
			// The copy keeps the original textures, because CopyPropertiesFromMaterial overwrites
			// them on the renderer's material before they are set back.
			var material = new Material(renderer.material);
			var wantedMaterial = renderer.material;

			wantedMaterial.CopyPropertiesFromMaterial(materialToChangeTo);
			wantedMaterial.SetTexture("_MainTex", material.GetTexture("_MainTex"));
			wantedMaterial.SetTexture("_MOSE", material.GetTexture("_MOSE"));
			wantedMaterial.SetTexture("_BumpMap", material.GetTexture("_BumpMap"));
		}
	}	

	void Update () 
	{
		if(rotate == true)
		transform.Rotate(Vector3.up * Time.deltaTime* rotateSpeed, Space.Self);
	
	}
}
