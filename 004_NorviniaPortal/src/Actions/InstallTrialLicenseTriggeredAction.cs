/*
 * Asks for the trial licence of the chosen edition to be installed.
 */
using NorviniaPortal.Models.States;
using Redux;

namespace NorviniaPortal.Actions;

public class InstallTrialLicenseTriggeredAction : IAction
{
    public FeatureType FeatureType { get; set; }
}
