/*
 * The licence status that LoadLicenseAsync returns to the portal and writes to the unified cache.
 */
using System;

namespace LicenseMgrSharp
{
    public class LicenseStatus
    {
        public LicenseStatusType LicenseStatusType { get; set; }

        public FeatureType FeatureType { get; set; }

        public LicenseModelType LicenseModelType { get; set; }

        public DateTime? LicenseStartDate { get; set; }

        public DateTime? LicenseEndDate { get; set; }
    }
}
