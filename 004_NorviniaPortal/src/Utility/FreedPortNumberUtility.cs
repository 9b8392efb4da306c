/*
 * Accepts a data port only from 1024 to 65535 inclusive, so 1023 and 65536 both return false.
 */
namespace NorviniaPortal.Utility
{
    public static class FreedPortNumberUtility
    {
        public static bool IsValidFreedPortNo(uint portNo)
        {
            if (portNo is < 1024 or > 65535)
                return false;
            return true;
        }
    }
}
