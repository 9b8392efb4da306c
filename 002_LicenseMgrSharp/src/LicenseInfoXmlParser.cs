/*
 * Reads the licence-info XML that the licence runtime returns for a licence file:
 * <licenseInfo><featureName/><featureVersion/><eid/><licenseModel/><trialDays/></licenseInfo>.
 * The licence model uses the words of the status JSON, and trialDays is -1 for no limit.
 */
using System.Xml.Linq;

namespace LicenseMgrSharp
{
    internal class LicenseInfoXmlParser
    {
        public static int GetTrialDays(string xml)
        {
            return int.Parse(XDocument.Parse(xml).Root!.Element("trialDays")!.Value);
        }

        public static LicenseParseResult GetLicenseParseResult(string xml)
        {
            var root = XDocument.Parse(xml).Root!;
            return new LicenseParseResult
            {
                FeatureName = (string?)root.Element("featureName") ?? string.Empty,
                FeatureVersion = (string?)root.Element("featureVersion") ?? string.Empty,
                Eid = (string?)root.Element("eid") ?? string.Empty,
                LicenseModelType = (string?)root.Element("licenseModel") switch
                {
                    "trial" => LicenseModelType.Trial,
                    "trial_nodelock" => LicenseModelType.Unit,
                    "term" => LicenseModelType.Term,
                    "permanent" => LicenseModelType.Permanent,
                    _ => LicenseModelType.None
                }
            };
        }
    }
}
