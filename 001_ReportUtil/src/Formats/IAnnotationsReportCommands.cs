/*
 * Builds a SqliteCommand from an integer id and one whole AnnotationsReportEntry.
 */
using Microsoft.Data.Sqlite;
using ReportUtil.Reports;

namespace ReportUtil.Formats {
    public interface IAnnotationsReportCommands {
        SqliteCommand ReportAnnotationCommand(int id, AnnotationsReportEntry entry);
    }
}
