/*
 * Holds a model's relations and post-regeneration relations as string lists, each paired with a
 * failure-state string, all read from one record at construction.
 */
using System.Text.Json;

namespace ReportUtil.Reports;

public sealed class RelationsReportEntry(JsonElement fromJson) : ReportEntry(fromJson)
{
    public override Kind ReportKind => Kind.RelationsReport;

    public IList<string>? ModelRelations { get; set; } = MaybeExpectStringListValue(fromJson, "ModelRelations");

    public IList<string>? ModelPostRegenRelations { get; set; } = MaybeExpectStringListValue(fromJson, "ModelPostRegenRelations");

    /// <summary>
    /// Failure states are plain strings; nothing here maps them to fixed values.
    /// </summary>
    public string? ModelRelationFailureState { get; set; } = MaybeExpectStringValue(fromJson, "ModelRelationFailureState");

    public string? ModelRelationPostRegenFailureState { get; set; } = MaybeExpectStringValue(fromJson, "ModelRelationPostRegenFailureState");
}
