/*
 * Captures one model-data record: names, file version, reported file name, path, size and date, a
 * modification flag, accuracy and tolerance, units, density, feature counts and lists,
 * regeneration status and the current view matrix. Each value is read from the record by key when
 * the entry is built and can be replaced later through its setter.
 */
using System.Text.Json;

namespace ReportUtil.Reports;

public sealed class ModelDataReportEntry(JsonElement fromJson) : ReportEntry(fromJson)
{
    // mandatory fields
    public override Kind ReportKind => Kind.ModelDataReport;

    // optional fields
    public string? ModelName { get; set; } = MaybeExpectStringValue(fromJson, "ModelName");
    public string? ModelNameWithoutGeneric { get; set; } = MaybeExpectStringValue(fromJson, "ModelNameWithoutGeneric");
    public int? FileVersion { get; set; } = MaybeExpectIntValue(fromJson, "FileVersion");
    public string? CommonName { get; set; } = MaybeExpectStringValue(fromJson, "CommonName");
    public string? ReportedFileName { get; set; } = MaybeExpectStringValue(fromJson, "ReportedFileName");
    /// <summary>
    /// Property names differ from their keys here: ReportedPath reads Path and ReportedSize reads
    /// Size, so keep the keys if the properties are renamed.
    /// </summary>
    public string? ReportedPath { get; set; } = MaybeExpectStringValue(fromJson, "Path");
    /// <summary>
    /// Size is read as a long rather than an int, so sizes beyond the int range fit.
    /// </summary>
    public long? ReportedSize { get; set; } = MaybeExpectLongValue(fromJson, "Size");
    /// <summary>
    /// The date is kept as the record's text and is not parsed.
    /// </summary>
    public string? Date { get; set; } = MaybeExpectStringValue(fromJson, "Date");
    public bool? IsModified { get; set; } = MaybeExpectBoolValue(fromJson, "IsModified");
    public string? Accuracy { get; set; } = MaybeExpectStringValue(fromJson, "Accuracy");
    public string? Tolerance { get; set; } = MaybeExpectStringValue(fromJson, "Tolerance");
    public string? UnitSystem { get; set; } = MaybeExpectStringValue(fromJson, "UnitSystem");
    public string? GenericName { get; set; } = MaybeExpectStringValue(fromJson, "GenericName");
    public double ? Density { get; set; } = MaybeExpectDoubleValue(fromJson, "Density");
    public int? NumberOfFeatures { get; set; } = MaybeExpectIntValue(fromJson, "NumberOfFeatures");
    public IList<string>? FirstNFeatures { get; set; } = MaybeExpectStringListValue(fromJson, "FirstNFeatures");
    public IList<string>? FlexibleFeatures { get; set; } = MaybeExpectStringListValue(fromJson, "FlexibleFeatures");
    public IList<string>? CrossSections { get; set; } = MaybeExpectStringListValue(fromJson, "CrossSections");
    public IList<string>? Patterns { get; set; } = MaybeExpectStringListValue(fromJson, "Patterns");
    public IList<string>? SimplifiedRepresentations { get; set; } = MaybeExpectStringListValue(fromJson, "SimplifiedRepresentations");
    public string? RegenerationStatus { get; set; } = MaybeExpectStringValue(fromJson, "RegenerationStatus");
    public IList<IList<double>>? CurrentViewTransformationMatrix { get; set; } = MaybeExpectMatrixValue(fromJson, "CurrentViewTransformationMatrix");
}
