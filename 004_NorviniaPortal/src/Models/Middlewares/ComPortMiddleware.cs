/*
 * Redux middleware that, on MainWindowLoadedAction, starts a background serial-port scan. It lets
 * the action continue at once. When the scan finishes, it dispatches UpdatedComPortListAction
 * through next, and the reducer stores that result as ConnectedComPortList. Every other action
 * passes through unchanged.
 */
using System;
using System.Threading.Tasks;
using NorviniaPortal.Actions;
using NorviniaPortal.Models.States;
using Redux;

namespace NorviniaPortal.Models.Middlewares
{
    public class ComPortMiddleware
    {
        private readonly IComPortManager _comPortManager;

        public ComPortMiddleware(IComPortManager comPortManager)
        {
            _comPortManager = comPortManager;
        }

        public Func<Dispatcher, Dispatcher> ComPortManagerMiddleware(IStore<State> store)
        {
            return next => action => action switch
            {
                MainWindowLoadedAction mainWindowLoadedAction => GetComPortNoList(next, mainWindowLoadedAction),
                _ => next(action)
            };
        }

        public IAction GetComPortNoList(Dispatcher next, MainWindowLoadedAction action)
        {
            // The scan is not awaited, so the window-loaded action reaches the reducers before the
            // port list does.
            _ = GetComPortNoListAsync(next);
            return next(action);
        }

        /// <summary>
        /// Sends the result through next, which is the part of the chain after this middleware, not
        /// through the full store dispatch.
        /// </summary>
        public async Task GetComPortNoListAsync(Dispatcher next)
        {
            next(new UpdatedComPortListAction { ComPortNoList = await _comPortManager.GetComPortListAsync() });
        }
    }
}
