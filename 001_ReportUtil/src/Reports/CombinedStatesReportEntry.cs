/*
 * Holds one combined state record read from the intermediate JSON: a model name and nine string
 * lists such as CombStateName, OrientationName, SimprepName and LayerStateName. Each is read from
 * the JSON property of the same name through the base class helpers.
 */
#nullable enable

using System.Collections.Generic;
using System.Text.Json;

namespace ReportUtil.Reports;

/// <summary>
/// A combined states entry of a combined states report
/// </summary>
public sealed class CombinedStatesReportEntry : ReportEntry
{
    /// <summary>
    /// Creates a new CombinedStatesReportEntry based on the JSON contents of a combined states report entry
    /// </summary>
    /// <param name="fromJson">The JSON element as deserialized from the report</param>
    public CombinedStatesReportEntry(JsonElement fromJson) : base(fromJson)
    {
        // ModelName is the only single-valued field here; every other field is a list.
        ModelName = MaybeExpectStringValue(fromJson, "ModelName");
        CombStateName = MaybeExpectStringListValue(fromJson, "CombStateName");
        OrientationName = MaybeExpectStringListValue(fromJson, "OrientationName");
        SimprepName = MaybeExpectStringListValue(fromJson, "SimprepName");
        StyleStateName = MaybeExpectStringListValue(fromJson, "StyleStateName");
        XsecName = MaybeExpectStringListValue(fromJson, "XsecName");
        ExplodeStateName = MaybeExpectStringListValue(fromJson, "ExplodeStateName");
        LayerStateName = MaybeExpectStringListValue(fromJson, "LayerStateName");
        // AnnotationsEnabled and SupplementalGeometryEnabled are kept as string lists rather than
        // booleans, so their values pass through without conversion.
        AnnotationsEnabled = MaybeExpectStringListValue(fromJson, "AnnotationsEnabled");
        SupplementalGeometryEnabled = MaybeExpectStringListValue(fromJson, "SupplementalGeometryEnabled");
    }

    /// <summary>
    /// All properties have public setters, so the values read from JSON can be replaced after
    /// construction.
    /// </summary>
    public IList<string>? CombStateName { get; set; }
    public IList<string>? OrientationName { get; set; }
    public IList<string>? SimprepName { get; set; }
    public IList<string>? StyleStateName { get; set; }
    public IList<string>? XsecName { get; set; }
    public IList<string>? ExplodeStateName { get; set; }
    public IList<string>? LayerStateName { get; set; }
    public IList<string>? AnnotationsEnabled { get; set; }
    public IList<string>? SupplementalGeometryEnabled { get; set; }
    public string? ModelName { get; set; }

    /// <summary>
    /// Gets the kind of this report entry: A combined states report
    /// </summary>
    public override Kind ReportKind => Kind.CombinedStatesReport;
}
