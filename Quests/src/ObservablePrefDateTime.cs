using System;
using System.Globalization;
using TorvaRa;

// Saved as DateTime.ToBinary, which keeps every tick and the kind, so DateTime.MinValue and
// DateTime.MaxValue (used as "not set") read back equal.
public class ObservablePrefDateTime : ObservablePref<DateTime>
{
    public ObservablePrefDateTime(string key, DateTime defaultValue) : base(key, defaultValue)
    {
    }

    protected override DateTime Load(string key)
    {
        return DateTime.FromBinary(long.Parse(MKPlayerPrefs.GetString(key), CultureInfo.InvariantCulture));
    }

    protected override void Store(string key, DateTime value)
    {
        MKPlayerPrefs.SetString(key, value.ToBinary().ToString(CultureInfo.InvariantCulture));
    }
}
