/*
 * Tests for stats built from three layers: a Character base, an Equipped layer that adds equipment
 * modifiers and linkers on top of it, and a Modified layer that adds runtime modifiers on top of
 * Equipped. Modifiers come from StatModifierFactory, either built directly or parsed from text.
 * Other tests cover linkers that feed one stat from another, observing the Modified value through
 * UniRx, and StatsCollection routing modifiers by stat type.
 */
using System;
using System.Collections.Generic;
using UniRx;
using Xunit;
using Zaltanix.RPG.Stats;
using Zaltanix.RPG.Stats.Linking;

public class StatTests
{
    private readonly StatModifierFactory factory = new StatModifierFactory();

    /// <summary>
    /// Reads the layers in order as Character, Equipped, Modified.
    /// </summary>
    private static float[] Layers(IStat stat) => new[]
    {
        stat.GetValue(EStatValueType.Character), stat.GetValue(EStatValueType.Equipped), stat.GetValue(EStatValueType.Modified)
    };

    [Fact]
    public void LayersAreRebuiltWithEachModifierCountedOnce()
    {
        var stat = new Stat(StatType.HP, 100);
        // The ring adds 10 on the Equipped layer. The rage modifier doubles on the default layer,
        // so 100 becomes 110 and then 220.
        StatModifier equipped = factory.CreateAddModifier(StatType.HP, "ring", 10, false, EStatValueType.Equipped);
        StatModifier runtime = factory.CreateMultModifier(StatType.HP, "rage", 2);
        stat.AddModifier(equipped);
        stat.AddModifier(runtime);
        Assert.Equal(new float[] { 100, 110, 220 }, Layers(stat));

        stat.SetValue(EStatValueType.Character, 50);
        // Setting the same base twice still gives 50, 60, 120, so each rebuild applies every
        // modifier once instead of stacking them.
        stat.SetValue(EStatValueType.Character, 50);
        Assert.Equal(new float[] { 50, 60, 120 }, Layers(stat));

        // The modifier made with the flag set to true lifts 120 to 125. After the next SetValue
        // the value is 120 again, so that modifier is not reapplied when the layers are rebuilt.
        stat.AddModifier(factory.CreateAddModifier(StatType.HP, "potion", 5, true));
        Assert.Equal(125, stat.GetCurrentValue());
        stat.SetValue(EStatValueType.Character, 50);
        Assert.Equal(120, stat.GetCurrentValue());

        stat.DeleteModifier(runtime);
        Assert.Equal(60, stat.GetCurrentValue());
        stat.AddModifier(runtime);
        // Clearing one layer removes only the modifiers on that layer: clearing Modified keeps the
        // ring (60), clearing Equipped keeps the rage (100), and clearing with no argument removes
        // all of them.
        stat.ClearModifiers(EStatValueType.Modified);
        Assert.Equal(new float[] { 50, 60, 60 }, Layers(stat));
        stat.AddModifier(runtime);
        stat.ClearModifiers(EStatValueType.Equipped);
        Assert.Equal(new float[] { 50, 50, 100 }, Layers(stat));
        stat.AddModifier(equipped);
        stat.ClearModifiers();
        Assert.Equal(new float[] { 50, 50, 50 }, Layers(stat));
    }

    /// <summary>
    /// Parsing runs under de-DE, where the decimal separator is a comma, yet "*1.5" still gives 50
    /// × 1.5 = 75. "%15" gives 57.5, which becomes 58 when rounding is on, and "-3" gives 47.
    /// </summary>
    [Theory]
    [InlineData("%10", false, 55f)]
    [InlineData("%15", true, 58f)]
    [InlineData("%15", false, 57.5f)]
    [InlineData("*1.5", false, 75f)]
    [InlineData("-3", false, 47f)]
    public void ModifiersAreParsedFromText(string text, bool round, float expected)
    {
        var stat = new Stat(StatType.HP, 50);
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        StatModifier modifier = factory.Parse(text, StatType.HP, false, round, EStatValueType.Equipped);
        System.Globalization.CultureInfo.CurrentCulture = culture;
        Assert.Equal(EStatValueType.Equipped, modifier.valueType);
        stat.AddModifier(modifier);
        Assert.Equal(expected, stat.GetCurrentValue());
        // Deleting the parsed modifier brings the value back to the base of 50.
        stat.DeleteModifier(modifier);
        Assert.Equal(50, stat.GetCurrentValue());
    }

    [Fact]
    public void TextThatDoesNotParseGivesTheNullModifier()
    {
        // Text that does not parse returns the shared NullModifier, whose type is NONE.
        StatModifier modifier = factory.Parse("lots", StatType.HP, false);
        Assert.Same(StatModifier.NullModifier, modifier);
        Assert.Equal(StatType.NONE, modifier.type);
        // Sub modifiers hold the negated amount: 5 is stored as -5 and 0.2 as -0.2.
        Assert.Equal(-5, factory.CreateSubModifier(StatType.HP, "x", 5).GetValue());
        Assert.Equal(-0.2f, factory.CreateSubMultModifier(StatType.HP, "x", 0.2f).GetValue());
    }

    [Fact]
    public void ALinkerFeedsOneStatFromAnother()
    {
        var strength = new Stat(StatType.MAX_HP, 55);
        var hp = new Stat(StatType.HP, 100);
        var linker = new RatioBasedLinker(strength, 0.5f);
        hp.AddLinker(linker);
        // 55 × 0.5 = 27.5 is added to 100, and the result reads 127, so the fraction is dropped.
        Assert.Equal(127, hp.GetCurrentValue());
        hp.RemoveLinker(linker);
        Assert.Equal(100, hp.GetCurrentValue());
        hp.AddLinker(linker);
        hp.AddLinker(new RatioBasedLinker(strength, 1f));
        // ClearLinkers removes both linkers at once.
        hp.ClearLinkers();
        Assert.Equal(100, hp.GetCurrentValue());

        var equipped = new RatioBasedLinker(strength, 0.5f, EStatValueType.Equipped);
        hp.AddLinker(equipped);
        StatModifier ring = factory.CreateAddModifier(StatType.HP, "ring", 1, false, EStatValueType.Equipped);
        hp.AddModifier(ring);
        hp.DeleteModifier(ring);
        // Adding and then deleting a modifier rebuilds the layers, yet the Equipped linker's 27 is
        // kept in both Equipped and Modified.
        Assert.Equal(new float[] { 100, 127, 127 }, Layers(hp));
        hp.ClearLinkers();
        Assert.Equal(100, hp.GetValue(EStatValueType.Equipped));
    }

    [Fact]
    public void TheModifiedValueCanBeObserved()
    {
        var stat = new Stat(StatType.HP, 100);
        var changes = new List<float>();
        var high = new List<float>();
        var drops = new List<float>();
        // The change stream gives the current 100 first and then every change. The stat itself is
        // an observable of the Modified value, and OnValueDecreased emits only the drops.
        stat.SubscribeOnValueChange().Subscribe(changes.Add);
        stat.Where(v => v > 150).Subscribe(high.Add);
        stat.OnValueDecreased().Subscribe(drops.Add);

        stat.AddModifier(factory.CreateMultModifier(StatType.HP, "x", 2));
        stat.SubstractFromModifiedValue(120);
        stat.AddToModifiedValue(10);
        stat.SetModifiedValue(60);
        // Doubling gives 200, subtracting 120 gives 80, adding 10 gives 90, and setting gives 60,
        // so only 200 passes the filter and the drops are 80 and 60.
        Assert.Equal(new float[] { 100, 200, 80, 90, 60 }, changes);
        Assert.Equal(new float[] { 200 }, high);
        Assert.Equal(new float[] { 80, 60 }, drops);
    }

    [Fact]
    public void ACollectionRoutesModifiersToTheStatOfTheirType()
    {
        var hp = new Stat(StatType.HP, 10);
        // Two stats of the same type throw in the constructor. AddStat with an existing type
        // instead replaces the stat.
        Assert.Throws<ArgumentException>(() => new StatsCollection(hp, new Stat(StatType.HP, 1)));
        var stats = new StatsCollection(hp);
        // A missing type gives the shared NullStat, whose value is 0.
        Assert.Same(Stat.NullStat, stats.GetStat(StatType.MAX_HP));
        Assert.Equal(0, stats.GetStat(StatType.MAX_HP).GetCurrentValue());

        var maxHp = new Stat(StatType.MAX_HP, 20);
        stats.AddStat(maxHp);
        var replacement = new Stat(StatType.MAX_HP, 30);
        stats.AddStat(replacement);
        Assert.Same(replacement, stats.GetStat(StatType.MAX_HP));

        StatModifier plus = factory.CreateAddModifier(StatType.HP, "a", 5);
        StatModifier times = factory.CreateMultModifier(StatType.MAX_HP, "b", 2);
        // Each modifier reaches the stat of its own type: 10 + 5 = 15 and 30 × 2 = 60. The
        // NONE-typed modifier matches no stat and raises no error.
        stats.AddModifierList(new[] { plus, times, factory.CreateAddModifier(StatType.NONE, "c", 1) });
        Assert.Equal(15, hp.GetCurrentValue());
        Assert.Equal(60, replacement.GetCurrentValue());
        stats.RemoveModifierList(plus);
        Assert.Equal(10, hp.GetCurrentValue());
        stats.ClearModifiersOfStat(StatType.MAX_HP);
        Assert.Equal(30, replacement.GetCurrentValue());
        // The collection enumerates one stat per type, so the replaced MAX_HP stat is not counted.
        Assert.Equal(2, new List<IStat>(stats).Count);
    }
}
