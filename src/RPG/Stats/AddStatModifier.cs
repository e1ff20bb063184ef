/*
 * Applying adds value to the chosen layer through Stat.InternalSetValue. Undoing subtracts value
 * from whatever the layer then holds. For example, 10 with value 5 becomes 15, and undoing it
 * gives 10 again.
 */
namespace Zaltanix.RPG.Stats
{
    /// <summary>
    /// Adds its value to its layer.
    /// </summary>
    internal class AddStatModifier : StatModifier
    {
        internal AddStatModifier(StatType type, string id, float value, bool permanent, EStatValueType valueType = EStatValueType.Modified)
            : base(type, id, value, permanent, valueType)
        { }

        public override void ApplyTo(Stat stat)
        {
            stat.InternalSetValue(valueType, stat.GetValue(valueType) + value);
        }

        public override void UnApplyFrom(Stat stat)
        {
            stat.InternalSetValue(valueType, stat.GetValue(valueType) - value);
        }
    }
}
