/*
 * Dispatched when the main window closes: the settings are saved, the core is stopped and the log
 * is closed.
 */
using Redux;

namespace NorviniaPortal.Actions;

public class MainWindowClosingAction : IAction
{
}
