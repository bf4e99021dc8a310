/*
 * Runs the program end to end through ReportRun, with input files built from Record. Tests check
 * per-kind output files, how the CSV options shape the text, appending through the sidecar and to
 * SQLite, writing everything into one override file, and the exit code and message for bad input
 * and command lines.
 */
using System.Text;
using Microsoft.Data.Sqlite;
using ReportUtil.Reports;
using static ReportUtil.Tests.ReportRun;

namespace ReportUtil.Tests;

public class ProgramTests
{
    /// <summary>
    /// Each entry pairs the kind name used in the JSON with its enum value and sample fields. The
    /// balloon kind's two names differ, so the pair is listed and not derived.
    /// </summary>
    private static readonly (string Json, ReportEntry.Kind Kind, object Fields)[] AllKinds =
    [
        ("ParameterReport", ReportEntry.Kind.ParameterReport, new { ParamTitle = "MATERIAL", ParamValue = "Steel" }),
        ("ModelDataReport", ReportEntry.Kind.ModelDataReport, new { ModelName = "BRACKET", Size = 100 }),
        ("DrawingDataReport", ReportEntry.Kind.DrawingDataReport, new { NumSheets = 2 }),
        ("RelationsReport", ReportEntry.Kind.RelationsReport, new { ModelRelations = new[] { "d1=2" } }),
        ("UniversalReport", ReportEntry.Kind.UniversalReport, new { ColumnTitle = "Owner", ColumnValue = "QA" }),
        ("MockReport", ReportEntry.Kind.MockReport, new { MockID = 7 }),
        ("MaterialsReport", ReportEntry.Kind.MaterialsReport, new { AllMaterials = new[] { "Steel" }, CurrentMaterial = "Steel" }),
        ("DependenciesReport", ReportEntry.Kind.DependenciesReport, new { AllDependencies = new[] { "a.prt" } }),
        ("FeaturesReport", ReportEntry.Kind.FeaturesReport, new { FeatureName = new[] { "Hole" } }),
        ("LayersReport", ReportEntry.Kind.LayersReport, new { LayerName = new[] { "01" } }),
        ("GeometryPropertiesReport", ReportEntry.Kind.GeometryPropertiesReport, new { ReportVolume = new[] { "12" } }),
        ("FamilyTableReport", ReportEntry.Kind.FamilyTableReport, new { NumFirstLevelInstances = 3, InstanceNames = new[] { "A" } }),
        ("CombinedStatesReport", ReportEntry.Kind.CombinedStatesReport, new { CombStateName = new[] { "Default" } }),
        ("BomBalloonsReport", ReportEntry.Kind.BomBalloonReport, new { Sheets = new[] { "1" } }),
        ("ProProgramReport", ReportEntry.Kind.ProProgramReport, new { ProProgramLines = new[] { "INPUT" } }),
        ("DimensionsReport", ReportEntry.Kind.DimensionsReport, new { DimensionName = "d0", NominalValue = 1.5 }),
        ("FeaturePositionsReport", ReportEntry.Kind.FeaturePositionsReport, new { ComponentPath = "a/b", FeatureID = 1, TransformationMatrix = new[] { new[] { 1.0, 0.0 }, new[] { 0.0, 1.0 } } }),
        ("DrawingTablesReport", ReportEntry.Kind.DrawingTablesReport, new { ColumnHeader = "Qty", TableCellContent = "2" }),
        ("AnnotationsReport", ReportEntry.Kind.AnnotationsReport, new { AnnotationName = "Note", AnnotationValue = "x" }),
        ("DrawingFormatsReport", ReportEntry.Kind.DrawingFormatsReport, new { Format = "A3", SheetNumber = 1 }),
    ];

    /// <summary>
    /// MockReport writes to its fixed file name whatever the record's Output is; every other kind
    /// writes to kind + ".out" as set by the input.
    /// </summary>
    private static string OutputOf(ReportRun run, string kind) =>
        kind == "MockReport" ? run.PathOf(ReportEntry.MockReportEntry.FILENAME) : run.PathOf(kind + ".out");

    private static long CountRows(string database, string table)
    {
        // Pooling is off so the database file is released when the connection is disposed and
        // ReportRun can delete the folder.
        using var connection = new SqliteConnection($"Data Source={database};Pooling=False");
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = $"SELECT COUNT(*) FROM {table}";
        // SQLite returns COUNT(*) as a 64-bit integer, hence the unboxing to long.
        return (long)command.ExecuteScalar()!;
    }

    [Theory]
    [InlineData("CSV")]
    [InlineData("CSVList")]
    [InlineData("SQLite")]
    public void EveryKindIsWrittenToItsOutputFile(string format)
    {
        using var run = new ReportRun();
        // Every kind gets a record of its own that names its own output file.
        run.WriteInput(AllKinds.Select(k => Record(k.Json, k.Json + ".out", "part.prt", k.Fields)).ToArray());

        var (exitCode, output) = run.Run("-i", run.Input, "-n", format);

        // The console output is the assertion message, so a failing run shows its cause.
        Assert.True(exitCode == 0, output);
        foreach (var (json, kind, _) in AllKinds)
        {
            var file = OutputOf(run, json);
            // SQLite output is checked by a non-empty table for the kind; text output by the model
            // file name appearing.
            if (format == "SQLite")
                Assert.True(CountRows(file, kind.SqlTableName()) > 0, json);
            else
                Assert.Contains("part.prt", File.ReadAllText(file));
        }
    }

    [Fact]
    public void CsvOptionsShapeTheFile()
    {
        using var run = new ReportRun();
        run.WriteInput(
            Record("ParameterReport", "p.csv", "a.prt", new { ParamTitle = "D", ParamValue = "1.5, 2" }),
            Record("ParameterReport", "p.csv", "b.prt", new { ParamTitle = "D", ParamValue = "v1.5" }));

        var (exitCode, _) = run.Run("-i", run.Input, "-n", "CSV", "--separator", "Semicolon", "--line-break", "LF",
            "--encoding", "UTF-16", "--replace-decimal-dot", "--separate-models");

        Assert.Equal(0, exitCode);
        // Encoding.Unicode is UTF-16 little-endian, matching the UTF-16 option. The split is on \n
        // because of the LF option.
        var lines = File.ReadAllText(run.PathOf("p.csv"), Encoding.Unicode).Split('\n');
        // Fields are quoted and separated by semicolons. The dot in "1.5, 2" becomes a comma, but
        // "v1.5" keeps its dot. b.prt comes before a.prt, and an empty line separates the two
        // models.
        Assert.Equal(["\"File name\";\"D Value\"", "\"b.prt\";\"v1.5\"", "", "\"a.prt\";\"1,5, 2\""], lines);
    }

    /// <summary>
    /// The second run appends through the sidecar: its value lands under the column that the first
    /// run wrote for that field, even after the user renamed the titles, and not in the first
    /// column that a best-effort mapping would pick.
    /// </summary>
    [Theory]
    [InlineData("CSV", "UTF-8")]
    [InlineData("CSVList", "UTF-16")]
    public void AppendKeepsValuesUnderTheirColumns(string format, string encodingName)
    {
        using var run = new ReportRun();
        var encoding = encodingName == "UTF-8" ? Encoding.UTF8 : Encoding.Unicode;
        var report = run.PathOf("p.csv");
        // Strips a leading byte order mark and the quotes, then splits on CRLF, the line break
        // when none is given.
        string[] ReadRows() => File.ReadAllText(report, encoding).TrimStart('\uFEFF').Replace("\"", "").Split("\r\n");
        run.WriteInput(Record("ParameterReport", "p.csv", "a.prt", new { ParamTitle = "D", ParamValue = "1", ParamType = "Real" }));
        Assert.Equal(0, run.Run("-i", run.Input, format, "--encoding", encodingName).ExitCode);
        var rows = ReadRows();
        // Every title becomes "Renamed i" with the count kept, so no title can match a field any
        // more.
        rows[0] = string.Join(",", rows[0].Split(',').Select((_, i) => $"Renamed {i}"));
        File.WriteAllText(report, string.Join("\r\n", rows), encoding);

        // This record has no ParamValue, so only the type column receives a value.
        run.WriteInput(Record("ParameterReport", "p.csv", "b.prt", new { ParamTitle = "D", ParamType = "Integer" }));
        var (exitCode, output) = run.Run("-i", run.Input, "-a", format, "--encoding", encodingName);

        Assert.True(exitCode == 0, output);
        var appended = ReadRows();
        // The title row and the first run's row are left as the user edited them.
        Assert.Equal(rows[..2], appended[..2]);
        // Integer lands in the same column as Real did in the first run.
        Assert.Equal(Array.IndexOf(rows[1].Split(','), "Real"), Array.IndexOf(appended[2].Split(','), "Integer"));
    }

    [Fact]
    public void SqliteAppendAddsARun()
    {
        using var run = new ReportRun();
        run.WriteInput(Record("ParameterReport", "p.db", "a.prt", new { ParamTitle = "D", ParamValue = "1" }));

        Assert.Equal(0, run.Run("-i", run.Input, "SQLite").ExitCode);
        Assert.Equal(0, run.Run("-i", run.Input, "-a", "SQLite").ExitCode);

        // Both runs are recorded, each adding one parameter row, so both tables hold 2 rows.
        Assert.Equal(2, CountRows(run.PathOf("p.db"), "report_runs"));
        Assert.Equal(2, CountRows(run.PathOf("p.db"), ReportEntry.Kind.ParameterReport.SqlTableName()));
    }

    [Fact]
    public void OverrideWritesEveryFileIntoOneWithModelNames()
    {
        using var run = new ReportRun();
        run.WriteInput(
            Record("ModelDataReport", "m.csv", "a.prt", new { ReportedFileName = "a.prt.3" }),
            Record("ModelDataReport", "other.csv", "b.prt", new { ReportedFileName = "b.prt.7" }));

        var (exitCode, _) = run.Run("-i", run.Input, "-n", "-0", run.PathOf("all.csv"), "CSVList");

        Assert.Equal(0, exitCode);
        // With the override path given, neither per-record output file is created.
        Assert.False(File.Exists(run.PathOf("m.csv")) || File.Exists(run.PathOf("other.csv")));
        var lines = File.ReadAllText(run.PathOf("all.csv")).TrimStart('\uFEFF').Split("\r\n", StringSplitOptions.RemoveEmptyEntries);
        // The model-name column comes first, then the ReportedFileName field's column titled File
        // Name; both models share one file.
        Assert.Equal(["File name,File Name", "a.prt,a.prt.3", "b.prt,b.prt.7"], lines);
    }

    /// <summary>
    /// A null input writes no file, so the run fails with -1. Cut-off JSON and an unknown kind both
    /// fail with -2 and name their cause.
    /// </summary>
    [Theory]
    [InlineData(null, -1, "does not exist")]
    [InlineData("[{\"Kind\": ", -2, "JsonReaderException")]
    [InlineData("[{\"Kind\": \"NoSuchReport\"}]", -2, "Unknown Report Kind: NoSuchReport")]
    public void BadInputEndsWithItsExitCodeAndCause(string? input, int expectedExitCode, string cause)
    {
        using var run = new ReportRun();
        if (input is not null)
            File.WriteAllText(run.Input, input);

        var (exitCode, output) = run.Run("-i", run.Input, "CSV");

        Assert.Equal(expectedExitCode, exitCode);
        Assert.Contains(cause, output);
    }

    /// <summary>
    /// The first case names an input file that does not exist, giving -1. The second leaves out the
    /// format argument, giving the usage text and 1.
    /// </summary>
    [Theory]
    [InlineData(new[] { "-i", "in{0}.json", "CSV" }, -1, "does not exist: ")]
    [InlineData(new[] { "-i", "in.json" }, 1, "Usage:")]
    public void CommandLineEndsWithItsExitCode(string[] args, int expectedExitCode, string output)
    {
        using var run = new ReportRun();

        var result = run.Run(args);

        Assert.Equal(expectedExitCode, result.ExitCode);
        Assert.Contains(output, result.Output);
    }
}
