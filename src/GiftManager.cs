/*
 * Turns gifts, each a type id, a reward name and a quantity, into a RewardsRegistry flagged as a
 * gift. Each gift's type resolves either to the item gift type built in Awake or to the first
 * configured GiftType with a matching id, and that type builds the RewardCollection. Gifts whose
 * type or reward cannot be resolved are skipped. A second entry point first maps resource
 * collections to "ResourceGift" gifts. An empty result comes back as null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GiftManager : MonoBehaviour
{
	public static GiftManager Instance { get; private set; }

	public static readonly string SPECIAL_GIFT_TYPE_FOR_ITEMS = "ItemGift";

	public bool showDebugLogs = false;

	public GiftType[] giftTypes;

	private ItemGiftType itemGiftType;

    /// <summary>
    /// The id is matched against Gift.type, and resourcesFolder, when set, is put before the reward
    /// id to form the Resources path.
    /// </summary>
    [Serializable] public class GiftType
	{
		public string id;
		public string resourcesFolder;

		/// <summary>
		/// Returns null when no RewardSO loads; otherwise a collection of that asset with the
		/// requested quantity and default rarity.
		/// </summary>
		public virtual RewardCollection GenerateRewardCollection (string _rewardId, int _quantity)
		{
			RewardCollection reward = null;
			RewardSO rewardSO = LoadReward(_rewardId);
            if (rewardSO != null)
			{
				reward = new RewardCollection(rewardSO);
				reward.quantity = _quantity;
			}

			return reward;
		}

		/// <summary>
		/// With folder "Gifts" and id "Sword", the path is "Gifts/Sword"; with an empty or null
		/// folder, the id alone is used.
		/// </summary>
		private RewardSO LoadReward (string _rewardId)
		{
			// Path of the reward
			string path = !string.IsNullOrEmpty(resourcesFolder) ? string.Format("{0}/{1}", resourcesFolder, _rewardId) : _rewardId;

			// Load
			RewardSO rewardSO = Resources.Load<RewardSO>(path);
			if (rewardSO == null)
			{
			}

			return rewardSO;
		}
	}
	public class ItemGiftType : GiftType
	{
		/// <summary>
		/// Looks the id up as an equipable item instead of a Resources asset; the quantity is
		/// always 1 whatever was requested, and the rarity comes from the item's equipment info.
		/// </summary>
		public override RewardCollection GenerateRewardCollection(string _rewardId, int _quantity)
		{
			RewardCollection reward = null;
			EquipableItemPrefab item = FENLAREXEquipableItemManager.Instance.GetItemPrefabObjectData(_rewardId);
			if (item != null)
			{
				var instance = ScriptableObject.CreateInstance<EquipableReward>();
				instance.itemPrefab = item;

				reward = new RewardCollection(instance);
				reward.rarity = item.equipmentInfo.rarity;
				reward.quantity = 1;
			}
			return reward;
		}
	}

	public class Gift
	{
		public string type;
		public string name;
		public int quantity;
		public string chestPath;

		public Gift() {}
		public Gift(string _type, string _name, int _quantity)
		{
			type = _type;
			name = _name;
			quantity = _quantity;
		}

		public override string ToString()
		{
			return string.Format("[Gift] Type: {0} Name:{1} Quantity:{2}", type, name, quantity);
		}
	}

    void Awake()
	{
        Instance = this;

		// Built in code rather than listed in giftTypes, so the item gift id needs no
		// configuration.
		itemGiftType = new ItemGiftType();
		itemGiftType.id = SPECIAL_GIFT_TYPE_FOR_ITEMS;

		// Debug logs can stay on only in debug builds or with the developer menu enabled.
		bool isDebug = (Debug.isDebugBuild || DeveloperMenu.DeveloperMenuEnabled);
		if (!isDebug)
		{
			showDebugLogs = false;
		}
    }

	void OnDestroy()
	{
        Instance = null;
    }

	/// <summary>
	/// Slots for skipped gifts stay null in the array handed to RegisterFixedRewardsHelper. Returns
	/// null instead of an empty registry when the total, gems included, is zero, so callers must
	/// check for null.
	/// </summary>
	public RewardsRegistry CreateGiftRegistry(string _msg, params Gift[] _gifts)
	{
        // Create a list where we'll store our rewards.
        // It will have the same size as the gifts we pass in: one reward per gift
        RewardCollection[] rewardList = new RewardCollection[_gifts.Length];
		RewardsRegistry rReg = new RewardsRegistry();
		for (int i = 0; i < _gifts.Length; i++)
        {
            // Loop the gifts list and generate the reward
            Gift gift = (Gift)_gifts[i];
			if (showDebugLogs)
			{
			}

			GiftType giftType = null;
			if (gift.type == SPECIAL_GIFT_TYPE_FOR_ITEMS)
			{
				giftType = itemGiftType;
			}
			else
			{
				giftType = GetGiftType(gift.type);
			}
			// We couldn't find the type, move on
			if (giftType == null)
			{
                continue;
            }

			if (gift.type == "StatueGift")
			{
			}

			RewardCollection reward = giftType.GenerateRewardCollection(gift.name, gift.quantity);
			if (reward == null)
			{
                continue;
            }

			rewardList[i] = reward;
		}
		rReg.isAGift = true;
		rReg.msg = _msg;
		rReg.RegisterFixedRewardsHelper(rewardList);

		int numberOfItemsInRegistry = rReg.GetTotalNumberOfRewards(includeGems: true);
		if (numberOfItemsInRegistry > 0)
		{
			return rReg;
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// Each listed resource type becomes a "ResourceGift" with a fixed reward name and the same
	/// quantity; other types are dropped. These gifts resolve only if giftTypes holds an entry with
	/// id "ResourceGift".
	/// </summary>
	public RewardsRegistry CreateGiftRegistry(string _msg, params FENLAREXResourcesCollection[] _fenlarexResources)
	{
		List<Gift> gifts = new List<Gift>();
		for (int i = 0; i < _fenlarexResources.Length; ++i)
		{
			ResourceTypes type = _fenlarexResources[i].type;
			int quantity =  _fenlarexResources[i].quantity;
			if (type == ResourceTypes.HARD_COIN)
			{
				Gift gift = new Gift("ResourceGift", "Hard Reward", quantity);
				gifts.Add(gift);
			}
			else if (type == ResourceTypes.TOKEN_CHALLENGE_WOOD)
			{
				Gift gift = new Gift("ResourceGift", "Challenge Wood Token Reward", quantity);
				gifts.Add(gift);
			}
			else if (type == ResourceTypes.TOKEN_CHALLENGE_SILVER)
			{
				Gift gift = new Gift("ResourceGift", "Challenge Silver Token Reward", quantity);
				gifts.Add(gift);
			}
			else if (type == ResourceTypes.TOKEN_CHALLENGE_GOLD)
			{
				Gift gift = new Gift("ResourceGift", "Challenge Gold Token Reward", quantity);
				gifts.Add(gift);
			}
			else if (type == ResourceTypes.TOKEN_MULTIPLAYER_WOOD)
			{
				Gift gift = new Gift("ResourceGift", "Multiplayer Wood Token Reward", quantity);
				gifts.Add(gift);
			}
			else if (type == ResourceTypes.TOKEN_MULTIPLAYER_SILVER)
			{
				Gift gift = new Gift("ResourceGift", "Multiplayer Silver Token Reward", quantity);
				gifts.Add(gift);
			}
			else if (type == ResourceTypes.TOKEN_MULTIPLAYER_GOLD)
			{
				Gift gift = new Gift("ResourceGift", "Multiplayer Gold Token Reward", quantity);
				gifts.Add(gift);
			}
			else if (type == ResourceTypes.HALLOWEEN_SPECIAL_TICKET)
			{
				Gift gift = new Gift("ResourceGift", "Halloween Ticket Reward", quantity);
				gifts.Add(gift);
			}
			else if (type == ResourceTypes.HALLOWEEN_REGULAR_KEY)
			{
				Gift gift = new Gift("ResourceGift", "Halloween Regular Key Reward", quantity);
				gifts.Add(gift);
			}
			else if (type == ResourceTypes.HALLOWEEN_SPECIAL_KEY)
			{
				Gift gift = new Gift("ResourceGift", "Halloween Special Key Reward", quantity);
				gifts.Add(gift);
			}
			else if (type == ResourceTypes.CHRISTMAS_SPECIAL_TICKET)
			{
				Gift gift = new Gift("ResourceGift", "Christmas Ticket Reward", quantity);
				gifts.Add(gift);
			}
			else if (type == ResourceTypes.CHRISTMAS_REGULAR_KEY)
			{
				Gift gift = new Gift("ResourceGift", "Christmas Regular Key Reward", quantity);
				gifts.Add(gift);
			}
			else if (type == ResourceTypes.CHRISTMAS_SPECIAL_KEY)
			{
				Gift gift = new Gift("ResourceGift", "Christmas Special Key Reward", quantity);
				gifts.Add(gift);
			}
			else if (type == ResourceTypes.VALENTINES_SPECIAL_TICKET)
			{
				Gift gift = new Gift("ResourceGift", "Valentines Ticket Reward", quantity);
				gifts.Add(gift);
			}
			else if (type == ResourceTypes.VALENTINES_REGULAR_KEY)
			{
				Gift gift = new Gift("ResourceGift", "Valentines Regular Key Reward", quantity);
				gifts.Add(gift);
			}
			else if (type == ResourceTypes.VALENTINES_SPECIAL_KEY)
			{
				Gift gift = new Gift("ResourceGift", "Valentines Special Key Reward", quantity);
				gifts.Add(gift);
			}
		}
		return CreateGiftRegistry(_msg, gifts.ToArray());
	}

	/// <summary>
	/// Linear search: the first entry with the id wins, and null comes back when none matches.
	/// giftTypes must be assigned first.
	/// </summary>
	public GiftType GetGiftType(string _id)
	{
		GiftType giftType = null;
		for (int i = 0; i < giftTypes.Length; i++)
		{
			if (giftTypes[i].id == _id)
			{
				giftType = giftTypes[i];
				break;
			}
		}
		// Type not found
		if (giftType == null)
		{
		}

		return giftType;
	}
}
