/*
 * Holds one drawing-table record: a column header, cell text, sheet number, page count and table
 * position, each read once from the record and get-only afterwards.
 */
using System.Text.Json;

namespace ReportUtil.Reports;

public sealed class DrawingTablesReportEntry(JsonElement fromJson) : ReportEntry(fromJson)
{
    public override Kind ReportKind => Kind.DrawingTablesReport;

    public string? ColumnHeader { get; } = MaybeExpectStringValue(fromJson, "ColumnHeader");

    public string? TableCellContent { get; } = MaybeExpectStringValue(fromJson, "TableCellContent");

    /// <summary>
    /// The position is kept as a list of doubles in record order.
    /// </summary>
    public IList<double>? TablePosition { get; } = MaybeExpectDoubleListValue(fromJson, "TablePosition");

    public uint? SheetNumber { get; } = MaybeExpectUIntValue(fromJson, "SheetNumber");

    public uint? TablePageCount { get; } = MaybeExpectUIntValue(fromJson, "TablePageCount");
}
