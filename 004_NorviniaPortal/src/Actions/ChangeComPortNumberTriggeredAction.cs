/*
 * Carries the COM port number that the user chose.
 */
using Redux;

namespace NorviniaPortal.Actions;

public class ChangeComPortNumberTriggeredAction : IAction
{
    public uint ComPortNumber { get; set; }
}
