using Microsoft.Data.Sqlite;
using ReportUtil.Reports;

namespace ReportUtil.Formats {
    public interface IDrawingTablesReportCommands {
        /// <summary>
        /// Builds a SqliteCommand from an integer id and one whole DrawingTablesReportEntry.
        /// </summary>
        SqliteCommand ReportDrawingTableCommand(int id, DrawingTablesReportEntry entry);
    }
}
