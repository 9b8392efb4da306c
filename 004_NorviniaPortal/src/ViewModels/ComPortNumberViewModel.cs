/*
 * Keeps a serial-port picker in step with the Redux store and sends the user's choice back to it.
 * Three subscriptions each watch their own slice of state. Core status decides whether choosing is
 * enabled, the connected-port map rebuilds the items, and the stored selection sets the shown
 * port. A choice made in the view runs the command, which dispatches an action only for a real
 * port number.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using Prism.Commands;
using Prism.Mvvm;
using Redux;
using NorviniaPortal.Actions;
using NorviniaPortal.Models.States;
using Prism.Ioc;

namespace NorviniaPortal.ViewModels
{
    public class ComPortNumberViewModel : BindableBase
    {
        private readonly IStore<State> _store;
        private ObservableCollection<ObservableComPortNumber> _comPortNumberList = new ObservableCollection<ObservableComPortNumber>();
        private uint? _selectedComPortNumber;
        private bool _canChange;
        private DelegateCommand<uint?> _onSelectedComPortNumberChanged;

        public ComPortNumberViewModel(IStore<State> store)
        {
            _store = store;

            _store
                .DistinctUntilChanged(state => state.CoreStatus)
                .Subscribe(state => { CanChange = GetCanChange(state.CoreStatus); });

            _store
                .DistinctUntilChanged(state => state.ConnectedComPortList)
                .Subscribe(state => { ComPortNumberList = CreateComPortNumberList(state.ConnectedComPortList); });

            // The anonymous key compares its three members by value, so the shown selection is
            // re-read from the store whenever the importing flag or core status changes, not only
            // when the list does.
            _store
                .DistinctUntilChanged(state => new
                {
                    state.SelectedComPortNoList,
                    state.IsImporting,
                    state.CoreStatus
                })
                .Subscribe(state => { SelectedComPortNumber = GetSelectedComPortNumber(state.SelectedComPortNoList); });
        }

        public uint? SelectedComPortNumber
        {
            get => _selectedComPortNumber;
            set => SetProperty(ref _selectedComPortNumber, value);
        }

        public ObservableCollection<ObservableComPortNumber> ComPortNumberList
        {
            get { return _comPortNumberList; }
            set
            {
                SetProperty(ref _comPortNumberList, value);
                // Raised after the items are replaced so a bound selector matches the current
                // number against the new items.
                RaisePropertyChanged(nameof(SelectedComPortNumber));
            }
        }

        public bool CanChange
        {
            get { return _canChange; }
            set { SetProperty(ref _canChange, value); }
        }

        /// <summary>
        /// Created once on first access; ObservesProperty re-evaluates CanExecute whenever
        /// CanChange changes, so the command runs only while the core is stopped.
        /// </summary>
        public DelegateCommand<uint?> OnSelectedComPortNumberChanged => _onSelectedComPortNumberChanged ?? (_onSelectedComPortNumberChanged = (
            new DelegateCommand<uint?>(value =>
            {
                DispatchChangeComPortNumberTriggeredAction(value);
            }, _ => CanChange)
            .ObservesProperty(() => CanChange)
            ));

        private static bool GetCanChange(CoreStatus status)
        {
            return status == CoreStatus.Stopped;
        }

        /// <summary>
        /// For example, a map of {3: "USB Serial"} yields two items: first an entry with a null
        /// number and empty name, then port 3. The blank entry lets the view show no selection.
        /// </summary>
        private static ObservableCollection<ObservableComPortNumber> CreateComPortNumberList(System.Collections.Generic.Dictionary<uint, string> dict)
        {
            return new ObservableCollection<ObservableComPortNumber>(
                dict.Select(d => new ObservableComPortNumber { ComPortNumber = d.Key, DeviceName = d.Value })
                .Prepend(new ObservableComPortNumber { ComPortNumber = null, DeviceName = string.Empty }));
        }

        /// <summary>
        /// Only the first stored number is used; an empty list gives null, which matches the blank
        /// entry.
        /// </summary>
        private static uint? GetSelectedComPortNumber(System.Collections.Generic.List<uint?> comPortNumberList)
        {
            if (comPortNumberList.Count == 0)
            {
                return null;
            }
            return comPortNumberList[0];
        }

        private void DispatchChangeComPortNumberTriggeredAction(uint? number)
        {
            // Choosing the blank entry passes null and dispatches nothing, so the store keeps its
            // previous selection.
            if (number is not null)
            {
                _store.Dispatch(new ChangeComPortNumberTriggeredAction
                {
                    ComPortNumber = number.Value
                });
            }
        }
    }
}
