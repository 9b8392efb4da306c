/*
 * Asks for the current settings to be saved.
 */
using Redux;

namespace NorviniaPortal.Actions;

public class SaveServerConfigTriggeredAction : IAction
{
}
