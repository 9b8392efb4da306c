/*
 * Asks for the settings to be imported from the chosen file.
 */
using Redux;

namespace NorviniaPortal.Actions;

public class RestoreServerConfigTriggeredAction : IAction
{
    public string FilePath { get; set; } = string.Empty;
}
