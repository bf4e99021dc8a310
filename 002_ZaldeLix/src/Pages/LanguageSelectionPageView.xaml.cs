/*
 * Code-behind for the language selection view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace ZaldeLix.Pages
{
    /// <summary>
    /// Interaction logic for LanguageSelectionPageView.xaml
    /// </summary>
    public partial class LanguageSelectionPageView : UserControl
    {
        public LanguageSelectionPageView()
        {
            InitializeComponent();
        }
    }
}
