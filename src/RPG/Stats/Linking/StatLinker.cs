/*
 * Base for objects that add an amount derived from a source stat (Stat) into one value layer
 * (valueType) of another Stat, and later take that amount back out.
 */
using UnityEngine;

namespace Zaltanix.RPG.Stats.Linking
{
    public abstract class StatLinker
    {
        public IStat Stat { get; private set; }
        public EStatValueType valueType { get; private set; }

        public abstract void ApplyTo(Stat statToApply);
        public abstract void UnApplyFrom(Stat statToApply);

        public StatLinker(IStat stat, EStatValueType valueType = EStatValueType.Modified)
        {
            Stat = stat;
            this.valueType = valueType;
        }
    }
}
