/*
 * Stands in for a missing IStat. Every read answers 0, writes and modifier calls return without
 * effect, and all three observables draw on one ReactiveProperty that stays at 0.
 */
using System;
using UniRx;

namespace Zaltanix.RPG.Stats
{
    /// <summary>
    /// Stands for a missing stat: type NONE, every value 0, and changes or modifiers do nothing.
    /// </summary>
    internal class NullStat : IStat
    {
        /// <summary>
        /// Nothing ever sets this, so subscribers to SubscribeOnValueChange receive its current 0
        /// and nothing after.
        /// </summary>
        private readonly ReactiveProperty<float> _value = new ReactiveProperty<float>(0);

        public StatType Type
        {
            get { return StatType.NONE; }
        }

        public float GetValue(EStatValueType valueType) => 0;
        public float GetCurrentValue() => 0;
        public void SetValue(EStatValueType valueType, float value) { }
        public void AddValue(EStatValueType valueType, float value) { }
        public void SubstractValue(EStatValueType valueType, float value) { }
        public void AddToModifiedValue(float value) { }
        public void SubstractFromModifiedValue(float value) { }
        public void SetModifiedValue(float value) { }

        public void AddModifier(StatModifier modifier) { }
        public void DeleteModifier(StatModifier modifier) { }
        public void ClearModifiers(EStatValueType valueType) { }
        public void ClearModifiers() { }

        /// <summary>
        /// The type is named in full because the usings bring in both System and UniRx, and each
        /// declares an IObservable.
        /// </summary>
        public UniRx.IObservable<float> Where(Func<float, bool> predicate) => _value.Where(predicate);
        public UniRx.IObservable<float> SubscribeOnValueChange() => _value.AsObservable();
        /// <summary>
        /// The predicate always fails, so this stream never emits, not even the initial 0.
        /// </summary>
        public UniRx.IObservable<float> OnValueDecreased() => _value.Where(x => false);
    }
}
