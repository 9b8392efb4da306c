/*
 * Example of the licence library: lays out the root folder given first, prints the licence status,
 * and, given licence files after it, installs them and prints the check's result.
 * Usage: dotnet run --project 002_LicenseMgrSharp/example -- ROOT [LICENCE_FILE ...]
 */
using LicenseMgrSharp;

if (args.Length == 0)
{
    Console.Error.WriteLine("usage: LicenseMgrSharp.Example ROOT [LICENCE_FILE ...]");
    return 2;
}

LicenseMgrSharp.LicenseMgrSharp.Initialize(Path.GetFullPath(args[0]));
var status = await LicenseMgrSharp.LicenseMgrSharp.LoadLicenseAsync();
Console.WriteLine($"Status: {status.LicenseStatusType}, feature: {status.FeatureType}, model: {status.LicenseModelType}, " +
                  $"from {status.LicenseStartDate:yyyy/MM/dd} to {status.LicenseEndDate:yyyy/MM/dd}");

if (args.Length > 1)
{
    var result = LicenseMgrSharp.LicenseMgrSharp.InstallLicenses(args[1..].Select(Path.GetFullPath).ToArray(), true);
    Console.WriteLine($"Install: {result}");
}
return 0;
