/*
 * Code-behind for a UserControl whose constructor loads its paired XAML markup.
 */
using System.Windows.Controls;

namespace UIComponents.Assets
{
    public partial class ScrollRepeatButtonDown : UserControl
    {
        public ScrollRepeatButtonDown() => InitializeComponent();
    }
}
