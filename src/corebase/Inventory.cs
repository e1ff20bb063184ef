using System.Collections.Generic;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.MVC;
using Zenject;

namespace zaltanix.corebase
{
    /// <summary>
    /// A model over an inventory's saved data: slots holding item ids, its items found in the item
    /// warehouse.
    /// </summary>
    public class Inventory : IModel
    {
        [Inject] private IWarehouse<Item> _items = null;

        public InventoryDynamicModel Data { get; private set; }

        public string Id
        {
            get { return Data.id; }
        }

        public Inventory(InventoryDynamicModel data)
        {
            Init(data);
        }

        public void Init(InventoryDynamicModel data)
        {
            Data = data;
        }

        /// <summary>
        /// The first item of that template in the inventory; null when it holds none.
        /// </summary>
        public Item GetitemByTemplate(string templateId)
        {
            foreach (Slot slot in Data.slots)
            {
                Item item = _items.Find(slot.itemId);
                if (item != null && item.TemplateId == templateId)
                {
                    return item;
                }
            }

            return null;
        }

        public Item GetItemBySlotPosition(int position)
        {
            Slot slot = Data.GetSlotByPosition(position);
            return slot == Slot.NullSlot ? null : _items.Find(slot.itemId);
        }

        /// <summary>
        /// The position of the slot holding the item; -1 when it is not in the inventory.
        /// </summary>
        public int GetSlotPostion(Item item)
        {
            Slot slot = Data.slots.Find(s => s.itemId == item.Id);
            return slot == null ? -1 : slot.position;
        }

        /// <summary>
        /// True for an item the inventory does not hold yet, when a slot is free.
        /// </summary>
        public bool CanStoreItem(Item item)
        {
            return GetSlotPostion(item) < 0 && FreePosition() >= 0;
        }

        /// <summary>
        /// Puts the item in the first free slot.
        /// </summary>
        public void AddItem(Item item)
        {
            AddItemAtSlot(FreePosition(), item);
        }

        /// <summary>
        /// Puts the item in that slot, replacing what it held; a null item empties the slot.
        /// </summary>
        public void AddItemAtSlot(int position, Item item)
        {
            if (item != null)
            {
                item.Data.inventory = Id;
            }

            SetOrRemoveSlot(position, item != null ? item.Id : null);
        }

        public void Remove(Item item)
        {
            Data.slots.RemoveAll(s => s.itemId == item.Id);
        }

        public void Remove(Slot slot)
        {
            Data.slots.Remove(slot);
        }

        public void RemoveSlot(int position)
        {
            SetOrRemoveSlot(position, null);
        }

        public void SetOrRemoveSlot(int position, string itemId)
        {
            Data.SetOrRemoveSlot(position, itemId);
        }

        private int FreePosition()
        {
            for (int position = 0; position < Data.size; position++)
            {
                if (Data.GetSlotByPosition(position) == Slot.NullSlot)
                {
                    return position;
                }
            }

            return -1;
        }
    }

    /// <summary>
    /// An inventory as it is saved with the player: its size and the slots that hold an item.
    /// </summary>
    public class InventoryDynamicModel
    {
        public string id;
        public int size;
        public List<Slot> slots = new List<Slot>();

        /// <summary>
        /// Slot.NullSlot for a position that holds nothing.
        /// </summary>
        public Slot GetSlotByPosition(int position)
        {
            return slots.Find(s => s.position == position) ?? Slot.NullSlot;
        }

        /// <summary>
        /// Sets the item id of the slot at that position, or removes the slot for an empty id.
        /// </summary>
        public void SetOrRemoveSlot(int position, string itemId)
        {
            Slot slot = GetSlotByPosition(position);
            if (string.IsNullOrEmpty(itemId))
            {
                slots.Remove(slot);
            }
            else if (slot == Slot.NullSlot)
            {
                slots.Add(new Slot { position = position, itemId = itemId });
            }
            else
            {
                slot.itemId = itemId;
            }
        }
    }

    public class Slot
    {
        /// <summary>
        /// Stands for a position that holds nothing.
        /// </summary>
        public static readonly Slot NullSlot = new Slot { position = -1 };

        public string itemId;
        public int position;
    }
}
