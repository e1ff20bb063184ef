/*
 * Tests for the video ad system in the fully booted program: TestGame.Boot loads the scenes, and
 * Start waits for the main scene before resolving the ad system, the configuration and the message
 * bus. Playback start and finish events are recorded as strings. Tests then change configuration
 * fields or provider-agent switches, reinitialize with a provider order, and check the callbacks,
 * the daily and total counters, the inactivity flag and the analytics lines in the log. The ad
 * system reads the same configuration object, so field changes here take effect at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Zaltanix.Core.Game.Events;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Messaging;
using zaltanix.corebase;
using zaltanix.kernel;
using zaltanix.taskmanager;
using zaltanix.video;
using Zenject;

public class VideoTests
{
    /// <summary>
    /// Holds what the tests share, and records events in order.
    /// </summary>
    private class Game
    {
        public DiContainer container;
        public VideoAdSystem ads;
        public ConfigurationStaticModel config;
        public List<string> events = new List<string>();

        /// <summary>Initializes the system again (the provider disposed first, as it requires).</summary>
        public void Reinitialize(params string[] order)
        {
            config.video_ad_providers_order = order;
            foreach (VideoAdProvider provider in ads.adProviders) provider.Dispose();
            ads.Initialize();
        }
    }

    private static Game Start()
    {
        var game = new Game { container = TestGame.Boot() };
        Assert.True(TestGame.Until(() => GameScenes.MainEntered));
        game.ads = game.container.Resolve<VideoAdSystem>();
        game.config = game.container.Resolve<IGameStaticModel>().GetConfiguration();
        var bus = game.container.Resolve<IMessageBus>();
        // The start event records how many videos were watched today, and the finish event records
        // whether the viewer was rewarded.
        bus.Subscribe<VideoPlaybackStartedEvent>(e => game.events.Add("started " + ((VideoPlaybackStartedEvent)e).watchedToday));
        bus.Subscribe<VideoPlaybackFinishedEvent>(e => game.events.Add("finished " + ((VideoPlaybackFinishedEvent)e).rewarded));
        return game;
    }

    /// <summary>
    /// Counts the log lines that contain the text. The log is cleared on each boot.
    /// </summary>
    private static int Count(string text) => TestGame.Log.FindAll(l => l.Contains(text)).Count;

    [Fact]
    public void InitializingResetsTheDailyCountOnANewServerDayAndReadsTheOrder()
    {
        Game game = Start();
        // After boot the provider agent holds the user ID and app key from the replies, and one
        // availability event has been logged.
        Assert.Equal("EXAMPLE-USER", IronSource.Agent.UserId);
        Assert.Equal("stand-in-app-key", IronSource.Agent.AppKey);
        Assert.Equal(1, Count("VideoAdEvent Video/Available"));

        game.ads.VideosWatchedToday = 2;
        // On the same server day the daily count survives reinitialising. With only an unknown
        // name in the order, there is no offerwall.
        game.Reinitialize("Unknown");
        Assert.Equal(2, game.ads.VideosWatchedToday);
        Assert.False(game.ads.IsOfferwallAvailable());

        // A reset date from yesterday makes the next Initialize zero the daily count.
        PlayerPrefs.SetInt("VideoAdSystem_lastWatchedVideosResetDate", DateTime.UtcNow.AddDays(-1).ToTimestamp());
        game.Reinitialize("Unknown", "IronSource");
        Assert.Equal(0, game.ads.VideosWatchedToday);
        Assert.True(game.ads.IsOfferwallAvailable());
    }

    [Fact]
    public void PreloadingAnswersOnceForAVideoOrNoVideos()
    {
        Game game = Start();
        game.Reinitialize("IronSource");
        var answers = new List<bool>();
        game.ads.PreloadVideo(answers.Add);
        // The answer comes in a later frame. Reinitialising logs a second availability event.
        Assert.True(TestGame.Until(() => answers.Count == 1));
        Assert.True(answers[0]);
        Assert.Equal(2, Count("VideoAdEvent Video/Available"));

        IronSource.HasVideo = false;
        game.Reinitialize("IronSource");
        // The preload task runs through a task list injected from the container, and it reports
        // NoVideos once.
        TaskManager preload = TestGame.RunTask<TaskPreloadVideoAd>(game.container);
        Assert.True(TestGame.Until(() => preload.bootCompleted));
        Assert.Equal(1, Count("VideoAdEvent Video/NoVideos"));
        Assert.False(game.ads.IsVideoAvailable());

        game.config.video_ads_enabled = false;
        game.ads.PreloadVideo(answers.Add);
        game.config.video_ads_enabled = true;
        game.ads.VideosWatchedToday = game.config.max_daily_video_ads;
        game.ads.PreloadVideo(answers.Add);
        // A disabled system and a daily cap reached both answer false at once, without waiting for
        // frames.
        Assert.Equal(new[] { true, false, false }, answers);
    }

    [Theory]
    [InlineData("IronSource")]
    [InlineData()]
    public void ARewardedVideoIsCountedAndCalledBack(params string[] order)
    {
        Game game = Start();
        game.Reinitialize(order);
        // A null entry is placed first in the provider list, and the video is still shown by the
        // next provider. An empty order still yields a first provider.
        game.ads.adProviders = new[] { null, game.ads.adProviders[0] };
        EngineLoop.Frame(0.1f);
        var restart = game.container.Resolve<RestartManager>();
        var shown = new List<bool>();
        game.ads.ShowVideo("shop", shown.Add);
        // A second request while one is playing starts nothing, so only one start event appears.
        game.ads.ShowVideo("shop");
        Assert.Equal(new[] { "started 0" }, game.events);
        // The inactivity check stays off during playback and is turned back on when it ends.
        Assert.True(restart.isInactivityCheckDisabled);
        Assert.True(TestGame.Until(() => shown.Count == 1));
        Assert.True(shown[0]);
        Assert.Equal(new[] { "started 0", "finished True" }, game.events);
        Assert.Equal(1, game.ads.VideosWatchedToday);
        Assert.Equal(1, game.ads.TotalVideosWatched);
        Assert.False(restart.isInactivityCheckDisabled);
        Assert.Contains(TestGame.Log, l => l.Contains("VideoAdEvent Video/Saw {context=shop, provider=IronSource}"));

        EngineLoop.Frame(0.1f);
        // A failed show answers false, and its finish event is the fourth one, after the second
        // start.
        IronSource.FailNextShow = 520;
        game.ads.ShowVideo("shop", shown.Add);
        Assert.True(TestGame.Until(() => shown.Count == 2));
        Assert.False(shown[1]);
        Assert.Equal("finished False", game.events[3]);
        Assert.False(restart.isInactivityCheckDisabled);
    }

    [Fact]
    public void AfterARestartAVideoIsCountedAndCalledBackOnce()
    {
        Game game = Start();
        var restart = game.container.Resolve<RestartManager>();
        // After a restart the ad system is resolved again. Three frames give exactly one callback
        // and one pair of events, even though the bus recorders were made before the restart.
        restart.Restart();
        Assert.True(TestGame.Until(() => restart.restartTasks.bootCompleted && GameScenes.MainEntered));
        var shown = new List<bool>();
        game.container.Resolve<VideoAdSystem>().ShowVideo("shop", shown.Add);
        for (int i = 0; i < 3; i++) EngineLoop.Frame(0.1f);
        Assert.Equal(new[] { true }, shown);
        Assert.Equal(new[] { "started 0", "finished True" }, game.events);
        Assert.Equal(1, game.container.Resolve<VideoAdSystem>().VideosWatchedToday);
    }

    [Fact]
    public void ShowingIsRefusedWhenDisabledOrCapped()
    {
        Game game = Start();
        var shown = new List<bool>();
        game.config.video_ads_enabled = false;
        // The disabled refusal logs nothing, while the capped refusal logs MaxVideos once. Neither
        // refusal raises a playback event.
        game.ads.ShowVideo("shop", shown.Add);
        game.config.video_ads_enabled = true;
        Assert.True(game.ads.IsVideoAvailable());
        game.ads.VideosWatchedToday = game.config.max_daily_video_ads;
        game.ads.ShowVideo("shop", shown.Add);
        Assert.Equal(new[] { false, false }, shown);
        Assert.Equal(1, Count("VideoAdEvent Video/MaxVideos {context=shop"));
        Assert.False(game.ads.IsVideoAvailable());
        Assert.Empty(game.events);
    }

    [Fact]
    public void TheOfferwallOpensAndClosesThroughTheFirstProvider()
    {
        Game game = Start();
        var seen = new List<string>();
        // The offerwall opens and closes inside the call, and both callbacks run in order. Each
        // transition logs one design event.
        Assert.True(game.ads.ShowOfferwall(() => seen.Add("opened"), () => seen.Add("closed")));
        Assert.Equal(new[] { "opened", "closed" }, seen);
        Assert.Equal(1, Count("DesignEvent Offerwall/OfferwallOpened"));
        Assert.Equal(1, Count("DesignEvent Offerwall/OfferwallClosed"));
        IronSource.HasOfferwall = false;
        Assert.False(game.ads.IsOfferwallAvailable());
        // With no offerwall, the call returns false and the null callbacks are never used.
        Assert.False(game.ads.ShowOfferwall(null, null));
    }
}
