/*
 * Dispatched by Start: the settings are saved and the core process is started.
 */
using Redux;

namespace NorviniaPortal.Actions;

public class StartCoreTriggeredAction : IAction
{
}
