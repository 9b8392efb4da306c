/*
 * Mirrors the store's core status for display. Whenever CoreStatus changes, the subscription
 * copies the enum value into one bindable property and a localized resource text for it into
 * another.
 */
using Redux;
using Prism.Mvvm;

using NorviniaPortal.Models.States;
using System;
using System.Reactive;
using System.Reactive.Linq;

namespace NorviniaPortal.ViewModels
{
    public class NorviniaCoreStatusViewModel : BindableBase
    {
        private readonly IStore<State> _store;

        /// <summary>
        /// The initial values are a Stopped status and empty text, which stand until the
        /// subscription delivers a state.
        /// </summary>
        private CoreStatus _coreStatus = CoreStatus.Stopped;
        public CoreStatus CoreStatus
        {
            get => _coreStatus;
            set => SetProperty(ref _coreStatus, value);
        }

        private string _coreStatusText = string.Empty;
        public string CoreStatusText
        {
            get => _coreStatusText;
            set => SetProperty(ref _coreStatusText, value);
        }

        public NorviniaCoreStatusViewModel(IStore<State> store)
        {
            _store = store;

            _store.DistinctUntilChanged(state => state.CoreStatus).Subscribe(state =>
            {
                CoreStatus = state.CoreStatus;
                CoreStatusText = ConvertCoreStatusToString(state.CoreStatus);
            });
        }

        private static string ConvertCoreStatusToString(CoreStatus coreStatus)
        {
            // Each known status maps to its own resource string, and any other value falls back to
            // the stopped text, so an unmapped status still shows a label.
            return coreStatus switch
            {
                CoreStatus.Booting => Properties.Resources.booting,
                CoreStatus.Stopped => Properties.Resources.stopped,
                CoreStatus.Stopping => Properties.Resources.stopping,
                CoreStatus.Operational => Properties.Resources.operational,
                _ => Properties.Resources.stopped,
            };
        }
    }
}
