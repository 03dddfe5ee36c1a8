/*
 * Keeps a bool observable in MKPlayerPrefs, reading it with GetBool and writing it with SetBool
 * under the pref's key.
 */
using TorvaRa;

public class ObservablePrefBool : ObservablePref<bool>
{
    public ObservablePrefBool(string key, bool defaultValue) : base(key, defaultValue)
    {
    }

    protected override bool Load(string key)
    {
        return MKPlayerPrefs.GetBool(key);
    }

    protected override void Store(string key, bool value)
    {
        MKPlayerPrefs.SetBool(key, value);
    }
}
