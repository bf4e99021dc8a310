/*
 * Holds one BOM balloon record read from the intermediate JSON: a model name plus string lists of
 * sheets, indexes, positions and envelopes, each read from the JSON property of the same name.
 */
#nullable enable

using System.Collections.Generic;
using System.Text.Json;

namespace ReportUtil.Reports;

/// <summary>
/// A BomBalloon entry of a BomBalloon report
/// </summary>
public sealed class ReportBomBalloonsEntry : ReportEntry
{
    /// <summary>
    /// Creates a new ReportBomBalloonsEntry based on the JSON contents of a BomBalloon report entry
    /// </summary>
    /// <param name="fromJson">The JSON element as deserialized from the report</param>
    public ReportBomBalloonsEntry(JsonElement fromJson) : base(fromJson)
    {
        ModelName = MaybeExpectStringValue(fromJson, "ModelName");
        // Every list is read as strings, whatever it contains. The properties have public setters,
        // so any holder of the entry can replace these values after construction.
        Sheets = MaybeExpectStringListValue(fromJson, "Sheets");
        Indexes = MaybeExpectStringListValue(fromJson, "Indexes");
        Positions = MaybeExpectStringListValue(fromJson, "Positions");
        Envelopes = MaybeExpectStringListValue(fromJson, "Envelopes");
    }

    public IList<string>? Sheets { get; set; }
    public IList<string>? Positions { get; set; }
    public IList<string>? Indexes { get; set; }
    public IList<string>? Envelopes { get; set; }
    public string? ModelName { get; set; }

    /// <summary>
    /// Gets the kind of this report entry: A BomBalloon report
    /// </summary>
    public override Kind ReportKind => Kind.BomBalloonReport;
}
