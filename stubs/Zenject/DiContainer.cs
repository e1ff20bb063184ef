// Replacement for the dependency-injection framework (Zenject): bindings, resolution, and injection
// of fields, properties, [Inject] methods and constructors, private members of base classes
// included (fields and properties first, then methods). A missing non-optional binding throws. A
// component bound to be made by the container is added to a new game object.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Parameter)]
    public class InjectAttribute : Attribute
    {
        /// <summary>
        /// The id is a string here, whereas Zenject's inject ids and WithId take any object, so an
        /// id that is not a string cannot be written against this stub.
        /// </summary>
        public string Id { get; set; }
        public bool Optional { get; set; }
    }

    public class InjectOptionalAttribute : InjectAttribute
    {
        public InjectOptionalAttribute()
        {
            Optional = true;
        }
    }

    public interface IInitializable
    {
        void Initialize();
    }

    public interface ITickable
    {
        void Tick();
    }

    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message) { }
    }

    internal class Binding
    {
        public Type Contract;
        public string Id;
        public Type Concrete;
        public object Instance;
        public bool HasInstance;
        public bool Single;
        public bool FromHierarchy;
    }

    /// <summary>The fluent binding: To, WithId, AsSingle, AsTransient, FromInstance.</summary>
    public class ConcreteIdBinderGeneric<TContract>
    {
        private readonly List<Binding> _bindings;

        internal ConcreteIdBinderGeneric(List<Binding> bindings)
        {
            _bindings = bindings;
        }

        public ConcreteIdBinderGeneric<TContract> To<TConcrete>() where TConcrete : TContract => To(typeof(TConcrete));

        public ConcreteIdBinderGeneric<TContract> To(Type concrete) => Each(b => b.Concrete = concrete);

        public ConcreteIdBinderGeneric<TContract> WithId(string id) => Each(b => b.Id = id);

        public ConcreteIdBinderGeneric<TContract> AsSingle() => Each(b => b.Single = true);

        public ConcreteIdBinderGeneric<TContract> AsTransient() => Each(b => b.Single = false);

        public ConcreteIdBinderGeneric<TContract> FromInstance(object instance) => Each(b =>
        {
            b.Instance = instance;
            b.HasInstance = true;
            b.Concrete = instance.GetType();
        });

        /// <summary>The component of the concrete type that a loaded scene holds, found when resolved.</summary>
        public ConcreteIdBinderGeneric<TContract> FromComponentInHierarchy() => Each(b => b.FromHierarchy = true);

        private ConcreteIdBinderGeneric<TContract> Each(Action<Binding> change)
        {
            _bindings.ForEach(change);
            return this;
        }
    }

    public class DiContainer
    {
        private readonly List<Binding> _bindings = new List<Binding>();
        private readonly Dictionary<Type, object> _singletons = new Dictionary<Type, object>();
        private readonly HashSet<Type> _creating = new HashSet<Type>();

        public ConcreteIdBinderGeneric<TContract> Bind<TContract>() => Add<TContract>(typeof(TContract));

        public ConcreteIdBinderGeneric<TContract> BindInstance<TContract>(TContract instance) => Bind<TContract>().FromInstance(instance);

        /// <summary>Binds the type and each of its interfaces to one concrete type.</summary>
        public ConcreteIdBinderGeneric<TConcrete> BindInterfacesAndSelfTo<TConcrete>() =>
            Add<TConcrete>(new[] { typeof(TConcrete) }.Concat(typeof(TConcrete).GetInterfaces()).ToArray());

        public T Resolve<T>() => (T)Resolve(typeof(T), null, false);

        public T ResolveId<T>(string id) => (T)Resolve(typeof(T), id, false);

        public object Resolve(Type contract) => Resolve(contract, null, false);

        /// <summary>One instance for each binding of the contract (without an id).</summary>
        public List<T> ResolveAll<T>() => Matching(typeof(T), null).Select(b => (T)Produce(b)).ToList();

        public T Instantiate<T>(params object[] extraArgs) => (T)Instantiate(typeof(T), extraArgs);

        public object Instantiate(Type concrete, params object[] extraArgs)
        {
            if (_creating.Contains(concrete)) throw new ZenjectException("Circular dependency while creating " + concrete.Name);
            _creating.Add(concrete);
            try
            {
                var args = new List<object>(extraArgs ?? new object[0]);
                object created;
                // A component type is added to a new game object here, unlike Zenject, whose
                // Instantiate refuses MonoBehaviour types and points to its prefab or
                // new-game-object methods instead.
                if (typeof(Component).IsAssignableFrom(concrete))
                {
                    created = new GameObject(concrete.Name).AddComponent(concrete);
                }
                else if (typeof(ScriptableObject).IsAssignableFrom(concrete))
                {
                    created = ScriptableObject.CreateInstance(concrete);
                }
                else
                {
                    ConstructorInfo[] ctors = concrete.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    ConstructorInfo ctor = ctors.FirstOrDefault(c => c.GetCustomAttribute<InjectAttribute>() != null)
                                           ?? ctors.Where(c => c.IsPublic).OrderBy(c => c.GetParameters().Length).FirstOrDefault();
                    if (concrete.IsAbstract || ctor == null) throw new ZenjectException("Unable to create " + concrete.FullName + ": no constructor");
                    created = ctor.Invoke(ctor.GetParameters().Select(p => Argument(p, args)).ToArray());
                }
                InjectMembers(created, args);
                InjectMethods(created, args);
                // Extra arguments that no constructor parameter, field, property or [Inject]
                // method took are dropped without notice here, unlike Zenject, which throws when
                // passed arguments are left unused.
                return created;
            }
            finally
            {
                _creating.Remove(concrete);
            }
        }

        public void Inject(object injectable) => InjectAll(new[] { injectable });

        public void InjectGameObject(GameObject gameObject) => InjectAll(gameObject.GetComponents<MonoBehaviour>());

        /// <summary>All fields and properties of every object first, then the [Inject] methods.</summary>
        public void InjectAll(IEnumerable<object> injectables)
        {
            List<object> all = injectables.ToList();
            foreach (object o in all) InjectMembers(o, new List<object>());
            foreach (object o in all) InjectMethods(o, new List<object>());
        }

        internal object InstantiateContract(Type contract, object[] args)
        {
            Binding binding = Matching(contract, null).FirstOrDefault();
            return Instantiate(binding != null ? binding.Concrete : contract, args);
        }

        private ConcreteIdBinderGeneric<T> Add<T>(params Type[] contracts)
        {
            var added = contracts.Select(c => new Binding { Contract = c, Concrete = typeof(T) }).ToList();
            _bindings.AddRange(added);
            return new ConcreteIdBinderGeneric<T>(added);
        }

        private IEnumerable<Binding> Matching(Type contract, string id) => _bindings.Where(b => b.Contract == contract && b.Id == id);

        private object Resolve(Type contract, string id, bool optional)
        {
            // When several bindings match, the first one added is used, unlike Zenject, whose
            // single-value Resolve throws when more than one binding matches.
            Binding binding = Matching(contract, id).FirstOrDefault();
            if (binding != null) return Produce(binding);
            if (contract == typeof(DiContainer) && id == null) return this;
            if (optional) return null;
            throw new ZenjectException("Unable to resolve '" + contract.FullName + "'" + (id == null ? "" : " with id '" + id + "'") + ": no binding");
        }

        private object Produce(Binding binding)
        {
            if (binding.HasInstance) return binding.Instance;
            if (binding.FromHierarchy)
            {
                return UnityEngine.Object.FindObjectOfType(binding.Concrete) ?? throw new ZenjectException("No " + binding.Concrete.Name + " in the loaded scenes");
            }
            if (!binding.Single) return Instantiate(binding.Concrete);
            if (!_singletons.TryGetValue(binding.Concrete, out object single))
            {
                single = Instantiate(binding.Concrete);
                _singletons[binding.Concrete] = single;
            }
            return single;
        }

        private object Argument(ParameterInfo parameter, List<object> args)
        {
            var inject = parameter.GetCustomAttribute<InjectAttribute>();
            return Value(parameter.ParameterType, inject?.Id, inject != null && inject.Optional || parameter.IsOptional, args);
        }

        private static IEnumerable<Type> Hierarchy(Type type)
        {
            var types = new List<Type>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType) types.Insert(0, t);
            return types;
        }

        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private void InjectMembers(object target, List<object> args)
        {
            foreach (Type t in Hierarchy(target.GetType()))
            {
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    var inject = f.GetCustomAttribute<InjectAttribute>();
                    if (inject != null) f.SetValue(target, Value(f.FieldType, inject.Id, inject.Optional, args) ?? f.GetValue(target));
                }
                foreach (PropertyInfo p in t.GetProperties(Declared))
                {
                    var inject = p.GetCustomAttribute<InjectAttribute>();
                    if (inject != null) p.GetSetMethod(true).Invoke(target, new[] { Value(p.PropertyType, inject.Id, inject.Optional, args) ?? p.GetValue(target) });
                }
            }
        }

        private void InjectMethods(object target, List<object> args)
        {
            foreach (Type t in Hierarchy(target.GetType()))
            {
                foreach (MethodInfo m in t.GetMethods(Declared))
                {
                    if (m.GetCustomAttribute<InjectAttribute>() == null) continue;
                    try
                    {
                        m.Invoke(target, m.GetParameters().Select(p => Argument(p, args)).ToArray());
                    }
                    catch (TargetInvocationException e)
                    {
                        throw e.InnerException;
                    }
                }
            }
        }

        /// <summary>An extra argument of the type, used once, or else what the container resolves.</summary>
        private object Value(Type type, string id, bool optional, List<object> args)
        {
            object extra = args.FirstOrDefault(a => a != null && type.IsInstanceOfType(a));
            if (extra != null)
            {
                args.Remove(extra);
                return extra;
            }
            return Resolve(type, id, optional);
        }
    }
}
