// Stand-in for the rewarded-video ad network's SDK; no ad network is reached. After init it
// reports, on the next frame, whether it has a rewarded video (it has one unless a test says
// otherwise). A show plays on the next frame, raising opened, started, ended, rewarded and closed
// in that order, or the show-failed event when a test has made the next show fail. The offerwall,
// when there is one, opens and closes at once.
using System;
using UnityEngine;

public static class IronSourceEvents
{
    public static event Action onRewardedVideoAdStartedEvent;
    public static event Action onRewardedVideoAdEndedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action onOfferwallClosedEvent;
    public static event Action onOfferwallOpenedEvent;

    internal static void Clear()
    {
        onRewardedVideoAdStartedEvent = onRewardedVideoAdEndedEvent = onRewardedVideoAdOpenedEvent = onRewardedVideoAdClosedEvent = null;
        onOfferwallClosedEvent = onOfferwallOpenedEvent = null;
        onRewardedVideoAdShowFailedEvent = null;
        onRewardedVideoAdRewardedEvent = null;
        onRewardedVideoAvailabilityChangedEvent = null;
    }

    internal static void Available(bool available) => onRewardedVideoAvailabilityChangedEvent?.Invoke(available);

    internal static void Play()
    {
        onRewardedVideoAdOpenedEvent?.Invoke();
        onRewardedVideoAdStartedEvent?.Invoke();
        onRewardedVideoAdEndedEvent?.Invoke();
        onRewardedVideoAdRewardedEvent?.Invoke(new IronSourcePlacement());
        onRewardedVideoAdClosedEvent?.Invoke();
    }

    internal static void Fail(int code) => onRewardedVideoAdShowFailedEvent?.Invoke(new IronSourceError(code));

    internal static void Offerwall()
    {
        onOfferwallOpenedEvent?.Invoke();
        onOfferwallClosedEvent?.Invoke();
    }
}

public class IronSourcePlacement
{
}

public class IronSourceError
{
    private readonly int _code;
    public IronSourceError(int code) { _code = code; }
    public int getErrorCode() => _code;
}

public class IronSourceConfig
{
    public static IronSourceConfig Instance { get; } = new IronSourceConfig();
    public void setClientSideCallbacks(bool status) { }
}

public class IronSource
{
    public static IronSource Agent { get; } = new IronSource();

    /// <summary>For tests: whether the network has a video and an offerwall, and the error code of the next show (0: it plays).</summary>
    public static bool HasVideo { get; set; } = true;
    public static bool HasOfferwall { get; set; } = true;
    public static int FailNextShow { get; set; }

    public string UserId { get; private set; }
    public string AppKey { get; private set; }
    private bool _available;

    public static void ResetStandIn()
    {
        HasVideo = HasOfferwall = true;
        FailNextShow = 0;
        Agent.AppKey = null;
        IronSourceEvents.Clear();
    }

    public void setUserId(string id) => UserId = id;

    public void init(string appKey)
    {
        AppKey = appKey;
        ReportAvailability();
    }

    public bool isRewardedVideoAvailable() => _available;

    public void showRewardedVideo()
    {
        int failure = FailNextShow;
        FailNextShow = 0;
        _available = false;
        EngineLoop.frameTasks.Add(() =>
        {
            if (failure != 0) IronSourceEvents.Fail(failure);
            else IronSourceEvents.Play();
            ReportAvailability();
        });
    }

    public void showOfferwall()
    {
        if (HasOfferwall) IronSourceEvents.Offerwall();
    }

    public bool isOfferwallAvailable() => AppKey != null && HasOfferwall;

    public void shouldTrackNetworkState(bool track) { }
    public void setConsent(bool consent) { }
    public void setAdaptersDebug(bool enabled) { }
    public void validateIntegration() { }
    public void onApplicationPause(bool paused) { }

    private void ReportAvailability() => EngineLoop.frameTasks.Add(() =>
    {
        _available = HasVideo;
        IronSourceEvents.Available(HasVideo);
    });
}
