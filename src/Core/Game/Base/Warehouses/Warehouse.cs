/*
 * Keeps models in a dictionary by id and lists those registered since the last resolve.
 * ResolvePending reaches only those new models, while ResolveAllReferences reaches all of them and
 * empties that list.
 */
using System.Collections;
using System.Collections.Generic;

namespace Zaltanix.Core.Game.Base.Warehouses
{
    /// <summary>
    /// Models kept by id in registration order. Registering an id again replaces its model.
    /// </summary>
    public class Warehouse<T> : IWarehouse<T> where T : class
    {
        private readonly Dictionary<string, T> _models = new Dictionary<string, T>();
        private readonly List<T> _pending = new List<T>();

        public T Find(string id)
        {
            T model;
            // A null id gives null instead of letting TryGetValue throw.
            return id != null && _models.TryGetValue(id, out model) ? model : null;
        }

        public void Register(string id, T model)
        {
            _models[id] = model;
            _pending.Add(model);
        }

        public void Unregister(string id)
        {
            // An unknown or null id finds nothing, and the call does nothing.
            T model = Find(id);
            if (model != null)
            {
                _models.Remove(id);
                _pending.Remove(model);
            }
        }

        public void Clear()
        {
            _models.Clear();
            _pending.Clear();
        }

        public void ResolvePending()
        {
            // The list is copied and cleared before resolving, so a model registered while
            // references resolve waits for the next call.
            List<T> pending = new List<T>(_pending);
            _pending.Clear();
            Resolve(pending);
        }

        public void ResolveAllReferences()
        {
            // Every model is resolved next, so none stays pending.
            _pending.Clear();
            Resolve(_models.Values);
        }

        private static void Resolve(IEnumerable<T> models)
        {
            foreach (T model in models)
            {
                IReferencesResolvable resolvable = model as IReferencesResolvable;
                if (resolvable != null)
                {
                    resolvable.ResolveReferences();
                }
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _models.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
