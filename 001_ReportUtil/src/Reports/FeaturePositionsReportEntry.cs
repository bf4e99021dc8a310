/*
 * Describes where one feature sits: its component path, numeric ID, name, reference type and a
 * transformation matrix, all read-only once built.
 */
using System.Text.Json;

namespace ReportUtil.Reports;

public sealed class FeaturePositionsReportEntry(JsonElement fromJson) : ReportEntry(fromJson)
{
    public override Kind ReportKind => Kind.FeaturePositionsReport;

    public string? ComponentPath { get; } = MaybeExpectStringValue(fromJson, "ComponentPath");

    public int? FeatureID { get; } = MaybeExpectIntValue(fromJson, "FeatureID");

    public string? FeatureName { get; } = MaybeExpectStringValue(fromJson, "FeatureName");
    
    public string? ReferenceType { get; } = MaybeExpectStringValue(fromJson, "ReferenceType");
    
    /// <summary>
    /// The matrix is stored row by row as nested lists of doubles.
    /// </summary>
    public IList<IList<double>>? TransformationMatrix { get; } = MaybeExpectMatrixValue(fromJson, "TransformationMatrix");
}
