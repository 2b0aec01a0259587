// Stand-in for the SerializableDictionary asset: a Dictionary that Unity's inspector could serialize.
using System;
using System.Collections.Generic;

[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
}
