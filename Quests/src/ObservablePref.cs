using TorvaRa;

// An observable kept in MKPlayerPrefs under a key. It starts from the saved value, or from the
// default when the key was never saved, and every new value is written under the key.
public abstract class ObservablePref<T> : Observable<T>
{
    readonly string key;

    protected ObservablePref(string key, T defaultValue) : base(defaultValue)
    {
        this.key = key;

        if (MKPlayerPrefs.HasKey(key))
        {
            value = Load(key);
        }
    }

    public override T Value
    {
        get { return base.Value; }
        set
        {
            Store(key, value);
            base.Value = value;
        }
    }

    public T CurrentValue
    {
        get { return Value; }
    }

    // Writes the value even if it was never set, so a default is kept from now on.
    public void Save()
    {
        Store(key, value);
        MKPlayerPrefs.Save();
    }

    protected abstract T Load(string key);
    protected abstract void Store(string key, T value);
}
