/*
 * Holds one annotation record read from the intermediate JSON: an unsigned integer id plus name,
 * value and type strings, each read from the JSON property of the same name through the base class
 * helpers.
 */
#nullable enable

using System.Text.Json;

namespace ReportUtil.Reports;

/// <summary>
/// An annotation entry of an annotations report
/// </summary>
public sealed class AnnotationsReportEntry : ReportEntry
{
    /// <summary>
    /// Creates a new AnnotationsReportEntry based on the JSON contents of an annotations report entry
    /// </summary>
    /// <param name="fromJson">The JSON element as deserialized from the report</param>
    public AnnotationsReportEntry(JsonElement fromJson) : base(fromJson)
    {
        // The base constructor receives the same element and runs before these lines; the keys
        // here must match the JSON property names exactly.
        AnnotationId = MaybeExpectUIntValue(fromJson, "AnnotationId");
        AnnotationName = MaybeExpectStringValue(fromJson, "AnnotationName");
        AnnotationValue = MaybeExpectStringValue(fromJson, "AnnotationValue");
        AnnotationType = MaybeExpectStringValue(fromJson, "AnnotationType");
    }

    /// <summary>
    /// Gets the kind of this report entry: An annotations report
    /// </summary>
    public override Kind ReportKind => Kind.AnnotationsReport;

    /// <summary>
    /// These properties are getter-only, so their values are fixed once construction finishes.
    /// </summary>
    public uint? AnnotationId { get; }
    public string? AnnotationName { get; }
    public string? AnnotationValue { get; }
    public string? AnnotationType { get; }
}
