/*
 * The core process as the portal shows it: Stopped and Operational come from the status poll,
 * Booting and Stopping from the start and stop triggers until the next poll.
 */
namespace NorviniaPortal.Models.States
{
    public enum CoreStatus
    {
        Stopped,
        Booting,
        Operational,
        Stopping
    }
}
