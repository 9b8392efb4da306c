/*
 * Lists the connected serial ports, from COM number to device name.
 */
namespace NorviniaPortal.Models.Middlewares;

public interface IComPortManager
{
    Task<Dictionary<uint, string>> GetComPortListAsync();
}
