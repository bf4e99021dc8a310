/*
 * Final page whose Next button, labelled as finish and never disabled, ends setup: it sets
 * Canceled and then either closes the window or shuts down the UI dispatcher, depending on the
 * display mode.
 */
using WixToolset.BootstrapperApplicationApi;

namespace ZaldeLix.Pages
{
    public class FinishPage : BootstrapperPage
    {
        public FinishPage(ZaldeLixViewModel bootstrapper) : base(bootstrapper)
        {}

        public override string NameKey => "page_finish";

        public override bool NextButtonEnabled => true;

        public override string NextButtonTextKey => "button_finish";

        public override bool CancelButtonEnabled => false;

        public override bool OverridesNextPageFunction => true;

        public string TitleKey => "page_finish_title";

        public string FinishedTextKey => "page_finish_text";

        public override void NextPageFunction()
        {
            Bootstrapper.Canceled = true;

            var display = Bootstrapper.Model.BootstrapperApplication.BootstrapperCommand.Display;
            // In Passive or Full display the view is closed on the dispatcher thread; in any other
            // mode the dispatcher is shut down instead.
            if (display == Display.Passive || display == Display.Full)
            {
                Bootstrapper.Model?.BootstrapperApplication?.Dispatcher?.Invoke(() => { Bootstrapper.View?.Close(); });
            }
            else
            {
                Bootstrapper.Model?.BootstrapperApplication?.Dispatcher?.InvokeShutdown();
            }
        }
    }
}
