/*
 * Holds one dimension record read from the intermediate JSON. It covers the model and dimension
 * name, the type, nominal and displayed values as doubles, basic and inspection flags, tolerance
 * as text and an ExplicitlyReportName flag, each read from the JSON property of the same name.
 */
#nullable enable

using System.Text.Json;

namespace ReportUtil.Reports;

/// <summary>
/// A dimension entry of a dimension report
/// </summary>
public sealed class DimensionsReportEntry : ReportEntry
{
    public const string DIMENSION_NAME_COLUMN = "Dimension";

    /// <summary>
    /// Creates a new DimensionsReportEntry based on the JSON contents of a dimensions report entry
    /// </summary>
    /// <param name="fromJson">The JSON element as deserialized from the report</param>
    public DimensionsReportEntry(JsonElement fromJson) : base(fromJson)
    {
        ModelName = MaybeExpectStringValue(fromJson, "ModelName");
        DimensionName = MaybeExpectStringValue(fromJson, "DimensionName");
        DimensionType = MaybeExpectStringValue(fromJson, "DimensionType");
        // Both values are read as doubles, so fractional values are kept; Tolerance below stays a
        // string and passes on its text as given.
        NominalValue = MaybeExpectDoubleValue(fromJson, "NominalValue");
        DisplayedValue = MaybeExpectDoubleValue(fromJson, "DisplayedValue");
        // The flags are nullable booleans, so each one can hold true, false or no value.
        IsBasic = MaybeExpectBoolValue(fromJson,"IsBasic");
        IsInspection = MaybeExpectBoolValue(fromJson, "IsInspection");
        Tolerance = MaybeExpectStringValue(fromJson, "Tolerance");
        ExplicitlyReportName = MaybeExpectBoolValue(fromJson, "ExplicitlyReportName");
    }

    public string? DimensionName { get; set; }
    public string? DimensionType { get; set; }
    public double? NominalValue { get; set; }
    public double? DisplayedValue { get; set; }
    public bool? IsBasic { get; set; }
    public bool? IsInspection { get; set; }
    public string? Tolerance { get; set; }
    public bool? ExplicitlyReportName { get; set; }
    public string? ModelName { get; set; }

    /// <summary>
    /// Gets the kind of this report entry: A dimension report
    /// </summary>
    public override Kind ReportKind => Kind.DimensionsReport;
}
