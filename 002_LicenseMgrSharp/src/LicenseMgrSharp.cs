/*
 * The licence library's entry, called by the portal's LicenseManager. Initialize lays out the
 * root folder; LoadLicenseAsync first installs the queued licence with the most days when the
 * runtime recognises none but a processed status is left over, then merges the processed status,
 * the licence that the runtime recognises and the queued days into the status it caches and
 * returns. InstallLicenses checks new licence files against that status and the known EIDs, and
 * writes only on Success (the files replace the current licence) or ExtensionSuccess (the files
 * wait in the queue and extend the end date). The helpers' IOExceptions pass on to the caller.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace LicenseMgrSharp
{
    public static class LicenseMgrSharp
    {
        public static void Initialize(string rootFolderPath)
        {
            LicenseSettingManager.SetRootFolderPath(rootFolderPath);
            LicenseSettingManager.CreateSettingFiles();
        }

        public static Task<LicenseStatus> LoadLicenseAsync()
        {
            return Task.Run(() =>
            {
                var licenseStatus = GetTotalLicenseStatus(out var currentStatus);
                // The recognised licence has lapsed: a queued extension takes its place.
                if (licenseStatus.LicenseStatusType == LicenseStatusType.Invalid
                    && LicenseSettingManager.GetQueueLicenseFilePath() != null)
                {
                    InstallQueueLicense();
                    licenseStatus = GetTotalLicenseStatus(out currentStatus);
                }
                // Seeded after the processed status was read, so the first load of a licence takes
                // its start date from the current status.
                if (currentStatus.FeatureType != FeatureType.None)
                {
                    LicenseSettingManager.CopyProcessedSystemStatusJson();
                }
                LicenseSettingManager.CreateLicenseStatusCache(licenseStatus);
                return licenseStatus;
            });
        }

        /// <summary>
        /// UpgradeSuccess and every error write nothing: the portal asks the user and then calls
        /// UpgradeLicenses.
        /// </summary>
        public static CheckResultType InstallLicenses(string[] paths, bool checkLicenseUsed)
        {
            var results = paths.Select(ParseLicenseFile).ToList();
            var processedEidList = checkLicenseUsed ? LicenseSettingManager.GetProcessedEidList() : new List<string>();
            var result = LicenseStatusHelper.ValidateLicenseParseResults(results, GetTotalLicenseStatus(out _),
                LicenseSettingManager.GetCurrentLicenseEid(), LicenseSettingManager.GetQueueLicensesEidList(), processedEidList);

            if (result == CheckResultType.Success)
            {
                UpgradeLicenses(paths);
            }
            else if (result == CheckResultType.ExtensionSuccess)
            {
                LicenseSettingManager.CopyLicenseToQueueFolder(paths);
            }
            return result;
        }

        public static void UpgradeLicenses(string[] paths)
        {
            LicenseSettingManager.DeleteCurrentLicense();
            LicenseSettingManager.CopyLicenseToQueueFolder(paths);
            InstallQueueLicense();
        }

        public static void InstallTrialLicense(FeatureType type)
        {
            LicenseSettingManager.CopyLicenseFile(LicenseSettingManager.GetTrialLicensePath(type), LicenseSettingManager.ConvertLicenseTypeToAppId(type));
        }

        public static void UninstallLicense()
        {
            LicenseSettingManager.DeleteAllLicenses();
        }

        public static void CreateRequestFile(string path)
        {
            LicenseSettingManager.CopyRequestFile(path);
        }

        private static LicenseStatus GetTotalLicenseStatus(out SystemLicenseStatus currentStatus)
        {
            currentStatus = LicenseSettingManager.GetCurrentSystemStatus();
            return LicenseStatusHelper.GetTotalLicenseStatus(LicenseSettingManager.GetProcessedSystemStatus(), currentStatus,
                LicenseSettingManager.GetQueueLicenseDuration());
        }

        /// <summary>
        /// Installs the queued licence with the most days as the licence of its edition, records
        /// its EID and takes it out of the queue.
        /// </summary>
        private static void InstallQueueLicense()
        {
            var filePath = LicenseSettingManager.GetQueueLicenseFilePath();
            var parseResult = ParseLicenseFile(filePath);
            var featureType = parseResult.FeatureName switch
            {
                FeatureConstants.FeatureNameApp1 => FeatureType.Lite,
                FeatureConstants.FeatureNameApp2 => FeatureType.Full,
                _ => FeatureType.None
            };
            LicenseSettingManager.CopyLicenseFile(filePath, LicenseSettingManager.ConvertLicenseTypeToAppId(featureType));
            LicenseSettingManager.WriteProcessedEid(parseResult.Eid);
            LicenseSettingManager.DeleteFile(filePath);

            var currentStatus = LicenseSettingManager.GetCurrentSystemStatus();
            if (currentStatus.FeatureType != FeatureType.None)
            {
                LicenseSettingManager.UpdateProcessedSystemStatusJson(currentStatus);
            }
        }

        /// <summary>
        /// A file that the runtime refuses gives an empty result.
        /// </summary>
        private static LicenseParseResult ParseLicenseFile(string path)
        {
            var info = new StringBuilder(4096);
            return LicenseMgrWrapper.sntl_wrapper_parse_license_file(path, info, 4096) == 0
                ? LicenseInfoXmlParser.GetLicenseParseResult(info.ToString())
                : new LicenseParseResult();
        }
    }
}
