/*
 * What the licence runtime reads from one licence file. A file that it refuses leaves the strings
 * empty, which ValidateLicenseParseResults reports as UnknownError.
 */
namespace LicenseMgrSharp
{
    internal class LicenseParseResult
    {
        public string FeatureName { get; set; } = string.Empty;

        public string FeatureVersion { get; set; } = string.Empty;

        public string Eid { get; set; } = string.Empty;

        public LicenseModelType LicenseModelType { get; set; } = LicenseModelType.None;
    }
}
