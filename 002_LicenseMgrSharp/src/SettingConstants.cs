/*
 * The on-disk layout under the root folder: every sub-folder that the licence code writes into,
 * and the text of apps/app_N/app.info for each edition, Lite first.
 */
using System.Collections.Generic;
using System.IO;

namespace LicenseMgrSharp
{
    internal static class SettingConstants
    {
        public static readonly IReadOnlyList<string> SubFolders =
        [
            Path.Combine("apps", "app_1"),
            Path.Combine("apps", "app_2"),
            Path.Combine("license", "app_1"),
            Path.Combine("license", "app_2"),
            Path.Combine("trial", "app_1"),
            Path.Combine("trial", "app_2"),
            Path.Combine("storage", "queue"),
            Path.Combine("storage", "processed"),
            "cache",
            "request"
        ];

        public static readonly IReadOnlyList<string> AppInfos =
        [
            $"id=1\nfeature={FeatureConstants.FeatureNameApp1}\n",
            $"id=2\nfeature={FeatureConstants.FeatureNameApp2}\n"
        ];
    }
}
