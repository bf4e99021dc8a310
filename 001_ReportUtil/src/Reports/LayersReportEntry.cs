/*
 * Reads one layer record for a model: layer names, element counts and statuses, each as a list.
 */
using System.Text.Json;

namespace ReportUtil.Reports;

public sealed class LayersReportEntry(JsonElement fromJson) : ReportEntry(fromJson)
{
    public override Kind ReportKind => Kind.LayersReport;

    public string? ModelName { get; set; } = MaybeExpectStringValue(fromJson, "ModelName");

    public IList<string>? LayerName { get; set; } = MaybeExpectStringListValue(fromJson, "LayerName");

    /// <summary>
    /// Element counts arrive as strings, not numbers.
    /// </summary>
    public IList<string>? LayerNumElems { get; set; } = MaybeExpectStringListValue(fromJson, "LayerNumElems");

    public IList<string>? LayerStatus { get; set; } = MaybeExpectStringListValue(fromJson, "LayerStatus");
}
