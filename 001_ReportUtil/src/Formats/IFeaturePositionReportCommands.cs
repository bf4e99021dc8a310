using Microsoft.Data.Sqlite;
using ReportUtil.Reports;

namespace ReportUtil.Formats {
    public interface IFeaturePositionReportCommands {
        /// <summary>
        /// Builds a SqliteCommand from an integer id and one whole FeaturePositionsReportEntry.
        /// </summary>
        SqliteCommand ReportFeaturePositionCommand(int id, FeaturePositionsReportEntry entry );
    }
}
