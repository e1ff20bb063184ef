/*
 * Base for changes applied to a Stat. Each carries a target stat type, a numeric value, an ID, the
 * layer it affects, and a permanent flag; Stat.AddModifier applies permanent modifiers once
 * without storing them.
 */
using UnityEngine;

namespace Zaltanix.RPG.Stats
{
    public abstract class StatModifier
    {
        /// <summary>
        /// Shared instance returned by StatModifierFactory.Parse when the text does not parse; it
        /// changes nothing.
        /// </summary>
        public static StatModifier NullModifier = new NullModifier();

        public StatType type { get; private set; }

        protected float value;
        public float GetValue() => value;

        public string ID { get; private set; }

        public EStatValueType valueType { get; private set; }

        public bool IsPermanent { get; private set; }

        /// <summary>
        /// The internal constructor limits subclasses to this assembly; valueType defaults to the
        /// modified layer.
        /// </summary>
        internal StatModifier(StatType type, string id, float value, bool permanent, EStatValueType valueType = EStatValueType.Modified)
        {
            this.type = type;
            this.value = value;
            ID = id;
            this.valueType = valueType;
            IsPermanent = permanent;
        }


        public abstract void ApplyTo(Stat stat);
        public abstract void UnApplyFrom(Stat stat);
    }
}
