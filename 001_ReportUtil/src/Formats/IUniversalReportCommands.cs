/*
 * Declares two SqliteCommand builders that take an id and a column name, with either a string
 * value or a bool match flag.
 */
using Microsoft.Data.Sqlite;

namespace ReportUtil.Formats {
    public interface IUniversalReportCommands {
        SqliteCommand ReportUniversalColumnValueCommand(int id, string name, string value);
        SqliteCommand ReportUniversalFilterMatchedCommand(int id, string name, bool value);
    }

}
