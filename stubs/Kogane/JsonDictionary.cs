// Stand-in for Kogane's JsonDictionary: a dictionary that JsonUtility can read, kept as a serialized list
// of key/value pairs and built into its Dictionary after reading.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Kogane
{
    [Serializable]
    public class JsonDictionary<TKey, TValue> : ISerializationCallbackReceiver
    {
        [Serializable]
        public class Pair
        {
            public TKey key;
            public TValue value;
        }

        [SerializeField]
        List<Pair> list = new List<Pair>();

        public Dictionary<TKey, TValue> Dictionary { get; private set; } = new Dictionary<TKey, TValue>();

        public void OnAfterDeserialize()
        {
            Dictionary = list.ToDictionary(pair => pair.key, pair => pair.value);
        }
    }
}
