/*
 * Redux middleware that, on StartRoleSettingAppTriggeredAction, launches the companion
 * role-setting application in the background. If the launch fails, it shows an error message box.
 * The action is forwarded to the rest of the chain whatever the launch outcome.
 */
using System;
using System.Windows;
using NorviniaPortal.Actions;
using NorviniaPortal.Models.States;
using NorviniaPortal.Properties;
using Redux;

namespace NorviniaPortal.Models.Middlewares
{
    public class ExternalProcessMiddleware
    {
        private readonly IExternalProcessRunner _externalProcessRunner;

        public ExternalProcessMiddleware(IExternalProcessRunner externalProcessRunner)
        {
            _externalProcessRunner = externalProcessRunner;
        }

        public Func<Dispatcher, Dispatcher> ExternalProcessRunnerMiddleware(IStore<State> store)
        {
            return next => action =>
            {
                return action switch
                {
                    StartRoleSettingAppTriggeredAction => StartRoleSettingApp(next, action),
                    _ => next(action)
                };
            };
        }

        /// <summary>
        /// The launch is not awaited, so next(action) returns before the process has started.
        /// </summary>
        public IAction StartRoleSettingApp(Dispatcher next, IAction action)
        {
            StartRoleSettingAppAsync();
            return next(action);
        }

        /// <summary>
        /// The runner reports failure as false rather than throwing, so a failed launch only
        /// produces the localized message box.
        /// </summary>
        private async void StartRoleSettingAppAsync()
        {
            var isSuccess = await _externalProcessRunner.StartRoleSettingAppProcessAsync();
            if (!isSuccess)
            {
                MessageBox.Show(Resources.err_failedLaunchApp);
            }
        }
    }
}
