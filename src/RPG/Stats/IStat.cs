/*
 * Declares a stat's contract: reading and writing each EStatValueType layer, adding and removing
 * StatModifier objects, and watching the value through UniRx observables. IStatLinkable declares
 * how StatLinker objects are attached and detached.
 */
using System;
using Zaltanix.RPG.Stats.Linking;

namespace Zaltanix.RPG.Stats
{
    public interface IStat
    {
        StatType Type { get; }

        float GetValue(EStatValueType valueType);
        float GetCurrentValue();
        void SetValue(EStatValueType valueType, float value);
        void AddValue(EStatValueType valueType, float value);
        void SubstractValue(EStatValueType valueType, float value);
        void AddToModifiedValue(float value);
        void SubstractFromModifiedValue(float value);
        void SetModifiedValue(float value);

        void AddModifier(StatModifier modifier);
        void DeleteModifier(StatModifier modifier);
        void ClearModifiers(EStatValueType valueType);
        void ClearModifiers();

        /// <summary>
        /// The type is named in full because, with only System in the usings, a bare IObservable
        /// would mean System's.
        /// </summary>
        UniRx.IObservable<float> Where(Func<float, bool> predicate);
        UniRx.IObservable<float> SubscribeOnValueChange();
        UniRx.IObservable<float> OnValueDecreased();
    }

    public interface IStatLinkable
    {
        void AddLinker(StatLinker linker);
        void RemoveLinker(StatLinker linker);
        void ClearLinkers();
    }
}
