/*
 * Restarts the game by starting a TaskManager in three cases: a sync error arrives on the global
 * bus, the app stays paused longer than maxMinimizedDuration, or the screen goes untouched longer
 * than maxInactivityDuration. Pause length is measured in server time between losing and regaining
 * focus. Inactivity is measured each frame in Time.time since the last touch. Video playback
 * events let a video claim a pause and resume pair, so that pair is not timed. The define at the
 * top keeps the Conditional calls to ProcessDeviceInput compiled into this file on every platform.
 */
#define UNITY_IOS
using System;
using System.Diagnostics;
using Zaltanix.Core.Game.Events;
using Zaltanix.Kernel;
using zaltanix.coreserver.controllers;
using Zaltanix.Messaging;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.taskmanager;
using UnityEngine;
using Zenject;
using Debug = UnityEngine.Debug;

namespace zaltanix.kernel
{
    public class RestartManager : MonoBehaviour
    {
        /// <summary>
        /// restartTasks runs on a sync error, a minimized timeout or a direct Restart.
        /// inactivityTasks runs only on an inactivity timeout.
        /// </summary>
        public TaskManager restartTasks;
        public TaskManager inactivityTasks;

        public bool HasFocus { get; private set; }

        /// <summary>
        /// While true, resuming skips the minimized-time check. Both paths that run restartTasks
        /// set it back to false.
        /// </summary>
        public bool isMinimizedCheckDisabled { get; set; }

        public bool isInactivityCheckDisabled
        {
            get { return _isInactivityCheckDisabled; }
            set
            {
                _isInactivityCheckDisabled = value;
                // Resetting the touch time on every toggle makes the inactivity countdown start
                // when the check is switched, not from an older touch.
                _lastTouchTime = Time.time;
            }
        }

        [Inject] private IMessageBusGlobalSubscriber _messageBus;

        [Inject] private KernelSettings _kernelSettings;

        [Inject] private ServerTimeController _serverTime;

        [Inject(Id = "localplayer")] private UserModel _user;

        private DateTime _pauseStartedTime;

        private float _lastTouchTime;

        /// <summary>
        /// Inactivity checking starts disabled. Something must set isInactivityCheckDisabled to
        /// false before ProcessDeviceInput can restart the game.
        /// </summary>
        private bool _isInactivityCheckDisabled = true;
        private bool _isVideoBeingPlayed;
        private bool _videoHasFocus;

        public bool IsSubscribedToEvents { get; private set; }

        [Inject]
        private void OnInject()
        {
            HasFocus = true;
            SubscribeToEvents();
        }

        public void SubscribeToEvents()
        {
            // Removing the earlier handlers first means calling this twice never registers a
            // handler twice.
            if (IsSubscribedToEvents)
            {
                UnSubscribeToEvents();
            }

            // Sync errors come through the global bus and video events through the ordinary
            // subscription. UnSubscribeToEvents must undo each one the same way.
            _messageBus.SubscribeToGlobalBus<SyncErrorEvent>(OnSyncError);
            _messageBus.Subscribe<VideoPlaybackStartedEvent>(OnVideoPlaybackStarted);
            _messageBus.Subscribe<VideoPlaybackFinishedEvent>(OnVideoPlaybackFinished);

            IsSubscribedToEvents = true;
        }

        public void UnSubscribeToEvents()
        {
            if (!IsSubscribedToEvents)
            {
                return;
            }

            _messageBus.UnSubscribeFromGlobalBus<SyncErrorEvent>(OnSyncError);
            _messageBus.UnSubscribe<VideoPlaybackStartedEvent>(OnVideoPlaybackStarted);
            _messageBus.UnSubscribe<VideoPlaybackFinishedEvent>(OnVideoPlaybackFinished);

            IsSubscribedToEvents = false;
        }

        private void OnDestroy()
        {
            UnSubscribeToEvents();
        }

        protected virtual void OnSyncError(IMessageBusEvent busEvent)
        {
            Debug.LogError("Sync Error event received");
            Restart();
        }

        private void OnVideoPlaybackStarted(IMessageBusEvent eventData)
        {
            Debug.Log($"#Kernel# Detected video has started playback.");
            _isVideoBeingPlayed = true;
        }

        private void OnVideoPlaybackFinished(IMessageBusEvent eventData)
        {
            Debug.Log($"#Kernel# Detected video has finished playback.");
            _isVideoBeingPlayed = false;
        }

        public void Restart()
        {
            isMinimizedCheckDisabled = false;
            // Disabling the inactivity check also stops it from firing again every frame while the
            // restart tasks run.
            isInactivityCheckDisabled = true;
            restartTasks.StartTasks();
        }

        public void RestartByMinimizedTimeout()
        {
            Debug.Log("#Kernel# Restarting due to minimized timeout.");
            isMinimizedCheckDisabled = false;
            isInactivityCheckDisabled = true;
            restartTasks.StartTasks();
        }

        public void RestartByInactivityTimeout()
        {
            Debug.Log("#Kernel# Restarting due to inactivity timeout.");
            isInactivityCheckDisabled = true;
            // Unlike the other restart paths, this one leaves isMinimizedCheckDisabled unchanged
            // and runs inactivityTasks instead of restartTasks.
            inactivityTasks.StartTasks();
        }

        private void Update()
        {
            ProcessDeviceInput();
        }

        [Conditional("UNITY_EDITOR")]
        private void ProcessEditorInput()
        {
            if (Input.GetKey(KeyCode.LeftShift))
            {
                if (Input.GetKey(KeyCode.LeftAlt))
                {
                    if (Input.GetKeyDown(KeyCode.R))
                    {
                        if (HasFocus)
                        {
                            OnGameLosesFocus();
                        }
                        else
                        {
                            OnGameGainsFocus();
                        }
                    }
                }
                else if (Input.GetKeyDown(KeyCode.R))
                {
                    Restart();
                }
            }
        }

        [Conditional("UNITY_IOS")]
        [Conditional("UNITY_ANDROID")]
        private void ProcessDeviceInput()
        {
            if (_user == null)
            {
                return;
            }

            if (_kernelSettings == null)
            {
                return;
            }

            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0))
            {
                _lastTouchTime = Time.time;
            }

            float elapsed = Time.time - _lastTouchTime;

            // While the check is disabled, the touch time is kept at the current frame, so
            // enabling it starts a fresh countdown.
            if (isInactivityCheckDisabled)
            {
                _lastTouchTime = Time.time;
                return;
            }

            // Example: with maxInactivityDuration 300 and a last touch at Time.time 100, the
            // restart fires on the first frame after 400, unless a tutorial is running or the
            // button is held down.
            if (!_user.isTutorialRunning && !Input.GetMouseButton(0) &&
                elapsed > _kernelSettings.maxInactivityDuration)
            {
                RestartByInactivityTimeout();
            }
        }

        private void OnApplicationPause(bool paused)
        {
            // On pause, a playing video that has not yet taken focus claims the pause; otherwise
            // the game records its pause time. On resume, a video holding focus gives it back
            // without a timeout check; otherwise the game checks how long it was away.
            if (paused)
            {
                if (_isVideoBeingPlayed && !_videoHasFocus)
                {
                    OnVideoGainsFocus();
                }
                else
                {
                    OnGameLosesFocus();
                }
            }
            else
            {
                if (_isVideoBeingPlayed && _videoHasFocus)
                {
                    OnVideoLosesFocus();
                }
                else
                {
                    OnGameGainsFocus();
                }
            }
        }

        private void OnVideoGainsFocus()
        {
            Debug.Log($"#Kernel# Video has gained focus. Disabling restart by inactivity or losing focus.");
            _videoHasFocus = true;
            // The pause belongs to the video, so no earlier pause may time the next resume.
            _pauseStartedTime = default(DateTime);
        }

        private void OnVideoLosesFocus()
        {
            Debug.Log($"#Kernel# Video has lost focus. Enabling restart by inactivity or losing focus.");
            _videoHasFocus = false;
        }

        private void OnGameLosesFocus()
        {
            // Without a server time source, no pause time is recorded and HasFocus stays
            // unchanged.
            if (_serverTime == null)
            {
                return;
            }

            _pauseStartedTime = _serverTime.GetServerTime();
            HasFocus = false;

            Debug.Log($"#Kernel# Detected game has lost focus. Saving current time.");
        }

        private void OnGameGainsFocus()
        {
            // HasFocus is set before the early returns, so it is true after any resume, even when
            // no timeout check runs.
            HasFocus = true;

            if (isMinimizedCheckDisabled)
            {
                return;
            }

            if (_serverTime == null)
            {
                return;
            }

            if (_kernelSettings == null)
            {
                return;
            }

            // pause was not running at that time
            if (_pauseStartedTime == default(DateTime))
            {
                return;
            }

            DateTime serverCurrentTime = _serverTime.GetServerTime();
            double elapsedSeconds = serverCurrentTime.Subtract(_pauseStartedTime).TotalSeconds;
            // Clearing the start time means a second resume without a new pause is stopped by the
            // check above.
            _pauseStartedTime = default(DateTime);

            Debug.Log(
                $"#Kernel# Detected game has gained focus. {elapsedSeconds} seconds has passed since last focus. Timeout at {_kernelSettings.maxMinimizedDuration}");

            // Example: a pause recorded at server time T and a resume at T plus six minutes give
            // 360 seconds, which restarts the game when maxMinimizedDuration is 300.
            if (elapsedSeconds > _kernelSettings.maxMinimizedDuration)
            {
                RestartByMinimizedTimeout();
            }
        }
    }
}
