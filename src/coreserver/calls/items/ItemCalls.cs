/*
 * Declares the item and inventory commands. Every parameter lives in callParameters under the
 * server's key through Get and Set, and JsonIgnore keeps the properties from being taken as reply
 * fields. The time comes from CallWithTime. CallMove builds on CallSwap, adding the target
 * inventory and replacing the command.
 */
using Newtonsoft.Json;

namespace zaltanix.coreserver.calls.call
{
    public class CallCraftItem : CallWithTime
    {
        public CallCraftItem()
        {
            command = "item/craft";
        }

        [JsonIgnore] public string StaticItemId { get { return Get<string>("staticItemId"); } set { Set("staticItemId", value); } }
        [JsonIgnore] public string DynamicItemId { get { return Get<string>("dynamicItemId"); } set { Set("dynamicItemId", value); } }
        [JsonIgnore] public string TargetInventory { get { return Get<string>("targetInventory"); } set { Set("targetInventory", value); } }
        /// <summary>
        /// Get falls back to default, so reading Quantity before it is set gives 0 instead of
        /// throwing.
        /// </summary>
        [JsonIgnore] public int Quantity { get { return Get<int>("quantity"); } set { Set("quantity", value); } }
    }

    public class CallImproveItem : CallWithTime
    {
        public CallImproveItem()
        {
            command = "item/improve";
        }

        [JsonIgnore] public string DynamicItemId { get { return Get<string>("dynamicItemId"); } set { Set("dynamicItemId", value); } }
    }
}

namespace zaltanix.coreserver.calls.inventoryService
{
    public class CallSwap : CallWithTime
    {
        public CallSwap()
        {
            command = "inventory/swap";
        }

        [JsonIgnore] public string SourceInventoryId { get { return Get<string>("sourceInventoryId"); } set { Set("sourceInventoryId", value); } }
        /// <summary>
        /// Stored under the key sourceSlotId, which is the key the server reads.
        /// </summary>
        [JsonIgnore] public string SoruceSlotID { get { return Get<string>("sourceSlotId"); } set { Set("sourceSlotId", value); } }
        [JsonIgnore] public string TargetSlotID { get { return Get<string>("targetSlotId"); } set { Set("targetSlotId", value); } }
    }

    public class CallMove : CallSwap
    {
        public CallMove()
        {
            // CallSwap's constructor runs first and sets inventory/swap, and this one overwrites
            // it. A CallMove therefore sends inventory/move with the source inventory, both slots
            // and the target inventory.
            command = "inventory/move";
        }

        [JsonIgnore] public string TargetInventoryId { get { return Get<string>("targetInventoryId"); } set { Set("targetInventoryId", value); } }
    }

    public class CallRemove : CallWithTime
    {
        public CallRemove()
        {
            command = "inventory/remove";
        }

        [JsonIgnore] public string SourceInventoryId { get { return Get<string>("sourceInventoryId"); } set { Set("sourceInventoryId", value); } }
        [JsonIgnore] public string ItemId { get { return Get<string>("itemId"); } set { Set("itemId", value); } }
        /// <summary>
        /// Like CallCraftItem's quantity, this reads 0 until set, and Get casts the stored value
        /// back to int.
        /// </summary>
        [JsonIgnore] public int Quantity { get { return Get<int>("quantity"); } set { Set("quantity", value); } }
    }
}
