/*
 * Tracks how many of each hardware MaterialItem the player owns, storing the counts in a persisted
 * dictionary keyed by MaterialKey. The item catalogue is a serialized list, and every lookup is a
 * linear scan over a fresh copy of it. AddHardware and RemoveHardware raise change events, while
 * SetHardware writes silently. SpendHardware checks that enough is owned before removing anything.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class HardwareManager : MonoBehaviour {

    /// <summary>
    /// Listeners receive the item and the amount that changed; on removal this is the amount after
    /// clamping.
    /// </summary>
    public delegate void HardwareChangeDelegate(MaterialItem item, int count);
    public event HardwareChangeDelegate onHardwareAdded;
    public event HardwareChangeDelegate onHardwareRemoved;

    public static HardwareManager Instance { get; private set; }

    [SerializeField]
    private List<MaterialItem> hardware;

    const string ownedMaterialsPref = "HardwareManager_Owned_Hardware_";
    /// <summary>
    /// Indexed by item.MaterialKey; a null entry is read as zero by GetHardwareCount.
    /// </summary>
    ObservablePrefDictionary<ObservablePrefInt, int> ownedMaterials;
    public ObservablePrefDictionary<ObservablePrefInt, int> OwnedMaterials
    {
        get { return ownedMaterials; }
    }

    public List<MaterialItem> Hardware
    {
        get { return hardware; }
    }

    /// <summary>
    /// Builds a new shallow copy on every access, so callers can change the list without altering
    /// the serialized catalogue; GetRandomItem reads it twice.
    /// </summary>
    public List<MaterialItem> AllHardware
    {
        get
        {
            List<MaterialItem> result = new List<MaterialItem>();
            foreach (var hw in hardware)
                result.Add(hw);

            return result;
        }
    }

    void Awake()
    {
        if (Instance != null) return;

        Instance = this;

        ownedMaterials = new ObservablePrefDictionary<ObservablePrefInt, int>(ownedMaterialsPref, 0);
    }

    public List<MaterialItem> GetHardwareWithCategory(MaterialItem.MaterialCategories category)
    {
        List<MaterialItem> matchingHardware = new List<MaterialItem>();

        foreach (var hw in AllHardware) {
            if (hw.Category == category) {
                matchingHardware.Add(hw);
            }
        }
        return matchingHardware;
    }

    public MaterialItem GetRandomItem()
    {
        // Random.Range with int arguments excludes the upper bound, so the index runs from 0 to
        // Count-1; an empty catalogue produces an out-of-range index.
        return AllHardware[Random.Range(0, AllHardware.Count)];
    }

    /// <summary>
    /// Omitted items are matched by MaterialKey rather than by reference; if every item is omitted,
    /// validItems is empty and indexing it fails.
    /// </summary>
    public MaterialItem GetRandomItem(List<MaterialItem> omit = null)
    {
        if (omit == null) {
            return GetRandomItem();
        }
        List<MaterialItem> validItems = new List<MaterialItem> ();
        foreach (MaterialItem hw in AllHardware) {
            if (omit.FirstOrDefault(x => x.MaterialKey == hw.MaterialKey)) {
                continue;
            }
            validItems.Add(hw);
        }
            
        return validItems [Random.Range (0, validItems.Count)];
    }

    public MaterialItem GetHardwareItemWithName(string name)
    {
        foreach (MaterialItem hw in AllHardware) {
            // Matches on ID, which GetHardwareItem does not use; it compares MaterialKey instead.
            if (hw.ID == name)
                return hw;
        }
        return null;
    }

    public MaterialItem GetHardwareItem(string key)
    {
        foreach (MaterialItem item in AllHardware) {
            if (item.MaterialKey == key) {
                return item;
            }
        }
        return null;
    }

    public Dictionary<string, string> GetHardwareDictionary()
    {
        Dictionary<string, string> result = new Dictionary<string, string>();

        foreach (MaterialItem hw in AllHardware) {
            // Dictionary.Add throws if two catalogue items share an ID.
            result.Add(hw.ID, GetHardwareCount(hw).ToString());
        }

        return result;
    }

    public int GetHardwareCount(MaterialItem item)
    {
        if (item == null)
            return 0;

        ObservablePrefInt count = ownedMaterials[item.MaterialKey];
        return count != null ? count : 0;
    }

    public int GetHardwareCountWithName(string name)
    {
        MaterialItem item = GetHardwareItemWithName(name);

        return GetHardwareCount(item);
    }

    public int GetHardwareCount(string key)
    {
        MaterialItem item = GetHardwareItem(key);

        return GetHardwareCount(item);
    }

    public void AddHardware(MaterialItem item, int count)
    {
        if (item == null)
            return;
        
        ownedMaterials[item.MaterialKey].Value += count;

        if (onHardwareAdded != null)
            onHardwareAdded(item, count);
    }

    public void SetHardware(MaterialItem item, int count)
    {
        if (item == null)
            return;

        // Overwrites the count without raising either event, so listeners are not told about the
        // change.
        ownedMaterials[item.MaterialKey].Value = count;
    }

    public void RemoveHardware(MaterialItem item, int count)
    {
        if (item == null)
            return;
        
        // Clamps the amount so the stored count cannot go negative. For example, owning 3 and
        // removing 5 removes 3 and reports 3 to listeners.
        count = Mathf.Min(count, ownedMaterials[item.MaterialKey].Value);
        ownedMaterials[item.MaterialKey].Value -= count;

        if (onHardwareRemoved != null)
            onHardwareRemoved(item, count);
    }

    /// <summary>
    /// True when the owned count is at least cost; a cost of 0 is always affordable for a non-null
    /// item.
    /// </summary>
    public bool CanRemoveHardware(MaterialItem item, int cost)
    {
        if (item == null)
            return false;
        
        int count = GetHardwareCount(item);

        return count >= cost;
    }

    /// <summary>
    /// All or nothing: with 3 owned and a cost of 5, nothing is removed and no event fires.
    /// </summary>
    public void SpendHardware(MaterialItem item, int cost)
    {
        if (item == null)
            return;

        if (CanRemoveHardware(item, cost)) {
            RemoveHardware(item, cost);
        }
    }
}
