/*
 * Code-behind for the install-folder page view; it only loads the layout defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZaldeLix.Pages
{
    /// <summary>
    /// Interaction logic for TargetDirectoryPageView.xaml
    /// </summary>
    public partial class TargetDirectoryPageView : UserControl
    {
        public TargetDirectoryPageView()
        {
            InitializeComponent();
        }
    }
}
