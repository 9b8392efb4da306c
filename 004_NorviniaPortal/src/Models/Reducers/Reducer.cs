/*
 * Builds each new store state from the previous state and a dispatched action. Every field has its
 * own small reducer that returns the old value unless the action is one it reacts to, so an action
 * changes only the fields it concerns. LoadLicenseAction fills the licence fields.
 * LoadedServerConfigAction, which the file middleware dispatches after loading or restoring
 * settings, overwrites the port, serial, auto-start and adapter fields. The various Triggered
 * actions each change a single value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorviniaPortal.Actions;
using NorviniaPortal.Models.States;
using Redux;

namespace NorviniaPortal.Models.Reducers
{
    public class Reducer
    {
        /// <summary>
        /// Returns a new State object instead of changing the old one. Any field added to State
        /// must also be set here, or it falls back to its default on every action.
        /// </summary>
        public static State ReduceState(State state, IAction action)
        {
            return new State
            {
                CoreStatus = ReduceCoreStatus(state.CoreStatus, action),
                LicenseStatusType = ReduceLicenseStatusType(state.LicenseStatusType, action),
                LicenseModelType = ReduceLicenseModelType(state.LicenseModelType, action),
                FeatureType = ReduceFeatureType(state.FeatureType, action),
                LicenseStartDate = ReduceLicenseStartDate(state.LicenseStartDate, action),
                LicenseEndDate = ReduceLicenseEndDate(state.LicenseEndDate, action),
                DoesTrialLicenseInstallSuccess = ReduceDoesTrialLicenseInstallSuccess(state.DoesTrialLicenseInstallSuccess, action),
                HttpPortNo = ReduceHttpPortNo(state.HttpPortNo, action),
                FreedPortNo = ReduceFreedPortNo(state.FreedPortNo, action),
                SelectedComPortNoList = ReduceSelectedComPortNoList(state.SelectedComPortNoList, action),
                ConnectedComPortList = ReduceConnectedComPortList(state.ConnectedComPortList, action),
                IsAutoStartupEnabled = ReduceIsAutoStartupEnabled(state.IsAutoStartupEnabled, action),
                SelectedNetworkAdapterMacAddress = ReduceSelectedNetworkAdapterMacAddress(state.SelectedNetworkAdapterMacAddress, action),
                ConnectedNetworkAdapterList = ReduceConnectedNetworkAdapterList(state.ConnectedNetworkAdapterList, action),
                IsImporting = ReduceIsImporting(state.IsImporting, action)
            };
        }

        /// <summary>
        /// A status update maps a running process to Operational and a stopped one to Stopped.
        /// Start and stop triggers set the in-between Booting and Stopping values, which hold until
        /// the next status update arrives.
        /// </summary>
        private static CoreStatus ReduceCoreStatus(CoreStatus currentState, IAction action)
        {
            return action switch
            {
                UpdatedCoreProcessStatusAction updatedCoreProcessStatusAction => updatedCoreProcessStatusAction.IsRunning ? CoreStatus.Operational : CoreStatus.Stopped,
                StartCoreTriggeredAction => CoreStatus.Booting,
                StopCoreTriggeredAction => CoreStatus.Stopping,
                _ => currentState
            };
        }

        /// <summary>
        /// Takes the loaded value as it is. The same goes for the status and feature type below.
        /// </summary>
        private static LicenseModelType ReduceLicenseModelType(LicenseModelType currentState, IAction action)
        {
            return action is LoadLicenseAction loadLicenseAction
                ? loadLicenseAction.LicenseStatus.LicenseModelType
                : currentState;
        }

        private static LicenseStatusType ReduceLicenseStatusType(LicenseStatusType currentState, IAction action)
        {
            return action is LoadLicenseAction loadLicenseAction
                ? loadLicenseAction.LicenseStatus.LicenseStatusType
                : currentState;
        }

        private static FeatureType ReduceFeatureType(FeatureType currentState, IAction action)
        {
            return action is LoadLicenseAction loadLicenseAction
                ? loadLicenseAction.LicenseStatus.FeatureType
                : currentState;
        }

        /// <summary>
        /// Unlike the licence type fields, a null date in the loaded licence keeps the previous
        /// date instead of clearing it. The same holds for the end date.
        /// </summary>
        private static DateTime? ReduceLicenseStartDate(DateTime? currentState, IAction action)
        {
            return action is LoadLicenseAction loadLicenseAction
                ? loadLicenseAction.LicenseStatus.LicenseStartDate ?? currentState
                : currentState;
        }

        private static DateTime? ReduceLicenseEndDate(DateTime? currentState, IAction action)
        {
            return action is LoadLicenseAction loadLicenseAction
                ? loadLicenseAction.LicenseStatus.LicenseEndDate ?? currentState
                : currentState;
        }

        /// <summary>
        /// Succeeded sets the flag and Finished clears it. The flag is true only between those two
        /// actions.
        /// </summary>
        private static bool ReduceDoesTrialLicenseInstallSuccess(bool state, IAction action)
        {
            return action switch
            {
                InstallTrialLicenseSucceededAction => true,
                InstallTrialLicenseFinishedAction => false,
                _ => state
            };
        }

        /// <summary>
        /// A loaded config with no HttpPortNo keeps the current port. A change action replaces the
        /// port unconditionally. The Freed port follows the same rule.
        /// </summary>
        private static uint ReduceHttpPortNo(uint currentState, IAction action)
        {
            return action switch
            {
                LoadedServerConfigAction loadedServerConfigAction => loadedServerConfigAction.ServerConfig.HttpPortNo ?? currentState,
                ChangeHttpPortNumberTriggeredAction changeHttpPortNumberTriggeredAction => changeHttpPortNumberTriggeredAction.HttpPortNumber,
                _ => currentState
            };
        }

        private static uint ReduceFreedPortNo(uint currentState, IAction action)
        {
            return action switch
            {
                LoadedServerConfigAction loadedServerConfigAction => loadedServerConfigAction.ServerConfig.FreedPortNo ?? currentState,
                ChangeFreedPortNumberTriggeredAction changeFreedPortNumberTriggeredAction => changeFreedPortNumberTriggeredAction.FreedPortNumber,
                _ => currentState
            };
        }

        /// <summary>
        /// A change replaces only the first entry and keeps the others. For example, [3, 5] with
        /// ComPortNumber 7 becomes [7, 5], and an empty list becomes [7]. A loaded config with a
        /// null list keeps the current list.
        /// </summary>
        private static List<uint?> ReduceSelectedComPortNoList(List<uint?> current, IAction action)
        {
            return action switch
            {
                LoadedServerConfigAction loadedServerConfigAction => loadedServerConfigAction.ServerConfig.ComPortNoList ?? current,
                ChangeComPortNumberTriggeredAction changeComPortNumberTriggeredAction =>
                    current.Count != 0
                        ? current.Select((x, i) => i == 0 ? changeComPortNumberTriggeredAction.ComPortNumber : x).ToList()
                        : new List<uint?> { changeComPortNumberTriggeredAction.ComPortNumber },
                _ => current
            };
        }

        /// <summary>
        /// Replaces the whole port-number-to-name map with the latest scan result.
        /// </summary>
        private static Dictionary<uint, string> ReduceConnectedComPortList(Dictionary<uint, string> current, IAction action)
        {
            return action is UpdatedComPortListAction updatedComPortListAction
                ? updatedComPortListAction.ComPortNoList
                : current;
        }

        /// <summary>
        /// Unlike the ports, a missing value in a loaded config resets this flag to false instead
        /// of keeping the current value.
        /// </summary>
        private static bool ReduceIsAutoStartupEnabled(bool current, IAction action)
        {
            return action switch
            {
                ChangeIsAutoStartupEnabledTriggeredAction changeIsAutoStartupEnabledTriggeredAction => changeIsAutoStartupEnabledTriggeredAction.IsAutoStartupEnabled,
                LoadedServerConfigAction loadedServerConfigAction => loadedServerConfigAction.ServerConfig.IsAutoStartupEnabled ?? false,
                _ => current
            };
        }

        /// <summary>
        /// A loaded config sets the MAC address even when it is null, which clears the selection.
        /// </summary>
        private static string ReduceSelectedNetworkAdapterMacAddress(string current, IAction action)
        {
            return action switch
            {
                ChangeNetworkAdapterTriggeredAction changeNetworkAdapterTriggeredAction => changeNetworkAdapterTriggeredAction.MacAddress,
                LoadedServerConfigAction loadedServerConfigAction => loadedServerConfigAction.ServerConfig.NetworkAdapterMacAddress,
                _ => current
            };
        }

        private static Dictionary<string, string> ReduceConnectedNetworkAdapterList(Dictionary<string, string> current, IAction action)
        {
            return action is UpdatedNetworkAdapterListAction updatedNetworkAdapterListAction
                ? updatedNetworkAdapterListAction.NetworkAdapterList
                : current;
        }

        /// <summary>
        /// The flag is set while the import dialog is open. It is cleared by a cancel or by any
        /// config load, including the start-up load and a restore.
        /// </summary>
        private static bool ReduceIsImporting(bool current, IAction action)
        {
            return action switch
            {
                OpenImportDialogTriggeredAction => true,
                LoadedServerConfigAction => false,
                CancelImportDialogTriggeredAction => false,
                _ => current
            };
        }
    }
}
