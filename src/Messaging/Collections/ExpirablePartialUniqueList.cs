using System.Collections.Generic;
using zaltanix.coreserver.controllers;

namespace Zaltanix.Kernel.Collections
{
    /// <summary>
    /// A list of unique entries, each marked complete or partial and expiring a set number of
    /// seconds after it was last updated, by the server clock.
    /// </summary>
    public class ExpirablePartialUniqueList<T>
    {
        private class Entry
        {
            public int updated;
            public bool complete;
        }

        private readonly ServerTimeController _serverTime;
        private readonly int _expirationSeconds;
        private readonly Dictionary<T, Entry> _entries = new Dictionary<T, Entry>();

        public ExpirablePartialUniqueList(ServerTimeController serverTime, int expirationSeconds)
        {
            _serverTime = serverTime;
            _expirationSeconds = expirationSeconds;
        }

        /// <summary>
        /// A new entry is partial and counts as updated now; an entry already held is left as it is.
        /// </summary>
        public void Add(T item)
        {
            if (!_entries.ContainsKey(item))
            {
                _entries[item] = new Entry { updated = _serverTime.GetServerTimestamp() };
            }
        }

        public bool Contains(T item)
        {
            return _entries.ContainsKey(item);
        }

        public void SetAsUpdated(T item)
        {
            _entries[item].updated = _serverTime.GetServerTimestamp();
        }

        public void SetAsComplete(T item)
        {
            _entries[item].complete = true;
        }

        public void SetAsPartial(T item)
        {
            _entries[item].complete = false;
        }

        public bool IsComplete(T item)
        {
            Entry entry;
            return _entries.TryGetValue(item, out entry) && entry.complete;
        }

        /// <summary>
        /// True for an entry not updated within the expiration time, or one not held.
        /// </summary>
        public bool IsExpired(T item)
        {
            Entry entry;
            return !_entries.TryGetValue(item, out entry) || _serverTime.GetServerTimestamp() - entry.updated > _expirationSeconds;
        }
    }
}
