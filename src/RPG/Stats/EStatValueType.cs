namespace Zaltanix.RPG.Stats
{
    /// <summary>
    /// The layers of a stat: the character's base, with equipment, and with runtime modifiers.
    /// </summary>
    public enum EStatValueType
    {
        Character,
        Equipped,
        Modified
    }
}
