/*
 * Tests the device services: local push notifications that are scheduled on pause and cancelled on
 * resume, native alerts, and sign-in on each platform. Native calls are recorded by
 * EtceteraAndroid, and the asserts read its Scheduled and ShownAlerts lists. Push tests fill the
 * local player with a first session ten days back before injecting a configured
 * LocalPushNotificationApi. Sign-in tests set Application.platform before resolving
 * IAuthenticationSystem, and the concrete system they get depends on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prime31;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;
using Zaltanix.Core.Game.Authentication;
using Zaltanix.Core.Game.Utils;
using zaltanix.corebase;
using zaltanix.localpushnotification;
using Zenject;

public class DeviceTests
{
    public class TwoDayGenerator : LocalPushNotificationGenerator
    {
        /// <summary>
        /// Adds one notification two days out, which the pause test expects between the play
        /// reminder and the three-day saved one.
        /// </summary>
        public override PendingNotification[] GenerateNotifications() =>
            new[] { LocalPushSystem.CreateFakeNotification("Generated", "g", "g", "gen", 2 * 86400) };
    }

    /// <summary>
    /// Sets one play reminder and wake-ups on days 1 and 30 after the first session, then sends a
    /// resume before clearing EtceteraAndroid's records, so the test starts with nothing recorded.
    /// </summary>
    private static LocalPushNotificationApi AddPushApi(DiContainer container)
    {
        var go = new GameObject("LocalPushNotificationApi");
        var push = go.AddComponent<LocalPushNotificationApi>();
        push.playNotifications = new[] { new LocalPushNotificationApi.PlayNotification { daysWithoutPlaying = 5, titleKey = "PLAY_REMINDER_TITLE", tickerKey = "PLAY_REMINDER_TICKER", trackingType = "play" } };
        push.wakeUpNotifications = new[]
        {
            new LocalPushNotificationApi.WakeUpNotification { daysFromRegister = 1, hour = 19, titleKey = "WAKEUP_TITLE", tickerKey = "WAKEUP_TICKER", trackingType = "early" },
            new LocalPushNotificationApi.WakeUpNotification { daysFromRegister = 30, hour = 19, titleKey = "WAKEUP_TITLE", tickerKey = "WAKEUP_TICKER", trackingType = "late" },
        };
        container.InjectGameObject(go);
        EngineLoop.SendApplicationPause(false);
        EtceteraAndroid.ResetStandIn();
        return push;
    }

    private static DiContainer StartWithPlayer()
    {
        DiContainer container = TestGame.Start();
        // Ten days back puts the day-1 wake-up in the past and the day-30 one 20 days ahead.
        long registered = DateTimeOffset.UtcNow.AddDays(-10).ToUnixTimeSeconds();
        container.ResolveId<IGameDynamicModel>("localplayer").Populate("{\"id_user\":\"U1\",\"first_session\":" + registered + "}");
        return container;
    }

    [Fact]
    public void APauseSchedulesTheNotificationsInDateOrderAndAResumeCancelsThem()
    {
        DiContainer container = StartWithPlayer();
        LocalPushNotificationApi push = AddPushApi(container);
        push.CreateNotification("Saved", "s", "s", "saved", 3 * 86400);
        push.CreateNotification("Old", "o", "o", "old", -3 * 86400);
        container.InjectGameObject(new GameObject("generator").AddComponent<TwoDayGenerator>().gameObject);

        // Pausing twice still gives four entries, so a repeated pause does not schedule
        // duplicates.
        EngineLoop.SendApplicationPause(true);
        EngineLoop.SendApplicationPause(true);
        // The entries are sorted by date: the play reminder within 10 hours, gen at 2 days, saved
        // at 3 and late at 20; early and Old lie in the past and are dropped.
        Assert.Equal(new[] { "play", "gen", "saved", "late" }, EtceteraAndroid.Scheduled.Select(n => n.extraData));
        // The title and subtitle are the language texts for the reminder's keys.
        Assert.Equal("Game", EtceteraAndroid.Scheduled[0].title);
        Assert.Equal("We miss you", EtceteraAndroid.Scheduled[0].subtitle);
        Assert.True(EtceteraAndroid.Scheduled[0].secondsFromNow <= 10 * 3600);
        Assert.Equal(unchecked((int)0xFF102030), EtceteraAndroid.Scheduled[0].color);
        Assert.Equal(4, PlayerPrefsX.GetIntArray("PlayNotificationIds").Length);
        Assert.DoesNotContain("Old", PlayerPrefs.GetString("PendingNotifications"));

        // Resuming cancels everything scheduled and deletes the stored ids.
        EngineLoop.SendApplicationPause(false);
        Assert.Empty(EtceteraAndroid.Scheduled);
        Assert.False(PlayerPrefs.HasKey("PlayNotificationIds"));
    }

    [Fact]
    public void SavedNotificationsTakeTheLowestFreeIdAndOutliveTheirApi()
    {
        DiContainer container = StartWithPlayer();
        LocalPushNotificationApi push = AddPushApi(container);
        Assert.Equal(0, push.CreateNotification("A", "a", "a", "a", 86400));
        Assert.Equal(1, push.CreateNotification("B", "b", "b", "b", 86400));
        // Removing id 0 frees it, and the fake notification takes no saved id, so the next saved
        // one gets 0 back.
        push.RemoveNotification(0);
        push.CreateFakeNotification("Fake", "f", "f", "fake", 86400);
        Assert.Equal(0, push.CreateNotification("Your \"Gold\" chest", "c", "c", "chest", 86400));

        // Saved notifications are kept in PlayerPrefs, so a new API without wake-ups still
        // schedules B and the quoted chest title, plus the play reminder titled Game; the fake one
        // is not among them.
        UnityEngine.Object.Destroy(push.gameObject);
        AddPushApi(container).wakeUpNotifications = new LocalPushNotificationApi.WakeUpNotification[0];
        EngineLoop.SendApplicationPause(true);
        Assert.Equal(new[] { "B", "Game", "Your \"Gold\" chest" }, EtceteraAndroid.Scheduled.Select(n => n.title).OrderBy(x => x));
        Assert.Equal(new[] { "b", "chest", "play" }, EtceteraAndroid.Scheduled.Select(n => n.extraData).OrderBy(x => x));
        EngineLoop.SendApplicationPause(false);
    }

    [Fact]
    public void NativeAlertsShowTheLanguageTextsAndCallBack()
    {
        EtceteraAndroid.ResetStandIn();
        var pressed = new List<string>();
        Action<string> retry = b => pressed.Add("retry " + b), quit = b => pressed.Add("quit " + b);
        NativeAlert.ShowDisconnectionAlert(retry);
        // Each row holds the title, the message and the button labels; the quit alert's fourth
        // entry shows that it has a second button.
        Assert.Equal(new[] { "Connection lost", "The game could not reach the server.", "Retry" }, EtceteraAndroid.ShownAlerts[0]);
        EtceteraAndroid.PressAlertButton("Retry");
        NativeAlert.ClearAlertCallback(retry);
        NativeAlert.ShowQuitAlert(quit);
        Assert.Equal("Cancel", EtceteraAndroid.ShownAlerts[1][3]);
        EtceteraAndroid.PressAlertButton("Quit");
        NativeAlert.ClearAlertCallback(quit);
        // Each callback ran once and received the label of the button that was pressed.
        Assert.Equal(new[] { "retry Retry", "quit Quit" }, pressed);
    }

    /// <summary>
    /// The finally restores Android even when resolving throws, so later tests see the default
    /// platform.
    /// </summary>
    private static IAuthenticationSystem SignInSystem(RuntimePlatform platform)
    {
        Application.platform = platform;
        try
        {
            Social.Active = new LocalPlatformStandIn();
            return TestGame.Start().Resolve<IAuthenticationSystem>();
        }
        finally
        {
            Application.platform = RuntimePlatform.Android;
        }
    }

    /// <summary>
    /// The flag counts as set only when the stored int is 1.
    /// </summary>
    private static bool Flag() => PlayerPrefs.GetInt("HasBeenAuthenticated") == 1;

    [Fact]
    public void GooglePlaySignInSetsTheFlagAndSignsOff()
    {
        IAuthenticationSystem auth = SignInSystem(RuntimePlatform.Android);
        Assert.IsType<AndroidAuthenticationSystem>(auth);
        string user = null, error = null;
        // A successful sign-in hands back the player id, sets the flag and logs a success design
        // event; SignOff clears both the id and the flag.
        auth.Authenticate(id => user = id, e => error = e);
        Assert.Equal("standin-play-player", user);
        Assert.True(Flag() && auth.IsAuthenticated());
        Assert.Contains("#Analytics# DesignEvent Social/Google Play Game Services/Authentication/Success {}", TestGame.Log);
        auth.SignOff();
        Assert.Null(auth.GetUserId());
        Assert.False(Flag());

        // Refuse makes the next sign-in fail; the flag is set beforehand to show that a Google
        // Play failure clears it.
        GooglePlayGames.PlayGamesLocalUser.Refuse = true;
        PlayerPrefsX.SetBool("HasBeenAuthenticated", true);
        auth.Authenticate(id => user = id, e => error = e);
        GooglePlayGames.PlayGamesLocalUser.Refuse = false;
        Assert.Equal("Sign-in refused", error);
        Assert.False(Flag());
    }

    [Fact]
    public void GameCenterSignInKeepsTheFlagOnFailure()
    {
        IAuthenticationSystem auth = SignInSystem(RuntimePlatform.IPhonePlayer);
        Assert.IsType<IOsAuthenticationSystem>(auth);
        string user = null, error = null;
        auth.Authenticate(id => user = id, e => error = e);
        Assert.Equal("standin-player", auth.GetUserId());
        Assert.True(Flag());
        // Unlike Google Play, a failed Game Center sign-in leaves the flag set while the user id
        // becomes null.
        LocalUserStandIn.Refuse = true;
        auth.Authenticate(id => user = id, e => error = e);
        LocalUserStandIn.Refuse = false;
        Assert.Equal("Sign-in refused", error);
        Assert.True(Flag());
        Assert.Null(auth.GetUserId());
        auth.SignOff();
        Assert.Contains("#Analytics# DesignEvent Social/Game Center/Authentication/Fail {}", TestGame.Log);
    }

    [Fact]
    public void TheEditorSystemReportsItsFailure()
    {
        IAuthenticationSystem auth = SignInSystem(RuntimePlatform.LinuxEditor);
        string error = null;
        auth.Authenticate(id => { }, e => error = e);
        // With forced social sign-in off, the editor system fails with this message and has no
        // user.
        Assert.Equal("Force user social is false, so authentication error", error);
        Assert.False(auth.IsAuthenticated());
        Assert.Null(auth.GetUserId());
        Assert.Equal("Editor", auth.SocialNetworkName);
    }
}
