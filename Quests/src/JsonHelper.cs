using System;
using UnityEngine;

// Arrays to and from JSON through JsonUtility, which reads and writes only objects: the array is
// wrapped as {"Items":[...]}.
public static class JsonHelper
{
    public static T[] FromJson<T>(string json)
    {
        return JsonUtility.FromJson<Wrapper<T>>(json).Items;
    }

    public static string ToJson<T>(T[] array)
    {
        return JsonUtility.ToJson(new Wrapper<T> { Items = array });
    }

    [Serializable]
    class Wrapper<T>
    {
        public T[] Items;
    }
}
