/*
 * Carries the auto-start setting that the user chose.
 */
using Redux;

namespace NorviniaPortal.Actions;

public class ChangeIsAutoStartupEnabledTriggeredAction : IAction
{
    public bool IsAutoStartupEnabled { get; set; }
}
