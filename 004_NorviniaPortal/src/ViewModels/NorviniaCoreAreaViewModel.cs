/*
 * Drives the core area's Start and Stop buttons from store state. Constructor subscriptions
 * recompute CanClickCoreStart and CanClickCoreStop whenever the state they depend on changes. Each
 * command observes its flag, so CanExecuteChanged is raised as the flag flips. Start dispatches a
 * start action followed by a license-load action; Stop dispatches only the stop action.
 */
using Redux;
using Prism.Commands;
using Prism.Mvvm;

using NorviniaPortal.Actions;
using NorviniaPortal.Models.States;
using NorviniaPortal.Utility;
using System;
using System.Reactive;
using System.Reactive.Linq;
using NorviniaPortal.Interactions;

namespace NorviniaPortal.ViewModels
{
    public class NorviniaCoreAreaViewModel : BindableBase
    {
        private readonly IStore<State> _store;

        private bool _canClickCoreStart;
        public bool CanClickCoreStart
        {
            get => _canClickCoreStart;
            set => SetProperty(ref _canClickCoreStart, value);
        }

        private bool _canClickCoreStop;
        public bool CanClickCoreStop
        {
            get => _canClickCoreStop;
            set => SetProperty(ref _canClickCoreStop, value);
        }

        private DelegateCommand? _clickedCoreStart;
        public DelegateCommand ClickedCoreStart => _clickedCoreStart ?? (_clickedCoreStart = new DelegateCommand(() =>
        {
            // The start action goes first and the license-load request follows it, so every start
            // from this area also asks for the license to be loaded again.
            _store.Dispatch(new StartCoreTriggeredAction());
            _store.Dispatch(new LoadLicenseTriggeredAction());
        }, () => CanClickCoreStart).ObservesProperty(() => CanClickCoreStart));

        private DelegateCommand? _clickedCoreStop;
        public DelegateCommand ClickedCoreStop => _clickedCoreStop ?? (_clickedCoreStop = new DelegateCommand(() =>
        {
            _store.Dispatch(new StopCoreTriggeredAction());
        }, () => CanClickCoreStop).ObservesProperty(() => CanClickCoreStop));

        public NorviniaCoreAreaViewModel(IStore<State> store)
        {
            _store = store;

            // The key is a tuple, so the start flag is recomputed only when at least one of these
            // four values differs from the previous state, not on every dispatch.
            _store.DistinctUntilChanged(state => (state.CoreStatus, state.HttpPortNo, state.FreedPortNo, state.LicenseStatusType))
                .Subscribe(state => UpdateCanClickStart(state.CoreStatus, state.HttpPortNo, state.FreedPortNo, 
                    state.LicenseStatusType));

            _store.DistinctUntilChanged(state => state.CoreStatus).Subscribe(state => UpdateCanClickStop(state.CoreStatus));
        }

        private void UpdateCanClickStart(CoreStatus status, uint httpPortNo, uint freedPortNo, LicenseStatusType licenseStatusType)
        {
            // All four conditions must hold. For example, a Stopped core with valid ports but a
            // license status other than Valid or ExpiringSoon keeps Start disabled, and so does a
            // valid license while the core is Booting.
            CanClickCoreStart = status == CoreStatus.Stopped && HttpPortNumberUtility.IsValidHttpPortNo(httpPortNo) &&
                FreedPortNumberUtility.IsValidFreedPortNo(freedPortNo) &&
                (licenseStatusType == LicenseStatusType.Valid || licenseStatusType == LicenseStatusType.ExpiringSoon);
        }

        private void UpdateCanClickStop(CoreStatus status)
        {
            // Stop is enabled only in Operational, so it stays disabled while Booting and Stopping
            // as well as Stopped.
            CanClickCoreStop = status == CoreStatus.Operational;
        }
    }
}
