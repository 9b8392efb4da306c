/*
 * Dispatched when the loaded settings enable auto-start: the core process is started.
 */
using Redux;

namespace NorviniaPortal.Actions;

public class StartedAutoStartupAction : IAction
{
}
