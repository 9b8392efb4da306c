/*
 * Feature names that a licence carries: app_1 is the Lite edition and app_2 the Full edition, as
 * their app_N folders under the root.
 */
namespace LicenseMgrSharp
{
    internal static class FeatureConstants
    {
        public const string FeatureNameApp1 = "app_1";

        public const string FeatureNameApp2 = "app_2";
    }
}
