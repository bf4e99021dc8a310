/*
 * Code-behind for the detection view whose only logic keeps the log text box scrolled to its
 * newest line.
 */
using System.Windows.Controls;

namespace ZaldeLix.Pages
{
    /// <summary>
    /// Interaction logic for DetectPageView.xaml
    /// </summary>
    public partial class DetectPageView : UserControl
    {
        public DetectPageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on every text change; a sender that is not a TextBox is ignored.
        /// </summary>
        private void OnLogTextChanged(object sender, TextChangedEventArgs e)
        {
            var t = sender as TextBox;
            t?.ScrollToEnd();
        }
    }
}
