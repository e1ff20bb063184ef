/*
 * Tests for server calls, run against the DI container from TestGame.Start while a loopback server
 * answers each command with a canned reply. Send subscribes recorders for the call lifecycle
 * events on the global bus, builds a CallEcho through CallFactory and issues it. Most tests then
 * run frames with TestGame.Until and check the callbacks, the event order and the requests the
 * server received. The rest check the scheduler on its own, the signer, the configured server URL
 * and the downloader's retries.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Zaltanix.Core.Game.Server.Engine;
using Zaltanix.Kernel;
using Zaltanix.Server.Engine.Events;
using zaltanix;
using zaltanix.coreserver;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.downloader;
using zaltanix.coreserver.engine;
using zaltanix.security;
using Zenject;

public class ServerCallTests
{
    /// <summary>
    /// A concrete call whose public field extra is filled from the reply's "extra" key, as the
    /// first test shows with "hi".
    /// </summary>
    public class CallEcho : CallBase
    {
        public string extra;

        public CallEcho()
        {
            command = "test/echo";
            callParameters["x"] = 1;
        }
    }

    /// <summary>
    /// Holds the event names in arrival order and whichever of the success or error callbacks
    /// fired.
    /// </summary>
    private class Outcome
    {
        public readonly List<string> events = new List<string>();
        public CallBase success, error;
    }

    /// <summary>
    /// The subscriptions are made before the call is issued so that a synchronous "started" is
    /// caught. Nothing here unsubscribes, so repeated Send calls on one container add more
    /// recorders.
    /// </summary>
    private static (CallEcho, Outcome) Send(DiContainer container, CallBase.ePriority priority = CallBase.ePriority.PRIORITY_NORMAL)
    {
        var outcome = new Outcome();
        var bus = container.Resolve<IMessageBusGlobalSubscriber>();
        bus.SubscribeToGlobalBus<CallStartedEvent>(e => outcome.events.Add("started"));
        bus.SubscribeToGlobalBus<CallSuccessEvent>(e => outcome.events.Add("success"));
        // The recorded text carries the numeric error code, so a connection failure shows up as
        // "server error 4".
        bus.SubscribeToGlobalBus<CallServerErrorEvent>(e => outcome.events.Add("server error " + ((CallServerErrorEvent)e).errorCode));
        bus.SubscribeToGlobalBus<CallClientErrorEvent>(e => outcome.events.Add("client error"));
        CallEcho call = container.Resolve<CallFactory>().Create<CallEcho>();
        call.priority = priority;
        call.Call(c => outcome.success = c, c => outcome.error = c);
        return (call, outcome);
    }

    [Fact]
    public void ACallIsSignedSentAndFilledFromTheReply()
    {
        DiContainer container = TestGame.Start();
        TestGame.Server.Reply("test/echo", "{\"result\":1,\"errorCode\":0,\"extra\":\"hi\"}");
        var (call, outcome) = Send(container);
        // At normal priority nothing is sent until frames run, so no event has arrived yet.
        Assert.Empty(outcome.events);
        Assert.True(TestGame.Until(() => outcome.success != null));

        Assert.Equal("hi", call.extra);
        Assert.Null(outcome.error);
        Assert.Equal(new[] { "started", "success" }, outcome.events);
        var received = Assert.Single(TestGame.Server.Received);
        // The request body is the JSON of callParameters, here only x=1.
        Assert.Equal("{\"x\":1}", received.Data);
        // The second field is the signer's Md5 of that same body.
        Assert.Equal(container.Resolve<ISecuritySigner>().Md5("{\"x\":1}"), received.Data2);
    }

    /// <summary>
    /// Code 1813 fails with a server error, and code 1700 counts as success even though result is
    /// 0. A reply that is not JSON raises the client error event.
    /// </summary>
    [Theory]
    [InlineData("{\"result\":0,\"errorCode\":1813}", false, "server error 1813")]
    [InlineData("{\"result\":0,\"errorCode\":1700}", true, "success")]
    [InlineData("not json", false, "client error")]
    public void RepliesAreJudgedAsTheEngineJudgesThem(string reply, bool succeeds, string lastEvent)
    {
        DiContainer container = TestGame.Start();
        TestGame.Server.Reply("test/echo", reply);
        var (call, outcome) = Send(container);
        Assert.True(TestGame.Until(() => outcome.success != null || outcome.error != null));
        Assert.Equal(succeeds, outcome.success != null);
        // Only the last event is checked, because "started" precedes it in every case.
        Assert.Equal(lastEvent, outcome.events[outcome.events.Count - 1]);
    }

    [Fact]
    public void AnUnreachableServerIsTriedThreeTimes()
    {
        DiContainer container = TestGame.Start();
        // Removing the localhost handler leaves nothing answering.
        Loopback.Server.Serve("localhost", null);
        var (call, outcome) = Send(container);
        Assert.True(TestGame.Until(() => outcome.error != null));
        Assert.Equal(ErrorCodes.ConnectionError, call.errorCode);
        // Three attempts each raise "started", and only after the last one is the failure
        // reported.
        Assert.Equal(new[] { "started", "started", "started", "server error 4" }, outcome.events);
    }

    [Fact]
    public void AnUrgentCallGoesAtOnceAndStopDropsTheQueue()
    {
        DiContainer container = TestGame.Start();
        var (now, sentNow) = Send(container, CallBase.ePriority.PRIORITY_NOW);
        // A PRIORITY_NOW call starts inside Send itself, before any frame runs.
        Assert.Equal(new[] { "started" }, sentNow.events);

        var (queued, dropped) = Send(container);
        // Stop drops the still queued normal call, so its callback never fires. The server then
        // sees only the urgent call and the later one, which makes two requests.
        container.Resolve<IWebCallEngine>().Stop();
        var (later, sentLater) = Send(container);
        Assert.True(TestGame.Until(() => sentLater.success != null));
        Assert.Null(dropped.success);
        Assert.DoesNotContain(TestGame.Server.Received, c => c.Command != "test/echo");
        Assert.Equal(2, TestGame.Server.Received.Count);
    }

    /// <summary>
    /// A bare call used only to feed the scheduler.
    /// </summary>
    private class Plain : CallBase { }

    [Fact]
    public void UrgentCallsAreScheduledBeforeNormalOnes()
    {
        // The default scheduler is used without the engine. An urgent call added after a normal
        // one is still returned first, an empty queue gives null, and Clear empties it.
        IWebCallScheduler scheduler = new WebCallDefaultScheduler();
        CallBase normal = new Plain(), urgent = new Plain { priority = CallBase.ePriority.PRIORITY_URGENT };
        scheduler.AddRequest(normal);
        scheduler.AddRequest(urgent);
        Assert.Same(urgent, scheduler.GetNextCallToProcess());
        Assert.Same(normal, scheduler.GetNextCallToProcess());
        Assert.Null(scheduler.GetNextCallToProcess());
        scheduler.AddRequest(normal);
        scheduler.Clear();
        Assert.Null(scheduler.GetNextCallToProcess());
    }

    [Fact]
    public void TheSignerAndTheShippedSettingsPointAtLoopback()
    {
        DiContainer container = TestGame.Start();
        var signer = container.Resolve<ISecuritySigner>();
        Assert.Equal("d41d8cd98f00b204e9800998ecf8427e", signer.Md5(""));
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", signer.Sign("abc"));
        // Check accepts a text whose signature matches and rejects one differing by a single
        // character.
        Assert.True(signer.Check("abc", "900150983cd24fb0d6963f7d28e17f72"));
        Assert.False(signer.Check("abd", "900150983cd24fb0d6963f7d28e17f72"));
        Assert.Equal("http://localhost/game-server/index.php/", container.Resolve<CoreServerSettings>().serverURL);
    }

    [Fact]
    public void TheDownloaderFetchesTextOrReportsTheFailure()
    {
        DiContainer container = TestGame.Start();
        // ServeFeeds returns a directory that is served for the file host, so files written under
        // "files" become reachable at the URL path /files/.
        string feeds = Loopback.ServeFeeds();
        System.IO.Directory.CreateDirectory(System.IO.Path.Combine(feeds, "files"));
        System.IO.File.WriteAllText(System.IO.Path.Combine(feeds, "files", "hello.txt"), "hello");
        var downloader = container.Resolve<IGenericDownloader>();
        string text = null;
        int failure = -1;
        downloader.DownloadText("http://files.example/files/hello.txt", 2, 0, t => text = t, code => failure = code);
        Assert.True(TestGame.Until(() => text != null));
        Assert.Equal("hello", text);

        text = null;
        // The missing file fails. Given 2 as the second argument, the first failure logs "Pending
        // retries: 2".
        downloader.DownloadText("http://files.example/files/missing.txt", 2, 20, t => text = t, code => failure = code);
        Assert.True(TestGame.Until(() => TestGame.Log.Any(l => l.Contains("missing.txt Pending retries: 2"))));
        float firstFailure = UnityEngine.Time.time;
        Assert.True(TestGame.Until(() => failure != -1));
        Assert.Equal(404, failure);
        Assert.Null(text);
        // The final 404 arrives at least 20 seconds of game time after the first failure, which
        // matches the third argument of 20.
        Assert.True(UnityEngine.Time.time - firstFailure >= 20, "retried after " + (UnityEngine.Time.time - firstFailure));

        failure = -1;
        // Clearing the catch-all handler leaves the file host unanswered, so the reported code is
        // 0 rather than an HTTP status. At least one retry is logged first.
        Loopback.Server.Serve("*", null);
        downloader.DownloadText("http://files.example/files/hello.txt", 2, 0, t => text = "again", code => failure = code);
        Assert.True(TestGame.Until(() => failure != -1));
        Assert.Equal(0, failure);
        Assert.Contains(TestGame.Log, l => l.Contains("Pending retries: 1"));
    }
}
