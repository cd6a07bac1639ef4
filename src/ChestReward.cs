/*
 * Describes what a chest contains, as serializable lists of item or loot-table entries plus
 * resource entries, and checks that each entry resolves to something loadable. ChestRewardInfo
 * owns the lists. AreValid checks them against Resources and the consumable and equipable item
 * managers, and TryAddResource appends to the resource list.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class ChestReward
{

    [Serializable]
    public class ItemOrLootTable
    {
        public int quantityOrRolls = 0;
        public string itemOrPath;
        public Rarity rarity = Rarity.NONE;
    }
    [Serializable]
    public class ResourceAndQuantity
    {
        public int quantity = 0;
        public string reward;
        public Rarity rarity = Rarity.NONE;
    };

   

    [Serializable]
    public class ChestRewardInfo
    {
        /// <summary>
        /// The lists start empty rather than null, so AreValid can iterate every one without
        /// checks.
        /// </summary>
        public List<ItemOrLootTable> ramdomContent = new List<ItemOrLootTable>();
        public int hardCoinsContent = 0;
        public List<ItemOrLootTable> guaranteeEquipable = new List<ItemOrLootTable>();
        public List<ItemOrLootTable> guaranteeStatues = new List<ItemOrLootTable>();
        public List<ItemOrLootTable> guaranteeForgeStone = new List<ItemOrLootTable>();
        public List<ItemOrLootTable> guaranteeConsumables = new List<ItemOrLootTable>();
        public List<ItemOrLootTable> guaranteeBoosters = new List<ItemOrLootTable>();
        public List<ResourceAndQuantity> guaranteeResources = new List<ResourceAndQuantity>();
        public List<ItemOrLootTable> highlightedItem = new List<ItemOrLootTable>();
        public List<ItemOrLootTable> fixedItems = new List<ItemOrLootTable>();

        /// <summary>
        /// Runs every check to the end instead of returning at the first failure. It returns false
        /// if any entry fails and true when all lists are empty. Entries in highlightedItem and
        /// guaranteeResources, and hardCoinsContent, are not examined here.
        /// </summary>
        public bool AreValid()
        {
            bool res = true;

            foreach (ItemOrLootTable ls in ramdomContent)
            {
                GameObject ob = Resources.Load<GameObject>(ls.itemOrPath);
                if (ob == null)
                {
                    res = false;
                }
                
            }

            foreach (ItemOrLootTable ls in guaranteeConsumables)
            {
                
                // The entry string is parsed into ConsumableItemData and only its objPath is
                // looked up in the manager; boosters below go through the same lookup.
                ConsumableItemData cData = new ConsumableItemData(ls.itemOrPath);
                ConsumableItemPrefab prefab = FENLAREXConsumableItemManager.Instance.GetItemPrefabObjectData(cData.objPath);

                if (prefab == null)
                {
                    res = false;
                }
            }

            foreach (ItemOrLootTable ls in guaranteeBoosters)
            {
                ConsumableItemData cData = new ConsumableItemData(ls.itemOrPath);
                ConsumableItemPrefab prefab = FENLAREXConsumableItemManager.Instance.GetItemPrefabObjectData(cData.objPath);

                if (prefab == null)
                {
                    res = false;
                }
            }

            foreach (ItemOrLootTable ls in guaranteeStatues)
            {
                // Statues are judged by rarity alone: NONE or LOCKED fails, and itemOrPath is not
                // loaded.
                if (ls.rarity == Rarity.NONE || ls.rarity == Rarity.LOCKED)
                {
                    res = false;
                }
            }

            foreach (ItemOrLootTable ls in guaranteeEquipable)
            {
                DynamicCurveLootItem ob = Resources.Load<DynamicCurveLootItem>(ls.itemOrPath);

                if (ob == null)
                {
                    res = false;
                }
            }

            foreach (ItemOrLootTable ls in guaranteeForgeStone)
            {
                StaticLootItem ob = Resources.Load<StaticLootItem>(ls.itemOrPath);

                if (ob == null)
                {
                    res = false;
                }
            }

            foreach(ItemOrLootTable ls in fixedItems)
            {
                // Fixed items are checked by asking the equipable manager to build an item from
                // the entry string with an empty second argument; a null result fails.
                EquipableItemData iData = new EquipableItemData(ls.itemOrPath);
                EquipableItem item = FENLAREXEquipableItemManager.Instance.CreateItem(iData, string.Empty);
                if(item == null)
                {
                    res = false;
                }
            }

            return res;
        }


       

        public void TryAddResource(ResourceAndQuantity resource)
        {
            

            // A null resource is skipped, and the same object may be added more than once.
            if (resource != null)
            {
                guaranteeResources.Add(resource);
            }
        }

        


    }
    
}
