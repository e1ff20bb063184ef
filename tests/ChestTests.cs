/*
 * Tests chest opening through ChestSystem against a player whose chest dates are set relative to
 * the real UTC clock. Start populates one chest in each state (closed, opening and not yet due,
 * opening and overdue, plus a due free chest) and queues success replies for the three server
 * commands involved. Each test then records the error codes and prize arrays that ChestSystem
 * returns through its callbacks, and uses TestGame.Until to wait for the replies that arrive
 * later.
 */
using System;
using System.Collections.Generic;
using Xunit;
using Zaltanix.Core.Game.Base.Warehouses;
using zaltanix;
using zaltanix.chests;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls.gachas;
using Zenject;

public class ChestTests
{
    /// <summary>
    /// Holds one test's container, system and player, and collects the error codes and prize arrays
    /// passed to the callbacks.
    /// </summary>
    private class Game
    {
        public DiContainer container;
        public ChestSystem chests;
        public UserModel player;
        public List<int> errors = new List<int>();
        public List<GachaPrizesModel[]> prizes = new List<GachaPrizesModel[]>();
        public bool started;

        public ChestModel Chest(string id) => container.Resolve<IWarehouse<ChestModel>>().Find(id);
        public void Error(int code) => errors.Add(code);
        public void Prizes(GachaPrizesModel[] p) => prizes.Add(p);
    }

    /// <summary>
    /// Gives an ISO 8601 round-trip ("o") UTC time offset from now by the given minutes, negative
    /// for the past.
    /// </summary>
    private static string At(double minutes) => DateTime.UtcNow.AddMinutes(minutes).ToString("o");

    /// <summary>
    /// The chest keys "0", "1" and "2" are what the calls below pass as the key argument. The
    /// opening chest has 50 minutes left, the opened one finished an hour ago, and the free chest
    /// finished a minute ago.
    /// </summary>
    private static Game Start(int gems = 40)
    {
        var game = new Game { container = TestGame.Start() };
        game.container.ResolveId<IGameDynamicModel>("localplayer").Populate("{\"id_user\":\"U1\",\"resources\":{\"gems\":" + gems + "}," +
            "\"chests\":{\"0\":{\"id\":\"closed\",\"templateId\":\"wooden\"}," +
            "\"1\":{\"id\":\"opening\",\"templateId\":\"wooden\",\"isOpening\":true,\"startOpenTime\":\"" + At(-10) + "\",\"finishOpenTime\":\"" + At(50) + "\"}," +
            "\"2\":{\"id\":\"opened\",\"templateId\":\"wooden\",\"isOpening\":true,\"startOpenTime\":\"" + At(-120) + "\",\"finishOpenTime\":\"" + At(-60) + "\"}}," +
            "\"freeChests\":{\"free\":{\"id\":\"free\",\"templateId\":\"wooden\",\"isOpening\":true,\"startOpenTime\":\"" + At(-5) + "\",\"finishOpenTime\":\"" + At(-1) + "\"}}}");
        game.chests = game.container.Resolve<ChestSystem>();
        game.player = game.container.ResolveId<UserModel>("localplayer");
        // Replies are queued before any call, so every successful call in these tests gets an
        // answer.
        TestGame.Server.Reply("chest/openInstantly", "{\"result\":1,\"errorCode\":0,\"prizes\":[{\"type\":\"resource\",\"id\":\"gold\",\"quantity\":25}]}");
        TestGame.Server.Reply("chest/finishOpen", "{\"result\":1,\"errorCode\":0,\"prizes\":[{\"type\":\"item\",\"id\":\"sword\",\"quantity\":1}]}");
        TestGame.Server.Reply("chest/finishOpenFree", "{\"result\":1,\"errorCode\":0,\"prizes\":[]}");
        return game;
    }

    [Fact]
    public void StartingToOpenAChestSendsTheCall()
    {
        Game game = Start();
        // On success, the started callback sets the flag that Until waits for.
        game.chests.StartOpen("closed", () => game.started = true, game.Error);
        Assert.True(TestGame.Until(() => game.started));
        Assert.Contains("\"id\":\"closed\"", TestGame.Server.Received[0].Data);
        // An id that is not in the warehouse and a chest that is already opening are rejected, in
        // that order.
        game.chests.StartOpen("missing", null, game.Error);
        game.chests.StartOpen("opening", null, game.Error);
        Assert.Equal(new[] { ErrorCodes.ChestsInvalidInstanceId, ErrorCodes.ChestsInvalidState }, game.errors);
    }

    [Fact]
    public void OpeningInstantlyPaysPremiumForTheTimeLeft()
    {
        // 35 gems is one short of the 36 a closed wooden chest costs, as the price test shows.
        Game game = Start(gems: 35);
        game.player.freeChests["f-closed"] = new ChestDynamicModel { id = "f-closed", templateId = "wooden" };
        game.chests.OpenInstantly("closed", "0", game.Prizes, game.Error);
        // A null key is passed for the free chest, which is also a wooden chest and so also too
        // dear.
        game.chests.OpenInstantly("f-closed", null, game.Prizes, game.Error);
        Assert.Equal(new[] { ErrorCodes.ChestsNotEnoughResources, ErrorCodes.ChestsNotEnoughResources }, game.errors);

        // With 36 gems the same call goes through, and the chest leaves both the warehouse and the
        // player's chests under key "0".
        game.player.resources["gems"].Value = 36;
        game.chests.OpenInstantly("closed", "0", game.Prizes, game.Error);
        Assert.True(TestGame.Until(() => game.prizes.Count == 1));
        Assert.Equal("gold", game.prizes[0][0].id);
        Assert.Null(game.Chest("closed"));
        Assert.False(game.player.chests.ContainsKey("0"));
    }

    [Fact]
    public void FinishingAnOpeningWaitsForItsTime()
    {
        Game game = Start();
        // A closed chest is not opening, so InvalidState; the opening chest still has 50 minutes
        // left, so InvalidTime.
        game.chests.FinishOpen("closed", "0", game.Prizes, game.Error);
        game.chests.FinishOpen("opening", "1", game.Prizes, game.Error);
        Assert.Equal(new[] { ErrorCodes.ChestsInvalidState, ErrorCodes.ChestsInvalidTime }, game.errors);

        game.chests.FinishOpen("opened", "2", game.Prizes, game.Error);
        game.chests.FinishOpenFree("free", game.Prizes, game.Error);
        Assert.True(TestGame.Until(() => game.prizes.Count == 2));
        Assert.Equal("sword", game.prizes[0][0].id);
        // The free chest's reply carries an empty prizes array, which arrives as an empty array.
        Assert.Empty(game.prizes[1]);
        Assert.Null(game.Chest("opened"));
        Assert.Empty(game.player.freeChests);

        TestGame.Server.Reply("chest/finishOpen", "{\"result\":0,\"errorCode\":1816}");
        // Moving the finish time into the past gets past the local time check, so the result-0
        // reply from the server is what produces the error.
        game.player.chests["1"].finishOpenTime = DateTime.UtcNow.AddMinutes(-1);
        game.chests.FinishOpen("opening", "1", game.Prizes, game.Error);
        Assert.True(TestGame.Until(() => game.errors.Count == 3));
        // A server error code on this call is reported as ResultCallError rather than as a chest
        // error.
        Assert.Equal(ErrorCodes.ResultCallError, game.errors[2]);
    }

    [Fact]
    public void FinishingInstantlyNeedsTheWindowAndThePremium()
    {
        // 20 gems is below the 30 the opening chest costs for its 50 minutes.
        Game game = Start(gems: 20);
        game.chests.FinishOpenInstantly("closed", "0", game.Prizes, game.Error);
        // Finishing instantly is refused for an overdue chest, which has no time left to pay for.
        game.chests.FinishOpenInstantly("opened", "2", game.Prizes, game.Error);
        game.chests.FinishOpenInstantly("opening", "1", game.Prizes, game.Error);
        Assert.Equal(new[] { ErrorCodes.ChestsInvalidState, ErrorCodes.ChestsInvalidTime, ErrorCodes.ChestsNotEnoughResources }, game.errors);
        // All three refusals happen before anything is sent to the server.
        Assert.Empty(TestGame.Server.Received);
    }

    [Fact]
    public void TimeLeftAndThePriceFollowTheOpening()
    {
        Game game = Start();
        TimeSpan left;
        // A closed chest is priced for its full hour: 36 gems, about 0.6 a minute.
        Assert.Equal(36, game.chests.GetOpenInstantlyPriceQuantity(game.Chest("closed"), out left));
        Assert.Equal(TimeSpan.FromHours(1), left);
        int price = game.chests.GetOpenInstantlyPriceQuantity(game.Chest("opening"), out left);
        // The opening chest has about 50 minutes left; at 0.6 a minute that comes to the 30 gems
        // checked next.
        Assert.InRange(left.TotalMinutes, 49.9, 50);
        Assert.Equal(30, price);
        // The overload that takes the chest's data gives the same price.
        Assert.Equal(30, game.chests.GetOpenInstantlyPriceQuantity(game.Chest("opening").data, out left));
        Assert.Equal("gems", game.chests.GetOpenInstantlyPriceResource());
    }
}
