using Microsoft.Data.Sqlite;
using ReportUtil.Reports;

namespace ReportUtil.Formats {
    public interface IDrawingFormatsReportCommands {
        /// <summary>
        /// Builds a SqliteCommand from an integer id and one whole DrawingFormatsReportEntry.
        /// </summary>
        SqliteCommand ReportDrawingFormatCommand( int id, DrawingFormatsReportEntry entry);
    }
}
