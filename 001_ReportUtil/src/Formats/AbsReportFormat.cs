/*
 * Provides the base for report writers: a subclass loads an existing report with
 * LoadFromPreviousFile, receives entries through AppendReportEntries and writes them with
 * SaveToFile. AppendReportEntries remembers the file name and report definition of the first entry
 * it sees, in private fields that persist across calls, and rejects any later entry whose values
 * differ. Each accepted entry is cast to the concrete entry type for its ReportKind and handed to
 * the matching abstract Append method, which subclasses implement. Disposing only sets the
 * IsDisposed flag, which derived classes can read or extend through the virtual Dispose(bool).
 */
using ReportUtil.Reports;

namespace ReportUtil.Formats;

public abstract class AbsReportFormat
    : IDisposable
{
    /// <summary>
    /// Load this report from a previous file. This allows to e.g. only update existing strings.
    /// </summary>
    /// <param name="filename"></param>
    public abstract void LoadFromPreviousFile(string filename);

    public abstract void SaveToFile(string filename);

    /// <summary>
    /// File name of the first entry ever appended to this instance; it is set once and never
    /// cleared here, so one instance accepts entries for a single file only.
    /// </summary>
    private string? _latestFileName;
    /// <summary>
    /// Report definition of the first appended entry, latched the same way as the file name, so one
    /// instance never mixes report definitions.
    /// </summary>
    private string? _latestReportDefinition;

    /// <summary>
    /// Set by Dispose(bool) and never reset, so derived classes can test it to refuse work after
    /// disposal.
    /// </summary>
    protected bool IsDisposed
    {
        get;
        private set;
    }

    /// <summary>
    /// Usual dispose pattern: it delegates to the virtual overload with true and suppresses
    /// finalization, so derived classes override Dispose(bool) rather than this method.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Derived overrides that skip the base call leave IsDisposed false.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        IsDisposed = true;
    }

    public bool Append { get; set; }

    /// <summary>
    /// Read by derived formats; the CSV base passes it to its column mapping, and only when at
    /// least one record was read.
    /// </summary>
    public bool IncludeFileNameInReport { get; set; }

    public virtual void AppendReportEntries(IEnumerable<ReportEntry> entries)
    {
        foreach (var entry in entries)
        {
            // The ??= keeps only the first entry's values, and later entries, including those of
            // later calls, are compared against them. Example: appending entries for A.prt and
            // then B.prt throws on the B.prt entry, after the A.prt entry has already been
            // dispatched, so entries before the failing one stay appended.
            _latestFileName ??= entry.FileName;
            _latestReportDefinition ??= entry.ReportDefinition;

            // The comparison is ordinal and so case-sensitive: "a.prt" and "A.prt" count as
            // different files and throw.
            if (!_latestFileName.Equals(entry.FileName, StringComparison.Ordinal))
            {
                throw new InvalidReportEntryException($"The report entry {entry} had a wrong file name {entry.FileName} - Expected: {_latestFileName}. Please make sure to only append report entries with the correct file name!");
            }

            if (!_latestReportDefinition.Equals(entry.ReportDefinition, StringComparison.Ordinal))
            {
                throw new InvalidReportEntryException($"The report entry {entry} had a wrong report definition {entry.ReportDefinition} - Expected: {_latestReportDefinition}. Generating a single file out of different report definitions is unsupported at the moment!");
            }

            // Each cast relies on ReportKind matching the entry's runtime type; if it does not,
            // the explicit cast throws InvalidCastException. A kind not listed here reaches the
            // default branch and throws ArgumentOutOfRangeException.
            switch (entry.ReportKind)
            {
                case ReportEntry.Kind.ParameterReport:
                    AppendParameterReportEntry((ParameterReportEntry)entry);
                    break;
                case ReportEntry.Kind.ModelDataReport:
                    AppendModelDataReportEntry((ModelDataReportEntry)entry);
                    break;
                case ReportEntry.Kind.DrawingDataReport:
                    AppendDrawingDataReportEntry((DrawingDataReportEntry)entry);
                    break;
                case ReportEntry.Kind.RelationsReport:
                    AppendRelationsReportEntry((RelationsReportEntry)entry);
                    break;
                case ReportEntry.Kind.UniversalReport:
                    AppendUniversalReportEntry((UniversalReportEntry)entry);
                    break;
                case ReportEntry.Kind.MockReport:
                    AppendTestReport((ReportEntry.MockReportEntry)entry);
                    break;
                case ReportEntry.Kind.MaterialsReport:
                    AppendReportMaterialsEntry((MaterialsReportEntry)entry);
                    break;
                case ReportEntry.Kind.DependenciesReport:
                    AppendReportDependenciesEntry((DependenciesReportEntry)entry);
                    break;
                case ReportEntry.Kind.FeaturesReport:
                    AppendReportFeaturesEntry((FeaturesReportEntry)entry);
                    break;
                case ReportEntry.Kind.CombinedStatesReport:
                    AppendCombinedStatesReportEntry((CombinedStatesReportEntry)entry);
                    break;
                case ReportEntry.Kind.LayersReport:
                    AppendLayersReportEntry((LayersReportEntry)entry);
                    break;
                case ReportEntry.Kind.GeometryPropertiesReport:
                    AppendGeometryPropertiesReportEntry((GeometryPropertiesEntry)entry);
                    break;
                case ReportEntry.Kind.FamilyTableReport:
                    AppendFamilyTableReportEntry((FamilyTableReportEntry)entry);
                    break;
                case ReportEntry.Kind.ProProgramReport:
                    AppendProProgramReportEntry((ProProgramReportEntry)entry);
                    break;
                case ReportEntry.Kind.BomBalloonReport:
                    AppendBomBalloonsReportEntry((ReportBomBalloonsEntry)entry);
                    break;
                case ReportEntry.Kind.DimensionsReport:
                    AppendDimensionsReportEntry((DimensionsReportEntry)entry);
                    break;
                case ReportEntry.Kind.FeaturePositionsReport:
                    AppendFeaturePositionsReportEntry((FeaturePositionsReportEntry)entry);
                    break;
                case ReportEntry.Kind.DrawingTablesReport:
                    AppendDrawingTablesReportEntry((DrawingTablesReportEntry)entry);
                    break;
                case ReportEntry.Kind.AnnotationsReport:
                    AppendAnnotationsReportEntry((AnnotationsReportEntry)entry);
                    break;
                case ReportEntry.Kind.DrawingFormatsReport:
                    AppendDrawingFormatsReportEntry((DrawingFormatsReportEntry)entry);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    /// <summary>
    /// One hook for each report kind that the switch above dispatches, twenty in all; a concrete
    /// format must implement every one, even for kinds it cannot write.
    /// </summary>
    protected abstract void AppendParameterReportEntry(ParameterReportEntry entry);
    protected abstract void AppendModelDataReportEntry(ModelDataReportEntry entry);
    protected abstract void AppendDrawingDataReportEntry(DrawingDataReportEntry entry);
    protected abstract void AppendRelationsReportEntry(RelationsReportEntry entry);
    protected abstract void AppendUniversalReportEntry(UniversalReportEntry entry);
    protected abstract void AppendTestReport(ReportEntry.MockReportEntry entry);
    protected abstract void AppendReportMaterialsEntry(MaterialsReportEntry entry);
    protected abstract void AppendReportFeaturesEntry(FeaturesReportEntry entry);
    protected abstract void AppendReportDependenciesEntry(DependenciesReportEntry entry);
    protected abstract void AppendCombinedStatesReportEntry(CombinedStatesReportEntry entry);
    protected abstract void AppendBomBalloonsReportEntry(ReportBomBalloonsEntry entry);
    protected abstract void AppendLayersReportEntry(LayersReportEntry entry);
    protected abstract void AppendGeometryPropertiesReportEntry(GeometryPropertiesEntry entry);
    protected abstract void AppendFamilyTableReportEntry(FamilyTableReportEntry entry);
    protected abstract void AppendProProgramReportEntry(ProProgramReportEntry entry);
    protected abstract void AppendDimensionsReportEntry (DimensionsReportEntry entry);
    protected abstract void AppendFeaturePositionsReportEntry (FeaturePositionsReportEntry entry);
    protected abstract void AppendDrawingTablesReportEntry (DrawingTablesReportEntry entry);
    protected abstract void AppendAnnotationsReportEntry (AnnotationsReportEntry entry);
    protected abstract void AppendDrawingFormatsReportEntry (DrawingFormatsReportEntry entry);

    /// <summary>
    /// Thrown by AppendReportEntries when entries mix file names or report definitions; because it
    /// derives from NotSupportedException, callers that catch that type also catch this one.
    /// </summary>
    public class InvalidReportEntryException
        : NotSupportedException
    {
        public InvalidReportEntryException(string message, Exception? innerException)
            : base(message, innerException)
        {
        }

        public InvalidReportEntryException()
            : this("", null)
        {
        }

        public InvalidReportEntryException(string message)
            : this(message, null)
        {
        }
    }
}
