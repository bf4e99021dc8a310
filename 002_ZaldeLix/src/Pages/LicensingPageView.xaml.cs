using System.Windows.Controls;

namespace ZaldeLix.Pages
{
    /// <summary>
    /// Interaction logic for LicensingPageView.xaml
    /// </summary>
    public partial class LicensingPageView : UserControl
    {
        public LicensingPageView()
        {
            InitializeComponent();
        }
    }
}
