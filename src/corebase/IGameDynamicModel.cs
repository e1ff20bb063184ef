namespace zaltanix.corebase
{
    /// <summary>
    /// The local player's state that the systems read and change.
    /// </summary>
    public interface IGameDynamicModel
    {
        /// <summary>
        /// Takes the fields of a server reply (JSON) that belong to the player's data.
        /// </summary>
        void Populate(string json);
    }
}
