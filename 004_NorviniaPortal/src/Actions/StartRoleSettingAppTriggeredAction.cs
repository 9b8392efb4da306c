/*
 * Asks for the companion role-setting application to be started.
 */
using Redux;

namespace NorviniaPortal.Actions;

public class StartRoleSettingAppTriggeredAction : IAction
{
}
