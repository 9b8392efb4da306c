/*
 * Sits in the Redux pipeline and turns window and start/stop actions into control of the
 * background core process, while reporting whether that process runs. Window loading starts a
 * one-second polling loop on the thread pool that posts an UpdatedCoreProcessStatusAction back to
 * the captured synchronization context. Start, auto-start, stop and window-closing actions each
 * cancel the current loop, await the manager's start or stop call, and then start a fresh loop.
 * Each new loop puts its own cancellation source in one shared field, which the next start or
 * stop cancels.
 */
using System.Threading;

using NorviniaPortal.Actions;
using NorviniaPortal.Models.States;

using NLog;

using Redux;

namespace NorviniaPortal.Models.Middlewares;

public class NorviniaCoreMiddleware
{
    private readonly INorviniaCoreManager _norviniaCoreManager;
    /// <summary>
    /// Captured when the instance is constructed, so status updates are posted to that thread's
    /// context; when it is null, polling still logs but no status action is ever dispatched.
    /// </summary>
    private readonly SynchronizationContext? _context = SynchronizationContext.Current;

    /// <summary>
    /// Replaced by every new polling loop and cancelled before each start or stop, so only the
    /// newest loop keeps reporting.
    /// </summary>
    private CancellationTokenSource _corePollingCancelToken = new();

    public NorviniaCoreMiddleware(INorviniaCoreManager norviniaCoreManager)
    {
        _norviniaCoreManager = norviniaCoreManager;
    }

    /// <summary>
    /// Wraps the polled flag in an UpdatedCoreProcessStatusAction and sends it down the rest of the
    /// pipeline, skipping this middleware.
    /// </summary>
    public static void DispatchUpdateCoreStatus(bool isRunning, Dispatcher next)
    {
        next(new UpdatedCoreProcessStatusAction
        {
            IsRunning = isRunning,
        });
    }

    public Func<Dispatcher, Dispatcher> NorviniaCoreManageMiddleware(IStore<State> store)
    {
        // Both the auto-startup action and the manual start trigger take the same start path; any
        // action not listed passes through unchanged.
        return next => action => action switch
        {
            MainWindowLoadedAction                           => StartCheckCoreProcessPolling(next, action),
            MainWindowClosingAction                          => StopCoreWindowClosing(next, action),
            StartedAutoStartupAction s                       => StartCore(next, s),
            StartCoreTriggeredAction s                       => StartCore(next, s),
            StopCoreTriggeredAction s                        => StopCore(next, s),
            _                                                => next(action)
        };
    }

    /// <summary>
    /// Runs synchronously up to the first await, so the trigger action reaches the next middleware
    /// before this returns. Polling is cancelled while the process changes state and is restarted
    /// only after the manager call completes, or fails and is logged; the restarted loop's task is
    /// not awaited.
    /// </summary>
    public async Task StartCoreAsync(Dispatcher next, IAction action)
    {
        next(action);
        _corePollingCancelToken.Cancel();

        try
        {
            await _norviniaCoreManager.StartCoreProcessAsync();
        }
        catch (Exception ex)
        {
            LogManager.GetCurrentClassLogger().Error($@"Failed start core. Exception: {ex}");
        }
        StartCheckCoreProcessPollingAsync(next);
    }

    public async Task StopCoreAsync(Dispatcher next, IAction action)
    {
        next(action);
        _corePollingCancelToken.Cancel();

        try
        {
            await _norviniaCoreManager.StopCoreProcessAsync();
        }
        catch (Exception ex)
        {
            LogManager.GetCurrentClassLogger().Error($@"Failed stop core. Exception: {ex}");
        }
        StartCheckCoreProcessPollingAsync(next);
    }

    #region private methods
    /// <summary>
    /// Polling is started before the loaded action is forwarded; the loop itself runs on the thread
    /// pool, so forwarding is not delayed.
    /// </summary>
    private IAction StartCheckCoreProcessPolling(Dispatcher next, IAction action)
    {
        StartCheckCoreProcessPollingAsync(next);
        return next(action);
    }

    /// <summary>
    /// Fire-and-forget: the returned task is discarded, and the original action is returned rather
    /// than the result of the next dispatcher.
    /// </summary>
    private IAction StartCore(Dispatcher next, IAction action)
    {
         _ = StartCoreAsync(next, action);
        return action;
    }

    private IAction StopCore(Dispatcher next, IAction action)
    {
         _ = StopCoreAsync(next, action);
        return action;
    }

    /// <summary>
    /// Closing the window uses the same stop path, so the core process is stopped and a new polling
    /// loop is started afterwards.
    /// </summary>
    private IAction StopCoreWindowClosing(Dispatcher next, IAction action)
    {
         _ = StopCoreAsync(next, action);
        return action;
    }

    private async Task StartCheckCoreProcessPollingAsync(Dispatcher next)
    {
        // A new source is created for each loop; the cancelled one is not reused. The loop keeps
        // its own source, so a later loop's replacement of the field does not keep it running.
        var cancelToken = _corePollingCancelToken = new();
        await Task.Run(async () =>
        {
            while (!cancelToken.IsCancellationRequested)
            {
                var isRunning = _norviniaCoreManager.IsCoreProcessRunning();
                // Post marshals the dispatch onto the captured context, so reducers run there
                // rather than on the polling thread.
                _context?.Post(_ => DispatchUpdateCoreStatus(isRunning, next), null);
                LogManager.GetCurrentClassLogger().Debug($"Is Running Core Process: {isRunning}");

                // Cancelling during this delay throws OperationCanceledException, which ends the
                // loop and completes the discarded task as cancelled.
                await Task.Delay(TimeSpan.FromSeconds(1), cancelToken.Token);
            }
        }, cancelToken.Token);
    }
    #endregion
}
