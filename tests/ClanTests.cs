/*
 * Tests ClanSystem: creating, searching, joining, leaving, kicking and updating, each checked
 * against local rules before any request goes out. The server clock is pinned to Now and the
 * player starts with 150 gold at level 5, with clan data spliced into the initial JSON where a
 * test needs membership. Results come back through callbacks carrying an EClanOperationError, and
 * the commands that reach TestGame.Server show which operations stopped locally and which were
 * sent. A rule failure is answered with no request, and a server error code becomes a specific
 * clan error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Zaltanix.Frameworks.Clans.Model;
using Zaltanix.Frameworks.Clans.Systems;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver.controllers;
using Zenject;

public class ClanTests
{
    private const int Now = 1900000000;

    /// <summary>
    /// Builds one "id":{...} clan entry named after its id, with each member given as an object
    /// holding only an id.
    /// </summary>
    private static string Clan(string id, string leader, params string[] members) =>
        "\"" + id + "\":{\"id\":\"" + id + "\",\"name\":\"" + id + "\",\"leaderId\":\"" + leader + "\",\"members\":[" +
        string.Join(",", members.Select(m => "{\"id\":\"" + m + "\"}")) + "]}";

    /// <summary>
    /// The extra text is placed inside the player's JSON object, so it must begin with a comma.
    /// </summary>
    private static (DiContainer, ClanSystem, UserModel) Start(string extra = "")
    {
        DiContainer container = TestGame.Start();
        container.Resolve<ServerTimeController>().SetServerTimestamp(Now);
        container.ResolveId<IGameDynamicModel>("localplayer").Populate(
            "{\"id_user\":\"U1\",\"resources\":{\"gold\":150},\"character\":{\"level\":5}" + extra + "}");
        return (container, container.Resolve<ClanSystem>(), container.ResolveId<UserModel>("localplayer"));
    }

    /// <summary>
    /// The command names received by the test server, in the order they were sent.
    /// </summary>
    private static List<string> Commands() => TestGame.Server.Received.Select(c => c.Command).ToList();

    [Fact]
    public void CreatingAClanChecksTheRulesThenTakesTheReply()
    {
        var (container, clans, player) = Start();
        var results = new List<(IClan clan, EClanOperationError error)>();
        Action<IClan, EClanOperationError> reply = (c, e) => results.Add((c, e));
        // The clan id in the reply is built from the player id and Now, and the assertion on
        // results[2] checks against it.
        string id = "CLAN_U1_" + Now;
        TestGame.Server.Reply("clan/create", "{\"result\":1,\"errorCode\":0,\"clanId\":\"" + id + "\",\"clans\":{" + Clan(id, "U1", "U1") + "}}");

        player.resources["gold"].Value = 99;
        // With 99 gold, Create returns false and still calls the reply with NotEnoughResources.
        Assert.False(clans.Create("Wolves", "d", null, reply));
        player.resources["gold"].Value = 150;
        player.character.level = 4;
        // Level 4 fails the level rule even with enough gold.
        Assert.False(clans.Create("Wolves", "d", null, reply));
        player.character.level = 5;
        Assert.True(clans.CanCreate());
        Assert.True(clans.Create("Wolves", "d", new Dictionary<string, string> { { "flag", "red" } }, reply));
        // Three replies are expected: two refusals and the created clan.
        Assert.True(TestGame.Until(() => results.Count == 3));
        Assert.Equal(new[] { EClanOperationError.NotEnoughResources, EClanOperationError.NotEnoughLevel, EClanOperationError.None }, results.Select(r => r.error));
        Assert.Equal(id, results[2].clan.Id);
        // The visuals dictionary travels in the create request's data.
        Assert.Contains("\"flag\":\"red\"", TestGame.Server.Received[0].Data);
        // Each refused creation is logged under CLAN_CREATION_FAILED.
        Assert.Contains(TestGame.Log, l => l.Contains("CLAN_CREATION_FAILED"));

        Assert.True(clans.IsMember());
        // Once the player is a member, a second Create is refused with AlreadyInClan.
        Assert.False(clans.Create("Again", "d", null, reply));
        Assert.Equal(EClanOperationError.AlreadyInClan, results[3].error);
        clans.GetClan(id, reply);
        // GetClan hands back the cached clan from the create reply, and the single received
        // command shows no request was sent for it.
        Assert.Same(results[2].clan, results[4].clan);
        Assert.Single(TestGame.Server.Received);
    }

    [Fact]
    public void ServerErrorsAreCastToTheirClanError()
    {
        var (container, clans, player) = Start();
        TestGame.Server.Reply("clan/create", "{\"result\":0,\"errorCode\":1702}");
        // ServerUnknownError serves only as a marker that no reply has come yet.
        EClanOperationError error = EClanOperationError.ServerUnknownError;
        clans.Create("Taken", "d", null, (c, e) => error = e);
        Assert.True(TestGame.Until(() => error != EClanOperationError.ServerUnknownError));
        // Server error code 1702 becomes NameAlreadyInUse.
        Assert.Equal(EClanOperationError.NameAlreadyInUse, error);
    }

    [Fact]
    public void SearchesResolveIdsAndCacheThemAsPartial()
    {
        var (container, clans, player) = Start();
        // The find reply lists C1 and C9 but carries data only for C1; the test expects the result
        // to hold C1 alone.
        TestGame.Server.Reply("clan/find", "{\"result\":1,\"errorCode\":0,\"clanIds\":[\"C1\",\"C9\"],\"clans\":{" + Clan("C1", "U2", "U2") + "}}");
        TestGame.Server.Reply("clan/suggestions", "{\"result\":1,\"errorCode\":0,\"clanIds\":[]}");
        TestGame.Server.Reply("clan/info", "{\"result\":1,\"errorCode\":0}");
        IEnumerable<IClan> found = null, suggested = null;
        clans.Find("C", (list, e) => found = list);
        clans.FindSuggestions((list, e) => suggested = list);
        Assert.True(TestGame.Until(() => found != null && suggested != null));
        Assert.Equal(new[] { "C1" }, found.Select(c => c.Id));
        Assert.Empty(suggested);

        var errors = new List<EClanOperationError>();
        clans.GetClan("C1", (c, e) => errors.Add(e));
        // Both lookups send clan/info: C1 is known only from the search, and C7 gets NoClanFound
        // because the info reply has no clans.
        clans.GetClan("C7", (c, e) => errors.Add(e));
        Assert.True(TestGame.Until(() => errors.Count == 2));
        Assert.Equal(new[] { EClanOperationError.None, EClanOperationError.NoClanFound }, errors);
        Assert.Equal(2, Commands().Count(c => c == "clan/info"));

        // A third lookup of C1 is answered at once, since the count is checked without waiting,
        // and sends nothing.
        clans.GetClan("C1", (c, e) => errors.Add(e));
        Assert.Equal(3, errors.Count);
        // Moving the clock 400 seconds on makes the next lookup of C1 send clan/info again.
        container.Resolve<ServerTimeController>().SetServerTimestamp(Now + 400);
        clans.GetClan("C1", (c, e) => errors.Add(e));
        Assert.True(TestGame.Until(() => errors.Count == 4));
        Assert.Equal(3, Commands().Count(c => c == "clan/info"));
    }

    [Fact]
    public void MembersJoinLeaveAndLeadersKickAndUpdate()
    {
        // The player U1 leads C1, which has U2 as a second member; C2 is led by U3.
        var (container, clans, player) = Start(",\"clanId\":\"C1\",\"clans\":{" + Clan("C1", "U1", "U1", "U2") + "," + Clan("C2", "U3", "U3") + "}");
        var errors = new List<EClanOperationError>();
        Assert.True(clans.IsLeader());
        Assert.True(clans.IsLeader("U1", "C1"));
        Assert.False(clans.IsLeader("U2", "C1"));
        Assert.True(clans.CanKickPlayers());
        Assert.False(clans.CanJoin());
        // A member asking to join another clan gets AlreadyInClan.
        clans.Join("C2", (c, e) => errors.Add(e));

        // The kick reply returns C1 without U2, which is what IsMember checks afterwards.
        TestGame.Server.Reply("clan/kick", "{\"result\":1,\"errorCode\":0,\"clans\":{" + Clan("C1", "U1", "U1") + "}}");
        Assert.True(clans.KickPlayer("C1", "U2", e => errors.Add(e)));
        clans.UpdateDescription("new words", (c, e) => errors.Add(e));
        Assert.True(TestGame.Until(() => errors.Count == 3));
        Assert.False(clans.IsMember("U2", "C1"));
        // An update of only the description sends just that field.
        Assert.Equal("{\"description\":\"new words\"}", TestGame.Server.Received.First(c => c.Command == "clan/update").Data);

        // After a successful leave, the reply's clanLeaveDate of Now sets the start of the wait to
        // rejoin.
        TestGame.Server.Reply("clan/leave", "{\"result\":1,\"errorCode\":0,\"clanId\":\"none\",\"clanLeaveDate\":" + Now + "}");
        clans.Leave("C1", e => errors.Add(e));
        Assert.True(TestGame.Until(() => errors.Count == 4));
        Assert.False(clans.IsMember());
        // Out of the clan, leave, kick and visual updates each answer NotInClan.
        clans.Leave("C1", e => errors.Add(e));
        clans.KickPlayer("C1", "U2", e => errors.Add(e));
        clans.UpdateVisuals(new Dictionary<string, string>(), (c, e) => errors.Add(e));
        container.Resolve<ServerTimeController>().SetServerTimestamp(Now);
        // Having left at Now, the player must wait 24 hours before joining, so Join gives
        // ExitDelayNotExpired.
        Assert.Equal(24 * 3600, clans.CalculateRemainigTimeToJoin());
        clans.Join("C2", (c, e) => errors.Add(e));
        Assert.Equal(new[] { EClanOperationError.AlreadyInClan, EClanOperationError.None, EClanOperationError.None, EClanOperationError.None,
            EClanOperationError.NotInClan, EClanOperationError.NotInClan, EClanOperationError.NotInClan, EClanOperationError.ExitDelayNotExpired }, errors);
    }

    [Fact]
    public void AMemberWhoIsNotTheLeaderCannotKickOrUpdate()
    {
        // U1 is a member but not the leader, and was expelled an hour before Now.
        var (container, clans, player) = Start(",\"clanId\":\"C1\",\"clanExpelDate\":" + (Now - 3600) + ",\"clans\":{" + Clan("C1", "U2", "U1", "U2") + "}}");
        var errors = new List<EClanOperationError>();
        Assert.False(clans.CanKickPlayers());
        clans.KickPlayer("C1", "U2", e => errors.Add(e));
        clans.UpdateDetails("x", null, (c, e) => errors.Add(e));
        Assert.Equal(new[] { EClanOperationError.NotEnoughPermissions, EClanOperationError.NotEnoughPermissions }, errors);
        // 47 hours remain, which fits a 48-hour wait after an expel of which one hour has passed.
        Assert.Equal(47 * 3600, clans.CalculateRemainigTimeToJoin());
        // Both permission refusals happen before anything is sent to the server.
        Assert.Empty(TestGame.Server.Received);
    }

    [Fact]
    public void TheJoinWaitIsTheLargerOneAndZeroOnceBothAreOver()
    {
        var (container, clans, player) = Start();
        // With no leave or expel dates the wait is zero.
        Assert.Equal(0, clans.CalculateRemainigTimeToJoin());
        // A leave 24 hours and one second ago is past its wait, so joining is allowed.
        player.clanLeaveDate = Now - 24 * 3600 - 1;
        Assert.Equal(0, clans.CalculateRemainigTimeToJoin());
        Assert.True(clans.CanJoin());
        // The leave at Now brings back the full 24-hour wait, even with the expel already a day
        // old.
        player.clanLeaveDate = Now;
        player.clanExpelDate = Now - 24 * 3600;
        Assert.Equal(24 * 3600, clans.CalculateRemainigTimeToJoin());
    }

    [Fact]
    public void AFailedLeaveIsReportedAsALeave()
    {
        var (container, clans, player) = Start(",\"clanId\":\"C1\",\"clans\":{" + Clan("C1", "U1", "U1") + "}");
        TestGame.Server.Reply("clan/leave", "{\"result\":0,\"errorCode\":1709}");
        // None serves only as a marker that no reply has come yet.
        EClanOperationError error = EClanOperationError.None;
        Assert.True(clans.Leave("C1", e => error = e));
        Assert.True(TestGame.Until(() => error != EClanOperationError.None));
        // The failure is logged under CLAN_LEAVE_FAILED, with the text naming the error that was
        // passed to the callback.
        Assert.Contains(TestGame.Log, l => l.Contains("CLAN_LEAVE_FAILED") && l.Contains("Failed to leave a clan with error " + error));
    }
}
