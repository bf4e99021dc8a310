/*
 * Holds one dependencies record read from the intermediate JSON: a model name and five string
 * lists covering all dependencies, paths, dependent layouts and missing dependencies. Each is read
 * from the JSON property of the same name.
 */
#nullable enable

using System.Collections.Generic;
using System.Text.Json;

namespace ReportUtil.Reports;

/// <summary>
/// A dependencies entry of a dependencies report
/// </summary>
public sealed class DependenciesReportEntry : ReportEntry
{
    /// <summary>
    /// Creates a new DependenciesReportEntry based on the JSON contents of a dependencies report entry
    /// </summary>
    /// <param name="fromJson">The JSON element as deserialized from the report</param>
    public DependenciesReportEntry(JsonElement fromJson) : base(fromJson)
    {
        ModelName = MaybeExpectStringValue(fromJson, "ModelName");
        // Every list is read the same way, so adding a field takes one property plus one line here
        // with its exact JSON key.
        AllDependencies = MaybeExpectStringListValue(fromJson, "AllDependencies");
        AllWithPath = MaybeExpectStringListValue(fromJson, "AllWithPath");
        OnlyPaths = MaybeExpectStringListValue(fromJson, "OnlyPaths");
        DependentLayouts = MaybeExpectStringListValue(fromJson, "DependentLayouts");
        MissingDependencies = MaybeExpectStringListValue(fromJson, "MissingDependencies");
    }

    public IList<string>? AllDependencies { get; set; }
    public IList<string>? AllWithPath { get; set; }
    public IList<string>? OnlyPaths { get; set; }
    public IList<string>? DependentLayouts { get; set; }
    public IList<string>? MissingDependencies { get; set; }
    public string? ModelName { get; set; }

    /// <summary>
    /// Gets the kind of this report entry: A dependencies report
    /// </summary>
    public override Kind ReportKind => Kind.DependenciesReport;
}
