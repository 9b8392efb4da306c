/*
 * Asks for the licence status to be loaded again.
 */
using Redux;

namespace NorviniaPortal.Actions;

public class LoadLicenseTriggeredAction : IAction
{
}
