/*
 * Holds one features record for a model. It mixes list-valued fields (names, IDs, types) with
 * single values that describe one feature and one of its parameters, plus a match count. Every
 * value is read from the record at construction and can be reassigned.
 */
using System.Text.Json;

namespace ReportUtil.Reports;

public sealed class FeaturesReportEntry(JsonElement fromJson) : ReportEntry(fromJson)
{
    public override Kind ReportKind => Kind.FeaturesReport;

    public string? ModelName { get; set; } = MaybeExpectStringValue(fromJson, "ModelName");

    public IList<string>? FeatureName { get; set; } = MaybeExpectStringListValue(fromJson, "FeatureName");

    /// <summary>
    /// The JSON key is spelled FeatureIDs, so renaming the property must not change the key; the
    /// IDs stay strings here, unlike the int FeatureID of feature positions.
    /// </summary>
    public IList<string>? FeatureIds { get; set; } = MaybeExpectStringListValue(fromJson, "FeatureIDs");

    public IList<string>? FeatureType { get; set; } = MaybeExpectStringListValue(fromJson, "FeatureType");

    public string? FeatureID { get; set; } = MaybeExpectStringValue(fromJson, "FeatureID");

    public int? NumberOfMatchingFeatures { get; set; } = MaybeExpectIntValue(fromJson, "NumberOfMatchingFeatures");

    public string? FeatureParameterName { get; set; } = MaybeExpectStringValue(fromJson, "FeatureParameterName");

    public string? FeatureParameterNameFeature { get; set; } = MaybeExpectStringValue(fromJson, "FeatureParameterNameFeature");

    public string? FeatureParameterValue { get; set; } = MaybeExpectStringValue(fromJson, "FeatureParameterValue");

    public string? FeatureParameterValueFeature { get; set; } = MaybeExpectStringValue(fromJson, "FeatureParameterValueFeature");

    public string? FeatureParameterValueParamName { get; set; } = MaybeExpectStringValue(fromJson, "FeatureParameterValueParamName");
}
