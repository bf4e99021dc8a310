/*
 * Captures one family-table record for a model: instance counts, a recursion flag, and lists of
 * instance names, full names, per-instance flags and sub-instance counts. All values come from the
 * record at construction and have public setters.
 */
using System.Text.Json;

namespace ReportUtil.Reports;

public sealed class FamilyTableReportEntry(JsonElement fromJson) : ReportEntry(fromJson)
{
    public override Kind ReportKind => Kind.FamilyTableReport;

    public string? ModelName { get; set; } = MaybeExpectStringValue(fromJson, "ModelName");

    public uint? NumFirstLevelInstances { get; set; } = MaybeExpectUIntValue(fromJson, "NumFirstLevelInstances");

    public uint? TotalNumInstances { get; set; } = MaybeExpectUIntValue(fromJson, "TotalNumInstances");

    public uint? NumLockedInstances { get; set; } = MaybeExpectUIntValue(fromJson, "NumLockedInstances");

    public uint? NumUnregenInstances { get; set; } = MaybeExpectUIntValue(fromJson, "NumUnregenInstances");

    public bool? IsRecursive { get; set; } = MaybeExpectBoolValue(fromJson, "IsRecursive");

    public IList<string>? InstanceNames { get; set; } = MaybeExpectStringListValue(fromJson, "InstanceNames");

    public IList<string>? FullNames { get; set; } = MaybeExpectStringListValue(fromJson, "FullNames");

    /// <summary>
    /// These per-instance lists are each read on their own, so nothing here checks that they match
    /// InstanceNames in length or order before anyone pairs them by index.
    /// </summary>
    public IList<bool>? HasSubFamilyTables { get; set; } = MaybeExpectBoolListValue(fromJson, "HasSubFamilyTables");

    public IList<uint>? NumberOfSubInstances { get; set; } = MaybeExpectUIntListValue(fromJson, "NumberOfSubInstances");

    public IList<bool>? IsUnregenerated { get; set; } = MaybeExpectBoolListValue(fromJson, "IsUnregenerated");

    public IList<bool>? IsLocked { get; set; } = MaybeExpectBoolListValue(fromJson, "IsLocked");
}
