/*
 * The installer UI's application: makes the model, the view model and its pages, shows the window
 * where the command's display asks for one, starts detection and runs the dispatcher until the
 * setup ends, then quits the engine with the model's result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using WixToolset.BootstrapperApplicationApi;
using ZaldeLix.Controller;

namespace ZaldeLix
{
    /// <summary>
    /// OnCreate stores the engine and command that Run relies on, so it has to be called first.
    /// Subclasses supply the install and uninstall page lists, and may add translations or replace
    /// the window.
    /// </summary>
    public abstract class ZaldeLixApplication : BootstrapperApplication
    {
        public IEngine Engine { get; private set; }

        public IBootstrapperCommand BootstrapperCommand { get; private set; }

        /// <summary>
        /// Captured in Run, on the thread whose message loop then blocks Run until shutdown.
        /// </summary>
        public Dispatcher Dispatcher { get; private set; }

        public abstract ObservableCollection<BootstrapperPage> CreateInstallPages(ZaldeLixViewModel viewModel);

        public abstract ObservableCollection<BootstrapperPage> CreateUninstallPages(ZaldeLixViewModel viewModel);

        /// <summary>
        /// Translations per language key that are merged into <see cref="Translations.I18Ns"/>.
        /// </summary>
        protected virtual Dictionary<string, Dictionary<string, string>> MoreTranslations()
        {
            // By default no extra translations are added.
            return new Dictionary<string, Dictionary<string, string>>();
        }

        protected virtual Window CreateWindow(ZaldeLixViewModel viewModel)
        {
            return new MainWindow { DataContext = viewModel };
        }

        protected override void OnCreate(IEngine engine, IBootstrapperCommand command)
        {
            Engine = engine;
            BootstrapperCommand = command;
        }

        protected override void Run()
        {
            Dispatcher = Dispatcher.CurrentDispatcher;
            var model = new ZaldeLixModel(this);
            var viewModel = new ZaldeLixViewModel(model);
            // Reading PackUriHelper.UriSchemePack runs its static setup, which registers the pack
            // scheme so pack URIs to WPF resources can be parsed.
            if (!UriParser.IsKnownScheme("pack")) _ = PackUriHelper.UriSchemePack;
            // Only the Uninstall action gets the uninstall pages; every other action gets the
            // install pages.
            viewModel.BootstrapperPages = BootstrapperCommand.Action == LaunchAction.Uninstall
                ? CreateUninstallPages(viewModel)
                : CreateInstallPages(viewModel);
            // An empty page list would throw here.
            viewModel.CurrentPage = viewModel.BootstrapperPages[0];

            // Texts are merged key by key, so a subclass text replaces a built-in one for the same
            // language and key.
            foreach (var (language, texts) in MoreTranslations())
            {
                if (!Translations.I18Ns.TryGetValue(language, out var known))
                    Translations.I18Ns[language] = known = new Dictionary<string, string>();
                foreach (var (key, text) in texts)
                    known[key] = text;
            }

            // Other display modes run without a window.
            if (BootstrapperCommand.Display is Display.Full or Display.Passive)
            {
                var window = CreateWindow(viewModel);
                viewModel.View = window;
                // EnsureHandle creates the native window before Show, so the handle is already set
                // on the view model.
                viewModel.WindowHandle = new WindowInteropHelper(window).EnsureHandle();
                // Closing the window ends Dispatcher.Run below, letting Run go on to quit the
                // engine.
                window.Closed += (_, _) => Dispatcher.InvokeShutdown();
                window.Show();
            }

            Engine.Detect();
            Dispatcher.Run();
            // The engine gets whatever result the pages left in the model, 0 if none set it.
            Engine.Quit(model.Result);
        }
    }
}
