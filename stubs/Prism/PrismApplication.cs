/*
 * Stand-in for Prism.DryIoc's PrismApplication: on start it raises the Startup event, builds the
 * container with the dialog service and the application's own registrations, and shows the window
 * that CreateShell returns.
 */
using System.Windows;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Prism.DryIoc
{
    public abstract class PrismApplication : Application
    {
        private readonly ContainerExtension _container = new();

        public IContainerProvider Container => _container;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            _container.RegisterInstance<IDialogService>(new DialogService(_container));
            RegisterTypes(_container);
            _container.Build();
            ViewModelLocator.ViewModelFactory = _container.Resolve;
            MainWindow = CreateShell();
            MainWindow.Show();
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract Window CreateShell();
    }
}
