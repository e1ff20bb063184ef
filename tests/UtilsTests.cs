/*
 * Unit tests for small helpers, mostly built directly with no container. They cover error code
 * lookup, a removable queue, colour and menu lookups, mapping the machine culture to a language,
 * ID format, drag rotation and notification scheduling. Tests that change CurrentCulture restore
 * it in a finally block.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using zaltanix;
using zaltanix.localpushnotification;
using zaltanix.ui;
using Zaltanix.Core.Game.Utils;

public class UtilsTests
{
    [Fact]
    public void ErrorCodeLookupGivesTheNameOrTheDefault()
    {
        // A known code gives its name, and an unknown code gives the supplied default.
        Assert.Equal("UserBanned", ErrorCodesInverse.GetStringFromCode(6, "Unknown"));
        Assert.Equal("Unknown", ErrorCodesInverse.GetStringFromCode(3000, "Unknown"));
    }

    [Fact]
    public void LinkedQueueIsFifoAndRemovesAnyElement()
    {
        var queue = new LinkedQueue<int>();
        queue.Enqueue(1);
        queue.Enqueue(2);
        queue.Enqueue(3);
        // Removing from the middle keeps FIFO order for the rest. Removing an absent value returns
        // false.
        Assert.True(queue.Remove(2));
        Assert.False(queue.Remove(7));
        Assert.Equal(1, queue.Dequeue());
        Assert.Equal(3, queue.Peek());
        Assert.Equal(1, queue.Count);
        queue.Clear();
        // Dequeue on an empty queue throws NullReferenceException.
        Assert.Throws<NullReferenceException>(() => queue.Dequeue());
    }

    [Fact]
    public void ColorLibraryFindsTheKeyOrGivesTheDefault()
    {
        var library = ScriptableObject.CreateInstance<ColorLibrary>();
        var red = new Color(1, 0, 0);
        library.colors = new[] { new ColorLibrary.ColorLibraryNode { key = "enemy", color = red } };
        IColorLibrary colors = library;
        Assert.Equal(red, colors.GetAssociatedColor("enemy"));
        // A key that is not in the library gives white.
        Assert.Equal(Color.white, colors.GetAssociatedColor("friend"));
    }

    /// <summary>
    /// A recognised culture maps to its language. Korean is recognised but has no code of its own,
    /// so it falls back to EN, and an unrecognised culture counts as English.
    /// </summary>
    [Theory]
    [InlineData("es-ES", SystemLanguage.Spanish, LanguageCode.ES)]
    [InlineData("zh-TW", SystemLanguage.Chinese, LanguageCode.ZH_TW)]
    [InlineData("ja-JP", SystemLanguage.Japanese, LanguageCode.JA)]
    [InlineData("ko-KR", SystemLanguage.Korean, LanguageCode.EN)]
    [InlineData("ast-ES", SystemLanguage.English, LanguageCode.EN)]
    public void DeviceLanguageComesFromTheMachineCulture(string culture, SystemLanguage language, LanguageCode code)
    {
        CultureInfo before = CultureInfo.CurrentCulture;
        try
        {
            CultureInfo.CurrentCulture = new CultureInfo(culture);
            Assert.Equal(language, LanguageUtil.GetDeviceLanguage());
            Assert.Equal(code, LanguageUtil.GetLanguageCode(LanguageUtil.GetDeviceLanguage()));
        }
        finally
        {
            CultureInfo.CurrentCulture = before;
        }
    }

    [Fact]
    public void RegionalLanguagesMapToTheirCodes()
    {
        // Regional variants map to the base code: Catalan to ES and Simplified Chinese to ZH,
        // while Traditional Chinese keeps ZH_TW.
        Assert.Equal(LanguageCode.ES, LanguageUtil.GetLanguageCode(SystemLanguage.Catalan));
        Assert.Equal(LanguageCode.ZH, LanguageUtil.GetLanguageCode(SystemLanguage.ChineseSimplified));
        Assert.Equal(LanguageCode.ZH_TW, LanguageUtil.GetLanguageCode(SystemLanguage.ChineseTraditional));
    }

    [Fact]
    public void RandomIdsCarryTheTimestampAndALargeSuffix()
    {
        long before = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        string id = RandomIdGenerator.GenerateNewId();
        // The ID is "ID", then Unix seconds, then "-" and a numeric suffix. Substring(2) strips
        // the prefix before splitting.
        string[] parts = id.Substring(2).Split('-');
        Assert.StartsWith("ID", id);
        // The timestamp may fall one second after the one read before generation.
        Assert.InRange(long.Parse(parts[0]), before, before + 1);
        Assert.InRange(long.Parse(parts[1]), 100000, int.MaxValue - 1);
    }

    [Fact]
    public void DraggingRightTurnsTheTargetNegativelyAroundUp()
    {
        EngineLoop.Reset();
        var target = new GameObject("model");
        var rotator = new GameObject("rotator").AddComponent<RotateTargetByTouch>();
        rotator.target = target;
        // Only the horizontal delta counts: a drag of 10 to the right turns the target by -10
        // degrees about the up axis, and the vertical 4 is ignored.
        rotator.OnDrag(new PointerEventData { delta = new Vector2(10, 4) });
        Assert.Equal(new Vector3(0, -10, 0), target.transform.localEulerAngles);
    }

    [Fact]
    public void NotificationsAreMovedOutOfTheQuietHours()
    {
        DateTime day = DateTime.Today.AddDays(1);
        // Tomorrow at 03:00 moves to 08:00 the same day, 23:30 moves to 08:30 on the next day, and
        // noon is left as given.
        Assert.Equal(day.AddHours(8), new PendingNotification("t", "s", "k", "x", day.AddHours(3), 1, true).date);
        Assert.Equal(day.AddDays(1).AddHours(8).AddMinutes(30), new PendingNotification("t", "s", "k", "x", day.AddHours(23).AddMinutes(30), 1, true).date);
        Assert.Equal(day.AddHours(12), new PendingNotification("t", "s", "k", "x", day.AddHours(12), 1, true).date);

        // This overload takes seconds from now, here up to 05:00 tomorrow. It still lands on 08:00
        // of that day.
        var early = new PendingNotification("t", "s", "k", "x", (day.AddHours(5) - DateTime.Now).TotalSeconds, 2, false);
        Assert.Equal(day, early.date.Date);
        Assert.Equal(8, early.date.Hour);
        // The ToString JSON writes dictionaryId as a string.
        Assert.Contains("\"dictionaryId\":\"2\"", early.ToString());
    }

    [Fact]
    public void UISettingsFindsAMenuByName()
    {
        var settings = ScriptableObject.CreateInstance<UISettings>();
        settings.menus = new[] { new MenuModel { menuName = "Shop" }, new MenuModel { menuName = "Map" } };
        // The lookup matches on menuName and gives null when no menu matches.
        Assert.Same(settings.menus[1], settings.GetMenuByName("Map"));
        Assert.Null(settings.GetMenuByName("Inbox"));
    }
}
