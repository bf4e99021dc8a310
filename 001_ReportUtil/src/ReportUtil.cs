/*
 * Defines the command line and drives the conversion. Main builds a root command with the input,
 * append, model-name and single-output options, and adds CSV, CSVList and SQLite subcommands. Each
 * subcommand's action stores a factory for its format in the shared createFormat variable and then
 * runs rootAction. rootAction checks the input file, reads all entries from JSON into a
 * ReportEntries and passes them to WriteReports. Every failure path sets the shared ret variable,
 * which Main returns as the exit code.
 */
#nullable enable

using ReportUtil.Formats;
using ReportUtil.Reports;
using System;
using System.CommandLine;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace ReportUtil;

/// <summary>
/// An IOException subtype that carries a message and an optional inner exception; the shorter
/// constructors pass an empty message and a null inner exception.
/// </summary>
public class InvalidJsonException : IOException
{
    public InvalidJsonException(string message, System.Exception innerException) : base(message, innerException) { }
    public InvalidJsonException() : this("", null!) { }
    public InvalidJsonException(string message) : this(message, null!) { }
}

/// <summary>
/// The main ReportUtil entrypoint class
/// </summary>
public static class Program
{
    /// <summary>
    /// Writes one report per target file name found in the entries, each through a fresh format
    /// object from createFormat that is disposed at the end of its pass. With overridePath set,
    /// every file's entries go to that single path. The optional log callback is awaited before
    /// each save.
    /// </summary>
    internal static async Task WriteReports(
        ReportEntries entries,
        Func<AbsReportFormat> createFormat,
        bool append,
        bool includeModelNames,
        string? overridePath = null,
        Func<string, Task>? log = null
    )
    {
        // Becomes true after the first save to overridePath and forces append mode for every later
        // pass, so the entries written earlier are loaded back instead of overwritten.
        var wroteOverride = false;

        foreach (var filename in entries.AllFileNames)
        {
            // Without an override, each report goes to its entries' own file name; a relative name
            // resolves against the working directory.
            var destination = overridePath ?? filename;

            using AbsReportFormat format = createFormat();
            // && binds tighter than ||, so this reads append || (override && wroteOverride).
            // Example with override out.csv, files A, B and C, and no --append-existing: A gets
            // Append false and starts out.csv fresh. B and C get Append true and load out.csv
            // first, so out.csv ends up holding A, B and C.
            format.Append = append || overridePath is not null && wroteOverride;
            format.IncludeFileNameInReport = includeModelNames;

            // A previous file is loaded only in append mode and only if it exists, so appending to
            // a new destination simply starts an empty report.
            if (format.Append && File.Exists(destination))
            {
                format.LoadFromPreviousFile(destination);
            }
            // Only the entries whose target is this file name are added, after any content loaded
            // above.
            format.AppendReportEntries(entries.GetReportEntriesFor(filename));

            // If the output directory does not exist, create it
            Directory.GetParent(destination)?.Create();

            if (log != null)
                await log("Writing report to " + Path.GetFullPath(destination));

            // Writes the format's whole state to the destination, including any loaded previous
            // content.
            format.SaveToFile(destination);

            // Set only after the save, so the first pass to the override path still follows the
            // user's append choice and only later passes are forced to append.
            wroteOverride = overridePath is not null;
        }
    }

    /// <summary>
    /// The main entrypoint for the application.
    /// </summary>
    private static async Task<int> Main(string[] args)
    {
        // The exit code shared by all the actions below: 0 for success, 1 for no format or a
        // command line that does not parse, -1 for a missing input file, -2 for a processing
        // error, -3 for an error escaping a subcommand action and -4 for a fatal error during
        // setup or parsing.
        var ret = 0;
        try
        {
            // This must come before the first LogConsole.Log call, the outer catch's included,
            // since every file append uses this path; the log ends up in the user profile folder.
            LogConsole.SetLogFileName("ReportUtil.log");

            string version = ConsoleApplicationHelper.GetAssemblyVersion();
            string assemblyName = ConsoleApplicationHelper.GetAssemblyName();
            Console.Title = @"ModelProcessor " + assemblyName + @" " + version;
            // On Windows a missing icon resource throws here, and the outer catch ends the run
            // with -4.
            ConsoleApplicationHelper.SetConsoleIcon("ReportUtil.ReportUtil.ico");
    
            var root = new RootCommand("Convert intermediate reports to a desired report format");

            #region Global options
            // Marked required, so parsing reports an error when it is absent; whether the file
            // actually exists is checked later in rootAction.
            var inputFileLocation = new Option<FileInfo>(
                                                     "--input-file", "-i")
            {
                Description = "The full path to the intermediate input file.",
                Required = true
            };
            var appendExisting = new Option<bool>(
                                                   "--append-existing", "-a")
            {
                Description = "If given, append to existing reports.",
                DefaultValueFactory = _ => false
            };
            var includeModelNames = new Option<bool>(
                                                      "--include-model-names", "-n")
            {
                Description = "If given, include the name of each reported model in the generated report.",
                DefaultValueFactory = _ => false
            };
            // This option has no default, so when it is absent GetValue gives null and
            // WriteReports writes each file's entries to that file's own name.
            var overrideOutFileNames = new Option<FileInfo>(
                                                             "--override-out-file-names", "-0")
            {
                Description = "If given, override all output files that occur inside the given report entries and write everything to the single output file. Useful for testing or format conversions."
            };

            root.Add(inputFileLocation);
            root.Add(appendExisting);
            root.Add(includeModelNames);
            root.Add(overrideOutFileNames);
            #endregion

            // Stays null until a subcommand's action assigns it, and rootAction checks this first.
            // The factory takes the ParseResult so each format can read its own subcommand's
            // options.
            Func<ParseResult, AbsReportFormat>? createFormat = null;
            
            // This is the root action, which each subcommand runs after setting the report format
            Func<ParseResult, Task> rootAction = async (ParseResult context) =>
            {
                try
                {
                    if (createFormat is null)
                    {
                        await LogConsole.Log("No report format has been given! Exiting");
                        ret = 1;
                        return;
                    }

                    FileInfo? overrideFileName = context.GetValue(overrideOutFileNames);
                    FileInfo? inFile = context.GetValue(inputFileLocation);
                    // Validate that the input file exists
                    if (inFile is null || !inFile.Exists)
                    {
                        await LogConsole.Log("The file does not exist: " + inFile?.FullName);
                        ret = -1;
                        return;
                    }

                    await LogConsole.Log("Reading all report entries from " + inFile.FullName);

                    var entries = new ReportEntries();
                    // All entries are read before anything is written, so a read error ends the
                    // run with -2 before any report file changes.
                    entries.ReadFromJson(inFile);

                    // The closure passes the same ParseResult to createFormat for every file, so
                    // each file gets a new format configured the same way.
                    await WriteReports(
                        entries,
                        () => createFormat(context),
                        context.GetValue(appendExisting),
                        context.GetValue(includeModelNames),
                        overrideFileName?.FullName,
                        log: message => LogConsole.Log(message)
                    );

                    await LogConsole.Log("Successfully processed all report entries from " + inFile.FullName);
                }
                catch (AggregateException e)
                {
                    ret = -2;
                    // Handle calls the predicate on every inner exception, and returning true
                    // marks them all as handled, so nothing is rethrown. Each error goes to stderr
                    // and stdout but not to the log file.
                    e.Handle(
                       (System.Exception ex) =>
                        {
                            System.Console.Error.WriteLine(ex.ToString() ?? "");
                            System.Console.Out.WriteLine(ex.ToString() ?? "");
                            return true;
                        }
                    );
                }
                catch (System.Exception e)
                {
                    ret = -2;
                    // Any other exception is written in full to both streams, again without
                    // reaching the log file.
                    await System.Console.Error.WriteLineAsync(e.ToString() ?? "");
                    await System.Console.Out.WriteLineAsync(e.ToString() ?? "");
                }
            };
            
            await LogConsole.Log(@"Starting ReportUtil " + version);

            #region CSV Subcommand
            {
                Command csvCommand = CSV.BuildCommand();
                csvCommand.SetAction(async (ParseResult context) =>
                {
                    try
                    {
                        // The assignment must come before rootAction, because rootAction reads
                        // createFormat and would otherwise exit with 1.
                        createFormat = (ParseResult parsed) => new CSV(parsed);
                        await rootAction(context);
                    }
                    catch (System.Exception ex)
                    {
                        // rootAction catches its own exceptions, so this handles only those thrown
                        // from inside its error handlers, and replaces ret with -3.
                        await LogConsole.Log("Could not initialize CSV format: " + ex?.ToString());
                        ret = -3;
                    }
                });
                root.Subcommands.Add(csvCommand);
            }
            #endregion

            #region CSVList Subcommand
            {
                Command csvListCommand = CSVList.BuildCommand();
                csvListCommand.SetAction(async (ParseResult context) =>
                {
                    try
                    {
                        // Same pattern as the CSV subcommand, with the CSVList format.
                        createFormat = (ParseResult parsed) => new CSVList(parsed);
                        await rootAction(context);
                    }
                    catch (System.Exception ex)
                    {
                        await LogConsole.Log("Could not initialize CSVList format: " + ex?.ToString());
                        ret = -3;
                    }
                });
                root.Subcommands.Add(csvListCommand);
            }
            #endregion

            #region SQLite Subcommand
            {
                Command sqliteCommand = SQLite.BuildCommand();
                sqliteCommand.SetAction(async (ParseResult context) =>
                {
                    try
                    {
                        // Same pattern again, with the SQLite format.
                        createFormat = (ParseResult parsed) => new SQLite(parsed);
                        await rootAction(context);
                    }
                    catch (System.Exception ex)
                    {
                        await LogConsole.Log("Could not initialize SQLite format: " + ex?.ToString());
                        ret = -3;
                    }
                });
                root.Subcommands.Add(sqliteCommand);
            }
            #endregion

            // Parsing selects the subcommand, and InvokeAsync runs its action. The exit code comes
            // from ret, unless InvokeAsync fails, as on a parse error or a missing subcommand.
            ParseResult parseResult = root.Parse(args);
            int invokeResult = await parseResult.InvokeAsync(); // invokes the action of the parsed subcommand
            if (invokeResult != 0)
                ret = invokeResult;
        }
        catch (Exception ex)
        {
            await LogConsole.Log($"An unhandled fatal exception occurred: {ex}");
            ret = -4;
        }

        return ret;
    }
}
