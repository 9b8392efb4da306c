/*
 * Options used only for the open dialog, on top of the shared base options.
 */
namespace NorviniaPortal.Interactions;

public class OpenFileDialogSettings : CommonFileDialogSettingBase
{
    public bool MultiSelect { get; set; }
    public bool ReadOnlyChecked { get; set; }
    public bool ShowReadOnly { get; set; }
}
