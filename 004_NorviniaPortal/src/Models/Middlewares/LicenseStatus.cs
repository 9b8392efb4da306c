/*
 * Status record passed from LicenseManager into the store; its defaults describe no registered
 * license, and the dates stay null when none are known.
 */
using NorviniaPortal.Models.States;
using System;

namespace NorviniaPortal.Models.Middlewares;

public class LicenseStatus
{
    public LicenseStatusType LicenseStatusType { get; set; } = LicenseStatusType.NotRegistered;

    public LicenseModelType LicenseModelType { get; set; } = LicenseModelType.None;

    public FeatureType FeatureType { get; set; } = FeatureType.None;

    public DateTime? LicenseStartDate { get; set; }

    public DateTime? LicenseEndDate { get; set; }
}
