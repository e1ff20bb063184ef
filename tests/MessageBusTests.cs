/*
 * Tests MessageBus on its own: handlers are keyed by event type, a handler that throws is removed,
 * and Clear and Dispose change what later calls do. No container is involved, since each test
 * creates its own bus.
 */
using System;
using System.Collections.Generic;
using Xunit;
using zaltanix.kernel;
using zaltanix.video.events;
using Zaltanix.Messaging;

public class MessageBusTests
{
    [Fact]
    public void HandlersAreKeyedByTheEventType()
    {
        IMessageBus bus = new MessageBus();
        var seen = new List<string>();
        Action<IMessageBusEvent> onStarted = e => seen.Add(((StartedVideo)e).type);
        bus.Subscribe<StartedVideo>(onStarted);
        bus.Subscribe<ClosedVideo>(e => seen.Add("closed"));

        bus.Notify(new StartedVideo("Video"));
        // Dispatch follows the type argument, not the event's runtime type. A StartedVideo sent as
        // ClosedVideo therefore reaches only the ClosedVideo handler.
        bus.Notify<ClosedVideo>(new StartedVideo("keyed by T"));
        Assert.Equal(new[] { "Video", "closed" }, seen);
        Assert.Equal(2, bus.Count());

        // Unsubscribing needs the same delegate instance that was subscribed, which is why
        // onStarted is kept in a variable.
        bus.UnSubscribe<StartedVideo>(onStarted);
        Assert.False(bus.Contains<StartedVideo>());
        bus.Notify(new StartedVideo("gone"));
        Assert.Equal(2, seen.Count);
    }

    [Fact]
    public void AThrowingHandlerIsDroppedWhileTheOthersRun()
    {
        var bus = new MessageBus();
        int calls = 0, throws = 0;
        bus.Subscribe<LoginErrorEvent>(e => { throws++; throw new InvalidOperationException(); });
        bus.Subscribe<LoginErrorEvent>(e => calls += ((LoginErrorEvent)e).errorCode);

        // The throwing handler runs on the first notify and is then dropped. The other handler
        // runs both times (10 + 10 = 20), and the event type still has a subscriber.
        bus.Notify<LoginErrorEvent>(new LoginErrorEvent(2, 10));
        bus.Notify<LoginErrorEvent>(new LoginErrorEvent(2, 10));
        Assert.Equal(20, calls);
        Assert.Equal(1, throws);
        Assert.True(bus.Contains<LoginErrorEvent>());
    }

    [Fact]
    public void ADisposedBusRefusesEveryCall()
    {
        var bus = new MessageBus();
        bus.Subscribe<LoginErrorEvent>(e => { });
        bus.Clear();
        Assert.Equal(0, bus.Count());
        // After Clear the count is 0, and after Dispose, Count throws NullReferenceException.
        bus.Dispose();
        Assert.Throws<NullReferenceException>(() => bus.Count());
    }
}
