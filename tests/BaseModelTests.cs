/*
 * Tests base-model pieces through the container that TestGame.Start builds: building events raised
 * by repeated checks, the observed inbox count and message text, quest groups, progress ids and
 * warehouse bindings. Time moves through EngineLoop.Frame in half-second steps, and the server
 * clock is pinned to a fixed timestamp so durations come out as known numbers. Player state goes
 * in as JSON through Populate on the "localplayer" model and is then read back from the
 * warehouses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Zaltanix.Core.Game.Base.Events;
using Zaltanix.Core.Game.Base.Model.Inbox;
using Zaltanix.Core.Game.Base.Model.Progress;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Messaging;
using zaltanix.buildings;
using zaltanix.core.model.character;
using zaltanix.corebase;
using zaltanix.coreserver.controllers;
using Zenject;

public class BaseModelTests
{
    /// <summary>
    /// A fixed server timestamp in seconds; build start times below are offsets from it.
    /// </summary>
    private const int Now = 1900000000;

    /// <summary>
    /// Builds one "id":{...} entry of the buildings object, with buildStartTime in the same seconds
    /// as Now.
    /// </summary>
    private static string Building(string id, bool building, int started) =>
        "\"" + id + "\":{\"id\":\"" + id + "\",\"templateId\":\"farm\",\"level\":1,\"isBuilding\":" + (building ? "true" : "false") + ",\"buildStartTime\":" + started + "}";

    [Fact]
    public void BuildingEventsComeFromChecksACycleApart()
    {
        DiContainer container = TestGame.Start();
        container.Resolve<ServerTimeController>().SetServerTimestamp(Now);
        var player = container.ResolveId<IGameDynamicModel>("localplayer");
        player.Populate("{\"buildings\":{" + Building("old", false, 0) + "}}");
        var events = new List<string>();
        var bus = container.Resolve<IMessageBus>();
        bus.Subscribe<BuildingCreatedEvent>(e => events.Add("created " + ((BuildingCreatedEvent)e).building.Id));
        bus.Subscribe<BuildingFinishedEvent>(e => events.Add("finished " + ((BuildingFinishedEvent)e).building.Id));

        // A separately instantiated dispatcher, driven by hand, raises nothing because the only
        // building, "old", is not under construction.
        var snapshot = container.Instantiate<BuildingsEventsDispatcher>();
        snapshot.Initialize();
        snapshot.CheckForEvents();
        Assert.Empty(events);

        // The container's own dispatcher, kept so it can be disabled at the end.
        var dispatcher = container.Resolve<BuildingsEventsDispatcher>();
        // Five half-second frames, 2.5 seconds, raise nothing before TaskEnableBuildingsEvents has
        // run.
        for (int i = 0; i < 5; i++) EngineLoop.Frame(0.5f);
        Assert.Empty(events);
        TestGame.RunTask<TaskEnableBuildingsEvents>(container);
        // After enabling, further frames still raise nothing while no building is under
        // construction.
        EngineLoop.Frame(0.5f);
        EngineLoop.Frame(0.5f);
        Assert.Empty(events);
        EngineLoop.Frame(0.5f);
        Assert.Empty(events);

        // Both new buildings are under construction: mill started 10 seconds before Now and barn
        // 100 seconds before.
        player.Populate("{\"buildings\":{" + Building("mill", true, Now - 10) + "," + Building("barn", true, Now - 100) + "}}");
        // Three half-second frames, 1.5 seconds, are enough for both created events, in the order
        // the entries were given.
        for (int i = 0; i < 3; i++) EngineLoop.Frame(0.5f);
        Assert.Equal(new[] { "created mill", "created barn" }, events);
        // Only mill is marked finished by hand; the test still expects barn's finished event in
        // the same frames.
        container.Resolve<IWarehouse<Building>>().Find("mill").Data.isBuilding = false;
        for (int i = 0; i < 3; i++) EngineLoop.Frame(0.5f);
        Assert.Equal(new[] { "finished mill", "finished barn" }, events.Skip(2));
        Assert.False(container.Resolve<IWarehouse<Building>>().Find("barn").IsBuilding);
        // Exactly one server call is expected, and its command is "building/finish".
        Assert.True(TestGame.Until(() => TestGame.Server.Received.Count == 1));
        Assert.Equal("building/finish", TestGame.Server.Received[0].Command);
        container.Resolve<ServerTimeController>().SetServerTimestamp(Now);
        // Barn started 100 seconds before Now, so -40 means its level-1 build time ran out 40
        // seconds ago.
        Assert.Equal(-40, container.Resolve<BuildingSystem>().CalculateBuildRemainingTime("barn", 1));

        // Once disabled, the silo entry and six more frames add nothing, so the count stays at the
        // four events seen so far.
        dispatcher.Disable();
        player.Populate("{\"buildings\":{" + Building("silo", false, 0) + "}}");
        for (int i = 0; i < 6; i++) EngineLoop.Frame(0.5f);
        Assert.Equal(4, events.Count);
    }

    [Fact]
    public void TheInboxCountIsObservedAndMessagesAreRead()
    {
        var inbox = new InBoxModel { message_count = 2 };
        var counts = new List<int>();
        // The expected 2, 3 holds a single 2 although 2 is set twice, at construction and again
        // after subscribing; 4 is set after Dispose and is missing.
        IDisposable watch = inbox.SubscribeToClaimed(counts.Add);
        inbox.message_count = 2;
        inbox.message_count = 3;
        watch.Dispose();
        inbox.message_count = 4;
        Assert.Equal(new[] { 2, 3 }, counts);

        // The Message method named GetType maps the type text: "rewards" gives REWARDS and
        // unrecognised text such as "postcard" gives NONE.
        Assert.Equal(Message.MessageType.REWARDS, new Message { type = "rewards" }.GetType());
        Assert.Equal(Message.MessageType.NONE, new Message { type = "postcard" }.GetType());

        Language.SwitchLanguage(LanguageCode.EN);
        Assert.Equal("Camp progression", new TextType { translate = true, key = "Messages/camp_title" }.GetText());
        Assert.Equal("Welcome!", new TextType { translate = true, key = "welcome" }.GetText());
        // An empty key gives empty text rather than a lookup result.
        Assert.Equal("", new TextType { translate = true, key = "" }.GetText());
        // With translate unset, the text comes from the translations dictionary, keyed by the
        // current language code.
        var untranslated = new TextType { translations = { { "es", "Hola" }, { "en", "Hello" } } };
        Assert.Equal("Hello", untranslated.GetText());
        Language.SwitchLanguage(LanguageCode.ES);
        Assert.Equal("Hola", untranslated.GetText());
        // Language is static, so English is restored for the tests that follow.
        Language.SwitchLanguage(LanguageCode.EN);
    }

    [Fact]
    public void QuestGroupsProgressAndWarehousesComeFromTheInstallers()
    {
        DiContainer container = TestGame.Start();
        // The template's dates and active count sit apart from the entry's own dates.
        var template = new QuestGroupStaticModel { id = "daily", start_date = 10, end_date = 20, active_quests = 2, manager = "random", manager_parameter = "3" };
        var entry = new QuestGroupDynamicModel { id = "daily_1", start_date = 12, end_date = 15, quests = new[] { "q_1", "q_2" } };
        QuestGroup group = container.Resolve<QuestGroup.Factory>().Create(template, entry);
        Assert.Equal("daily_1", group.Id);
        // In order: template start and end become StartTime and EndTime, entry start and end
        // become StartedTime and RefreshTime, and active_quests becomes ActiveQuests.
        Assert.Equal(new[] { 10, 20, 12, 15, 2 }, new[] { group.StartTime, group.EndTime, group.StartedTime, group.RefreshTime, group.ActiveQuests });
        Assert.Equal("random", group.ManagerId);
        // The entry lists q_1 and q_2, yet the test expects no quests on the group.
        Assert.Empty(group.Quests);

        var progress = new Progress(new ProgressDynamicModel { id = "U1", currentLevel = 4 });
        // Setting Id writes through to the wrapped dynamic model.
        progress.Id = "U2";
        Assert.Equal("U2", progress.Data.id);

        // Two resolutions give the same instance, so each warehouse is shared.
        Assert.Same(container.Resolve<IWarehouse<Character>>(), container.Resolve<IWarehouse<Character>>());
        var progresses = container.Resolve<IWarehouse<Progress>>();
        progresses.Register(progress.Id, progress);
        Assert.Same(progress, container.Resolve<IWarehouse<Progress>>().Find("U2"));
        Assert.NotNull(container.Resolve<IWarehouse<Player>>());
    }
}
