/*
 * Lists all materials of a model and the current one, both read from the record when the entry is
 * built.
 */
using System.Text.Json;

namespace ReportUtil.Reports;

public sealed class MaterialsReportEntry(JsonElement fromJson) : ReportEntry(fromJson)
{
    public override Kind ReportKind => Kind.MaterialsReport;

    public IList<string>? AllMaterials { get; set; } = MaybeExpectStringListValue(fromJson, "AllMaterials");

    public string? CurrentMaterial { get; set; } = MaybeExpectStringValue(fromJson, "CurrentMaterial");
}
