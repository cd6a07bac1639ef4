using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The items on a fighter's model: helmet and weapons on their anchors, the armor parts of its
/// stage, and the aura particles.
/// </summary>
public class FighterEquipment : MonoBehaviour
{
    public Transform helmetAnchor;
    public Transform leftArmAnchor;
    public Transform rightArmAnchor;
    // Scale applied to weapons on this model.
    public float weaponSizeScaler = 1f;
    // Armor parts, shown one more per armor level.
    public GameObject[] armorParts;
    public ParticleSystem[] auraParticles;

    private Dictionary<SlotType, EquipableItem> items = new Dictionary<SlotType, EquipableItem>();

    public Transform GetItemAnchor(SlotType _slot)
    {
        switch (_slot)
        {
            case SlotType.Head:
                return this.helmetAnchor;
            case SlotType.LeftWeapon:
                return this.leftArmAnchor;
            case SlotType.RightWeapon:
                return this.rightArmAnchor;
            default:
                return null;
        }
    }

    public EquipableItem GetItem(SlotType _slot)
    {
        EquipableItem item;
        this.items.TryGetValue(_slot, out item);
        return item;
    }

    /// <summary>
    /// Sets the armor stage and equips the given items (nulls are skipped); _combineMeshes merges
    /// the shown armor parts into the body.
    /// </summary>
    public void EquipItems(int _armorLevel, bool _combineMeshes, bool _worldPositionStays, EquipableItem _helmet, EquipableItem _rightWeapon, EquipableItem _leftWeapon = null)
    {
        if (this.armorParts != null)
        {
            for (int i = 0; i < this.armorParts.Length; i++)
            {
                if (this.armorParts[i] != null)
                {
                    this.armorParts[i].SetActive(i < _armorLevel);
                }
            }
        }

        this.EquipItem(_helmet, SlotType.Head, _worldPositionStays);
        this.EquipItem(_rightWeapon, SlotType.RightWeapon, _worldPositionStays);
        this.EquipItem(_leftWeapon, SlotType.LeftWeapon, _worldPositionStays);

        if (_combineMeshes)
        {
            SkinnedMeshCombiner combiner = this.GetComponent<SkinnedMeshCombiner>();
            if (combiner != null)
            {
                combiner.Combine(false);
            }
        }
    }

    /// <summary>
    /// Puts the item on the slot's anchor, replacing the one there. Unless _worldPositionStays,
    /// it sits at the anchor's origin; weapons take the model's weapon scale.
    /// </summary>
    public void EquipItem(EquipableItem _item, SlotType _slot, bool _worldPositionStays)
    {
        if (_item == null)
        {
            return;
        }
        Transform anchor = this.GetItemAnchor(_slot);
        if (anchor == null)
        {
            return;
        }

        EquipableItem old = this.GetItem(_slot);
        if (old != null && old != _item)
        {
            this.RemoveItem(_slot);
        }

        _item.transform.SetParent(anchor, _worldPositionStays);
        if (!_worldPositionStays)
        {
            _item.transform.localPosition = Vector3.zero;
            _item.transform.localRotation = Quaternion.identity;
        }
        if (_slot != SlotType.Head)
        {
            _item.transform.localScale *= this.weaponSizeScaler;
        }
        this.items[_slot] = _item;
    }

    /// <summary>
    /// Destroys the item in the slot, if any.
    /// </summary>
    public void RemoveItem(SlotType _slot)
    {
        EquipableItem item = this.GetItem(_slot);
        this.items.Remove(_slot);
        if (item != null)
        {
            Destroy(item.gameObject);
        }
    }

    public void ToggleEquipableItems(bool _visible)
    {
        foreach (EquipableItem item in this.items.Values)
        {
            if (item != null)
            {
                item.gameObject.SetActive(_visible);
            }
        }
    }

    /// <summary>
    /// Shows and plays the aura.
    /// </summary>
    public void InitParticles()
    {
        if (this.auraParticles == null)
        {
            return;
        }
        foreach (ParticleSystem particles in this.auraParticles)
        {
            if (particles != null)
            {
                particles.gameObject.SetActive(true);
                particles.Play();
            }
        }
    }

    public void StopParticles()
    {
        if (this.auraParticles == null)
        {
            return;
        }
        foreach (ParticleSystem particles in this.auraParticles)
        {
            if (particles != null)
            {
                particles.Stop();
            }
        }
    }
}
