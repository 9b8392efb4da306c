/*
 * Sets up NLog in code and writes start and exit banners with system details. InitializeLogger
 * replaces LogManager.Configuration with a rolling file target and a trace target, each wrapped to
 * write asynchronously, then logs app version, OS, IP addresses, culture and runtime.
 * FinalizeLogger logs the exit banner and shuts NLog down, which flushes the async queues. The
 * static fields read the system details once, when the class is first used.
 */
using ImTools;
using Microsoft.Win32;
using NLog;
using NLog.Config;
using NLog.Layouts;
using NLog.Targets;
using NLog.Targets.Wrappers;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;

namespace NorviniaPortal.Models.Middlewares;

public static class LoggerManager
{
    /// <summary>
    /// Read once per process; the three registry values below come from the Windows NT
    /// CurrentVersion key.
    /// </summary>
    private static readonly string OsVersion = Environment.OSVersion.VersionString;
    private static readonly string OsProductName = GetRegistryValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", @"ProductName");
    private static readonly string OsRelease = GetRegistryValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ReleaseId");
    private static readonly string OsBuild = GetRegistryValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentBuild");
    private static readonly string OsBit = Environment.Is64BitOperatingSystem ? "64 bit" : "32 bit";
    private static readonly string ProcessBit = Environment.Is64BitProcess ? "64 bit" : "32 bit";
    private static readonly string AppAssemblyVersion = Assembly.GetExecutingAssembly().GetName().Version?.ToString();
    private static readonly string CurrentCulture = CultureInfo.CurrentCulture.Name;

    /// <summary>
    /// Recomputed on each read; every address of the local host name is followed by a space, so two
    /// addresses give "a b " with a trailing space.
    /// </summary>
    private static string IpAddresses
    {
        get
        {
            var addrs = Dns.GetHostAddresses(Dns.GetHostName());
            var addr = string.Empty;
            addrs.ForEach(a => { addr += a + " "; });

            return addr;
        }
    }


    internal static void InitializeLogger()
    {
        var config = new LoggingConfiguration();
        // The log folder sits beside the license addon folder under local application data.
        var directoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "Selnevel", "MultiCameraOrchestrationCore", "Log");

        // Each line holds time, level cut to three letters (INF, ERR), thread id, calling method,
        // message and full exception text. Above 10 MB (10 × 1024 × 1024 = 10,485,760 bytes) the
        // log rolls into numbered archives, keeping at most 10.
        var fileTarget = new FileTarget
        {
            FileName = Path.Combine(directoryPath, "NorviniaCoreUI.log"),
            Header = string.Empty,
            Footer = string.Empty,
            Layout = "${longdate} | ${level:uppercase=true:truncate=3} | [${threadid}] | ${callsite:className=false:methodName=true}() | ${message} ${exception:format=tostring}",
            MaxArchiveFiles = 10,
            ArchiveAboveSize = 1024 * 1024 * 10,
            ArchiveNumbering = ArchiveNumberingMode.Rolling,
            ArchiveFileName = Path.Combine(directoryPath, "NorviniaCoreUI_{#}.log")
        };

        var traceTarget = new TraceTarget();
        var asyncFileTarget = new AsyncTargetWrapper(fileTarget);
        var asyncTraceTarget = new AsyncTargetWrapper(traceTarget);

        // The file gets Info and above while trace also gets Debug, so Debug messages appear only
        // in trace output.
        config.AddRule(LogLevel.Info, LogLevel.Fatal, asyncFileTarget);
        config.AddRule(LogLevel.Debug, LogLevel.Fatal, asyncTraceTarget);

        LogManager.Configuration = config;
        // Flushes and closes targets on process exit even when FinalizeLogger is never reached.
        LogManager.AutoShutdown = true;

        LogManager.GetCurrentClassLogger().Info(@"======================================");
        LogManager.GetCurrentClassLogger().Info(@"=========== NorviniaCoreUI START ==========");
        LogManager.GetCurrentClassLogger().Info(@"======================================");
        LogManager.GetCurrentClassLogger().Info($@"---- Ver. {AppAssemblyVersion} / {ProcessBit}");
        LogManager.GetCurrentClassLogger().Info($@"---- {OsVersion}");
        LogManager.GetCurrentClassLogger().Info($@"---- {OsProductName} / {OsRelease}.{OsBuild} / {OsBit}");
        LogManager.GetCurrentClassLogger().Info($@"---- {IpAddresses}");
        LogManager.GetCurrentClassLogger().Info($@"---- CurrentCulture: {CurrentCulture}");
        LogManager.GetCurrentClassLogger().Info($@"---- Framework: {RuntimeInformation.FrameworkDescription}");
    }

    internal static void FinalizeLogger()
    {
        LogManager.GetCurrentClassLogger().Info(@"======================================");
        LogManager.GetCurrentClassLogger().Info(@"=========== NorviniaCoreUI EXIT ===========");
        LogManager.GetCurrentClassLogger().Info(@"======================================");
        // Flushes the async wrappers and closes the file; later log calls are not written.
        LogManager.Shutdown();
    }

    /// <summary>
    /// Returns the value as text: empty when the value is missing under an existing key, and null
    /// when the key does not exist, which the banner prints as empty.
    /// </summary>
    private static string GetRegistryValue(string keyname, string valuename)
    {
        var value = Registry.GetValue(keyname, valuename, string.Empty);

        return value?.ToString();
    }
}
