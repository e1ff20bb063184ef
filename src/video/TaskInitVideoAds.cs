/*
 * Task step that initializes the video ad system synchronously and completes in the same call.
 */
using zaltanix.taskmanager;
using Zenject;

namespace zaltanix.video {
    public class TaskInitVideoAds : Task {
        [Inject]
        VideoAdSystem _videoAdSystem;

        protected override void DoStart() {
            _videoAdSystem.Initialize();
            Complete();
        }
    }
} // zaltanix
