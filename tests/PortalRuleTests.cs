/*
 * The portal's rules that its jobs rest on: the reducer, the port ranges, what the list and licence
 * view models make of the state, and how the core middleware resumes polling after a start.
 */
using System.Collections.Concurrent;
using System.Globalization;
using NorviniaPortal.Actions;
using NorviniaPortal.Models.Middlewares;
using NorviniaPortal.Models.Reducers;
using NorviniaPortal.Models.States;
using NorviniaPortal.Utility;
using NorviniaPortal.ViewModels;
using Redux;
using Xunit;

namespace Norvinia.Tests;

public class PortalRuleTests
{
    /// <summary>
    /// Folds the actions left to right through the real reducer, starting from the given state, so
    /// each assertion sees the state after every action has applied in order; with no actions the
    /// state comes back as passed in.
    /// </summary>
    private static State Reduce(State state, params IAction[] actions) => actions.Aggregate(state, Reducer.ReduceState);

    [Fact]
    public void Reducer_CoreStatusFollowsTriggersAndPolls()
    {
        var state = new State();
        // Every row starts from the same fresh state, so no row depends on the one before it.
        Assert.Equal(CoreStatus.Booting, Reduce(state, new StartCoreTriggeredAction()).CoreStatus);
        Assert.Equal(CoreStatus.Operational, Reduce(state, new UpdatedCoreProcessStatusAction { IsRunning = true }).CoreStatus);
        Assert.Equal(CoreStatus.Stopping, Reduce(state, new UpdatedCoreProcessStatusAction { IsRunning = true }, new StopCoreTriggeredAction()).CoreStatus);
        // Even after a start trigger has set Booting, a poll that reports no running process is
        // expected to leave the status at Stopped rather than Booting.
        Assert.Equal(CoreStatus.Stopped, Reduce(state, new StartCoreTriggeredAction(), new UpdatedCoreProcessStatusAction { IsRunning = false }).CoreStatus);
    }

    [Fact]
    public void CoreStart_ThatFails_ResumesPollingAndEndsTheLoopItCancelled()
    {
        var manager = new GatedCoreManager();
        // The store runs the core middleware against the gated manager, so every poll and start
        // request in this test goes through that fake.
        var store = new Store<State>(Reducer.ReduceState, new State(), new NorviniaCoreMiddleware(manager).NorviniaCoreManageMiddleware);

        // AsyncLocal values flow into work started after they are set, so polls from the loop this
        // dispatch starts are tagged "loaded".
        manager.Loop.Value = "loaded";
        store.Dispatch(new MainWindowLoadedAction());
        // Waits until the first loop is blocked inside its first poll, which keeps that loop alive
        // while the start is dispatched.
        Assert.True(manager.FirstPollStarted.Wait(TimeSpan.FromSeconds(10)));
        // The start fails and polling resumes while the first loop is still inside its poll.
        manager.Loop.Value = "start";
        // Work begun by this dispatch carries the "start" tag, so its polls can be told apart from
        // those of the blocked loop.
        store.Dispatch(new StartCoreTriggeredAction());
        // Freeing the first poll only now lets the test see whether the cancelled loop polls again
        // after the start has failed.
        manager.FirstPollRelease.Set();

        // Three polls tagged "start" show that polling resumed after the failed start and kept
        // running.
        Assert.True(SpinWait.SpinUntil(() => manager.PollsBy("start") >= 3, TimeSpan.FromSeconds(10)));
        // One "loaded" poll means the first loop made no further poll once it was released.
        Assert.Equal(1, manager.PollsBy("loaded"));
    }

    /// <summary>
    /// Holds the first poll until released, records which loop made each poll, and fails to start.
    /// </summary>
    private class GatedCoreManager : INorviniaCoreManager
    {
        /// <summary>
        /// Each poll records the current flowed value, which names the loop that made it.
        /// </summary>
        public readonly AsyncLocal<string> Loop = new();
        /// <summary>
        /// The first event tells the test the first poll has begun; the second keeps that poll
        /// blocked until the test sets it.
        /// </summary>
        public readonly ManualResetEventSlim FirstPollStarted = new(), FirstPollRelease = new();
        private readonly ConcurrentQueue<string> _polls = new();

        public int PollsBy(string loop) => _polls.Count(poll => poll == loop);

        public bool IsCoreProcessRunning()
        {
            // Enqueueing before the count check means only a call whose own entry is the sole one
            // so far waits on the gate.
            _polls.Enqueue(Loop.Value);
            if (_polls.Count == 1)
            {
                FirstPollStarted.Set();
                FirstPollRelease.Wait();
            }
            // Always reports the process as not running, so no poll ever sees an operational core.
            return false;
        }

        /// <summary>
        /// Returns a faulted task rather than throwing, so the failure appears only when the
        /// middleware awaits it.
        /// </summary>
        public Task StartCoreProcessAsync() => Task.FromException(new InvalidOperationException("core.exe cannot be launched"));

        public Task StopCoreProcessAsync() => Task.CompletedTask;
    }

    [Fact]
    public void Reducer_ComPortChangeReplacesOnlyTheFirstEntry()
    {
        // [3, 5] with port 7 gives [7, 5], keeping the second entry; an empty list gives [7].
        Assert.Equal([7u, 5u], Reduce(new State { SelectedComPortNoList = [3, 5] }, new ChangeComPortNumberTriggeredAction { ComPortNumber = 7 }).SelectedComPortNoList);
        Assert.Equal([7u], Reduce(new State { SelectedComPortNoList = [] }, new ChangeComPortNumberTriggeredAction { ComPortNumber = 7 }).SelectedComPortNoList);
    }

    [Fact]
    public void Reducer_MissingLoadedValuesKeepDatesAndPortsButClearAutoStartAndAdapter()
    {
        var start = new DateTime(2026, 1, 1);
        var state = new State { LicenseStartDate = start, HttpPortNo = 8080, SelectedComPortNoList = [4], IsAutoStartupEnabled = true, SelectedNetworkAdapterMacAddress = "AA" };

        // A licence without a start date and a server config that sets only the freed port 41000
        // are loaded in that order.
        var reduced = Reduce(state,
            new LoadLicenseAction { LicenseStatus = new LicenseStatus { LicenseStatusType = LicenseStatusType.Valid, FeatureType = FeatureType.Lite } },
            new LoadedServerConfigAction { ServerConfig = new ServerConfig { FreedPortNo = 41000 } });

        Assert.Equal((LicenseStatusType.Valid, FeatureType.Lite, start), (reduced.LicenseStatusType, reduced.FeatureType, reduced.LicenseStartDate));
        Assert.Equal((8080u, 41000u), (reduced.HttpPortNo, reduced.FreedPortNo));
        Assert.Equal([4u], reduced.SelectedComPortNoList);
        // Unlike the dates and ports, the auto-start flag and adapter are expected to fall back to
        // their defaults when the loaded config omits them.
        Assert.False(reduced.IsAutoStartupEnabled);
        Assert.Null(reduced.SelectedNetworkAdapterMacAddress);
    }

    [Fact]
    public void Reducer_ImportingFlagIsClearedByCancelOrAnyLoad()
    {
        var importing = Reduce(new State(), new OpenImportDialogTriggeredAction());
        Assert.True(importing.IsImporting);
        Assert.False(Reduce(importing, new CancelImportDialogTriggeredAction()).IsImporting);
        Assert.False(Reduce(importing, new LoadedServerConfigAction()).IsImporting);
        // Triggering a save is expected to leave the flag set; only a cancel or a load clears it.
        Assert.True(Reduce(importing, new SaveServerConfigTriggeredAction()).IsImporting);
    }

    /// <summary>
    /// Among these rows HTTP accepts 80 and 1024 to 65535 but rejects 1023 and 65536, while the
    /// freed port accepts only 1024 to 65535.
    /// </summary>
    [Theory]
    [InlineData(80u, true, false)]
    [InlineData(1023u, false, false)]
    [InlineData(1024u, true, true)]
    [InlineData(65535u, true, true)]
    [InlineData(65536u, false, false)]
    public void PortUtilities_AcceptTheirRanges(uint port, bool validHttp, bool validFreed)
    {
        Assert.Equal(validHttp, HttpPortNumberUtility.IsValidHttpPortNo(port));
        Assert.Equal(validFreed, FreedPortNumberUtility.IsValidFreedPortNo(port));
    }

    [Fact]
    public void ComPortNumberViewModel_ListsABlankEntryFirstAndSendsOnlyRealPorts()
    {
        var store = new Store<State>(Reducer.ReduceState, new State());
        var viewModel = new ComPortNumberViewModel(store);

        store.Dispatch(new UpdatedComPortListAction { ComPortNoList = new() { [3] = "USB Serial" } });
        // The blank entry comes before "COM3: USB Serial", so port 3 is shown with its
        // description.
        Assert.Equal(["", "COM3: USB Serial"], viewModel.ComPortNumberList.Select(item => item.ToString()));

        viewModel.OnSelectedComPortNumberChanged.Execute(null);
        // Choosing the blank entry still sends a change, and it puts null into the first slot of
        // the list.
        Assert.Equal([null], store.GetState().SelectedComPortNoList);
        viewModel.OnSelectedComPortNumberChanged.Execute(3u);
        Assert.Equal(3u, viewModel.SelectedComPortNumber);

        store.Dispatch(new UpdatedCoreProcessStatusAction { IsRunning = true });
        // Once the core is reported running, the command refuses any port change.
        Assert.False(viewModel.OnSelectedComPortNumberChanged.CanExecute(5u));
    }

    [Fact]
    public void NetworkAdapterViewModel_SortsByNameAfterABlankEntryAndIgnoresTheBlankChoice()
    {
        var store = new Store<State>(Reducer.ReduceState, new State { SelectedNetworkAdapterMacAddress = "K1" });
        var viewModel = new NetworkAdapterViewModel(store);

        store.Dispatch(new UpdatedNetworkAdapterListAction { NetworkAdapterList = new() { ["K1"] = "Wi-Fi", ["K2"] = "Ethernet" } });
        // Ethernet (K2) sorts before Wi-Fi (K1) by name, and the blank entry has a null address.
        Assert.Equal([null, "K2", "K1"], viewModel.NetworkAdapterList.Select(item => item.MacAddress));

        viewModel.OnSelectedNetworkAdapterChanged.Execute(null);
        // Choosing the blank entry leaves the earlier selection K1 in place.
        Assert.Equal("K1", viewModel.SelectedNetworkAdapter);
        viewModel.OnSelectedNetworkAdapterChanged.Execute("K2");
        Assert.Equal("K2", viewModel.SelectedNetworkAdapter);
    }

    [Fact]
    public void LicenseStatusViewModel_ShowsTypeTrialMarkPeriodAndStatus()
    {
        // The period is written with the culture's date separator.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        var store = new Store<State>(Reducer.ReduceState, new State());
        var viewModel = new LicenseStatusViewModel(store);
        // Before any licence is loaded, the type reads "Not registered", the status is empty and
        // no licence is installed.
        Assert.Equal(("Not registered", string.Empty, false), (viewModel.LicenseType, viewModel.LicenseStatus, viewModel.IsLicenseInstalled));

        store.Dispatch(new LoadLicenseAction
        {
            LicenseStatus = new LicenseStatus
            {
                LicenseStatusType = LicenseStatusType.ExpiringSoon, FeatureType = FeatureType.Lite, LicenseModelType = LicenseModelType.Trial,
                LicenseStartDate = new DateTime(2026, 1, 2), LicenseEndDate = new DateTime(2026, 2, 3)
            }
        });
        Assert.Equal(("Lite", "Expiring Soon", true, true), (viewModel.LicenseType, viewModel.LicenseStatus, viewModel.IsLicenseInstalled, viewModel.IsTrialLicense));
        // Under the invariant culture the separator is "/", giving 2026/01/02 - 2026/02/03.
        Assert.Equal("2026/01/02 - 2026/02/03", viewModel.ExpiryDate);

        store.Dispatch(new LoadLicenseAction { LicenseStatus = new LicenseStatus { LicenseStatusType = LicenseStatusType.Valid, LicenseModelType = LicenseModelType.Permanent } });
        // A permanent licence shows "No expiry" and is not marked as a trial.
        Assert.Equal(("No expiry", false), (viewModel.ExpiryDate, viewModel.IsTrialLicense));
    }
}
