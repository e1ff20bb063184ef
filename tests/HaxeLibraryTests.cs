/*
 * Tests the data library: spreadsheet feeds parsed into keyed, typed rows, gacha sheets turned
 * into categories and chests, chest and category models built from dynamic objects, reflection on
 * records and array iterators, JSON for Haxe arrays, and runtime boot. Sheet tests start a local
 * feed server with Loopback.ServeFeeds and write each sheet by name and sheet number before the
 * parser fetches it. Fields are read through Reflect under the names the parser gives them, with
 * column prefixes removed.
 */
using System;
using System.Collections.Generic;
using haxe.lang;
using haxe.root;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using zaltanix;
using zaltanix.gacha;
using zaltanix.gachaparser;
using zaltanix.genericparser;
using zaltanix.json;
using zaltanix.records;

public class HaxeLibraryTests
{
    /// <summary>
    /// Even positions are column names and odd ones are cell texts; a repeated name keeps its last
    /// value.
    /// </summary>
    private static Dictionary<string, string> Row(params string[] pairs)
    {
        var row = new Dictionary<string, string>();
        for (int i = 0; i < pairs.Length; i += 2) row[pairs[i]] = pairs[i + 1];
        return row;
    }

    /// <summary>
    /// Starts from an empty DynamicObject and sets each name/value pair by reflection.
    /// </summary>
    private static DynamicObject Obj(params object[] pairs)
    {
        var obj = new DynamicObject(new int[0], new object[0], new int[0], new double[0]);
        for (int i = 0; i < pairs.Length; i += 2) Reflect.setField(obj, (string)pairs[i], pairs[i + 1]);
        return obj;
    }

    [Fact]
    public void SheetRowsAreKeyedAndTypedByTheirColumns()
    {
        string feeds = Loopback.ServeFeeds();
        // A column's prefix picks the cell's type and is dropped from the field name, while key-id
        // gives the row key w1; calc-extra points at sheet 2 of extras.
        Loopback.WriteSheet(feeds, "book", 3,
            Row("name", "sword", "key-id", "w1", "int-level", "7", "bool-sold", "Sí", "bool-rare", "VERDADERO", "bool-used", "no",
                "date-start", "05/03/2020 14:30:00", "float-speed", "1.5", "list-tags", "a, b", "list-empty", "",
                "listfloat-weights", "1,2.5", "matrixfloat-grid", "[1,2],[3,4]", "listint-counts", "1,2.5",
                "calc-extra", "extras,2", "ignorefield-note", "skip me"));
        Loopback.WriteSheet(feeds, "extras", 2, Row("code", "", "label", "first"), Row("date-day", "05/03/2020 14:30:00"));

        var rows = GenericParser.ParseSheetToObject("book", 3);
        object row = rows.@get("w1");
        Assert.Equal("sword", Reflect.field(row, "name"));
        Assert.Equal(7, Reflect.field(row, "level"));
        // Booleans accept Sí and VERDADERO as true and no as false.
        Assert.Equal(true, Reflect.field(row, "sold"));
        Assert.Equal(true, Reflect.field(row, "rare"));
        Assert.Equal(false, Reflect.field(row, "used"));
        // The date is read day first, as 5 March 2020, in local time, and is stored as Unix
        // seconds.
        Assert.Equal((int)new DateTimeOffset(new DateTime(2020, 3, 5, 14, 30, 0, DateTimeKind.Local)).ToUnixTimeSeconds(), Reflect.field(row, "start"));
        Assert.Equal(1.5, Reflect.field(row, "speed"));
        Assert.Equal(new object[] { "a", "b" }, ((Array<object>)Reflect.field(row, "tags")).ToArray());
        // An empty list cell leaves no field at all.
        Assert.False(Reflect.hasField(row, "empty"));
        Assert.Equal(new double?[] { 1, 2.5 }, ((Array<double?>)Reflect.field(row, "weights")).ToArray());
        var grid = (Array<object>)Reflect.field(row, "grid");
        Assert.Equal(new double?[] { 3, 4 }, ((Array<double?>)grid[1]).ToArray());
        // A listint cell with a fraction yields an object array of doubles, 1.0 and 2.5, not ints.
        Assert.Equal(new object[] { 1.0, 2.5 }, ((Array<object>)Reflect.field(row, "counts")).ToArray());
        Assert.False(Reflect.hasField(row, "note"));
        Assert.False(Reflect.hasField(row, "ignorefield-note"));

        // calc-extra becomes a map of the extras rows, keyed like the JSON that ParseSheetToString
        // renders below.
        var extra = (haxe.ds.StringMap)Reflect.field(row, "extra");
        Assert.Equal("first", Reflect.field(extra.@get("first"), "label"));

        JObject json = JObject.Parse(GenericParser.ParseSheetToString("extras", 2));
        Assert.Equal("first", (string)json["first"]["label"]);
        Assert.NotNull(json[""]["day"]);
        // Task.Run with Wait(5000) bounds the fetch at five seconds, and the parser's exception
        // comes back wrapped in AggregateException.
        Assert.Throws<AggregateException>(() => System.Threading.Tasks.Task.Run(() => GenericParser.ParseSheetToObject("missing", 1)).Wait(5000));
    }

    [Fact]
    public void GachaSheetsBecomeCategoriesAndGachas()
    {
        string feeds = Loopback.ServeFeeds();
        // Sheet 2 holds the categories and sheet 1 the gachas, which are grouped by roulettename.
        Loopback.WriteSheet(feeds, "gacha", 2,
            Row("category", "gold", "type", "resource", "json", "{}"),
            Row("category", "gold", "type", "resource", "json", "[]"));
        Loopback.WriteSheet(feeds, "gacha", 1,
            Row("name", "box", "weight", "10", "forcetotal", "2", "forcetotalcolumns", "1,2", "roulettename", "daily",
                "prize1", "gold", "qty1", "5", "forceqty1", "1", "probability1", "0.5", "hightlight1", "Yes",
                "prize2", "gems", "qty2", "1", "forceqty2", "", "hightlight2", "yes",
                "prize3", "empty", "qty3", "9", "forceqty3", "", "hightlight3", "Yes"),
            Row("name", "crate", "weight", "x", "forcetotal", "", "forcetotalcolumns", "", "roulettename", "daily"));

        JObject all = JObject.Parse(GachaParser.ParseExcelToJsonString("gacha", null, null));
        Assert.Equal(2, ((JArray)all["categories"]["gold"]).Count);
        Assert.Equal("[]", (string)all["categories"]["gold"][1]["json"]);

        // box has weight 10, columns 1 and 2, and two prizes, since prize3 is named empty and
        // dropped; prize1 keeps probability 0.5 and reads Yes as true, while prize2 gets 1.0 and
        // its lowercase yes reads as false.
        JToken box = all["gachas"]["daily"][0];
        Assert.Equal("box", (string)box["id"]);
        Assert.Equal(10, (int)box["weight"]);
        Assert.Equal(new[] { 1, 2 }, box["force_total_columns"].ToObject<int[]>());
        Assert.Equal(2, ((JArray)box["prizes"]).Count);
        Assert.Equal(0.5, (double)box["prizes"][0]["probability"]);
        Assert.True((bool)box["prizes"][0]["hightlight"]);
        Assert.Equal(1.0, (double)box["prizes"][1]["probability"]);
        Assert.False((bool)box["prizes"][1]["hightlight"]);
        JToken crate = all["gachas"]["daily"][1];
        // A non-numeric weight becomes 0, and empty columns become an empty array.
        Assert.Equal(0, (int)crate["weight"]);
        Assert.Empty((JArray)crate["force_total_columns"]);

        // The Std entry point gives the same JSON, and 7 as the last argument makes
        // ParseExcelToJsonString throw.
        Assert.Equal(all.ToString(), JObject.Parse(GachaParser.ParseExcelGachasStd("gacha", 5)).ToString());
        Assert.Throws<HaxeException>(() => GachaParser.ParseExcelToJsonString("gacha", null, 7));
    }

    [Fact]
    public void ChestsAndCategoriesAreBuiltFromDefinitions()
    {
        var prize = Obj("category", "gold", "qty", 5, "force_qty", "1", "probability", 0.5, "hightlight", true);
        var chest = new Chest(Obj("id", "box", "weight", 3, "force_total", 1,
            "force_total_columns", new Array<int>(new[] { 2 }), "prizes", new Array<object>(new object[] { prize })));
        Assert.Equal("box", chest.id);
        // force_total_columns is stored as force_qty_columns, and each prize becomes a PrizeChest.
        Assert.Equal(2, chest.force_qty_columns[0]);
        var slot = (PrizeChest)chest.prizes[0];
        Assert.Equal("gold", slot.category);
        Assert.Equal(5, slot.qty);
        Assert.True(slot.hightlight);

        // Without force_total_columns the list is empty, but a chest without prizes throws.
        Assert.Equal(0, new Chest(Obj("id", "c", "prizes", new Array<object>())).force_qty_columns.length);
        Assert.ThrowsAny<Exception>(() => new Chest(Obj("id", "c")));

        var category = new Category(new Array<object>(new object[]
        {
            Obj("type", "a", "json", "1"), Obj("type", "b", "json", "2"), Obj("type", "c", "json", "1"), Obj("type", "d", "json", "3"),
        }));
        // Every prize whose json is 1 is removed, a and c here, and the rest keep their order, so
        // GetRandomPrize picks from b and d.
        category.RemoveJsonFromPrizes("1");
        Assert.Equal(new[] { "b", "d" }, System.Array.ConvertAll(category.prizes.ToArray(), p => ((PrizeCategory)p).type));
        Assert.Contains(category.GetRandomPrize().type, new[] { "b", "d" });
    }

    [Fact]
    public void RecordsAndIteratorsAnswerTheDynamicAccessors()
    {
        var record = new OperationRecord();
        Reflect.setField(record, "message", "done");
        Reflect.setField(record, "success", true);
        // The value 12.7 goes into the int field time as 12.
        Runtime.setField_f(record, "time", 1291635725, 12.7);
        Assert.Equal(12, record.time);
        Assert.Equal("done", Reflect.field(record, "message"));
        Assert.Equal(true, Reflect.field(record, "success"));
        // fields lists all four declared fields, errorCode included even though it was never set.
        Assert.Equal(new object[] { "errorCode", "message", "success", "time" }, Reflect.fields(record).ToArray());

        var iterator = new haxe.root._Array.ArrayIterator(new global::Array(new object[] { 1, "two" }));
        var seen = new List<object>();
        while (iterator.hasNext()) seen.Add(iterator.next());
        Assert.Equal(new object[] { 1, "two" }, seen);
        // The iterator exposes its length as the field len, and hasNext called by name after the
        // last item returns false.
        Assert.Equal(2, Reflect.field(iterator, "len"));
        Assert.Equal(false, Runtime.callField(iterator, "hasNext", 407283053, null));
    }

    public class Holder
    {
        public global::Array values;
    }

    [Fact]
    public void HaxeArraysGoThroughJson()
    {
        var converter = new HaxeConverter();
        // HaxeConverter writes the Haxe array as a plain JSON array, nulls included.
        string json = JsonConvert.SerializeObject(new Holder { values = new global::Array(new object[] { 1, "a", null }) }, converter);
        Assert.Equal("{\"values\":[1,\"a\",null]}", json);
        var back = JsonConvert.DeserializeObject<Holder>(json, converter);
        Assert.Equal(3, back.values.length);
        // Json.NET reads JSON integers as long, so the first value comes back as 1L.
        Assert.Equal(1L, back.values[0]);
        Assert.Equal("a", back.values[1]);
    }

    [Fact]
    public void BuildReferencesBootsTheRuntime()
    {
        BuildReferences.Main();
        Assert.True(cs.Boot.initialized);
    }
}
