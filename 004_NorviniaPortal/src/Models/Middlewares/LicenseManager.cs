/*
 * Wraps the static LicenseMgrSharp library behind ILicenseManager, so the rest of the app works
 * only with its own license enums and its own LicenseStatus. Initialize hands the library a
 * per-user folder under local application data, and the middleware calls it before any license is
 * loaded. Every public method logs any exception with a message naming the operation and then
 * rethrows it, so the caller decides how to tell the user. Library results are mapped into app
 * enums by private switch methods, and unmatched values fall back to a neutral value; only the
 * trial install maps an app value back into the library's type.
 */
using NorviniaPortal.Models.States;
using NLog;
using System;
using System.IO;
using System.Threading.Tasks;

namespace NorviniaPortal.Models.Middlewares;

public class LicenseManager : ILicenseManager
{
    /// <summary>
    /// Folder handed to the library by Initialize; it is built once per process from the local
    /// application data folder plus three fixed subfolders.
    /// </summary>
    private static readonly string _directoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "Selnevel", "MultiCameraOrchestrationCore", "addon");
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    public LicenseManager()
    {
    }

    /// <summary>
    /// Failures are logged and rethrown, so the middleware can show its verify-failed dialog and
    /// skip starting the daily check.
    /// </summary>
    public void Initialize()
    {
        try
        {
            LicenseMgrSharp.LicenseMgrSharp.Initialize(_directoryPath);
        }
        catch (Exception e)
        {
            Logger.Error(e, $@"License Initialize error: {e.Message}");
            throw;
        }
    }

    /// <summary>
    /// Awaits the library's asynchronous load and turns its result into the app's LicenseStatus
    /// through ConvertLicenseStatus.
    /// </summary>
    public async Task<LicenseStatus> LoadLicense()
    {
        try
        {
            var licenseStatus = await LicenseMgrSharp.LicenseMgrSharp.LoadLicenseAsync();
            return ConvertLicenseStatus(licenseStatus);
        }
        catch (Exception e)
        {
            Logger.Error(e, $@"License Load error: {e.Message}");
            throw;
        }
    }

    /// <summary>
    /// checkLicenseUsed is passed straight to the library; the middleware first calls with true
    /// and, after the user acknowledges a UsedLicenseError, calls again with false.
    /// </summary>
    public CheckResultType InstallLicense(string[] paths, bool checkLicenseUsed)
    {
        try
        {
            var result = LicenseMgrSharp.LicenseMgrSharp.InstallLicenses(paths, checkLicenseUsed);
            return ConvertCheckResult(result);
        }
        catch (IOException e)
        {
            Logger.Error(e, $@"LicenseFile IO error: {e.Message}");
            throw;
        }
        catch (Exception e)
        {
            Logger.Error(e, $@"LicenseFile Install error: {e.Message}");
            throw;
        }
    }

    /// <summary>
    /// Applies files that an install check reported as UpgradeSuccess; the middleware calls this
    /// only after the user confirms the upgrade.
    /// </summary>
    public void UpgradeLicense(string[] paths)
    {
        try
        {
            LicenseMgrSharp.LicenseMgrSharp.UpgradeLicenses(paths);
        }
        catch (IOException e)
        {
            Logger.Error(e, $@"LicenseFile IO error: {e.Message}");
            throw;
        }
        catch (Exception e)
        {
            Logger.Error(e, $@"LicenseFile Install error: {e.Message}");
            throw;
        }
    }

    public void InstallTrialLicense(FeatureType type)
    {
        try
        {
            // The app feature type is converted first, so None or any unlisted value reaches the
            // library as None.
            LicenseMgrSharp.LicenseMgrSharp.InstallTrialLicense(ConvertLicenseTypeToLicenseMgr(type));
        }
        catch (Exception e)
        {
            Logger.Error(e, $@"TrialLicense Install error: {e.Message}");
            throw;
        }
    }

    public void UninstallLicense()
    {
        try
        {
            LicenseMgrSharp.LicenseMgrSharp.UninstallLicense();
        }
        catch (Exception e)
        {
            Logger.Error(e, $@"Uninstall License Install error: {e.Message}");
            throw;
        }
    }

    public void CreateRequestFile(string path)
    {
        try
        {
            LicenseMgrSharp.LicenseMgrSharp.CreateRequestFile(path);
        }
        catch (Exception e)
        {
            Logger.Error(e, $@"Request File create error: {e.Message}");
            throw;
        }
    }

    /// <summary>
    /// ExtensionSuccess is folded into Success, so callers never see it as a separate result; any
    /// value not listed falls out of the switch to UnknownError.
    /// </summary>
    private CheckResultType ConvertCheckResult(LicenseMgrSharp.CheckResultType checkResultType)
    {
        switch (checkResultType)
        {
            case LicenseMgrSharp.CheckResultType.Success:
                return CheckResultType.Success;
            case LicenseMgrSharp.CheckResultType.ExtensionSuccess:
                return CheckResultType.Success;
            case LicenseMgrSharp.CheckResultType.UpgradeSuccess:
                return CheckResultType.UpgradeSuccess;
            case LicenseMgrSharp.CheckResultType.IncludePermanentError:
                return CheckResultType.IncludePermanentError;
            case LicenseMgrSharp.CheckResultType.MultipleFeaturesError:
                return CheckResultType.MultipleFeaturesError;
            case LicenseMgrSharp.CheckResultType.DowngradeError:
                return CheckResultType.DowngradeError;
            case LicenseMgrSharp.CheckResultType.AlreadyPermanentError:
                return CheckResultType.AlreadyPermanentError;
            case LicenseMgrSharp.CheckResultType.DuplicateEidError:
                return CheckResultType.DuplicateEidError;
            case LicenseMgrSharp.CheckResultType.UsedLicenseError:
                return CheckResultType.UsedLicenseError;
            case LicenseMgrSharp.CheckResultType.UnknownError:
                return CheckResultType.UnknownError;
        }

        return CheckResultType.UnknownError;
    }
    
    /// <summary>
    /// Copies field by field through the enum converters; the start and end dates pass through
    /// unchanged and stay null when the library gives none.
    /// </summary>
    private LicenseStatus ConvertLicenseStatus(LicenseMgrSharp.LicenseStatus licenseStatus)
    {
        return new LicenseStatus
        {
            LicenseStatusType = ConvertLicenseType(licenseStatus.LicenseStatusType),
            LicenseModelType = ConvertLicenseModelType(licenseStatus.LicenseModelType),
            FeatureType = ConvertLicenseType(licenseStatus.FeatureType),
            LicenseStartDate = licenseStatus.LicenseStartDate,
            LicenseEndDate = licenseStatus.LicenseEndDate
        };
    }

    /// <summary>
    /// Unlisted status values become NotRegistered, which matches the default that LicenseStatus
    /// starts with.
    /// </summary>
    private LicenseStatusType ConvertLicenseType(LicenseMgrSharp.LicenseStatusType licenseStatusType)
    {
        switch (licenseStatusType)
        {
            case LicenseMgrSharp.LicenseStatusType.Valid:
                return LicenseStatusType.Valid;
            case LicenseMgrSharp.LicenseStatusType.Invalid:
                return LicenseStatusType.Invalid;
            case LicenseMgrSharp.LicenseStatusType.ExpiredSoon:
                return LicenseStatusType.ExpiringSoon;
            case LicenseMgrSharp.LicenseStatusType.NotRegistered:
                return LicenseStatusType.NotRegistered;
            default:
                return LicenseStatusType.NotRegistered;
        }
    }

    /// <summary>
    /// Any model value not listed becomes None, the same as an explicit None.
    /// </summary>
    private LicenseModelType ConvertLicenseModelType(LicenseMgrSharp.LicenseModelType licenseModelType)
    {
        switch (licenseModelType)
        {
            case LicenseMgrSharp.LicenseModelType.Trial:
                return LicenseModelType.Trial;
            case LicenseMgrSharp.LicenseModelType.Unit:
                return LicenseModelType.Unit;
            case LicenseMgrSharp.LicenseModelType.Term:
                return LicenseModelType.Term;
            case LicenseMgrSharp.LicenseModelType.Permanent:
                return LicenseModelType.Permanent;
            case LicenseMgrSharp.LicenseModelType.None:
                return LicenseModelType.None;
            default:
                return LicenseModelType.None;
        }
    }

    /// <summary>
    /// Overload of ConvertLicenseType chosen by argument type; anything other than Lite or Full
    /// becomes None.
    /// </summary>
    private FeatureType ConvertLicenseType(LicenseMgrSharp.FeatureType featureType)
    {
        switch (featureType)
        {
            case LicenseMgrSharp.FeatureType.Lite:
                return FeatureType.Lite;
            case LicenseMgrSharp.FeatureType.Full:
                return FeatureType.Full;
            case LicenseMgrSharp.FeatureType.None:
            default:
                return FeatureType.None;
        }
    }

    /// <summary>
    /// Reverse of the mapping above, used only by InstallTrialLicense.
    /// </summary>
    private LicenseMgrSharp.FeatureType ConvertLicenseTypeToLicenseMgr(FeatureType featureType)
    {
        switch (featureType)
        {
            case FeatureType.Lite:
                return LicenseMgrSharp.FeatureType.Lite;
            case FeatureType.Full:
                return LicenseMgrSharp.FeatureType.Full;
            case FeatureType.None:
            default:
                return LicenseMgrSharp.FeatureType.None;
        }
    }
}
