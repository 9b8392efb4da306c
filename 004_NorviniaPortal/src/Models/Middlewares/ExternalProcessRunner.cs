/*
 * Starts the role-setting executable from a fixed path under the Program Files folder, on a
 * thread-pool task. It reports true only when Process.Start returns true. Exceptions, such as a
 * missing file, are logged and reported as false. One shared instance is exposed through Instance.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using NLog;

namespace NorviniaPortal.Models.Middlewares
{
    public class ExternalProcessRunner : IExternalProcessRunner
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The path is resolved once, when the class is first used. For a 32-bit process on 64-bit
        /// Windows, SpecialFolder.ProgramFiles resolves to the x86 folder.
        /// </summary>
        private static readonly string _roleSettingAppPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
            "Fabrikam",
            "Multi-Camera Orchestration Control Panel",
            "MultiCameraOrchestrationControlPanel.exe");

        public static ExternalProcessRunner Instance { get; } = new();

        private ExternalProcessRunner()
        {
            // prevent instantiation outside of the Instance property
        }

        public async Task<bool> StartRoleSettingAppProcessAsync()
        {
            return await StartExternalProcessAsync(_roleSettingAppPath);
        }

        private static async Task<bool> StartExternalProcessAsync(string processPath)
        {
            var isSuccess = false;
            await Task.Run(
                () =>
                {
                    try
                    {
                        Logger.Info($"Start process. '{processPath}'");
                        // With UseShellExecute set to false, the file is started directly as an
                        // executable. Disposing the Process object releases only the handle, and
                        // the started program keeps running.
                        using (var proc = new Process())
                        {
                            proc.StartInfo.UseShellExecute = false;
                            proc.StartInfo.FileName = processPath;
                            isSuccess = proc.Start();
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Error($"Failed startup core. Exception: {e.Message}");
                    }
                });
            // The lambda assigns isSuccess, and the value is read only after the awaited task has
            // completed.
            return isSuccess;
        }
    }
}
