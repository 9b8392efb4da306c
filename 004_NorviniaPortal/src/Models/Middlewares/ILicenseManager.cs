/*
 * The licence library as the portal sees it, in the portal's own types.
 */
using NorviniaPortal.Models.States;

namespace NorviniaPortal.Models.Middlewares;

public interface ILicenseManager
{
    void Initialize();

    Task<LicenseStatus> LoadLicense();

    CheckResultType InstallLicense(string[] paths, bool checkLicenseUsed);

    void UpgradeLicense(string[] paths);

    void InstallTrialLicense(FeatureType type);

    void UninstallLicense();

    void CreateRequestFile(string path);
}
