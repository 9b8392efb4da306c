/*
 * Starts the companion role-setting application; false when it could not be started.
 */
namespace NorviniaPortal.Models.Middlewares;

public interface IExternalProcessRunner
{
    Task<bool> StartRoleSettingAppProcessAsync();
}
