/*
 * Ties the settings file to the store. On window load it reads the file and dispatches
 * LoadedServerConfigAction. On window close, core start and an explicit save, it writes the
 * current port, serial, auto-start and adapter values. It also writes backups and restores
 * settings from a chosen file. Failures are logged and shown as message boxes, and the original
 * action is forwarded afterwards in every case.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using NorviniaPortal.Actions;
using NorviniaPortal.Models.States;
using NorviniaPortal.Properties;
using NLog;
using Prism.Ioc;
using Prism.Services.Dialogs;
using Redux;

namespace NorviniaPortal.Models.Middlewares
{
    public class FileMiddleware
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly IContainerRegistry _containerRegistry;
        private readonly IFileIO _fileIO;
        private readonly IDialogService _dialogService;

        public FileMiddleware(IContainerRegistry containerRegistry, IFileIO fileIO, IDialogService dialogService)
        {
            _containerRegistry = containerRegistry;
            _fileIO = fileIO;
            _dialogService = dialogService;
        }

        public Func<Dispatcher, Dispatcher> FileIOMiddleware(IStore<State> store)
        {
            return next => action =>
            {
                // The state is read before next(action) runs, so a save writes the values as they
                // were before this action's own reducers.
                var currentState = store.GetState();

                return action switch
                {
                    MainWindowLoadedAction => LoadServerConfig(next, action, store),
                    MainWindowClosingAction => SaveServerConfig(next, action, currentState.HttpPortNo, currentState.FreedPortNo, currentState.SelectedComPortNoList, currentState.IsAutoStartupEnabled, currentState.SelectedNetworkAdapterMacAddress),
                    StartCoreTriggeredAction => SaveServerConfig(next, action, currentState.HttpPortNo, currentState.FreedPortNo, currentState.SelectedComPortNoList, currentState.IsAutoStartupEnabled, currentState.SelectedNetworkAdapterMacAddress),
                    SaveServerConfigTriggeredAction => SaveServerConfig(next, action, currentState.HttpPortNo, currentState.FreedPortNo, currentState.SelectedComPortNoList, currentState.IsAutoStartupEnabled, currentState.SelectedNetworkAdapterMacAddress),
                    BackupServerConfigTriggeredAction backupServerConfigTriggeredAction =>  BackupServerConfig(next, action, backupServerConfigTriggeredAction.FilePath, currentState.HttpPortNo, currentState.FreedPortNo, currentState.SelectedComPortNoList, currentState.IsAutoStartupEnabled, currentState.SelectedNetworkAdapterMacAddress),
                    RestoreServerConfigTriggeredAction restoreServerConfigTriggeredAction => RestoreServerConfig(next, action, restoreServerConfigTriggeredAction.FilePath),
                    _ => next(action)
                };
            };
        }

        /// <summary>
        /// The order of dispatches matters. The loaded config goes through next first.
        /// StartedAutoStartupAction then goes through store.Dispatch, so the whole middleware chain
        /// sees it, and the original action is forwarded last.
        /// </summary>
        public IAction LoadServerConfig(Dispatcher next, IAction action, IStore<State> store)
        {
            ServerConfig serverConfig = null;
            try
            {
                serverConfig = _fileIO.LoadServerConfigFromJson();
            }
            catch (Exception e)
            {
                ShowLoadErrorDialog();
                Logger.Error(e, "LoadServerConfigFromJson() failed.");
            }

            if (serverConfig != null)
            {
                next(new LoadedServerConfigAction { ServerConfig = serverConfig });

                // Auto-start fires only when the file sets the flag to true and the load was
                // triggered by window load.
                if (serverConfig.IsAutoStartupEnabled.HasValue && serverConfig.IsAutoStartupEnabled.Value)
                {
                    if (action is MainWindowLoadedAction)
                    {
                        store.Dispatch(new StartedAutoStartupAction());
                    }
                }
            }

            return next(action);
        }

        /// <summary>
        /// A failed save shows a dialog but still forwards the action. A StartCoreTriggeredAction
        /// therefore goes ahead even when its save failed.
        /// </summary>
        public IAction SaveServerConfig(Dispatcher next, IAction action, uint httpPortNo, uint freedPortNo, List<uint?> comPortNoList, bool isAutoStartupEnabled, string selectedNetworkAdapterMacAddress)
        {
            try
            {
                _fileIO.SaveServerConfigToJson(new ServerConfig
                {
                    HttpPortNo = httpPortNo,
                    FreedPortNo = freedPortNo,
                    ComPortNoList = comPortNoList,
                    IsAutoStartupEnabled = isAutoStartupEnabled,
                    NetworkAdapterMacAddress = selectedNetworkAdapterMacAddress
                });
            }
            catch (Exception e)
            {
                ShowSaveErrorDialog();
                Logger.Error(e, "SaveServerConfigToJson() failed.");
            }

            return next(action);
        }

        /// <summary>
        /// Takes the same values as a save, but writes them to the chosen backup path instead of
        /// the main settings file.
        /// </summary>
        public IAction BackupServerConfig(Dispatcher next, IAction action, string filePath, uint httpPortNo, uint freedPortNo, List<uint?> comPortNoList, bool isAutoStartupEnabled, string selectedNetworkAdapterMacAddress)
        {
            try
            {
                _fileIO.BackupServerConfigFile(new ServerConfig
                {
                    HttpPortNo = httpPortNo,
                    FreedPortNo = freedPortNo,
                    ComPortNoList = comPortNoList,
                    IsAutoStartupEnabled = isAutoStartupEnabled,
                    NetworkAdapterMacAddress = selectedNetworkAdapterMacAddress
                }, filePath);
            }
            catch (Exception e)
            {
                ShowSaveErrorDialog();
                Logger.Error(e, "BackupServerConfig() failed.");
            }
            return next(action);
        }

        /// <summary>
        /// Reads the chosen file, checks it, saves it as the main settings, and only then pushes it
        /// to the store. Each failed step shows a dialog and forwards the action without changing
        /// state.
        /// </summary>
        public IAction RestoreServerConfig(Dispatcher next, IAction action, string filePath)
        {
            ServerConfig serverConfig;
            try
            {
                serverConfig = _fileIO.LoadRestoreFileFromJson(filePath);
            }
            catch (Exception e)
            {
                ShowLoadErrorDialog();
                Logger.Error(e, "LoadRestoreFileFromJson() failed.");
                return next(action);
            }

            // A file counts as settings only if it parses and holds at least one of HttpPortNo,
            // FreedPortNo or ComPortNoList. For example, "{}" parses with all three null and is
            // rejected.
            if (serverConfig == null || (!serverConfig.HttpPortNo.HasValue && !serverConfig.FreedPortNo.HasValue && serverConfig.ComPortNoList == null))
            {
                ShowLoadErrorDialog();
                Logger.Error($"RestoreServerConfig() load file is not json.");
                return next(action);
            }

            try
            {
                // The main file gets the same restored values that the dispatch below carries to
                // the reducers.
                _fileIO.SaveServerConfigToJson(new ServerConfig
                {
                    HttpPortNo = serverConfig.HttpPortNo,
                    FreedPortNo = serverConfig.FreedPortNo,
                    ComPortNoList = serverConfig.ComPortNoList,
                    IsAutoStartupEnabled = serverConfig.IsAutoStartupEnabled,
                    NetworkAdapterMacAddress = serverConfig.NetworkAdapterMacAddress
                });
            }
            catch (Exception e)
            {
                ShowSaveErrorDialog();
                Logger.Error(e, "RestoreServerConfig() failed.");
                return next(action);
            }

            // Applies the restored values. The same action also clears the importing flag.
            next(new LoadedServerConfigAction { ServerConfig = serverConfig });

            return next(action);
        }

        private static void ShowSaveErrorDialog()
        {
            // Invoke shows the message box on the UI thread whichever thread calls this.
            Application.Current.Dispatcher.Invoke(() => MessageBox.Show(Resources.err_failedSaveFile));
        }

        private static void ShowLoadErrorDialog()
        {
            Application.Current.Dispatcher.Invoke(() => MessageBox.Show(Resources.err_failedLoadFile));
        }

    }
}
