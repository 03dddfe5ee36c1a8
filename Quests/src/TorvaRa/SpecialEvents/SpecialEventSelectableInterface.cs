namespace TorvaRa.SpecialEvents
{
    /// <summary>
    /// Something that is shown or used only for the events its selector names.
    /// </summary>
    public interface SpecialEventSelectableInterface
    {
        string Identifier { get; }

        SpecialEventSelector SpecialEventSelector { get; }
    }
}
