/*
 * Holds one persistent scene object that carries shared camera positions, an auto mode and a level
 * preset. A static accessor creates it from a Resources prefab on first use. Awake and OnDestroy
 * keep the static reference pointing at the live object.
 */
using UnityEngine;
using UnityEngine.UI;

public class Blackboard : MonoBehaviour
{
	public static RenderTextureFormat androidAlphaRTFormat;
	public static RenderTextureFormat pcRendertextureFormat;
	public static RenderTextureFormat iosAlphaRTFormat;

	public CombatManager.AUTO_MODE autoMode = CombatManager.AUTO_MODE.NONE;
	private static Blackboard instance;
	public static Blackboard Instance
	{
		get
		{
			if (instance == null)
			{
				string name = "Blackboard";
				Blackboard prefab = Resources.Load<Blackboard>(name);
				// Returns null when no prefab of that name exists under Resources; otherwise the
				// new copy survives scene loads.
				if(prefab == null)
				{
					return null;
				}
				Instance = Instantiate(prefab);
				Instance.name = prefab.name;
				DontDestroyOnLoad(Instance.gameObject);
			}
				
			return instance;
		}
		private set
		{
			instance = value;
		}
	}

	public Vector3 cityCamPos;
	public Vector3 mapCamPos;
	public Vector3 clanWarsMapCamPos;
	public CombatLevelPreset tempLevelPreset;
	
	void Awake()
	{
		instance = this;
	}
	void OnDestroy()
	{
		instance = null;
	}
	
	public void Initialize ()
	{
		Instance = this;
	}

    /// <summary>
    /// True when the two flag values share at least one bit, so a type whose bit is set in the mask
    /// passes; a zero type always gives false.
    /// </summary>
    public static bool HasConumableTypeInFlagedEnum(ConsumableType _consumableType, ConsumableType _validConsumableTypes)
    {		
		return (_validConsumableTypes & _consumableType) != 0;
    }


}
