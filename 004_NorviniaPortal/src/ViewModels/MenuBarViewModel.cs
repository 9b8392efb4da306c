/*
 * Backs the menu bar. Each command dispatches a Redux action, opens a Prism dialog by registered
 * name, or shows a file dialog and dispatches the chosen path. Constructor subscriptions keep the
 * enable flags in step with store state, and the commands that observe those flags re-evaluate
 * CanExecute when they change. The start and stop rules match those of the core area, so menu
 * items and buttons enable together.
 */
using Redux;
using Prism.Commands;
using Prism.Mvvm;

using NorviniaPortal.Actions;
using NorviniaPortal.Models.States;
using NorviniaPortal.Utility;

using System;
using NorviniaPortal.Interactions;
using Prism.Services.Dialogs;
using System.Reactive.Linq;

namespace NorviniaPortal.ViewModels
{
    public class MenuBarViewModel : BindableBase
    {

        #region フィールド

        private readonly IStore<State> _store;
        /// <summary>
        /// The dialog handlers below dispatch only when its ShowDialog returns true, and then read
        /// the chosen file name or names back from the same settings object they passed in.
        /// </summary>
        private readonly ICommonFileDialogService _commonFileDialogService;
        private readonly IDialogService _dialogService;

        #region バインディング

        private bool _isAutoStartupEnabled;
        private bool _canExecuteRestore;

        private bool _canClickCoreStart;
        private bool _canClickCoreStop;
        /// <summary>
        /// Trial import starts enabled; the FeatureType subscription then overwrites it from the
        /// store.
        /// </summary>
        private bool _canClickImportTrialLicense = true;
        private bool _canClickUninstallLicense;

        #endregion

        #region イベントハンドラ

        private DelegateCommand? _clickedSaveConfig;
        private DelegateCommand? _clickedShutdownApp;
        private DelegateCommand? _clickedCreateRequestFile;
        private DelegateCommand? _clickedImportLicense;
        private DelegateCommand? _clickedImportTrialLicense;
        private DelegateCommand? _clickedUninstallLicense;
        private DelegateCommand? _clickedBackup;
        private DelegateCommand? _clickedRestore;
        private DelegateCommand? _clickedStartupNORVINIA;
        private DelegateCommand? _clickedShutdownNORVINIA;
        private DelegateCommand? _clickedChangeAutoStartupEnabled;
        private DelegateCommand? _clickedStartupRoleSettingApp;
        private DelegateCommand? _clickedVersionInfo;

        #endregion

        #region ファイルインポートパネル関係

        /// <summary>
        /// Each settings object is created once and reused for every dialog of its kind, and its
        /// handler reads the result from it after the dialog closes.
        /// </summary>
        private readonly SaveFileDialogSettings _saveFileDialogSettings = new SaveFileDialogSettings
        {
            Filter = Properties.Resources.fileFilterJson,
            Title = Properties.Resources.saveToFile
        };

        private readonly OpenFileDialogSettings _openFileDialogSettings = new OpenFileDialogSettings
        {
            Filter = Properties.Resources.fileFilterJson,
            Title = Properties.Resources.openFile
        };

        /// <summary>
        /// MultiSelect is set, so its handler reads FileNames rather than FileName and can install
        /// several license files in one action.
        /// </summary>
        private readonly OpenFileDialogSettings _openLicenseFileDialogSettings = new OpenFileDialogSettings
        {
            Title = Properties.Resources.openFile,
            Filter = Properties.Resources.fileFilterLic,
            MultiSelect = true
        };

        private readonly SaveFileDialogSettings _saveRequestFileDialogSettings = new SaveFileDialogSettings
        {
            Filter = Properties.Resources.fileFilterReq,
            Title = Properties.Resources.saveToFile
        };

        #endregion ファイルインポートパネル関係

        #endregion

        #region プロパティ

        #region バインディング

        /// <summary>
        /// Written by the store subscription and read by ClickedChangeAutoStartupEnabled, so the
        /// value dispatched is whatever this property holds when that command runs.
        /// </summary>
        public bool IsAutoStartupEnabled
        {
            get => _isAutoStartupEnabled;
            set => SetProperty(ref _isAutoStartupEnabled, value);
        }

        public bool CanExecuteRestore
        {
            get => _canExecuteRestore;
            set => SetProperty(ref _canExecuteRestore, value);
        }

        public bool CanClickCoreStart
        {
            get => _canClickCoreStart;
            set => SetProperty(ref _canClickCoreStart, value);
        }

        public bool CanClickCoreStop
        {
            get => _canClickCoreStop;
            set => SetProperty(ref _canClickCoreStop, value);
        }

        /// <summary>
        /// The trial and uninstall commands do not observe these two flags, so the flags affect
        /// only bindings that read them directly.
        /// </summary>
        public bool CanClickTrialLicense
        {
            get => _canClickImportTrialLicense;
            set => SetProperty(ref _canClickImportTrialLicense, value);
        }

        public bool CanClickUninstallLicense
        {
            get => _canClickUninstallLicense;
            set => SetProperty(ref _canClickUninstallLicense, value);
        }

        #endregion

        #region イベントハンドラ

        public DelegateCommand ClickedSaveConfig => _clickedSaveConfig ?? (_clickedSaveConfig = new DelegateCommand(() =>
            _store.Dispatch(new SaveServerConfigTriggeredAction())));

        /// <summary>
        /// Shuts down the whole WPF application and dispatches nothing to the store beforehand.
        /// </summary>
        public DelegateCommand ClickedShutdownApp => _clickedShutdownApp ?? (_clickedShutdownApp = new DelegateCommand(() => 
            System.Windows.Application.Current.Shutdown()));

        public DelegateCommand ClickedCreateRequestFile => _clickedCreateRequestFile ?? (_clickedCreateRequestFile = new DelegateCommand(ShowSelectRequestFileDialog));

        public DelegateCommand ClickedImportLicense => _clickedImportLicense ?? (_clickedImportLicense = new DelegateCommand(ShowSelectLicenseFileDialog));

        public DelegateCommand ClickedImportTrialLicense => _clickedImportTrialLicense ?? (_clickedImportTrialLicense = new DelegateCommand(() =>
        {
            // Opens the dialog registered as TrialDialog with no parameters; the empty callback
            // discards its result.
            _dialogService.ShowDialog("TrialDialog", null, dr => { });
        }));

        public DelegateCommand ClickedUninstallLicense => _clickedUninstallLicense ?? (_clickedUninstallLicense = new DelegateCommand(() =>
            _store.Dispatch(new UninstallLicenseTriggeredAction())));

        public DelegateCommand ClickedBackup => _clickedBackup ?? (_clickedBackup = new DelegateCommand(ShowSaveFileDialog));

        /// <summary>
        /// ObservesProperty raises CanExecuteChanged whenever CanExecuteRestore changes, so Restore
        /// follows the core status without extra wiring.
        /// </summary>
        public DelegateCommand ClickedRestore => _clickedRestore ?? (_clickedRestore = new DelegateCommand(ShowOpenFileDialog, () => CanExecuteRestore).ObservesProperty(() => CanExecuteRestore));

        /// <summary>
        /// Unlike the core area's start command, this one dispatches only the start action and no
        /// license-load action.
        /// </summary>
        public DelegateCommand ClickedStartupNORVINIA => _clickedStartupNORVINIA ?? (_clickedStartupNORVINIA = new DelegateCommand(() => 
            _store.Dispatch(new StartCoreTriggeredAction()), () => CanClickCoreStart).ObservesProperty(() => CanClickCoreStart));

        public DelegateCommand ClickedShutdownNORVINIA => _clickedShutdownNORVINIA ?? (_clickedShutdownNORVINIA = new DelegateCommand(() => 
            _store.Dispatch(new StopCoreTriggeredAction()), () => CanClickCoreStop).ObservesProperty(() => CanClickCoreStop));

        /// <summary>
        /// The command sends the property's current value as it is and does not invert it.
        /// </summary>
        public DelegateCommand ClickedChangeAutoStartupEnabled => _clickedChangeAutoStartupEnabled ?? (_clickedChangeAutoStartupEnabled = new DelegateCommand(() =>
            _store.Dispatch(new ChangeIsAutoStartupEnabledTriggeredAction
            {
                IsAutoStartupEnabled = IsAutoStartupEnabled
            })));

        public DelegateCommand ClickedStartupRoleSettingApp => _clickedStartupRoleSettingApp ?? (_clickedStartupRoleSettingApp = new DelegateCommand(() =>
            _store.Dispatch(new StartRoleSettingAppTriggeredAction())));

        public DelegateCommand ClickedVersionInfo => _clickedVersionInfo ?? (_clickedVersionInfo = new DelegateCommand(() =>
        {
            _dialogService.ShowDialog("VersionDialog", null, dr => { });
        }));

        #endregion

        #endregion

        #region コンストラクタ

        public MenuBarViewModel(IStore<State> store, ICommonFileDialogService commonFileDialogService, IDialogService dialogService)
        {
            _store = store;
            _commonFileDialogService = commonFileDialogService;
            _dialogService = dialogService;

            // Restore is allowed only in the Stopped state.
            _store.DistinctUntilChanged(state => state.CoreStatus).Subscribe(state => CanExecuteRestore = state.CoreStatus == CoreStatus.Stopped);
            // The tuple key recomputes Start only when one of these four values changes, using the
            // same rule as the core area.
            _store.DistinctUntilChanged(state => (state.CoreStatus, state.HttpPortNo, state.FreedPortNo, state.LicenseStatusType))
                .Subscribe(state => UpdateCanClickStart(state.CoreStatus, state.HttpPortNo, state.FreedPortNo, state.LicenseStatusType));

            _store.DistinctUntilChanged(state => state.CoreStatus).Subscribe(state => UpdateCanClickStop(state.CoreStatus));
            // A single FeatureType value sets both flags, so trial import and uninstall are never
            // enabled together.
            _store.DistinctUntilChanged(state => state.FeatureType).Subscribe(state => UpdateIsMenuItemEnable(state.FeatureType));

            // SetProperty ignores equal values, so no change notification fires when the store
            // reports the value the property already holds.
            _store.DistinctUntilChanged(state => state.IsAutoStartupEnabled).Subscribe(state => IsAutoStartupEnabled = state.IsAutoStartupEnabled);
        }

        #endregion

        /// <summary>
        /// Needs a Stopped core, HTTP and Freed port numbers that pass their checks, and a Valid or
        /// ExpiringSoon license.
        /// </summary>
        private void UpdateCanClickStart(CoreStatus status, uint httpPortNo, uint freedPortNo, LicenseStatusType licenseStatusType)
        {
            CanClickCoreStart = status == CoreStatus.Stopped && HttpPortNumberUtility.IsValidHttpPortNo(httpPortNo) &&
                FreedPortNumberUtility.IsValidFreedPortNo(freedPortNo) &&
                (licenseStatusType == LicenseStatusType.Valid || licenseStatusType == LicenseStatusType.ExpiringSoon);
        }

        private void UpdateCanClickStop(CoreStatus status)
        {
            CanClickCoreStop = status == CoreStatus.Operational;
        }

        private void UpdateIsMenuItemEnable(FeatureType type)
        {
            CanClickTrialLicense = type == FeatureType.None;
            CanClickUninstallLicense = type != FeatureType.None;
        }

        private void ShowSaveFileDialog()
        {
            if (_commonFileDialogService.ShowDialog(_saveFileDialogSettings))
            {
                _store.Dispatch(new BackupServerConfigTriggeredAction
                {
                    FilePath = _saveFileDialogSettings.FileName
                });
            }
        }

        private void ShowOpenFileDialog()
        {
            // This action is dispatched before the dialog opens, and each outcome then dispatches
            // one closing action: restore on confirm, cancel otherwise.
            _store.Dispatch(new OpenImportDialogTriggeredAction());
            if (_commonFileDialogService.ShowDialog(_openFileDialogSettings))
            {
                _store.Dispatch(new RestoreServerConfigTriggeredAction
                {
                    FilePath = _openFileDialogSettings.FileName
                });
            }
            else
            {
                _store.Dispatch(new CancelImportDialogTriggeredAction());
            }
        }

        private void ShowSelectLicenseFileDialog()
        {
            // All selected paths go in a single InstallLicenseAction; cancelling dispatches
            // nothing.
            if (_commonFileDialogService.ShowDialog(_openLicenseFileDialogSettings))
            {
                _store.Dispatch(new InstallLicenseAction
                {
                    FilePaths = _openLicenseFileDialogSettings.FileNames
                });
            }
        }

        private void ShowSelectRequestFileDialog()
        {
            // The request file is created at the chosen save path; cancelling dispatches nothing.
            if (_commonFileDialogService.ShowDialog(_saveRequestFileDialogSettings))
            {
                _store.Dispatch(new CreateRequestFileAction
                {
                    FilePath = _saveRequestFileDialogSettings.FileName
                });
            }
        }
    }
}
