/*
 * A serializable pair of bounds, min and max, of one type.
 */
using System;

[Serializable]
public class MinMaxPair<T>
{
    public T min;
    public T max;

    public MinMaxPair(T min, T max)
    {
        this.min = min;
        this.max = max;
    }
}
