/*
 * Covers the login-or-register task, locale setup, controller initialisation and player resources.
 * Each test starts a fresh container with TestGame.Start and queues server replies by command
 * before the task that consumes them runs. Watch records LoginOkEvent and LoginErrorEvent from the
 * global bus as short strings, so a test can compare the exact sequence of events.
 */
using System.Collections.Generic;
using System.Globalization;
using Xunit;
using Zaltanix.Kernel;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver;
using zaltanix.kernel;
using zaltanix.taskmanager;
using Zenject;

public class LoginTests
{
    private static List<string> Watch(DiContainer container)
    {
        var events = new List<string>();
        var bus = container.Resolve<IMessageBusGlobalSubscriber>();
        bus.SubscribeToGlobalBus<LoginOkEvent>(e => events.Add("ok"));
        // An error is recorded as "error <result> <errorCode>", so a refused login with result 0
        // and code 400 reads "error 0 400".
        bus.SubscribeToGlobalBus<LoginErrorEvent>(e => events.Add("error " + ((LoginErrorEvent)e).result + " " + ((LoginErrorEvent)e).errorCode));
        return events;
    }

    [Fact]
    public void ANewDeviceRegistersAndTheNextRunLogsIn()
    {
        DiContainer container = TestGame.Start();
        // With no stored user id, the task calls geoip first and then register. The register reply
        // supplies the user id, the session, the server time and the starting gold.
        TestGame.Server.Reply("user/geoip", "{\"result\":1,\"errorCode\":0,\"country\":\"ES\"}");
        TestGame.Server.Reply("user/register", "{\"result\":1,\"errorCode\":0,\"session\":\"S1\",\"time\":2000000000,\"id_user\":\"U1\",\"resources\":{\"gold\":50}}");
        var events = Watch(container);

        TaskManager boot = TestGame.RunTask<TaskLoginOrRegister>(container);
        Assert.True(TestGame.Until(() => boot.bootCompleted));
        Assert.Equal(new[] { "ok" }, events);
        Assert.Equal("U1", container.Resolve<IGameStaticModel>().LocalUserId);
        Assert.Equal("S1", container.Resolve<CoreServerSettings>().session);
        Assert.Equal(50, container.Resolve<UserController>().GetResourceAmount("gold"));
        // The server clock starts from the reply's time and may have moved up to two seconds by
        // the time of this check.
        Assert.InRange(container.Resolve<zaltanix.coreserver.controllers.ServerTimeController>().GetServerTimestamp(), 2000000000, 2000000002);
        // The country returned by geoip is forwarded in the register request.
        Assert.Contains("\"country\":\"ES\"", TestGame.Server.Received.Find(c => c.Command == "user/register").Data);

        // Running the same task again now finds a user id and logs in instead, sending that id and
        // the remembered country.
        boot.StartTasks();
        Assert.True(TestGame.Until(() => boot.bootCompleted));
        Assert.Equal("{\"id_user\":\"U1\",\"country\":\"ES\"}", TestGame.Server.Received.FindLast(c => c.Command == "user/login").Data);
    }

    [Fact]
    public void AFailedLoginIsPublishedAndTheTaskWaits()
    {
        DiContainer container = TestGame.Start();
        container.Resolve<IGameStaticModel>().LocalUserId = "U9";
        // With a stored user id, the task logs in directly. A refused login publishes one error,
        // and the task stays unfinished even after ten more frames.
        TestGame.Server.Reply("user/login", "{\"result\":0,\"errorCode\":400}");
        var events = Watch(container);

        TaskManager boot = TestGame.RunTask<TaskLoginOrRegister>(container);
        Assert.True(TestGame.Until(() => events.Count > 0));
        for (int i = 0; i < 10; i++) UnityEngine.EngineLoop.Frame(0.1f);
        Assert.Equal(new[] { "error 0 400" }, events);
        Assert.False(boot.bootCompleted);
    }

    [Fact]
    public void AFailedGeoLookupStillRegisters()
    {
        DiContainer container = TestGame.Start();
        // A failed geoip does not stop registration. The register data is then an empty object
        // with no country.
        TestGame.Server.Reply("user/geoip", "{\"result\":0,\"errorCode\":3}");
        TaskManager boot = TestGame.RunTask<TaskLoginOrRegister>(container);
        Assert.True(TestGame.Until(() => boot.bootCompleted));
        Assert.Equal("{}", TestGame.Server.Received.Find(c => c.Command == "user/register").Data);
    }

    [Theory]
    [InlineData("es-ES", LanguageCode.ES, false)]
    [InlineData("ja-JP", LanguageCode.EN, true)]
    public void TheLanguageFollowsTheDevice(string culture, LanguageCode expected, bool logged)
    {
        DiContainer container = TestGame.Start();
        CultureInfo before = CultureInfo.CurrentCulture;
        try
        {
            Language.SwitchLanguage(LanguageCode.EN);
            // A device culture whose language is supported, such as es-ES, selects that language.
            // An unsupported one, such as ja-JP, falls back to EN and logs a localization failure.
            // Both the culture and the language are process-wide, so the finally block restores
            // them.
            CultureInfo.CurrentCulture = new CultureInfo(culture);
            TaskManager locale = TestGame.RunTask<TaskInitLocale>(container);
            Assert.True(locale.bootCompleted);
            Assert.Equal(expected, Language.CurrentLanguage());
            Assert.Equal(logged, TestGame.Log.Contains("Local localization loading failed"));
        }
        finally
        {
            CultureInfo.CurrentCulture = before;
            Language.SwitchLanguage(LanguageCode.EN);
        }
    }

    [Fact]
    public void ControllersAreReadyOnceInjected()
    {
        DiContainer container = TestGame.Start();
        // TaskInitControllers completes within the RunTask call itself, without any frames.
        Assert.True(TestGame.RunTask<TaskInitControllers>(container).bootCompleted);
    }

    [Fact]
    public void PlayerResourcesAreReadAddedAndSpent()
    {
        DiContainer container = TestGame.Start();
        var user = container.Resolve<UserController>();
        // Populate fills the player from JSON. A resource that is absent, such as gold, reads as
        // 0, and negative amounts subtract: 30 - 10 = 20 gold, and 3 + 2 = 5 gems.
        container.ResolveId<IGameDynamicModel>("localplayer").Populate("{\"id_user\":\"U5\",\"resources\":{\"gems\":3}}");
        Assert.Equal("U5", user.GetIdUser());
        Assert.Equal(0, user.GetResourceAmount("gold"));
        user.AddResourceAmount("gold", 30);
        user.AddResourceAmount("gold", -10);
        user.AddResourceAmount("gems", 2);
        Assert.Equal(20, user.GetResourceAmount("gold"));
        Assert.Equal(5, container.ResolveId<UserModel>("localplayer").resources["gems"].Value);
    }
}
