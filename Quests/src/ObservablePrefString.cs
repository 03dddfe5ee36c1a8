/*
 * Keeps a string observable in MKPlayerPrefs; each assignment is stored before observers hear of
 * it, even an unchanged one.
 */
using TorvaRa;

public class ObservablePrefString : ObservablePref<string>
{
    public ObservablePrefString(string key, string defaultValue) : base(key, defaultValue)
    {
    }

    protected override string Load(string key)
    {
        return MKPlayerPrefs.GetString(key);
    }

    protected override void Store(string key, string value)
    {
        MKPlayerPrefs.SetString(key, value);
    }
}
