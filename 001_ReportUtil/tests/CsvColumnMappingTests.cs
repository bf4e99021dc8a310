/*
 * Tests CsvColumnMapping, which is given the existing title row, an optional sidecar, a model-name
 * flag and a warning sink. Resolve then returns the column for a title, task and field, and
 * appends a new column when none fits.
 */
using ReportUtil.Formats;

namespace ReportUtil.Tests;

public class CsvColumnMappingTests
{
    [Fact]
    public void ADataColumnIsFoundByItsTaskAndFieldWhateverItsTitle()
    {
        var mapping = new CsvColumnMapping();
        var metadata = new CsvHeaderFile("CSV", [new(0, CsvHeaderFile.RoleData, "t", "Value"), new(1, CsvHeaderFile.RoleData, "t", "Type")]);
        // The titles differ from the field keys, so only the sidecar can tie column 1 to task t
        // and field Type.
        mapping.Initialize(["Wert", "Typ"], metadata, false, _ => { });

        Assert.Equal(1, mapping.Resolve("Type", "t", "Type"));
        // The same field under another task matches nothing, so a new column 2 is appended with
        // the title Type.
        Assert.Equal(2, mapping.Resolve("Type", "other", "Type"));
        Assert.Equal(["Wert", "Typ", "Type"], mapping.Titles);
    }

    [Fact]
    public void UnknownColumnsAreReusedByTitleFirstThenInOrder()
    {
        var mapping = new CsvColumnMapping();
        // With model names on, column 0 is the model column; A and B are unknown columns that may
        // be claimed.
        mapping.Initialize(["File name", "A", "B"], null, true, _ => { });

        Assert.Equal(2, mapping.Resolve("B", "t", "B"));
        // No title is C, so the first unclaimed unknown column in order, 1, is taken.
        Assert.Equal(1, mapping.Resolve("C", "t", "C"));
        // No unknown column is left, so D is appended as column 3.
        Assert.Equal(3, mapping.Resolve("D", "t", "D"));
        Assert.Equal(1, mapping.Resolve("C", "t", "C"));
        Assert.Equal(
            [new(0, CsvHeaderFile.RoleModel), new(1, CsvHeaderFile.RoleData, "t", "C"), new(2, CsvHeaderFile.RoleData, "t", "B"), new(3, CsvHeaderFile.RoleData, "t", "D")],
            mapping.GetHeader("CSV").Columns);
    }

    [Fact]
    public void ARejectedSidecarFallsBackToUnknownColumns()
    {
        var mapping = new CsvColumnMapping();
        var warnings = new List<string>();
        // The sidecar describes one column for a two-column title row, so it is rejected with one
        // warning.
        mapping.Initialize(["A", "B"], new CsvHeaderFile("CSV", [new(0, CsvHeaderFile.RoleData, "t", "B")]), false, warnings.Add);

        Assert.Equal(0, mapping.Resolve("C", "t", "C"));
        Assert.Single(warnings);
    }
}
