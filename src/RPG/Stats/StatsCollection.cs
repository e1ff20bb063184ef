/*
 * Keeps at most one stat per StatType and routes each modifier to the stat whose type matches the
 * modifier's type. Lookups for a missing type return Stat.NullStat instead of null, while modifier
 * calls for a missing type do nothing. Enumeration yields the stored stats.
 */
using UnityEngine;

namespace Zaltanix.RPG.Stats
{
    using System.Collections;
    using System.Collections.Generic;

    using Zenject;

    public class StatsCollection : IEnumerable<IStat>
    {
        private Dictionary<StatType, IStat> stats;
        public StatsCollection(params IStat[] stats)
            : this(new List<IStat>(stats))
        { }

        /// <summary>
        /// Dictionary.Add throws if two stats share a type here, whereas AddStat replaces the
        /// existing one.
        /// </summary>
        public StatsCollection(List<IStat> stats)
        {
            this.stats = new Dictionary<StatType, IStat>();
            foreach (var item in stats)
            {
                this.stats.Add(item.Type, item);
            }
        }

        public void AddStats(params IStat[] stats)
        {
            foreach (var item in stats)
            {
                AddStat(item);
            }
        }

        /// <summary>
        /// Replaces any stat of the same type; the old stat keeps its own state but leaves the
        /// collection.
        /// </summary>
        public void AddStat(IStat stat)
        {
            if (!this.stats.ContainsKey(stat.Type))
            {
                this.stats.Add(stat.Type, stat);
            }
            else
            {
                this.stats[stat.Type] = stat;
            }
        }

        /// <summary>
        /// TryGetValue sets stat to null on a miss, so the fallback is assigned again afterwards.
        /// </summary>
        public IStat GetStat(StatType statType)
        {
            IStat stat = Stat.NullStat;
            if (!this.stats.TryGetValue(statType, out stat)) stat = Stat.NullStat;

            return stat;
        }

        public bool HasStat(StatType statType)
        {
            if (this.stats.ContainsKey(statType))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// A modifier whose type has no stat is dropped silently, so the NullModifier (type NONE)
        /// is ignored unless a NONE stat was added.
        /// </summary>
        public void AddModifier(StatModifier modifier)
        {
            IStat stat = null;
            if (this.stats.TryGetValue(modifier.type, out stat))
            {
                stat.AddModifier(modifier);
            }
        }

        public void AddModifierList(IEnumerable<StatModifier> modifiers)
        {
            foreach (var modifier in modifiers)
            {
                AddModifier(modifier);
            }
        }

        public void RemoveModifier(StatModifier modifier)
        {
            IStat stat = null;
            if (this.stats.TryGetValue(modifier.type, out stat))
            {
                stat.DeleteModifier(modifier);
            }
        }

        public void RemoveModifierList(IEnumerable<StatModifier> modifiers)
        {
            foreach (var item in modifiers)
            {
                RemoveModifier(item);
            }
        }

        /// <summary>
        /// The cast selects the IEnumerable overload instead of calling this params overload again.
        /// </summary>
        public void RemoveModifierList(params StatModifier[] stats)
        {
            RemoveModifierList((IEnumerable<StatModifier>)stats);
        }

        /// <summary>
        /// Goes through GetStat, so for a missing type the call reaches Stat.NullStat.
        /// </summary>
        public void ClearModifiersOfStat(StatType type)
        {
            GetStat(type).ClearModifiers();
        }

        /// <summary>
        /// Removes the stats from the collection only; the stat objects keep their modifiers and
        /// values.
        /// </summary>
        public void Clear()
        {
            stats.Clear();
        }

        public IEnumerator<IStat> GetEnumerator()
        {
            return this.stats.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.stats.Values.GetEnumerator();
        }
    }
}
