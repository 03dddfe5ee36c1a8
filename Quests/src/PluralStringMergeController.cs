/// <summary>
/// Reports merging as disabled; the getter returns false unconditionally.
/// </summary>
public static class PluralStringMergeController {
    public static bool MergeEnabled {
        get { return false; }
    }
}
