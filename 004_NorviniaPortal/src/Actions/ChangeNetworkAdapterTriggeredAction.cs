/*
 * Carries the MAC address of the network adapter that the user chose.
 */
using Redux;

namespace NorviniaPortal.Actions;

public class ChangeNetworkAdapterTriggeredAction : IAction
{
    public string MacAddress { get; set; } = string.Empty;
}
