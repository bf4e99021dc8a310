/*
 * Code-behind for the installation page view; its one handler keeps the log text box scrolled to
 * the newest line.
 */
using System.Windows.Controls;

namespace ZaldeLix.Pages
{
    /// <summary>
    /// Interaction logic for StartInstallationPageView.xaml
    /// </summary>
    public partial class StartInstallationPageView : UserControl
    {
        public StartInstallationPageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on every text change, so each appended log line scrolls into view; senders that are
        /// not a TextBox are ignored.
        /// </summary>
        private void OnLogTextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox textBox)
                textBox.ScrollToEnd();
        }
    }
}
