/*
 * The result of one core status poll.
 */
using Redux;

namespace NorviniaPortal.Actions;

public class UpdatedCoreProcessStatusAction : IAction
{
    public bool IsRunning { get; set; }
}
