/*
 * Carries settings read from the settings file or a restored file into the state.
 */
using NorviniaPortal.Models.Middlewares;
using Redux;

namespace NorviniaPortal.Actions;

public class LoadedServerConfigAction : IAction
{
    public ServerConfig ServerConfig { get; set; } = new();
}
