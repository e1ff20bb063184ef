/*
 * Tests the kernel services: a task manager that runs its task list in order as frames pass, scene
 * unloading, named enumerations, an id-keyed warehouse, the installer's message buses, server time
 * and the analytics log. Task tests reset EngineLoop and advance time by hand, so every wait is
 * measured in the seconds that Frame or RunUntil pass. The other tests resolve their service from
 * a fresh container built by TestGame.Start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Kernel;
using Zaltanix.Lang;
using Zaltanix.Messaging;
using zaltanix.coreserver.controllers;
using zaltanix.kernel;
using zaltanix.taskmanager;
using Zenject;

public class CoreTests
{
    public class StepTask : Task
    {
        /// <summary>
        /// Static, so it gathers starts from every StepTask; the task test clears it first.
        /// </summary>
        public static readonly List<string> Started = new List<string>();
        public bool completeAtOnce = true;
        public bool once;

        protected override void DoStart()
        {
            Started.Add(name);
            // dontRunAgain keeps a once task out of any later StartTasks run.
            if (once) dontRunAgain = true;
            if (completeAtOnce) Complete();
        }
    }

    public class CachedTask : TaskCacheable
    {
        /// <summary>
        /// The task test expects 1 after two runs, so the second run uses the cached result.
        /// </summary>
        public int loads;

        protected override void DoStartCache()
        {
            loads++;
            Complete();
        }
    }

    private static T Add<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

    [Fact]
    public void TasksRunInOrderUntilTheListIsDone()
    {
        EngineLoop.Reset();
        StepTask.Started.Clear();
        var manager = Add<TaskManager>("boot");
        var first = Add<StepTask>("first");
        first.once = true;
        var cached = Add<CachedTask>("cached");
        var wait = Add<TaskWait>("wait");
        wait.secondsToWait = 0.5f;
        manager.tasks = new Task[] { first, cached, wait, Add<StepTask>("last") };

        // first and cached complete inside their start, so the manager goes straight on and stops
        // at the half-second wait.
        manager.StartTasks();
        Assert.Equal(new[] { "first" }, StepTask.Started);
        Assert.False(manager.bootCompleted);
        EngineLoop.Frame(0.3f);
        Assert.False(manager.bootCompleted);
        // 0.6 s in total passes the 0.5 s wait, so last starts and finishes in this same frame.
        EngineLoop.Frame(0.3f);
        Assert.True(manager.bootCompleted);
        Assert.Equal(new[] { "first", "last" }, StepTask.Started);

        // The second run skips first, does not reload cached and halts at the wait again, before
        // last.
        manager.StartTasks();
        Assert.Equal(1, cached.loads);
        Assert.Equal(new[] { "first", "last" }, StepTask.Started);
        // Stopping drops the pending wait: a second later last has still not started.
        manager.StopTasks();
        EngineLoop.Frame(1f);
        Assert.False(manager.bootCompleted);
        Assert.Equal(2, StepTask.Started.Count);
    }

    [Fact]
    public void UnloadingASceneWaitsForItAndAMissingOneCompletesAtOnce()
    {
        EngineLoop.Reset();
        SceneManager.RegisterScene("Extra", () => new GameObject("extra object"));
        SceneManager.LoadScene("Extra", LoadSceneMode.Additive);
        var manager = Add<TaskManager>("unload");
        var unload = Add<TaskUnloadScene>("unload extra");
        unload.sceneName = "Extra";
        manager.tasks = new Task[] { unload };

        // Unloading takes frames, so the boot is not yet complete; RunUntil pumps frames until it
        // is, with 5 as its limit.
        manager.StartTasks();
        Assert.False(manager.bootCompleted);
        EngineLoop.RunUntil(() => manager.bootCompleted, 5);
        Assert.False(SceneManager.GetSceneByName("Extra").isLoaded);
        Assert.Null(GameObject.Find("extra object"));

        // With the scene no longer loaded the task completes within StartTasks.
        manager.StartTasks();
        Assert.True(manager.bootCompleted);
    }

    public class Rank : EnumBaseType
    {
        public static readonly Rank NONE = new Rank("NONE");
        public static readonly Rank GOLD = new Rank("GOLD");

        public Rank(string name) : base(name) { }

        public override EnumBaseType GetDefaultValue() => NONE;
    }

    public enum Kind { NONE, REWARDS }

    [Fact]
    public void NamedEnumerationsParseNamesAndFallBackToTheirDefault()
    {
        Assert.Same(Rank.GOLD, EnumBaseType.Parse<Rank>("GOLD"));
        Assert.Same(Rank.NONE, EnumBaseType.Parse<Rank>("PLATINUM"));
        Assert.Equal(new[] { Rank.GOLD, Rank.NONE }, EnumBaseType.Parse<Rank>(new[] { "GOLD", "?" }));
        // A plain C# enum matches ignoring case, and an unknown name gives NONE, its zero value.
        Assert.Equal(Kind.REWARDS, EnumBaseType.Parse<Kind>("rewards"));
        Assert.Equal(Kind.NONE, EnumBaseType.Parse<Kind>("gifts"));
    }

    public class Node : IReferencesResolvable
    {
        public int resolved;
        public void ResolveReferences() => resolved++;
    }

    [Fact]
    public void TheWarehouseKeepsModelsByIdAndResolvesThem()
    {
        IWarehouse<Node> warehouse = new Warehouse<Node>();
        Node a = new Node(), b = new Node(), c = new Node();
        warehouse.Register("a", a);
        warehouse.Register("b", b);
        // ResolvePending resolves only models registered since the last call, so a, b and c are
        // each resolved once.
        warehouse.ResolvePending();
        warehouse.Register("c", c);
        warehouse.ResolvePending();
        Assert.Equal(new[] { 1, 1, 1 }, new[] { a.resolved, b.resolved, c.resolved });

        // ResolveAllReferences resolves every registered model again, bringing c to 2.
        warehouse.ResolveAllReferences();
        Assert.Equal(2, c.resolved);
        Assert.Same(b, warehouse.Find("b"));
        warehouse.Unregister("b");
        Assert.Null(warehouse.Find("b"));
        Assert.Equal(new[] { a, c }, warehouse);
        warehouse.Clear();
        Assert.Empty(warehouse);
    }

    public class Ping : IMessageBusEvent { }

    [Fact]
    public void TheInstallerJoinsTheSceneBusAndTheGlobalBus()
    {
        DiContainer container = TestGame.Start();
        Assert.Same(container, container.ResolveId<DiContainer>("MainContainer"));
        var sceneBus = container.Resolve<IMessageBus>();
        var global = container.Resolve<IMessageBusGlobalSubscriber>();
        var seen = new List<string>();
        // Subscribe listens on the scene bus and SubscribeToGlobalBus on the global one.
        global.Subscribe<Ping>(e => seen.Add("scene"));
        global.SubscribeToGlobalBus<Ping>(e => seen.Add("global"));

        sceneBus.Notify(new Ping());
        Assert.Equal(new[] { "scene" }, seen);
        // Notify through the global subscriber reaches both handlers, the global one first.
        global.Notify(new Ping());
        Assert.Equal(new[] { "scene", "global", "scene" }, seen);

        // ClearAll drops only the global handler; the scene one still runs.
        global.ClearAll();
        global.Notify(new Ping());
        Assert.Equal(new[] { "scene", "global", "scene", "scene" }, seen);
    }

    [Fact]
    public void ServerTimeFollowsTheServersReport()
    {
        var time = TestGame.Start().Resolve<ServerTimeController>();
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        Assert.InRange(time.GetServerTimestamp(), now - 1, now + 1);
        // Reporting a time an hour ahead shifts both getters by 3600 s; each range allows a second
        // of drift.
        time.SetServerTimestamp((int)now + 3600);
        Assert.InRange(time.GetServerTimestamp(), now + 3599, now + 3601);
        Assert.InRange((time.GetServerTime() - DateTime.UtcNow).TotalMinutes, 59.9, 60.1);
    }

    [Fact]
    public void AnalyticsEventsAreWrittenToTheLog()
    {
        var analytics = TestGame.Start().Resolve<IAnalyticsProvider>();
        analytics.SendEvent(new DesignEvent("Started", null, new[] { "Video", "IronSource" }));
        analytics.SendEvent(new ResourceEvent(ResourceEvent.EType.Substraction, "shop", "sword", 5, "gold"));
        // Design events log their parts and then their name, joined by slashes; resource events
        // log flow type, currency, item type and item, with the amount in braces.
        Assert.Contains("#Analytics# DesignEvent Video/IronSource/Started {}", TestGame.Log);
        Assert.Contains("#Analytics# ResourceEvent Substraction/gold/shop/sword {amount=5}", TestGame.Log);
    }
}
