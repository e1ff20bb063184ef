// Replacement for the reactive library's parts the project calls (UniRx): ReactiveProperty<T>,
// its own IObservable<T>, and the Where, AsObservable and Subscribe(Action<T>) operators.
using System;
using System.Collections.Generic;

namespace UniRx
{
    public interface IObservable<T>
    {
        IDisposable Subscribe(Action<T> onNext);
    }

    /// <summary>Pushes its current value to each new subscriber, then each change of value.</summary>
    public class ReactiveProperty<T> : IObservable<T>
    {
        /// <summary>
        /// Observers receive only values. Unlike UniRx, there is no error or completion signal
        /// here, and the property cannot be disposed to complete its subscribers.
        /// </summary>
        private readonly List<Action<T>> _observers = new List<Action<T>>();
        private T _value;

        public ReactiveProperty() { }

        public ReactiveProperty(T initialValue)
        {
            _value = initialValue;
        }

        public T Value
        {
            get => _value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(_value, value)) return;
                _value = value;
                foreach (Action<T> observer in _observers.ToArray()) observer(value);
            }
        }

        public IDisposable Subscribe(Action<T> onNext)
        {
            _observers.Add(onNext);
            onNext(_value);
            return new Subscription(() => _observers.Remove(onNext));
        }

        public override string ToString() => _value == null ? "null" : _value.ToString();
    }

    public static class Observable
    {
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) =>
            new Operator<T>(onNext => source.Subscribe(x => { if (predicate(x)) onNext(x); }));

        public static IObservable<T> AsObservable<T>(this IObservable<T> source) => new Operator<T>(source.Subscribe);

        private class Operator<T> : IObservable<T>
        {
            private readonly Func<Action<T>, IDisposable> _subscribe;
            public Operator(Func<Action<T>, IDisposable> subscribe) { _subscribe = subscribe; }
            public IDisposable Subscribe(Action<T> onNext) => _subscribe(onNext);
        }
    }

    internal class Subscription : IDisposable
    {
        private Action _dispose;
        public Subscription(Action dispose) { _dispose = dispose; }

        public void Dispose()
        {
            _dispose?.Invoke();
            _dispose = null;
        }
    }
}
