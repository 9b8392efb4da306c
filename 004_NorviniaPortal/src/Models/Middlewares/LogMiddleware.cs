/*
 * Two Redux middlewares for logging: one logs every action's type name before passing it on, and
 * the other shuts logging down when the main window closes.
 */
using NorviniaPortal.Actions;
using NorviniaPortal.Models.States;
using NLog;
using Redux;
using System;

namespace NorviniaPortal.Models.Middlewares;

public class LogMiddleware
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    public static Func<Dispatcher, Dispatcher> BeforeMiddlewareLogMiddleware(IStore<State> store)
    {
        return next => action =>
        {
            Logger.Info(action.GetType().Name);

            return next(action);
        };
    }

    public static Func<Dispatcher, Dispatcher> AfterMiddlewareLogMiddleware(IStore<State> store)
    {
        return next => action =>
        {
            if (action is MainWindowClosingAction)
            {
                Logger.Info(action.GetType().Name);
                // Shutdown happens after the closing action is forwarded, so log calls made while
                // later middleware and reducers handle it are still written.
                var result = next(action);
                LoggerManager.FinalizeLogger();
                return result;
            }

            return next(action);
        };
    }
}
