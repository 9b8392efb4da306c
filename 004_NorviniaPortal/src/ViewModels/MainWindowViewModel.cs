/*
 * Turns the main window's load and close events into Redux actions; neither command keeps any
 * state beyond the store reference.
 */
using Redux;
using Prism.Commands;
using Prism.Mvvm;

using NorviniaPortal.Actions;
using NorviniaPortal.Models.States;

namespace NorviniaPortal.ViewModels
{
    public class MainWindowViewModel : BindableBase
    {
        private readonly IStore<State> _store;

        private DelegateCommand? _windowLoaded;
        /// <summary>
        /// Both commands are created on first read and then reused, and each only dispatches one
        /// action with no CanExecute condition.
        /// </summary>
        public DelegateCommand WindowLoaded => _windowLoaded ?? (_windowLoaded = new DelegateCommand(() => _store.Dispatch(new MainWindowLoadedAction())));

        private DelegateCommand? _windowClosing;
        public DelegateCommand WindowClosing => _windowClosing ?? (_windowClosing = new DelegateCommand(() => _store.Dispatch(new MainWindowClosingAction())));

        public MainWindowViewModel(IStore<State> store)
        {
            _store = store;
        }
    }
}
