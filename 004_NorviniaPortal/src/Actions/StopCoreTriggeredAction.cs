/*
 * Dispatched by Stop: the core and prediction processes are stopped.
 */
using Redux;

namespace NorviniaPortal.Actions;

public class StopCoreTriggeredAction : IAction
{
}
