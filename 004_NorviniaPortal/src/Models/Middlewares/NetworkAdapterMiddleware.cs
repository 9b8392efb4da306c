/*
 * Loads the network adapter list when the main window finishes loading and feeds it into the
 * store. The loaded action is forwarded at once, and a separate task dispatches
 * UpdatedNetworkAdapterListAction when the manager's thread-pool query returns.
 */
using NorviniaPortal.Actions;
using NorviniaPortal.Models.States;

using Redux;

namespace NorviniaPortal.Models.Middlewares;

public class NetworkAdapterMiddleware
{
    private readonly INetworkAdapterManager _networkAdapterManager;

    public NetworkAdapterMiddleware(INetworkAdapterManager networkAdapterManager)
    {
        _networkAdapterManager = networkAdapterManager;
    }

    public Func<Dispatcher, Dispatcher> NetworkAdapterManagerMiddleware(IStore<State> store)
    {
        return next => action => action switch
        {
            MainWindowLoadedAction a => GetNetworkAdapterList(next, a),
            _                        => next(action)
        };
    }

    /// <summary>
    /// Starts the query without awaiting it, so forwarding the loaded action is not held up by
    /// adapter enumeration.
    /// </summary>
    public IAction GetNetworkAdapterList(Dispatcher next, MainWindowLoadedAction action)
    {
         _ = GetNetworkAdapterListAsync(next);
        return next(action);
    }

    public async Task GetNetworkAdapterListAsync(Dispatcher next)
    {
        // The await resumes on the caller's synchronization context when one exists, so the update
        // action is dispatched there.
        next(new UpdatedNetworkAdapterListAction
        {
            NetworkAdapterList = await _networkAdapterManager.GetNetworkAdapterListAsync()
        });
    }
}
