using System;
using System.Text;
using Newtonsoft.Json;

public static class Utils
{
    /// <summary>
    /// Keeps a value encrypted in memory (Json, xor-ed with a random per-instance key). StoredValue
    /// decrypts a fresh copy on each read, so memory edits of a handed-out copy don't change it;
    /// CachedValue is the plain object last stored.
    /// </summary>
    public class CryptedData<T>
    {
        private static readonly Random random = new Random();

        private byte[] key = new byte[16];
        private byte[] encrypted;
        private T cachedValue;

        public CryptedData(T _value)
        {
            lock (random)
            {
                random.NextBytes(this.key);
            }
            this.StoredValue = _value;
        }

        public T CachedValue
        {
            get { return this.cachedValue; }
        }

        public T StoredValue
        {
            get
            {
                if (this.encrypted == null)
                {
                    return default(T);
                }
                byte[] plain = this.Xor(this.encrypted);
                return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(plain));
            }
            set
            {
                this.cachedValue = value;
                if (value == null)
                {
                    this.encrypted = null;
                    return;
                }
                byte[] plain = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value));
                this.encrypted = this.Xor(plain);
            }
        }

        private byte[] Xor(byte[] _data)
        {
            byte[] result = new byte[_data.Length];
            for (int i = 0; i < _data.Length; i++)
            {
                result[i] = (byte)(_data[i] ^ this.key[i % this.key.Length] ^ (byte)i);
            }
            return result;
        }
    }
}
