/*
 * Supplies the About dialog's title and a version line built once in the constructor, and closes
 * when OK is pressed; it holds no store or subscription, so the dialog callbacks have nothing to
 * do.
 */
using System;
using System.Reflection;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace NorviniaPortal.ViewModels
{
    public class VersionDialogViewModel : BindableBase, IDialogAware
    {
        #region Private Fields

        private DelegateCommand? _onOKClicked;

        private string _applicationVersion;

        #endregion Private Fields

        public VersionDialogViewModel()
        {
            // The localized prefix is joined with the executing assembly's version string. If the
            // assembly has no version, the null-conditional yields null and string concatenation
            // adds nothing, leaving the prefix alone.
            ApplicationVersion = Properties.Resources.version + Assembly.GetExecutingAssembly().GetName().Version?.ToString();
        }

        #region Public Events

        public event Action<IDialogResult>? RequestClose;

        #endregion Public Events

        #region Public Properties

        public string Title => Properties.Resources.aboutApplication;

        public string ApplicationVersion
        {
            get => _applicationVersion;
            set => SetProperty(ref _applicationVersion, value);
        }

        public DelegateCommand OnOKClicked => _onOKClicked ??= new DelegateCommand(CloseDialog);

        #endregion Public Properties

        #region Public Methods

        public bool CanCloseDialog() => true;

        public void OnDialogClosed() { }

        public void OnDialogOpened(IDialogParameters parameters) { }

        #endregion Public Methods

        #region Private Methods

        private void CloseDialog() => RequestClose?.Invoke(new DialogResult(ButtonResult.OK));

        #endregion Private Methods
    }
}
