/*
 * Checks how PartialReport, built with a label column titled Label, lays out list cells and rows
 * into a table whose first row holds the titles.
 */
using ReportUtil.Formats;

namespace ReportUtil.Tests;

public class PartialReportTests
{
    [Fact]
    public void AListWithNewLabelsBeginsItsOwnRows()
    {
        var report = new PartialReport(false, true, "Label");
        report.AddCell("A", "m", ["1", "2"], "x");
        report.AddCell("A", "m", ["3"], "y");

        // Each list value gets its own row with its label. Label y starts its own row instead of
        // sharing x's.
        Assert.Equal([["Label", "A"], ["x", "1"], ["x", "2"], ["y", "3"]], report.GetTable());
    }

    [Fact]
    public void ACellWithLabelsAfterARowWithoutThemStartsANewRow()
    {
        var report = new PartialReport(false, true, "Label");
        report.AddRow("m", ("A", "1"));
        report.AddCell("A", "m", "2", "x");

        // The earlier row has no label, so its label cell is empty and the labelled cell starts a
        // new row.
        Assert.Equal([["A", "Label"], ["1", ""], ["2", "x"]], report.GetTable());
    }
}
