using System;
using UnityEngine;

namespace zaltanix.video
{
    public enum EProvider
    {
        IronSource,

        /// <summary>
        /// Not a provider: stands for a name that parses to none.
        /// </summary>
        MaxServiceId
    }

    /// <summary>
    /// Why a video could not be shown. An ad network's own error codes are cast into it.
    /// </summary>
    public enum EError
    {
        VideoNotLoaded
    }

    /// <summary>
    /// One ad network as the video ad system drives it. The provider reports through the handlers
    /// that SetCallbacks keeps.
    /// </summary>
    public abstract class VideoAdProvider : MonoBehaviour
    {
        public EProvider AdProvider { get; protected set; }

        public abstract bool IsVideoAvailable { get; protected set; }

        public abstract string UserId { set; }

        protected Action OnVideoReceivedAction;
        protected Action OnVideoNotReceivedAction;
        protected Action<string, bool> OnVideoFinishedAction;
        protected Action OnVideoCanceledAction;
        protected Action OnVideoPlaybackFailed;
        protected Action OnOfferwallOpened;
        protected Action OnOfferwallClosed;

        public void SetCallbacks(Action onVideoReceived, Action onVideoNotReceived, Action<string, bool> onVideoFinished,
            Action onVideoCanceled, Action onVideoPlaybackFailed, Action onOfferwallOpened, Action onOfferwallClosed)
        {
            OnVideoReceivedAction = onVideoReceived;
            OnVideoNotReceivedAction = onVideoNotReceived;
            OnVideoFinishedAction = onVideoFinished;
            OnVideoCanceledAction = onVideoCanceled;
            OnVideoPlaybackFailed = onVideoPlaybackFailed;
            OnOfferwallOpened = onOfferwallOpened;
            OnOfferwallClosed = onOfferwallClosed;
        }

        public abstract void Initialize();
        public abstract void Dispose();

        private void OnDestroy()
        {
            Dispose();
        }

        public abstract void PreloadVideo();

        /// <summary>
        /// False when the video could not be started.
        /// </summary>
        public abstract bool ShowVideo();
        public abstract bool ShowOfferWall();
        public abstract bool IsOfferwallAvailable();
    }

    [CreateAssetMenu(fileName = "IronSourceSettings", menuName = "Zaltanix/IronSource Settings")]
    public class IronSourceSettings : ScriptableObject
    {
        public string gameId;
    }
}
