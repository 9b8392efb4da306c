/*
 * Carries the network adapters, from MAC address to display name.
 */
using Redux;

namespace NorviniaPortal.Actions;

public class UpdatedNetworkAdapterListAction : IAction
{
    public Dictionary<string, string> NetworkAdapterList { get; set; } = [];
}
