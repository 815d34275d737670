/*
 * A Dictionary subclass that adds only the [Serializable] attribute.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.BAP.Base.DataStructure
{
    [Serializable]
    public class SerializableDictionary<K, V> : Dictionary<K, V>
    {
    }
}
