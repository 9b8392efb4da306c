/*
 * Shell window resolved by CreateShell; the constructor only loads markup.
 */
using System.Windows;

namespace NorviniaPortal.Views
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
