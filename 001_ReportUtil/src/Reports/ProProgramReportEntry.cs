/*
 * Keeps a model name and the lines of its program as a list of strings, read from one record.
 */
using System.Text.Json;

namespace ReportUtil.Reports;

public sealed class ProProgramReportEntry(JsonElement fromJson) : ReportEntry(fromJson)
{
    public override Kind ReportKind => Kind.ProProgramReport;

    public string? ModelName { get; set; } = MaybeExpectStringValue(fromJson, "ModelName");

    public IList<string>? ProProgramLines { get; set; } = MaybeExpectStringListValue(fromJson, "ProProgramLines");
}
