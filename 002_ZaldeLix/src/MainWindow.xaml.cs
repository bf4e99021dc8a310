/*
 * The wizard's main window. Closing it, by the Cancel button or the window's own close box, asks
 * whether to cancel the setup unless the view model says the setup may end.
 */
using System.ComponentModel;
using System.Windows;

namespace ZaldeLix
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (DataContext is not ZaldeLixViewModel vm || vm.Canceled) return;
            var translator = new I18NConverter();
            if (MessageBox.Show(this, translator.Convert("cancel_question", vm), translator.Convert("cancel_title", vm),
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                vm.Canceled = true;
            else
                e.Cancel = true;
        }
    }
}
