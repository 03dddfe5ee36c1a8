using System;
using System.Collections.Generic;
using UnityEngine;

// The debug overlay: a list of named functions and on/off toggles that the managers register by
// id (registering an id again replaces it). Show lists them in the log; Press and Toggle are its
// buttons. It makes itself on first use and lives across scenes.
public class DebugMenu : MonoBehaviour
{
    public delegate void DebugFunction();

    class Entry
    {
        public string label;
        public DebugFunction function;
        public bool value;
        public Action<bool> onToggle;
    }

    static DebugMenu instance;

    readonly Dictionary<string, Entry> entries = new Dictionary<string, Entry>();

    public static DebugMenu Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject menu = new GameObject("DebugMenu");
                DontDestroyOnLoad(menu);
                instance = menu.AddComponent<DebugMenu>();
            }

            return instance;
        }
    }

    public bool IsShowing { get; private set; }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    public void SetFunction(string key, string description, DebugFunction function)
    {
        entries[key] = new Entry { label = description, function = function };
    }

    public void SetToggle(string id, string label, bool value, Action<bool> onToggle)
    {
        entries[id] = new Entry { label = label, value = value, onToggle = onToggle };
    }

    public void Show()
    {
        IsShowing = true;

        foreach (KeyValuePair<string, Entry> entry in entries)
        {
            if (entry.Value.function != null)
            {
                Debug.Log(string.Format("[DebugMenu] {0}: {1}", entry.Key, entry.Value.label));
            }
            else
            {
                Debug.Log(string.Format("[DebugMenu] {0}: {1} ({2})", entry.Key, entry.Value.label, entry.Value.value ? "on" : "off"));
            }
        }
    }

    public void Close()
    {
        IsShowing = false;
    }

    public void Press(string id)
    {
        entries[id].function();
    }

    public void Toggle(string id)
    {
        Entry entry = entries[id];
        entry.value = !entry.value;
        entry.onToggle(entry.value);
    }
}
