/*
 * Runs item operations (creating, crafting, improving, moving, swapping and removing) by changing
 * the local models first and then sending a matching server call. Each public operation checks its
 * inputs with early returns of ErrorCodes values, mutates the Inventory and Item objects found
 * through the injected warehouses, then resolves a call object from the container, stamps it with
 * the server timestamp and sends it. Server results arrive only in callbacks. On success, Move,
 * Swap and Remove compare the local dynamic model against the slots they expect, and every failure
 * callback publishes a SyncErrorEvent on the global message bus. A returned ItemsNone therefore
 * means only that local checks passed and the call was sent.
 */
using zaltanix.coreserver.calls.buildingservice;
using zaltanix.coreserver.controllers;
using Zaltanix.Core.Game.Utils;
using zaltanix.core.model.character;
using zaltanix.core.model.player;
using zaltanix.coreserver.calls.call;
using System;
using Zenject;
using zaltanix.corebase.user;
using zaltanix.corebase;
using System.Collections.Generic;
using zaltanix.kernel;
using Zaltanix.Kernel;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.RPG.Stats;
using zaltanix.coreserver.calls.inventoryService;

namespace zaltanix.corebase
{
    /// <summary>
    /// All fields are injected by Zenject, so methods must not run before injection completes.
    /// </summary>
    public class ItemSystem
    {
        [Inject] private UserController userController;

        [Inject] private IGameStaticModel _gameStaticModel;

        /// <summary>
        /// Bound under the "localplayer" id; used to test new ids for uniqueness and as the record
        /// that the Validate methods read back.
        /// </summary>
        [Inject(Id = "localplayer")] private IGameDynamicModel _gameDynamicModel;

        [Inject] private DiContainer _zenject;

        /// <summary>
        /// Live Item instances by id; FinItemValidInstance registers newly created items here so
        /// later Find calls see them.
        /// </summary>
        [Inject] private IWarehouse<Item> _itemWarehouse;

        [Inject]
        private IWarehouse<Inventory> _inventoryWarehouse;

        /// <summary>
        /// The bus.
        /// </summary>
        [Inject] IMessageBusGlobalSubscriber _messageBus;
        [Inject] private ServerTimeController _serverTime;

        /// <summary>
        /// Builds a fresh, unregistered item of the given template with quantity 1; registering it
        /// in the warehouse and dynamic model is left to the caller, as FinItemValidInstance does.
        /// </summary>
        public Item CreateNewItem(string templateId)
        {
            // create the dynamic data
            var dynamicData = _zenject.Resolve<ItemDynamicModel>();
            dynamicData.templateId = templateId;
            string id = "";

            //starting a cycle until we find a unique value not used by any other object
            do
            {
                // Draws random ids until one is not already an item in the local dynamic model, so
                // the new id cannot collide with a known item.
                id = RandomIdGenerator.GenerateNewId();

            } while (_gameDynamicModel.GetItem(id) != null);

            dynamicData.id = id;

            //create and return a model using the dynamic data
            var staticData = _gameStaticModel.GetItem(templateId);
            var item = _zenject.Resolve<Item>();
            // Init reads these arrays' Length, so null arrays are replaced with empty ones before
            // Init runs.
            if (dynamicData.stats_modified == null)
                dynamicData.stats_modified = new string[] { };
            if (dynamicData.stats_modified_values == null)
                dynamicData.stats_modified_values = new string[] { };

            item.Init(staticData, dynamicData);
            // Set after Init, because Init never touches the quantity.
            item.Quantity = 1;

            return item;
        }

        /// <summary>
        /// Passes the item's own id, so crafting adds to this instance's stack instead of creating
        /// a new one.
        /// </summary>
        public int CraftItem(Item item, Inventory resorucesInventory, Action<bool> OnFinish = null, int quantity = 1)
        {

            return doCraftItem(item.Id, item.TemplateId, resorucesInventory, OnFinish, quantity);
        }

        /// <summary>
        /// Reuses whichever item of that template the inventory returns; if none is found, a null
        /// id makes doCraftItem create a new instance.
        /// </summary>
        public int CraftItem(string templateId, Inventory resorucesInventory, Action<bool> OnFinish = null, int quantity = 1)
        {

            Item item = resorucesInventory.GetitemByTemplate(templateId);
            string itemId = item != null ? item.Id : null;

            return doCraftItem(itemId, templateId, resorucesInventory, OnFinish, quantity);
        }

        /// <summary>
        /// The currency, material and inventory-space checks all run before anything is spent. Only
        /// after all of them pass does it deduct currency, consume materials, set the crafted
        /// quantity and send CallCraftItem. Each material entry is consumed once per call, whatever
        /// the quantity argument.
        /// </summary>
        public virtual int doCraftItem(string itemId, string templateId, Inventory resourcesInventory, Action<bool> OnFinish = null, int quantity = 1)
        {
            // acha o item
            Item itemCrafted = null;
            // With a null id this creates and registers a brand-new item, which happens before any
            // of the checks below.
            itemCrafted = FinItemValidInstance(itemId, templateId, itemCrafted);

            if (itemCrafted == null)
                return ErrorCodes.ItemsInvalidInstanceId;

            int currentResourceAmount = userController.GetResourceAmount(itemCrafted.GetCraftingCurrency());
            // For example, a cost of 50 with a balance of 40 returns
            // ItemsCraftingNotEnoughResources.
            if (currentResourceAmount < itemCrafted.GetCraftingCost())
                return ErrorCodes.ItemsCraftingNotEnoughResources;

            //Gasta os items
            string[] craftingMaterials = itemCrafted.Template.CraftingMaterials;
            int[] craftingAmountMaterials = itemCrafted.Template.CraftingAmount;

            //Faz as validações antes de fazer a operação
            if (craftingMaterials[0].ToLower().Contains("none"))
                return ErrorCodes.ItemsInvalidOperation;

            // For example, needing 3 of a template while the inventory's stack of it holds 2
            // returns ItemsCraftingInsufficientItems.
            for (int i = 0; i < craftingMaterials.Length; i++)
            {
                Item item = resourcesInventory.GetitemByTemplate(craftingMaterials[i]);
                if (item == null)
                    return ErrorCodes.ItemsSourceItemNotFound;
                if (item.Quantity < craftingAmountMaterials[i])
                    return ErrorCodes.ItemsCraftingInsufficientItems;
            }

            // An item the inventory does not hold yet needs a free slot.
            if (resourcesInventory.GetSlotPostion(itemCrafted) < 0 && !resourcesInventory.CanStoreItem(itemCrafted))
                return ErrorCodes.InventoryFull;

            //executando a rotina de crafting do item
            //Gasta o dinheiro 
            int workingCost = itemCrafted.GetCraftingCost();
            // Passing the cost negated deducts it from the balance.
            userController.AddResourceAmount(itemCrafted.GetCraftingCurrency(), -workingCost);
            int newResourceAmount = userController.GetResourceAmount(itemCrafted.GetCraftingCurrency());

            //Faz a operação
            Dictionary<string, int> usedMaterials = new Dictionary<string, int>();
            for (int i = 0; i < craftingMaterials.Length; i++)
            {
                Item item = resourcesInventory.GetitemByTemplate(craftingMaterials[i]);
                int amountUsed = craftingAmountMaterials[i];

                // A stack of 5 using 3 keeps 2; a stack of 3 using 3 reaches 0 and is removed from
                // the inventory.
                item.Quantity -= amountUsed;

                if (item.Quantity == 0)
                {
                    resourcesInventory.Remove(item);
                }

                // Records each material's remaining count by item id; Dictionary.Add throws
                // ArgumentException if the same item is listed twice among the materials.
                usedMaterials.Add(item.Id, item.Quantity);
            }

            // put the item into the inventory: a new item holds the crafted quantity, an existing
            // stack grows by it.
            itemCrafted.Quantity = itemCrafted.Id == itemId ? itemCrafted.Quantity + quantity : quantity;
            // AddItem runs only when CanStoreItem allows it; the quantity on the item was set
            // above in either case.
            if (resourcesInventory.CanStoreItem(itemCrafted))
                resourcesInventory.AddItem(itemCrafted);

            resourcesInventory.GetSlotPostion(itemCrafted);

            //pegando o timestamp do servidor
            int timestamp = _serverTime.GetServerTimestamp();

            // Reports the template, the instance id, the target inventory and the crafted
            // quantity. Success invokes OnFinish(true) without comparing local state; failure
            // publishes the error and then invokes OnFinish(false).
            CallCraftItem call = _zenject.Resolve<CallCraftItem>();
            call.Time = timestamp;
            call.StaticItemId = itemCrafted.TemplateId;
            call.DynamicItemId = itemCrafted.Id;
            call.TargetInventory = resourcesInventory.Id;
            call.Quantity = quantity;

            call.Call((success) =>
            {
                if (OnFinish != null)
                    OnFinish(true);
            }, (fail) =>
            {
                SendSyncErrorEvent(fail.errorCode);

                if (OnFinish != null)
                {
                    OnFinish(false);
                }
            });

            // Returned before the server answers; the outcome reaches the caller only through
            // OnFinish.
            return ErrorCodes.ItemsNone;
        }

        /// <summary>
        /// A non-null id replaces the passed item with the warehouse lookup; a null id keeps the
        /// passed item. If the result is still null, a new item is created and stored in both the
        /// dynamic model and the warehouse so later GetItem and Find calls see it. An id the
        /// warehouse doesn't know therefore yields a new item with a different id.
        /// </summary>
        public Item FinItemValidInstance(string itemId, string templateId, Item item)
        {
            if (itemId != null)
            { //NOTE: If the id is null, no search is performed!
                item = _itemWarehouse.Find(itemId);
            }

            if (item == null)
            {
                item = CreateNewItem(templateId);
                _gameDynamicModel.SetItem(item.Id, item.Data);
                _itemWarehouse.Register(item.Id, item);
            }

            return item;
        }

        private bool ValidateCraftItem(string TemplateId, Dictionary<string, int> usedMaterials, Inventory resourcesInventory, int newResourceAmount, int slotPostion)
        {

            // Validar se item usado para crafting existe no inventory
            // Validar se a quantidade final dele bate com o uso no crafting
            Item itemCraftedEntry = resourcesInventory.GetitemByTemplate(TemplateId);
            if (itemCraftedEntry == null)
            {
                UnityEngine.Debug.Log("#ItemSystem#  null item " + TemplateId);
                return false;
            }

            // Validar se o dinheiro final bate com o custo do item
            if (newResourceAmount != userController.GetResourceAmount(itemCraftedEntry.GetCraftingCurrency()))
            {
                UnityEngine.Debug.Log("#ItemSystem#  resource amount not match -->" + itemCraftedEntry.GetCraftingCurrency());
                return false;
            }

            string[] craftingMaterials = itemCraftedEntry.Template.CraftingMaterials;

            foreach (string type in craftingMaterials)
            {
                Item item = resourcesInventory.GetitemByTemplate(type);
                if (item == null || item.Quantity != usedMaterials[item.Id])
                {
                    UnityEngine.Debug.Log("#ItemSystem#  item quantity not match -> " + type);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Ids are compared by string equality: equal ids swap within one inventory, and different
        /// ids move between two inventories.
        /// </summary>
        public int MoveOrSwap(string sourceInventoryId, int sourceSlotId, string targetInventoryId, int targetSlotId)
        {
            if (sourceInventoryId == targetInventoryId)
            { //Same inventory
                return Swap(sourceInventoryId, sourceSlotId, targetSlotId); //same inventories
            }
            else
            {
                return Move(sourceInventoryId, sourceSlotId, targetInventoryId, targetSlotId); //different inventories
            }
        }

        /// <summary>
        /// Removes the source slot, puts the target's item (if any) into the source slot, and
        /// places the moved item at the target slot; it then sets both slots' ids. For example,
        /// with A:2 holding a sword and B:5 a shield, A:2 ends with the shield and B:5 with the
        /// sword; with B:5 empty, A:2 gets a null id.
        /// </summary>
        public int Move(string sourceInventoryId, int sourceSlotId, string targetInventoryId, int targetSlotId)
        {

            Inventory inventorySource = _inventoryWarehouse.Find(sourceInventoryId);

            if (inventorySource == null)
                return ErrorCodes.InventoryInvalidInstanceId;

            Inventory inventoryTarget = _inventoryWarehouse.Find(targetInventoryId);

            if (inventoryTarget == null)
                return ErrorCodes.InventoryInvalidInstanceId;

            Item movedItem = inventorySource.GetItemBySlotPosition(sourceSlotId);
            if (movedItem == null)
                return ErrorCodes.InventoryInvalidSlot;

            if (movedItem.Quantity <= 0)
                return ErrorCodes.ItemsNoQuantity;

            // remove the item from it's previous position
            Slot movedSlot = inventorySource.Data.GetSlotByPosition(sourceSlotId);
            // NullSlot is the sentinel for an empty position, so an absent source slot is simply
            // not removed.
            if (movedSlot != Slot.NullSlot)
                inventorySource.Remove(movedSlot);

            // move items This can also exchange.
            // first get the item
            Item targetItem = inventoryTarget.GetItemBySlotPosition(targetSlotId);
            // put it in the inventory we take the item
            if (targetItem != null)
                inventorySource.AddItemAtSlot(sourceSlotId, targetItem);
            //then put the other item in the correct spot.
            inventoryTarget.AddItemAtSlot(targetSlotId, movedItem);
            string sourceItemId = movedItem.Id;
            string targetItemId = null;
            if (targetItem != null)
            {
                targetItemId = targetItem.Id;
            }

            // finaly the slot under the AddItemAtSlot method modify
            // now we need only to update the ID.
            inventorySource.SetOrRemoveSlot(sourceSlotId, targetItemId);
            // targetItemId stays null when the target slot was empty, and that null is what gets
            // written for the source slot above.
            inventoryTarget.SetOrRemoveSlot(targetSlotId, sourceItemId);

            //pegando o timestamp do servidor
            int timestamp = _serverTime.GetServerTimestamp();

            // Slot positions travel to the server as strings.
            CallMove call = _zenject.Resolve<zaltanix.coreserver.calls.inventoryService.CallMove>();
            call.Time = timestamp;
            call.SourceInventoryId = sourceInventoryId;
            call.SoruceSlotID = sourceSlotId.ToString();
            call.TargetInventoryId = targetInventoryId;
            call.TargetSlotID = targetSlotId.ToString();

            call.Call((success) =>
            {
                // Even a successful response is checked against the local dynamic model, and a
                // mismatch publishes the success response's own error code.
                if (!ValidateMove(sourceInventoryId, sourceSlotId, targetInventoryId, targetSlotId, sourceItemId, targetItemId))
                {
                    SendSyncErrorEvent(success.errorCode);
                }
            }, (fail) =>
            {
                SendSyncErrorEvent(fail.errorCode);
            });

            return ErrorCodes.ItemsNone;
        }

        /// <summary>
        /// Confirms the dynamic model reflects the exchange: the source slot must hold the former
        /// target item, and the target slot must hold the moved item. A missing inventory counts as
        /// a failure.
        /// </summary>
        private bool ValidateMove(string sourceInventoryId, int sourceSlotId, string targetInventoryId, int targetSlotId, string sourceItemId, string targetItemId)
        {

            InventoryDynamicModel sourceInventoryData = _gameDynamicModel.GetInventory(sourceInventoryId);
            if (sourceInventoryData == null)
                return false;

            InventoryDynamicModel targetInventoryData = _gameDynamicModel.GetInventory(targetInventoryId);
            if (targetInventoryData == null)
                return false;

            Slot slot = sourceInventoryData.GetSlotByPosition(sourceSlotId);
            // Because && binds tighter than ||, this fails when no item was expected but the slot
            // is occupied, or when an item was expected but the slot is empty or holds another id.
            if (string.IsNullOrEmpty(targetItemId) && slot != Slot.NullSlot || !string.IsNullOrEmpty(targetItemId) && (slot == Slot.NullSlot || slot.itemId != targetItemId))
            {
                return false;
            }

            slot = targetInventoryData.GetSlotByPosition(targetSlotId);
            if (string.IsNullOrEmpty(sourceItemId) && slot != Slot.NullSlot || !string.IsNullOrEmpty(sourceItemId) && (slot == Slot.NullSlot || slot.itemId != sourceItemId))
            {
                return false;
            }

            //ALL OK
            return true;
        }

        /// <summary>
        /// Exchanges two positions in one inventory. The target item may be null, in which case the
        /// source position receives null from AddItemAtSlot.
        /// </summary>
        public int Swap(string inventoryId, int sourceSlotId, int targetSlotId)
        {

            // move items with exchanging between the 
            // first check if inventory exists
            Inventory inventorySource = _inventoryWarehouse.Find(inventoryId);

            if (inventorySource == null)
                return ErrorCodes.InventoryInvalidInstanceId;

            Item movedItem = inventorySource.GetItemBySlotPosition(sourceSlotId);
            if (movedItem == null)
                return ErrorCodes.InventoryInvalidSlot;

            if (movedItem.Quantity <= 0)
                return ErrorCodes.ItemsNoQuantity;

            // first get the item
            Item targetItem = inventorySource.GetItemBySlotPosition(targetSlotId);
            // put it in the inventory we take the item
            inventorySource.AddItemAtSlot(sourceSlotId, targetItem);
            //then put the other item in the correct spot.
            inventorySource.AddItemAtSlot(targetSlotId, movedItem);
            // finaly the slot under the AddItemAtSlot method modify
            // now we need only to update the ID.

            string sourceItemId = movedItem.Id;
            string targetItemId = null;
            if (targetItem != null)
            {
                targetItemId = targetItem.Id;
            }

            // Unlike Move, the slot ids are written on the inventory's Data rather than through
            // the Inventory itself.
            inventorySource.Data.SetOrRemoveSlot(sourceSlotId, targetItemId);
            inventorySource.Data.SetOrRemoveSlot(targetSlotId, sourceItemId);

            //pegando o timestamp do servidor
            int timestamp = _serverTime.GetServerTimestamp();

            CallSwap call = _zenject.Resolve<CallSwap>();
            call.Time = timestamp;
            call.SourceInventoryId = inventoryId;
            call.SoruceSlotID = sourceSlotId.ToString();
            call.TargetSlotID = targetSlotId.ToString();

            call.Call((success) =>
            {
                if (!ValidateSwap(inventoryId, sourceSlotId, targetSlotId, sourceItemId, targetItemId))
                {
                    SendSyncErrorEvent(success.errorCode);
                    return;
                }
            }, (fail) =>
            {
                SendSyncErrorEvent(fail.errorCode);
            });

            return ErrorCodes.ItemsNone;
        }

        /// <summary>
        /// Applies the same slot-to-id rule as ValidateMove, with both slots read from a single
        /// inventory.
        /// </summary>
        private bool ValidateSwap(string inventoryId, int sourceSlotId, int targetSlotId, string sourceItemId, string targetItemId)
        {
            InventoryDynamicModel serverInventory = _gameDynamicModel.GetInventory(inventoryId);
            if (serverInventory == null)
                return false;

            Slot slot = serverInventory.GetSlotByPosition(sourceSlotId);
            if (string.IsNullOrEmpty(targetItemId) && slot != Slot.NullSlot || !string.IsNullOrEmpty(targetItemId) && (slot == Slot.NullSlot || slot.itemId != targetItemId))
            {
                return false;
            }

            slot = serverInventory.GetSlotByPosition(targetSlotId);
            if (string.IsNullOrEmpty(sourceItemId) && slot != Slot.NullSlot || !string.IsNullOrEmpty(sourceItemId) && (slot == Slot.NullSlot || slot.itemId != sourceItemId))
            {
                return false;
            }

            //ALL OK
            return true;
        }

        /// <summary>
        /// Removing the whole stack drops the slot; removing part of it decrements the count. For
        /// example, a stack of 10 minus 3 leaves 7 and quantityLeft becomes 7, while minus 10
        /// removes the slot and quantityLeft stays 0. Asking for more than the stack holds returns
        /// ItemsNoQuantity.
        /// </summary>
        public int Remove(string inventoryId, int slotId, int quantity)
        {

            // first check if inventory exists
            Inventory inventorySource = _inventoryWarehouse.Find(inventoryId);
            if (inventorySource == null)
                return ErrorCodes.InventoryInvalidInstanceId;

            Item removedItem = inventorySource.GetItemBySlotPosition(slotId);
            if (removedItem == null)
                return ErrorCodes.InventoryInvalidSlot;

            if (removedItem.Quantity < quantity)
                return ErrorCodes.ItemsNoQuantity;

            int quantityLeft = 0;

            string itemId = removedItem.Id;

            if (removedItem.Quantity == quantity)
            {
                inventorySource.RemoveSlot(slotId);
            }
            else
            {
                removedItem.Quantity -= quantity;
                quantityLeft = removedItem.Quantity;
            }

            //pegando o timestamp do servidor
            int timestamp = _serverTime.GetServerTimestamp();

            CallRemove call = _zenject.Resolve<CallRemove>();
            call.Time = timestamp;
            call.SourceInventoryId = inventoryId;
            // The server call identifies the item by id, not by slot.
            call.ItemId = itemId;
            call.Quantity = quantity;

            call.Call((success) =>
            {
                if (!ValidateRemove(inventoryId, slotId, itemId, quantityLeft))
                {
                    SendSyncErrorEvent(success.errorCode);
                    return;
                }
            }, (fail) =>
            {
                SendSyncErrorEvent(fail.errorCode);
            });

            return ErrorCodes.ItemsNone;
        }

        /// <summary>
        /// With nothing expected to remain, the slot must be gone. Otherwise the slot must still
        /// hold the item, and the dynamic model's quantity must equal the remainder: 7 in the
        /// example above.
        /// </summary>
        private bool ValidateRemove(string inventoryId, int slotId, string itemId, int quantityLeft)
        {
            InventoryDynamicModel serverInventory = _gameDynamicModel.GetInventory(inventoryId);
            if (serverInventory == null)
                return false;

            Slot slot = serverInventory.GetSlotByPosition(slotId);
            if ((quantityLeft == 0 && slot != Slot.NullSlot) || (quantityLeft > 0 && (slot == Slot.NullSlot || slot.itemId != itemId)))
            {
                return false;
            }

            if (quantityLeft > 0)
            {
                var item = _gameDynamicModel.GetItem(itemId);
                if (item == null || item.quantity != quantityLeft)
                {
                    return false;
                }
            }

            //ALL OK
            return true;
        }

        /// <summary>
        /// Consumes materials with the same checks and removal rules as crafting, but charges no
        /// currency, then raises the item's stored level by one. The server call carries only the
        /// item id. On failure the callback receives false before the error event is published.
        /// </summary>
        public int ImproveItem(string itemId, Inventory resourcesInventory, Action<bool> callback = null)
        {
            // Abrindo o item para upar
            Item item = _itemWarehouse.Find(itemId);
            if (item == null)
                return ErrorCodes.ItemsInvalidInstanceId;

            //Gasta os items
            string[] craftingMaterials = item.Template.CraftingMaterials;
            int[] craftingAmountMaterials = item.Template.CraftingAmount;

            //Faz as validações antes de fazer a operação
            if (craftingMaterials[0].ToLower().Contains("none"))
                return ErrorCodes.ItemsInvalidOperation;

            for (int i = 0; i < craftingMaterials.Length; i++)
            {
                Item sourceitem = resourcesInventory.GetitemByTemplate(craftingMaterials[i]);
                if (sourceitem == null)
                    return ErrorCodes.ItemsSourceItemNotFound;
                if (sourceitem.Quantity < craftingAmountMaterials[i])
                    return ErrorCodes.ItemsCraftingInsufficientItems;
            }

            //Faz a operação
            Dictionary<string, int> usedMaterials = new Dictionary<string, int>();
            for (int i = 0; i < craftingMaterials.Length; i++)
            {
                Item sourceitem = resourcesInventory.GetitemByTemplate(craftingMaterials[i]);
                int amountUsed = craftingAmountMaterials[i];

                sourceitem.Quantity -= amountUsed;

                // A stack that reaches zero leaves the inventory, as in crafting.
                if (sourceitem.Quantity == 0)
                {
                    resourcesInventory.Remove(sourceitem);
                }

                usedMaterials.Add(sourceitem.Id, sourceitem.Quantity);
            }

            // Level reads one higher than the stored value, so a freshly created item goes from
            // Level 1 to 2. Modifiers are not rebuilt here.
            item.LevelUp();
            var level = item.Level;

            //pegando o timestamp do servidor
            int timestamp = _serverTime.GetServerTimestamp();

            CallImproveItem call = _zenject.Resolve<CallImproveItem>();
            call.Time = timestamp;
            call.DynamicItemId = itemId;

            call.Call((success) =>
            {

                if (callback != null)
                    callback(true);
            }, (fail) =>
            {

                if (callback != null)
                    callback(false);

                SendSyncErrorEvent(fail.errorCode);
            });

            return ErrorCodes.ItemsNone;
        }

        private bool ValidateImproveItem(string itemId, int newLevel, Dictionary<string, int> usedMaterials, Inventory resourcesInventory)
        {
            //Validando se o item que está na base client é o mesmo que o da base server
            Item item = _itemWarehouse.Find(itemId);
            if (item.Level != newLevel)
            {
                return false;
            }

            string[] craftingMaterials = item.Template.CraftingMaterials;

            foreach (string type in craftingMaterials)
            {
                Item sourceitem = resourcesInventory.GetitemByTemplate(type);
                if (sourceitem == null || sourceitem.Quantity != usedMaterials[sourceitem.Id])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Wraps the code in a SyncErrorEvent and notifies every subscriber on the global bus.
        /// </summary>
        public void SendSyncErrorEvent(int errorCode)
        {
            _messageBus.Notify(new SyncErrorEvent(errorCode));
        }
    }
}
