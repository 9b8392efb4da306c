/*
 * Runs the native initialization from init.dll off the UI thread at startup, and closes the app if
 * that call returns false or throws. The status callback is registered first, so statuses reported
 * during initialization also reach OnCallback. For each error status it lets only one warning run
 * at a time, shows the mapped message on the UI thread, kills the prediction process under the
 * app's base directory and then shuts down; other statuses are ignored.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.IO;

namespace minebex
{
    public partial class App : Application
    {
        // Prediction module
        private static readonly string _predictionName     = "prediction";
        private static readonly string _predictionFileName = "prediction.exe";
        /// <summary>
        /// Resolves to BaseDirectory/prediction/prediction.exe, which KillProcessByFullPath
        /// compares against each candidate's main module path.
        /// </summary>
        private static readonly string _predictionPath
            = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _predictionName, _predictionFileName);

        // Notification
        private static readonly string _warningHeader = "Warning";
        private static readonly string _gpuWarningMsg = "GPU cannot be used.";
        private static readonly string _predictionMsg = "Prediction is not running";

        // Notification from Init.DLL
        private static SystemCallback _callback;

        // Init.DLL import
        [DllImport("init.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void RegisterCallback(SystemCallback callback);
        [DllImport("init.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool InitializeSystem();
        [DllImport("init.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool FinalizeSystem();

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // The delegate is kept in a static field so it stays reachable while native code holds
            // its pointer; a collected delegate would leave init.dll calling freed memory.
            _callback = new SystemCallback(OnCallback);
            RegisterCallback(_callback);

            // Run initialization asynchronously.
            _ = InitializeAsync();
        }

        private async Task InitializeAsync()
        {
            try
            {
                // Start initialization on a background thread
                bool ok = await Task.Run(() => InitializeSystem()).ConfigureAwait(false);

                if (!ok)
                {
                    // Close application on UI thread
                    await Dispatcher.InvokeAsync(() => Shutdown());
                }
            }
            catch
            {
                // Any exception, such as DllNotFoundException when init.dll is absent, also closes
                // the app.
                await Dispatcher.InvokeAsync(() => Shutdown());
            }
        }

        /// <summary>
        /// Returns a message corresponding to status
        /// </summary>
        private static string GetStatusMessage(SystemStatus status)
        {
            // Statuses other than these two, such as RUNNING, map to an empty string.
            return status switch
            {
                SystemStatus.PREDICTION_DISCONNECT => _predictionMsg,
                SystemStatus.GPU_ERROR             => _gpuWarningMsg,
                _                                  => "",
            };
        }

        // Reentrancy protection for the warning window:
        private static int s_showing;

        private static void OnCallback(SystemStatus status)
        {
            // Only the statuses with a message are errors; the others, such as RUNNING, pass.
            if (GetStatusMessage(status).Length == 0)
                return;

            // Only one dialog at a time
            if (Interlocked.Exchange(ref s_showing, 1) == 1)
                return;

            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.HasShutdownStarted || dispatcher.HasShutdownFinished)
            {
                // Resets the flag so a later callback is not blocked forever when no warning could
                // be shown.
                Interlocked.Exchange(ref s_showing, 0);
                return;
            }

            // BeginInvoke returns at once, so the native thread is not held while the modal box is
            // open; Send is the highest dispatcher priority.
            dispatcher.BeginInvoke(new Action(async () =>
            {
                try
                {
                    MessageBox.Show(GetStatusMessage(status), _warningHeader,
                                    MessageBoxButton.OK, MessageBoxImage.Warning);

                    await KillProcessByFullPath(_predictionPath);

                    Application.Current?.Shutdown();
                }
                finally
                {
                    Interlocked.Exchange(ref s_showing, 0);  // unlock even if an exception occurs
                }
            }), System.Windows.Threading.DispatcherPriority.Send);
        }

        private static async Task KillProcessByFullPath(string fullPath)
        {
            // The name is matched without the .exe extension, so processes named prediction from
            // other folders are returned too and filtered by path below.
            var procs = Process.GetProcessesByName(_predictionName);
            for (int i = 0; i < procs.Length; i++)
            {
                var proc = procs[i];
                if (proc == null) continue;

                try
                {
                    // Inside the try, so the finally also disposes a process that has exited.
                    if (proc.HasExited) continue;

                    string? mainPath;
                    try
                    {
                        // Reading another process's modules can throw Win32Exception, for example
                        // on access denial; the continue still runs the finally that disposes it.
                        mainPath = proc.MainModule?.FileName;
                    }
                    catch (System.ComponentModel.Win32Exception)
                    {
                        // Skip processes whose module cannot be read
                        continue; 
                    }

                    // A null mainPath makes the IndexOf comparison null, which is not >= 0, so
                    // such processes never match.
                    bool isMatch =
                        string.Equals(mainPath, _predictionPath, StringComparison.OrdinalIgnoreCase)
                        || (mainPath?.IndexOf(_predictionPath, StringComparison.OrdinalIgnoreCase) >= 0);

                    if (isMatch)
                    {
                        proc.Kill(entireProcessTree: true);
                        // Waiting on a pool thread keeps the UI thread free, and the caller shuts
                        // down only after the process has exited.
                        await Task.Run(() => proc.WaitForExit());
                    }
                }
                catch
                {
                    // Ignore race/permission errors
                }
                finally
                {
                    try { proc.Dispose(); } catch { }
                }
            }
        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SystemCallback(SystemStatus status);
    }

    // Notification callback from Init.DLL
    public enum SystemStatus
    {
        STARTING = 0,
        RUNNING,
        PREDICTION_DISCONNECT,
        GPU_ERROR,
        TERMINATING,
        SHUTDOWN,
        OTHER
    }
}
