/*
 * Code-behind for the start-menu folder page view; it only loads the layout defined in XAML.
 */
using System.Windows.Controls;

namespace ZaldeLix.Pages
{
    /// <summary>
    /// Interaction logic for StartmenuFolderNamePageView.xaml
    /// </summary>
    public partial class StartmenuFolderNamePageView : UserControl
    {
        public StartmenuFolderNamePageView()
        {
            InitializeComponent();
        }
    }
}
