/*
 * Collects the machine's network adapters on a thread-pool task and returns them as a dictionary
 * keyed by upper-case MAC address string, with "name / description" as the value. Adapters with an
 * empty physical address are skipped, a later adapter with the same address overwrites an earlier
 * one, and errors raised while walking the list are logged and whatever was collected so far is
 * returned.
 */
using System.Net.NetworkInformation;

using NLog;

namespace NorviniaPortal.Models.Middlewares;

public class NetworkAdapterManager : INetworkAdapterManager
{
    private readonly Logger _logger = LogManager.GetCurrentClassLogger();

    public Task<Dictionary<string, string>> GetNetworkAdapterListAsync()
    {
        return Task.Run(() =>
        {
            // Called outside the try block, so an exception here faults the returned task instead
            // of being logged.
            var nics = NetworkInterface.GetAllNetworkInterfaces();
            var adapters = new Dictionary<string, string>();

            try
            {
                foreach (var nic in nics)
                {
                    // PhysicalAddress.ToString gives hex digits without separators, for example
                    // 00155D012345.
                    var macAddressStr = nic.GetPhysicalAddress().ToString();
                    if (!string.IsNullOrEmpty(macAddressStr))
                    {
                        adapters[macAddressStr.ToUpper()] = $"{nic.Name} / {nic.Description}";
                    }
                }
            }
            catch (NetworkInformationException e)
            {
                _logger.Error(e, "Failed to get network interfaces.");
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }

            return adapters;
        });
    }
}
