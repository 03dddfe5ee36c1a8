using System.Collections.Generic;

/// <summary>
/// A saved list of items of type U, kept under a prefs key.
/// </summary>
public interface IItem<U>
{
    List<U> LoadItems(string prefsKey);

    bool ContainsItem(U item);

    void AddItem(U item);

    void SaveItems();
}
