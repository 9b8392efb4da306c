/*
 * Carries the Freed port number that the user entered.
 */
using Redux;

namespace NorviniaPortal.Actions;

public class ChangeFreedPortNumberTriggeredAction : IAction
{
    public uint FreedPortNumber { get; set; }
}
