/*
 * Builds a RewardsRegistry for a chest from its configured contents. Hard coins, loot-table rolls
 * for guaranteed and random equipables, statues, forge stones, consumables, boosters, highlighted
 * items and resources are registered in that order. The expected item count is then compared with
 * what the registry holds, and any shortfall is rolled from a default loot table that is loaded
 * once and cached. Loot-table rolls run in a bounded loop that raises the metalevel when a
 * guaranteed draw comes back empty. The registry can be stored as pending before it is returned.
 */
using UnityEngine;
using System.Collections.Generic;
using Rewards;

public class ChestRewardGenerator : MonoBehaviour
{
    /// <summary>
    /// Loaded lazily on the first shortfall and kept for later calls; if the load returns null it
    /// is tried again next time.
    /// </summary>
    private GameObject defaultTable;

    /// <summary>
    /// Caps the draws in one RegisterLootRewards call, empty draws included, so a table that keeps
    /// returning nothing cannot keep the loop running.
    /// </summary>
    private const int MAX_LOOPS = 100;

    /// <summary>
    /// The roll loop stops once the working metalevel reaches this value, so a call that starts at
    /// 60 or above draws nothing.
    /// </summary>
    private const int MAX_BASE_METALEVEL = 60;

    /// <summary>
    /// _reducesChances reaches the per-entry loot rolls but not the default-table top-up, which
    /// uses that overload's default of true.
    /// </summary>
    public RewardsRegistry GenerateReward(ChestReward.ChestRewardInfo _chestRewardInfo, int _lootMetalevel, string _chestPath, bool _storeReward, bool _reducesChances = true)
    {
        // Set as soon as any entry has a positive quantity, whether or not that entry actually
        // registers a reward; forge stones set it by their own rule.
        bool rewardExist = false;
        RewardsRegistry rewardInfo = new RewardsRegistry();
        rewardInfo.chestPath = _chestPath;

        RegisterHardCoins(_chestRewardInfo.hardCoinsContent, rewardInfo);
        for (int i = 0; i < _chestRewardInfo.guaranteeEquipable.Count; i++)
        {
            if (_chestRewardInfo.guaranteeEquipable[i].quantityOrRolls > 0)
            {
                rewardExist = true;
            }
            RegisterLootRewards(_chestRewardInfo.guaranteeEquipable[i].itemOrPath, _chestRewardInfo.guaranteeEquipable[i].quantityOrRolls, true, _lootMetalevel, _chestRewardInfo.guaranteeEquipable[i].rarity, rewardInfo, _reducesChances);
        }

        for (int i = 0; i < _chestRewardInfo.ramdomContent.Count; i++)
        {
            if (_chestRewardInfo.ramdomContent[i].quantityOrRolls > 0)
            {
                rewardExist = true;
            }
            // Random content is also rolled with the guaranteed flag on, so its draws count only
            // when they yield a reward, as with the equipables above.
            RegisterLootRewards(_chestRewardInfo.ramdomContent[i].itemOrPath, _chestRewardInfo.ramdomContent[i].quantityOrRolls, true, _lootMetalevel, _chestRewardInfo.ramdomContent[i].rarity, rewardInfo, _reducesChances);
        }
        for (int i = 0; i < _chestRewardInfo.guaranteeStatues.Count; i++)
        {
            if (_chestRewardInfo.guaranteeStatues[i].quantityOrRolls > 0)
            {
                rewardExist = true;
            }
            RegisterStatues(_chestRewardInfo.guaranteeStatues[i].quantityOrRolls, _chestRewardInfo.guaranteeStatues[i].itemOrPath, rewardInfo);
        }

        // Passed by reference because forge stones may set the flag even for a zero quantity, and
        // leave it alone when the entry resolves to a reward prefab.
        RegisterForgeStonesRewards(_chestRewardInfo.guaranteeForgeStone, rewardInfo, ref rewardExist);

        for (int i = 0; i < _chestRewardInfo.guaranteeConsumables.Count; i++)
        {
            if (_chestRewardInfo.guaranteeConsumables[i].quantityOrRolls > 0)
            {
                rewardExist = true;
            }

            // Consumables, boosters and highlighted items all resolve by item name through
            // RegisterConsumables; a name the manager does not return registers nothing.
            RegisterConsumables(_chestRewardInfo.guaranteeConsumables[i].quantityOrRolls, _chestRewardInfo.guaranteeConsumables[i].itemOrPath, rewardInfo);
        }

        for (int i = 0; i < _chestRewardInfo.guaranteeBoosters.Count; i++)
        {
            if (_chestRewardInfo.guaranteeBoosters[i].quantityOrRolls > 0)
            {
                rewardExist = true;
            }

            RegisterConsumables(_chestRewardInfo.guaranteeBoosters[i].quantityOrRolls, _chestRewardInfo.guaranteeBoosters[i].itemOrPath, rewardInfo);
        }

        for (int i = 0; i < _chestRewardInfo.highlightedItem.Count; i++)
        {
            if (_chestRewardInfo.highlightedItem[i].quantityOrRolls > 0)
            {
                rewardExist = true;
            }

            RegisterConsumables(_chestRewardInfo.highlightedItem[i].quantityOrRolls, _chestRewardInfo.highlightedItem[i].itemOrPath, rewardInfo);
        }

        for (int i = 0; i < _chestRewardInfo.guaranteeResources.Count; i++)
        {
            if (_chestRewardInfo.guaranteeResources[i].quantity > 0)
            {
                rewardExist = true;
            }
            RegisterResources(_chestRewardInfo.guaranteeResources[i].reward, _chestRewardInfo.guaranteeResources[i].quantity, _chestRewardInfo.guaranteeResources[i].rarity, rewardInfo);
        }


        // Example: 2 guaranteed equipable rolls, 3 random rolls, one forge stone entry and one
        // consumable entry give 7; if the registry reports 5, two more rolls come from the default
        // table.
        int numberOfItemsToGenerate = GetNumberOfItemsInRewardChest(_chestRewardInfo);
        int currentNumberOfItems = rewardInfo.GetTotalNumberOfRewards();
        if (currentNumberOfItems < numberOfItemsToGenerate)
        {
            if (defaultTable == null)
            {
                defaultTable = Resources.Load<GameObject>("LootTables/InitialTable/StartTable");
            }
            // Rarity.NONE is used here instead of a per-entry rarity.
            RegisterLootRewards(defaultTable, (numberOfItemsToGenerate - currentNumberOfItems), true, _lootMetalevel, Rarity.NONE, rewardInfo);
        }

        if (_storeReward)
        {
            rewardInfo.StoreInPendingRewards();
        }

        rewardInfo.rewardExist =  rewardExist;

        return rewardInfo;
    }

    /// <summary>
    /// A chest's rewards with no chest model, not stored in the pending rewards.
    /// </summary>
    public RewardsRegistry GenerateReward(ChestReward.ChestRewardInfo _chestRewardInfo, int _lootMetalevel)
    {
        // Reducing chances keeps its default of true.
        return GenerateReward(_chestRewardInfo, _lootMetalevel, null, false);
    }

    /// <summary>
    /// Adds the rolls of random and guaranteed equipables, but only one per entry for forge stones,
    /// consumables, boosters and highlighted items, whatever their quantity; hard coins, statues
    /// and resources add nothing. Negative rolls lower the total.
    /// </summary>
    public int GetNumberOfItemsInRewardChest(ChestReward.ChestRewardInfo _chestRewardInfo)
    {
        int numOfItems = 0;
        for (int i = 0; i < _chestRewardInfo.ramdomContent.Count; i++)
        {
            numOfItems += _chestRewardInfo.ramdomContent[i].quantityOrRolls;
        }
        for (int i = 0; i < _chestRewardInfo.guaranteeEquipable.Count; i++)
        {
            numOfItems += _chestRewardInfo.guaranteeEquipable[i].quantityOrRolls;
        }
        for (int i = 0; i < _chestRewardInfo.guaranteeForgeStone.Count; i++)
        {
            numOfItems += 1;
        }

        numOfItems += _chestRewardInfo.guaranteeConsumables.Count;
        numOfItems += _chestRewardInfo.guaranteeBoosters.Count;
        numOfItems += _chestRewardInfo.highlightedItem.Count;

        return numOfItems;
    }

    /// <summary>
    /// The table is the first of seven loot table component types found on the object; every branch
    /// stores that same GameObject, so an object with none of them leaves the table unset. With
    /// _warranteed, a draw counts only when it yields a reward, and an empty draw raises the
    /// metalevel by one; without it, every draw counts. Example: metalevel 58, 3 rolls, all draws
    /// empty: the metalevel goes to 59, then 60, and the loop ends after two draws with nothing
    /// registered.
    /// </summary>
    public void RegisterLootRewards(GameObject _lootTableGameObject, int _rolls, bool _warranteed, int _metalevel, Rarity _rarity, RewardsRegistry _registry, bool _reduceChances = true)
    {
        RandomReward randomReward = new RandomReward();
        randomReward.rolls = _rolls;

        if (_lootTableGameObject == null)
        {
            return;
        }
        if (_lootTableGameObject.GetComponent<StaticLootTable>())
        {
            StaticLootTable lt = _lootTableGameObject.GetComponent<StaticLootTable>();
            randomReward.table = lt.gameObject;
        }
        else if (_lootTableGameObject.GetComponent<DynamicCurveLootTable>())
        {
            DynamicCurveLootTable lt = _lootTableGameObject.GetComponent<DynamicCurveLootTable>();
            randomReward.table = lt.gameObject;
        }
        else if (_lootTableGameObject.GetComponent<FixedLootTable>())
        {
            randomReward.table = _lootTableGameObject.GetComponent<FixedLootTable>().gameObject;
        }
        else if (_lootTableGameObject.GetComponent<AutoWeaponLootTable>())
        {
            randomReward.table = _lootTableGameObject.GetComponent<AutoWeaponLootTable>().gameObject;
        }
        else if (_lootTableGameObject.GetComponent<AutoUtilLootTable>())
        {
            randomReward.table = _lootTableGameObject.GetComponent<AutoUtilLootTable>().gameObject;
        }
        else if (_lootTableGameObject.GetComponent<AutoHelmetLootTable>())
        {
            randomReward.table = _lootTableGameObject.GetComponent<AutoHelmetLootTable>().gameObject;
        }
        else if (_lootTableGameObject.GetComponent<AutoConsumableLootTable>())
        {
            randomReward.table = _lootTableGameObject.GetComponent<AutoConsumableLootTable>().gameObject;
        }


        int numCurrentRewards = 0;
        int numLoops = 0;
        int metalevel = _metalevel;
        RandomItemOptions options = new RandomItemOptions(_rarity);
        while (numCurrentRewards < _rolls && numLoops < MAX_LOOPS && metalevel < MAX_BASE_METALEVEL)
        {
            RewardCollectionMonobehavior reward = randomReward.GetReward(metalevel, options, null, null, _reduceChances);
            if (reward != null)
            {
                _registry.RegisterReward(reward.reward);
                if (_warranteed)
                {
                    numCurrentRewards++;
                }
            }
            else if (_warranteed)
            {
                metalevel++;
            }

            if (!_warranteed)
            {
                numCurrentRewards++;
            }
            numLoops++;
        }
    }

    /// <summary>
    /// Loads the table from a Resources path and delegates; a path that loads nothing ends at the
    /// null check of the GameObject overload.
    /// </summary>
    public void RegisterLootRewards(string name, int _rolls, bool _warranteed, int _metalevel, Rarity _rarity, RewardsRegistry _registry, bool _reducesChances = true)
    {
        GameObject table = Resources.Load<GameObject>(name);
        if (table == null)
        {
        }
        RegisterLootRewards(table, _rolls, _warranteed,  _metalevel,  _rarity,  _registry, _reducesChances);
    }

    /// <summary>
    /// Draws exactly _rolls times at a fixed metalevel, without the retry, metalevel step or caps
    /// of RegisterLootRewards.
    /// </summary>
    private void RegisterReward(GenericLootTable<GenericLootInfo> _lootTable, int _rolls, int _metalevel, Rarity _rarity, RewardsRegistry _rewardsRegistry)
    {
        RandomReward randomReward = new RandomReward();
        randomReward.rolls = _rolls;
        randomReward.table = _lootTable.gameObject;

        RandomItemOptions options = new RandomItemOptions(_rarity);

        for (int i = 0; i < _rolls; i++)
        {
            RewardCollectionMonobehavior reward = randomReward.GetReward(_metalevel, options);    
            _rewardsRegistry.RegisterReward(reward.reward);
        }
    }

    /// <summary>
    /// If an entry's path loads a RewardCollectionMonobehavior prefab, that prefab's reward object
    /// is registered once per unit of quantity and the flag is untouched. Otherwise a new
    /// collection of the RewardSO at the same path is registered with the entry's quantity, and the
    /// flag is set. A null list registers nothing.
    /// </summary>
    private void RegisterForgeStonesRewards(List<ChestReward.ItemOrLootTable> _list, RewardsRegistry _registry, ref bool _rewardExist)
    {
        if (_list != null)
        {
            for (int i = 0; i < _list.Count; i++)
            {
                int quantity = _list[i].quantityOrRolls;
                RewardCollection reward = new RewardCollection();
                reward.rewardType = Resources.Load<RewardSO>(_list[i].itemOrPath);
                reward.quantity = quantity;

                RewardCollectionMonobehavior _rewardResources = Resources.Load<RewardCollectionMonobehavior>(_list[i].itemOrPath);
                if (_rewardResources != null)
                {
                    for (int j = 0; j < quantity; j++)
                    {
                        if (_rewardResources != null)
                        {
                            _registry.RegisterReward(_rewardResources.reward);
                        }
                    }
                }
                else
                {
                    _rewardExist = true;
                    _registry.RegisterReward(reward);
                }
            }
        }
    }

    /// <summary>
    /// A single collection of the "Hard Reward" asset at rarity R5; zero or negative amounts
    /// register nothing.
    /// </summary>
    private void RegisterHardCoins(int _quantity, RewardsRegistry _registry)
    {
        if (_quantity <= 0)
        {
            return;
        }

        RewardCollection hardCoinReward = new RewardCollection();
        hardCoinReward.rewardType = Resources.Load<RewardSO>("Hard Reward");
        hardCoinReward.rarity = Rarity.R5;
        hardCoinReward.quantity = _quantity;

        _registry.RegisterReward(hardCoinReward);
    }

    /// <summary>
    /// Same shape as the hard coin reward, but the asset path and rarity come from the chest entry.
    /// </summary>
    private void RegisterResources(string _reward, int _quantity, Rarity _rarity, RewardsRegistry _registry)
    {
        if (_quantity <= 0)
        {
            return;
        }

        RewardCollection hardCoinReward = new RewardCollection();
        hardCoinReward.rewardType = Resources.Load<RewardSO>(_reward);
        hardCoinReward.rarity = _rarity;
        hardCoinReward.quantity = _quantity;

        _registry.RegisterReward(hardCoinReward);
    }

    /// <summary>
    /// Each of the five known statue paths loads its own asset with a fixed rarity, from R5 for
    /// equipped and gold down to R2 for wood. Any other path matches no case, so rewardType and
    /// rarity keep their defaults while the collection is still registered.
    /// </summary>
    private void RegisterStatues(int _quantity, string _itemOrPath, RewardsRegistry _registry)
    {
        if (_quantity <= 0)
        {
            return;
        }

        RewardCollection CoinReward = new RewardCollection();
        switch (_itemOrPath)
        {
            case "Statues/Fighter_Statue_Equiped":
                CoinReward.rewardType = Resources.Load<RewardSO>("Statues/Fighter_Statue_Equiped");
                CoinReward.rarity = Rarity.R5;
                break;

            case "Statues/Fighter_Statue_Gold":
                CoinReward.rewardType = Resources.Load<RewardSO>("Statues/Fighter_Statue_Gold");
                CoinReward.rarity = Rarity.R5;
                break;
            case "Statues/Fighter_Statue_Silver":
                CoinReward.rewardType = Resources.Load<RewardSO>("Statues/Fighter_Statue_Silver");
                CoinReward.rarity = Rarity.R4;
                break;
            case "Statues/Fighter_Statue_Marble":
                CoinReward.rewardType = Resources.Load<RewardSO>("Statues/Fighter_Statue_Marble");
                CoinReward.rarity = Rarity.R3;
                break;
            case "Statues/Fighter_Statue_Wood":
                CoinReward.rewardType = Resources.Load<RewardSO>("Statues/Fighter_Statue_Wood");
                CoinReward.rarity = Rarity.R2;
                break;
                
        }
        CoinReward.quantity = _quantity;
        _registry.RegisterReward(CoinReward);
    }

    /// <summary>
    /// Wraps the named consumable prefab in a new runtime ConsumableReward on each call and takes
    /// the rarity from the prefab.
    /// </summary>
    public void RegisterConsumables(int _quantity, string _itemName, RewardsRegistry _registry)
    {
        if (_quantity <= 0)
        {
            return;
        }
        RewardCollection CoinReward = null;
        ConsumableItemPrefab consumable = FENLAREXConsumableItemManager.Instance.GetItemPrefabObjectData(_itemName);

        if (consumable != null)
        {

            var instance = ScriptableObject.CreateInstance<ConsumableReward>();
            instance.itemPrefab = consumable;

            CoinReward = new RewardCollection(instance);
            CoinReward.rarity = consumable.GetRarity();
            CoinReward.quantity = _quantity;
            _registry.RegisterReward(CoinReward);
        }
    }
}
