/*
 * Keeps an int observable in MKPlayerPrefs; Load runs only when the key exists, so a missing key
 * keeps the default.
 */
using TorvaRa;

public class ObservablePrefInt : ObservablePref<int>
{
    public ObservablePrefInt(string key, int defaultValue) : base(key, defaultValue)
    {
    }

    protected override int Load(string key)
    {
        return MKPlayerPrefs.GetInt(key);
    }

    protected override void Store(string key, int value)
    {
        MKPlayerPrefs.SetInt(key, value);
    }
}
