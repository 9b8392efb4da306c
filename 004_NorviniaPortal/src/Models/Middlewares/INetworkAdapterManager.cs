/*
 * Lists the network adapters, from MAC address to display name.
 */
namespace NorviniaPortal.Models.Middlewares;

public interface INetworkAdapterManager
{
    Task<Dictionary<string, string>> GetNetworkAdapterListAsync();
}
