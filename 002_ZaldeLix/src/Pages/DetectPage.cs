/*
 * Shows progress while the bootstrapper engine detects what is installed, turning each detection
 * event into a translated status line and deciding where setup goes once detection ends. The
 * constructor hooks six engine events. The package and related-item handlers only update
 * CurrentStatus. The completion handler sets the setup mode, may start planning, records failures
 * and moves to another page. IsFinished, guarded by a lock, makes that last step run once and
 * decides whether Next is enabled.
 */
using System;
using System.Linq;
using System.Windows.Threading;
using WixToolset.BootstrapperApplicationApi;

namespace ZaldeLix.Pages
{
    public class DetectPage : AbsStatusPage
    {
        /// <summary>
        /// Handlers are attached in the constructor, so detection events raised before this page is
        /// built are not seen by it.
        /// </summary>
        public DetectPage(ZaldeLixViewModel bootstrapper) : base(bootstrapper)
        {
            bootstrapper.Model.BootstrapperApplication.DetectBegin += Bootstrapper_OnDetectBegin;
            bootstrapper.Model.BootstrapperApplication.DetectRelatedBundle += Bootstrapper_OnDetectRelatedBundle;
            bootstrapper.Model.BootstrapperApplication.DetectPackageBegin += Bootstrapper_OnDetectPackageBegin;
            bootstrapper.Model.BootstrapperApplication.DetectPackageComplete += Bootstrapper_OnDetectPackageComplete;
            bootstrapper.Model.BootstrapperApplication.DetectRelatedMsiPackage += Bootstrapper_OnDetectRelatedMsiPackage;
            bootstrapper.Model.BootstrapperApplication.DetectComplete += Bootstrapper_OnDetectComplete;
        }

        /// <summary>
        /// Sets the setup mode to the action of the command. If that action is Uninstall,
        /// the status also reports the uninstallation.
        /// </summary>
        private void MaybeSwitchToUninstallModeAndSetMode()
        {
            if (Bootstrapper.Model.Command.Action == LaunchAction.Uninstall)
            {
                CurrentStatus = string.Format(Translator.Convert("event_fmt_OnDetectUninstallFromArp", Bootstrapper));
            }

            // SetupMode is assigned through the dispatcher so bound UI sees the change on its own
            // thread; when the application or its dispatcher is null the mode is left as it was.
            Bootstrapper.Model.BootstrapperApplication?.Dispatcher?.Invoke(() =>
                Bootstrapper.SetupMode = Bootstrapper.Model.Command.Action);
        }
        
        private void Bootstrapper_OnDetectComplete(object sender, DetectCompleteEventArgs e)
        {
            // Captured once; if it is null, every later Invoke is skipped, so planning, the mode
            // reset and IsFinished would all be left out.
            var dispatcher = Bootstrapper.Model.BootstrapperApplication?.Dispatcher;
            
            // This generic summary is written first and may be replaced at once by the uninstall,
            // headless or error text below.
            CurrentStatus = string.Format(Translator.Convert("event_fmt_OnDetectComplete", Bootstrapper), e.Status, 
                Bootstrapper.Model.Command.Action, Bootstrapper.Model.Command.Resume, Bootstrapper.Model.Command.Display);

            MaybeSwitchToUninstallModeAndSetMode();

            // Status is an HRESULT: zero or positive means detection succeeded, negative is a
            // failure code.
            if (e.Status >= 0)
            {
                // Only Full display waits for the user; any other display plans at once with the
                // command's action, e.g. an Uninstall command plans an uninstall without the user
                // stepping through pages.
                if (Bootstrapper.Model.Command.Display != Display.Full)
                {
                    CurrentStatus = "Automatically starting planning in headless mode";
                    dispatcher?.Invoke(() =>
                    {
                        Bootstrapper.Model.Engine.Plan(Bootstrapper.Model.Command.Action);
                    });
                }
            }
            else
            {
                CurrentStatus = string.Format(Translator.Convert("event_fmt_OnDetectError", Bootstrapper));
                // The failing HRESULT is kept as the setup result and the mode falls back to
                // Unknown.
                Bootstrapper.Model.Result = e.Status;

                dispatcher?.Invoke(() => Bootstrapper.SetupMode = LaunchAction.Unknown);
            }

            // The lock around the IsFinished check and set lets only the first completion switch
            // pages; a repeat call just writes a debug note.
            lock (IsFinished_lock)
            {
                if (!this.IsFinished)
                {
                    dispatcher?.Invoke(() => this.IsFinished = true);
                    // Passive jumps straight to the StartInstallationPage, even after a failed
                    // detection, and throws if the page list has none; Full advances by one page;
                    // other displays leave the current page in place.
                    if (Bootstrapper.Model.Command.Display == Display.Passive)
                    {
                        dispatcher?.Invoke(() =>
                        {
                            var normalPage = Bootstrapper.BootstrapperPages.FirstOrDefault(page => page is StartInstallationPage) 
                                             ?? throw new Exception("The headless setup needs one StartInstallationPage"); 
                            Bootstrapper.CurrentPage = normalPage;
                            return normalPage;
                        });
                    }
                    else if (Bootstrapper.Model.Command.Display == Display.Full)
                    {
                        Bootstrapper.NextPage();
                    }
                }
                else
                {
                    CurrentDebugStatus = "The OnDetectComplete handler has been called multiple times!";
                }
            }
        }

        private void Bootstrapper_OnDetectRelatedMsiPackage(object sender, DetectRelatedMsiPackageEventArgs e)
        {
            CurrentStatus = string.Format(Translator.Convert("event_fmt_OnDetectRelatedMsiPackage", Bootstrapper),
                e.PackageId, e.Operation);
        }

        private void Bootstrapper_OnDetectPackageComplete(object sender, DetectPackageCompleteEventArgs e)
        {
            CurrentStatus = string.Format(Translator.Convert("event_fmt_OnDetectPackageComplete", Bootstrapper),
                e.PackageId, e.State);
        }

        private void Bootstrapper_OnDetectPackageBegin(object sender, DetectPackageBeginEventArgs e)
        {
            CurrentStatus = string.Format(Translator.Convert("event_fmt_OnDetectPackageBegin", Bootstrapper),
                e.PackageId);
        }

        private void Bootstrapper_OnDetectRelatedBundle(object sender, DetectRelatedBundleEventArgs e)
        {
            CurrentStatus = string.Format(Translator.Convert("event_fmt_OnDetectRelatedBundle", Bootstrapper),
                e.BundleTag, e.MissingFromCache, e.RelationType);
        }

        private void Bootstrapper_OnDetectBegin(object sender, DetectBeginEventArgs e)
        {
            CurrentStatus = string.Format(Translator.Convert("event_fmt_OnDetectBegin", Bootstrapper), e.Cached, e.RegistrationType,
                e.PackageCount);
        }

        public override string NameKey => "page_loading";
        public override bool NextButtonEnabled => IsFinished;

        public string TitleKey => "setup_loadingtitle";
        
        private bool _isFinished;
        private readonly object IsFinished_lock = new object();

        /// <summary>
        /// The extra change notice for NextButtonEnabled is needed because that property is
        /// computed from this flag; assigning the same value again does nothing.
        /// </summary>
        public bool IsFinished
        {
            get => _isFinished;
            set
            {
                if (_isFinished == value) return;
                SetField(ref _isFinished, value);
                OnPropertyChanged("NextButtonEnabled");
            }
        }
    }
}
