/*
 * Holds one game stat as three stacked float layers: the character value, the equipped value built
 * from it, and a reactive modified value built from the equipped one. Modifiers and linkers are
 * kept in separate lists for the equipped and modified layers. Changing a layer through SetValue,
 * AddValue, SubstractValue or the modifier calls rebuilds the layers above it by replaying their
 * stored modifiers and linkers in list order. Observers follow the modified layer through UniRx
 * streams, which fire whenever its value changes.
 */
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.RPG.Stats.Linking;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace Zaltanix.RPG.Stats
{
    public sealed class Stat : IStat, IStatLinkable
    {
        public static readonly IStat NullStat = new NullStat();

        public StatType Type { get; private set; }

        /// <summary>
        /// Bottom layer; every rebuild of the equipped layer starts from this value.
        /// </summary>
        protected float characterValue;
        protected float equippedValue;
        /// <summary>
        /// Only this layer is reactive, and streams handed out by Where, SubscribeOnValueChange and
        /// OnValueDecreased stay attached to this one instance.
        /// </summary>
        protected ReactiveProperty<float> modifiedValue;

        /// <summary>
        /// Non-permanent modifiers and linkers replayed on each rebuild of their layer; there is no
        /// list for the character layer.
        /// </summary>
        private List<StatModifier> equippedModifiers;
        private List<StatLinker> equippedLinkers;

        private List<StatModifier> modifiers;
        private List<StatLinker> linkers;

        /// <summary>
        /// Previous value seen by the OnValueDecreased filter; it is updated only while that filter
        /// runs.
        /// </summary>
        internal float lastValue { get; private set; }

        public Stat(StatType type, float baseValue)
        {
            Type = type;

            characterValue = baseValue;
            equippedValue = baseValue;
            lastValue = baseValue;
            modifiedValue = new ReactiveProperty<float>(baseValue);

            equippedModifiers = new List<StatModifier>();
            equippedLinkers = new List<StatLinker>();

            modifiers = new List<StatModifier>();
            linkers = new List<StatLinker>();
        }

        /// <summary>
        /// Any value outside the three handled cases returns 0.
        /// </summary>
        public float GetValue(EStatValueType valueType)
        {
            switch (valueType)
            {
                case EStatValueType.Character:
                    return characterValue;
                case EStatValueType.Equipped:
                    return equippedValue;
                case EStatValueType.Modified:
                    return modifiedValue.Value;
            }

            return 0;
        }

        [Obsolete("Use GetValue instead with the appropiate type")]
        public float GetBaseValue() => equippedValue;
        public float GetCurrentValue() => modifiedValue.Value;


        /// <summary>
        /// Writes one layer without rebuilding the layers above. Linkers such as RatioBasedLinker
        /// call it while applying themselves during rebuilds.
        /// </summary>
        internal void InternalSetValue(EStatValueType valueType, float value)
        {
            switch (valueType)
            {
                case EStatValueType.Character:
                    characterValue = value;
                    break;
                case EStatValueType.Equipped:
                    equippedValue = value;
                    break;
                case EStatValueType.Modified:
                    modifiedValue.Value = value;
                    break;
            }
        }

        /// <summary>
        /// A Character change rebuilds the equipped and modified layers, and an Equipped change
        /// rebuilds the modified layer. A Modified change rebuilds nothing, so it lasts only until
        /// the next rebuild from below overwrites it.
        /// </summary>
        public void SetValue(EStatValueType valueType, float value)
        {
            InternalSetValue(valueType, value);
            CalculateValue(valueType);
        }

        public void AddValue(EStatValueType valueType, float value)
        {
            InternalSetValue(valueType, GetValue(valueType) + value);
            CalculateValue(valueType);
        }

        public void SubstractValue(EStatValueType valueType, float value)
        {
            InternalSetValue(valueType, GetValue(valueType) - value);
            CalculateValue(valueType);
        }

        /// <summary>
        /// These three write the modified layer directly with no rebuild, so the change is lost the
        /// next time a lower layer triggers a rebuild.
        /// </summary>
        public void AddToModifiedValue(float value)
        {
            modifiedValue.Value += value;
        }

        public void SubstractFromModifiedValue(float value)
        {
            modifiedValue.Value -= value;
        }

        public void SetModifiedValue(float value)
        {
            modifiedValue.Value = value;
        }

        #region ModifierLocigDeprecated

        /// <summary>
        ///  We need to recalculate the entire chain of values 
        /// </summary>
        private void CalculateEquippedValue()
        {
            // The rebuild starts from characterValue, so any earlier direct write to the equipped
            // layer is discarded.
            equippedValue = characterValue;
            ApplyModifiers(equippedModifiers);
            ApplyLinkers(equippedLinkers);

            // The modified layer sits on top of the equipped one, so it must be rebuilt after the
            // equipped layer changes.
            CalculateModifiedValue();
        }

        private void CalculateModifiedValue()
        {
            // Appliers write through this object, so a temporary property seeded with
            // equippedValue takes their intermediate writes without notifying subscribers. Only
            // the final result is written back to the original property. E.g. equipped 100 with a
            // +10 modifier and a linker adding 5 ends at 115, and subscribers see only 115, or
            // nothing if it equals the old value.
            var tmpProp = modifiedValue;
            modifiedValue = new ReactiveProperty<float>(equippedValue);

            ApplyModifiers(modifiers);
            ApplyLinkers(linkers);

            var value = modifiedValue.Value;
            modifiedValue = tmpProp;
            modifiedValue.Value = value;
        }

        /// <summary>
        /// A Modified argument, or any other value, rebuilds nothing.
        /// </summary>
        private void CalculateValue(EStatValueType modifiedValueType)
        {
            switch (modifiedValueType)
            {
                case EStatValueType.Character:
                    CalculateEquippedValue();
                    break;
                case EStatValueType.Equipped:
                    CalculateModifiedValue();
                    break;
            }
        }

        private void ApplyModifiers(List<StatModifier> modifiersToApply)
        {
            for (var i = 0; i < modifiersToApply.Count; i++)
            {
                modifiersToApply[i].ApplyTo(this);
            }
        }

        private void ApplyLinkers(List<StatLinker> linkersToApply)
        {
            for (var i = 0; i < linkersToApply.Count; i++)
            {
                linkersToApply[i].ApplyTo(this);
            }
        }

        #endregion

        #region ModifiersAPI

        /// <summary>
        /// The modifier is applied once immediately, and a non-permanent one is also stored. For an
        /// Equipped modifier, the following CalculateValue rebuilds the modified layer on top of
        /// the changed equipped value; for a Modified one it does nothing. A permanent modifier
        /// lives only in the value it changed and is not replayed by later rebuilds of its own
        /// layer.
        /// </summary>
        public void AddModifier(StatModifier modifier)
        {
            if (modifier.IsNull())
            {
                Debug.LogError("#Stats# Received modifier is null");
                return;
            }

            // We need to apply the value at the moment
            modifier.ApplyTo(this);

            // We also need to store in a list
            if (!modifier.IsPermanent)
            {
                GetModifiers(modifier.valueType).Add(modifier);
            }

            CalculateValue(modifier.valueType);
        }

        /// <summary>
        /// Only the equipped and modified layers have lists; any other value returns null.
        /// </summary>
        private List<StatModifier> GetModifiers(EStatValueType modifiedValueType)
        {
            switch (modifiedValueType)
            {
                case EStatValueType.Equipped:
                    return equippedModifiers;
                case EStatValueType.Modified:
                    return modifiers;
            }

            return default;
        }


        /// <summary>
        /// Only stored (non-permanent) modifiers are found, so a permanent modifier is not undone
        /// here. A found modifier is unapplied from the current layer value before the layers above
        /// are rebuilt.
        /// </summary>
        public void DeleteModifier(StatModifier modifier)
        {
            var list = GetModifiers(modifier.valueType);
            if (list.Contains(modifier))
            {
                modifier.UnApplyFrom(this);
                list.Remove(modifier);
                CalculateValue(modifier.valueType);
            }
        }

        /// <summary>
        /// Recalculating from the layer beneath rebuilds the cleared layer without its modifiers.
        /// </summary>
        public void ClearModifiers(EStatValueType valueType)
        {
            GetModifiers(valueType).Clear();
            CalculateValue(valueType - 1);
        }

        /// <summary>
        /// Clears both lists and rebuilds from the character layer, so the equipped and modified
        /// values are recomputed with only the stored linkers.
        /// </summary>
        public void ClearModifiers()
        {
            equippedModifiers.Clear();
            modifiers.Clear();
            CalculateValue(EStatValueType.Character);
        }

        #endregion

        #region Linkers
        /// <summary>
        /// The linker goes into the list of the layer its valueType names. It is applied once here
        /// without a rebuild.
        /// </summary>
        public void AddLinker(StatLinker linker)
        {
            if (linker.IsNull())
            {
                Debug.LogError("#Stat# Trying to add a null linker");
                return;
            }

            GetLinkers(linker.valueType).Add(linker);
            linker.ApplyTo(this);
        }

        public void ClearLinkers()
        {
            // Iterates a copy because RemoveLinker edits both lists; each linker is unapplied from
            // the current layer values.
            foreach (var linker in new List<StatLinker>(equippedLinkers.Concat(linkers)))
            {
                RemoveLinker(linker);
            }

            linkers.Clear();
        }

        /// <summary>
        /// Unapplies against the current layer value with no rebuild. Removing an equipped linker
        /// therefore leaves the modified value unchanged until the next rebuild.
        /// </summary>
        public void RemoveLinker(StatLinker linker)
        {
            if (linker.IsNull())
            {
                Debug.LogError("#Stat# Trying to remove a null linker");
                return;
            }

            var list = GetLinkers(linker.valueType);
            if (list.Contains(linker))
            {
                list.Remove(linker);
                linker.UnApplyFrom(this);
            }
        }

        /// <summary>
        /// The character layer has no linker list, so it returns null here.
        /// </summary>
        private List<StatLinker> GetLinkers(EStatValueType modifiedValueType)
        {
            switch (modifiedValueType)
            {
                case EStatValueType.Equipped:
                    return equippedLinkers;
                case EStatValueType.Modified:
                    return linkers;
            }

            return default;
        }
        #endregion

        #region Rx
        /// <summary>
        /// Filters the modified-layer stream; on subscribe, the current value is emitted
        /// immediately if it passes the predicate.
        /// </summary>
        public UniRx.IObservable<float> Where(Func<float, bool> predicate)
        {
            return modifiedValue.Where(predicate);
        }

        public UniRx.IObservable<float> SubscribeOnValueChange()
        {
            return modifiedValue.AsObservable();
        }

        /// <summary>
        /// Passes only values lower than the one before them, and lastValue is a single field
        /// shared by every such subscription. E.g. with lastValue 50, the values 50, 40, 45, 30
        /// pass 40 and 30 only, because 45 is compared against 40.
        /// </summary>
        public UniRx.IObservable<float> OnValueDecreased()
        {
            return modifiedValue.Where(x =>
            {
                if (x < lastValue)
                {
                    lastValue = x;
                    return true;
                }

                lastValue = x;
                return false;
            });
        }

        #endregion
    }
}
