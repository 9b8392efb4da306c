/*
 * Drives the trial-license dialog. The user picks Lite or Full, OK dispatches an install request
 * to the store, and the dialog closes itself only when the store's DoesTrialLicenseInstallSuccess
 * flag turns true. The store subscription is created in the constructor and disposed in
 * OnDialogClosed, so the sequence is open, dispatch, wait for the flag, then close.
 */
using NorviniaPortal.Models.States;
using System;
using System.Reactive.Linq;
using NorviniaPortal.Actions;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Redux;

namespace NorviniaPortal.ViewModels
{
    public class TrialDialogViewModel : BindableBase, IDialogAware
    {
        #region Private Fields

        private readonly IStore<State> _store;

        private readonly IDisposable _doesTrialLicenseInstallSuccessUnsubscriber;

        private bool _isLiteSelected = true;
        private DelegateCommand? _onOkClicked;
        private DelegateCommand? _onCancelClicked;

        #endregion Private Fields

        public TrialDialogViewModel(IStore<State> store)
        {
            _store = store;
            _doesTrialLicenseInstallSuccessUnsubscriber =
                _store.DistinctUntilChanged(a => a.DoesTrialLicenseInstallSuccess)
                    .Subscribe(state => DoesTrialLicenseInstallSuccessChanged(state.DoesTrialLicenseInstallSuccess));
        }

        #region Public Events

        public event Action<IDialogResult>? RequestClose;

        #endregion Public Events

        #region Public Properties

        public bool IsLiteSelected
        {
            get => _isLiteSelected;
            set => SetProperty(ref _isLiteSelected, value);
        }

        public bool IsFullSelected
        {
            // IsLiteSelected and IsFullSelected share the single _isLiteSelected field, so Full is
            // always the inverse of Lite, and Lite is the default.
            get => !_isLiteSelected;
            set => SetProperty(ref _isLiteSelected, !value);
        }

        public string Title => Properties.Resources.applyTrialLicense;

        public DelegateCommand OnOkClicked => _onOkClicked ??= new DelegateCommand(ImportTrialLicense);

        public DelegateCommand OnCancelClicked => _onCancelClicked ??= new DelegateCommand(CloseDialog);

        #endregion Public Properties

        #region Public Methods

        public bool CanCloseDialog() => true;

        /// <summary>
        /// Disposing here stops a closed dialog from reacting to later changes of the success flag.
        /// </summary>
        public void OnDialogClosed() => _doesTrialLicenseInstallSuccessUnsubscriber.Dispose();

        public void OnDialogOpened(IDialogParameters parameters) { }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Cancel reuses this method, so both buttons close with ButtonResult.OK.
        /// </summary>
        private void CloseDialog() => RequestClose?.Invoke(new DialogResult(ButtonResult.OK));

        private void ImportTrialLicense()
        {
            var featureType = _isLiteSelected ? FeatureType.Lite : FeatureType.Full;
            _store.Dispatch(new InstallTrialLicenseTriggeredAction { FeatureType = featureType });
        }

        private void DoesTrialLicenseInstallSuccessChanged(bool doesTrialLicenseInstallSuccess)
        {
            // DistinctUntilChanged passes the flag only when it changes, so this runs once per
            // false-to-true transition; a false value leaves the dialog open.
            if (doesTrialLicenseInstallSuccess)
            {
                CloseDialog();
                _store.Dispatch(new InstallTrialLicenseFinishedAction());
            }
        }

        #endregion Private Methods
    }
}
