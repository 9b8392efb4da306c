/*
 * Asks for every licence to be removed.
 */
using Redux;

namespace NorviniaPortal.Actions;

public class UninstallLicenseTriggeredAction : IAction
{
}
