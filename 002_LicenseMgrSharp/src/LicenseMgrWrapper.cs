/*
 * The entry into the native licence runtime library: it parses one licence file and, on 0, leaves
 * the licence-info XML in info.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace LicenseMgrSharp
{
    internal static class LicenseMgrWrapper
    {
        [DllImport("sntl_wrapper", CallingConvention = CallingConvention.Cdecl)]
        public static extern int sntl_wrapper_parse_license_file(string path, StringBuilder info, int size);
    }
}
