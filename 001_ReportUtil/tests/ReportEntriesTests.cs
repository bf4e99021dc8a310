/*
 * Feeds JSON through ReportEntries.ReadFromJson and checks two things: each wrong shape raises an
 * InvalidJsonException whose message starts with its cause, and entries are grouped by their
 * Output file.
 */
using System.Text;
using ReportUtil.Reports;

namespace ReportUtil.Tests;

public class ReportEntriesTests
{
    /// <summary>
    /// The cases run from the outside in: the root, an array element, the Kind key and its type, a
    /// common key, a number field, then the items of a list field.
    /// </summary>
    [Theory]
    [InlineData("{}", "Expected a JSON Array as Root Element, got a Object")]
    [InlineData("[1]", "Expected a JSON Object as child of the root array, got a Number")]
    [InlineData("[{}]", "Missing Key: Kind")]
    [InlineData("[{\"Kind\": 3}]", "Expected the Kind to be a valid string, got a Number")]
    [InlineData("[{\"Kind\": \"LayersReport\", \"Output\": \"o.csv\"}]", "Could not find expected key \"ReportName\"")]
    [InlineData("[{\"Kind\": \"MockReport\", \"MockID\": \"7\", \"Timestamp\": 0}]", "Expected \"MockID\" to be a Number value, got a String")]
    [InlineData("[{\"Kind\": \"LayersReport\", \"Output\": \"o\", \"ReportName\": \"r\", \"ModelFile\": \"m\", \"ID\": \"i\", \"Timestamp\": 0, \"LayerName\": [1]}]",
        "Expected \"LayerName\" to be a list of String values, got a Number")]
    public void WrongShapesAreRejectedWithTheirCause(string json, string message)
    {
        var entries = new ReportEntries();

        var error = Assert.Throws<InvalidJsonException>(() => entries.ReadFromJson(new MemoryStream(Encoding.UTF8.GetBytes(json))));

        // Only the start of the message is compared.
        Assert.StartsWith(message, error.Message);
    }

    [Fact]
    public void EntriesAreGroupedByOutputFile()
    {
        var entries = new ReportEntries();
        // The doubled braces are format escapes; {0} is the output file and {1} the model file.
        const string record = "{{\"Kind\": \"UniversalReport\", \"Output\": \"{0}\", \"ReportName\": \"r\", \"ModelFile\": \"{1}\", \"ID\": \"i\", \"Timestamp\": 0, \"ColumnTitle\": \"t\", \"ColumnValue\": \"v\"}}";
        var json = "[" + string.Join(",", string.Format(record, "a.csv", "1.prt"), string.Format(record, "b.csv", "2.prt"), string.Format(record, "a.csv", "3.prt")) + "]";

        entries.ReadFromJson(new MemoryStream(Encoding.UTF8.GetBytes(json)));

        // File names come once each, in the order they first appear.
        Assert.Equal(["a.csv", "b.csv"], entries.AllFileNames);
        // Entries for one file come latest first: 3.prt was read after 1.prt.
        Assert.Equal(["3.prt", "1.prt"], entries.GetReportEntriesFor("a.csv").Select(e => e.ModelFile));
    }
}
