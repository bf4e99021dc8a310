/*
 * Reads the format, size and sheet number of one drawing-format record; all three are get-only, so
 * they are fixed once the entry is built.
 */
using System.Text.Json;

namespace ReportUtil.Reports;

public sealed class DrawingFormatsReportEntry(JsonElement fromJson) : ReportEntry(fromJson)
{
    public override Kind ReportKind => Kind.DrawingFormatsReport;

    public string? Format { get; } = MaybeExpectStringValue(fromJson, "Format");

    public uint? SheetNumber {get;} = MaybeExpectUIntValue(fromJson, "SheetNumber");

    public string? Size { get; } = MaybeExpectStringValue(fromJson, "Size");
}
