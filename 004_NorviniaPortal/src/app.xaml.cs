/*
 * Runs the Prism shell as a single instance and keeps the computer and display awake while it
 * runs. On startup it first hooks logging for unhandled UI-thread and task exceptions, then tries
 * to take a named mutex without waiting. The first instance keeps the mutex and sets the execution
 * state. A later instance instead finds the earlier process, restores and raises its window, and
 * shuts itself down. The mutex field is shared with the exit handler, which cleans up only while
 * this instance still holds it. RegisterTypes starts the logger and registers the services, the
 * dialogs and the one store with its middlewares.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Prism.DryIoc;
using Prism.Ioc;
using NorviniaPortal.Views;
using NLog;
using System.Net.Http;
using Redux;
using NorviniaPortal.Models.States;
using NorviniaPortal.ViewModels;
using System.Reactive.Disposables;
using System.Windows.Threading;
using NorviniaPortal.Interactions;
using NorviniaPortal.Models.Middlewares;
using NorviniaPortal.Models.Reducers;
using Prism.Services.Dialogs;

namespace NorviniaPortal
{
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Show-window command passed to ShowWindowAsync, used only when the earlier instance's
        /// window is minimized.
        /// </summary>
        private const int _sw_restore = 9;
        /// <summary>
        /// Named mutex shared by every process that opens the same name; whichever instance
        /// acquires it first keeps running, and a losing instance sets this field to null.
        /// </summary>
        private Mutex mutex = new Mutex(false, "A882BEA0-AACD-44C9-B424-92A4FF13E5F4");

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        private static extern bool IsIconic(IntPtr hWnd);

        [DllImport("kernel32.dll")]
        private static extern ExecutionState SetThreadExecutionState(ExecutionState esFlags);

        /// <summary>
        /// Flags are combined with bitwise OR; Continuous keeps the request in effect until the
        /// next call, and Continuous alone clears the other flags.
        /// </summary>
        [FlagsAttribute]
        public enum ExecutionState : uint
        {
            Null = 0,
            SystemRequired = 1,
            DisplayRequired = 2,
            Continuous = 0x80000000,
        }

        #region Startup

        protected override Window CreateShell()
        {
            return Container.Resolve<MainWindow>();
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            LoggerManager.InitializeLogger();

            containerRegistry.RegisterSingleton<ICommonFileDialogService, CommonFileDialogService>();
            containerRegistry.RegisterInstance<IFileIO>(FileIO.Instance);
            containerRegistry.RegisterInstance<IExternalProcessRunner>(ExternalProcessRunner.Instance);
            containerRegistry.RegisterSingleton<ILicenseManager, LicenseManager>();
            containerRegistry.RegisterSingleton<INorviniaCoreManager, NorviniaCoreManager>();
            containerRegistry.RegisterSingleton<IComPortManager, ComPortManager>();
            containerRegistry.RegisterSingleton<INetworkAdapterManager, NetworkAdapterManager>();

            containerRegistry.RegisterDialog<TrialDialog, TrialDialogViewModel>("TrialDialog");
            containerRegistry.RegisterDialog<VersionDialog, VersionDialogViewModel>("VersionDialog");

            // The store is first resolved by the main window's view model on the UI thread, where
            // NorviniaCoreMiddleware captures the SynchronizationContext it posts status updates to.
            containerRegistry.RegisterSingleton<IStore<State>>(container => new Store<State>(Reducer.ReduceState, new State(),
                LogMiddleware.BeforeMiddlewareLogMiddleware,
                new FileMiddleware(containerRegistry, container.Resolve<IFileIO>(), container.Resolve<IDialogService>()).FileIOMiddleware,
                new LicenseMiddleware(container.Resolve<ILicenseManager>()).LicenseManageMiddleware,
                new NorviniaCoreMiddleware(container.Resolve<INorviniaCoreManager>()).NorviniaCoreManageMiddleware,
                new ComPortMiddleware(container.Resolve<IComPortManager>()).ComPortManagerMiddleware,
                new NetworkAdapterMiddleware(container.Resolve<INetworkAdapterManager>()).NetworkAdapterManagerMiddleware,
                new ExternalProcessMiddleware(container.Resolve<IExternalProcessRunner>()).ExternalProcessRunnerMiddleware,
                LogMiddleware.AfterMiddlewareLogMiddleware));
        }

        /// <summary>
        /// Matches on process name first and then on executable path, skipping the current process,
        /// so an unrelated program with the same name is not chosen; returns null when nothing
        /// matches.
        /// </summary>
        private static Process GetPreviousProcess()
        {
            Process currentProcess = Process.GetCurrentProcess();
            var processes = Process.GetProcessesByName(currentProcess.ProcessName);
            foreach (var p in processes)
            {
                if (p.Id == currentProcess?.Id)
                {
                    continue;
                }
                if (string.Equals(p?.MainModule?.FileName, currentProcess?.MainModule?.FileName))
                {
                    return p;
                }
            }
            return null;
        }
        #endregion
        #region Prism

        private void PrismApplicationStartup(object sender, StartupEventArgs e)
        {
            Application.Current.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler((o, e) =>
            {
                // UIスレッド例外
                LogManager.GetCurrentClassLogger().Error(e.Exception);
            });

            TaskScheduler.UnobservedTaskException += new EventHandler<UnobservedTaskExceptionEventArgs>((o, e) =>
            {
                // 非UIスレッド例外
                LogManager.GetCurrentClassLogger().Error(e.Exception);
            });

            // A timeout of 0 tests the mutex without blocking; true means no other instance holds
            // it, so this instance stays and asks to keep the system and display awake.
            if (mutex != null && mutex.WaitOne(0, false))
            {
                SetThreadExecutionState(ExecutionState.Continuous | ExecutionState.SystemRequired | ExecutionState.DisplayRequired);
                return;
            }
            Process prevProcess = GetPreviousProcess();
            // A zero handle means the earlier process has no main window yet, so nothing is
            // activated.
            if (prevProcess != null && prevProcess.MainWindowHandle != IntPtr.Zero)
            {
                if (IsIconic(prevProcess.MainWindowHandle))
                {
                    ShowWindowAsync(prevProcess.MainWindowHandle, _sw_restore);
                }
                SetForegroundWindow(prevProcess.MainWindowHandle);
            }
            // Clearing the field makes the exit handler skip ReleaseMutex, which throws for a
            // mutex this thread never acquired.
            mutex?.Close();
            mutex = null;
            Shutdown();
        }

        private void PrismApplicationExit(object sender, ExitEventArgs e)
        {
            if (mutex != null)
            {
                // Passing Continuous alone ends the awake request made at startup.
                SetThreadExecutionState(ExecutionState.Continuous);
                mutex.ReleaseMutex();
                mutex.Close();
                mutex.Dispose();
            }
        }

        #endregion
    }
}
