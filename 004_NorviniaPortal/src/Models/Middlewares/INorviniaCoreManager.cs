/*
 * Starts, stops and polls the core process beside the portal.
 */
namespace NorviniaPortal.Models.Middlewares;

public interface INorviniaCoreManager
{
    bool IsCoreProcessRunning();

    Task StartCoreProcessAsync();

    Task StopCoreProcessAsync();
}
