/*
 * Keeps two editable port text fields in step with the shared Redux store and sends typed port
 * changes back to it. Three store subscriptions made in the constructor push the stored HTTP and
 * data port numbers into the text properties, recompute their out-of-range flags, and set
 * CanChange from the server status. The two commands read the current text, parse it and dispatch
 * a change action. They can run only while CanChange is true, so edits reach the store only while
 * the server is stopped.
 */
using System;
using NorviniaPortal.Actions;
using NorviniaPortal.Models.States;
using Prism.Mvvm;
using System.Reactive.Linq;
using NorviniaPortal.Utility;
using Prism.Commands;
using Redux;

namespace NorviniaPortal.ViewModels
{
    public class ServerConfigViewModel : BindableBase
    {
        #region Private Fields

        private readonly IStore<State> _store;

        private string _freedPortNo = string.Empty;

        private string _httpPortNo = string.Empty;

        private bool _canChange;

        private bool _isFreedPortNoErrorVisible;

        private bool _isHttpPortNoErrorVisible;

        private DelegateCommand? _onChangedHttpPortNo;

        private DelegateCommand? _onChangedFreedPortNo;

        #endregion Private Fields

        public ServerConfigViewModel(IStore<State> store)
        {
            _store = store;

            // The anonymous-type key compares by value, so the text is rewritten whenever the
            // port, the import flag or the server status changes; any unsent edit in the field is
            // then replaced by the stored number.
            _store.DistinctUntilChanged(a => new { a.HttpPortNo, a.IsImporting, a.CoreStatus })
                .Subscribe(state => UpdateHttpPortNo(state.HttpPortNo));

            _store.DistinctUntilChanged(a => new { a.FreedPortNo, a.IsImporting, a.CoreStatus })
                .Subscribe(state => UpdateFreedPortNo(state.FreedPortNo));

            _store.DistinctUntilChanged(a => a.CoreStatus)
                .Subscribe(state => UpdateCanChange(state.CoreStatus));
        }

        #region Public Properties

        public string FreedPortNo
        {
            get => _freedPortNo;
            set => SetProperty(ref _freedPortNo, value);
        }

        public string HttpPortNo
        {
            get => _httpPortNo;
            set => SetProperty(ref _httpPortNo, value);
        }

        public bool CanChange
        {
            get => _canChange;
            set => SetProperty(ref _canChange, value);
        }

        public bool IsFreedPortNoErrorVisible
        {
            get => _isFreedPortNoErrorVisible;
            set => SetProperty(ref _isFreedPortNoErrorVisible, value);
        }

        public bool IsHttpPortNoErrorVisible
        {
            get => _isHttpPortNoErrorVisible;
            set => SetProperty(ref _isHttpPortNoErrorVisible, value);
        }

        /// <summary>
        /// ObservesProperty re-queries the () =&gt; CanChange predicate each time CanChange is set,
        /// so bound controls enable and disable with the server status.
        /// </summary>
        public DelegateCommand OnChangedHttpPortNo =>
            _onChangedHttpPortNo ??= new DelegateCommand(() => DispatchChangeHttpPortNumberTriggeredAction(HttpPortNo),
                () => CanChange)
                .ObservesProperty(() => CanChange);

        public DelegateCommand OnChangedFreedPortNo =>
            _onChangedFreedPortNo ??= new DelegateCommand(() => DispatchChangeFreedPortNumberTriggeredAction(FreedPortNo),
                () => CanChange)
                .ObservesProperty(() => CanChange);

        #endregion Public Properties

        #region Private Methods

        private void DispatchChangeHttpPortNumberTriggeredAction(string input)
        {
            // Empty, non-numeric or negative input, or a number too large for a uint, fails
            // TryParse and nothing is dispatched. A parseable but out-of-range value such as 70000
            // is still sent, and the error flag is set only from the number the store later
            // reports.
            if (uint.TryParse(input, out var httpPortNo))
            {
                _store.Dispatch(new ChangeHttpPortNumberTriggeredAction { HttpPortNumber = httpPortNo });
            }
        }

        private void DispatchChangeFreedPortNumberTriggeredAction(string input)
        {
            if (uint.TryParse(input, out var freedPortNo))
            {
                _store.Dispatch(new ChangeFreedPortNumberTriggeredAction { FreedPortNumber = freedPortNo });
            }
        }

        private void UpdateHttpPortNo(uint port)
        {
            HttpPortNo = port.ToString();
            IsHttpPortNoErrorVisible = HttpPortNumberUtility.IsValidHttpPortNo(port) is false;
        }

        private void UpdateFreedPortNo(uint port)
        {
            FreedPortNo = port.ToString();
            IsFreedPortNoErrorVisible = FreedPortNumberUtility.IsValidFreedPortNo(port) is false;
        }

        private void UpdateCanChange(CoreStatus status)
        {
            CanChange = status == CoreStatus.Stopped;
        }

        #endregion Private Methods
    }
}
