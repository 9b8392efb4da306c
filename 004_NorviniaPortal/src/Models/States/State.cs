/*
 * Holds the single application state that the store publishes and the view models read. Its
 * defaults give a stopped server, no license, and ports 50080 and 40000, both inside their
 * validators' ranges, so the port fields start editable and without error flags.
 */
using System;
using System.Collections.Generic;

namespace NorviniaPortal.Models.States
{
    public class State
    {
        public DateTime? LicenseStartDate { get; set; }

        public DateTime? LicenseEndDate { get; set; }

        public CoreStatus CoreStatus { get; set; } = CoreStatus.Stopped;

        public LicenseStatusType LicenseStatusType { get; set; } = LicenseStatusType.NotRegistered;

        public LicenseModelType LicenseModelType { get; set; } = LicenseModelType.None;

        public FeatureType FeatureType { get; set; } = FeatureType.None;

        public bool DoesTrialLicenseInstallSuccess { get; set; } = false;

        public uint HttpPortNo { get; set; } = 50080;

        public uint FreedPortNo { get; set; } = 40000;

        public bool IsAutoStartupEnabled { get; set; } = false;

        public bool IsImporting { get; set; } = false;

        /// <summary>
        /// Starts with one null entry rather than empty, so the list begins with a single slot
        /// whose value is null.
        /// </summary>
        public List<uint?> SelectedComPortNoList { get; set; } = [null];

        public Dictionary<uint, string> ConnectedComPortList { get; set; } = [];

        public string SelectedNetworkAdapterMacAddress { get; set; } = string.Empty;

        public Dictionary<string, string> ConnectedNetworkAdapterList { get; set; } = [];
    }
}
