/*
 * Code-behind for the WarningIcon user control, which loads its XAML markup when constructed.
 */
using System.Windows.Controls;

namespace NorviniaPortal.Assets;

public partial class WarningIcon : UserControl
{
    public WarningIcon()
    {
        InitializeComponent();
    }
}
