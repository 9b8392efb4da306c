/*
 * Dispatched when the trial licence was installed; the trial dialog then closes.
 */
using Redux;

namespace NorviniaPortal.Actions;

public class InstallTrialLicenseSucceededAction : IAction
{
}
