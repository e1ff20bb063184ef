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

        /// <summary>
        /// A free chest by its id; null when there is none.
        /// </summary>
        zaltanix.chests.ChestDynamicModel GetFreeChest(string id);

        /// <summary>
        /// Removes the free chest of that id.
        /// </summary>
        void RemoveFreeChest(string index);

        /// <summary>
        /// Removes the chest at that index of the player's chests.
        /// </summary>
        void RemovePlayerChest(string index);

        /// <summary>
        /// The ids of the sales the player is offered.
        /// </summary>
        System.Collections.Generic.IEnumerable<string> Sales { get; }
        Zaltanix.Core.Game.Base.Model.Sales.SaleDynamicModel GetSale(string id);
        void RemoveSale(string id);
    }
}
