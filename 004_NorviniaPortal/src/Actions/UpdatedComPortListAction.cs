/*
 * Carries the connected serial ports, from COM number to device name.
 */
using Redux;

namespace NorviniaPortal.Actions;

public class UpdatedComPortListAction : IAction
{
    public Dictionary<uint, string> ComPortNoList { get; set; } = [];
}
