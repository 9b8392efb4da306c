/*
 * A licence as the status JSON of the licence runtime describes it: the current one in the cache
 * folder, or the processed copy under storage.
 */
using System;

namespace LicenseMgrSharp
{
    internal class SystemLicenseStatus
    {
        public LicenseModelType LicenseModelType { get; set; }

        public FeatureType FeatureType { get; set; }

        public DateTime? LicenseStartDate { get; set; }

        public DateTime? LicenseEndDate { get; set; }
    }
}
