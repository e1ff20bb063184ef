/*
 * Applying multiplies the layer by value. Undoing divides the layer's current value by it, so 10
 * with value 1.5 becomes 15 and then 10 again. Order matters when adds share the layer: 10, plus
 * 5, times 2 gives 30. Undoing the add first leaves 25, and then 12.5.
 */
namespace Zaltanix.RPG.Stats
{
    /// <summary>
    /// Multiplies its layer by its value; undoing divides it again.
    /// </summary>
    internal class MultiplyStatModifier : StatModifier
    {
        internal MultiplyStatModifier(StatType type, string id, float value, bool permanent, EStatValueType valueType = EStatValueType.Modified)
            : base(type, id, value, permanent, valueType)
        { }

        public override void ApplyTo(Stat stat)
        {
            stat.InternalSetValue(valueType, stat.GetValue(valueType) * value);
        }

        public override void UnApplyFrom(Stat stat)
        {
            stat.InternalSetValue(valueType, stat.GetValue(valueType) / value);
        }
    }
}
