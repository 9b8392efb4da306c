/*
 * Asks for the current settings to be exported to the chosen file.
 */
using Redux;

namespace NorviniaPortal.Actions;

public class BackupServerConfigTriggeredAction : IAction
{
    public string FilePath { get; set; } = string.Empty;
}
