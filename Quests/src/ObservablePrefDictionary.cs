using System;
using System.Collections.Generic;

// A family of saved observables that share a key prefix, one per name: this["kitchen"] is the
// pref saved under prefix + "kitchen", made with the shared default the first time it is asked for.
public class ObservablePrefDictionary<TPref, TVal> where TPref : ObservablePref<TVal>
{
    readonly string prefix;
    readonly TVal defaultValue;
    readonly Dictionary<string, TPref> prefs = new Dictionary<string, TPref>();

    public ObservablePrefDictionary(string prefix, TVal defaultValue)
    {
        this.prefix = prefix;
        this.defaultValue = defaultValue;
    }

    public TPref this[string name]
    {
        get
        {
            TPref pref;
            if (!prefs.TryGetValue(name, out pref))
            {
                pref = (TPref)Activator.CreateInstance(typeof(TPref), prefix + name, defaultValue);
                prefs.Add(name, pref);
            }

            return pref;
        }
    }
}
