/*
 * Reads one universal-report record from JSON: the shared fields, required ColumnTitle and
 * ColumnValue strings, and FilterMatched, which is null when its key is absent.
 */
using System.Text.Json;

namespace ReportUtil.Reports;

public sealed class UniversalReportEntry : ReportEntry {
  public UniversalReportEntry(JsonElement fromJson) : base(fromJson) {
    ColumnTitle = ExpectStringValue(fromJson, "ColumnTitle");
    ColumnValue = ExpectStringValue(fromJson, "ColumnValue");
    FilterMatched = MaybeExpectBoolValue(fromJson, "FilterMatched");
  }

  public override Kind ReportKind => Kind.UniversalReport;
  public string ColumnTitle { get; }
  public string ColumnValue { get; }
  public bool? FilterMatched { get; }
}
