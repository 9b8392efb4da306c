/*
 * Reads and edits the processed system status JSON. GetSystemLicenseStatus maps the string fields
 * id, type, startDate and endDate into a SystemLicenseStatus, falling back to the empty status on
 * any error. UpdateEndDateInJson rewrites only endDate and keeps the other string fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace LicenseMgrSharp
{
    internal class LicenseStatusJsonParser
    {
        public static SystemLicenseStatus GetSystemLicenseStatus(string json)
        {
            try
            {
                using JsonDocument doc = JsonDocument.Parse(json);
                var root = doc.RootElement;

                var licenseTypeId = root.GetProperty("id").GetString() ?? string.Empty;
                // A non-numeric id counts as 0, meaning None; ids other than 0, 1 or 2 throw in
                // ConvertIdToLicenseType and end as the empty status in the catch below.
                FeatureType licenseType = ConvertIdToLicenseType(int.TryParse(licenseTypeId, out var x) ? x : 0);

                var licenseModelString = root.GetProperty("type").GetString() ?? string.Empty;
                // Unknown model strings become None rather than failing, and trial_nodelock maps
                // to Unit, not Trial.
                LicenseModelType licenseModelType = licenseModelString switch
                {
                    "trial" => LicenseModelType.Trial,
                    "trial_nodelock" => LicenseModelType.Unit,
                    "term" => LicenseModelType.Term,
                    "permanent" => LicenseModelType.Permanent,
                    _ => LicenseModelType.None
                };

                // With no feature the dates are never read, so a None status may lack startDate
                // and endDate.
                if (licenseType == FeatureType.None)
                {
                    return new SystemLicenseStatus
                    {
                        LicenseModelType = licenseModelType,
                        FeatureType = licenseType,
                        LicenseStartDate = null,
                        LicenseEndDate = null
                    };
                }

                // GetProperty throws when a key is missing, which returns the empty status through
                // the catch.
                var startDateString = root.GetProperty("startDate").GetString() ?? string.Empty;
                var endDateString = root.GetProperty("endDate").GetString() ?? string.Empty;

                DateTime? startDate = ConvertDateStringToDateTime(startDateString);
                // The stored end date is moved back one day, so a file ending on day D reports D
                // minus one as LicenseEndDate.
                DateTime? endDate = ConvertDateStringToDateTime(endDateString)?.AddDays(-1);

                return new SystemLicenseStatus
                {
                    LicenseModelType = licenseModelType,
                    FeatureType = licenseType,
                    LicenseStartDate = startDate,
                    LicenseEndDate = endDate
                };
            }
            catch (Exception)
            {
                return LicenseStatusHelper.CreateEmptySystemStatus();
            }
        }

        public static string UpdateEndDateInJson(string jsonText, DateTime? endDate)
        {
            // JSONテキストを辞書に変換
            var dict = JsonSerializer.Deserialize<Dictionary<string, string>>(jsonText)
                       ?? new Dictionary<string, string>();

            // 新しいendDateで上書き

            var endDateString = endDate?.ToString("yyyy/MM/dd") ?? string.Empty;
            // Every value in the file must be a JSON string, or deserialising into
            // Dictionary<string, string> throws; a null endDate is stored as an empty string.
            dict["endDate"] = endDateString;

            // 辞書をJSON文字列に変換して返す
            return JsonSerializer.Serialize(dict, new JsonSerializerOptions
            {
                WriteIndented = true
            });
        }

        private static FeatureType ConvertIdToLicenseType(int id)
        {
            return id switch
            {
                0 => FeatureType.None,
                1 => FeatureType.Lite,
                2 => FeatureType.Full,
                _ => throw new Exception("Invalid FeatureType."),
            };
        }

        private static DateTime? ConvertDateStringToDateTime(string dateString)
        {
            // Parsing uses the invariant culture, so the slash form written above and ISO forms
            // both parse; empty or unparseable text gives null.
            if (!string.IsNullOrEmpty(dateString) && DateTime.TryParse(dateString, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
            {
                return date;
            }
            return null;
        }
    }
}
