/*
 * Stand-in for Prism's container abstraction (Prism.Ioc) over DryIoc, handing on to
 * Microsoft.Extensions.DependencyInjection. A type that was never registered, such as a window or a
 * view model, is created with its constructor's parameters resolved from the container.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        T Resolve<T>();

        object Resolve(Type type);
    }

    public interface IContainerRegistry
    {
        IContainerRegistry RegisterInstance<TInterface>(TInterface instance);

        IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom;

        IContainerRegistry RegisterSingleton<TFrom>(Func<IContainerProvider, object> factoryMethod);

        void RegisterDialog<TView, TViewModel>(string name);
    }

    internal sealed class ContainerExtension : IContainerRegistry, IContainerProvider
    {
        private readonly ServiceCollection _services = new();
        private readonly Dictionary<string, Type> _dialogViewTypes = new();
        private IServiceProvider? _provider;

        public IContainerRegistry RegisterInstance<TInterface>(TInterface instance)
        {
            _services.AddSingleton(typeof(TInterface), instance!);
            return this;
        }

        public IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom
        {
            _services.AddSingleton(typeof(TFrom), typeof(TTo));
            return this;
        }

        public IContainerRegistry RegisterSingleton<TFrom>(Func<IContainerProvider, object> factoryMethod)
        {
            _services.AddSingleton(typeof(TFrom), _ => factoryMethod(this));
            return this;
        }

        public void RegisterDialog<TView, TViewModel>(string name)
        {
            _services.AddTransient(typeof(TView));
            _services.AddTransient(typeof(TViewModel));
            _dialogViewTypes[name] = typeof(TView);
        }

        public Type GetDialogViewType(string name) => _dialogViewTypes[name];

        public void Build() => _provider = _services.BuildServiceProvider();

        public T Resolve<T>() => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            // Before Build this throws on the null provider, and a failed resolution surfaces the
            // provider's own exception, where Prism wraps it in ContainerResolutionException.
            return _provider!.GetService(type) ?? ActivatorUtilities.CreateInstance(_provider!, type);
        }
    }
}
