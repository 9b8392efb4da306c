/*
 * Dispatched when the settings import dialog opens.
 */
using Redux;

namespace NorviniaPortal.Actions;

public class OpenImportDialogTriggeredAction : IAction
{
}
