/*
 * Declares two SqliteCommand builders keyed by an integer id: an int item index and a string line.
 */
using Microsoft.Data.Sqlite;
using ReportUtil.Reports;

namespace ReportUtil.Formats {
    public interface IProProgramReportCommands {
        SqliteCommand ReportProProgramItemIndexCommand(int id, int value);
        SqliteCommand ReportProProgramLineCommand(int id, string value);
    }
}
