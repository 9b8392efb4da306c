/*
 * The portal's own licence enums, into which LicenseManager maps the licence library's results.
 */
namespace NorviniaPortal.Models.States
{
    public enum LicenseStatusType
    {
        Valid,
        ExpiringSoon,
        Invalid,
        NotRegistered
    }

    public enum LicenseModelType
    {
        Trial,
        Unit,
        Term,
        Permanent,
        None
    }

    public enum FeatureType
    {
        Lite,
        Full,
        NotRegistered,
        None
    }

    /// <summary>
    /// The library's ExtensionSuccess arrives here as Success.
    /// </summary>
    public enum CheckResultType
    {
        Success,
        UpgradeSuccess,
        IncludePermanentError,
        MultipleFeaturesError,
        DowngradeError,
        AlreadyPermanentError,
        DuplicateEidError,
        UsedLicenseError,
        UnknownError
    }
}
