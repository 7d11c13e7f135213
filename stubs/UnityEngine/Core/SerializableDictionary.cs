// Stand-in for the third-party asset RotaryHeart SerializableDictionary: a dictionary the engine can serialize.
using System;
using System.Collections.Generic;

namespace RotaryHeart.Lib.SerializableDictionary
{
    [Serializable]
    public class SerializableDictionaryBase<TKey, TValue> : Dictionary<TKey, TValue> { }
}
