/*
 * Redux middleware that turns license actions into calls on ILicenseManager, with message boxes
 * for errors and confirmations. For a license action it runs the manager call synchronously; on
 * success paths it usually returns the action without passing it on, and on failure paths it shows
 * a dialog and forwards the action to next. New status reaches the store only as a
 * LoadLicenseAction dispatched through next by LoadLicenseAsync. That call runs without being
 * awaited after a successful install, upgrade, trial or uninstall, on an explicit load request,
 * and once a day from the polling loop started when the main window loads.
 */
using NorviniaPortal.Actions;
using NorviniaPortal.Models.States;
using NorviniaPortal.Properties;
using NLog;
using Redux;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace NorviniaPortal.Models.Middlewares;

public class LicenseMiddleware
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly ILicenseManager _licenseManager;
    /// <summary>
    /// Token source for the daily polling loop; StartLoadLicenseProcessPollingAsync replaces it
    /// each time the loop starts.
    /// </summary>
    private CancellationTokenSource _licensePollingCancelToken = new CancellationTokenSource();

    public LicenseMiddleware(ILicenseManager licenseManager)
    {
        _licenseManager = licenseManager;
    }


    /// <summary>
    /// Usual Redux.NET shape: store, then next, then a dispatcher; matching is by type pattern, so
    /// an action derived from a listed type also takes that branch, and any other action goes to
    /// next unchanged.
    /// </summary>
    public Func<Dispatcher, Dispatcher> LicenseManageMiddleware(IStore<State> store)
    {
        return next =>
            action =>
            {
                _ = store.GetState();

                return action switch
                {
                    MainWindowLoadedAction => InitializeLicense(next, action),
                    InstallLicenseAction licenseAction =>
                        InstallLicense(next, licenseAction, licenseAction.FilePaths),
                    InstallTrialLicenseTriggeredAction trialAction =>
                        InstallTrialLicense(next, trialAction, trialAction.FeatureType),
                    UninstallLicenseTriggeredAction uninstallAction => UninstallLicense(next, uninstallAction),
                    CreateRequestFileAction createAction => CreateRequestFile(next, createAction, createAction.FilePath),
                    LoadLicenseTriggeredAction loadLicenseAction => LoadLicense(next, loadLicenseAction),
                    _ => next(action)
                };
            };
    }

    /// <summary>
    /// Invoke runs the box on the WPF UI thread and blocks the calling thread until it closes, so
    /// these helpers work from the polling loop as well as from dispatch.
    /// </summary>
    private static void ShowErrorDialog(string message)
    {
        Application.Current.Dispatcher.Invoke(() => { MessageBox.Show(message); });
    }

    /// <summary>
    /// Returns true once the OK-only box is closed; callers treat that as consent to install again
    /// without the used check.
    /// </summary>
    private static bool ShowOkDialog()
    {
        return Application.Current.Dispatcher.Invoke(() =>
        {
            MessageBox.Show(Resources.usedLicenseFiles, Resources.confirm, MessageBoxButton.OK,
                MessageBoxImage.Information);

            return true;
        });
    }

    /// <summary>
    /// True only when the user clicks OK; Cancel or closing the box gives false.
    /// </summary>
    private static bool ShowOkCancelDialog()
    {
        return Application.Current.Dispatcher.Invoke(() =>
        {
            var result = MessageBox.Show(Resources.upgradeConfirmation, Resources.confirm, MessageBoxButton.OKCancel,
                MessageBoxImage.Information);
            return result == MessageBoxResult.OK;
        });
    }

    /// <summary>
    /// On success the action is forwarded inside StartLoadLicenseProcessPolling, so it still
    /// reaches the reducer; if Initialize throws, no polling starts and the action is forwarded
    /// after the error dialog.
    /// </summary>
    private IAction InitializeLicense(Dispatcher next, IAction action)
    {
        try
        {
            _licenseManager.Initialize();
            _ = StartLoadLicenseProcessPolling(next, action);
            return action;
        }
        catch (Exception e)
        {
            ShowErrorDialog(Resources.err_failedVerifyLicense);
            Logger.Error(e, e.Message);
            return next(action);
        }
    }

    /// <summary>
    /// Starts the loop without awaiting it, so dispatch returns at once while the first load runs
    /// in the background.
    /// </summary>
    private IAction StartLoadLicenseProcessPolling(Dispatcher next, IAction action)
    {
        _ = StartLoadLicenseProcessPollingAsync(next);
        return next(action);
    }

    /// <summary>
    /// Exceptions from the first install, from the handler's upgrade or from its retry install all
    /// land in this catch and show the generic install error.
    /// </summary>
    private IAction InstallLicense(Dispatcher next, InstallLicenseAction action, string[] filePaths)
    {
        try
        {
            var result = _licenseManager.InstallLicense(filePaths, true);
            return HandleInstallLicenseResult(result, next, action, filePaths);
        }
        catch (Exception e)
        {
            ShowErrorDialog(Resources.err_failedInstallLicense);
            Logger.Error(e, e.Message);
            return next(action);
        }
    }

    /// <summary>
    /// Example: UsedLicenseError, then OK, then a second install with the used check off; its
    /// result comes back through this method, and Success starts a reload and returns the action
    /// unforwarded. A declined upgrade and every error except the default forward the action.
    /// </summary>
    private IAction HandleInstallLicenseResult(CheckResultType result, Dispatcher next, InstallLicenseAction action, string[] filePaths)
    {
        switch (result)
        {
            case CheckResultType.Success:
                _ = LoadLicenseAsync(next);
                break;

            case CheckResultType.UpgradeSuccess:
                // The upgrade runs only after the user confirms; on Cancel nothing is installed
                // and the action is forwarded unchanged.
                if (ShowOkCancelDialog())
                {
                    _licenseManager.UpgradeLicense(filePaths);
                    _ = LoadLicenseAsync(next);
                }
                else
                {
                    return next(action);
                }

                break;

            case CheckResultType.UsedLicenseError:
                if (ShowOkDialog())
                {
                    var checkResultType = _licenseManager.InstallLicense(filePaths, false);
                    return HandleInstallLicenseResult(checkResultType, next, action, filePaths);
                }

                return next(action);

            case CheckResultType.IncludePermanentError:
                ShowErrorDialog(Resources.err_mixedPermanentLicense);
                return next(action);

            case CheckResultType.MultipleFeaturesError:
                ShowErrorDialog(Resources.err_mixedMultipleFeaturesLicense);
                return next(action);

            case CheckResultType.DowngradeError:
                ShowErrorDialog(Resources.err_downGrade);
                return next(action);

            case CheckResultType.AlreadyPermanentError:
                ShowErrorDialog(Resources.err_permanentLicenseInstalled);
                return next(action);

            case CheckResultType.DuplicateEidError:
                ShowErrorDialog(Resources.err_duplicateEid);
                return next(action);

            // UnknownError and any other value show the generic error but, unlike the named
            // errors, return the action without forwarding it.
            default:
                ShowErrorDialog(Resources.err_failedInstallLicense);
                break;
        }

        return action;
    }

    private IAction InstallTrialLicense(Dispatcher next, InstallTrialLicenseTriggeredAction action, FeatureType type)
    {
        try
        {
            // The succeeded action is dispatched through next, while the original trigger action
            // is returned without being forwarded.
            _licenseManager.InstallTrialLicense(type);
            // The reload starts first, but its LoadLicenseAction is dispatched only when the
            // awaited load completes.
            _ = LoadLicenseAsync(next);
            _ = next(new InstallTrialLicenseSucceededAction());
        }
        catch (Exception e)
        {
            ShowErrorDialog(Resources.err_failedApplyTrialLicense);
            Logger.Error(e, e.Message);
            return next(action);
        }

        return action;
    }

    private IAction UninstallLicense(Dispatcher next, UninstallLicenseTriggeredAction action)
    {
        try
        {
            _licenseManager.UninstallLicense();
            // Reloading after removal lets the store pick up whatever status the library now
            // reports.
            _ = LoadLicenseAsync(next);
        }
        catch (Exception e)
        {
            ShowErrorDialog(Resources.err_failedUninstallLicense);
            Logger.Error(e, e.Message);
            return next(action);
        }

        return action;
    }

    private IAction CreateRequestFile(Dispatcher next, CreateRequestFileAction action, string filePath)
    {
        try
        {
            // No reload follows, since creating a request file is not followed by a status change
            // in this code.
            _licenseManager.CreateRequestFile(filePath);
        }
        catch (Exception e)
        {
            ShowErrorDialog(Resources.err_failedReceiveRequestFile);
            Logger.Error(e, e.Message);
            return next(action);
        }

        return action;
    }

    private IAction LoadLicense(Dispatcher next, LoadLicenseTriggeredAction action)
    {
        try
        {
            // The load runs without being awaited; errors inside it are shown and logged by
            // LoadLicenseAsync itself.
            _ = LoadLicenseAsync(next);
        }
        catch (Exception e)
        {
            ShowErrorDialog(Resources.err_failedVerifyLicense);
            Logger.Error(e, e.Message);
            return next(action);
        }

        return action;
    }

    /// <summary>
    /// The first load runs immediately, then one every 24 hours for as long as the current token
    /// source is not cancelled.
    /// </summary>
    private async Task StartLoadLicenseProcessPollingAsync(Dispatcher next)
    {
        _licensePollingCancelToken = new CancellationTokenSource();
        while (!_licensePollingCancelToken.IsCancellationRequested)
        {
            _ = LoadLicenseAsync(next);
            await Task.Delay(TimeSpan.FromHours(24), _licensePollingCancelToken.Token);
        }
    }

    /// <summary>
    /// Dispatches through next, so the LoadLicenseAction goes to the later middleware and reducer
    /// without passing through this switch again. On failure the verify-failed dialog is shown,
    /// nothing is dispatched, and the store keeps its previous status.
    /// </summary>
    private async Task LoadLicenseAsync(Dispatcher next)
    {
        LicenseStatus licenseStatus = null;
        try
        {
            licenseStatus = await _licenseManager.LoadLicense();
            if (licenseStatus != null)
                _ = next(new LoadLicenseAction
                {
                    LicenseStatus = licenseStatus
                });
        }
        catch (Exception e)
        {
            ShowErrorDialog(Resources.err_failedVerifyLicense);
            Logger.Error(e, e.Message);
        }
    }
}
