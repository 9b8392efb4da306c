/*
 * Turns licence states into decisions. GetTotalLicenseStatus merges the processed status, the
 * currently recognised licence and the days waiting in the queue into the LicenseStatus that is
 * written to the cache. ValidateLicenseParseResults checks a batch of parsed queued licences
 * against the current licence and the known EIDs, and returns a CheckResultType. ValidateEid does
 * the EID uniqueness part, and CreateEmptySystemStatus supplies the value for nothing registered,
 * used whenever no status can be read.
 */
using LicenseMgrSharp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LicenseMgrSharp
{
    internal class LicenseStatusHelper
    {
        /// <summary>
        /// ライセンスの状態からLicenseStatus型リストを作成
        /// </summary>
        /// <param name="processedStatus">処理済みの認識したライセンス</param>
        /// <param name="currentStatus">認識したライセンスのステータス</param>
        /// <param name="queueLicenseDuration">キュー内ライセンスの日数</param>
        /// <returns></returns>
        public static LicenseStatus GetTotalLicenseStatus(SystemLicenseStatus processedStatus, SystemLicenseStatus currentStatus, int queueLicenseDuration)
        {
            LicenseStatus result = new LicenseStatus();

            if (currentStatus.FeatureType != FeatureType.None)
            {
                DateTime today = DateTime.Today;
                // Queued days extend the current end date before the check; e.g. an end date 5
                // days away plus 7 queued days lands 12 days away and gives ExpiredSoon, while 10
                // queued days land it 15 days away and give Valid. A null end date always gives
                // Valid here.
                DateTime? licenseEndDate = currentStatus.LicenseEndDate?.AddDays(queueLicenseDuration);
                // The window is inclusive at both ends, from today up to today plus 13 days.
                if (licenseEndDate != null && licenseEndDate >= today && licenseEndDate <= today.AddDays(13))
                {
                    result.LicenseStatusType = LicenseStatusType.ExpiredSoon;
                }
                else
                {
                    result.LicenseStatusType = LicenseStatusType.Valid;
                }

                // Once a processed status exists, the start date comes from it, while feature,
                // model and extended end date come from the current licence.
                if (processedStatus.FeatureType == FeatureType.None)
                {
                    result.FeatureType = currentStatus.FeatureType;
                    result.LicenseModelType = currentStatus.LicenseModelType;
                    result.LicenseStartDate = currentStatus.LicenseStartDate;
                    result.LicenseEndDate = currentStatus.LicenseEndDate?.AddDays(queueLicenseDuration);
                }
                else
                {
                    result.FeatureType = currentStatus.FeatureType;
                    result.LicenseModelType = currentStatus.LicenseModelType;
                    result.LicenseStartDate = processedStatus.LicenseStartDate;
                    result.LicenseEndDate = currentStatus.LicenseEndDate?.AddDays(queueLicenseDuration);
                }
            }
            else
            {
                // With no current licence, nothing processed means NotRegistered, while a
                // processed status left over means Invalid and reports that status unchanged.
                if (processedStatus.FeatureType == FeatureType.None)
                {
                    result.LicenseStatusType = LicenseStatusType.NotRegistered;
                    result.FeatureType = currentStatus.FeatureType;
                    result.LicenseModelType = currentStatus.LicenseModelType;
                    result.LicenseStartDate = currentStatus.LicenseStartDate;
                    result.LicenseEndDate = currentStatus.LicenseEndDate;
                }
                else
                {
                    result.LicenseStatusType = LicenseStatusType.Invalid;
                    result.FeatureType = processedStatus.FeatureType;
                    result.LicenseModelType = processedStatus.LicenseModelType;
                    result.LicenseStartDate = processedStatus.LicenseStartDate;
                    result.LicenseEndDate = processedStatus.LicenseEndDate;
                }
            }
            return result;
        }

        /// <summary>
        /// 認識済みライセンス、認識待ちライセンスの情報を確認し、認識待ちのライセンスを認識
        /// </summary>
        /// <param name="results">キュー内のライセンスのパース結果</param>
        /// <param name="currentStatus">認識したライセンス</param>
        /// <param name="eid">認識したライセンスのeid</param>
        /// <param name="queueEidList">キュー内のライセンスのEIDリスト</param>
        /// <param name="processedEidList">処理済みのライセンスのEIDリスト</param> 
        /// <returns></returns>
        public static CheckResultType ValidateLicenseParseResults(List<LicenseParseResult> results, LicenseStatus currentStatus, string eid, List<string> queueEidList, List<string> processedEidList)
        {
            // キュー内のライセンスのパース結果が空、null の場合
            if (results == null || results.Count == 0)
            {
                return CheckResultType.UnknownError;
            }

            // LicenseParseResult の FeatureName,FeatureVersion,Eid が空の場合
            if(results.Any(r => string.IsNullOrEmpty(r.FeatureName) || string.IsNullOrEmpty(r.FeatureVersion) || string.IsNullOrEmpty(r.Eid)))
            {
                return CheckResultType.UnknownError;
            }

            // 処理済みのライセンスと重複した場合
            if (processedEidList != null && processedEidList.Any(e => results.Any(r => r.Eid == e)))
            {
                // Checked before duplicates, so a batch that is both used and duplicated reports
                // this; one matching EID rejects the whole batch.
                return CheckResultType.UsedLicenseError;
            }
            
            // EIDが重複している場合
            if (!ValidateEid(results, eid, queueEidList))
            {
                // ValidateEid also fails on a null eid or queue list, and that case is reported as
                // a duplicate here.
                return CheckResultType.DuplicateEidError;
            }

            // 基準となる Feature を取得
            string baseFeatureName = results[0].FeatureName;
            // The first result sets the feature name and version that every other result must
            // match.
            string baseFeatureVersion = results[0].FeatureVersion;

            // FeatureName や Feature Version が異なるものが含まれる場合
            if (results.Any(r => r.FeatureName != baseFeatureName || r.FeatureVersion != baseFeatureVersion))
            {
                return CheckResultType.MultipleFeaturesError;
            }

            // Permanent モデルを取得
            int permanentCount = results.Count(r => r.LicenseModelType == LicenseModelType.Permanent);

            // Permanent が2件以上、または Permanent が1件 かつ LicenseParseResultが2件以上の場合
            if (permanentCount > 1 || (permanentCount >= 1 && results.Count > 1))
            {
                // A Permanent licence is accepted only alone: one Permanent plus one Term gives
                // this error, as do two Permanents.
                return CheckResultType.IncludePermanentError;
            }

            // With no current licence, or below with a Trial one, any consistent batch succeeds,
            // so a trial can move to either edition.
            if (currentStatus.FeatureType == FeatureType.None)
            {
                return CheckResultType.Success;
            }

            // 現在のライセンスが Trial の場合は、成功
            if (currentStatus.LicenseModelType == LicenseModelType.Trial)
            {
                return CheckResultType.Success;
            }

            // 認識待ちのライセンスが Lite の場合
            if (baseFeatureName == FeatureConstants.FeatureNameApp1)
            {
                // Same edition: a Permanent current licence takes nothing more; a single Permanent
                // result gives Success; any other batch gives ExtensionSuccess.
                if (currentStatus.FeatureType == FeatureType.Lite)
                {
                    if (currentStatus.LicenseModelType == LicenseModelType.Permanent)
                    {
                        return CheckResultType.AlreadyPermanentError;
                    }
                    else if (permanentCount == 1 && results.Count == 1)
                    {
                        return CheckResultType.Success;
                    }
                    else
                    {
                        return CheckResultType.ExtensionSuccess;
                    }
                }
                else if (currentStatus.FeatureType == FeatureType.Full)
                {
                    // A Lite batch onto a Full licence is rejected.
                    return CheckResultType.DowngradeError;
                }
            }

            // 認識待ちのライセンスが Full の場合
            else if (baseFeatureName == FeatureConstants.FeatureNameApp2)
            {
                if (currentStatus.FeatureType == FeatureType.Lite)
                {
                    // A Full batch onto Lite upgrades, whatever the current model or the models in
                    // the batch.
                    return CheckResultType.UpgradeSuccess;
                }
                else 
                {
                    if (currentStatus.LicenseModelType == LicenseModelType.Permanent)
                    {
                        return CheckResultType.AlreadyPermanentError;
                    }
                    else if (permanentCount == 1 && results.Count == 1)
                    {
                        return CheckResultType.Success;
                    }
                    else
                    {
                        return CheckResultType.ExtensionSuccess;
                    }
                }
            }

            // Reached only when the feature name matches neither FeatureConstants value.
            return CheckResultType.UnknownError; ;
        }

        /// <summary>
        /// 空のライセンスステータス作成
        /// </summary>
        public static SystemLicenseStatus CreateEmptySystemStatus()
        {
            // Both enums are set to None explicitly, because the default of each is its first
            // member, not None.
            return new SystemLicenseStatus()
            {
                LicenseModelType = LicenseModelType.None,
                FeatureType = FeatureType.None,
                LicenseStartDate = null,
                LicenseEndDate = null
            };
        }

        /// <summary>
        /// リスト間のEIDの重複チェック
        /// </summary>
        /// <param name="results"></param>
        /// <param name="eid"></param>
        /// <param name="eidList"></param>
        /// <returns></returns>
        public static bool ValidateEid(List<LicenseParseResult> results, string eid, List<string> eidList)
        {
            if (results == null || eidList == null || eid == null)
            {
                return false;
            }
            // Joins the queued EIDs, the current EID and the given list, so a repeat anywhere
            // counts, including two queued files with one EID; e.g. results A and B with eid C and
            // list D give 4 distinct of 4, true, while results A with eid A give false.
            IEnumerable<string> targetList = results.Select(r => r.Eid).Append(eid).Concat(eidList);

            // 配列の要素が全て一意かどうかを判定する
            return targetList.Distinct().Count() == targetList.Count();
        }

            
    }
}
