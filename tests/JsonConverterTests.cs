/*
 * Checks the Json.NET converters the game uses. Obscured values round-trip as strings. Reactive
 * properties are written as their bare value and refilled in place. A creation converter picks a
 * subclass from a field, and a Vector2 converter only writes. Each test builds its own converter
 * and passes it straight to JsonConvert, so the tests share no serializer settings.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UniRx;
using UnityEngine;
using Xunit;
using zaltanix.json;

public class JsonConverterTests
{
    public class Obscured
    {
        public ObscuredInt level;
        public ObscuredFloat speed;
        public ObscuredBool alive;
        public ObscuredString nick;
        /// <summary>
        /// The nullable fields cover both paths through the converter: bonus and ratio come back
        /// with their values, while flag is never set and must stay null.
        /// </summary>
        public ObscuredInt? bonus;
        public ObscuredFloat? ratio;
        public ObscuredBool? flag;
    }

    public class Reactive
    {
        public ReactiveProperty<int> coins = new ReactiveProperty<int>();
        public ReactiveProperty<string> nick = new ReactiveProperty<string>();
    }

    public abstract class Shape { public string kind; }
    public class Circle : Shape { public float radius; }
    public class Square : Shape { public float side; }

    public class ShapeConverter : JsonCreationConverter<Shape>
    {
        public override Shape Create(Type objectType, JObject jObject)
        {
            // Any kind other than "circle", including a missing one, yields a Square. The radius
            // and side fields still come back filled in, as the creation test checks.
            return (string)jObject["kind"] == "circle" ? (Shape)new Circle() : new Square();
        }
    }

    [Fact]
    public void ObscuredValuesAreWrittenAsStringsAndReadBack()
    {
        var converter = new ACTJsonConverter();
        var value = new Obscured { level = 42, speed = 1.5f, alive = true, nick = null, bonus = 7, ratio = 1.5f };
        string json = JsonConvert.SerializeObject(value, converter);
        // Obscured values are quoted even when they are numeric or boolean, so level 42 is written
        // as "42" and alive as "True", the casing of bool's ToString.
        Assert.Contains("\"level\":\"42\"", json);
        Assert.Contains("\"alive\":\"True\"", json);

        var back = JsonConvert.DeserializeObject<Obscured>(json, converter);
        Assert.Equal(42, (int)back.level);
        Assert.Equal(1.5f, (float)back.speed);
        Assert.True(back.alive);
        // A null ObscuredString stays null after the round trip, and the last assertion shows that
        // a plain JSON string is read into one.
        Assert.Null(back.nick);
        Assert.Equal(7, (int)back.bonus.Value);
        Assert.Equal(1.5f, (float)back.ratio.Value);
        Assert.Null(back.flag);
        Assert.Equal("sam", (string)JsonConvert.DeserializeObject<Obscured>("{\"nick\":\"sam\"}", converter).nick);
    }

    [Fact]
    public void ReactivePropertiesAreWrittenBareAndReusedOnRead()
    {
        var converters = new JsonConverter[] { new IntReactivePropertyConverter(), new StringReactivePropertyConverter() };
        var target = new Reactive();
        target.coins.Value = 5;
        target.nick.Value = "ann";
        // Each property is written as its current value, not wrapped in an object, so coins
        // holding 5 appears as 5.
        Assert.Equal("{\"coins\":5,\"nick\":\"ann\"}", JsonConvert.SerializeObject(target, converters));

        ReactiveProperty<int> coins = target.coins;
        int seen = 0;
        coins.Subscribe(v => seen = v);
        // PopulateObject keeps the existing ReactiveProperty instances and sets their values.
        // Assert.Same proves the instance is unchanged, and the subscriber sees 12, so
        // subscriptions made before a load keep receiving updates.
        JsonConvert.PopulateObject("{\"coins\":12,\"nick\":\"bob\"}", target, new JsonSerializerSettings { Converters = converters });
        Assert.Same(coins, target.coins);
        Assert.Equal(12, seen);
        Assert.Equal("bob", target.nick.Value);

        // When there is no existing instance to fill, the converter creates a new property holding
        // the read value.
        var fresh = JsonConvert.DeserializeObject<ReactiveProperty<int>>("3", converters);
        Assert.Equal(3, fresh.Value);
    }

    [Fact]
    public void CreationConverterChoosesTheTypeFromTheContent()
    {
        var converter = new ShapeConverter();
        var shapes = JsonConvert.DeserializeObject<Shape[]>("[{\"kind\":\"circle\",\"radius\":2},{\"kind\":\"square\",\"side\":3}]", converter);
        Assert.Equal(2f, Assert.IsType<Circle>(shapes[0]).radius);
        Assert.Equal(3f, Assert.IsType<Square>(shapes[1]).side);
        // Writing passes through the ordinary serializer. The derived radius field comes before
        // the inherited kind field, and 2 is written as 2.0.
        Assert.Equal("{\"radius\":2.0,\"kind\":\"circle\"}", JsonConvert.SerializeObject(shapes[0], converter));
    }

    [Fact]
    public void Vector2IsWrittenAsXAndY()
    {
        Assert.Equal("{\"x\":1.5,\"y\":-2.0}", JsonConvert.SerializeObject(new Vector2(1.5f, -2f), new Vector2Converter()));
        // With CanRead false, the converter is used only for writing, and Json.NET reads Vector2
        // with its default handling.
        Assert.False(new Vector2Converter().CanRead);
    }
}
