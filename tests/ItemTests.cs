/*
 * Tests items and inventories against one fixed player: 100 gold, a stack of 5 iron and 2 wood in
 * the four-slot bag, a sword with data level 2 in the two-slot chest, and a level-6 character.
 * Start builds a fresh container, fills the local player from PlayerData, and counts sync errors
 * and successful server calls from the global bus. Crafting and improving change local state
 * before the call returns, and TestGame.Server's replies arrive later. Tests wait for them with
 * TestGame.Until or Settle and read the sent commands from Server.Received.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Xunit;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Kernel;
using Zaltanix.RPG.Stats;
using zaltanix;
using zaltanix.corebase;
using zaltanix.corebase.user;
using Zenject;

public class ItemTests
{
    private const string PlayerData = @"{""id_user"":""U1"",""resources"":{""gold"":100},""character"":{""level"":6},
        ""items"":{
            ""i1"":{""id"":""i1"",""templateId"":""iron"",""quantity"":5,""inventory"":""bag""},
            ""w1"":{""id"":""w1"",""templateId"":""wood"",""quantity"":2,""inventory"":""bag""},
            ""s1"":{""id"":""s1"",""templateId"":""sword"",""quantity"":1,""level"":2,""stats_modified"":[""HP"",""DEF""],""stats_modified_values"":[""10"",""*2""],""inventory"":""chest""}},
        ""inventories"":{
            ""bag"":{""id"":""bag"",""size"":4,""slots"":[{""itemId"":""i1"",""position"":0},{""itemId"":""w1"",""position"":1}]},
            ""chest"":{""id"":""chest"",""size"":2,""slots"":[{""itemId"":""s1"",""position"":0}]}}}";

    private class Game
    {
        public DiContainer container;
        public ItemSystem items;
        public UserController user;
        public List<int> syncErrors = new List<int>();
        public int replies;

        /// <summary>Waits for the reply to the last change, so each change is checked on its own.</summary>
        public void Settle(int expectedReplies) => Assert.True(TestGame.Until(() => replies == expectedReplies));

        /// <summary>
        /// Both read the container's warehouses, so they see the current registered model, or null
        /// for an unknown id.
        /// </summary>
        public Inventory Inventory(string id) => container.Resolve<IWarehouse<Inventory>>().Find(id);
        public Item Item(string id) => container.Resolve<IWarehouse<Item>>().Find(id);
    }

    private static Game Start()
    {
        var game = new Game { container = TestGame.Start() };
        game.container.ResolveId<IGameDynamicModel>("localplayer").Populate(PlayerData);
        game.items = game.container.Resolve<ItemSystem>();
        game.user = game.container.Resolve<UserController>();
        // Subscribing here, before any operation, lets every sync error and reply in the test be
        // counted.
        var bus = game.container.Resolve<IMessageBusGlobalSubscriber>();
        bus.SubscribeToGlobalBus<SyncErrorEvent>(e => game.syncErrors.Add(((SyncErrorEvent)e).ErrorCode));
        bus.SubscribeToGlobalBus<Zaltanix.Server.Engine.Events.CallSuccessEvent>(e => game.replies++);
        return game;
    }

    /// <summary>
    /// Sorting by position gives position:itemId strings that compare the same whatever the slot
    /// list order.
    /// </summary>
    private static string[] Slots(Inventory inventory) =>
        inventory.Data.slots.OrderBy(s => s.position).Select(s => s.position + ":" + s.itemId).ToArray();

    [Fact]
    public void ANewItemHasAUniqueIdOneUnitAndNoStats()
    {
        Game game = Start();
        Item item = game.items.CreateNewItem("sword");
        Assert.StartsWith("ID", item.Id);
        Assert.Equal(1, item.Quantity);
        Assert.Empty(item.StatsModified);
        Assert.Empty(item.Modifiers);
        // CreateNewItem does not register the item, so Find returns null.
        Assert.Null(game.Item(item.Id));
    }

    [Fact]
    public void CraftingSpendsCurrencyAndMaterialsAndStoresTheItem()
    {
        Game game = Start();
        Inventory bag = game.Inventory("bag");
        var finished = new List<bool>();
        // Crafting a sword takes 50 gold (100 to 50) and 2 iron (5 to 3) and puts the sword in
        // slot 2, the first free one.
        Assert.Equal(ErrorCodes.ItemsNone, game.items.CraftItem("sword", bag, finished.Add));
        Item sword = bag.GetitemByTemplate("sword");
        Assert.Equal(2, bag.GetSlotPostion(sword));
        Assert.Equal(50, game.user.GetResourceAmount("gold"));
        Assert.Equal(3, game.Item("i1").Quantity);

        // Crafting with the existing item adds to its stack, spends the last 50 gold and uses up
        // the wood, which leaves the bag while its item stays at quantity 0.
        Assert.Equal(ErrorCodes.ItemsNone, game.items.CraftItem(sword, bag, finished.Add));
        Assert.Equal(2, sword.Quantity);
        Assert.Equal(0, game.user.GetResourceAmount("gold"));
        Assert.Null(bag.GetitemByTemplate("wood"));
        Assert.Equal(0, game.Item("w1").Quantity);
        // The callbacks fire with true when the replies arrive, after CraftItem has returned.
        Assert.True(TestGame.Until(() => finished.Count == 2));
        Assert.Equal(new[] { true, true }, finished);
        var craft = TestGame.Server.Received.First(c => c.Command == "item/craft");
        Assert.Contains("\"staticItemId\":\"sword\"", craft.Data);
        Assert.Contains("\"targetInventory\":\"bag\"", craft.Data);
    }

    [Fact]
    public void ACraftThatIsRefusedChangesNothing()
    {
        Game game = Start();
        Inventory bag = game.Inventory("bag"), chest = game.Inventory("chest");
        // With size 2 both of the bag's slots are taken, so the craft is refused as full.
        bag.Data.size = 2;
        Assert.Equal(ErrorCodes.InventoryFull, game.items.CraftItem("sword", bag));
        bag.Data.size = 4;
        Assert.Equal(ErrorCodes.ItemsInvalidOperation, game.items.doCraftItem(null, "iron", bag));
        Assert.Equal(ErrorCodes.ItemsSourceItemNotFound, game.items.CraftItem(game.Item("s1"), chest));
        game.Item("i1").Quantity = 1;
        Assert.Equal(ErrorCodes.ItemsCraftingInsufficientItems, game.items.doCraftItem("s1", "sword", bag));
        game.user.AddResourceAmount("gold", -60);
        Assert.Equal(ErrorCodes.ItemsCraftingNotEnoughResources, game.items.CraftItem("sword", bag));
        // Gold is still the 40 left after the manual -60, the slots and wood are unchanged and no
        // craft command was sent, so no refusal changed any state.
        Assert.Equal(40, game.user.GetResourceAmount("gold"));
        Assert.Equal(new[] { "0:i1", "1:w1" }, Slots(bag));
        Assert.Equal(2, game.Item("w1").Quantity);
        Assert.DoesNotContain(TestGame.Server.Received, c => c.Command == "item/craft");
    }

    [Fact]
    public void AServerErrorOnACraftRaisesASyncErrorFirst()
    {
        Game game = Start();
        // A reply with result 0 counts as a failed call carrying errorCode 351.
        TestGame.Server.Reply("item/craft", "{\"result\":0,\"errorCode\":351}");
        var order = new List<string>();
        game.container.Resolve<IMessageBusGlobalSubscriber>().SubscribeToGlobalBus<SyncErrorEvent>(e => order.Add("sync"));
        game.items.CraftItem("sword", game.Inventory("bag"), ok => order.Add("finish " + ok));
        Assert.True(TestGame.Until(() => order.Count == 2));
        // The sync error is published before the finish callback, which receives false.
        Assert.Equal(new[] { "sync", "finish False" }, order);
        Assert.Equal(new[] { 351 }, game.syncErrors);
    }

    [Fact]
    public void ItemsMoveSwapAndLeaveInventories()
    {
        Game game = Start();
        Inventory bag = game.Inventory("bag"), chest = game.Inventory("chest");
        // i1 moves from bag slot 0 to the empty chest slot 1, and its data records the new
        // inventory.
        Assert.Equal(ErrorCodes.ItemsNone, game.items.MoveOrSwap("bag", 0, "chest", 1));
        // Waiting for the n-th reply checks each change only after its own reply has arrived.
        game.Settle(1);
        Assert.Equal(new[] { "1:w1" }, Slots(bag));
        Assert.Equal(new[] { "0:s1", "1:i1" }, Slots(chest));
        Assert.Equal("chest", game.Item("i1").Data.inventory);

        // Chest slot 0 (s1) onto the occupied bag slot 1 (w1) exchanges the two items across
        // inventories.
        Assert.Equal(ErrorCodes.ItemsNone, game.items.MoveOrSwap("chest", 0, "bag", 1));
        game.Settle(2);
        Assert.Equal(new[] { "1:s1" }, Slots(bag));
        Assert.Equal(new[] { "0:w1", "1:i1" }, Slots(chest));

        Assert.Equal(ErrorCodes.ItemsNone, game.items.MoveOrSwap("chest", 0, "chest", 1));
        game.Settle(3);
        Assert.Equal(new[] { "0:i1", "1:w1" }, Slots(chest));
        // Removing 2 of i1's 5 leaves 3 in place; removing both of w1's 2 then empties its slot.
        Assert.Equal(ErrorCodes.ItemsNone, game.items.Remove("chest", 0, 2));
        game.Settle(4);
        Assert.Equal(3, game.Item("i1").Quantity);
        Assert.Equal(ErrorCodes.ItemsNone, game.items.Remove("chest", 1, 2));
        game.Settle(5);
        Assert.Equal(new[] { "0:i1" }, Slots(chest));
        // Only the exchange within one inventory goes out as inventory/swap; the one across
        // inventories is sent as a move.
        Assert.Equal(new[] { "inventory/move", "inventory/move", "inventory/swap", "inventory/remove", "inventory/remove" },
            TestGame.Server.Received.Select(c => c.Command));
        Assert.Empty(game.syncErrors);
    }

    [Fact]
    public void RefusedInventoryChangesReturnTheirCodes()
    {
        Game game = Start();
        // vault is unknown, so both move and swap return an invalid inventory id.
        Assert.Equal(ErrorCodes.InventoryInvalidInstanceId, game.items.Move("bag", 0, "vault", 0));
        Assert.Equal(ErrorCodes.InventoryInvalidInstanceId, game.items.Swap("vault", 0, 1));
        // Bag slot 3 is empty, which makes it an invalid slot for both move and remove.
        Assert.Equal(ErrorCodes.InventoryInvalidSlot, game.items.Move("bag", 3, "chest", 1));
        Assert.Equal(ErrorCodes.InventoryInvalidSlot, game.items.Remove("bag", 3, 1));
        // 6 is more than the stack of 5.
        Assert.Equal(ErrorCodes.ItemsNoQuantity, game.items.Remove("bag", 0, 6));
        game.Item("w1").Quantity = 0;
        // A swap involving a zero-quantity item is refused the same way.
        Assert.Equal(ErrorCodes.ItemsNoQuantity, game.items.Swap("bag", 1, 2));
        Assert.Empty(TestGame.Server.Received);
    }

    [Fact]
    public void AReplyThatDisagreesWithTheSavedStateRaisesASyncError()
    {
        Game game = Start();
        // The canned reply leaves only i1 at bag slot 0, unlike the local swap result, so a sync
        // error follows and the bag takes the server's slots.
        TestGame.Server.Reply("inventory/swap", "{\"result\":1,\"errorCode\":0,\"inventories\":{\"bag\":{\"id\":\"bag\",\"size\":4,\"slots\":[{\"itemId\":\"i1\",\"position\":0}]}}}");
        game.items.Swap("bag", 0, 1);
        Assert.True(TestGame.Until(() => game.syncErrors.Count == 1));
        Assert.Equal(new[] { "0:i1" }, Slots(game.Inventory("bag")));
    }

    [Fact]
    public void ImprovingTakesMaterialsAndRaisesTheLevel()
    {
        Game game = Start();
        Inventory bag = game.Inventory("bag");
        var results = new List<bool>();
        // Improving raises the sword from Level 3 to 4 and takes 2 iron (5 to 3) and 1 wood (2 to
        // 1).
        Assert.Equal(ErrorCodes.ItemsNone, game.items.ImproveItem("s1", bag, results.Add));
        Assert.Equal(4, game.Item("s1").Level);
        Assert.Equal(3, game.Item("i1").Quantity);
        Assert.Equal(1, game.Item("w1").Quantity);
        // The second improvement uses the last wood, which leaves the bag.
        Assert.Equal(ErrorCodes.ItemsNone, game.items.ImproveItem("s1", bag, results.Add));
        Assert.Equal(new[] { "0:i1" }, Slots(bag));
        Assert.Equal(0, game.Item("w1").Quantity);
        Assert.True(TestGame.Until(() => results.Count == 2));
        Assert.Equal(new[] { true, true }, results);

        // An unknown id, improving i1, the wrong inventory and too few materials each return their
        // own code, and the level stays at the 5 reached above.
        Assert.Equal(ErrorCodes.ItemsInvalidInstanceId, game.items.ImproveItem("nothing", bag));
        Assert.Equal(ErrorCodes.ItemsInvalidOperation, game.items.ImproveItem("i1", bag));
        Assert.Equal(ErrorCodes.ItemsSourceItemNotFound, game.items.ImproveItem("s1", game.Inventory("chest")));
        Assert.Equal(ErrorCodes.ItemsCraftingInsufficientItems, game.items.ImproveItem("s1", bag));
        Assert.Equal(5, game.Item("s1").Level);
    }

    [Fact]
    public void TheItemModelReadsItsTemplateAndData()
    {
        Game game = Start();
        Item sword = game.Item("s1");
        // With data level 2 the model reports Level 3.
        Assert.Equal(3, sword.Level);
        Assert.Same(ItemType.ITEM, sword.Type);
        Assert.Same(ItemType.CHEST, new Item(JsonConvert.DeserializeObject<ItemStaticModel>("{\"type\":\"CHEST\",\"categories\":[]}"), sword.Data).Type);
        // Categories come from the template; of the stats HP and DEF, only HP, with the plain
        // value 10, becomes a modifier.
        Assert.Equal(new[] { ItemCategory.WEAPON, ItemCategory.EQUIPPABLE }, sword.Categories);
        StatModifier modifier = Assert.Single(sword.Modifiers);
        Assert.Equal(StatType.HP, modifier.type);
        Assert.Equal(EStatValueType.Equipped, modifier.valueType);
        sword.LevelUp();
        // Modifiers are built once and kept, so the new value 12 shows only after Refresh.
        sword.Data.stats_modified_values[0] = "12";
        Assert.Equal(10, sword.Modifiers.Single().GetValue());
        sword.Refresh();
        Assert.Equal(12, sword.Modifiers.Single().GetValue());
        sword.Data.stats_modified_values[0] = "%5";
        sword.Refresh();
        Assert.Equal(EStatValueType.Equipped, sword.Modifiers.Single().valueType);
        Assert.Equal(4, sword.Level);
        Assert.Equal("ITEM_SWORD", sword.DescriptionKey);
        // The crafting cost matches the 50 gold that the crafting test spends.
        Assert.Equal(50, sword.GetCraftingCost());
    }

    [Fact]
    public void TemplatesHandOutCopiesAndDefaults()
    {
        var template = JsonConvert.DeserializeObject<ItemStaticModel>(
            "{\"id\":\"bow\",\"categories\":[\"WEAPON\"],\"stats_modified\":[],\"stats_modified_values\":[],\"crafting_materials\":[\"wood\"],\"crafting_amount\":[3],\"crafting_stats\":[],\"crafting_stats_amount\":[],\"sell_price\":[]}");
        // CraftingMaterials hands out a copy, so changing it leaves wood in the template.
        template.CraftingMaterials[0] = "gold";
        Assert.Equal("wood", template.CraftingMaterials[0]);
        // A missing list gives an empty FindInLevels and an empty sell_price gives a SellPrice of
        // 0, while the static model's sword sells for 20.
        Assert.Empty(template.FindInLevels);
        Assert.Equal(0, template.SellPrice);
        Assert.Equal(20, TestGame.Start().Resolve<IGameStaticModel>().GetItem("sword").SellPrice);

        var curve = JsonConvert.DeserializeObject<LevelingStaticModel>("{\"id\":\"xp\",\"curve\":[1,2.5,4]}");
        curve.Curve[1] = 0;
        Assert.Equal(new[] { 1f, 2.5f, 4f }, curve.Curve);
    }

    [Fact]
    public void ThePlayerModelWrapsItsDataAndTheCharacterIsRegistered()
    {
        var data = new PlayerDynamicModel { ownedItemsId = new[] { "i1" } };
        // The constructor wraps the given data; the parameterless one leaves Data null until Init.
        Assert.Same(data, new Player(data).Data);
        var player = new Player();
        Assert.Null(player.Data);
        player.Init(data);
        Assert.Same(data, player.Data);

        Game game = Start();
        // The main character is registered under MAIN_PLAYER- plus the user id and takes its level
        // 6 from the player data.
        var character = game.container.Resolve<IWarehouse<zaltanix.core.model.character.Character>>().Find("MAIN_PLAYER-U1");
        Assert.Equal(6, character.Level);
    }
}
