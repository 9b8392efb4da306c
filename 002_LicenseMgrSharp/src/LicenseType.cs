/*
 * Enums shared by the licence code. The unified cache writes them through JsonStringEnumConverter
 * as camelCase names, so renaming a member changes the stored JSON, while CheckResultType members
 * carry fixed numbers.
 */
namespace LicenseMgrSharp
{
    /// <summary>
    /// 機能の種類
    /// </summary>
    public enum FeatureType
    {
        Lite,
        Full,
        /// <summary>
        /// None is last, so default(FeatureType) is Lite; code that means no feature must set None
        /// explicitly.
        /// </summary>
        None
    }

    /// <summary>
    /// ライセンスモデル
    /// </summary>
    public enum LicenseModelType
    {
        Trial,
        Unit,
        Term,
        Permanent,
        /// <summary>
        /// Same ordering as FeatureType: default(LicenseModelType) is Trial, not None.
        /// </summary>
        None
    }

    /// <summary>
    /// ライセンス認識時の処理結果
    /// </summary>
    public enum CheckResultType
    {
        /// <summary>
        /// 成功
        /// </summary>
        Success = 0,
        /// <summary>
        /// 延長成功
        /// </summary>
        ExtensionSuccess = 1,
        /// <summary>
        /// アップグレード成功
        /// </summary>
        UpgradeSuccess = 2,
        /// <summary>
        /// Perm失敗　単体以外が含まれている
        /// </summary>
        IncludePermanentError = 3,
        /// <summary>
        /// 異なる機能が含まれている
        /// </summary>
        MultipleFeaturesError = 4,
        /// <summary>
        /// Perm失敗　ダウンブレードエラー
        /// </summary>
        DowngradeError = 5,
        /// <summary>
        /// Perm中のPermは無し
        /// </summary>
        AlreadyPermanentError = 6,
        /// <summary>
        /// EIDが現在のEIDセットと被る
        /// </summary>
        DuplicateEidError = 7,
        /// <summary>
        /// 認識済みのライセンス
        /// </summary>
        UsedLicenseError = 8,
        /// <summary>
        /// UnKnown
        /// </summary>
        UnknownError = 9
    }

    /// <summary>
    /// ライセンスの状態
    /// </summary>
    public enum LicenseStatusType
    {
        /// <summary>
        /// GetTotalLicenseStatus also gives Valid for an end date more than 13 days ahead or for no
        /// end date at all.
        /// </summary>
        Valid,
        ExpiredSoon,
        Invalid,
        NotRegistered
    }
}
