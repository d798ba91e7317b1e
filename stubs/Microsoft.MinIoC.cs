// Stand-in for the Microsoft.MinIoC container: the members this program calls. Resolve builds the
// type from its registered factory, or gives the default for a type that nothing registered.
using System;
using System.Collections.Concurrent;

namespace Microsoft.MinIoC
{
    public class Container
    {
        private readonly ConcurrentDictionary<Type, Func<object>> _factories = new ConcurrentDictionary<Type, Func<object>>();

        public void Register<T>(Func<T> factory) => _factories[typeof(T)] = () => factory();

        public T Resolve<T>() => _factories.TryGetValue(typeof(T), out Func<object> factory) ? (T)factory() : default(T);
    }
}
