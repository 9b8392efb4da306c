/*
 * Dispatched when the main window has loaded: the settings are read, the licence check, the core
 * status poll and the device scans start.
 */
using Redux;

namespace NorviniaPortal.Actions;

public class MainWindowLoadedAction : IAction
{
}
