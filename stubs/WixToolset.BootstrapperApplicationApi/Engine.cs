// Stand-in for the WiX Burn engine's managed bootstrapper-application API: the engine interface, the
// command, and a plain engine that keeps its variables in a dictionary and installs nothing.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace WixToolset.BootstrapperApplicationApi
{
    public interface IEngine
    {
        bool ContainsVariable(string name);
        long GetVariableNumeric(string name);
        string GetVariableString(string name);
        string FormatString(string format);
        void SetVariableString(string name, string value, bool formatted);
        void Detect();
        void Plan(LaunchAction action);
        void Apply(IntPtr hwndParent);
        void Quit(int exitCode);
        void Log(LogLevel level, string message);
        void SendEmbeddedProgress(int progressPercentage, int overallPercentage);
    }

    public interface IBootstrapperCommand
    {
        LaunchAction Action { get; }
        Display Display { get; }
        bool Resume { get; }
    }

    internal sealed class BootstrapperCommand(LaunchAction action, Display display) : IBootstrapperCommand
    {
        public LaunchAction Action { get; } = action;
        public Display Display { get; } = display;
        public bool Resume => false;
    }

    internal sealed class Engine : IEngine
    {
        private readonly BootstrapperApplication _application;
        private readonly Dictionary<string, (string Value, bool Formatted)> _variables = new(StringComparer.Ordinal);

        internal Engine(BootstrapperApplication application, string[] args)
        {
            _application = application;
            _variables["WixBundleName"] = (Assembly.GetEntryAssembly()?.GetName().Name ?? "", false);
            var action = LaunchAction.Install;
            var display = Display.Full;
            foreach (var arg in args)
            {
                switch (arg.ToLowerInvariant())
                {
                    case "/uninstall": action = LaunchAction.Uninstall; break;
                    case "/passive": display = Display.Passive; break;
                    case "/quiet": display = Display.None; break;
                    default:
                        var separator = arg.IndexOf('=');
                        if (separator > 0)
                            _variables[arg[..separator]] = (arg[(separator + 1)..], false);
                        break;
                }
            }
            Command = new BootstrapperCommand(action, display);
        }

        internal IBootstrapperCommand Command { get; }

        internal int ExitCode { get; private set; }

        public bool ContainsVariable(string name) => _variables.ContainsKey(name);

        public long GetVariableNumeric(string name) => long.Parse(GetVariableString(name));

        // An unknown variable reads as empty text, as it does inside a formatted string.
        public string GetVariableString(string name) =>
            _variables.TryGetValue(name, out var variable)
                ? variable.Formatted ? FormatString(variable.Value) : variable.Value
                : "";

        public string FormatString(string format) =>
            Regex.Replace(format, @"\[(\w+)\]", match => GetVariableString(match.Groups[1].Value));

        public void SetVariableString(string name, string value, bool formatted) => _variables[name] = (value, formatted);

        public void Detect() => Task.Run(() =>
        {
            _application.OnDetectBegin(new DetectBeginEventArgs(0));
            _application.OnDetectComplete(new DetectCompleteEventArgs(0));
        });

        public void Plan(LaunchAction action) => Task.Run(() =>
        {
            _application.OnPlanBegin(new PlanBeginEventArgs(0));
            _application.OnPlanComplete(new PlanCompleteEventArgs(0));
        });

        // No packages: only the execute phase runs, and it has nothing to do.
        public void Apply(IntPtr hwndParent) => Task.Run(() =>
        {
            _application.OnApplyBegin(new ApplyBeginEventArgs(1));
            _application.OnExecuteBegin(new ExecuteBeginEventArgs(0));
            _application.OnExecuteComplete(new ExecuteCompleteEventArgs(0));
            _application.OnApplyComplete(new ApplyCompleteEventArgs(0));
        });

        public void Quit(int exitCode) => ExitCode = exitCode;

        public void Log(LogLevel level, string message) => Console.Error.WriteLine($"{level}: {message}");

        // There is no embedding bundle to report progress to.
        public void SendEmbeddedProgress(int progressPercentage, int overallPercentage) { }
    }

    public static class ManagedBootstrapperApplication
    {
        /// <summary>
        /// Plays the engine's part: hands the engine and the command line's command to the
        /// application, runs it on a single-threaded apartment thread as a window needs, and ends
        /// the process with the code given to Quit.
        /// </summary>
        public static void Run(BootstrapperApplication application)
        {
            var engine = new Engine(application, Environment.GetCommandLineArgs()[1..]);
            var thread = new Thread(() => application.Start(engine, engine.Command));
            if (OperatingSystem.IsWindows())
                thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            Environment.Exit(engine.ExitCode);
        }
    }
}
