/*
 * Thumbnail control for one wizard page. It exposes two bindable flags, whether the page is
 * current and whether it is finished, used to mark the step's state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ZaldeLix.Controls
{
    /// <summary>
    /// Interaction logic for BootstrapperPageThumbnail.xaml
    /// </summary>
    public partial class BootstrapperPageThumbnail : UserControl
    {
        public BootstrapperPageThumbnail()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to true, so an unbound thumbnail counts as the current page.
        /// </summary>
        public static readonly DependencyProperty IsCurrentlyActiveProperty =
            DependencyProperty.Register("IsCurrentlyActive", typeof(bool), typeof(BootstrapperPageThumbnail),
                new PropertyMetadata(true));

        public bool IsCurrentlyActive
        {
            get => (bool)GetValue(IsCurrentlyActiveProperty);
            set => SetValue(IsCurrentlyActiveProperty, value);
        }

        /// <summary>
        /// Defaults to false, so an unbound thumbnail counts as not yet finished.
        /// </summary>
        public static readonly DependencyProperty IsFinishedProperty =
            DependencyProperty.Register("IsFinished", typeof(bool), typeof(BootstrapperPageThumbnail),
                new PropertyMetadata(false));

        public bool IsFinished
        {
            get => (bool)GetValue(IsFinishedProperty);
            set => SetValue(IsFinishedProperty, value);
        }
    }
}
