namespace Zaltanix.RPG.Stats
{
    /// <summary>
    /// Adds its value as a percentage of its layer; undoing takes back what the last apply added.
    /// </summary>
    internal class PercentageStatModifier : StatModifier
    {
        private float _added;

        internal PercentageStatModifier(StatType type, string id, float value, bool permanent, EStatValueType valueType = EStatValueType.Modified)
            : base(type, id, value, permanent, valueType)
        { }

        protected virtual float Amount(float layer)
        {
            return layer * value / 100f;
        }

        public override void ApplyTo(Stat stat)
        {
            float layer = stat.GetValue(valueType);
            _added = Amount(layer);
            stat.InternalSetValue(valueType, layer + _added);
        }

        public override void UnApplyFrom(Stat stat)
        {
            stat.InternalSetValue(valueType, stat.GetValue(valueType) - _added);
            _added = 0;
        }
    }

    /// <summary>
    /// A percentage modifier whose amount is rounded to a whole number.
    /// </summary>
    internal class RoundedPercentageStatModifier : PercentageStatModifier
    {
        internal RoundedPercentageStatModifier(StatType type, string id, float value, bool permanent, EStatValueType valueType = EStatValueType.Modified)
            : base(type, id, value, permanent, valueType)
        { }

        protected override float Amount(float layer)
        {
            return (float)System.Math.Round(base.Amount(layer));
        }
    }
}
