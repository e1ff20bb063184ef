/*
 * Placeholder modifier of type NONE with value 0, whose apply and unapply do nothing.
 */
namespace Zaltanix.RPG.Stats
{
    internal class NullModifier : StatModifier
    {
        internal NullModifier() : base(StatType.NONE, "null modifier", 0, false)
        { }

        public override void ApplyTo(Stat stat)
        { }

        public override void UnApplyFrom(Stat stat)
        { }
    }
}
