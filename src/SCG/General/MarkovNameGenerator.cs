using System.Collections.Generic;
using UnityEngine;

namespace SCG.General
{
    /// <summary>
    /// Makes up names that sound like the sample names: a Markov chain over letters, where the
    /// next letter depends on the last _order letters. Names are at least _minLength letters long,
    /// capitalized, and not repeated by the same generator.
    /// </summary>
    public class MarkovNameGenerator
    {
        private const int MAX_ATTEMPTS = 200;

        private readonly Dictionary<string, List<char>> chains = new Dictionary<string, List<char>>();
        private readonly List<string> samples = new List<string>();
        private readonly List<string> used = new List<string>();
        private readonly int order;
        private readonly int minLength;
        private readonly int maxLength;

        public MarkovNameGenerator(IEnumerable<string> _sampleNames, int _order, int _minLength)
        {
            this.order = Mathf.Max(1, _order);
            this.minLength = Mathf.Max(1, _minLength);

            foreach (string sample in _sampleNames)
            {
                string name = sample == null ? string.Empty : sample.Trim().ToUpperInvariant();
                if (name.Length <= this.order)
                {
                    continue;
                }
                this.samples.Add(name);
                this.maxLength = Mathf.Max(this.maxLength, name.Length);
                for (int i = 0; i + this.order < name.Length; i++)
                {
                    string key = name.Substring(i, this.order);
                    List<char> next;
                    if (!this.chains.TryGetValue(key, out next))
                    {
                        next = new List<char>();
                        this.chains.Add(key, next);
                    }
                    next.Add(name[i + this.order]);
                }
            }
        }

        /// <summary>
        /// A new name; empty when the samples are too short to make any.
        /// </summary>
        public string NextName
        {
            get
            {
                if (this.samples.Count == 0)
                {
                    return string.Empty;
                }

                string name = string.Empty;
                for (int attempt = 0; attempt < MAX_ATTEMPTS; attempt++)
                {
                    name = this.Generate();
                    if (name.Length >= this.minLength && !this.used.Contains(name))
                    {
                        break;
                    }
                }
                this.used.Add(name);
                return name.Substring(0, 1) + name.Substring(1).ToLowerInvariant();
            }
        }

        /// <summary>
        /// Starts from the beginning of a random sample and adds letters while the chain allows,
        /// up to the longest sample's length.
        /// </summary>
        private string Generate()
        {
            string start = this.samples[Random.Range(0, this.samples.Count)];
            string name = start.Substring(0, this.order);
            while (name.Length < this.maxLength)
            {
                List<char> next;
                if (!this.chains.TryGetValue(name.Substring(name.Length - this.order), out next))
                {
                    break;
                }
                name += next[Random.Range(0, next.Count)];
            }
            return name;
        }
    }
}
