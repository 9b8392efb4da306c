/*
 * Dispatched by the trial dialog after it closed on success, clearing the success flag.
 */
using Redux;

namespace NorviniaPortal.Actions;

public class InstallTrialLicenseFinishedAction : IAction
{
}
