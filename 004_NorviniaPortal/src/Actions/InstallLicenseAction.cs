/*
 * Asks for the chosen licence files to be installed.
 */
using Redux;

namespace NorviniaPortal.Actions;

public class InstallLicenseAction : IAction
{
    public string[] FilePaths { get; set; } = [];
}
