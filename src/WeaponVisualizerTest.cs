/*
 * Drives a weapon preview scene. Start loads weapon prefabs from Resources folders, one array per
 * EquipableType, and shows the first DUAL weapon. UI buttons cycle weapons within the selected
 * category, swap material presets while keeping the weapon's own textures, and check that the
 * weapon has the required components. A fighter can be spawned and the displayed weapon copied
 * onto its arm anchors. The displayed instance, its original material copy and the fighter are
 * shared state between these calls.
 */
using UnityEngine;
using UnityEngine.UI;
public class WeaponVisualizerTest : MonoBehaviour
{
    public Transform anchor;
    public Transform fighterAnchor;
    public Material woodMaterialPreset;
    public Material rustMaterialPreset;
    public Material goldMaterialPreset;
    public Material silverMaterialPreset;

    public GameObject checkOk;
    public GameObject checkWrong;
    public UnityEngine.UI.Text weaponName;
    public GameObject visualModel;
    public GameObject cityInfo;
    public float rotationSpeed = 10;
    public bool autoEquipOnWeaponChange;
    /// <summary>
    /// Index into weapons. It starts at -1 and is set to 0 by ChangeWeaponCategory before the first
    /// spawn.
    /// </summary>
    private int currentWeapon = -1;
    //LOAD BY TYPE
    private GameObject[] dual;
    private GameObject[] shields;
    private GameObject[] spears;
    private GameObject[] oneHand;
    private GameObject[] twoHands;

    //DYNAMIC
    private Material originalMaterialPreset;
    private GameObject instantiatedWeapon;
    private GameObject[] weapons;
    private GameObject currentFighter;
    private GameObject rightWepaonInstance, leftWepaonInstance;
    /// <summary>
    /// The Resources paths must match the project's folder layout. An empty folder yields an empty
    /// category.
    /// </summary>
    void Start()
    {
        //LOAD WEAPONS
        dual = Resources.LoadAll<GameObject>("Weapons/Dual");
        shields = Resources.LoadAll<GameObject>("Weapons/Shield");
        oneHand = Resources.LoadAll<GameObject>("Weapons/OneHand");
        twoHands = Resources.LoadAll<GameObject>("Weapons/TwoHands");
        spears = Resources.LoadAll<GameObject>("Weapons/Spear");
 
        ChangeWeaponCategory(EquipableType.DUAL.ToString());
    }
  
  
    void Update()
    {
        // Spins the display anchor around its up axis at rotationSpeed degrees per second.
        anchor.Rotate(Vector3.up * Time.deltaTime * rotationSpeed);
    }
   
    public void NextWeapon()
    {
        ChangeWeapon(1);
    }
    public void PreviousWeapon()
    {
        ChangeWeapon(-1);
    }
    /// <summary>
    /// Wraps in both directions. For example, stepping -1 from index 0 goes to the last weapon. A
    /// step of 0 respawns the current weapon.
    /// </summary>
    private void ChangeWeapon(int _direction)
    {
        currentWeapon += _direction;
        if (currentWeapon >= weapons.Length)
        {
            currentWeapon = 0;
        }
        else if (currentWeapon < 0)
        {
            currentWeapon = weapons.Length - 1;
        }
        //DESTROY CURRENT
        if (instantiatedWeapon != null)
        {
            Destroy(instantiatedWeapon);
        }
        //SPAWN THE NEW WEAPON
        instantiatedWeapon = (GameObject)Instantiate(weapons[currentWeapon], anchor.position, anchor.rotation);
        instantiatedWeapon.transform.parent = anchor;
        //GET THE ORIGINAL MATERIAL TO PRESERVE THE TEXTURES
        Renderer r = instantiatedWeapon.GetComponent<Renderer>();
        if (r != null)
        {
            // Copies the spawned material so later preset swaps, which edit r.material, do not
            // change the snapshot used to restore textures.
            originalMaterialPreset = new Material(r.material);
        }
        //CHECK IF THE WEAPON IS OK TO BE USED
        CheckWeapon(instantiatedWeapon);
        //SET DESCRIPTION TEXT
        weaponName.text = instantiatedWeapon.name.Replace("(Clone)", string.Empty);
        weaponName.ArabicFix();
        //STICK TO ARM IN OUR SCENE
        if (autoEquipOnWeaponChange)
        {
            EquipWeapon();
        }
    }

    private void OnDisable()
    {
    }

    //ASSIGN MATERIAL TEST
    public void ChangeMaterialWood()
    {
        ChangeMaterialTo(woodMaterialPreset);
    }
    public void ChangeMaterialRust()
    {
        ChangeMaterialTo(rustMaterialPreset);
    }
    //ASSIGN ORIGINAL
    public void ChangeMaterialOriginal()
    {
        ChangeMaterialTo(originalMaterialPreset);
    }
    public void ChangeMaterialSilver()
    {
        ChangeMaterialTo(silverMaterialPreset);
    }
    public void ChangeMaterialGold()
    {
        ChangeMaterialTo(goldMaterialPreset);
    }
    /// <summary>
    /// Copies the preset's shader properties, then puts back the original main, _MOSE and bump
    /// textures, so only the finish changes. Assumes a weapon with a Renderer is displayed.
    /// </summary>
    private void ChangeMaterialTo(Material _materialToChangeTo)
    {
        instantiatedWeapon.GetComponent<Renderer>().material.CopyPropertiesFromMaterial(_materialToChangeTo);
        instantiatedWeapon.GetComponent<Renderer>().material.SetTexture("_MainTex", originalMaterialPreset.GetTexture("_MainTex"));
        instantiatedWeapon.GetComponent<Renderer>().material.SetTexture("_MOSE", originalMaterialPreset.GetTexture("_MOSE"));
        instantiatedWeapon.GetComponent<Renderer>().material.SetTexture("_BumpMap", originalMaterialPreset.GetTexture("_BumpMap"));
    }

    //AUTO FILL
    public void ChangeWeaponCategory(string _type)
    {
        currentWeapon = 0;
        // Enum.Parse needs an exact EquipableType name. The default branch keeps the previous
        // array.
        switch ((EquipableType)System.Enum.Parse(typeof(EquipableType), _type))
        {
            case EquipableType.DUAL:
                weapons = dual;
                break;
            case EquipableType.SHIELD:
                weapons = shields;
                break;
            case EquipableType.SPEAR:
                weapons = spears;
                break;
            case EquipableType.ONEHAND:
                weapons = oneHand;
                break;
            case EquipableType.TWOHANDS:
                weapons = twoHands;
                break;
            default:
                break;
        }
        // currentWeapon is already 0, so a step of 0 shows the category's first weapon.
        ChangeWeapon(currentWeapon);
    }
    //CHECK IF WEAPON HAS REQUIRED COMPONENTS
    private void CheckWeapon(GameObject _weapon)
    {
        //Trail
        if (_weapon.GetComponent<WeaponTrailEffect>() == null)
        {
            ChangeUICheck(false);
            return;
        }
        //WEAPON SCRIPT
        if (_weapon.GetComponent<Weapon>() == null)
        {
            ChangeUICheck(false);
            return;
        }
        //WEAPON POINTS
        bool isContainingHitbox = false;
        foreach (Transform child in _weapon.transform)
        {
            if (child.name.Contains("HitPoint"))
            {
                isContainingHitbox = true;
            }
        }
        ChangeUICheck(isContainingHitbox);
    }
    private void ChangeUICheck(bool _isOk)
    {
        if (_isOk)
        {
            checkOk.SetActive(true);
            checkWrong.SetActive(false);
        }
        else
        {
            checkOk.SetActive(false);
            checkWrong.SetActive(true);
        }
    }
    //FIGHTER TEST WHILE EQUIPP
    public void InstanitateFighter()
    {
        //CHECK IF VISUAL MODEL IS SET
        if (visualModel == null)
        {
            return;
        }
        if (cityInfo == null)
        {
            return;
        }
        //INStANTIATE CURRENT FIGHTER
        currentFighter = (GameObject)Instantiate(visualModel);
        currentFighter.transform.position = fighterAnchor.position;
        currentFighter.transform.rotation = fighterAnchor.rotation;
        //ADD ANIMS AND ANIMATION CONTROLLER
        GameObject cityObject = (GameObject)Instantiate(cityInfo);
        Animator fighterAnimator = currentFighter.AddComponent<Animator>();
        fighterAnimator.runtimeAnimatorController = cityObject.GetComponent<Animator>().runtimeAnimatorController;
        fighterAnimator.avatar = cityObject.GetComponent<Animator>().avatar;
    }
    /// <summary>
    /// Copies the displayed instance, so material changes carry over. Names decide the hands:
    /// "Shield" goes on the left, "Dual" on both, and anything else on the right.
    /// </summary>
    public void EquipWeapon()
    {
        if (currentFighter == null)
        {
            return;
        }
        DestroyImmediate(rightWepaonInstance);
        DestroyImmediate(leftWepaonInstance);
        //LEFT HANDED WEAPON (SHIELD)
        if (instantiatedWeapon.name.Contains("Shield"))
        {
            leftWepaonInstance = (GameObject)Instantiate(instantiatedWeapon);
            FixWeaponToAnchor(leftWepaonInstance, currentFighter.GetComponent<FighterEquipment>().leftArmAnchor, currentFighter.GetComponent<FighterEquipment>().weaponSizeScaler);
            return;
        }
        //DUAL
        if (instantiatedWeapon.name.Contains("Dual"))
        {
            rightWepaonInstance = (GameObject)Instantiate(instantiatedWeapon);
            FixWeaponToAnchor(rightWepaonInstance, currentFighter.GetComponent<FighterEquipment>().rightArmAnchor, currentFighter.GetComponent<FighterEquipment>().weaponSizeScaler);
            leftWepaonInstance = (GameObject)Instantiate(instantiatedWeapon);
            FixWeaponToAnchor(leftWepaonInstance, currentFighter.GetComponent<FighterEquipment>().leftArmAnchor, currentFighter.GetComponent<FighterEquipment>().weaponSizeScaler);
            return;
        }
        //RIGHT HANDED EQUIP
        rightWepaonInstance = (GameObject)Instantiate(instantiatedWeapon);
        FixWeaponToAnchor(rightWepaonInstance, currentFighter.GetComponent<FighterEquipment>().rightArmAnchor, currentFighter.GetComponent<FighterEquipment>().weaponSizeScaler);
    }

    /// <summary>
    /// Reparenting keeps the world scale, and the local scale is then multiplied by the fighter's
    /// scaler.
    /// </summary>
    private void FixWeaponToAnchor(GameObject _wapon, Transform _anchor, float _weaponSizeScaler)
    {
        _wapon.transform.parent = _anchor;
        _wapon.transform.localPosition = Vector3.zero;
        _wapon.transform.rotation = _anchor.rotation;
        _wapon.transform.localScale *= _weaponSizeScaler;
    }


}
