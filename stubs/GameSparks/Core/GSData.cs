// Stand-in for the GameSparks SDK core data types (GSData, GSObject, GSRequestData): a dictionary of
// JSON values (strings, numbers, booleans, nested objects and lists) with typed getters; JSON text
// through GSJson (Newtonsoft).
using System;
using System.Collections;
using System.Collections.Generic;

namespace GameSparks.Core
{
    public class GSData
    {
        protected IDictionary<string, object> data;

        public GSData()
        {
            this.data = new Dictionary<string, object>();
        }

        public GSData(IDictionary<string, object> _data)
        {
            this.data = _data ?? new Dictionary<string, object>();
        }

        public IDictionary<string, object> BaseData
        {
            get { return this.data; }
            set { this.data = value ?? new Dictionary<string, object>(); }
        }

        /// <summary>The values with nested objects handed out as GSData (lists stay lists).</summary>
        public IDictionary<string, object> JSONData
        {
            get
            {
                Dictionary<string, object> result = new Dictionary<string, object>();
                foreach (KeyValuePair<string, object> pair in this.data)
                {
                    IDictionary<string, object> nested = pair.Value as IDictionary<string, object>;
                    result[pair.Key] = nested != null ? new GSData(nested) : pair.Value;
                }
                return result;
            }
        }

        public string JSON
        {
            get { return GSJson.To(this); }
            set
            {
                IDictionary<string, object> parsed = GSJson.From(value) as IDictionary<string, object>;
                this.data = parsed ?? new Dictionary<string, object>();
            }
        }

        public bool ContainsKey(string _key)
        {
            return this.data.ContainsKey(_key);
        }

        protected object Get(string _key)
        {
            object value;
            return _key != null && this.data.TryGetValue(_key, out value) ? value : null;
        }

        public string GetString(string _key)
        {
            return this.Get(_key) as string;
        }

        public bool? GetBoolean(string _key)
        {
            object value = this.Get(_key);
            if (value is bool)
            {
                return (bool)value;
            }
            return null;
        }

        private static bool IsNumber(object _value)
        {
            return _value is int || _value is long || _value is double || _value is float || _value is decimal
                || _value is short || _value is byte || _value is uint || _value is ulong;
        }

        public int? GetInt(string _key)
        {
            object value = this.Get(_key);
            return IsNumber(value) ? (int?)Convert.ToInt32(value) : null;
        }

        public long? GetLong(string _key)
        {
            object value = this.Get(_key);
            return IsNumber(value) ? (long?)Convert.ToInt64(value) : null;
        }

        public float? GetFloat(string _key)
        {
            object value = this.Get(_key);
            return IsNumber(value) ? (float?)Convert.ToSingle(value) : null;
        }

        public double? GetDouble(string _key)
        {
            object value = this.Get(_key);
            return IsNumber(value) ? (double?)Convert.ToDouble(value) : null;
        }

        public GSData GetGSData(string _key)
        {
            object value = this.Get(_key);
            GSData gsData = value as GSData;
            if (gsData != null)
            {
                return gsData;
            }
            IDictionary<string, object> dictionary = value as IDictionary<string, object>;
            return dictionary != null ? new GSData(dictionary) : null;
        }

        public List<GSData> GetGSDataList(string _key)
        {
            IList list = this.Get(_key) as IList;
            if (list == null)
            {
                return null;
            }
            List<GSData> result = new List<GSData>();
            foreach (object item in list)
            {
                GSData gsData = item as GSData;
                IDictionary<string, object> dictionary = item as IDictionary<string, object>;
                result.Add(gsData ?? (dictionary != null ? new GSData(dictionary) : null));
            }
            return result;
        }

        public List<int> GetIntList(string _key)
        {
            IList list = this.Get(_key) as IList;
            if (list == null)
            {
                return null;
            }
            List<int> result = new List<int>();
            foreach (object item in list)
            {
                result.Add(IsNumber(item) ? Convert.ToInt32(item) : 0);
            }
            return result;
        }

        public List<double> GetDoubleList(string _key)
        {
            IList list = this.Get(_key) as IList;
            if (list == null)
            {
                return null;
            }
            List<double> result = new List<double>();
            foreach (object item in list)
            {
                result.Add(IsNumber(item) ? Convert.ToDouble(item) : 0.0);
            }
            return result;
        }

        public override string ToString()
        {
            return this.JSON;
        }
    }

    /// <summary>A GSData that is a whole request or response (it carries "@class").</summary>
    public class GSObject : GSData
    {
        public GSObject(IDictionary<string, object> _data) : base(_data)
        {
        }
    }

    /// <summary>Data the game builds to send (script data, upload data, attributes).</summary>
    public class GSRequestData : GSData
    {
        public GSRequestData()
        {
        }

        public GSRequestData(IDictionary<string, object> _data) : base(_data)
        {
        }

        public GSRequestData(GSData _data) : base(_data != null ? _data.BaseData : null)
        {
        }

        public void Add(string _key, object _value)
        {
            this.data[_key] = _value;
        }

        public GSRequestData AddString(string _key, string _value)
        {
            this.data[_key] = _value;
            return this;
        }

        public GSRequestData AddNumber(string _key, long _value)
        {
            this.data[_key] = _value;
            return this;
        }

        public GSRequestData AddBoolean(string _key, bool _value)
        {
            this.data[_key] = _value;
            return this;
        }

        public GSRequestData AddObject(string _key, GSData _value)
        {
            this.data[_key] = _value;
            return this;
        }
    }
}
