/*
 * Adapts the IronSource SDK to the VideoAdProvider contract for rewarded videos and the offerwall.
 * Initialize subscribes to the SDK's static events and starts the SDK, and Dispose removes the
 * same handlers. ShowVideo checks availability, clears the reward flag and asks the SDK to play.
 * The SDK's events then report each stage to analytics, the message bus and the base-class
 * callbacks. The reward event sets a flag that the close event passes on, so the finished callback
 * learns whether this view earned a reward.
 */
using Zaltanix.Core.Analytics;
using Zaltanix.Messaging;
using zaltanix.corebase.user;
using zaltanix.video.events;
using UnityEngine;
using Zenject;

namespace zaltanix.video
{
    public class IronSourceVideoProvider : VideoAdProvider
    {
        [Inject]
        private IronSourceSettings _settings;
        
        [Inject(Id = "localplayer")]
        private UserModel _userModel;
        
        [Inject]
        private IAnalyticsProvider _analyticsProvider;
        
        [Inject]
        private IMessageBus _messageBus;

        /// <summary>
        /// Last availability reported by the SDK's availability event; the IsVideoAvailable setter
        /// writes it too.
        /// </summary>
        bool _isVideoAvailable;
        /// <summary>
        /// Set by the reward event and cleared at each ShowVideo, so it only reflects the video
        /// currently playing.
        /// </summary>
        bool _isVideoRewarded;

        public override bool IsVideoAvailable
        {
            // Either the cached flag or the SDK's live check makes a video count as available.
            get { return _isVideoAvailable || IronSource.Agent.isRewardedVideoAvailable(); }
            protected set { _isVideoAvailable = value; }
        }

        public override string UserId
        {
            // Write-only and passed straight to the SDK; VideoAdSystem.Initialize sets it before
            // calling Initialize, which sets it again from the injected user model.
            set { IronSource.Agent.setUserId(value); }
        }

        public override void PreloadVideo()
        {
            // Nothing is requested here; the SDK fetches rewarded videos itself and reports them
            // through the availability event.
            Debug.Log("#Video# IronSource preloading video. IronSource does not preload rewarded videos.");
        }

        public override bool ShowVideo()
        {
            // An unavailable video goes through OnError as VideoNotLoaded, so listeners see the
            // same failure path as an SDK show failure.
            if (!IsVideoAvailable)
            {
                OnError(EError.VideoNotLoaded);
                return false;
            }

            // Cleared before showing so a reward from an earlier video cannot be reported when
            // this one closes.
            _isVideoRewarded = false;

            ShowVideoInternal();
            return true;
        }

        void ShowVideoInternal()
        {
            // Frees managed memory and unused assets before the SDK takes over the screen; the
            // close handler repeats this once the game has focus again.
            System.GC.Collect();
            Resources.UnloadUnusedAssets();
            IronSource.Agent.showRewardedVideo();
        }

        public override void Initialize()
        {
            Debug.Log("#Video# IronSource initializing...");

            // VideoAdSystem matches this provider type against its configured provider order.
            AdProvider = EProvider.IronSource;

            // Handlers are added on each Initialize call; Dispose (run when the object is destroyed)
            // must run in between or each event is handled twice.
            IronSourceEvents.onRewardedVideoAdStartedEvent      += OnRewardedVideoAdStarted;
            IronSourceEvents.onRewardedVideoAdEndedEvent        += OnRewardedVideoEnded;
            IronSourceEvents.onRewardedVideoAdShowFailedEvent   += OnRewardedVideoAdFailed;
            IronSourceEvents.onRewardedVideoAdOpenedEvent       += OnRewardedVideoAdOpened; //if focus is lost the game gains native app focus.
            IronSourceEvents.onRewardedVideoAdClosedEvent       += OnRewardedVideoAdClosed; //if focus is gained the game gains app focus back.
            IronSourceEvents.onRewardedVideoAdRewardedEvent     += OnRewardedVideoRewarded;

            IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += OnRewardedVideoAvailabilityChanged;

            IronSourceEvents.onOfferwallClosedEvent += OfferwallClosedEvent;
            IronSourceEvents.onOfferwallOpenedEvent += OfferwallOpenedEvent;
            
            //configure provider client side callbacks
            IronSourceConfig.Instance.setClientSideCallbacks(true);

            //Check integration
            CheckIntegration();

            // The user id is set before init, so the SDK already has it when it starts.
            IronSource.Agent.setUserId(_userModel.Id);
            IronSource.Agent.init(_settings.gameId);
            IronSource.Agent.shouldTrackNetworkState(true);
            IronSource.Agent.setConsent(true);

            Debug.Log("#Video# IronSource initialization DONE.");
        }

        void OfferwallOpenedEvent()
        {
            // Forwards the SDK offerwall event to the base-class event when something has
            // subscribed.
            if (OnOfferwallOpened != null)
                OnOfferwallOpened.Invoke();
        }

        void OfferwallClosedEvent()
        {
            Debug.Log("#video# native offerwall closed");
            if (OnOfferwallClosed != null)
                OnOfferwallClosed.Invoke();
        }

        public override void Dispose()
        {
            Debug.Log("#Video# Disposing of IronSource...");

            // Removes exactly the nine handlers that Initialize added.
            IronSourceEvents.onRewardedVideoAdStartedEvent          -= OnRewardedVideoAdStarted;
            IronSourceEvents.onRewardedVideoAdEndedEvent            -= OnRewardedVideoEnded;
            IronSourceEvents.onRewardedVideoAdShowFailedEvent       -= OnRewardedVideoAdFailed;
            IronSourceEvents.onRewardedVideoAdOpenedEvent           -= OnRewardedVideoAdOpened; //if focus is lost the game gains native app focus.
            IronSourceEvents.onRewardedVideoAdClosedEvent           -= OnRewardedVideoAdClosed; //if focus is gained the game gains app focus back.
            IronSourceEvents.onRewardedVideoAdRewardedEvent         -= OnRewardedVideoRewarded;

            IronSourceEvents.onRewardedVideoAvailabilityChangedEvent -= OnRewardedVideoAvailabilityChanged;

            IronSourceEvents.onOfferwallClosedEvent -= OfferwallClosedEvent;
            IronSourceEvents.onOfferwallOpenedEvent -= OfferwallOpenedEvent;

            Debug.Log("#Video# Disposing of IronSource DONE.");
        }

        /**
        * Integration Helper
        * This method will validate your integration and log the results to the console,
        * Use this method to help you during your integration process.
        */
        public void CheckIntegration()
        {
            // In non-debug builds the integration check is skipped entirely.
            if (Debug.isDebugBuild == false)
            {
                return;
            }

            Debug.Log("#Video# Checking IronSource integration...");

            // Turns on adapter debug logging and asks the SDK to validate the integration; both
            // happen only in debug builds.
            IronSource.Agent.setAdaptersDebug(true);
            IronSource.Agent.validateIntegration();

            Debug.Log("#Video# Checking IronSource integration DONE.");
        }

        public override bool ShowOfferWall()
        {
            // The availability is read after the show request, so the caller learns whether an
            // offerwall was available; VideoAdSystem.ShowOfferwall moves on to the next provider
            // on false.
            IronSource.Agent.showOfferwall();
            return IronSource.Agent.isOfferwallAvailable();
        }

        public override bool IsOfferwallAvailable()
        {
            return IronSource.Agent.isOfferwallAvailable();
        }

        void OnApplicationPause(bool isPaused)
        {
            Debug.Log("#Video# Communicating IronSource application paused: " + isPaused);
            // Passes Unity's pause state on to the SDK.
            IronSource.Agent.onApplicationPause(isPaused);
        }

        void OnRewardedVideoAdStarted()
        {
            // All rewarded-video analytics share these three categories, and the event name
            // carries the stage.
            var categories = new[] { "Video", "IronSource", "Rewarded Video" };
            var designEvent = new DesignEvent("Started", null, categories);
            _analyticsProvider.SendEvent(designEvent);
            // Posts StartedVideo with type "Video"; the opened handler posts the same message type
            // with "Rewarded Video", so listeners can tell start from open by type.
            _messageBus.Notify(new StartedVideo(categories[0]));
            Debug.Log("#Video# IronSource Rewarded video started playback.");
        }

        void OnRewardedVideoEnded()
        {
            var categories = new[] { "Video", "IronSource", "Rewarded Video" };
            var designEvent = new DesignEvent("Ended", null, categories);
            _analyticsProvider.SendEvent(designEvent);
            _messageBus.Notify(new EndedVideo());
            Debug.Log("#Video# IronSource Rewarded video finished playback.");
        }

        void OnRewardedVideoRewarded(IronSourcePlacement placement)
        {
            var categories = new[] { "Video", "IronSource", "Rewarded Video" };
            var designEvent = new DesignEvent("Rewarded", null, categories);
            _analyticsProvider.SendEvent(designEvent);
            _messageBus.Notify(new RewardedVideo());
            Debug.Log("#Video# IronSource Rewarded video rewarded");

            // OnRewardedVideoAdClosed reads this flag, so the reward event has to arrive before
            // the close event for the view to count as rewarded.
            _isVideoRewarded = true;
        }

        void OnRewardedVideoAdOpened( )
        {
            var categories = new[] { "Video", "IronSource", "Rewarded Video" };
            var designEvent = new DesignEvent("Opened", null, categories);
            _analyticsProvider.SendEvent(designEvent);
            _messageBus.Notify(new StartedVideo(categories[2]));
            Debug.Log("#Video# IronSource Rewarded video opened and obtained app focus.");
        }

        void OnRewardedVideoAdClosed( )
        {
            var categories = new[] { "Video", "IronSource", "Rewarded Video" };
            var designEvent = new DesignEvent("Closed", null, categories);
            // ClosedVideo carries "Rewarded Video" as its type.
            _messageBus.Notify(new ClosedVideo(categories[2]));
            _analyticsProvider.SendEvent(designEvent);
            
            System.GC.Collect();
            Resources.UnloadUnusedAssets();

            Debug.Log("#Video# IronSource Rewarded video closed and game obtained app focus.");

            if (OnVideoFinishedAction != null)
            {
                // Passes the provider name, for example "IronSource" from EProvider.IronSource,
                // and the reward flag, in the order VideoAdSystem.OnVideoFinishes takes them.
                OnVideoFinishedAction(AdProvider.ToString(), _isVideoRewarded);
            }
        }

        void OnRewardedVideoAvailabilityChanged(bool available)
        {
            // Cached before branching so a false report is also remembered.
            _isVideoAvailable = available;
            if (available)
            {
                var categories = new[] { "Video", "IronSource", "Rewarded Video" };
                var designEvent = new DesignEvent("Received", null, categories);
                _analyticsProvider.SendEvent(designEvent);
                Debug.Log("#Video# IronSource new rewarded video available.");

                if (OnVideoReceivedAction != null)
                {
                    // OnVideoReceivedAction, when set, is told that a new video arrived.
                    OnVideoReceivedAction();
                }
            }
            else
            {
                Debug.Log("#Video# IronSource NO rewarded video received.");
                // A false report fires OnVideoNotReceivedAction; VideoAdSystem's not-received
                // handler treats it as a failed show when a show is in progress.
                if (OnVideoNotReceivedAction != null)
                    OnVideoNotReceivedAction();
            }
        }

        void OnRewardedVideoAdFailed(IronSourceError error)
        {
            // SDK show failures are turned into an EError and reported in the same way as a
            // not-loaded video.
            OnError(ConvertToError(error.getErrorCode()));
        }

        void OnError( EError error )
        {
            // Failure analytics add a fourth "Failed" category and use the error name as the event
            // name, for example "VideoNotLoaded".
            var categories = new [] { "Video", "IronSource", "Rewarded Video", "Failed" };
            var designEvent = new DesignEvent(error.ToString(), null, categories);
            _messageBus.Notify(new FailedVideo());
            _analyticsProvider.SendEvent(designEvent);
            Debug.Log("#Video# IronSource Rewarded video failed with error " + error);

            // Runs after the message bus and analytics, so those have already recorded the failure
            // when this base-class event fires.
            if (OnVideoPlaybackFailed != null)
                OnVideoPlaybackFailed.Invoke();
        }

        static EError ConvertToError(int errorCode)
        {
            // Casts the SDK's numeric code straight to EError, so the enum's numeric values decide
            // which name is reported.
            return (EError)errorCode;
        }
	}
}
