/*
 * Presents the connected network adapters as a selectable list and reports the user's choice to
 * the store. Store subscriptions rebuild the list when the adapter dictionary changes and copy the
 * selected MAC address into SelectedNetworkAdapter. They also allow changes only while the core is
 * stopped. The selection command dispatches a change action only for a non-empty MAC address.
 */
using Redux;
using Prism.Commands;
using Prism.Mvvm;

using NorviniaPortal.Actions;
using NorviniaPortal.Models.States;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Net.NetworkInformation;

namespace NorviniaPortal.ViewModels
{
    public class NetworkAdapterViewModel : BindableBase
    {
        private readonly IStore<State> _store;

        private string? _selectedNetworkAdapter;
        public string? SelectedNetworkAdapter
        {
            get => _selectedNetworkAdapter;
            set => SetProperty(ref _selectedNetworkAdapter, value);
        }

        private ObservableCollection<ObservableNetworkAdapter> _networkAdapterList = new ObservableCollection<ObservableNetworkAdapter>();
        public ObservableCollection<ObservableNetworkAdapter> NetworkAdapterList
        {
            get => _networkAdapterList;
            set
            {
                SetProperty(ref _networkAdapterList, value);
                // Raised after the list is replaced, so bindings read the selection again against
                // the new items.
                RaisePropertyChanged(nameof(SelectedNetworkAdapter));
            }
        }

        private bool _canChange;
        public bool CanChange
        {
            get => _canChange;
            set => SetProperty(ref _canChange, value);
        }

        private DelegateCommand<string>? _onSelectedNetworkAdapterChanged;
        public DelegateCommand<string> OnSelectedNetworkAdapterChanged => _onSelectedNetworkAdapterChanged ?? (_onSelectedNetworkAdapterChanged = new DelegateCommand<string>(value =>
        {
            DispatchChangeNetworkAdapterTriggeredAction(value);
        }, _ => CanChange).ObservesProperty(() => CanChange));

        public NetworkAdapterViewModel(IStore<State> store)
        {
            _store = store;

            _store.DistinctUntilChanged(state => state.CoreStatus).Subscribe(state => CanChange = GetCanChange(state.CoreStatus));

            _store.DistinctUntilChanged(state => state.ConnectedNetworkAdapterList).Subscribe(state => NetworkAdapterList = CreateNetworkAdapterList(state.ConnectedNetworkAdapterList));

            // IsImporting and CoreStatus are part of the key, so the selection is pushed again
            // when either changes, even if the MAC address itself is unchanged.
            _store.DistinctUntilChanged(state => (state.SelectedNetworkAdapterMacAddress, state.IsImporting, state.CoreStatus))
                .Subscribe(state => SelectedNetworkAdapter = state.SelectedNetworkAdapterMacAddress);
        }

        private static bool GetCanChange(CoreStatus status)
        {
            return status == CoreStatus.Stopped;
        }

        private static ObservableCollection<ObservableNetworkAdapter> CreateNetworkAdapterList(Dictionary<string, string> dict)
        {
            // Entries are sorted by display name (the dictionary value) and keep the MAC address
            // (the key), and a blank entry with a null MAC goes first. For example, {k1: "Wi-Fi",
            // k2: "Ethernet"} yields blank, Ethernet (k2), Wi-Fi (k1).
            return new ObservableCollection<ObservableNetworkAdapter>(dict.OrderBy(kvp => kvp.Value)
                .Select(d => new ObservableNetworkAdapter { MacAddress = d.Key, Name = d.Value })
                .Prepend(new ObservableNetworkAdapter { MacAddress = null, Name = string.Empty }).ToList());
        }
 
        private void DispatchChangeNetworkAdapterTriggeredAction(string mac)
        {
            // Null or empty values, such as the leading blank entry, are ignored, so choosing that
            // entry dispatches nothing.
            if (!string.IsNullOrEmpty(mac))
            {
                _store.Dispatch(new ChangeNetworkAdapterTriggeredAction
                {
                    MacAddress = mac
                });
            }
        }
    }
}
