using System;

// No caller reads a field of this group, so it holds none.
[Serializable]
public struct PlayerDataCurrency {
}
