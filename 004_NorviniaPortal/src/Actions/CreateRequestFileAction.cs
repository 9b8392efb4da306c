/*
 * Asks for the licence request file to be saved at the chosen path.
 */
using Redux;

namespace NorviniaPortal.Actions;

public class CreateRequestFileAction : IAction
{
    public string FilePath { get; set; } = string.Empty;
}
