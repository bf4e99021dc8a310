using System.Text.Json;
using System.Text.Json.Nodes;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ReportUtil.Tests;

/// <summary>
/// Runs ReportUtil through its own entry point in a fresh working folder, with an input file made
/// of the given records.
/// </summary>
internal sealed class ReportRun : IDisposable
{
    private readonly string _previousDirectory = Directory.GetCurrentDirectory();

    public ReportRun()
    {
        Folder = Directory.CreateTempSubdirectory("reportutil-").FullName;
        Directory.SetCurrentDirectory(Folder);
    }

    public string Folder { get; }

    public string Input => Path.Combine(Folder, "in.json");

    public string PathOf(string name) => Path.Combine(Folder, name);

    public static JsonObject Record(string kind, string output, string model, object fields)
    {
        var record = new JsonObject
        {
            ["Kind"] = kind, ["Output"] = output, ["ReportName"] = "Report", ["ModelFile"] = model,
            ["ID"] = "task-1", ["Timestamp"] = 1765000000000,
        };
        foreach (var (key, value) in JsonSerializer.SerializeToNode(fields)!.AsObject())
            record[key] = value?.DeepClone();
        return record;
    }

    public void WriteInput(params JsonObject[] records) => File.WriteAllText(Input, new JsonArray(records).ToJsonString());

    /// <summary>Runs the program with the given arguments and returns its exit code and console output.</summary>
    public (int ExitCode, string Output) Run(params string[] args)
    {
        var previousOut = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            var exitCode = (int)typeof(Program).Assembly.EntryPoint!.Invoke(null, [args])!;
            return (exitCode, output.ToString());
        }
        finally
        {
            Console.SetOut(previousOut);
        }
    }

    public void Dispose()
    {
        Directory.SetCurrentDirectory(_previousDirectory);
        Directory.Delete(Folder, true);
    }
}
