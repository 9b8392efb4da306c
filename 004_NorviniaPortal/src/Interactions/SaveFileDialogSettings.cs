/*
 * Options used only for the save dialog, on top of the shared base.
 */
namespace NorviniaPortal.Interactions;

public class SaveFileDialogSettings : CommonFileDialogSettingBase
{
    public bool CreatePrompt { get; set; }
    /// <summary>
    /// Asking before overwriting an existing file is on by default.
    /// </summary>
    public bool OverwritePrompt { get; set; } = true;
}
