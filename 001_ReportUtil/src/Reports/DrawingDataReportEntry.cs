/*
 * Turns one drawing-data record into an entry whose values are all optional and are all read from
 * the record by key when the object is built. The values cover counts of sheets, dimensions, views
 * and symbols, and name lists for models, symbols and notes, including items that lie outside the
 * sheet. The base ReportEntry receives the same element, and ReportKind tags the entry so
 * ReportEntries can tell it apart after grouping.
 */
using System.Text.Json;

namespace ReportUtil.Reports;

public sealed class DrawingDataReportEntry(JsonElement fromJson) : ReportEntry(fromJson)
{
    // mandatory fields
    public override Kind ReportKind => Kind.DrawingDataReport;

    // optional fields
    public string? ActualModel { get; set; } = MaybeExpectStringValue(fromJson, "ActualModel");
    /// <summary>
    /// Setters are public, so these initial values from the record can be replaced after
    /// construction.
    /// </summary>
    public IList<string>? AllModels { get; set; } = MaybeExpectStringListValue(fromJson, "AllModels");
    public IList<string>? AllModelsNotDisplayed { get; set; } = MaybeExpectStringListValue(fromJson, "AllModelsNotDisplayed");
    /// <summary>
    /// The int helper's result is unwrapped and widened: a null stays null, and a value such as 4
    /// becomes 4L; the same pattern repeats for the other counts below.
    /// </summary>
    public long? NumSheets { get; set; } = MaybeExpectIntValue(fromJson, "NumSheets") is { } numSheets ? numSheets : null;
    public string? SheetFormat { get; set; } = MaybeExpectStringValue(fromJson, "SheetFormat");
    public long? NumDimensions { get; set; } = MaybeExpectIntValue(fromJson, "NumDimensions") is { } numDims ? numDims : null;
    public long? NumDimensionsInSolids { get; set; } = MaybeExpectIntValue(fromJson, "NumDimensionsInSolids") is { } numDimsInSolids ? numDimsInSolids : null;
    public long? NumViews { get; set; } = MaybeExpectIntValue(fromJson, "NumViews") is { } numViews ? numViews : null;
    public long? NumSymbols { get; set; } = MaybeExpectIntValue(fromJson, "NumSymbols") is { } numSymbols ? numSymbols : null;
    public IList<string>? ViewLineDisplayStyle { get; set; } = MaybeExpectStringListValue(fromJson, "ViewLineDisplayStyle");
    public IList<string>? ViewsOutsideSheet { get; set; } = MaybeExpectStringListValue(fromJson, "ViewsOutsideSheet");
    public IList<string>? UsedSymbols { get; set; } = MaybeExpectStringListValue(fromJson, "UsedSymbols");
    public IList<string>? SymbolPaths { get; set; } = MaybeExpectStringListValue(fromJson, "SymbolPaths");
    public IList<string>? DetailNotes { get; set; } = MaybeExpectStringListValue(fromJson, "DetailNotes");
    public IList<string>? DetailNotesFonts { get; set; } = MaybeExpectStringListValue(fromJson, "DetailNotesFonts");
    public IList<string>? DetailNotesOutsideSheet { get; set; } = MaybeExpectStringListValue(fromJson, "DetailNotesOutsideSheet");
    public IList<string>? DimensionsOutsideSheets { get; set; } = MaybeExpectStringListValue(fromJson, "DimensionsOutsideSheets");
}
