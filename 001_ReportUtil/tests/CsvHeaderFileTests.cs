/*
 * Tests the sidecar file: that Read returns what Write wrote, that malformed or foreign sidecars
 * are rejected, that Load only warns on a bad sidecar, and the rules Validate enforces. The
 * fixture covers all three roles and a data column with a null task.
 */
using System.Text;
using ReportUtil.Formats;

namespace ReportUtil.Tests;

public class CsvHeaderFileTests
{
    /// <summary>
    /// Column 3 has a null task, which checks that a null value survives the round trip.
    /// </summary>
    private static readonly CsvHeaderFile Header = new("CSVList",
    [
        new(0, CsvHeaderFile.RoleModel),
        new(1, CsvHeaderFile.RoleData, "task-1", "Value"),
        new(2, CsvHeaderFile.RoleUnknown),
        new(3, CsvHeaderFile.RoleData, null, "Type"),
    ]);

    /// <summary>
    /// Write's output is returned as text so that tests can break it with plain string replacement.
    /// </summary>
    private static string Written()
    {
        var stream = new MemoryStream();
        Header.Write(stream);
        return Encoding.UTF8.GetString(stream.ToArray());
    }

    private static CsvHeaderFile Read(string json, string format = "CSVList") =>
        CsvHeaderFile.Read(new MemoryStream(Encoding.UTF8.GetBytes(json)), format, _ => { });

    [Fact]
    public void ReadGivesBackWhatWriteWrote()
    {
        var read = Read(Written());

        Assert.Equal("CSVList", read.Format);
        Assert.Equal(Header.Columns, read.Columns);
    }

    /// <summary>
    /// The cases, in order: version 2, a fractional version, an extra root property, an unknown
    /// role, a numeric field key, a missing field key, a string index, and JSON cut off before its
    /// closing brace.
    /// </summary>
    [Theory]
    [InlineData("\"version\": 1", "\"version\": 2")]
    [InlineData("\"version\": 1", "\"version\": 1.5")]
    [InlineData("\"version\": 1,", "\"version\": 1, \"extra\": 0,")]
    [InlineData("\"role\": \"model\"", "\"role\": \"title\"")]
    [InlineData("\"fieldKey\": \"Value\"", "\"fieldKey\": 5")]
    [InlineData(",\n      \"fieldKey\": \"Value\"", "")]
    [InlineData("\"index\": 2", "\"index\": \"2\"")]
    [InlineData("}\n  ]\n}", "}\n  ]")]
    public void AMalformedSidecarIsAnInvalidCsvheader(string original, string replacement)
    {
        var json = Written();
        // This ensures the text to replace exists, so a case cannot pass only because Replace
        // changed nothing.
        Assert.Contains(original, json);

        Assert.Throws<AbsCSVReportFormat.InvalidCsvheaderException>(() => Read(json.Replace(original, replacement)));
    }

    [Fact]
    public void ASidecarOfAnotherFormatIsAnInvalidCsvheader()
    {
        // The sidecar was written for CSVList, so reading it for CSV fails the format check.
        Assert.Throws<AbsCSVReportFormat.InvalidCsvheaderException>(() => Read(Written(), "CSV"));
    }

    [Fact]
    public void LoadWarnsAndGivesNothingForAnInvalidSidecar()
    {
        using var run = new ReportRun();
        var report = run.PathOf("r.csv");
        // GetPath gives the sidecar's place beside the report; version 2 makes the sidecar
        // invalid.
        File.WriteAllText(CsvHeaderFile.GetPath(report), Written().Replace("\"version\": 1", "\"version\": 2"));
        var warnings = new List<string>();

        Assert.Null(CsvHeaderFile.Load(report, "CSVList", warnings.Add));
        Assert.Contains("best-effort mapping", Assert.Single(warnings));
    }

    /// <summary>
    /// Header has four columns with a model column first. A width of 5 is wrong, and turning model
    /// names off conflicts with column 0. Each failing case yields exactly one warning.
    /// </summary>
    [Theory]
    [InlineData(4, true, true)]
    [InlineData(5, true, false)]
    [InlineData(4, false, false)]
    public void ValidateChecksWidthAndModelColumn(int width, bool modelNames, bool valid)
    {
        var warnings = new List<string>();

        Assert.Equal(valid, Header.Validate(width, modelNames, warnings.Add));
        Assert.Equal(valid ? 0 : 1, warnings.Count);
    }

    [Fact]
    public void ValidateRejectsRepeatedIndexesAndDataKeys()
    {
        var repeatedIndex = new CsvHeaderFile("CSV", [new(0, CsvHeaderFile.RoleUnknown), new(0, CsvHeaderFile.RoleUnknown)]);
        var repeatedKey = new CsvHeaderFile("CSV", [new(0, CsvHeaderFile.RoleData, "t", "f"), new(1, CsvHeaderFile.RoleData, "t", "f")]);
        // A model column that is not at index 0 is invalid when model names are on.
        var modelNotFirst = new CsvHeaderFile("CSV", [new(0, CsvHeaderFile.RoleUnknown), new(1, CsvHeaderFile.RoleModel)]);

        Assert.False(repeatedIndex.Validate(2, false, _ => { }));
        Assert.False(repeatedKey.Validate(2, false, _ => { }));
        Assert.False(modelNotFirst.Validate(2, true, _ => { }));
    }
}
