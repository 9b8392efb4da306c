/*
 * Stand-in for the dialog contracts of Prism.Services.Dialogs: a view model implements
 * IDialogAware, asks to be closed through RequestClose, and the caller's callback receives the
 * IDialogResult. They touch no WPF type, so the tests can load them.
 */
namespace Prism.Services.Dialogs
{
    public enum ButtonResult
    {
        None = 0,
        OK = 1
    }

    public interface IDialogParameters
    {
    }

    public interface IDialogResult
    {
        ButtonResult Result { get; }
    }

    public class DialogResult : IDialogResult
    {
        public DialogResult()
        {
        }

        public DialogResult(ButtonResult result) => Result = result;

        public ButtonResult Result { get; }
    }

    public interface IDialogAware
    {
        string Title { get; }

        event Action<IDialogResult> RequestClose;

        bool CanCloseDialog();

        void OnDialogClosed();

        void OnDialogOpened(IDialogParameters parameters);
    }

    public interface IDialogService
    {
        void ShowDialog(string name, IDialogParameters? parameters, Action<IDialogResult> callback);
    }
}
