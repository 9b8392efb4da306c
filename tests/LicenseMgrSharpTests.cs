/*
 * The licence library's jobs through its entry class on a temporary root, behind the licence
 * runtime's stand-in, which refuses every licence file.
 */
using System.Globalization;
using LicenseMgrSharp;
using Xunit;
using Library = LicenseMgrSharp.LicenseMgrSharp;

namespace Norvinia.Tests;

/// <summary>
/// The collection keeps these tests and PortalLicenceJobTests from running in parallel, since both
/// point the library's static root at different folders.
/// </summary>
[Collection(LicenceRootCollection.Name)]
public class LicenseMgrSharpTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own empty root, which the
    /// constructor lays out and Dispose deletes with everything under it.
    /// </summary>
    private readonly string _root = Directory.CreateTempSubdirectory("licence-root-").FullName;

    public LicenseMgrSharpTests() => Library.Initialize(_root);

    public void Dispose() => Directory.Delete(_root, true);

    private string PathOf(params string[] parts) => Path.Combine([_root, .. parts]);

    /// <summary>
    /// Formatting in the invariant culture keeps the slashes literal; under a culture with another
    /// date separator the custom format would write that separator instead.
    /// </summary>
    private static string Day(int daysFromToday) => DateTime.Today.AddDays(daysFromToday).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);

    private void WriteStatusJson(string folder, string id, int endDaysFromToday)
    {
        // Any folder other than cache writes the processed copy; the start date is always thirty
        // days back, so only the id and the end date vary.
        File.WriteAllText(PathOf(folder == "cache" ? ["cache", "system_license_json"] : ["storage", "processed", "system_license_json"]),
            $$"""{"id":"{{id}}","type":"term","startDate":"{{Day(-30)}}","endDate":"{{Day(endDaysFromToday)}}"}""");
    }

    [Fact]
    public void Initialize_LaysOutFoldersAppInfosAndTrialPlaceholders()
    {
        Assert.All(SettingConstants.SubFolders, folder => Assert.True(Directory.Exists(PathOf(folder)), folder));
        Assert.Equal(SettingConstants.AppInfos[0], File.ReadAllText(PathOf("apps", "app_1", "app.info")));
        Assert.Equal(SettingConstants.AppInfos[1], File.ReadAllText(PathOf("apps", "app_2", "app.info")));
        Assert.True(File.Exists(PathOf("trial", "app_2", "lservrc")));
    }

    [Fact]
    public async Task LoadLicenseAsync_WithNothingRecognised_IsNotRegisteredAndCached()
    {
        var status = await Library.LoadLicenseAsync();

        Assert.Equal(LicenseStatusType.NotRegistered, status.LicenseStatusType);
        Assert.Equal(FeatureType.None, status.FeatureType);
        // The cached JSON uses camelCase names and a space after each colon, which this substring
        // check depends on.
        Assert.Contains("\"licenseStatusType\": \"notRegistered\"", File.ReadAllText(PathOf("cache", "unified_license.json")));
    }

    /// <summary>
    /// An end 31 days out is stored as 30 and rates Valid; 11 days out becomes 10 and rates
    /// ExpiredSoon, so the expiry-soon line lies between the two.
    /// </summary>
    [Theory]
    [InlineData(31, LicenseStatusType.Valid)]
    [InlineData(11, LicenseStatusType.ExpiredSoon)]
    public async Task LoadLicenseAsync_WithRecognisedLicence_RatesItsEndDateAndSeedsTheProcessedCopy(int endDaysFromToday, LicenseStatusType expected)
    {
        // Id 2 in the cached status is what yields FeatureType.Full below.
        WriteStatusJson("cache", "2", endDaysFromToday);

        var status = await Library.LoadLicenseAsync();

        Assert.Equal(expected, status.LicenseStatusType);
        Assert.Equal(FeatureType.Full, status.FeatureType);
        Assert.Equal(LicenseModelType.Term, status.LicenseModelType);
        // The stored end date is moved back one day, and the cache writes dates as yyyy/MM/dd.
        Assert.Equal(DateTime.Today.AddDays(endDaysFromToday - 1), status.LicenseEndDate);
        Assert.Contains($"\"licenseEndDate\": \"{Day(endDaysFromToday - 1)}\"", File.ReadAllText(PathOf("cache", "unified_license.json")));
        // Loading also leaves a processed copy of the recognised status behind.
        Assert.True(File.Exists(PathOf("storage", "processed", "system_license_json")));
    }

    [Fact]
    public async Task LoadLicenseAsync_WithOnlyAProcessedStatusLeft_IsInvalid()
    {
        // With no cached status, the leftover processed copy with id 1 gives the Lite edition but
        // an Invalid status.
        WriteStatusJson("processed", "1", 100);

        var status = await Library.LoadLicenseAsync();

        Assert.Equal(LicenseStatusType.Invalid, status.LicenseStatusType);
        Assert.Equal(FeatureType.Lite, status.FeatureType);
    }

    [Fact]
    public void InstallLicenses_WithAFileTheRuntimeRefuses_IsUnknownErrorAndWritesNothing()
    {
        var file = Path.Combine(_root, "new.lic");
        File.WriteAllText(file, "not a licence");

        // The refusal comes back as UnknownError rather than an exception, and leaves the queue,
        // the licence folders and the processed EID list untouched.
        Assert.Equal(CheckResultType.UnknownError, Library.InstallLicenses([file], true));
        Assert.Empty(Directory.GetFiles(PathOf("storage", "queue")));
        Assert.Empty(Directory.GetFiles(PathOf("license"), "*", SearchOption.AllDirectories));
        Assert.False(File.Exists(PathOf("storage", "processed", "processed_eid.json")));
    }

    [Fact]
    public void InstallTrialLicense_PlacesTheEditionsTrialFile()
    {
        Library.InstallTrialLicense(FeatureType.Full);

        Assert.True(File.Exists(PathOf("license", "app_2", "lservrc")));
        Assert.False(File.Exists(PathOf("license", "app_1", "lservrc")));
        // Assert.Throws matches the exact type, so the library must throw a plain Exception for
        // FeatureType.None, not a subclass of it.
        Assert.Throws<Exception>(() => Library.InstallTrialLicense(FeatureType.None));
    }

    [Fact]
    public void UninstallLicense_RemovesLicencesQueueAndProcessedStatusButKeepsUsedEids()
    {
        Library.InstallTrialLicense(FeatureType.Lite);
        File.WriteAllText(PathOf("storage", "queue", "waiting.lic"), string.Empty);
        WriteStatusJson("processed", "1", 100);
        File.WriteAllText(PathOf("storage", "processed", "processed_eid.json"), "[\"E1\"]");

        Library.UninstallLicense();

        Assert.False(File.Exists(PathOf("license", "app_1", "lservrc")));
        Assert.Empty(Directory.GetFiles(PathOf("storage", "queue")));
        Assert.False(File.Exists(PathOf("storage", "processed", "system_license_json")));
        // The processed EID list survives the uninstall, although the processed status file beside
        // it is deleted.
        Assert.Equal(["E1"], LicenseSettingManager.GetProcessedEidList());
    }

    [Fact]
    public void CreateRequestFile_CopiesTheRuntimesRequestAndFailsWithoutOne()
    {
        var destination = Path.Combine(_root, "out.req");
        // Before the runtime's request.json exists the copy fails with exactly IOException, since
        // Assert.Throws does not accept subclasses such as FileNotFoundException.
        Assert.Throws<IOException>(() => Library.CreateRequestFile(destination));

        File.WriteAllText(PathOf("request", "request.json"), "{\"request\":1}");
        Library.CreateRequestFile(destination);

        Assert.Equal("{\"request\":1}", File.ReadAllText(destination));
    }

    [Fact]
    public void QueueScans_SkipFilesTheRuntimeRefuses()
    {
        File.WriteAllText(PathOf("storage", "queue", "a.lic"), "a");
        File.WriteAllText(PathOf("storage", "queue", "b.lic"), "b");

        // Both queued files are refused, so the scans find nothing: zero queued days, no file path
        // and no EIDs; an empty candidate list also gives no trial file.
        Assert.Equal(0, LicenseSettingManager.GetQueueLicenseDuration());
        Assert.Null(LicenseSettingManager.GetQueueLicenseFilePath());
        Assert.Empty(LicenseSettingManager.GetQueueLicensesEidList());
        Assert.Null(LicenseSettingManager.GetMaxTrialDayLicenseFilePath([]));
    }
}
