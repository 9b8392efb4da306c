/*
 * One test a job of the portal, through a store built from Reducer.ReduceState with the real
 * middleware and manager that the job passes through, as App.RegisterTypes joins them.
 */
using System.Net.NetworkInformation;
using System.Text.Json;
using NorviniaPortal.Actions;
using NorviniaPortal.Models.Middlewares;
using NorviniaPortal.Models.Reducers;
using NorviniaPortal.Models.States;
using NorviniaPortal.ViewModels;
using Prism.Services.Dialogs;
using Redux;
using Xunit;

namespace Norvinia.Tests;

public class PortalJobTests
{
    [Fact]
    public void ServerConfig_PortEntered_ReachesTheStateAndItsErrorFlag()
    {
        // No middleware is given, so each dispatched action goes straight to Reducer.ReduceState.
        var store = new Store<State>(Reducer.ReduceState, new State());
        var viewModel = new ServerConfigViewModel(store);

        viewModel.HttpPortNo = "70000";
        viewModel.OnChangedHttpPortNo.Execute(null);
        viewModel.FreedPortNo = "41000";
        viewModel.OnChangedFreedPortNo.Execute(null);

        // The out-of-range port is stored as entered; the view model's flag, not the state, marks
        // 70000 as an error, while 41000 raises none.
        Assert.Equal(70000u, store.GetState().HttpPortNo);
        Assert.True(viewModel.IsHttpPortNoErrorVisible);
        Assert.Equal(41000u, store.GetState().FreedPortNo);
        Assert.False(viewModel.IsFreedPortNoErrorVisible);
    }

    [Fact]
    public void SettingsFile_SavedExportedRestoredAndLoadedAtStart()
    {
        // The first and third constructor arguments are null; these file jobs run with
        // FileIO.Instance alone.
        var middleware = new FileMiddleware(null, FileIO.Instance, null);
        var store = new Store<State>(Reducer.ReduceState, new State(), middleware.FileIOMiddleware);
        // This is the real per-user settings file under LocalApplicationData, and the test leaves
        // it in place, so running it changes the saved settings.
        var settingsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "Fabrikam", "MultiCameraOrchestrationCore", "ServerConfig.json");
        var exportFile = Path.Combine(Directory.CreateTempSubdirectory("export-").FullName, "export.json");

        store.Dispatch(new ChangeHttpPortNumberTriggeredAction { HttpPortNumber = 8080 });
        store.Dispatch(new SaveServerConfigTriggeredAction());
        // Save writes the state's HTTP port under the camelCase key httpPortNumber.
        Assert.Equal(8080, JsonDocument.Parse(File.ReadAllText(settingsFile)).RootElement.GetProperty("httpPortNumber").GetInt32());

        // The export holds 8080; the state and the settings file then move to 9090, so the restore
        // below has something to undo.
        store.Dispatch(new BackupServerConfigTriggeredAction { FilePath = exportFile });
        store.Dispatch(new ChangeHttpPortNumberTriggeredAction { HttpPortNumber = 9090 });
        store.Dispatch(new SaveServerConfigTriggeredAction());
        // Import starts with the dialog open; the restore both loads 8080 back and clears
        // IsImporting.
        store.Dispatch(new OpenImportDialogTriggeredAction());
        store.Dispatch(new RestoreServerConfigTriggeredAction { FilePath = exportFile });
        Assert.Equal(8080u, store.GetState().HttpPortNo);
        Assert.False(store.GetState().IsImporting);

        // The restore also rewrote the settings file, which the next start loads.
        var restarted = new Store<State>(Reducer.ReduceState, new State(), middleware.FileIOMiddleware);
        // A second store with a fresh State stands for the next start: the window-loaded action
        // makes the middleware read the settings file.
        restarted.Dispatch(new MainWindowLoadedAction());
        Assert.Equal(8080u, restarted.GetState().HttpPortNo);
    }

    [Fact]
    public void NetworkAdapters_AreListedAfterTheWindowLoads()
    {
        var initial = new State();
        var store = new Store<State>(Reducer.ReduceState, initial,
            new NetworkAdapterMiddleware(new NetworkAdapterManager()).NetworkAdapterManagerMiddleware);

        store.Dispatch(new MainWindowLoadedAction());

        // The wait watches for the list object to be replaced, because the adapter list can arrive
        // after Dispatch returns.
        var state = TestSupport.WaitFor(store, s => !ReferenceEquals(s.ConnectedNetworkAdapterList, initial.ConnectedNetworkAdapterList));
        // The expected keys are the distinct, non-empty MAC addresses in upper case, so adapters
        // without an address and repeats drop out; ordering both sides ignores listing order.
        var expected = NetworkInterface.GetAllNetworkInterfaces().Select(nic => nic.GetPhysicalAddress().ToString())
            .Where(mac => mac.Length > 0).Select(mac => mac.ToUpper()).Distinct().Order();
        Assert.Equal(expected, state.ConnectedNetworkAdapterList.Keys.Order());
    }

    [Fact]
    public void CoreStatusPoll_EnablesStartOrStopInTheCoreAreaAndTheMenu()
    {
        // Both view models share one store, so a single status update must reach the core area and
        // the menu alike.
        var store = new Store<State>(Reducer.ReduceState, new State { LicenseStatusType = LicenseStatusType.Valid });
        var area = new NorviniaCoreAreaViewModel(store);
        var menu = new MenuBarViewModel(store, null, null);

        // A running core disables start and enables stop in both places, and restore is
        // unavailable while it runs.
        NorviniaCoreMiddleware.DispatchUpdateCoreStatus(true, store.Dispatch);
        Assert.Equal((false, true), (area.ClickedCoreStart.CanExecute(null), area.ClickedCoreStop.CanExecute(null)));
        Assert.Equal((false, true), (menu.ClickedStartupNORVINIA.CanExecute(null), menu.ClickedShutdownNORVINIA.CanExecute(null)));
        Assert.False(menu.ClickedRestore.CanExecute(null));

        // A stopped core flips both pairs and enables restore.
        NorviniaCoreMiddleware.DispatchUpdateCoreStatus(false, store.Dispatch);
        Assert.Equal((true, false), (area.ClickedCoreStart.CanExecute(null), area.ClickedCoreStop.CanExecute(null)));
        Assert.Equal((true, false), (menu.ClickedStartupNORVINIA.CanExecute(null), menu.ClickedShutdownNORVINIA.CanExecute(null)));
        Assert.True(menu.ClickedRestore.CanExecute(null));
    }
}

/// <summary>
/// The licence jobs move the licence library's root to LicenseManager's folder.
/// </summary>
[Collection(LicenceRootCollection.Name)]
public class PortalLicenceJobTests
{
    [Fact]
    public void LicenceLoad_AtWindowLoadAndOnRequest_ReportsTheRecognisedLicenceInThePortalsTerms()
    {
        // The state starts as a Valid Full licence because the wait below ends on any status other
        // than Valid.
        var store = new Store<State>(Reducer.ReduceState, new State { LicenseStatusType = LicenseStatusType.Valid, FeatureType = FeatureType.Full },
            new LicenseMiddleware(new LicenseManager()).LicenseManageMiddleware);

        store.Dispatch(new MainWindowLoadedAction());

        var state = TestSupport.WaitFor(store, s => s.LicenseStatusType != LicenseStatusType.Valid);
        // With no licence file that the runtime recognises, window load reports NotRegistered with
        // no edition.
        Assert.Equal((LicenseStatusType.NotRegistered, FeatureType.None), (state.LicenseStatusType, state.FeatureType));

        // A status that the test writes in the runtime's place comes through in the portal's terms.
        var root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Selnevel", "MultiCameraOrchestrationCore", "addon");
        // An end six days out, read back as five, falls in the portal's ExpiringSoon band; id 1
        // with type trial maps to Lite and the Trial model.
        var endDate = DateTime.Today.AddDays(6).ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture);
        File.WriteAllText(Path.Combine(root, "cache", "system_license_json"), $$"""{"id":"1","type":"trial","startDate":"2026/01/01","endDate":"{{endDate}}"}""");
        try
        {
            store.Dispatch(new LoadLicenseTriggeredAction());
            // The reload on request ends the wait once the status leaves NotRegistered.
            state = TestSupport.WaitFor(store, s => s.LicenseStatusType != LicenseStatusType.NotRegistered);
            Assert.Equal((LicenseStatusType.ExpiringSoon, FeatureType.Lite, LicenseModelType.Trial), (state.LicenseStatusType, state.FeatureType, state.LicenseModelType));
        }
        finally
        {
            // The processed copy is deleted too: loading a recognised cached status leaves one
            // behind, and a leftover copy on its own loads as Invalid.
            File.Delete(Path.Combine(root, "cache", "system_license_json"));
            File.Delete(Path.Combine(root, "storage", "processed", "system_license_json"));
        }
    }

    [Fact]
    public void TrialDialog_Ok_InstallsTheTrialFileAndClosesButTheLicenceStaysUnrecognised()
    {
        var licenseManager = new LicenseManager();
        licenseManager.Initialize();
        var store = new Store<State>(Reducer.ReduceState, new State { LicenseStatusType = LicenseStatusType.Valid },
            new LicenseMiddleware(licenseManager).LicenseManageMiddleware);
        // Selecting Full makes the OK command place the app_2 trial file, as
        // InstallTrialLicense(FeatureType.Full) does in the library's tests.
        var dialog = new TrialDialogViewModel(store) { IsFullSelected = true };
        // This stays null unless RequestClose is raised, so the OK assertion also proves that the
        // dialog asked to close.
        IDialogResult closedWith = null;
        dialog.RequestClose += result => closedWith = result;

        dialog.OnOkClicked.Execute(null);

        Assert.Equal(ButtonResult.OK, closedWith?.Result);
        // The install flag stays false even though the trial file checked below is in place.
        Assert.False(store.GetState().DoesTrialLicenseInstallSuccess);
        Assert.True(File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "Selnevel", "MultiCameraOrchestrationCore", "addon", "license", "app_2", "lservrc")));
        // The reload after the install still finds no licence that the runtime recognises.
        TestSupport.WaitFor(store, s => s.LicenseStatusType == LicenseStatusType.NotRegistered);
    }
}
