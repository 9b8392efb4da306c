/*
 * Carries the HTTP port number that the user entered.
 */
using Redux;

namespace NorviniaPortal.Actions;

public class ChangeHttpPortNumberTriggeredAction : IAction
{
    public uint HttpPortNumber { get; set; }
}
