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

        /// <summary>
        /// The saved data of an item; null for an id the player does not have.
        /// </summary>
        ItemDynamicModel GetItem(string id);
        void SetItem(string id, ItemDynamicModel data);

        /// <summary>
        /// The saved data of an inventory; null for an id the player does not have.
        /// </summary>
        InventoryDynamicModel GetInventory(string id);
    }
}
