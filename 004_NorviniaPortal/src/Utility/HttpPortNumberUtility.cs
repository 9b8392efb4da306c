/*
 * Uses the data port's 1024 to 65535 range plus the single exception 80; for example, 443 fails
 * both tests and returns false.
 */
namespace NorviniaPortal.Utility
{
    public static class HttpPortNumberUtility
    {
        public static bool IsValidHttpPortNo(uint portNo)
        {
            // 80, or from 1024 up to 65535.
            if (portNo is not 80 && portNo is < 1024 or > 65535)
                return false;
            return true;
        }
    }
}
