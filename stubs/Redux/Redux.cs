/*
 * Stand-in for the Redux.NET package, which NuGet does not serve here: one store that runs each
 * dispatched action through its middlewares in the order given, then through the reducer, and then
 * tells every subscriber the new state. A new subscriber gets the current state at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Redux
{
    public interface IAction
    {
    }

    public delegate IAction Dispatcher(IAction action);

    public delegate TState Reducer<TState>(TState state, IAction action);

    public delegate Func<Dispatcher, Dispatcher> Middleware<TState>(IStore<TState> store);

    public interface IStore<TState> : IObservable<TState>
    {
        IAction Dispatch(IAction action);

        TState GetState();
    }

    public class Store<TState> : IStore<TState>
    {
        private readonly object _syncRoot = new();
        private readonly Reducer<TState> _reducer;
        private readonly Dispatcher _dispatcher;
        private readonly List<IObserver<TState>> _observers = new();
        private TState _state;

        public Store(Reducer<TState> reducer, TState initialState, params Middleware<TState>[] middlewares)
        {
            _reducer = reducer;
            _state = initialState;
            // Wrapping from the last middleware outwards leaves the first one outermost, so it sees
            // each action first.
            Dispatcher dispatcher = ReduceAndNotify;
            foreach (var middleware in middlewares.Reverse())
            {
                dispatcher = middleware(this)(dispatcher);
            }
            _dispatcher = dispatcher;
        }

        public IAction Dispatch(IAction action) => _dispatcher(action);

        public TState GetState()
        {
            lock (_syncRoot)
            {
                return _state;
            }
        }

        public IDisposable Subscribe(IObserver<TState> observer)
        {
            lock (_syncRoot)
            {
                _observers.Add(observer);
            }
            observer.OnNext(GetState());
            return new Subscription(() =>
            {
                lock (_syncRoot)
                {
                    _observers.Remove(observer);
                }
            });
        }

        private IAction ReduceAndNotify(IAction action)
        {
            TState state;
            IObserver<TState>[] observers;
            lock (_syncRoot)
            {
                _state = _reducer(_state, action);
                state = _state;
                observers = _observers.ToArray();
            }
            foreach (var observer in observers)
            {
                observer.OnNext(state);
            }
            return action;
        }

        private sealed class Subscription : IDisposable
        {
            private Action? _unsubscribe;

            public Subscription(Action unsubscribe) => _unsubscribe = unsubscribe;

            public void Dispose()
            {
                _unsubscribe?.Invoke();
                _unsubscribe = null;
            }
        }
    }
}
