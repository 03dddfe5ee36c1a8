using System;

// A DateTime that Unity's serializer can store: the DateTime.ToBinary value. It casts to and
// from DateTime.
[Serializable]
public struct JsonDateTime
{
    public long value;

    public static implicit operator DateTime(JsonDateTime jsonDateTime)
    {
        return DateTime.FromBinary(jsonDateTime.value);
    }

    public static implicit operator JsonDateTime(DateTime dateTime)
    {
        return new JsonDateTime { value = dateTime.ToBinary() };
    }
}
