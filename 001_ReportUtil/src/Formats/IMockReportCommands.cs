/*
 * Declares one SqliteCommand builder that takes an integer id and an int value.
 */
using Microsoft.Data.Sqlite;

namespace ReportUtil.Formats {
    public interface IMockReportCommands {
        SqliteCommand ReportMockIdCommand(int id, int value);
    }
}
