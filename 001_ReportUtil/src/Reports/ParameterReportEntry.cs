/*
 * Represents one parameter of a model: title, value, type, description, unit, designation, and
 * relation and restriction details, all fixed once the entry is built.
 */
using System.Text.Json;

namespace ReportUtil.Reports;

public sealed class ParameterReportEntry(JsonElement fromJson) : ReportEntry(fromJson)
{
	public const string PARAM_NAME_COLUMN = "Parameter";
    
	public override Kind ReportKind => Kind.ParameterReport;

	/// <summary>
	/// The title is typed non-nullable and is read with ExpectStringValue rather than a Maybe
	/// helper, unlike every other value here.
	/// </summary>
	public string ParameterTitle { get; } = ExpectStringValue(fromJson, "ParamTitle");

    public string? ParameterValue { get; } = MaybeExpectStringValue(fromJson, "ParamValue");

	public string? ParameterType { get; } = MaybeExpectStringValue(fromJson, "ParamType");

	public string? ParameterDescription { get; } = MaybeExpectStringValue(fromJson, "ParamDescription");

	public bool? ParameterDesignated { get; } = MaybeExpectBoolValue(fromJson, "ParamDesignated");

	public string? ParameterRelated { get; } = MaybeExpectStringValue(fromJson, "ParamRelated");

	public string? ParameterRestricted { get; } = MaybeExpectStringValue(fromJson, "ParamRestricted");

	public string? ParameterUnit { get; } = MaybeExpectStringValue(fromJson, "ParamUnit");
}
