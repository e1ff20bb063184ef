/*
 * Exercises real-money in-app purchases, in-game currency purchases, timed sales and incremental
 * sales against a scripted store and the test server. StartStore can register one store product
 * before start and then advances a frame. StartSales also fixes the server clock and loads a
 * single sale whose window ends at Now. Server replies are queued per command before the purchase
 * that uses them. Results are read from callbacks, from LastPurchaseResult and LastOperationError,
 * and from analytics lines in the log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using Zaltanix.Core.Game.Base.Model.IncrementalSales;
using Zaltanix.Core.Game.Base.Model.Sales;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Server.Calls.InApp.Sales;
using zaltanix.corebase;
using zaltanix.coreserver.controllers;
using zaltanix.inapp;
using zaltanix.kernel;
using Zenject;

public class PurchaseTests
{
    /// <summary>
    /// Fixed server time for the sales tests. The loaded sale runs from Now - 10 up to Now.
    /// </summary>
    private const int Now = 1900000000;

    private static DiContainer StartStore(bool storeHasData = true)
    {
        DiContainer container = TestGame.Start(() =>
        {
            // Without this product the native in-apps report that they are not loaded, which the
            // not-loaded test depends on.
            if (storeHasData) StoreStandIn.SetProduct("com.game.gems_small", "Gems", "100 gems", "€0.99", "EUR", 0.99m);
        });
        EngineLoop.Frame(0.1f);
        return container;
    }

    private static InAppStaticModel GemsInApp(DiContainer container) => container.Resolve<IGameStaticModel>().GetInApp("gems_small");

    [Fact]
    public void AnInAppIsPaidThenCheckedByTheServer()
    {
        DiContainer container = StartStore();
        var inApps = container.Resolve<IInAppSystem>();
        var restart = container.Resolve<RestartManager>();
        var results = new List<int>();
        OnPurchaseEnds ends = call => results.Add(call.result);

        // The first purchase stays IN_PROCESS and disables the inactivity check. The three calls
        // produce only two results: 2 for the purchase made while one was pending, and then -1
        // once the store cancels. The cancel also sets CANCEL and re-enables the check.
        inApps.Purchase(GemsInApp(container), "shop", ends);
        Assert.Equal(PURCHASE_RESULT.IN_PROCESS, inApps.LastPurchaseResult);
        Assert.True(restart.isInactivityCheckDisabled);
        inApps.Purchase(GemsInApp(container), "shop", ends);
        Assert.True(TestGame.Until(() => results.Count > 0));
        StoreStandIn.CancelPurchases = true;
        inApps.Purchase(GemsInApp(container), "shop", ends);
        Assert.True(TestGame.Until(() => results.Count > 1));
        Assert.Equal(new[] { 2, -1 }, results);
        Assert.Equal(PURCHASE_RESULT.CANCEL, inApps.LastPurchaseResult);
        Assert.False(restart.isInactivityCheckDisabled);

        // A paid purchase makes two server calls in order: inapp/buy with the receipt and price,
        // then inapp/testTid with the tid that buy returned.
        TestGame.Server.Reply("inapp/buy", "{\"result\":1,\"errorCode\":0,\"tid\":\"T1\"}");
        TestGame.Server.Reply("inapp/testTid", "{\"result\":1,\"errorCode\":0,\"v\":true}");
        StoreStandIn.ApproveNextPurchase("receipt-1");
        inApps.Purchase(GemsInApp(container), "shop", ends);
        Assert.True(TestGame.Until(() => TestGame.Server.Received.Count == 2 && TestGame.Log.Any(l => l.Contains("BusinessEvent"))));
        Assert.Equal(1, results.Last());
        Assert.Equal(PURCHASE_RESULT.SUCCESS, inApps.LastPurchaseResult);
        string buy = TestGame.Server.Received[0].Data;
        // quantity is the product's 0.99 price, and idfa is the device model, matching GetIDFA.
        foreach (string field in new[] { "\"receipt\":\"receipt-1\"", "\"quantity\":\"0.99\"", "\"currencyCode\":\"EUR\"", "\"idfa\":\"" + SystemInfo.deviceModel + "\"" })
            Assert.Contains(field, buy);
        Assert.Equal("{\"tid\":\"T1\"}", TestGame.Server.Received[1].Data);
        // The gems are logged as an Addition for the shop and the in-app, and no addition with a
        // negative amount is logged.
        Assert.Contains(TestGame.Log, l => l.StartsWith("#Analytics# ResourceEvent Addition/gems/shop/gems_small"));
        Assert.DoesNotContain(TestGame.Log, l => l.Contains("ResourceEvent Addition/-"));
    }

    [Fact]
    public void AServerRefusalEndsThePurchaseAsAnErrorForEitherCallback()
    {
        DiContainer container = StartStore();
        var inApps = container.Resolve<IInAppSystem>();
        var results = new List<PURCHASE_RESULT>();
        // The buy refusal below ends as ERROR through both the obsolete OnPurchase callback and
        // OnPurchaseEnds.
        TestGame.Server.Reply("inapp/buy", "{\"result\":0,\"errorCode\":803}");
        StoreStandIn.ApproveNextPurchase("receipt-2");
#pragma warning disable CS0618
        inApps.Purchase(GemsInApp(container), "shop", (OnPurchase)results.Add);
#pragma warning restore CS0618
        Assert.True(TestGame.Until(() => results.Count > 0));
        Assert.Equal(new[] { PURCHASE_RESULT.ERROR }, results);

        var ends = new List<string>();
        StoreStandIn.ApproveNextPurchase("receipt-3");
        inApps.Purchase(GemsInApp(container), "shop", (OnPurchaseEnds)(call => ends.Add(call.result + "/" + call.errorCode)));
        Assert.True(TestGame.Until(() => ends.Count == 1));
        Assert.Equal(PURCHASE_RESULT.ERROR, inApps.LastPurchaseResult);
        // With no new receipt approved, this purchase ends with 2/0 rather than the server's
        // 0/803.
        inApps.Purchase(GemsInApp(container), "shop", (OnPurchaseEnds)(call => ends.Add(call.result + "/" + call.errorCode)));
        Assert.True(TestGame.Until(() => ends.Count == 2));
        Assert.Equal(new[] { "0/803", "2/0" }, ends);
    }

    [Fact]
    public void AStoreThatIsNotLoadedFailsAtOnce()
    {
        DiContainer container = StartStore(storeHasData: false);
        Assert.False(container.Resolve<INativeInAppSystem>().areNativeInAppsLoaded);
        int result = 0;
        // When the native in-apps are not loaded, Purchase calls back synchronously with 2.
        container.Resolve<IInAppSystem>().Purchase(GemsInApp(container), "shop", (OnPurchaseEnds)(call => result = call.result));
        Assert.Equal(2, result);
        Assert.Equal(SystemInfo.deviceModel, InAppSystem.GetIDFA());
    }

    [Fact]
    public void InGameCurrencyBuysThroughTheServer()
    {
        DiContainer container = StartStore();
        var inGame = container.Resolve<IInGameSystem>();
        // Trades 50 gold for 1 potion, as the Substraction and Addition analytics lines confirm.
        var potion = new InGameStaticModel { id = "potion", amount = 50, resource = "gold", amount_result = 1, result_resource = "potions" };
        var results = new List<string>();
        OnInGamePurchaseEnds ends = call => results.Add(call.result + "/" + call.errorCode);
        inGame.Purchase(potion, "shop", ends);
        // The second Purchase, made while the first is pending, neither calls back nor reaches the
        // server. Only two inapp/ingame calls are counted later.
        inGame.Purchase(potion, "shop", ends);
        Assert.True(TestGame.Until(() => results.Count == 1));
        Assert.Equal(PURCHASE_RESULT.SUCCESS, inGame.LastPurchaseResult);
        Assert.Contains("#Analytics# ResourceEvent Substraction/gold/shop/potion {amount=50}", TestGame.Log);
        Assert.Contains("#Analytics# ResourceEvent Addition/potions/shop/potion {amount=1}", TestGame.Log);

        TestGame.Server.Reply("inapp/ingame", "{\"result\":0,\"errorCode\":802}");
        inGame.Purchase(potion, "shop", ends);
        Assert.True(TestGame.Until(() => results.Count == 2));
        Assert.Equal("0/802", results[1]);
        Assert.Equal(PURCHASE_RESULT.ERROR, inGame.LastPurchaseResult);
        Assert.Equal(2, TestGame.Server.Received.Count(c => c.Command == "inapp/ingame" && c.Data == "{\"inGame\":\"potion\"}"));
    }

    private static (DiContainer, ISalesSystem) StartSales()
    {
        DiContainer container = StartStore();
        container.Resolve<ServerTimeController>().SetServerTimestamp(Now);
        container.ResolveId<IGameDynamicModel>("localplayer").Populate("{\"funnel\":2,\"sales\":{" +
            "\"s1\":{\"id\":\"s1\",\"start_time\":" + (Now - 10) + ",\"end_time\":" + Now + ",\"inApp\":\"gems_small\"}}}");
        return (container, container.Resolve<ISalesSystem>());
    }

    [Fact]
    public void SalesAreLiveInTheirWindowAndRefreshed()
    {
        var (container, sales) = StartSales();
        // The sale is available while the server time is within its window, with the end included.
        // One second past end_time it is no longer returned.
        Assert.Equal("s1", sales.FindFistAvailableSale().id);
        container.Resolve<ServerTimeController>().SetServerTimestamp(Now + 1);
        Assert.Null(sales.FindFistAvailableSale());

        int refreshed = 0;
        // Two overlapping refreshes both call back. The sale ends up in the warehouse, linked to
        // its store sku, and the Assigned design event is logged only once.
        sales.Refresh(() => refreshed++, null);
        sales.Refresh(() => refreshed++, null);
        Assert.True(TestGame.Until(() => refreshed == 2));
        ISale sale = container.Resolve<IWarehouse<ISale>>().Find("s1");
        Assert.Equal("com.game.gems_small", sale.InApp.sku);
        Assert.Single(TestGame.Log, l => l.Contains("DesignEvent Sales/Assigned/s1"));

        // A noSales reply empties both the warehouse and the player's sales.
        TestGame.Server.Reply("sales/refresh", "{\"result\":1,\"errorCode\":0,\"noSales\":true}");
        sales.Refresh(() => refreshed++, null);
        Assert.True(TestGame.Until(() => refreshed == 3));
        Assert.Empty(container.Resolve<IWarehouse<ISale>>());
        Assert.Empty(container.ResolveId<IGameDynamicModel>("localplayer").Sales);
    }

    [Theory]
    [InlineData("cancel", SalesSystem.EError.NATIVE_CANCELED)]
    [InlineData("decline", SalesSystem.EError.NATIVE_ERROR)]
    [InlineData("server", SalesSystem.EError.SERVER_ERROR)]
    [InlineData("token", SalesSystem.EError.INVALID_TOKEN)]
    [InlineData("paid", SalesSystem.EError.NONE)]
    public void BuyingASaleGoesThroughItsThreeSteps(string outcome, SalesSystem.EError error)
    {
        var (container, sales) = StartSales();
        bool done = false;
        CallPurchaseSale bought = null;
        // The store cancels for cancel, and it declines for decline because no receipt is
        // approved. The server refuses sales/buy for server and inapp/testTid for token. Only the
        // paid outcome hands back a CallPurchaseSale with tid T9 and logs the Purchased event,
        // while either callback sets done.
        StoreStandIn.CancelPurchases = outcome == "cancel";
        if (outcome != "cancel" && outcome != "decline") StoreStandIn.ApproveNextPurchase("receipt-3");
        TestGame.Server.Reply("sales/buy", outcome == "server" ? "{\"result\":0,\"errorCode\":1302}" : "{\"result\":1,\"errorCode\":0,\"tid\":\"T9\"}");
        TestGame.Server.Reply("inapp/testTid", outcome == "token" ? "{\"result\":0,\"errorCode\":803}" : "{\"result\":1,\"errorCode\":0}");

        sales.Purchase("s1", p => { bought = p; done = true; }, () => done = true);
        Assert.True(TestGame.Until(() => done));
        Assert.Equal(error, sales.LastOperationError);
        Assert.Equal(outcome == "paid" ? "T9" : null, bought?.tid);
        Assert.Equal(outcome == "paid", TestGame.Log.Contains("#Analytics# DesignEvent Sales/2/Purchased/s1 {}"));
    }

    [Fact]
    public void AnIncrementalSaleIsMadeByItsFactory()
    {
        DiContainer container = StartStore();
        IIncrementalSale sale = container.Resolve<IncrementalSaleFactory>().Create();
        Assert.IsType<IncrementalSale>(sale);
        // The sale's getters read from the dynamic model it is associated with, so Id, BasePrice,
        // Multiplier and TimesPurchased mirror these fields.
        sale.AssociateWith(new IncrementalSaleDynamicModel { id = "inc", base_price = 10, by_purchase_multiplier = 2, times_purchased = 3 });
        Assert.Equal("inc", sale.Id);
        Assert.Equal(new[] { 10, 2, 3 }, new[] { sale.BasePrice, sale.Multiplier, sale.TimesPurchased });
    }
}
