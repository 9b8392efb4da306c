/*
 * Shows an open or save file dialog for the given settings and writes the chosen names back into
 * them; true when the user confirmed.
 */
namespace NorviniaPortal.Interactions;

public interface ICommonFileDialogService
{
    bool ShowDialog(ICommonFileDialogSettings settings);
}
