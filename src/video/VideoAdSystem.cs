/*
 * Coordinates rewarded videos and offerwalls across several provider components. Initialize resets
 * the daily counter on a new server day, parses the configured provider order, and gives each
 * provider this class's handlers before initializing it. Because ShowOfferwall and
 * IsOfferwallAvailable walk the parsed order, Initialize has to run before them. PreloadVideo and
 * ShowVideo check the config switch and the daily limit, then ask providers to fetch or play. The
 * providers' callbacks return to the handlers here, which update counters in PlayerPrefs, send
 * analytics, post message-bus events and answer the stored caller callbacks. Only one show is
 * tracked at a time, and inactivity restarts stay off while it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.Events;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Messaging;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.kernel;
using UnityEngine;
using Zenject;

namespace zaltanix.video
{
    public class VideoAdSystem : MonoBehaviour
    {
        /// <summary>
        /// Null slots are skipped; when no provider order is configured, the array order is also
        /// the show order.
        /// </summary>
        public VideoAdProvider[] adProviders;

        [Inject(Id = "localplayer")]
        private UserModel _userModel;

        [Inject]
        private IGameStaticModel _gameStaticModel;

        [Inject]
        private coreserver.controllers.ServerTimeController _serverTime;

        [Inject]
        private IAnalyticsProvider _analyticsProvider;

        [Inject]
        protected RestartManager restartManager;

        [Inject]
        private IMessageBus _messageBus;

        /// <summary>
        /// Number of watched ads so far today
        /// </summary>
        public int VideosWatchedToday {
            // Kept in PlayerPrefs so the count survives restarts; Initialize zeroes it when the
            // server day changes.
            get { return PlayerPrefs.GetInt(KEY_WATCHED_VIDEOS, 0); }
            set { PlayerPrefs.SetInt(KEY_WATCHED_VIDEOS, value); }
        }

        public int TotalVideosWatched {
            // Lifetime count that is never reset here; a missing key reads as 0.
            get { return PlayerPrefs.GetInt(KEY_WATCHED_VIDEOS_TOTAL); }
            set { PlayerPrefs.SetInt(KEY_WATCHED_VIDEOS_TOTAL, value); }
        }

        const string KEY_WATCHED_VIDEOS = "VIDEO/WATCHED_VIDEOS_TODAY";
        const string KEY_WATCHED_VIDEOS_TOTAL = "VIDEO/WATCHED_VIDEOS_TOTAL";
        /// <summary>
        /// Holds the last reset as an int timestamp produced by ToTimestamp.
        /// </summary>
        const string KEY_LAST_WATCHED_VIDEOS_RESET_DATE = "VideoAdSystem_lastWatchedVideosResetDate";

        /// <summary>
        /// Preload caller callback; it is answered at most once and then cleared.
        /// </summary>
        Action<bool>  _onVideoReceivedAction;
        /// <summary>
        /// Show caller callback; it is kept until the next started show replaces it.
        /// </summary>
        Action<bool>  _onVideoShownAction;

        Action  _onOferwallOpenedAction;
        Action  _onOferwallClosedAction;

        /// <summary>
        /// Per preload round: the provider replies counted so far, and whether the Available or
        /// NoVideos analytics event has already been sent; PreloadVideo resets both.
        /// </summary>
        int  _adProviderReplies;
        bool _adProviderTracked;

        /// <summary>
        /// Context of the running show, attached to its Saw and Cancelled analytics.
        /// </summary>
        string  _context;

        /// <summary>
        /// Blocks a second ShowVideo; it is cleared when a video finishes, is cancelled or fails,
        /// or when a provider reports a video received or not received.
        /// </summary>
        bool _showingVideo;

        /// <summary>
        /// Provider types in configured order; null until Initialize runs.
        /// </summary>
        EProvider[] _adProvidersOrder;

        public bool IsMaxWatchedVideosReached()
        {
            // True once today's count reaches max_daily_video_ads: with a max of 3, a count of 3
            // gives 3 >= 3 and blocks further shows.
            var config = _gameStaticModel.GetConfiguration();

            //validate max videos limit.
            return VideosWatchedToday >= config.max_daily_video_ads;
        }

        DateTime lastWatchedVideosResetDate {
            get {
                // On first use the current server time is stored, so the first Initialize sees the
                // same day and skips the reset.
                if( !PlayerPrefs.HasKey( KEY_LAST_WATCHED_VIDEOS_RESET_DATE ) )
                {
                    lastWatchedVideosResetDate = _serverTime.GetServerTime();
                }
                var lastResetTimestamp = PlayerPrefs.GetInt( KEY_LAST_WATCHED_VIDEOS_RESET_DATE );
                return lastResetTimestamp.ToDate();
            }
            set {
                PlayerPrefs.SetInt( KEY_LAST_WATCHED_VIDEOS_RESET_DATE, value.ToTimestamp() );
            }
        }

        public void Initialize()
        {
            Debug.Log("#Video# Video system initializating...");

            // Both day of year and year are compared: a last reset on day 120 with today on day
            // 121 triggers a reset, and so does the same day number in a different year.
            var currentDate = _serverTime.GetServerTime();

            //Reset videos watched today.
            if( lastWatchedVideosResetDate.DayOfYear != currentDate.DayOfYear || lastWatchedVideosResetDate.Year != currentDate.Year )
            {
                lastWatchedVideosResetDate = currentDate;
                VideosWatchedToday = 0;
            }

            //parse the ad providers order
            var orderList = _gameStaticModel.GetConfiguration().video_ad_providers_order;
            var adProviderList = new List<EProvider>(orderList.Length);
            foreach( var provider in orderList )
            {
                // Entries that come back as the MaxServiceId fallback are dropped, so that value
                // never appears in the order.
                var adProvider = provider.ToEnum(EProvider.MaxServiceId);
                if (adProvider != EProvider.MaxServiceId)
                {
                    adProviderList.Add(adProvider);
                }
            }
            _adProvidersOrder = adProviderList.ToArray();

            //initialize providers
            foreach(var provider in adProviders)
            {
                // Null slots are skipped here and wherever adProviders is walked.
                if( provider == null )
                {
                    continue;
                }

                provider.UserId = _userModel.Id;
                // SetCallbacks runs before Initialize, so each provider holds this class's
                // handlers before it starts.
                provider.SetCallbacks(OnVideoReceived, OnVideoNotReceived, OnVideoFinishes, OnVideoCanceled, OnVideoFailed, OnOfferwallOpened, OnOfferwallClosed);
                provider.Initialize();
            }

            Debug.Log("#Video# Video system initialization DONE.");
        }

        public void PreloadVideo(Action<bool> onVideoReceived = null)
        {
            Debug.Log("#Video# Preloading video.");

            //validate video ads are disabled in the config file
            if (_gameStaticModel.GetConfiguration().video_ads_enabled == false)
            {
                // When ads are disabled, the caller still hears false right away and no provider
                // is asked.
                Debug.Log("#Video# Canceling video preload. Video Ads are disabled in the config file.");
                if (onVideoReceived != null)
                {
                    onVideoReceived(false);
                }
                return;
            }

            // Reply tracking restarts before the limit check, so even a refused preload clears the
            // previous round's count.
            _adProviderReplies = 0;
            _adProviderTracked = false;

            //validate max videos limit.
            if(IsMaxWatchedVideosReached() )
            {
                //The client has reached the max available videos to see today, a client can still obtain more with the offerwall.
                Debug.Log("#Video# Unable to preload videos. Max videos reached.");
                if (onVideoReceived != null)
                {
                    onVideoReceived(false);
                }
                return;
            }

            // The callback is stored only after both checks pass; a refused preload answers
            // directly and leaves any stored callback untouched.
            _onVideoReceivedAction = onVideoReceived;

            //validate all the available ad providers to preload any possible video.
            Debug.Log("#Video# Trying to preload videos for each provider.");
            foreach(var provider in adProviders)
            {
                // Each provider reports back through OnVideoReceived or OnVideoNotReceived.
                if (provider != null) provider.PreloadVideo();
            }
        }

        public bool ShowOfferwall(Action onOfferwallOpened, Action onOfferwallClosed)
        {
            // Stored before any provider is tried, and left set even when no offerwall opens.
            _onOferwallOpenedAction = onOfferwallOpened;
            _onOferwallClosedAction = onOfferwallClosed;

            // Providers are tried in configured order and the first whose ShowOfferWall returns
            // true wins; an empty order returns false with no fallback to the array order.
            foreach (var adProvider in _adProvidersOrder)
            {
                foreach (var provider in adProviders)
                {
                    if(provider != null && provider.AdProvider == adProvider )
                    {
                        if ( provider.ShowOfferWall() )
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public bool IsOfferwallAvailable()
        {
            // Same configured-order walk as ShowOfferwall, stopping at the first provider that
            // reports an offerwall.
            foreach (var adProvider in _adProvidersOrder)
            {
                foreach (var provider in adProviders)
                {
                    if (provider != null && provider.AdProvider == adProvider)
                    {
                        if (provider.IsOfferwallAvailable())
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public void ShowVideo(string context, Action<bool> onVideoShown = null)
        {
            Debug.Log("#Video# Trying to show video");

            //validate video ads are disabled in the config file
            if (_gameStaticModel.GetConfiguration().video_ads_enabled == false)
            {
                Debug.Log("#Video# Canceling visualization. Video Ads are disabled in the config file.");
                if (onVideoShown != null)
                {
                    onVideoShown(false);
                }
                return;
            }

            // Hitting the daily limit is also logged to analytics with the caller's context,
            // unlike the disabled case.
            if (IsMaxWatchedVideosReached())
            {
                Debug.Log("#Video# Canceling visualization. Max videos reached as configured in the config file.");

                _analyticsProvider.SendEvent(new VideoAdEvent(VideoAdEvent.VIDEO_AD_EVENT_ACTION.MaxVideos, context));
                if (onVideoShown != null)
                {
                    onVideoShown(false);
                }
                return;
            }

            // A second request while a show runs gets false and leaves the running show's context
            // and callback in place.
            if (_showingVideo)
            {
                Debug.Log("#Video# Canceling visualization. Already showing a video.");
                onVideoShown?.Invoke(false);
                return;
            }

            // Stored only for a show that starts, so the running video's analytics keep its context.
            _context = context;

            _onVideoShownAction = onVideoShown;
            // Set before any provider is asked, so a not-received report that arrives now is
            // routed as a show result instead of a preload result.
            _showingVideo = true;

            // Inactivity restarts stay off until a video finishes, is cancelled or fails.
            DisableRestartByInactivity();

            DoShowVideo(onVideoShown);
        }
        
        void EnableRestartByInactivity()
        {
            restartManager.isInactivityCheckDisabled = false;
        }
        
        void DisableRestartByInactivity()
        {
            restartManager.isInactivityCheckDisabled = true;
        }

        void EndPlayback(bool videoWasRewarded)
        {
            // Turns inactivity restarts back on and posts the finished event with the current
            // counts.
            EnableRestartByInactivity();
            _messageBus.Notify(new VideoPlaybackFinishedEvent(videoWasRewarded, VideosWatchedToday, TotalVideosWatched));
        }

        void DoShowVideo(Action<bool> onVideoShown = null)
        {
            // A configured order takes priority; a missing or empty one falls back to the array
            // order.
            if (_adProvidersOrder != null && _adProvidersOrder.Length > 0)
            {
                ShowVideoInServerOrder(onVideoShown);
            }
            else
            {
                ShowVideoInDefaultOrder(onVideoShown);
            }
        }

        void ShowVideoInServerOrder(Action<bool> onVideoShown = null)
        {
            Debug.Log("#Video# Showing video in server order.");

            // For an order of [B, A], every B provider is tried before any A; the first whose
            // ShowVideo returns true posts the started event with the counts before this view and
            // ends the search.
            foreach (var adProvider in _adProvidersOrder)
            {
                foreach (var provider in adProviders)
                {
                    if (provider != null && provider.AdProvider == adProvider)
                    {
                        if (provider.ShowVideo())
                        {
                            _messageBus.Notify(new VideoPlaybackStartedEvent(VideosWatchedToday, TotalVideosWatched));
                            return;
                        }
                    }
                }
            }
        }

        void ShowVideoInDefaultOrder(Action<bool> onVideoShown = null)
        {
            Debug.Log("#Video# Showing video in default order.");

            // Tries providers in array order and stops at the first that starts a video.
            foreach(var provider in adProviders)
            {
                if (provider != null && provider.ShowVideo())
                {
                    _messageBus.Notify(new VideoPlaybackStartedEvent(VideosWatchedToday, TotalVideosWatched));
                    break;
                }
            }
        }

        void OnVideoReceived()
        {
            Debug.Log("#Video# Received new video.");
            _showingVideo = false;

            _adProviderReplies++;
            // Only the first video reply of a round sends Available; later replies are still
            // counted.
            if (_adProviderTracked == false)
            {
                _adProviderTracked = true;
                _analyticsProvider.SendEvent(new VideoAdEvent(VideoAdEvent.VIDEO_AD_EVENT_ACTION.Available, null));
            }

            //callback on received action.
            if (_onVideoReceivedAction != null)
            {
                // Answers the preload caller once and clears the callback, so replies from other
                // providers do not call it again.
                _onVideoReceivedAction(true);
                _onVideoReceivedAction = null;
            }
        }

        void OnVideoNotReceived()
        {
            Debug.Log("#Video# Recived NO new video.");
            _adProviderReplies++;
            // NoVideos is sent when the reply count equals adProviders.Length and no video has
            // arrived: with two providers, the second not-received reply makes the count 2 and
            // sends it.
            if ((_adProviderReplies == adProviders.Length) && (_adProviderTracked == false))
            {
                _adProviderTracked = true;
                _analyticsProvider.SendEvent(new VideoAdEvent(VideoAdEvent.VIDEO_AD_EVENT_ACTION.NoVideos, null));
            }

            // During a show, a not-received report means the show failed, so the show callback
            // gets false; otherwise the preload callback gets false.
            if (_showingVideo)
            {
                _showingVideo = false;
                if (_onVideoShownAction != null)
                {
                    _onVideoShownAction(false);
                }
            }
            else
            {
                //callback on not received callback
                if (_onVideoReceivedAction != null)
                {
                    _onVideoReceivedAction(false);
                }
            }

            _onVideoReceivedAction = null;
        }

        void OnVideoFinishes(string adProviderId, bool videoWasRewarded)
        {
            Debug.Log("#Video# Video has finished. Rewarded: " + videoWasRewarded);

            _showingVideo = false;
            
            // The view is logged with the stored show context and the provider id.
            _analyticsProvider.SendEvent(new VideoAdEvent(VideoAdEvent.VIDEO_AD_EVENT_ACTION.Saw, _context, adProviderId));

            // Both counters rise for every finished view, rewarded or not; the limit check reads
            // the daily one.
            VideosWatchedToday++;

            TotalVideosWatched++;

            Debug.Log("#Video# Preloading the next video after finishing one.");
            // Starts the next round right away with no callback, which also resets the reply
            // tracking.
            PreloadVideo();

            // Runs after the counters rise, so the finished event carries the updated counts, and
            // before the caller is told.
            EndPlayback(videoWasRewarded);
            _onVideoShownAction?.Invoke(videoWasRewarded);
        }

        void OnVideoCanceled()
        {
            Debug.Log("#Video# Video has been canceled by the user.");
            _showingVideo = false;
            
            // Cancelled views are logged but do not count toward the daily limit.
            _analyticsProvider.SendEvent(new VideoAdEvent(VideoAdEvent.VIDEO_AD_EVENT_ACTION.Cancelled, _context));

            Debug.Log("#Video# Preloading the next video after canceling one.");
            PreloadVideo();
            EndPlayback(false);

            if (_onVideoShownAction != null)
            {
                _onVideoShownAction(false);
            }
        }

        void OnVideoFailed()
        {
            Debug.Log("#Video# Video failed to be shown.");
            _showingVideo = false;
            
            Debug.Log("#Video# Preloading the next video after failing to show the previous one.");
            // Failures send no analytics here and are not counted.
            PreloadVideo();
            EndPlayback(false);

            if (_onVideoShownAction != null)
            {
                _onVideoShownAction(false);
            }
        }

        void OnOfferwallOpened()
        {
            Debug.Log("#Video# Offerwall opened");

            // Offerwall analytics use an empty parameter map and a single Offerwall category.
            var eventParams = new Dictionary<string, string>();
            var categories = new List<string>() {"Offerwall"};
            var analyticsEvent = new DesignEvent("OfferwallOpened", eventParams, categories);
            _analyticsProvider.SendEvent(analyticsEvent);
            if (_onOferwallOpenedAction != null)
            {
                // Invokes the callback stored by the latest ShowOfferwall call.
                _onOferwallOpenedAction();
            }
        }

        void OnOfferwallClosed()
        {
            Debug.Log("#Video# Offerwall closed");

            var eventParams = new Dictionary<string, string>();
            var categories = new List<string>() {"Offerwall"};
            var analyticsEvent = new DesignEvent("OfferwallClosed", eventParams, categories);
            _analyticsProvider.SendEvent(analyticsEvent);
            if (_onOferwallClosedAction != null)
            {
                _onOferwallClosedAction();
            }
        }

        public bool IsVideoAvailable()
        {
            // The daily limit hides availability even when a provider has a video ready.
            if (IsMaxWatchedVideosReached())
            {
                return false;
            }

            // Ignores the configured order and returns true on the first ready provider in array
            // order.
            foreach(var provider in adProviders)
            {
                if(provider != null && provider.IsVideoAvailable)
                {
                    return true;
                }
            }

            return false;
        }
   }
}
