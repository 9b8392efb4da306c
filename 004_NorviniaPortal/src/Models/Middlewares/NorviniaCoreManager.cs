/*
 * Finds, starts and stops the helper executables installed beside the app, matching processes
 * first by name and then by full executable path, so same-named programs elsewhere are left alone.
 * The start and stop methods run the blocking process work on a thread-pool thread and log
 * failures instead of throwing, so callers only await completion. Starting launches only the core;
 * stopping ends both the core and the prediction process. Each Process object handled in the stop
 * loops and in IsCoreProcessRunning is disposed in a finally block, with dispose errors logged on
 * their own.
 */
using NLog;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace NorviniaPortal.Models.Middlewares;

public class NorviniaCoreManager : INorviniaCoreManager
{
    private readonly Logger _logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Process names are the file names without .exe, the form GetProcessesByName expects.
    /// </summary>
    private static readonly string _coreName = "core";
    private static readonly string _coreFileName = "core.exe";
    private static readonly string _corePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _coreFileName);
    private static readonly string _predictionName = "prediction";
    private static readonly string _predictionFileName = "prediction.exe";
    private static readonly string _predictionPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _predictionFileName);
    /// <summary>
    /// Relative path fragment: a prediction process also counts as ours when its executable path
    /// contains it anywhere.
    /// </summary>
    private static readonly string _predictionTempPath = Path.Combine("Local", "Temp", "F540E764-30D1-4799-A66F-77DD85893817", _predictionFileName);
    public NorviniaCoreManager()
    {
    }

    /// <summary>
    /// True when one core process runs from this app's folder, compared ignoring case; a process
    /// whose MainModule cannot be read is logged and counted as not ours.
    /// </summary>
    public bool IsCoreProcessRunning()
    {
        var isRunning = false;
        foreach (var process in Process.GetProcessesByName(_coreName))
        {
            try
            {
                if (!isRunning && process?.MainModule?.FileName.Equals(_corePath, StringComparison.OrdinalIgnoreCase) == true)
                {
                    isRunning = true;
                }
            }
            catch (Exception ex)
            {
                _logger.Error($@"Failed check status of Core process. Exception: {ex.ToString()}");
            }
            finally
            {
                try
                {
                    // The loop goes on after a match, so every process in the list is disposed.
                    process.Dispose();
                }
                catch (Exception ex)
                {
                    _logger.Error($@"Failed dispose process. Exception: {ex.ToString()}");
                }
            }
        }
        return isRunning;
    }

    /// <summary>
    /// Does nothing when a core process is already running from this folder; exceptions are logged,
    /// so the returned task does not fault.
    /// </summary>
    public async Task StartCoreProcessAsync()
    {
        await Task.Run(() =>
        {
            try
            {
                _logger.Info($@"Start core process.");

                // If Core process is already started.
                if (IsCoreProcessRunning())
                {
                    _logger.Info($@"Core process is already started.");
                    return;
                }

                // UseShellExecute true launches the executable through the Windows shell rather
                // than directly.
                var startInfo = new ProcessStartInfo
                {
                    FileName = _corePath,
                    UseShellExecute = true,
                };
                // Only the Process handle is disposed; the started core keeps running.
                using (var process = Process.Start(startInfo))
                {
                    if (process != null)
                    {
                        _logger.Info($@"Success startup core.");
                    }
                    else
                    {
                        _logger.Error($@"Failed startup core. Error code: {process?.ExitCode}");
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error($@"Failed startup core. Exception: {ex.ToString()}");
            }
        });
    }

    public async Task StopCoreProcessAsync()
    {
        await Task.Run(() =>
        {
            _logger.Info($@"Stop Core process.");

            foreach (var process in Process.GetProcessesByName(_coreName))
            {
                if (process != null)
                {
                    try
                    {
                        if (process.MainModule?.FileName.Equals(
                            _corePath, StringComparison.OrdinalIgnoreCase) == true)
                        {
                            // Kill(true) ends the whole process tree, then the loop waits up to
                            // five one-second periods, about 5 seconds at most per process.
                            process.Kill(true);
                            for (var i = 0; !process.HasExited && i < 5; i++)
                            {
                                process.WaitForExit(1000);
                            }

                            // A process still running after the waits is neither logged nor killed
                            // again; the loop moves on.
                            if (process.HasExited)
                            {
                                _logger.Info($@"Success stop Core.");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.Error($@"Failed stop Core. Exception: {ex.ToString()}");
                    }
                    finally
                    {
                        try
                        {
                            process.Dispose();
                        }
                        catch (Exception ex)
                        {
                            _logger.Error($@"Failed dispose process. Exception: {ex.ToString()}");
                        }
                    }
                }
            }

            foreach (var process in Process.GetProcessesByName(_predictionName))
            {
                if (process != null)
                {
                    try
                    {
                        // Matches the installed path ignoring case, or any path that contains the
                        // temp fragment.
                        if (process.MainModule?.FileName.Equals(
                            _predictionPath, StringComparison.OrdinalIgnoreCase) == true
                            || process.MainModule?.FileName.IndexOf(_predictionTempPath) >= 0)
                        {
                            process.Kill(true);
                            for (var i = 0; !process.HasExited && i < 5; i++)
                            {
                                process.WaitForExit(1000);
                            }

                            if (process.HasExited)
                            {
                                _logger.Info($@"Success stop Prediction.");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.Error($@"Failed stop Prediction. Exception: {ex.ToString()}");
                    }
                    finally
                    {
                        try
                        {
                            process.Dispose();
                        }
                        catch (Exception ex)
                        {
                            _logger.Error($@"Failed dispose process. Exception: {ex.ToString()}");
                        }
                    }
                }
            }
        });
    }
}
