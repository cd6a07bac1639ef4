using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewards
{
    /// <summary>
    /// A loot table component: a list of entries drawn by weight. A draw can be limited to a
    /// rarity, an entry ID and a filter; with reduced chances every pick is counted in the save
    /// (GameData.chosenItems, under this table's key) and weighs less in later draws.
    /// </summary>
    public abstract class GenericLootTable<T> : MonoBehaviour where T : GenericLootInfo
    {
        public List<T> items = new List<T>();

        public T RandomItem()
        {
            return this.RandomItem(RandomItemOptions.DEFAULT, -1, null, false);
        }

        /// <summary>
        /// null when no entry passes the options and the filter, or all of them weigh nothing.
        /// </summary>
        public virtual T RandomItem(RandomItemOptions _options, int _metalevel, Predicate<GenericLootInfo> _filter, bool _reduceChances = false)
        {
            if (_options == null)
            {
                _options = RandomItemOptions.DEFAULT;
            }

            List<T> candidates = this.items.FindAll(x => x != null
                && x.GetWeight(_metalevel) > 0f
                && (string.IsNullOrEmpty(_options.itemId) || x.ID == _options.itemId)
                && (_filter == null || _filter(x)));
            candidates = FilterByRarity(candidates, _options);

            float[] weights = new float[candidates.Count];
            float total = 0f;
            for (int i = 0; i < candidates.Count; i++)
            {
                weights[i] = candidates[i].GetWeight(_metalevel);
                if (_reduceChances)
                {
                    weights[i] /= 1 + this.GetTimesChosen(GetItemKey(candidates[i]));
                }
                total += weights[i];
            }
            if (total <= 0f)
            {
                return null;
            }

            float roll = UnityEngine.Random.value * total;
            T picked = candidates[candidates.Count - 1];
            for (int i = 0; i < candidates.Count; i++)
            {
                roll -= weights[i];
                if (roll < 0f)
                {
                    picked = candidates[i];
                    break;
                }
            }

            if (_reduceChances)
            {
                this.RegisterChosen(GetItemKey(picked));
            }
            return picked;
        }

        /// <summary>
        /// The save key the picks of this table are counted under.
        /// </summary>
        public string GetReductionKey()
        {
            return this.gameObject.name;
        }

        public static string GetItemKey(GenericLootInfo _item)
        {
            return string.IsNullOrEmpty(_item.ID) ? _item.name : _item.ID;
        }

        /// <summary>
        /// Entries of the asked rarity; with none, those of the closest lower rarity when allowed.
        /// </summary>
        private static List<T> FilterByRarity(List<T> _candidates, RandomItemOptions _options)
        {
            if (_options.rarity == Rarity.NONE)
            {
                return _candidates;
            }
            for (int r = (int)_options.rarity; r >= 0; r--)
            {
                List<T> ofRarity = _candidates.FindAll(x => (int)x.GetRarity() == r);
                if (ofRarity.Count > 0 || !_options.lowerRarityAllowed)
                {
                    return ofRarity;
                }
            }
            return new List<T>();
        }

        private int GetTimesChosen(string _itemKey)
        {
            Dictionary<string, int> chosen;
            int times = 0;
            if (GameFSM.gameData != null && GameFSM.gameData.chosenItems.TryGetValue(this.GetReductionKey(), out chosen))
            {
                chosen.TryGetValue(_itemKey, out times);
            }
            return Mathf.Max(0, times);
        }

        private void RegisterChosen(string _itemKey)
        {
            if (GameFSM.gameData == null)
            {
                return;
            }
            Dictionary<string, int> chosen;
            if (!GameFSM.gameData.chosenItems.TryGetValue(this.GetReductionKey(), out chosen))
            {
                chosen = new Dictionary<string, int>();
                GameFSM.gameData.chosenItems[this.GetReductionKey()] = chosen;
            }
            int times;
            chosen.TryGetValue(_itemKey, out times);
            chosen[_itemKey] = times + 1;
        }
    }
}
