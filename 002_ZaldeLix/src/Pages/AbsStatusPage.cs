/*
 * Base for status pages that keeps a current status line, a debug status line and a rolling log of
 * the last MAX_LINES status values. Both setters run their update through the bootstrapper
 * application's Dispatcher.Invoke. When any link of that chain is null, the assignment does
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WixToolset.BootstrapperApplicationApi;
using System.Runtime.CompilerServices;

namespace ZaldeLix.Pages
{
    public abstract class AbsStatusPage : BootstrapperPage
    {
        private const int MAX_LINES = 20;

        private string _currentStatus = "";
        private string _currentDebugStatus = "";
        private string _log = "";
        protected AbsStatusPage(ZaldeLixViewModel bootstrapper) : base(bootstrapper)
        {
            Translator = new I18NConverter();
        }
        public string CurrentStatus
        {
            get { return _currentStatus; }
            protected set
            {
							Bootstrapper?.Model?.BootstrapperApplication?.Dispatcher?.Invoke(new Action(() => {
								if (EqualityComparer<string>.Default.Equals(_currentStatus, value)) return;
								SetField(ref _currentStatus, value, nameof(CurrentStatus));
								// Keeps the last 19 old lines plus the new one. From an empty log,
								// Split gives one empty line, Join yields "\nvalue", and Trim
								// leaves just "value". An equal value returns early above, so
								// repeats add no line.
								string[] lines = Log.Split('\n');
								Log = string
									.Join('\n', lines
										.TakeLast(MAX_LINES - 1)
										.Concat(new[] { value }))
									.Trim();
							}));
            }
        }
        public string CurrentDebugStatus
        {
            get { return _currentDebugStatus; }
            protected set
            {
							Bootstrapper?.Model?.BootstrapperApplication?.Dispatcher?.Invoke(new Action(() => {
								if (EqualityComparer<string>.Default.Equals(_currentDebugStatus, value)) return;
								SetField(ref _currentDebugStatus, value, nameof(CurrentDebugStatus));
							}));
            }
        }
        public string Log
        {
            get { return _log; }
            private set { SetField(ref _log, value, nameof(Log)); }
        }
        protected I18NConverter Translator { get; }
        public virtual string StatusKey => "setup_status";
    }
}
