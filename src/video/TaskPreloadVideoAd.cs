/*
 * Task step that starts a video preload and completes once its callback reports, successful or
 * not.
 */
using zaltanix.taskmanager;
using Zenject;

namespace zaltanix.video{
public class TaskPreloadVideoAd : Task
{
    [Inject]
    VideoAdSystem _videoAdSystem;

    protected override void DoStart()
    {
        _videoAdSystem.PreloadVideo(AdReceived);
    }

    void AdReceived( bool success )
    {
        Complete( );
    }
}
}
