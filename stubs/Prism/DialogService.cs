/*
 * Stand-in for Prism's dialog service: opens the view registered under a name in a modal window
 * titled by its view model, calls OnDialogOpened, closes when the view model raises RequestClose,
 * then calls OnDialogClosed and the caller's callback.
 */
using System.Windows;
using Prism.Ioc;

namespace Prism.Services.Dialogs
{
    internal sealed class DialogService : IDialogService
    {
        private readonly ContainerExtension _container;

        public DialogService(ContainerExtension container) => _container = container;

        public void ShowDialog(string name, IDialogParameters? parameters, Action<IDialogResult> callback)
        {
            // The view wires its own view model through ViewModelLocator while it is created.
            var view = (FrameworkElement)_container.Resolve(_container.GetDialogViewType(name));
            var viewModel = (IDialogAware)view.DataContext;
            var window = new Window
            {
                Content = view,
                Title = viewModel.Title,
                Owner = Application.Current.MainWindow,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            IDialogResult result = new DialogResult();
            viewModel.RequestClose += dialogResult =>
            {
                result = dialogResult;
                window.Close();
            };
            window.Closing += (_, e) => e.Cancel = !viewModel.CanCloseDialog();
            window.Closed += (_, _) =>
            {
                viewModel.OnDialogClosed();
                callback(result);
            };
            viewModel.OnDialogOpened(parameters!);
            window.ShowDialog();
        }
    }
}
