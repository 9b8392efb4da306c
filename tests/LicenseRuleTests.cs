/*
 * The licence library's rules that need no root folder: the check of new licence files, the merged
 * status, and the status JSON and licence-info XML readers.
 */
using LicenseMgrSharp;
using Xunit;

namespace Norvinia.Tests;

public class LicenseRuleTests
{
    /// <summary>
    /// Every parsed licence carries version 1.0, so only the feature name, the model and the EID
    /// vary between cases.
    /// </summary>
    private static LicenseParseResult Parsed(string featureName, LicenseModelType model, string eid) =>
        new() { FeatureName = featureName, FeatureVersion = "1.0", Eid = eid, LicenseModelType = model };

    private static LicenseStatus Current(FeatureType feature, LicenseModelType model) =>
        new() { FeatureType = feature, LicenseModelType = model };

    /// <summary>
    /// Validate fixes the third argument to CURRENT and both EID lists to empty. The first test
    /// shows that an EID equal to the third argument, or found in the fourth list, gives
    /// DuplicateEidError. An EID found in the fifth list gives UsedLicenseError.
    /// </summary>
    private static CheckResultType Validate(LicenseStatus current, params LicenseParseResult[] results) =>
        LicenseStatusHelper.ValidateLicenseParseResults([.. results], current, "CURRENT", [], []);

    private const string Lite = FeatureConstants.FeatureNameApp1;
    private const string Full = FeatureConstants.FeatureNameApp2;

    [Fact]
    public void ValidateLicenseParseResults_RejectsUnreadableUsedDuplicateAndMixedBatches()
    {
        var none = Current(FeatureType.None, LicenseModelType.None);

        // An empty batch and a default parse result with no feature name or EID both give
        // UnknownError.
        Assert.Equal(CheckResultType.UnknownError, Validate(none));
        Assert.Equal(CheckResultType.UnknownError, Validate(none, new LicenseParseResult()));
        // A used EID is reported before a duplicate one.
        Assert.Equal(CheckResultType.UsedLicenseError, LicenseStatusHelper.ValidateLicenseParseResults(
            [Parsed(Lite, LicenseModelType.Term, "E1"), Parsed(Lite, LicenseModelType.Term, "E1")], none, "CURRENT", [], ["E1"]));
        // An EID equal to the third argument counts as a duplicate even when the fourth list is
        // empty.
        Assert.Equal(CheckResultType.DuplicateEidError, Validate(none, Parsed(Lite, LicenseModelType.Term, "CURRENT")));
        Assert.Equal(CheckResultType.DuplicateEidError, LicenseStatusHelper.ValidateLicenseParseResults(
            [Parsed(Lite, LicenseModelType.Term, "E1")], none, "CURRENT", ["E1"], []));
        // With no current licence, a batch mixing two editions, or mixing permanent and term
        // licences of one edition, is refused as a whole.
        Assert.Equal(CheckResultType.MultipleFeaturesError, Validate(none, Parsed(Lite, LicenseModelType.Term, "E1"), Parsed(Full, LicenseModelType.Term, "E2")));
        Assert.Equal(CheckResultType.IncludePermanentError, Validate(none, Parsed(Lite, LicenseModelType.Permanent, "E1"), Parsed(Lite, LicenseModelType.Term, "E2")));
    }

    [Fact]
    public void ValidateLicenseParseResults_DecidesByCurrentAndNewEdition()
    {
        var term = Parsed(Lite, LicenseModelType.Term, "E1");
        var permanent = Parsed(Lite, LicenseModelType.Permanent, "E1");
        var fullTerm = Parsed(Full, LicenseModelType.Term, "E1");

        // A Full trial does not block a Lite term the way a Full term does; it is replaced with a
        // plain Success.
        Assert.Equal(CheckResultType.Success, Validate(Current(FeatureType.None, LicenseModelType.None), term));
        Assert.Equal(CheckResultType.Success, Validate(Current(FeatureType.Full, LicenseModelType.Trial), term));
        // The same edition and model gives ExtensionSuccess, a permanent on a term is a plain
        // Success, and a term on a permanent of the same edition is AlreadyPermanentError.
        Assert.Equal(CheckResultType.ExtensionSuccess, Validate(Current(FeatureType.Lite, LicenseModelType.Term), term));
        Assert.Equal(CheckResultType.Success, Validate(Current(FeatureType.Lite, LicenseModelType.Term), permanent));
        Assert.Equal(CheckResultType.AlreadyPermanentError, Validate(Current(FeatureType.Lite, LicenseModelType.Permanent), term));
        Assert.Equal(CheckResultType.DowngradeError, Validate(Current(FeatureType.Full, LicenseModelType.Term), term));
        // A Full licence on a Lite permanent is UpgradeSuccess, so AlreadyPermanentError is not
        // raised across editions in these cases.
        Assert.Equal(CheckResultType.UpgradeSuccess, Validate(Current(FeatureType.Lite, LicenseModelType.Permanent), fullTerm));
        Assert.Equal(CheckResultType.ExtensionSuccess, Validate(Current(FeatureType.Full, LicenseModelType.Term), fullTerm));
        Assert.Equal(CheckResultType.AlreadyPermanentError, Validate(Current(FeatureType.Full, LicenseModelType.Permanent), fullTerm));
        // A feature name matching neither edition constant gives UnknownError, even with a current
        // term licence.
        Assert.Equal(CheckResultType.UnknownError, Validate(Current(FeatureType.Lite, LicenseModelType.Term), Parsed("other", LicenseModelType.Term, "E1")));
    }

    [Fact]
    public void GetTotalLicenseStatus_ExtendsTheEndDateByQueuedDaysAndKeepsTheProcessedStartDate()
    {
        var current = new SystemLicenseStatus
        {
            FeatureType = FeatureType.Lite, LicenseModelType = LicenseModelType.Term,
            LicenseStartDate = DateTime.Today, LicenseEndDate = DateTime.Today.AddDays(5)
        };
        var processed = new SystemLicenseStatus { FeatureType = FeatureType.Lite, LicenseStartDate = DateTime.Today.AddDays(-100) };

        // Ten queued days extend the current end of today+5 to today+15, while the start date
        // comes from the processed status, not the current one.
        var extended = LicenseStatusHelper.GetTotalLicenseStatus(processed, current, 10);
        Assert.Equal(LicenseStatusType.Valid, extended.LicenseStatusType);
        Assert.Equal(DateTime.Today.AddDays(15), extended.LicenseEndDate);
        Assert.Equal(DateTime.Today.AddDays(-100), extended.LicenseStartDate);

        // With five days left, eight queued days end 13 days out and rate ExpiredSoon, while nine
        // end 14 days out and rate Valid.
        Assert.Equal(LicenseStatusType.ExpiredSoon, LicenseStatusHelper.GetTotalLicenseStatus(processed, current, 8).LicenseStatusType);
        Assert.Equal(LicenseStatusType.Valid, LicenseStatusHelper.GetTotalLicenseStatus(processed, current, 9).LicenseStatusType);
    }

    [Fact]
    public void LicenseStatusJsonParser_ReadsTheRuntimesStatusAndRewritesOnlyTheEndDate()
    {
        var status = LicenseStatusJsonParser.GetSystemLicenseStatus(
            """{"id":"1","type":"trial_nodelock","startDate":"2026/01/01","endDate":"2026/02/01"}""");
        // Id 1 maps to Lite and the runtime type trial_nodelock to the Unit model, and the stored
        // end date is read back one day earlier.
        Assert.Equal(FeatureType.Lite, status.FeatureType);
        Assert.Equal(LicenseModelType.Unit, status.LicenseModelType);
        Assert.Equal(new DateTime(2026, 1, 31), status.LicenseEndDate);

        // Id 0 gives no edition, and an unrecognised id such as 7 gives neither edition nor model;
        // missing dates do not make either call throw.
        Assert.Equal(FeatureType.None, LicenseStatusJsonParser.GetSystemLicenseStatus("""{"id":"0","type":"term"}""").FeatureType);
        var invalid = LicenseStatusJsonParser.GetSystemLicenseStatus("""{"id":"7","type":"term"}""");
        Assert.Equal((FeatureType.None, LicenseModelType.None), (invalid.FeatureType, invalid.LicenseModelType));

        // The rewrite keeps the other fields, writes the given date as yyyy/MM/dd without moving
        // it back, and puts a space after each colon.
        var rewritten = LicenseStatusJsonParser.UpdateEndDateInJson("""{"id":"2","endDate":"2026/02/01"}""", new DateTime(2026, 3, 4));
        Assert.Contains("\"id\": \"2\"", rewritten);
        Assert.Contains("\"endDate\": \"2026/03/04\"", rewritten);
        // A null end date is written as an empty string, not removed.
        Assert.Contains("\"endDate\": \"\"", LicenseStatusJsonParser.UpdateEndDateInJson(rewritten, null));
    }

    [Fact]
    public void LicenseInfoXmlParser_ReadsFeatureEidModelAndTrialDays()
    {
        const string xml = "<licenseInfo><featureName>app_2</featureName><featureVersion>1.0</featureVersion>" +
                           "<eid>E9</eid><licenseModel>permanent</licenseModel><trialDays>-1</trialDays></licenseInfo>";

        var result = LicenseInfoXmlParser.GetLicenseParseResult(xml);

        Assert.Equal((Full, "1.0", "E9", LicenseModelType.Permanent), (result.FeatureName, result.FeatureVersion, result.Eid, result.LicenseModelType));
        // trialDays is returned as written, so -1 comes back unchanged.
        Assert.Equal(-1, LicenseInfoXmlParser.GetTrialDays(xml));
        // A licenceInfo element with no children gives an empty EID rather than null.
        Assert.Equal(string.Empty, LicenseInfoXmlParser.GetLicenseParseResult("<licenseInfo />").Eid);
    }
}
