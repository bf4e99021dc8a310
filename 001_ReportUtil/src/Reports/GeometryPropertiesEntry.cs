/*
 * Collects one geometry-properties record: gravity center, volume, mass, bounding box, surface
 * area and inertia, each as a list of strings, plus the model name.
 */
using System.Text.Json;

namespace ReportUtil.Reports;

public sealed class GeometryPropertiesEntry(JsonElement fromJson) : ReportEntry(fromJson)
{
    public override Kind ReportKind => Kind.GeometryPropertiesReport;

    /// <summary>
    /// Measurements stay as text here; turning them into numbers is left to whoever reads the
    /// entry.
    /// </summary>
    public IList<string>? ReportGravityCenter { get; set; } = MaybeExpectStringListValue(fromJson, "ReportGravityCenter");
    public IList<string>? ReportVolume { get; set; } = MaybeExpectStringListValue(fromJson, "ReportVolume");
    public IList<string>? ReportMass { get; set; } = MaybeExpectStringListValue(fromJson, "ReportMass");
    public IList<string>? ReportBoundaryBox { get; set; } = MaybeExpectStringListValue(fromJson, "ReportBoundaryBox");
    public IList<string>? ReportSurfaceArea { get; set; } = MaybeExpectStringListValue(fromJson, "ReportSurfaceArea");
    public IList<string>? ReportInertia { get; set; } = MaybeExpectStringListValue(fromJson, "ReportInertia");
    
    public string? ModelName { get; set; } = MaybeExpectStringValue(fromJson, "ModelName");
}
