/*
 * Dispatched when the settings import dialog is cancelled.
 */
using Redux;

namespace NorviniaPortal.Actions;

public class CancelImportDialogTriggeredAction : IAction
{
}
