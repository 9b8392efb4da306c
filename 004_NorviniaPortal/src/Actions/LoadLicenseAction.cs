/*
 * Carries the licence status that the licence library reported into the state.
 */
using NorviniaPortal.Models.Middlewares;
using Redux;

namespace NorviniaPortal.Actions;

public class LoadLicenseAction : IAction
{
    public LicenseStatus LicenseStatus { get; set; } = new();
}
