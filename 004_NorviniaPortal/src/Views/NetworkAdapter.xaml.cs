/*
 * Code-behind that only loads this user control's markup.
 */
using System.Windows.Controls;

namespace NorviniaPortal.Views
{
    public partial class NetworkAdapter : UserControl
    {
        public NetworkAdapter()
        {
            InitializeComponent();
        }
    }
}
